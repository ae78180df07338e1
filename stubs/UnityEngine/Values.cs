// Stand-in for the game engine's value types, static services (Debug, Application, PlayerPrefs, Random,
// Mathf, Screen, Input), assets and plain-state components (audio, animator, canvas group), and attributes.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return a + (b - a) * t;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }

    // Kept as Euler angles; the code only turns about single axes.
    public struct Quaternion
    {
        private Vector3 euler;

        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion { euler = new Vector3(x, y, z) };
        }

        public Vector3 eulerAngles
        {
            get { return new Vector3(Wrap(euler.x), Wrap(euler.y), Wrap(euler.z)); }
        }

        static float Wrap(float a)
        {
            a %= 360f;
            return a < 0 ? a + 360f : a;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Clamp01(float value)
        {
            return Clamp(value, 0f, 1f);
        }

        public static int CeilToInt(float f)
        {
            return (int)Math.Ceiling(f);
        }

        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        public static float InverseLerp(float a, float b, float value)
        {
            return a == b ? 0f : Clamp01((value - a) / (b - a));
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        /// <summary>min inclusive, max exclusive (min when they meet).</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : rng.Next(min, max);
        }
    }

    // A straight line between two keys; without keys, time itself clamped to 0..1.
    public class AnimationCurve
    {
        [SerializeField] private float t0, v0, t1 = 1f, v1 = 1f;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve { t0 = timeStart, v0 = valueStart, t1 = timeEnd, v1 = valueEnd };
        }

        public float Evaluate(float time)
        {
            return Mathf.Lerp(v0, v1, Mathf.InverseLerp(t0, t1, time));
        }
    }

    public enum KeyCode
    {
        Alpha1 = 49, Alpha2, Alpha3, Alpha4,
        U = 117
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum TextAnchor
    {
        MiddleRight = 5
    }

    public enum LogType
    {
        Error, Warning = 2, Log, Exception
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, Convert.ToString(message), "");
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args), "");
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, Convert.ToString(message), "");
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, Convert.ToString(message), "");
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        static void Write(LogType type, string message, string stackTrace)
        {
            string prefix = type == LogType.Log ? "" : type + ": ";
            Console.Error.WriteLine(prefix + message + (stackTrace.Length > 0 ? "\n" + stackTrace : ""));
            Application.Raise(message, stackTrace, type);
        }
    }

    public static class Application
    {
        static bool raising;

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// This is a fixed value, where Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        /// <summary>Reachable unless a test or the host says otherwise.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// This is a fixed string, not read from a build as Unity does.
        /// </summary>
        public static string bundleIdentifier { get { return "com.example.trix"; } }

        public static string loadedLevelName { get { return Engine.sceneName; } }

        public static void LoadLevel(string name)
        {
            Engine.LoadScene(name);
        }

        public static void OpenURL(string url)
        {
            // This only logs the address; Unity would open it.
            Debug.Log("OpenURL " + url);
        }

        internal static void Raise(string message, string stackTrace, LogType type)
        {
            var handler = logMessageReceived;
            if (handler == null || raising) return;
            raising = true;
            try
            {
                handler(message, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Exception in a log handler: " + e);
            }
            finally
            {
                raising = false;
            }
        }

        internal static void ClearLogHandlers()
        {
            logMessageReceived = null;
        }
    }

    /// <summary>Kept in memory; also in a JSON file when FilePath is set (loaded when set, written on change).</summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, string> s = new Dictionary<string, string>();
            public Dictionary<string, int> i = new Dictionary<string, int>();
            public Dictionary<string, float> f = new Dictionary<string, float>();
        }

        static Store store = new Store();
        static string path;

        public static string FilePath
        {
            get { return path; }
            set
            {
                path = value;
                store = path != null && File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
            }
        }

        internal static void Clear()
        {
            store = new Store();
        }

        public static bool HasKey(string key)
        {
            return store.s.ContainsKey(key) || store.i.ContainsKey(key) || store.f.ContainsKey(key);
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            string v;
            return store.s.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            DeleteKey(key);
            store.s[key] = value;
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int v;
            return store.i.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            DeleteKey(key);
            store.i[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            if (store.s.Remove(key) | store.i.Remove(key) | store.f.Remove(key)) Save();
        }

        public static void Save()
        {
            if (path != null) File.WriteAllText(path, JsonConvert.SerializeObject(store, Formatting.Indented));
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The height is a fixed value here rather than the real display's.
        /// </summary>
        public static int height { get { return 1080; } }
        public static int sleepTimeout { get; set; }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            // This is always false: no key input exists in this stub.
            return false;
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// The size is dropped; this texture holds no width, height or pixels.
        /// </summary>
        public Texture2D(int width, int height)
        {
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The arguments are ignored and an empty sprite returned, whereas Unity builds the
            // sprite from that region of the texture.
            return new Sprite();
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            // No sound plays; isPlaying stays true until Stop, whereas in Unity it turns false
            // once the clip ends.
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] public string lastTrigger;
        [NonSerialized] private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetTrigger(string name)
        {
            // Only the latest trigger name is kept, and no state machine runs, unlike Unity's
            // Animator.
            lastTrigger = name;
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
