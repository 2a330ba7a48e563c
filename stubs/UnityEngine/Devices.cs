// Stand-in for Unity's devices and services: time, input (a state that the host sets), a virtual
// monitor, the cursor, the application (settings come from environment variables), Debug, the
// yield instructions, and WWW (a real HTTP GET that goes through a proxy on this machine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        internal static float deltaTimeValue, unscaledDeltaTimeValue;
        public static float time { get { return (float)Engine.time; } }
        public static float unscaledTime { get { return (float)Engine.unscaledTime; } }
        public static float deltaTime { get { return Engine.inFixedStep ? fixedDeltaTime : deltaTimeValue; } }
        public static float unscaledDeltaTime { get { return unscaledDeltaTimeValue; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get { return Engine.FrameCount; } }
    }

    public enum KeyCode { Space, F1, F2, LeftShift, LeftControl, LeftAlt }

    /// <summary>Input as a state: the host's part presses keys and buttons and sets axes.</summary>
    public static class Input
    {
        static HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
        static HashSet<string> buttons = new HashSet<string>(), buttonsDown = new HashSet<string>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static string[] joysticks = new string[0];
        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetButton(string name) { return buttons.Contains(name); }
        public static bool GetButtonDown(string name) { return buttonsDown.Contains(name); }
        public static bool anyKey { get { return keys.Count > 0 || buttons.Count > 0; } }
        public static bool anyKeyDown { get { return keysDown.Count > 0 || buttonsDown.Count > 0; } }
        public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
        public static float GetAxisRaw(string name) { return GetAxis(name); }
        public static string[] GetJoystickNames() { return (string[])joysticks.Clone(); }

        // The host's part: a press is "down" only in the frame that follows it.
        public static void SetKey(KeyCode key, bool held)
        {
            if (held && keys.Add(key)) keysDown.Add(key);
            if (!held) keys.Remove(key);
        }
        public static void SetButton(string name, bool held)
        {
            if (held && buttons.Add(name)) buttonsDown.Add(name);
            if (!held) buttons.Remove(name);
        }
        public static void SetAxis(string name, float value) { axes[name] = value; }
        public static void SetJoystickNames(params string[] names) { joysticks = names; }
        internal static void EndFrame() { keysDown.Clear(); buttonsDown.Clear(); }
    }

    /// <summary>A virtual monitor; its size comes from the GAME_SCREEN setting (default 1920x1080).</summary>
    public static class Screen
    {
        static Resolution monitor = ParseMonitor(Environment.GetEnvironmentVariable("GAME_SCREEN"));
        public static int width { get; private set; } = monitor.width;
        public static int height { get; private set; } = monitor.height;
        public static bool fullScreen { get; set; } = true;

        static Resolution ParseMonitor(string s)
        {
            var parts = (string.IsNullOrEmpty(s) ? "1920x1080" : s).Split('x');
            return new Resolution { width = int.Parse(parts[0]), height = int.Parse(parts[1]), refreshRate = 60 };
        }

        /// <summary>The modes of the monitor, smallest first, up to its own size.</summary>
        public static Resolution[] resolutions
        {
            get
            {
                var list = new List<Resolution>();
                foreach (var m in new[] { new Vector2Int(640, 480), new Vector2Int(800, 600), new Vector2Int(1024, 768), new Vector2Int(1280, 720), new Vector2Int(1366, 768), new Vector2Int(1600, 900) })
                    if (m.x < monitor.width && m.y <= monitor.height) list.Add(new Resolution { width = m.x, height = m.y, refreshRate = 60 });
                list.Add(monitor);
                return list.ToArray();
            }
        }
        /// <summary>As in Unity: the full-screen mode, or the desktop's when windowed.</summary>
        public static Resolution currentResolution { get { return fullScreen ? new Resolution { width = width, height = height, refreshRate = monitor.refreshRate } : monitor; } }
        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public enum SystemLanguage { English, Russian }
    public enum LogType { Error, Warning, Log, Exception }

    /// <summary>
    /// Settings: GAME_DATA_PATH (persistentDataPath, default a folder in the user's local data),
    /// GAME_SYSTEM_LANGUAGE (systemLanguage, default English).
    /// </summary>
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static string persistentDataPath { get; set; } = DataPath();
        public static SystemLanguage systemLanguage { get; set; } = Language();
        public static bool isPlaying { get { return !Engine.HasQuit; } }

        static string DataPath()
        {
            string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
            if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PixelShooter");
            Directory.CreateDirectory(path);
            return path;
        }
        static SystemLanguage Language()
        {
            SystemLanguage l;
            return Enum.TryParse(Environment.GetEnvironmentVariable("GAME_SYSTEM_LANGUAGE"), out l) ? l : SystemLanguage.English;
        }

        /// <summary>Ends the run at the end of the frame, after OnApplicationQuit.</summary>
        public static void Quit() { Engine.RequestQuit(); }

        internal static void Raise(string message, LogType type)
        {
            var handlers = logMessageReceived;
            if (handlers == null) return;
            foreach (LogCallback h in handlers.GetInvocationList())
            {
                try { h(message, string.Empty, type); }
                catch (Exception ex) { Console.Error.WriteLine("Exception in a log handler: " + ex.Message); }
            }
        }
    }

    public static class Debug
    {
        static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Engine.Log.Add(type + ": " + text);
            if (Engine.LogToConsole) Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Raise(text, type);
        }
        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace, LogType.Exception); }
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects { get { return true; } }
    }

    public class YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    /// <summary>
    /// A real HTTP GET. Every request goes through the proxy that the GAME_HTTP_PROXY setting
    /// names (default http://127.0.0.1:8725, where the date server's stand-in listens), so no
    /// request leaves this machine.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<string> request;
        public string url { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            string proxy = Environment.GetEnvironmentVariable("GAME_HTTP_PROXY");
            var handler = new HttpClientHandler { Proxy = new WebProxy(string.IsNullOrEmpty(proxy) ? "http://127.0.0.1:8725" : proxy), UseProxy = true };
            var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
            request = client.GetStringAsync(url);
        }
        // A real request answers within a few frames; the frame loop runs far faster, so the wait
        // holds the frame until the answer or the client's timeout.
        public override bool keepWaiting { get { request.ContinueWith(t => { }).Wait(); return false; } }
        public string text { get { return request.IsCompletedSuccessfully ? request.Result : string.Empty; } }
        public void Dispose() { }
    }
}
