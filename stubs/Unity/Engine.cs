// Stand-in for the Unity engine's player loop and runtime services: the scene, the frame (Awake, Start,
// FixedUpdate, trigger messages, Update, coroutines, destroys, scene loads), Time, Input, Screen,
// Application, Debug, PlayerPrefs, SceneManager, Resources and LayerMask. Only the host advances frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>The objects of the scene, in the order they were made.</summary>
        public static readonly List<GameObject> Objects = new List<GameObject>();
        /// <summary>While set, new objects are prefabs: outside the scene, for Instantiate and Resources.</summary>
        public static bool BuildingPrefabs;
        public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
        public static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
        public static readonly Dictionary<string, int> Layers = new Dictionary<string, int>();
        public static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        public static bool QuitRequested;

        internal static readonly List<(float time, Object obj)> destroyQueue = new List<(float, Object)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static HashSet<KeyCode> previousKeys = new HashSet<KeyCode>();
        private static int pendingScene = -1;
        private static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        private static readonly Dictionary<(Type, string, int, Type), MethodInfo> methods = new Dictionary<(Type, string, int, Type), MethodInfo>();

        /// <summary>Empties the scene and the frame state, then loads the scene.</summary>
        public static void Start(int scene)
        {
            Time.time = 0f;
            Time.frameCount = 0;
            Keys.Clear();
            previousKeys.Clear();
            QuitRequested = false;
            pendingScene = -1;
            LoadScene(scene);
        }

        private static void LoadScene(int scene)
        {
            foreach (var obj in Objects.ToArray()) DestroyNow(obj);
            Objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            contacts.Clear();
            Scenes[scene]();
        }

        internal static void RequestScene(int scene) => pendingScene = scene;

        public static void RunFrame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;

            bool started;
            do
            {
                started = false;
                foreach (var behaviour in Behaviours().Where(b => !b.started))
                {
                    if (!behaviour.isActiveAndEnabled) continue;
                    behaviour.started = true;
                    started = true;
                    Call(behaviour, "Start");
                }
            } while (started);

            foreach (var behaviour in Behaviours().Where(b => b.started)) if (behaviour.isActiveAndEnabled) Call(behaviour, "FixedUpdate");
            Triggers();
            foreach (var behaviour in Behaviours().Where(b => b.started)) if (behaviour.isActiveAndEnabled) Call(behaviour, "Update");

            foreach (var coroutine in coroutines.ToArray())
            {
                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy)
                    coroutines.Remove(coroutine);
                else if (Time.frameCount >= coroutine.resumeFrame && Time.time >= coroutine.resumeTime - 1e-4f && !Step(coroutine))
                    coroutines.Remove(coroutine);
            }

            foreach (var entry in destroyQueue.ToArray())
            {
                if (entry.time > Time.time + 1e-4f) continue;
                destroyQueue.Remove(entry);
                DestroyNow(entry.obj);
            }

            previousKeys = new HashSet<KeyCode>(Keys);
            if (pendingScene >= 0)
            {
                var scene = pendingScene;
                pendingScene = -1;
                LoadScene(scene);
            }
        }

        /// <summary>Runs a coroutine to its next yield; false when it has ended.</summary>
        internal static bool Step(Coroutine coroutine)
        {
            try
            {
                if (!coroutine.routine.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
            coroutine.resumeFrame = Time.frameCount + 1;
            coroutine.resumeTime = coroutine.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
            return true;
        }

        private static List<MonoBehaviour> Behaviours() =>
            Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        internal static void Awake(Component component)
        {
            if (component is MonoBehaviour behaviour && !behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
        }

        internal static void AwakeTree(GameObject root)
        {
            foreach (var obj in Tree(root).Where(o => o.activeInHierarchy && o.inScene).ToList())
                foreach (var component in obj.components.ToList()) Awake(component);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            // No OnDestroy is sent to the behaviours of the object or its children, unlike Unity,
            // which calls it on each behaviour that had awoken. Destroying a Transform is silently
            // ignored, unlike Unity, which refuses it with a logged error.
            if (obj is GameObject gameObject)
            {
                foreach (var child in gameObject.transform.children.ToList()) DestroyNow(child.gameObject);
                gameObject.transform.parent?.children.Remove(gameObject.transform);
                foreach (var component in gameObject.components) component.destroyed = true;
                Objects.Remove(gameObject);
            }
            else if (obj is Component component && !(obj is Transform))
            {
                component.gameObject.components.Remove(component);
            }
            else return;
            obj.destroyed = true;
        }

        internal static bool Call(MonoBehaviour behaviour, string name, params object[] args) => Call(behaviour, null, name, args);

        /// <summary>Calls the named method, of any visibility and marked with the marker attribute when one is
        /// given, on the behaviour; an exception is logged. False when it has no such method.</summary>
        internal static bool Call(MonoBehaviour behaviour, Type marker, string name, object[] args)
        {
            var key = (behaviour.GetType(), name, args.Length, marker);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var t = key.Item1; method == null && t != null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length && (marker == null || m.IsDefined(marker)));
                methods[key] = method;
            }
            if (method == null) return false;
            try
            {
                method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        /// <summary>Sends a message to every active behaviour of the scene that has such a method.</summary>
        public static void Broadcast(string name, params object[] args)
        {
            foreach (var behaviour in Behaviours()) Call(behaviour, name, args);
        }

        private static void SendMessage(GameObject target, string name, object arg)
        {
            foreach (var behaviour in target.components.OfType<MonoBehaviour>().ToList())
                if (behaviour.isActiveAndEnabled) Call(behaviour, name, arg);
        }

        /// <summary>OnTriggerEnter2D, Stay2D and Exit2D to both objects of each overlapping pair where one is
        /// a trigger, leaving out pairs within one hierarchy.</summary>
        private static void Triggers()
        {
            var colliders = Physics2D.Colliders().ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (var i = 0; i < colliders.Length; i++)
            {
                for (var j = i + 1; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && Root(a) != Root(b) && Physics2D.Overlaps(a, b.Center, b.WorldRadius))
                        now.Add((a, b));
                }
            }
            foreach (var (a, b) in now.ToList())
            {
                var message = contacts.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                SendMessage(a.gameObject, message, b);
                SendMessage(b.gameObject, message, a);
            }
            foreach (var (a, b) in contacts.Where(p => !now.Contains(p) && p.Item1 != null && p.Item2 != null).ToList())
            {
                SendMessage(a.gameObject, "OnTriggerExit2D", b);
                SendMessage(b.gameObject, "OnTriggerExit2D", a);
            }
            contacts = now;
        }

        private static Transform Root(Component c)
        {
            var t = c.transform;
            while (t.parent != null) t = t.parent;
            return t;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Every frame advances time by a fixed 0.02 seconds, the same as fixedDeltaTime, unlike
        /// Unity, where deltaTime is the measured length of the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        KeypadEnter, KeypadPlus, KeypadMinus, UpArrow, DownArrow, RightArrow, LeftArrow,
        LeftShift, RightShift, LeftControl, RightControl, PageUp, PageDown,
    }

    /// <summary>Keys are held by the host; the mouse stays at the screen's centre and the wheel at 0.</summary>
    public static class Input
    {
        public static bool GetKey(KeyCode key) => Engine.Keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Engine.Keys.Contains(key) && !Engine.previousKeys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !Engine.Keys.Contains(key) && Engine.previousKeys.Contains(key);
        public static Vector3 mousePosition => new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        /// <summary>
        /// Every axis reads 0 and no mouse button ever goes down or up, whatever keys the host
        /// holds, unlike Unity, which reads the configured axes (such as the arrow keys for
        /// Horizontal) and the real mouse.
        /// </summary>
        public static float GetAxis(string axisName) => 0f;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 1280 by 720 in this stub, unlike Unity, which reports the size of
        /// the game window.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static string dataPath => AppContext.BaseDirectory.Replace('\\', '/').TrimEnd('/') + "/Data";
        public static bool runInBackground { get; set; }

        /// <summary>Ends the program: the host stops after the command that quit.</summary>
        public static void Quit() => Engine.QuitRequested = true;

        internal static void Log(string message, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
            // Listeners always get an empty stack trace in this stub, unlike Unity, which passes
            // the trace of the log call.
            logMessageReceived?.Invoke(message, "", type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Log(message?.ToString(), LogType.Log);
        public static void LogWarning(object message) => Application.Log(message?.ToString(), LogType.Warning);
        public static void LogError(object message) => Application.Log(message?.ToString(), LogType.Error);
        public static void LogException(Exception e) => Application.Log(e.ToString(), LogType.Exception);
    }

    /// <summary>Kept as key and value lines in a file in the program's folder.</summary>
    public static class PlayerPrefs
    {
        private static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        private static Dictionary<string, string> values;

        private static Dictionary<string, string> Values => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetString(string key, string value)
        {
            // Each set rewrites the whole file at once in this stub, unlike Unity, which keeps
            // changes in memory until Save is called or the player quits.
            Values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save() => File.WriteAllLines(file, Values.Select(p => p.Key + "\t" + p.Value));
    }

    public static class Resources
    {
        /// <summary>The prefab that the host registered at that path, or null.</summary>
        public static T Load<T>(string path) where T : Object => Engine.Prefabs.TryGetValue(path, out var prefab) ? prefab as T : null;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static int NameToLayer(string layerName) => Engine.Layers.TryGetValue(layerName, out var layer) ? layer : -1;
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Replaces the scene with the one the host registered, at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex);
    }
}
