// Stand-in for Unity's device and platform side: time, application, screen, input, logging, saved preferences
// (a file under persistentDataPath), and the Android bridge, which keeps what is called on it and prints the
// activities it would start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The deltaTime a frame gets is its set length (from targetFrameRate, or the device limit set
    /// through Engine.SetDeviceFps), not a measured time as in Unity.
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum SystemLanguage { English, Russian }

    public static class Application
    {
        internal static bool splashDone;
        public static bool isShowingSplashScreen { get { return !splashDone; } }
        public static SystemLanguage systemLanguage { get { return Engine.language; } }
        public static int targetFrameRate { get; set; }
        public static string persistentDataPath { get { return Engine.dataPath; } }
        /// <summary>
        /// Only prints the URL; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    }

    public static class Screen
    {
        public static int width { get { return Engine.screenWidth; } }
        public static int height { get { return Engine.screenHeight; } }
        public static int sleepTimeout { get; set; }
    }

    public class SleepTimeout { public const int NeverSleep = -1; }

    public static class Input
    {
        public static float GetAxis(string axisName) { return axisName == "Horizontal" ? Engine.axisH : axisName == "Vertical" ? Engine.axisV : 0; }
        /// <summary>
        /// Only the left button (0) is ever held here; Unity reports every mouse button.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && Engine.mouseLeft; }
        /// <summary>
        /// Only the right button (1) ever goes down here; Unity reports a press of any button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 1 && Engine.mouseRightDown; }
        public static Vector3 mousePosition { get { return Engine.mousePosition; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        /// <summary>
        /// Draws nothing; in Unity the ray shows in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    /// <summary>Kept in a file under persistentDataPath and written on every change, so values last between runs.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string File { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }
        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (System.IO.File.Exists(File))
                    foreach (string line in System.IO.File.ReadAllLines(File))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                return values;
            }
        }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key) { string v; return Values.TryGetValue(key, out v) ? v : ""; }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static int GetInt(string key) { int v; return int.TryParse(GetString(key), out v) ? v : 0; }
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllLines(File, Values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0 }

    /// <summary>There is no screen to show a spinner on.</summary>
    public class Handheld
    {
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }

    /// <summary>Keeps the calls made on it; an activity started with an intent prints the intent.</summary>
    public class AndroidJavaObject
    {
        public string className;
        public List<KeyValuePair<string, object[]>> calls = new List<KeyValuePair<string, object[]>>();
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public T Call<T>(string methodName, params object[] args)
        {
            calls.Add(new KeyValuePair<string, object[]>(methodName, args));
            // Nothing reaches Java: a call typed as AndroidJavaObject gives back this same object,
            // and any other type gives its default value.
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)this : default(T);
        }
        public void Call(string methodName, params object[] args)
        {
            calls.Add(new KeyValuePair<string, object[]>(methodName, args));
            if (methodName == "startActivity" && args.Length > 0 && args[0] is AndroidJavaObject intent)
            {
                Console.WriteLine("startActivity: " + intent.className);
                foreach (var c in intent.calls) Console.WriteLine("  " + c.Key + ": " + string.Join(" = ", c.Value.Select(a => a is AndroidJavaObject o ? o.ToString() : a)));
            }
        }
        public override string ToString() { return calls.Count == 0 ? className : className + "(" + string.Join(", ", calls[0].Value) + ")"; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
        public T GetStatic<T>(string fieldName)
        {
            // Unity reads the Java static field; here a string request gives back the field name
            // itself.
            if (typeof(T) == typeof(string)) return (T)(object)fieldName;
            return (T)(object)new AndroidJavaObject(className + "." + fieldName);
        }
        public T CallStatic<T>(string methodName, params object[] args)
        {
            AndroidJavaObject o = new AndroidJavaObject(className);
            o.calls.Add(new KeyValuePair<string, object[]>(methodName, args));
            // Any T other than AndroidJavaObject or one of its bases makes this cast throw
            // InvalidCastException, where Unity would give back the Java method's result.
            return (T)(object)o;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
}
