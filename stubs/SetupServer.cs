// Stand-in for the game's setup server (http://setup.example/sf/ws/setup.php?deviceid=...): a
// small HTTP/1.1 server on 127.0.0.1 that answers with HTTPManager.SetupData's JSON - the server's
// time in UTC and the grants it was started with. Reached through http_proxy, so it also takes the
// proxy form of the request line.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public class SetupServer
{
    public const string Host = "setup.example";
    public const string SetupPath = "/sf/ws/setup.php";

    public long Souls;
    public bool NoAds, X2Souls, UnlockAll, MasterCape;
    public string AdType = "";
    public string RewardText = "";
    public int DayOffset;
    public int Port; // from --port; Start() uses it when no port is given


    private TcpListener listener;

    // Starts listening on 127.0.0.1 (port 0 and Port 0 = any free port); returns the bound port.
    public int Start(int port = 0)
    {
        listener = new TcpListener(IPAddress.Loopback, port != 0 ? port : Port);
        listener.Start();
        TcpListener l = listener;
        Task.Run(() => AcceptLoop(l));
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    public void Stop()
    {
        if (listener != null)
        {
            listener.Stop();
            listener = null;
        }
    }

    private void AcceptLoop(TcpListener l)
    {
        while (true)
        {
            TcpClient client;
            try { client = l.AcceptTcpClient(); }
            catch (Exception) { return; }
            Task.Run(() => Handle(client));
        }
    }

    private void Handle(TcpClient client)
    {
        using (client)
        {
            try
            {
                client.ReceiveTimeout = 5000;
                NetworkStream stream = client.GetStream();
                string requestLine = ReadLine(stream);
                if (requestLine == null) return;
                string header;
                while (!string.IsNullOrEmpty(header = ReadLine(stream))) { }

                string[] parts = requestLine.Split(' ');
                string method = parts.Length > 0 ? parts[0] : "";
                string target = parts.Length > 1 ? parts[1] : "";
                string path = target;
                int status = 404;
                if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                {
                    Uri uri;
                    path = Uri.TryCreate(target, UriKind.Absolute, out uri) && uri.Host == Host ? uri.PathAndQuery : "";
                }
                int q = path.IndexOf('?');
                string pathOnly = q >= 0 ? path.Substring(0, q) : path;
                string body = "";
                if (method == "GET" && pathOnly == SetupPath)
                {
                    status = 200;
                    body = Json();
                }
                Console.WriteLine("[setup-server] " + method + " " + target + " -> " + status);
                Write(stream, status, body);
            }
            catch (Exception e)
            {
                Console.WriteLine("[setup-server] request failed: " + e.Message);
            }
        }
    }

    // One CRLF- (or LF-) ended line of the request head, or null at end of stream.
    private static string ReadLine(Stream stream)
    {
        var sb = new StringBuilder();
        while (true)
        {
            int b = stream.ReadByte();
            if (b < 0) return sb.Length > 0 ? sb.ToString() : null;
            if (b == '\n') break;
            if (b != '\r') sb.Append((char)b);
        }
        return sb.ToString();
    }

    private static void Write(Stream stream, int status, string body)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\n"
            + "Content-Type: " + (status == 200 ? "application/json" : "text/plain") + "\r\n"
            + "Content-Length: " + bytes.Length + "\r\n"
            + "Connection: close\r\n\r\n";
        byte[] h = Encoding.ASCII.GetBytes(head);
        stream.Write(h, 0, h.Length);
        stream.Write(bytes, 0, bytes.Length);
        stream.Flush();
    }

    // HTTPManager.SetupData as JSON.
    public string Json()
    {
        string time = DateTime.UtcNow.AddDays(DayOffset).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        return "{\"time\":" + Str(time)
            + ",\"adType\":" + Str(AdType)
            + ",\"rewardText\":" + Str(RewardText)
            + ",\"souls\":" + Souls.ToString(CultureInfo.InvariantCulture)
            + ",\"unlockAll\":" + Bool(UnlockAll)
            + ",\"x2souls\":" + Bool(X2Souls)
            + ",\"mastercape\":" + Bool(MasterCape)
            + ",\"noads\":" + Bool(NoAds) + "}";
    }

    private static string Bool(bool b)
    {
        return b ? "true" : "false";
    }

    private static string Str(string s)
    {
        if (s == null) return "null";
        var sb = new StringBuilder("\"");
        foreach (char c in s)
        {
            if (c == '"') sb.Append("\\\"");
            else if (c == '\\') sb.Append("\\\\");
            else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
            else sb.Append(c);
        }
        return sb.Append('"').ToString();
    }

    // --port N --days N --souls N --noads --x2souls --unlockall --mastercape --adtype S --reward S
    public static SetupServer FromArgs(string[] args)
    {
        var s = new SetupServer();
        for (int i = 0; i < args.Length; i++)
        {
            string a = args[i];
            string next = i + 1 < args.Length ? args[i + 1] : null;
            switch (a)
            {
                case "--port": s.Port = int.Parse(next, CultureInfo.InvariantCulture); i++; break;
                case "--days": s.DayOffset = int.Parse(next, CultureInfo.InvariantCulture); i++; break;
                case "--souls": s.Souls = long.Parse(next, CultureInfo.InvariantCulture); i++; break;
                case "--adtype": s.AdType = next; i++; break;
                case "--reward": s.RewardText = next; i++; break;
                case "--noads": s.NoAds = true; break;
                case "--x2souls": s.X2Souls = true; break;
                case "--unlockall": s.UnlockAll = true; break;
                case "--mastercape": s.MasterCape = true; break;
            }
        }
        return s;
    }
}
