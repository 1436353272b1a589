// Unity エンジンの代役: プレイヤーループ、コルーチン、シーン読み込み、Application/Time/Debug/Screen/Input。
// ホスト (example/) が Engine.Step を毎フレーム呼び、Unity のメッセージ (Start, Update ...) をリフレクションで探して呼ぶ。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> pendingAwake = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static string pendingLevel;

        // シーン名ごとの組み立て役 (Unity のシーンファイルの代わり)
        public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
        public static event Action<string> SceneLoaded;

        public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

        // Unity のメッセージを名前で探す (基底クラスの private も含む)
        internal static object Invoke(object target, string name, params object[] args)
        {
            Type type = target.GetType();
            if (!messages.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                }
                messages[(type, name)] = method;
            }
            if (method == null) return null;
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { args.Length > 0 ? args[0] : null });
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                return null;
            }
        }

        private static bool Live(Component c)
        {
            return !c.destroyed && !c.gameObject.isAsset && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        }

        // 1 フレーム進める: Awake, Start, Update, コルーチン, シーンの切り替え
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            RunAwake();
            foreach (MonoBehaviour b in AllBehaviours().Where(b => !b.started && b.awoken && Live(b)).ToList())
            {
                if (!Live(b) || b.started) continue;
                b.started = true;
                Invoke(b, "Start");
            }
            foreach (MonoBehaviour b in AllBehaviours().Where(b => b.started).ToList())
            {
                if (Live(b)) Invoke(b, "Update");
            }
            foreach (Coroutine co in coroutines.ToList())
            {
                // Coroutines of an inactive object are only skipped here and resume when it is
                // reactivated, whereas Unity stops them for good when the GameObject is
                // deactivated.
                if (!co.done && !co.owner.destroyed && co.owner.gameObject.activeInHierarchy) co.Step();
            }
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
            Input.EndFrame();
            if (pendingLevel != null) LoadLevelNow();
        }

        public static void RunAwake()
        {
            while (true)
            {
                Component next = pendingAwake.FirstOrDefault(c => c.destroyed || c.gameObject.isAsset || c.gameObject.activeInHierarchy);
                if (ReferenceEquals(next, null)) return;
                pendingAwake.Remove(next);
                if (next.destroyed || next.gameObject.isAsset) continue;
                next.awoken = true;
                Invoke(next, "Awake");
            }
        }

        private static IEnumerable<MonoBehaviour> AllBehaviours()
        {
            return objects.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>());
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in AllBehaviours().Where(Live).ToList()) Invoke(b, "OnApplicationPause", paused);
        }

        internal static void RequestLevel(string name) { pendingLevel = name; }

        public static void LoadLevelNow()
        {
            string name = pendingLevel;
            pendingLevel = null;
            foreach (GameObject go in objects.ToList().Where(o => o.transform.parent == null && !o.keepOnLoad)) Object.Destroy(go);
            coroutines.RemoveAll(c => c.owner.destroyed);
            Application.loadedLevelName = name;
            Debug.Log("[scene] " + name);
            if (!SceneBuilders.TryGetValue(name, out Action build)) throw new ArgumentException("no scene named " + name);
            build();
            SceneLoaded?.Invoke(name);
        }

        // 起動し直す (テスト用): オブジェクト、時間、入力を空にする
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) go.DestroyTree();
            objects.Clear(); pendingAwake.Clear(); coroutines.Clear(); pendingLevel = null;
            Time.time = 0; Time.frameCount = 0;
            Input.Clear();
        }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waiting;
        private float waitUntil;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal void Step()
        {
            if (waiting is WaitForSeconds && Time.time < waitUntil) return;
            if (waiting is WWW www && !www.isDone) return;
            if (waiting is Coroutine co && !co.done) return;
            waiting = null;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext()) { stack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                waiting = current;
                if (current is WaitForSeconds wait) waitUntil = Time.time + wait.seconds;
                return;
            }
            done = true;
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Spanish = 34, Unknown = 42 }

    public static class Application
    {
        /// <summary>
        /// Always reports Android, unlike Unity, which gives the platform that is actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("UNITY_LANGUAGE");
                // The language comes from the UNITY_LANGUAGE environment variable, matched by enum
                // name regardless of case, and falls back to English; Unity reads the operating
                // system's language instead.
                return Enum.TryParse(lang, true, out SystemLanguage value) ? value : SystemLanguage.English;
            }
        }
        public static string version { get; set; } = "1.0.0";
        public static int targetFrameRate { get; set; }
        public static string loadedLevelName { get; internal set; }
        public static bool isQuitting { get; private set; }

        public static void LoadLevel(string name) { Engine.RequestLevel(name); }
        /// <summary>
        /// Only logs the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("[OpenURL] " + url); }
        public static void Quit()
        {
            // Only logs, sets isQuitting and saves PlayerPrefs, and the host keeps running,
            // whereas Unity's Quit ends the player.
            Debug.Log("[Quit]");
            isQuitting = true;
            PlayerPrefs.Save();
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        /// <summary>
        /// Depends on UNITY_DEBUG_BUILD being exactly "1", not on how the player was built as in
        /// Unity.
        /// </summary>
        public static bool isDebugBuild { get { return Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD") == "1"; } }
        public static event Action<string> Logged;

        public static void Log(object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(text);
            Logged?.Invoke(text);
        }
        /// <summary>
        /// Warnings and errors go through Log with a text prefix, so the console and Logged
        /// subscribers see plain strings with no separate severity, unlike Unity's log types.
        /// </summary>
        public static void LogWarning(object message) { Log("Warning: " + message); }
        public static void LogError(object message) { Log("Error: " + message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void AssertFormat(bool condition, string format, params object[] args)
        {
            if (!condition) Log("Assertion failed: " + string.Format(format, args));
        }
    }

    public sealed class Screen
    {
        public static bool fullScreen { get; set; }
        /// <summary>
        /// Plain settable values with a fixed default size, unlike Unity, where width and height
        /// are read-only and follow the real window.
        /// </summary>
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 1136;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum KeyCode { None = 0, Escape = 27 }

    // 入力: ホストが Press/Release/PressKey で与え、ゲームの InputManager が読む
    public static class Input
    {
        private static readonly List<Touch> touches = new List<Touch>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        public static void Press(float x, float y)
        {
            TouchPhase phase = touches.Count == 0 ? TouchPhase.Began : TouchPhase.Moved;
            touches.Clear();
            touches.Add(new Touch { position = new Vector2(x, y), phase = phase });
        }
        public static void Release()
        {
            if (touches.Count == 0) return;
            Touch t = touches[0];
            t.phase = TouchPhase.Ended;
            touches[0] = t;
        }
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        internal static void EndFrame()
        {
            keysDown.Clear();
            for (int i = touches.Count - 1; i >= 0; i--)
            {
                Touch t = touches[i];
                if (t.phase == TouchPhase.Ended) { touches.RemoveAt(i); continue; }
                t.phase = TouchPhase.Stationary;
                touches[i] = t;
            }
        }
        internal static void Clear() { touches.Clear(); keysDown.Clear(); }
    }
}
