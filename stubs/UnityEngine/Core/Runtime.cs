// Stand-in for the Unity engine's runtime services: Time (a fixed step per frame, so runs repeat),
// Application, Debug (to standard error), coroutine yield instructions, Input (keys the start feeds),
// SystemInfo (a device id kept per data folder), Resources (prefabs from the start's builders, text
// from data/, blank placeholders for art) and TextAsset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        private static float timeScaleValue = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return timeScaleValue; }
            set { timeScaleValue = Mathf.Max(0f, value); }
        }

        internal static void Advance(float step)
        {
            frameCount++;
            deltaTime = step * timeScaleValue;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
            unscaledTime += step;
            realtimeSinceStartup += step;
        }

        internal static void LevelLoaded()
        {
            timeSinceLevelLoad = 0f;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
            frameCount = 0;
            timeScaleValue = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        public static string persistentDataPath { get { return Engine.DataPath; } }
        /// <summary>
        /// A fixed value in this stub. Unity reports the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string version { get { return Engine.Version; } }
        /// <summary>
        /// A fixed value in this stub. Unity returns the bundle identifier set in the player
        /// settings.
        /// </summary>
        public static string identifier { get { return "com.game.arena"; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool QuitRequested { get; private set; }

        public static void OpenURL(string url)
        {
            // Unity opens the URL in the device's browser. This stub only logs it.
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            // Unity closes the player. This stub only raises QuitRequested, so the running code
            // keeps going until something reads that flag.
            QuitRequested = true;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Every message logged, for the start and the tests; the console gets them too.</summary>
        public static event Action<LogType, string> Logged;
        public static bool ToConsole = true;

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (Logged != null)
                Logged(type, text);
            if (ToConsole)
                Console.Error.WriteLine("[" + type + "] " + text);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        internal static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    #region Coroutines
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly string MethodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal int frame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner;
            Routine = routine;
            MethodName = methodName;
            stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float until = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        internal float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0f)
                    until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < until - 1e-5f)
                    return true;
                until = -1f;
                return false;
            }
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Unity's operations read false until they finish. Here an operation reads as finished
        /// from construction unless a subclass clears the flag.
        /// </summary>
        public bool isDone { get; protected internal set; } = true;
    }
    #endregion

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        private static readonly HashSet<KeyCode> downThisFrame = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static int frame = -1;

        /// <summary>The start's "axis" command: a joystick or key axis held at this value until set again.</summary>
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = Mathf.Clamp(value, -1f, 1f);
        }

        internal static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        /// <summary>The start's "key" command: the key reads as pressed during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            if (frame != Time.frameCount + 1)
                downThisFrame.Clear();
            downThisFrame.Add(key);
            frame = Time.frameCount + 1;
        }

        internal static void Reset()
        {
            downThisFrame.Clear();
            axes.Clear();
            frame = -1;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return frame == Time.frameCount && downThisFrame.Contains(key);
        }

        /// <summary>
        /// Fixed values in this stub: no button ever reads as pressed and the pointer stays at
        /// zero, unlike Unity, which reports the real mouse or touch.
        /// </summary>
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
    }

    public static class SystemInfo
    {
        /// <summary>Stable for a data folder, as a device's id is: made once and kept in it.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Path.Combine(Engine.DataPath, "device_id");
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(Engine.DataPath);
                    File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(path).Trim();
            }
        }
    }

    public class TextAsset : Object
    {
        internal TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        private static Object Load(string path, Type type)
        {
            GameObject prefab = Engine.LoadPrefab(path);
            if (prefab != null && (type == typeof(Object) || type == typeof(GameObject)))
                return prefab;
            if (prefab != null && typeof(Component).IsAssignableFrom(type))
                return prefab.GetComponent(type);
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                foreach (string candidate in new[] { path, path + ".json", path + ".txt", path + ".csv" })
                {
                    string file = Path.Combine(Engine.ContentPath, candidate);
                    if (File.Exists(file))
                        return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(path) };
                }
                return null;
            }
            if (type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
                return null;
            // Unity returns null when nothing is found at the path. This stub returns a blank
            // instance of any other concrete type, kept per type and path, and makes a new one if
            // the cached one was destroyed.
            string key = type.FullName + ":" + path;
            Object placeholder;
            if (!placeholders.TryGetValue(key, out placeholder) || placeholder == null)
            {
                placeholder = (Object)Activator.CreateInstance(type, true);
                placeholder.name = Path.GetFileName(path);
                placeholders[key] = placeholder;
            }
            return placeholder;
        }

        /// <summary>The objects of the loaded scenes of that type, inactive ones included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            // Unity's version also returns assets and prefabs that are in no scene. This stub
            // returns only objects that FindObjects knows, so loaded prefabs are not included
            // unless that method returns them.
            return Engine.FindObjects(typeof(T), true).Cast<T>().ToArray();
        }
    }
}
