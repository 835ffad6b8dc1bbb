// Stand-in for Unity's player loop and scene loading: the host API (StandIn) that runs frames and feeds input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>What the host, the start and the tests drive the engine stand-in with.</summary>
    public static class StandIn
    {
        /// <summary>One GUI.Label or GUI.DrawTexture call of a frame.</summary>
        public class Drawn
        {
            public string Kind;
            public Rect rect;
            public string text;
            public string texture;
            public float alpha;     // GUI.color.a at the call
        }

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public int frame;
        }

        private enum Msg { Awake, OnEnable, OnDisable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDestroy }

        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        internal static readonly List<string> prefabOrder = new List<string>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<KeyValuePair<Object, float>> timedDestroy = new List<KeyValuePair<Object, float>>();
        internal static readonly List<KeyValuePair<string, AsyncOperation>> pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
        private static readonly List<string> log = new List<string>();
        private static readonly Dictionary<Type, MethodInfo[]> messages = new Dictionary<Type, MethodInfo[]>();
        private static List<Component> deferred;    // set while a scene is built: woken after build()
        internal static int assetDepth;             // above 0 while a prefab is built
        internal static List<Drawn> drawing;        // set while OnGUI runs
        private static List<Drawn> lastGUI = new List<Drawn>();

        public static string DataFolder { get; set; } = Path.Combine(Path.GetTempPath(), "standin-data");
        public static bool QuitRequested { get; internal set; }
        public static IReadOnlyList<Drawn> LastGUI { get { return lastGUI; } }

        public static void AddScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>Built on the first Resources.Load of that path, as an asset outside the scene.</summary>
        public static void AddPrefab(string path, Func<GameObject> build)
        {
            if (!prefabs.ContainsKey(path))
            {
                prefabOrder.Add(path);
            }
            prefabs[path] = build;
        }

        /// <summary>Destroys every object not kept by DontDestroyOnLoad, then builds the scene; Awake and OnEnable follow the build.</summary>
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject g in objects.ToArray())
            {
                if (!g.destroyed && g.transform.parentT is null && !g.keepOnLoad)
                {
                    DestroyNow(g);
                }
            }
            Application.loadedLevelName = name;
            deferred = new List<Component>();
            try
            {
                build();
            }
            finally
            {
                List<Component> wake = deferred;
                deferred = null;
                foreach (Component c in wake)
                {
                    if (!c.destroyed && c.gameObject.activeInHierarchy)
                    {
                        Wake(c);
                    }
                }
            }
        }

        /// <summary>Forgets all objects, coroutines, time, input, log and GUI; scenes and prefabs stay registered.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                foreach (Component c in g.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            timedDestroy.Clear();
            pendingLoads.Clear();
            log.Clear();
            lastGUI = new List<Drawn>();
            deferred = null;
            assetDepth = 0;
            QuitRequested = false;
            Application.loadedLevelName = "";
            Resources.cache.Clear();
            Time.Reset();
            Input.Reset();
            GUI.Reset();
            Random.seed = Random.DefaultSeed;
        }

        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (float t = 0f; t < seconds - dt * 0.5f; t += dt)
            {
                Frame(dt);
            }
        }

        /// <summary>One frame in Unity's order.</summary>
        public static void Frame(float dt = 1f / 60f)
        {
            Time.Advance(dt);
            RunStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.inFixed = true;
                Time.fixedTime += Time.fixedDeltaTime;
                Send(Msg.FixedUpdate);
                Resume(Coroutine.Wait.Fixed);
                Time.inFixed = false;
            }
            RunStarts();
            Send(Msg.Update);
            foreach (Invocation i in invokes.ToArray())
            {
                if (Time.time >= i.due && Time.frameCount > i.frame && invokes.Remove(i)
                    && i.owner && i.owner.gameObject.activeInHierarchy)
                {
                    MethodInfo m = FindMessage(i.owner.GetType(), i.method);
                    if (m == null)
                    {
                        Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                    }
                    else
                    {
                        Call(i.owner, m, null);
                    }
                }
            }
            Resume(Coroutine.Wait.Frame);
            Resume(Coroutine.Wait.Seconds);
            Resume(Coroutine.Wait.Other);
            foreach (Component c in components.ToArray())
            {
                if (c is Animation a && a.live && !a.destroyed)
                {
                    a.Advance(Time.deltaTime);
                }
            }
            Send(Msg.LateUpdate);
            drawing = new List<Drawn>();
            // OnGUI runs once per frame here, unlike Unity, which calls it several times per
            // frame, once for each GUI event such as layout, repaint and input.
            Send(Msg.OnGUI);
            lastGUI = drawing;
            drawing = null;
            Resume(Coroutine.Wait.EndOfFrame);
            foreach (var t in timedDestroy.ToArray())
            {
                if (Time.time >= t.Value)
                {
                    timedDestroy.Remove(t);
                    pendingDestroy.Add(t.Key);
                }
            }
            while (pendingDestroy.Count > 0)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list)
                {
                    DestroyNow(o);
                }
            }
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
            while (pendingLoads.Count > 0)
            {
                var load = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                LoadScene(load.Key);
                load.Value.isDone = true;
            }
            Input.EndFrame();
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>GUI coordinates (0,0 top-left); Input.mousePosition gets screen coordinates (y up).</summary>
        public static void PointerDown(Vector2 guiPos)
        {
            Input.Pointer(guiPos);
            Input.mouseHeld = true;
            Input.mouseDown = true;
        }

        public static void PointerMove(Vector2 guiPos)
        {
            Input.Pointer(guiPos);
        }

        public static void PointerUp(Vector2 guiPos)
        {
            Input.Pointer(guiPos);
            Input.mouseHeld = false;
            Input.mouseUp = true;
        }

        public static void KeyDown(KeyCode k)
        {
            string key = k.ToString().ToLowerInvariant();
            Input.held.Add(key);
            Input.down.Add(key);
        }

        public static void KeyUp(KeyCode k)
        {
            string key = k.ToString().ToLowerInvariant();
            Input.held.Remove(key);
            Input.up.Add(key);
        }

        /// <summary>Everything logged since the last call.</summary>
        public static List<string> TakeLog()
        {
            var taken = new List<string>(log);
            log.Clear();
            return taken;
        }

        internal static void Log(string line)
        {
            log.Add(line);
        }

        // ---- the object model's side ----

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (Component c in components.ToArray())
            {
                if (!c.destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy)
                {
                    yield return c;
                }
            }
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                foreach (GameObject g in objects.ToArray())
                {
                    if (!g.destroyed && g.activeInHierarchy)
                    {
                        yield return g;
                    }
                }
            }
        }

        /// <summary>A new object tree joins the scene (unless a prefab is being built) and wakes.</summary>
        internal static void AddTree(GameObject g)
        {
            if (assetDepth > 0)
            {
                return;
            }
            g.inScene = true;
            objects.Add(g);
            foreach (Component c in g.components)
            {
                Added(c);
            }
            foreach (Transform child in g.transform.children)
            {
                AddTree(child.gameObject);
            }
        }

        internal static void Added(Component c)
        {
            if (!c.gameObject.inScene)
            {
                return;
            }
            components.Add(c);
            if (deferred != null)
            {
                deferred.Add(c);
            }
            else if (c.gameObject.activeInHierarchy)
            {
                Wake(c);
            }
        }

        /// <summary>Awake once, then OnEnable if enabled and active.</summary>
        internal static void Wake(Component c)
        {
            if (!(c is Behaviour b) || !c.gameObject.inScene || deferred != null || c.destroyed || !c.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!b.awake)
            {
                b.awake = true;
                Send(b, Msg.Awake);
            }
            if (b.enabledFlag && !b.live && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.live = true;
                Send(b, Msg.OnEnable);
            }
        }

        internal static void Sleep(Behaviour b)
        {
            if (b.live)
            {
                b.live = false;
                Send(b, Msg.OnDisable);
            }
        }

        internal static void ActiveChanged(GameObject g, bool was)
        {
            if (g.inScene && deferred == null && was != g.activeInHierarchy)
            {
                Walk(g, !was);
            }
        }

        private static void Walk(GameObject g, bool active)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (active)
                {
                    Wake(c);
                }
                else if (c is Behaviour b)
                {
                    Sleep(b);
                    (b as MonoBehaviour)?.StopAllCoroutines();
                }
            }
            foreach (Transform child in g.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Walk(child.gameObject, active);
                }
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed)
            {
                return;
            }
            if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (o is GameObject g)
            {
                if (g.activeInHierarchy)
                {
                    Walk(g, false);
                }
                DestroyTree(g);
                g.transform.Link(null);
            }
            else if (o is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                o.destroyed = true;
            }
        }

        private static void DestroyTree(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                DestroyComponent(c);
            }
            foreach (Transform child in g.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            g.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                Sleep(b);
                if (b is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
                    if (b.awake)
                    {
                        Send(b, Msg.OnDestroy);
                    }
                }
            }
            c.destroyed = true;
        }

        // ---- messages ----

        private static void RunStarts()
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour b && b.live && !b.started && !b.destroyed)
                {
                    b.started = true;
                    Send(b, Msg.Start);
                }
            }
        }

        private static void Send(Msg msg)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour b && b.live && b.started && !b.destroyed)
                {
                    if (msg == Msg.OnGUI)
                    {
                        GUI.Reset();
                    }
                    Send(b, msg);
                }
            }
        }

        private static void Send(Behaviour b, Msg msg)
        {
            if (!(b is MonoBehaviour))
            {
                return;
            }
            Type type = b.GetType();
            if (!messages.TryGetValue(type, out MethodInfo[] found))
            {
                found = new MethodInfo[Enum.GetValues(typeof(Msg)).Length];
                foreach (Msg m in Enum.GetValues(typeof(Msg)))
                {
                    found[(int)m] = FindMessage(type, m.ToString());
                }
                messages[type] = found;
            }
            if (found[(int)msg] != null)
            {
                Call(b, found[(int)msg], null);
            }
        }

        /// <summary>An instance method of the script class or its bases, public or not, with no parameter or one for arg.</summary>
        internal static MethodInfo FindMethod(Type type, string name, object arg)
        {
            MethodInfo zero = null, one = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 && zero == null)
                    {
                        zero = m;
                    }
                    else if (ps.Length == 1 && one == null && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
                    {
                        one = m;
                    }
                }
            }
            return arg == null ? zero ?? one : one ?? zero;
        }

        internal static MethodInfo FindMessage(Type type, string name)
        {
            MethodInfo m = FindMethod(type, name, null);
            return m != null && m.GetParameters().Length == 0 ? m : null;
        }

        /// <summary>Like Unity, an exception in a script is logged and the frame goes on; a returned IEnumerator runs as a coroutine.</summary>
        internal static void Call(Component target, MethodInfo m, object[] args)
        {
            try
            {
                object r = m.Invoke(target, args);
                if (r is IEnumerator e && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(e);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        private static void Resume(Coroutine.Wait phase)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || !co.Ready(phase))
                {
                    continue;
                }
                if (!co.owner || !co.owner.gameObject.activeInHierarchy)
                {
                    co.Stop();
                    continue;
                }
                co.Step();
            }
        }
    }
}
