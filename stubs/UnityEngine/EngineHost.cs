// Stand-in for Unity's player loop: scene registry, messages, coroutines, destroy queue and the host API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static float frameStep = 0.02f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double due)> destroyQueue = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static double time;
        static double realtime;

        internal static double Now { get { return time; } }

        public static void Reset(int seed = 0)
        {
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            Physics.ResetState();
            time = 0;
            realtime = 0;
            Time.time = 0f;
            Time.realtimeSinceStartup = 0f;
            Time.deltaTime = 0f;
            Time.unscaledDeltaTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Time.inFixedStep = false;
            Random.InitState(seed);
            Input.ResetState();
            PlayerPrefs.ResetState();
            Screen.ResetState();
            Application.ResetState();
            SceneManagement.SceneManager.ResetState();
        }

        // A root object held out of the scene: no messages, not found; Instantiate clones it into the scene.
        public static GameObject Prefab(string name)
        {
            return new GameObject(name) { isPrefab = true };
        }

        public static void Run(float seconds)
        {
            double end = realtime + seconds - 1e-6;
            while (realtime < end)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            Time.frameCount++;
            realtime += frameStep;
            Time.realtimeSinceStartup = (float)realtime;
            Time.unscaledDeltaTime = frameStep;
            Time.deltaTime = frameStep * Time.timeScale;
            time += Time.deltaTime;
            Time.time = (float)time;
            // Exactly one FixedUpdate and one physics step of Time.fixedDeltaTime run per frame,
            // whatever frameStep is; Unity instead runs as many fixed steps as the elapsed scaled
            // time holds, which may be none or several.
            if (Time.timeScale > 0f)
            {
                RunStarts();
                Time.inFixedStep = true;
                try
                {
                    Broadcast("FixedUpdate");
                    Physics.Step(Time.fixedDeltaTime);
                }
                finally
                {
                    Time.inFixedStep = false;
                }
            }
            RunStarts();
            Broadcast("Update");
            RunCoroutines();
            Broadcast("LateUpdate");
            RunDestroys();
        }

        internal static void Register(GameObject g)
        {
            objects.Add(g);
        }

        internal static void Register(Component c)
        {
            components.Add(c);
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject g in objects.ToArray())
            {
                if (!g.IsLive)
                {
                    continue;
                }
                if (type.IsInstanceOfType(g))
                {
                    yield return g;
                }
                foreach (Component c in g.components.ToArray())
                {
                    if (type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        internal static IEnumerable<T> Live<T>() where T : Component
        {
            foreach (Component c in components.ToArray())
            {
                if (c is T t && !c.destroyed && c.go.IsLive)
                {
                    yield return t;
                }
            }
        }

        // Messages: found by name from the most derived type up (any access), first match only.
        static MethodInfo Find(Type type, string name)
        {
            if (!messages.TryGetValue((type, name), out MethodInfo found))
            {
                int arity = name.StartsWith("OnTrigger", StringComparison.Ordinal) ? 1 : 0;
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(flags))
                    {
                        ParameterInfo[] ps = m.GetParameters();
                        if (m.Name == name && ps.Length == arity && (arity == 0 || ps[0].ParameterType == typeof(Collider)))
                        {
                            found = m;
                            break;
                        }
                    }
                }
                messages[(type, name)] = found;
            }
            return found;
        }

        internal static void Send(Object target, string name, object arg = null)
        {
            if (target is MonoBehaviour || target is ScriptableObject)
            {
                MethodInfo m = Find(target.GetType(), name);
                // DoNotWrapExceptions lets a message's exception escape unwrapped and end the rest
                // of the frame; Unity instead logs it and goes on with the other scripts.
                m?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arg == null ? null : new[] { arg }, null);
            }
        }

        static void Broadcast(string name)
        {
            foreach (Component c in components.ToArray())
            {
                if (c.startSent && c.enabledSent && !c.destroyed)
                {
                    Send(c, name);
                }
            }
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Component c in components.ToArray())
                {
                    if (!c.startSent && c.enabledSent && !c.destroyed)
                    {
                        c.startSent = true;
                        any = true;
                        Send(c, "Start");
                    }
                }
            }
        }

        // Lifecycle: the component's object became (or is) active in the scene.
        internal static void Enable(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c.IsEnabled && !c.enabledSent && !c.destroyed && c.go.IsLive)
            {
                c.enabledSent = true;
                Send(c, "OnEnable");
            }
        }

        internal static void Disable(Component c)
        {
            if (c.enabledSent)
            {
                c.enabledSent = false;
                Send(c, "OnDisable");
            }
        }

        // Sends Awake/OnEnable or OnDisable over the hierarchy when g's being live in the scene changed.
        internal static void LiveChanged(GameObject g, bool wasLive)
        {
            if (g.IsLive != wasLive)
            {
                Propagate(g, !wasLive);
            }
        }

        static void Propagate(GameObject g, bool live)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (live)
                {
                    Enable(c);
                }
                else
                {
                    Disable(c);
                    StopCoroutines(c);
                }
            }
            foreach (Transform child in g.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Propagate(child.gameObject, live);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException(nameof(routine));
            }
            if (owner.destroyed || !owner.go.IsLive)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(Component owner)
        {
            foreach (Coroutine co in coroutines)
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    co.done = true;
                }
            }
        }

        // Runs the coroutine to its next yield: null or a number waits a frame, WaitForSeconds scaled
        // time, a Coroutine until it ends; a nested IEnumerator runs in place.
        static void Step(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            co.waitFor = null;
            while (!co.done)
            {
                IEnumerator e = co.stack.Peek();
                bool more;
                try
                {
                    more = e.MoveNext();
                }
                catch
                {
                    // A throwing coroutine is ended and the exception rethrown to the caller of
                    // StartCoroutine or Frame, whereas Unity logs it and ends only that coroutine.
                    co.done = true;
                    throw;
                }
                if (!more)
                {
                    co.stack.Pop();
                    co.done = co.stack.Count == 0;
                    continue;
                }
                object y = e.Current;
                if (y is IEnumerator inner)
                {
                    co.stack.Push(inner);
                    continue;
                }
                if (y is WaitForSeconds w)
                {
                    co.resumeAt = time + w.seconds;
                }
                else if (y is Coroutine other)
                {
                    co.waitFor = other;
                }
                return;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (co.owner.destroyed || !co.owner.go.IsLive)
                {
                    co.done = true;
                }
                else if (co.lastFrame != Time.frameCount && time + 1e-5 >= co.resumeAt && (co.waitFor == null || co.waitFor.done))
                {
                    Step(co);
                }
            }
            coroutines.RemoveAll(co => co.done);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            destroyQueue.Add((obj, delay > 0f ? time + delay : -1));
        }

        static void RunDestroys()
        {
            for (int i = 0; i < destroyQueue.Count; i++)
            {
                (Object obj, double due) = destroyQueue[i];
                if (due < 0 || time + 1e-5 >= due)
                {
                    destroyQueue.RemoveAt(i--);
                    DestroyNow(obj);
                }
            }
        }

        // Destroys now: OnDisable over the hierarchy (if it was active), then OnDestroy for what was awake.
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            // A Transform stands for its whole object here; Unity refuses to destroy a Transform
            // and logs an error instead.
            if (obj is Transform)
            {
                obj = ((Transform)obj).go;
            }
            if (obj is Component comp)
            {
                Disable(comp);
                StopCoroutines(comp);
                if (comp.awoken)
                {
                    Send(comp, "OnDestroy");
                }
                comp.go.components.RemoveAt(comp.go.components.FindIndex(c => ReferenceEquals(c, comp)));
                Remove(comp);
                return;
            }
            if (!(obj is GameObject g))
            {
                Send(obj, "OnDestroy");
                obj.destroyed = true;
                return;
            }
            var tree = new List<GameObject>();
            Gather(g, tree);
            if (g.IsLive)
            {
                Propagate(g, false);
            }
            foreach (GameObject o in tree)
            {
                foreach (Component c in o.components.ToArray())
                {
                    if (c.awoken && !c.destroyed)
                    {
                        Send(c, "OnDestroy");
                    }
                }
            }
            g.transform.AttachTo(null);
            foreach (GameObject o in tree)
            {
                o.components.ForEach(Remove);
                o.destroyed = true;
                objects.RemoveAt(objects.FindIndex(x => ReferenceEquals(x, o)));
            }
        }

        static void Gather(GameObject g, List<GameObject> tree)
        {
            tree.Add(g);
            foreach (Transform child in g.transform.children)
            {
                Gather(child.gameObject, tree);
            }
        }

        static void Remove(Component c)
        {
            StopCoroutines(c);
            c.destroyed = true;
            components.RemoveAt(components.FindIndex(x => ReferenceEquals(x, c)));
        }
    }
}
