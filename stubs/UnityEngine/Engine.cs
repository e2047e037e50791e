/*
 * Stand-in for the Unity engine (not Unity itself): the frame loop, scene loading, message
 * dispatch and coroutines, with Time, Input, Application, Resources and Debug. The Engine class
 * is the handle that the player program (stubs/Player) drives: it registers scenes, loads one,
 * sets input and runs frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The frame loop, in Unity's order: Start for new behaviours, FixedUpdate and the physics
    /// step on the fixed step, Update, coroutines, LateUpdate, end-of-frame coroutines, then the
    /// frame's Destroy calls and a requested scene load.
    /// </summary>
    public static class Engine
    {
        /// <summary> Where Debug output and scene loads are written, each line with its frame. </summary>
        public static TextWriter output = Console.Out;
        /// <summary> Seconds of game time per frame before timeScale. </summary>
        public static float frameStep = 0.02f;

        internal static bool loading;
        internal static bool inFixedStep;
        private static readonly List<GameObject> s_Scene = new List<GameObject>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static readonly List<string> s_SceneNames = new List<string>();
        private static readonly List<Action> s_SceneBuilders = new List<Action>();
        private static int s_PendingLoad = -1;
        private static float s_FixedAccumulator;

        internal static int sceneCount { get { return s_SceneNames.Count; } }
        internal static int loadedScene = -1;
        internal static string SceneName(int index) { return s_SceneNames[index]; }
        internal static int SceneIndex(string name) { return s_SceneNames.IndexOf(name); }

        public static void RegisterScene(string name, Action build)
        {
            s_SceneNames.Add(name);
            s_SceneBuilders.Add(build);
        }

        /// <summary> Clears the scene list, the scene and the clock (each test starts from here). </summary>
        public static void Reset()
        {
            UnloadScene();
            s_SceneNames.Clear();
            s_SceneBuilders.Clear();
            s_PendingLoad = -1;
            loadedScene = -1;
            Time.Reset();
            Input.Reset();
        }

        /// <summary> Makes a prefab: the object and its children leave the scene and get no messages. </summary>
        public static GameObject MakeAsset(GameObject go)
        {
            go.isAsset = true;
            s_Scene.Remove(go);
            foreach (Transform child in go.transform.children) MakeAsset(child.gameObject);
            return go;
        }

        public static void Write(string line)
        {
            output.WriteLine("[" + Time.frameCount + "] " + line);
            output.Flush();
        }

        internal static void Register(GameObject go) { s_Scene.Add(go); }

        /// <summary> The loaded scene's objects, active or not, in creation order. </summary>
        public static List<GameObject> SceneObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in s_Scene) if (!go.destroyed) list.Add(go);
            return list;
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        public static void LoadScene(string name)
        {
            int index = SceneIndex(name);
            if (index < 0) throw new ArgumentException("No scene named " + name);
            LoadScene(index);
        }

        public static void LoadScene(int index)
        {
            s_PendingLoad = -1;
            UnloadScene();
            loadedScene = index;
            Write("Loading scene " + index + " " + s_SceneNames[index]);
            loading = true;
            try { s_SceneBuilders[index](); }
            finally { loading = false; }
            foreach (GameObject go in SceneObjects())
                if (go.transform.parent == null && go.activeInHierarchy) AwakenTree(go);
        }

        internal static void RequestLoad(int index)
        {
            if (index < 0 || index >= s_SceneNames.Count)
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
            else
                s_PendingLoad = index;
        }

        private static void UnloadScene()
        {
            foreach (GameObject go in s_Scene) MarkDestroyed(go);
            s_Scene.Clear();
            s_Coroutines.Clear();
            s_DestroyQueue.Clear();
            Physics.Clear();
        }

        /// <summary> Runs one frame. </summary>
        public static void Frame()
        {
            Time.BeginFrame(frameStep);
            RunStarts();
            s_FixedAccumulator += Time.deltaTime;
            while (s_FixedAccumulator >= Time.fixedDeltaTime - 1E-06f && Time.fixedDeltaTime > 0f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                inFixedStep = true;
                try
                {
                    Broadcast("FixedUpdate");
                    Physics.Simulate(Time.fixedDeltaTime);
                }
                finally { inFixedStep = false; }
            }
            Broadcast("Update");
            ResumeCoroutines(false);
            Broadcast("LateUpdate");
            ResumeCoroutines(true);
            FlushDestroy();
            Input.EndFrame();
            if (s_PendingLoad >= 0) LoadScene(s_PendingLoad);
        }

        /// <summary> Sends OnApplicationQuit to the scene's behaviours. </summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.gameObject.activeInHierarchy) Messages.Send(mb, "OnApplicationQuit");
        }

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in SceneObjects())
                foreach (Component c in go.components)
                    if (c is MonoBehaviour && !c.destroyed) list.Add((MonoBehaviour)c);
            return list;
        }

        private static bool Live(MonoBehaviour mb)
        {
            return !mb.destroyed && !mb.gameObject.destroyed && mb.gameObject.activeInHierarchy && mb.enabled;
        }

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in Behaviours())
                {
                    if (mb.started || !mb.awoken || !Live(mb)) continue;
                    mb.started = true;
                    any = true;
                    MethodInfo start = Messages.Find(mb.GetType(), "Start");
                    if (start == null) continue;
                    object result = Messages.Invoke(mb, start, null);
                    if (result is IEnumerator) mb.StartCoroutine((IEnumerator)result);
                }
            }
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && Live(mb)) Messages.Send(mb, message);
        }

        internal static void Awaken(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed) Messages.Send(mb, "OnEnable");
        }

        internal static void AwakenTree(GameObject go)
        {
            if (!go.activeInHierarchy || go.destroyed) return;
            foreach (Component c in go.components.ToArray()) Awaken(c);
            foreach (Transform child in go.transform.children.ToArray()) AwakenTree(child.gameObject);
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (active)
            {
                AwakenTree(go);
                return;
            }
            foreach (Component c in go.components)
                if (c is MonoBehaviour)
                {
                    ((MonoBehaviour)c).StopAllCoroutines();
                    if (((MonoBehaviour)c).enabled) Messages.Send((MonoBehaviour)c, "OnDisable");
                }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, false);
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
        {
            if (!mb.awoken) return;
            Messages.Send(mb, enabled ? "OnEnable" : "OnDisable");
        }

        internal static void AddCoroutine(Coroutine c) { s_Coroutines.Add(c); }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || c.owner.gameObject.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                if (c.ReadyToResume(endOfFrame)) c.Step();
            }
            s_Coroutines.RemoveAll(c => c.done);
        }

        internal static void QueueDestroy(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
            // Destroying a prefab asset is dropped here without a word, unlike Unity, which
            // refuses and logs an error.
            if (go != null && go.isAsset) return;
            if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
        }

        private static void FlushDestroy()
        {
            foreach (Object obj in s_DestroyQueue.ToArray())
            {
                if (obj.destroyed) continue;
                GameObject go = obj as GameObject;
                if (go != null)
                {
                    if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                    MarkDestroyed(go);
                }
                else
                {
                    Component c = (Component)obj;
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                    if (c is MonoBehaviour) Destroyed((MonoBehaviour)c);
                }
            }
            s_DestroyQueue.Clear();
            s_Scene.RemoveAll(g => g.destroyed);
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour) Destroyed((MonoBehaviour)c);
            }
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        /// <summary> Stops a destroyed behaviour's coroutines; OnDestroy goes to those that were awoken. </summary>
        private static void Destroyed(MonoBehaviour mb)
        {
            mb.StopAllCoroutines();
            // Only OnDestroy is sent, for scene unloads and Destroy calls alike. Unity first sends
            // OnDisable to an enabled behaviour on an active object, then OnDestroy.
            if (mb.awoken) Messages.Send(mb, "OnDestroy");
        }
    }

    /// <summary> Finds and calls Unity's message methods by name, public or not, most derived first. </summary>
    internal static class Messages
    {
        private static readonly Dictionary<string, MethodInfo> s_Cache = new Dictionary<string, MethodInfo>();

        public static MethodInfo Find(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + ":" + name;
            MethodInfo found;
            if (s_Cache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
            s_Cache[key] = found;
            return found;
        }

        public static void Send(Component target, string name, object arg = null)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return;
            object result = Invoke(target, m, m.GetParameters().Length == 0 ? null : new object[] { arg });
            if (result is IEnumerator && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
        }

        /// <summary> An exception in a script is logged and the frame goes on, as in Unity. </summary>
        public static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// An empty operation in this stub, with no isDone or progress. A coroutine that yields one
    /// resumes on the next frame, as after a null yield, while Unity waits until the operation is
    /// done.
    /// </summary>
    public class AsyncOperation : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal bool done;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private object m_Wait;
        private float m_ResumeTime;
        private int m_YieldFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            m_Stack.Push(routine);
            Engine.AddCoroutine(this);
        }

        internal bool ReadyToResume(bool endOfFrame)
        {
            if (m_Wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || m_YieldFrame >= Time.frameCount) return false;
            if (m_Wait is WaitForSeconds) return Time.time >= m_ResumeTime;
            if (m_Wait is Coroutine) return ((Coroutine)m_Wait).done;
            return true;
        }

        /// <summary> Runs the routine up to its next yield. </summary>
        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (done) return;
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    m_Stack.Push((IEnumerator)y);
                    continue;
                }
                m_Wait = y;
                m_YieldFrame = Time.frameCount;
                if (y is WaitForSeconds) m_ResumeTime = Time.time + ((WaitForSeconds)y).seconds;
                return;
            }
        }
    }

    public static class Time
    {
        private static float s_DeltaTime;

        /// <summary> Scaled frame time; inside FixedUpdate and the physics step, the fixed step. </summary>
        public static float deltaTime { get { return Engine.inFixedStep ? fixedDeltaTime : s_DeltaTime; } }
        public static float time { get; private set; }
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float step)
        {
            frameCount++;
            s_DeltaTime = step * timeScale;
            time += s_DeltaTime;
        }

        internal static void Reset()
        {
            s_DeltaTime = 0f;
            time = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Escape = 27,
        Space = 32,
        Comma = 44,
        Period = 46,
        Alpha1 = 49,
        Alpha5 = 53,
        Alpha6 = 54,
        N = 110,
        P = 112,
        R = 114,
        S = 115,
        T = 116,
        Z = 122,
        Delete = 127,
        LeftShift = 304,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    /// <summary> Input read from the state that the player program sets before each frame. </summary>
    public static class Input
    {
        private static HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_PrevHeld = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Held.Contains(key) && !s_PrevHeld.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

        public static float GetAxis(string axisName)
        {
            float value;
            if (!s_Axes.TryGetValue(axisName, out value))
                throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            return value;
        }

        public static void RegisterAxis(string axisName) { s_Axes[axisName] = 0f; }

        public static void SetKey(KeyCode key, bool held)
        {
            if (held) s_Held.Add(key); else s_Held.Remove(key);
        }

        public static void SetAxis(string axisName, float value)
        {
            GetAxis(axisName);
            s_Axes[axisName] = value;
        }

        public static void SetMousePosition(Vector3 position) { mousePosition = position; }

        internal static void EndFrame() { s_PrevHeld = new HashSet<KeyCode>(s_Held); }

        internal static void Reset()
        {
            s_Held.Clear();
            s_PrevHeld.Clear();
            foreach (string axis in new List<string>(s_Axes.Keys)) s_Axes[axis] = 0f;
            mousePosition = Vector3.zero;
        }
    }

    public static class Application
    {
        public static bool runInBackground;

        public static int loadedLevel { get { return Engine.loadedScene; } }
        public static string loadedLevelName { get { return Engine.loadedScene < 0 ? "" : Engine.SceneName(Engine.loadedScene); } }
        public static int levelCount { get { return Engine.sceneCount; } }

        /// <summary> The working folder's Assets/StreamingAssets, as in the Unity editor. </summary>
        public static string streamingAssetsPath { get { return Directory.GetCurrentDirectory() + "/Assets/StreamingAssets"; } }

        /// <summary> Takes effect at the end of the frame. </summary>
        public static void LoadLevel(int index) { Engine.RequestLoad(index); }

        public static void LoadLevel(string name)
        {
            int index = Engine.SceneIndex(name);
            if (index >= 0) Engine.RequestLoad(index);
            else Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            LoadLevel(name);
            // The load is only requested for the end of the frame, as LoadLevel does, so the
            // returned operation follows nothing. Unity loads in the background and reports
            // progress on it.
            return new AsyncOperation();
        }

        /// <summary>
        /// Only writes the address to the output, where Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) { Engine.Write("OpenURL " + url); }
    }

    public class TextAsset : Object { }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        /// <summary> The player program registers each asset under its Resources path. </summary>
        public static void Register(string path, Object asset) { s_Assets[path] = asset; }

        public static Object Load(string path)
        {
            Object asset;
            return s_Assets.TryGetValue(path, out asset) ? asset : null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Write(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Engine.Write("WARNING: " + message); }
        public static void LogError(object message) { Engine.Write("ERROR: " + message); }
        /// <summary> The exception and the script method it came from. </summary>
        public static void LogException(Exception exception)
        {
            string trace = exception.StackTrace ?? "";
            int end = trace.IndexOfAny(new[] { '\n', '[' });
            Engine.Write(exception.GetType().Name + ": " + exception.Message + " " + (end < 0 ? trace : trace.Substring(0, end)).Trim());
        }
        /// <summary>
        /// Empty body: nothing is drawn, while Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        /// <summary>
        /// Plain fields in this stub: setting them neither locks nor hides any cursor, as Unity's
        /// would.
        /// </summary>
        public static CursorLockMode lockState;
        public static bool visible = true;
    }
}
