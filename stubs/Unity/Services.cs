// Stand-in for the Unity engine API (UnityEngine): time, application, scenes, resources, player prefs, WWW, input, screen, camera and system info.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    public static class Time
    {
        static double scaled;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; } = Engine.FrameTime;
        public static float unscaledDeltaTime { get; private set; } = Engine.FrameTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Reset()
        {
            scaled = 0;
            time = 0f;
            deltaTime = unscaledDeltaTime = Engine.FrameTime;
            timeScale = 1f;
            frameCount = 0;
        }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Engine.FrameTime;
            // Each frame counts as exactly Engine.FrameTime, scaled by timeScale; Unity measures
            // the real time that passed between frames.
            deltaTime = Engine.FrameTime * timeScale;
            scaled += deltaTime;
            time = (float)scaled;
        }
    }

    public static class Application
    {
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }

        public static void Quit()
        {
            Engine.QuitRequested = true;
            Engine.Print("[app] quit");
        }

        public static void OpenURL(string url)
        {
            Engine.LastUrl = url;
            Engine.Print("[app] open url " + url);
        }

        // Unity loads the new level after the current frame.
        public static void LoadLevel(int index) { Engine.pendingLevel = index; }

        public static AsyncOperation LoadLevelAdditiveAsync(int index)
        {
            // The level is loaded before this returns and the operation is already done; Unity
            // loads it over later frames, and isDone turns true only when loading ends.
            Engine.LoadAdditive(index);
            return new AsyncOperation { isDone = true };
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed here unless the host sets it; Unity reports the real size of the
        /// window or device screen.
        /// </summary>
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
    }

    public enum TouchPhase { Began }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
    }

    public static class Input
    {
        internal static readonly List<KeyCode> pendingKeys = new List<KeyCode>();
        internal static readonly List<Touch> pendingTouches = new List<Touch>();
        static readonly List<KeyCode> keys = new List<KeyCode>();
        static readonly List<Touch> touches = new List<Touch>();

        internal static void Clear()
        {
            pendingKeys.Clear();
            pendingTouches.Clear();
            EndFrame();
        }

        internal static void BeginFrame()
        {
            keys.AddRange(pendingKeys);
            pendingKeys.Clear();
            touches.AddRange(pendingTouches);
            pendingTouches.Clear();
        }

        internal static void EndFrame()
        {
            keys.Clear();
            touches.Clear();
        }

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        // Touches count as mouse button 0, as on a phone.
        public static bool GetMouseButton(int button) { return button == 0 && (Engine.MouseHeld || touches.Count > 0); }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine.Live<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // Orthographic: half the screen height spans orthographicSize world units; z is the distance from the camera.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // The camera's rotation is ignored here; Unity's conversion follows the camera's
            // orientation.
            Vector3 c = transform.position;
            float unit = orthographicSize / (Screen.height / 2f);
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            float pixels = (Screen.height / 2f) / orthographicSize;
            return new Vector3(Screen.width / 2f + (w.x - c.x) * pixels, Screen.height / 2f + (w.y - c.y) * pixels, w.z - c.z);
        }
    }

    public static class SystemInfo
    {
        static string id;

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (id == null)
                {
                    // The id here is a hash of the machine name and the user name; Unity takes its
                    // identifier from the device itself.
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    id = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return id;
            }
        }
    }

    public static class PlayerPrefs
    {
        static string file;
        static bool tempFile;
        static Dictionary<string, KeyValuePair<string, string>> data;

        // host: Engine.Reset(prefsFile) opens the file; null means a new temp file.
        internal static void Open(string path)
        {
            if (tempFile && file != null)
            {
                try { File.Delete(file); } catch (Exception) { }
            }
            tempFile = path == null;
            file = path ?? Path.GetTempFileName();
            Load();
        }

        static void Ensure()
        {
            if (data != null) return;
            string env = Environment.GetEnvironmentVariable("GAME_PREFS");
            // Prefs live in a tab-separated text file here, named by GAME_PREFS or else
            // playerprefs.txt, not in Unity's store for each platform.
            file = string.IsNullOrEmpty(env) ? "playerprefs.txt" : env;
            Load();
        }

        static void Load()
        {
            data = new Dictionary<string, KeyValuePair<string, string>>();
            if (!File.Exists(file)) return;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                data[Unescape(parts[0])] = new KeyValuePair<string, string>(parts[1], Unescape(parts[2]));
            }
        }

        public static void Save()
        {
            Ensure();
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllLines(file, data.Select(p => Escape(p.Key) + "\t" + p.Value.Key + "\t" + Escape(p.Value.Value)));
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 >= s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            Ensure();
            KeyValuePair<string, string> v;
            int i;
            return data.TryGetValue(key, out v) && v.Key == "int" && int.TryParse(v.Value, out i) ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            Ensure();
            KeyValuePair<string, string> v;
            return data.TryGetValue(key, out v) && v.Key == "string" ? v.Value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Ensure();
            data[key] = new KeyValuePair<string, string>("int", value.ToString());
            // Each set writes the whole file at once; Unity keeps changes in memory until Save is
            // called or the application quits.
            Save();
        }

        public static void SetString(string key, string value)
        {
            Ensure();
            data[key] = new KeyValuePair<string, string>("string", value ?? "");
            Save();
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> fileAssets = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".txt", ".xml", ".json", ".bytes" };
        static readonly string[] audioExtensions = { ".wav", ".ogg", ".mp3" };

        internal static void ClearCache() { fileAssets.Clear(); }
        internal static string Normalize(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

        static string Root()
        {
            string r = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");
            return Directory.Exists(r) ? r : Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources");
        }

        static Object As(Object asset, Type type)
        {
            if (Object.IsNull(asset)) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        // A file under Assets/Resources (relative path with extension) as a TextAsset or AudioClip.
        static Object FromFile(string relative)
        {
            Object asset;
            if (fileAssets.TryGetValue(relative, out asset)) return asset;
            string ext = Path.GetExtension(relative).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(relative);
            if (textExtensions.Contains(ext))
                asset = new TextAsset(File.ReadAllText(Path.Combine(Root(), relative))) { name = name };
            else if (audioExtensions.Contains(ext))
                asset = new AudioClip { name = name };
            fileAssets[relative] = asset;
            return asset;
        }

        static Object Load(string path, Type type)
        {
            string p = Normalize(path);
            Object asset;
            if (Engine.assets.TryGetValue(p, out asset)) return As(asset, type);
            foreach (string ext in textExtensions.Concat(audioExtensions))
                if (File.Exists(Path.Combine(Root(), p + ext)))
                {
                    Object a = As(FromFile(p + ext), type);
                    if (a != null) return a;
                }
            // A sprite path with no asset gives a blank 1x1 sprite here, cached by path; Unity's
            // Resources.Load returns null when nothing is found.
            if (type == typeof(Sprite))
            {
                string key = "sprite:" + p;
                if (!fileAssets.TryGetValue(key, out asset))
                {
                    asset = new Sprite(1, 1) { name = p.Substring(p.LastIndexOf('/') + 1) };
                    fileAssets[key] = asset;
                }
                return asset;
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string p = Normalize(path);
            List<T> list = new List<T>();
            foreach (string key in Engine.assets.Keys.OrderBy(k => k, StringComparer.Ordinal))
                if (p == "" || key == p || key.StartsWith(p + "/"))
                    if (As(Engine.assets[key], typeof(T)) is T t) list.Add(t);

            string root = Root();
            List<string> files = new List<string>();
            string dir = Path.Combine(root, p);
            if (Directory.Exists(dir))
                files.AddRange(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
            else
                files.AddRange(textExtensions.Concat(audioExtensions).Select(e => Path.Combine(root, p + e)).Where(File.Exists));
            foreach (string full in files.Select(f => Path.GetRelativePath(root, f).Replace('\\', '/')).OrderBy(f => f, StringComparer.Ordinal))
            {
                string ext = Path.GetExtension(full).ToLowerInvariant();
                if (!textExtensions.Contains(ext) && !audioExtensions.Contains(ext)) continue;
                if (Engine.assets.ContainsKey(full.Substring(0, full.Length - ext.Length))) continue;
                if (As(FromFile(full), typeof(T)) is T t) list.Add(t);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Does nothing here; Unity frees the asset's loaded data.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
    }

    public class WWW
    {
        volatile bool done;

        public string url { get; private set; }
        public string text { get; private set; } = "";
        public string error { get; private set; }
        public bool isDone { get { return done; } }

        public WWW(string url)
        {
            this.url = url;
            // Frames run faster than real time here, so the request is awaited at once; the
            // coroutine that yields it still resumes on the next frame.
            Task.Run(Fetch).Wait();
        }

        async Task Fetch()
        {
            try
            {
                string proxy = Environment.GetEnvironmentVariable("http_proxy");
                if (string.IsNullOrEmpty(proxy)) proxy = Environment.GetEnvironmentVariable("HTTP_PROXY");
                HttpClientHandler handler = new HttpClientHandler();
                if (!string.IsNullOrEmpty(proxy))
                {
                    handler.Proxy = new WebProxy(proxy);
                    handler.UseProxy = true;
                }
                else handler.UseProxy = false;
                using (HttpClient client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) })
                using (HttpResponseMessage response = await client.GetAsync(url))
                {
                    text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            done = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Empty in this stub; Unity's SceneManager loads and queries scenes.
    /// </summary>
    public static class SceneManager
    {
    }
}
