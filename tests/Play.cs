using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GameAnalyticsSDK;
using Trollpants.CloudOnce;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does (its scenes, its commands) on a PlayerPrefs file of the test's own.
/// </summary>
static class Play
{
    public static string Prefs;
    public static readonly List<string> Printed = new List<string>();

    public static void Start(Action<string> prefs = null, bool testScript = false, Action assets = null)
    {
        Prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N"));
        if (prefs != null)
        {
            prefs(Prefs);
        }
        Restart(testScript, assets);
    }

    /// <summary>A new start on the same PlayerPrefs file, as when the app is opened again; assets registers files of the test's own.</summary>
    public static void Restart(bool testScript = false, Action assets = null)
    {
        Printed.Clear();
        Engine.Print = Printed.Add;
        Engine.Reset(Prefs);
        Cloud.Reset();
        EtceteraAndroid.Pending.Clear();
        GameAnalytics.Errors.Clear();
        HZInterstitialAd.Shown = 0;
        PluginManager.tutorialShown = false;
        Scenes.Register(testScript);
        assets?.Invoke();
        Engine.LoadScene(0);
        Engine.Step();
    }

    /// <summary>Writes saved settings before the start, as an earlier run would have.</summary>
    public static Action<string> Saved(params (string key, int value)[] values)
    {
        return path =>
        {
            Engine.Reset(path);
            foreach (var (key, value) in values)
            {
                PlayerPrefs.SetInt(key, value);
            }
        };
    }

    /// <summary>Runs body as on a device set to this locale, then puts the test's own back.</summary>
    public static void InCulture(string name, Action body)
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo(name);
            body();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    public static void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Commands.Execute(command);
        }
    }
}
