// Stand-in for the Unity engine's input, PlayerPrefs, Application, Debug, light, sound, animator and
// assets. Input is set by the host; sounds, URLs and logs are lines on the console.
using System;
using System.Collections.Generic;
using System.IO;
using BigGustave;

namespace UnityEngine
{
    public enum KeyCode { O, PageUp, PageDown, Keypad2, Keypad4, Keypad6, Keypad8 }

    public static class Input
    {
        public static Vector3 mousePosition;
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>
        /// True for as long as the host leaves the key in keysDown, unlike Unity, where GetKeyDown
        /// is true only in the frame the key went down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        /// <summary>
        /// An axis name that was never set gives 0 in this stub, unlike Unity, which throws an
        /// ArgumentException for an axis not set up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
    }

    /// <summary>Kept in playerprefs.txt under persistentDataPath, read at the first use there.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> prefs;
        internal static string file;

        static Dictionary<string, int> Prefs
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
                if (path == file) return prefs;
                file = path;
                prefs = new Dictionary<string, int>();
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path))
                        prefs[line.Split('=')[0]] = int.Parse(line.Split('=')[1]);
                return prefs;
            }
        }

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static int GetInt(string key) => Prefs.TryGetValue(key, out int v) ? v : 0;
        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static void DeleteKey(string key) => Prefs.Remove(key);

        public static void Save()
        {
            var lines = new List<string>();
            foreach (KeyValuePair<string, int> pair in Prefs) lines.Add(pair.Key + "=" + pair.Value);
            File.WriteAllLines(file, lines);
        }
    }

    public static class Application
    {
        public static string identifier = "", productName = "";
        /// <summary>The host plays as the editor does.</summary>
        public static bool isEditor = true;

        /// <summary>The folder in PERSISTENT_DATA_PATH, else one under the user's local data.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ??
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), productName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>There is no browser or store here: the address goes to the console.</summary>
        public static void OpenURL(string url) => Console.WriteLine("open URL: " + url);

        /// <summary>There is no renderer: a blank picture of the screen's size, under persistentDataPath.</summary>
        public static void CaptureScreenshot(string filename)
        {
            using FileStream file = File.Create(Path.Combine(persistentDataPath, filename));
            PngBuilder.Create(Screen.width, Screen.height, false).Save(file);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public LightShadows shadows;
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1f;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("sound: " + gameObject.name + (pitch != 1f ? " pitch " + pitch : ""));
        }

        public void Stop()
        {
            isPlaying = false;
            Console.WriteLine("sound: " + gameObject.name + " stopped");
        }
    }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public string text;
        public TextAsset(string text) { this.text = text; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction call in calls) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public bool interactable = true;
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 delta;
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
}
