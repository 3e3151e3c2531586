using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: does what Unity's player does when it loads the game, then reads the player's
/// commands from standard input. With --setup-server it runs the setup server stand-in instead.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Contains("--setup-server"))
        {
            SetupServer server = SetupServer.FromArgs(args);
            Console.WriteLine("setup server on 127.0.0.1:" + server.Start(server.Port));
            Console.ReadLine();
            server.Stop();
            return 0;
        }

        Engine.Reset(Environment.GetEnvironmentVariable("GAME_PREFS") ?? "playerprefs.txt");
        if (args.Contains("--signed-in"))
        {
            Trollpants.CloudOnce.Internal.CloudServiceSingletonBase<Trollpants.CloudOnce.Internal.Providers.GooglePlayGamesCloudProvider>.Instance.IsGuestUserDefault = false;
        }
        Scenes.Register(args.Contains("--test-script"));
        Engine.LoadScene(0);
        Engine.Step();

        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.WriteLine("> " + line);
            Commands.Execute(line);
        }
        return 0;
    }
}
