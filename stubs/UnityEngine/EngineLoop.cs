// Stand-in for Unity's engine (UnityEngine): the player loop that Unity runs natively (messages,
// coroutines, destroy queue, scene loads, time and one-frame input), driven by the start and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameStep = 1f / 60f;

        public static int FrameCount { get; private set; }
        public static bool QuitRequested { get; internal set; }

        public static event Action BeforeUpdate;
        public static event Action AfterUpdate;
        public static event Action EndOfFrame;
        // (message, stack trace) of every exception thrown by a message, a coroutine or a loop event
        public static event Action<string, string> UnhandledException;

        internal static double time, realTime, levelLoadTime;
        internal static float deltaTime = FrameStep;
        internal static float timeScale = 1f;

        private static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<GameObject> prefabRoots = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<Object, double>> delayedDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
        private static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        internal static Scene activeScene = new Scene("");
        private static int building;
        private static bool inEndOfFrame;
        private static bool quitSent;

        // ---------------------------------------------------------------- scenes

        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            scenes[buildIndex] = new KeyValuePair<string, Action>(name, build);
        }

        public static void LoadFirstScene(int buildIndex = 0)
        {
            SwapScene(buildIndex);
        }

        internal static int SceneIndex(string name)
        {
            foreach (var pair in scenes)
                if (pair.Value.Key == name) return pair.Key;
            return -1;
        }

        internal static AsyncOperation RequestLoad(int buildIndex)
        {
            if (!scenes.ContainsKey(buildIndex))
            {
                if (buildIndex >= 0) Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded because it has not been registered");
                return null;
            }
            AsyncOperation op = new AsyncOperation(buildIndex);
            op.allowSceneActivation = true;
            pendingLoads.Add(op);
            return op;
        }

        private static void SwapScene(int buildIndex)
        {
            KeyValuePair<string, Action> entry;
            if (!scenes.TryGetValue(buildIndex, out entry))
            {
                Debug.LogError("Scene with build index " + buildIndex + " has not been registered");
                return;
            }
            foreach (GameObject root in roots.ToArray())
                if (!root.m_DontDestroy && !root.m_Destroyed) DestroyGameObject(root);
            Cleanup();
            activeScene = new Scene(entry.Key);
            levelLoadTime = time;
            building++;
            try
            {
                if (entry.Value != null) entry.Value();
            }
            catch (Exception e)
            {
                Report(e);
            }
            finally
            {
                building--;
            }
            foreach (GameObject root in AllRoots())
                Activate(root);
            SceneManager.RaiseSceneLoaded(activeScene);
        }

        /// <summary>Live root GameObjects of the scene and of DontDestroyOnLoad (no prefabs).</summary>
        public static GameObject[] AllRoots()
        {
            return roots.Where(r => !r.m_Destroyed).ToArray();
        }

        internal static void AddRoot(GameObject go)
        {
            if (go.m_IsPrefab) prefabRoots.Add(go);
            else roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            if (!roots.Remove(go)) prefabRoots.Remove(go);
        }

        /// <summary>A prefab asset: kept out of the scene (no messages, survives scene loads), to be
        /// given to Instantiate. Children parented under it and components added to it stay asleep.</summary>
        public static GameObject NewPrefab(string name)
        {
            return new GameObject(name, true);
        }

        /// <summary>Fills the serialized-field defaults of every component under go now (a builder
        /// may then set members of the filled objects); done anyway when a component first wakes.</summary>
        public static void FillDefaults(GameObject go)
        {
            foreach (Component c in go.GetComponentsInChildren<Component>(true))
                EngineClone.FillDefaults(c);
        }

        public static void Reset()
        {
            for (int pass = 0; pass < 5 && (roots.Count > 0 || prefabRoots.Count > 0); pass++)
            {
                foreach (GameObject root in roots.Concat(prefabRoots).ToArray())
                    if (!root.m_Destroyed) DestroyGameObject(root);
                roots.RemoveAll(r => r.m_Destroyed);
                prefabRoots.RemoveAll(r => r.m_Destroyed);
            }
            roots.Clear();
            prefabRoots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            delayedDestroy.Clear();
            pendingLoads.Clear();
            Camera.all.Clear();
            activeScene = new Scene("");
            time = realTime = levelLoadTime = 0;
            deltaTime = FrameStep;
            timeScale = 1f;
            FrameCount = 0;
            QuitRequested = false;
            quitSent = false;
            building = 0;
            inEndOfFrame = false;
            pendingKeys.Clear();
            currentKeys.Clear();
            mousePosition = new Vector3(0f, 0f, 0f);
            pendingMouse = null;
            for (int i = 0; i < 3; i++) pendingDown[i] = pendingUp[i] = curDown[i] = curUp[i] = held[i] = false;
        }

        // ---------------------------------------------------------------- the frame

        public static void Frame()
        {
            // One call is one whole frame, run when the caller asks: input, Start, Update,
            // coroutines, LateUpdate, end-of-frame coroutines, destroys, quit, scene load, then
            // time advances. Unlike Unity's loop there is no FixedUpdate, physics, OnGUI or
            // rendering step.
            ApplyInput();
            Raise(BeforeUpdate);

            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.m_Destroyed || b.m_Started || !b.m_EnabledNotified) continue;
                b.m_Started = true;
                IEnumerator routine = Send(b, "Start") as IEnumerator;
                if (routine != null) StartCoroutine(b, routine);
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.m_Destroyed && b.m_Started && b.m_EnabledNotified) Send(b, "Update");
            RunCoroutines();
            Raise(AfterUpdate);
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.m_Destroyed && b.m_Started && b.m_EnabledNotified) Send(b, "LateUpdate");
            inEndOfFrame = true;
            RunCoroutines();
            inEndOfFrame = false;

            ProcessDestroyQueue();
            // Application.Quit only sets a flag: OnApplicationQuit reaches each live behaviour
            // once, at the end of that frame, and later Frame calls keep running, whereas a Unity
            // player closes.
            if (QuitRequested && !quitSent)
            {
                quitSent = true;
                foreach (MonoBehaviour b in behaviours.ToArray())
                    if (!b.m_Destroyed) Send(b, "OnApplicationQuit");
            }
            AsyncOperation load = pendingLoads.FirstOrDefault(o => o.allowSceneActivation);
            if (load != null)
            {
                pendingLoads.Remove(load);
                SwapScene(load.m_BuildIndex);
                load.m_IsDone = true;
            }
            Raise(EndOfFrame);

            // Time moves by fixed steps, not by the clock as in Unity: with timeScale 0.5,
            // deltaTime becomes 1/120 s (about 0.00833) and time gains that, while realTime still
            // gains 1/60 s. The new deltaTime is set here at the end, so it is what the next frame
            // reads.
            deltaTime = FrameStep * timeScale;
            time += deltaTime;
            realTime += FrameStep;
            FrameCount++;
            Cleanup();
        }

        private static void Cleanup()
        {
            behaviours.RemoveAll(b => b.m_Destroyed);
            coroutines.RemoveAll(c => c.m_Done);
        }

        private static void Raise(Action action)
        {
            if (action == null) return;
            foreach (Action a in action.GetInvocationList())
            {
                try { a(); }
                catch (Exception e) { Report(e); }
            }
        }

        internal static void Report(Exception e)
        {
            Debug.LogError(e.ToString());
            Action<string, string> handler = UnhandledException;
            if (handler == null) return;
            foreach (Action<string, string> h in handler.GetInvocationList())
            {
                try { h(e.GetType().FullName + ": " + e.Message, e.StackTrace ?? ""); }
                catch (Exception inner) { Debug.LogError(inner.ToString()); }
            }
        }

        // ---------------------------------------------------------------- messages

        private static MethodInfo FindMessage(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!messageCache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                messageCache[type] = byName;
            }
            MethodInfo mi;
            if (byName.TryGetValue(name, out mi)) return mi;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                mi = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, Type.EmptyTypes, null);
                if (mi != null) break;
            }
            byName[name] = mi;
            return mi;
        }

        internal static object Send(MonoBehaviour b, string message)
        {
            MethodInfo mi = FindMessage(b.GetType(), message);
            if (mi == null) return null;
            try
            {
                return mi.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Report(e);
                return null;
            }
        }

        internal static void Register(MonoBehaviour b)
        {
            behaviours.Add(b);
        }

        internal static void WakeComponent(Component c)
        {
            if (building > 0 || c.m_Destroyed) return;
            GameObject go = c.m_GameObject;
            if (!go.activeInHierarchy) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                EngineClone.FillDefaults(c);
                if (c is MonoBehaviour) Send((MonoBehaviour)c, "Awake");
            }
            MonoBehaviour m = c as MonoBehaviour;
            if (m != null && !m.m_Destroyed && m.EnabledRaw && !m.m_EnabledNotified && go.activeInHierarchy)
            {
                m.m_EnabledNotified = true;
                Send(m, "OnEnable");
            }
        }

        internal static void Activate(GameObject go)
        {
            if (building > 0 || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
                WakeComponent(c);
            List<Transform> children = go.transform.m_Children;
            for (int i = 0; i < children.Count; i++)
                Activate(children[i].m_GameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour m = c as MonoBehaviour;
                if (m == null) continue;
                KillCoroutines(m);
                if (m.m_EnabledNotified)
                {
                    m.m_EnabledNotified = false;
                    Send(m, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                Deactivate(child.m_GameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour m = b as MonoBehaviour;
            if (m == null || building > 0 || !m.m_Awoken || m.m_Destroyed) return;
            if (m.EnabledRaw && !m.m_EnabledNotified && m.m_GameObject.activeInHierarchy)
            {
                m.m_EnabledNotified = true;
                Send(m, "OnEnable");
            }
            else if (!m.EnabledRaw && m.m_EnabledNotified)
            {
                m.m_EnabledNotified = false;
                Send(m, "OnDisable");
            }
        }

        // ---------------------------------------------------------------- destroy

        internal static void QueueDestroy(Object obj, float t)
        {
            if (t > 0f) delayedDestroy.Add(new KeyValuePair<Object, double>(obj, time + t));
            else if (!destroyQueue.Any(o => ReferenceEquals(o, obj))) destroyQueue.Add(obj);
        }

        private static void ProcessDestroyQueue()
        {
            for (int i = 0; i < delayedDestroy.Count; i++)
            {
                if (time + 1e-6 >= delayedDestroy[i].Value)
                {
                    destroyQueue.Add(delayedDestroy[i].Key);
                    delayedDestroy.RemoveAt(i--);
                }
            }
            for (int pass = 0; pass < 10 && destroyQueue.Count > 0; pass++)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject) DestroyGameObject((GameObject)obj);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component) DestroyComponent((Component)obj);
            else obj.m_Destroyed = true;
        }

        private static void CollectTree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.m_Children)
                CollectTree(child.m_GameObject, list);
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            CollectTree(go, all);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    MonoBehaviour m = c as MonoBehaviour;
                    if (m != null && m.m_EnabledNotified && !m.m_Destroyed)
                    {
                        m.m_EnabledNotified = false;
                        Send(m, "OnDisable");
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    MonoBehaviour m = c as MonoBehaviour;
                    if (m != null && m.m_Awoken && !m.m_Destroyed) Send(m, "OnDestroy");
                }
            }
            if (go.m_Destroyed) return;
            Transform parent = go.transform.m_Parent;
            if (parent != null) parent.m_Children.Remove(go.transform);
            else RemoveRoot(go);
            foreach (GameObject g in all)
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour) KillCoroutines((MonoBehaviour)c);
                }
            }
        }

        private static void DestroyComponent(Component c)
        {
            MonoBehaviour m = c as MonoBehaviour;
            if (m != null)
            {
                KillCoroutines(m);
                if (m.m_EnabledNotified)
                {
                    m.m_EnabledNotified = false;
                    Send(m, "OnDisable");
                }
                if (m.m_Awoken && !m.m_Destroyed) Send(m, "OnDestroy");
            }
            c.m_Destroyed = true;
            if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        private static void KillCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
                if (co.m_Owner == owner) co.m_Done = true;
        }

        private static void Step(Coroutine co)
        {
            while (true)
            {
                if (co.m_Stack.Count == 0)
                {
                    co.m_Done = true;
                    return;
                }
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    co.m_Done = true;
                    Report(e);
                    return;
                }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    co.m_Stack.Push((IEnumerator)y);
                    continue;
                }
                co.m_Wait = y;
                co.m_ResumeFrame = FrameCount + 1;
                if (y is WaitForSeconds) co.m_ResumeTime = time + ((WaitForSeconds)y).m_Seconds;
                else if (y is WaitForSecondsRealtime) co.m_ResumeTime = realTime + ((WaitForSecondsRealtime)y).m_Seconds;
                else if (y is WaitForEndOfFrame) co.m_ResumeFrame = inEndOfFrame ? FrameCount + 1 : FrameCount;
                return;
            }
        }

        private static bool Ready(Coroutine co)
        {
            if (co.m_Done) return false;
            if (co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy)
            {
                co.m_Done = true;
                return false;
            }
            if (FrameCount < co.m_ResumeFrame) return false;
            object y = co.m_Wait;
            if (y is WaitForEndOfFrame) return inEndOfFrame;
            if (inEndOfFrame) return false;
            if (y is WaitForSeconds) return time + 1e-6 >= co.m_ResumeTime;
            if (y is WaitForSecondsRealtime) return realTime + 1e-6 >= co.m_ResumeTime;
            if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
            if (y is Coroutine) return ((Coroutine)y).m_Done;
            return true;
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (Ready(co)) Step(co);
        }

        // ---------------------------------------------------------------- input

        private static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> currentKeys = new HashSet<KeyCode>();
        private static Vector3? pendingMouse;
        internal static Vector3 mousePosition = new Vector3(0f, 0f, 0f);
        private static readonly bool[] pendingDown = new bool[3], pendingUp = new bool[3];
        private static readonly bool[] curDown = new bool[3], curUp = new bool[3], held = new bool[3];

        /// <summary>
        /// Input comes only from these calls, not from a device: a key pressed here reads as down
        /// during the next Frame call only, and nothing tracks keys being held, as Unity's GetKey
        /// would.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            pendingKeys.Add(key);
        }

        public static void SetMouse(Vector3 pos, int button, bool down, bool up)
        {
            pendingMouse = pos;
            if (button < 0 || button > 2) return;
            if (down) pendingDown[button] = true;
            if (up) pendingUp[button] = true;
        }

        private static void ApplyInput()
        {
            HashSet<KeyCode> keys = currentKeys;
            currentKeys = pendingKeys;
            pendingKeys = keys;
            pendingKeys.Clear();
            if (pendingMouse.HasValue) mousePosition = pendingMouse.Value;
            pendingMouse = null;
            for (int i = 0; i < 3; i++)
            {
                curDown[i] = pendingDown[i];
                curUp[i] = pendingUp[i];
                pendingDown[i] = pendingUp[i] = false;
                if (curDown[i]) held[i] = true;
                if (curUp[i]) held[i] = false;
            }
        }

        internal static bool KeyDown(KeyCode key) { return currentKeys.Contains(key); }

        internal static bool MouseDown(int b) { return b >= 0 && b < 3 && curDown[b]; }
        internal static bool MouseUp(int b) { return b >= 0 && b < 3 && curUp[b]; }
        internal static bool MouseHeld(int b) { return b >= 0 && b < 3 && (held[b] || curDown[b]); }
    }
}
