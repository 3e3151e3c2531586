// Stand-in for the Unity engine API (UnityEngine): the player's frame loop, scenes, prefabs, messages and Instantiate cloning; driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every step advances by this fixed sixtieth of a second, which Run also assumes when
        /// turning seconds into frames; Unity's frame time follows real time and varies from frame
        /// to frame.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        public static Action<string> Print = s => Console.WriteLine(s);
        public static bool QuitRequested;
        public static string LastUrl;
        public static bool MouseHeld;

        class Build { public bool asset; public List<MonoBehaviour> created = new List<MonoBehaviour>(); }
        class Invocation { public MonoBehaviour owner; public string name; public float due; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly List<Build> builds = new List<Build>();
        internal static int pendingLevel = -1;
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static Build CurrentBuild { get { return builds.Count > 0 ? builds[builds.Count - 1] : null; } }
        internal static bool InAssetBuild { get { return builds.Count > 0 && builds[builds.Count - 1].asset; } }

        // ---- host API ----

        public static void Reset(string prefsFile = null)
        {
            foreach (GameObject g in objects) g.destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            scenes.Clear();
            assets.Clear();
            builds.Clear();
            pendingLevel = -1;
            QuitRequested = false;
            LastUrl = null;
            MouseHeld = false;
            Time.Reset();
            Screen.width = 1080;
            Screen.height = 1920;
            Input.Clear();
            PlayerPrefs.Open(prefsFile);
            Resources.ClearCache();
            Random.ResetFromEnvironment();
        }

        public static void RegisterScene(int index, Action build) { scenes[index] = build; }

        public static void LoadScene(int index)
        {
            // All live root objects are destroyed before the index is checked, so an unregistered
            // index leaves an empty scene; Unity logs an error for a scene index that is not in
            // the build and keeps the current scene loaded.
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.transform.parentTransform == null) DestroyNow(g);
            Action build;
            if (!scenes.TryGetValue(index, out build))
            {
                Print("[engine] scene " + index + " is not registered");
                return;
            }
            BuildScene(build);
        }

        internal static void LoadAdditive(int index)
        {
            Action build;
            if (scenes.TryGetValue(index, out build)) BuildScene(build);
            else Print("[engine] scene " + index + " is not registered");
        }

        static void BuildScene(Action build)
        {
            Build b = new Build();
            builds.Add(b);
            try { build(); }
            finally { builds.Remove(b); }
            foreach (MonoBehaviour mb in b.created) Activate(mb);
        }

        public static GameObject Prefab(string resourcesPath, Func<GameObject> build)
        {
            Build b = new Build { asset = true };
            builds.Add(b);
            GameObject root;
            try { root = build(); }
            finally { builds.Remove(b); }
            if (resourcesPath != null) Register(resourcesPath, root);
            return root;
        }

        public static void Register(string resourcesPath, Object asset) { assets[Resources.Normalize(resourcesPath)] = asset; }

        public static IEnumerable<T> Live<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
                if (c is T t && !c.destroyed && c.owner.activeInHierarchy) list.Add(t);
            return list;
        }

        public static void Message(Component target, string method, object arg = null)
        {
            if (!Object.IsNull(target)) SendMessage(target.owner, method, arg);
        }

        public static void KeyDown(KeyCode key) { Input.pendingKeys.Add(key); }
        public static void TouchAt(float x, float y) { Input.pendingTouches.Add(new Touch { position = new Vector2(x, y), phase = TouchPhase.Began }); }
        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds * 60.0 - 1e-4);
            for (int i = 0; i < frames; i++) Step();
        }

        public static void Step()
        {
            Time.Advance();
            Input.BeginFrame();

            for (int round = 0; round < 10; round++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in Behaviours())
                {
                    if (mb.started || !mb.awoken || !Runs(mb)) continue;
                    mb.started = true;
                    any = true;
                    Send(mb, "Start", null, false);
                }
                if (!any) break;
            }

            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && Runs(mb)) Send(mb, "Update", null, false);

            // Physics advances once per frame, after Update, by that frame's deltaTime, and no
            // FixedUpdate message is ever sent; Unity steps physics on its fixed timestep,
            // possibly several times or not at all in a frame, and calls FixedUpdate before
            // Update.
            Physics2D.Simulate(Time.deltaTime);

            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && Ready(co)) Resume(co);
            coroutines.RemoveAll(c => c.done);
            RunInvokes();

            Animator.UpdateAll();

            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && Runs(mb)) Send(mb, "LateUpdate", null, false);

            foreach (Camera cam in Live<Camera>())
            {
                if (!cam.enabled) continue;
                foreach (Component c in cam.owner.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && Runs(mb)) Send(mb, "OnPreRender", null, false);
            }

            UnityEngine.UI.ScrollRect.UpdateAll();

            // End of frame.
            for (int round = 0; round < 100; round++)
            {
                float now = Time.time;
                List<KeyValuePair<Object, float>> due = pendingDestroys.FindAll(p => p.Value <= now);
                if (due.Count == 0) break;
                pendingDestroys.RemoveAll(p => p.Value <= now);
                foreach (KeyValuePair<Object, float> p in due) DestroyNow(p.Key);
            }
            if (pendingLevel >= 0)
            {
                int level = pendingLevel;
                pendingLevel = -1;
                LoadScene(level);
            }
            Input.EndFrame();
        }

        static MonoBehaviour[] Behaviours() { return components.OfType<MonoBehaviour>().ToArray(); }

        static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.isEnabled && mb.owner.activeInHierarchy; }

        // ---- components and activation ----

        internal static void Attach(GameObject go, Component c)
        {
            c.owner = go;
            go.components.Add(c);
            if (!go.isAsset) components.Add(c);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform)) return go.transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            if (c is MonoBehaviour mb) Arrive(mb);
            return c;
        }

        // A new behaviour: Awake/OnEnable now, after the scene build, or never (assets).
        static void Arrive(MonoBehaviour mb)
        {
            if (mb.owner.isAsset) return;
            Build b = CurrentBuild;
            if (b == null) Activate(mb);
            else if (!b.asset) b.created.Add(mb);
        }

        static void Activate(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.owner.isAsset || !mb.owner.activeInHierarchy) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake", null, false);
            }
            if (!mb.destroyed && mb.isEnabled && !mb.enableSent && mb.owner.activeInHierarchy)
            {
                mb.enableSent = true;
                Send(mb, "OnEnable", null, false);
            }
        }

        internal static void ActiveChanged(GameObject go, bool before)
        {
            if (go.isAsset || go.destroyed) return;
            bool now = go.activeInHierarchy;
            if (now == before) return;
            if (!now) { Deactivate(go); return; }
            Build b = CurrentBuild;
            if (b == null) ActivateTree(go);
            else if (!b.asset) Collect(go, b.created);
        }

        static void Collect(GameObject go, List<MonoBehaviour> list)
        {
            list.AddRange(go.GetComponents<MonoBehaviour>());
            foreach (Transform t in go.transform.children) Collect(t.gameObject, list);
        }

        static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb) Activate(mb);
            foreach (Transform t in go.transform.children.ToArray())
                if (t.gameObject.active && go.activeInHierarchy) ActivateTree(t.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components)
                if (c is MonoBehaviour mb)
                {
                    // No OnDisable message is sent here, nor when a behaviour is disabled or
                    // destroyed, unlike Unity, which calls OnDisable in all three cases; only
                    // enableSent is cleared, so that OnEnable is sent again on reactivation.
                    mb.enableSent = false;
                    StopCoroutines(mb, co => true);
                }
            foreach (Transform t in go.transform.children)
                if (t.gameObject.active) Deactivate(t.gameObject);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.owner == null || mb.owner.isAsset || mb.destroyed) return;
            if (!mb.isEnabled) mb.enableSent = false;
            else if (mb.awoken && builds.Count == 0) Activate(mb);
        }

        // ---- destroy ----

        internal static void DestroyLater(Object o, float t)
        {
            if (Object.IsNull(o)) return;
            pendingDestroys.Add(new KeyValuePair<Object, float>(o, Time.time + t));
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            if ((o is GameObject ag && ag.isAsset) || (o is Component ac && ac.owner != null && ac.owner.isAsset))
            {
                Print("[engine] Destroying assets is not permitted: " + o.name);
                return;
            }
            if (o is GameObject go)
            {
                SendOnDestroy(go);
                Transform p = go.transform.parentTransform;
                if (p != null) RemoveRef(p.children, go.transform);
                Kill(go);
            }
            else if (o is Transform)
            {
                Print("[engine] Can't destroy Transform component of '" + o.name + "'");
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy", null, false);
                if (c.owner != null) RemoveRef(c.owner.components, c);
                KillComponent(c);
            }
            else o.destroyed = true;
        }

        static void SendOnDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Send(mb, "OnDestroy", null, false);
            foreach (Transform t in go.transform.children.ToArray())
                if (!t.destroyed) SendOnDestroy(t.gameObject);
        }

        static void Kill(GameObject go)
        {
            foreach (Transform t in go.transform.children.ToArray()) Kill(t.gameObject);
            foreach (Component c in go.components) KillComponent(c);
            go.destroyed = true;
            RemoveRef(objects, go);
        }

        // By reference: a destroyed Object equals null (and every other destroyed Object).
        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }

        static void KillComponent(Component c)
        {
            c.destroyed = true;
            RemoveRef(components, c);
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, co => true);
                CancelInvokes(mb);
            }
        }

        // ---- messages ----

        internal static MethodInfo[] FindMethods(Type type, string name)
        {
            MethodInfo[] found;
            if (methodCache.TryGetValue((type, name), out found)) return found;
            found = new MethodInfo[0];
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo[] ms = t.GetMethods(Declared).Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToArray();
                if (ms.Length > 0) { found = ms; break; }
            }
            methodCache[(type, name)] = found;
            return found;
        }

        static MethodInfo Pick(MethodInfo[] ms, bool hasArg)
        {
            MethodInfo zero = null, one = null;
            foreach (MethodInfo m in ms)
            {
                int n = m.GetParameters().Length;
                if (n == 0 && zero == null) zero = m;
                else if (n == 1 && one == null) one = m;
            }
            return hasArg ? (one ?? zero) : (zero ?? one);
        }

        static object[] Args(MethodInfo m, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 0) return null;
            Type pt = ps[0].ParameterType;
            if (arg == null) return new object[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
            if (!pt.IsInstanceOfType(arg) && arg is IConvertible)
            {
                try { arg = Convert.ChangeType(arg, pt); } catch (Exception) { }
            }
            return new object[] { arg };
        }

        // Calls a method by name (any access, most-derived declaring type); an IEnumerator result
        // is started as a coroutine. Exceptions are printed, as Unity logs them. False if no method.
        internal static bool Send(MonoBehaviour mb, string name, object arg, bool hasArg)
        {
            MethodInfo[] ms = FindMethods(mb.GetType(), name);
            if (ms.Length == 0) return false;
            MethodInfo m = Pick(ms, hasArg);
            if (m == null) return false;
            object result;
            try { result = m.Invoke(mb, Args(m, arg)); }
            catch (Exception e)
            {
                Report(e, mb.GetType(), name);
                return true;
            }
            if (result is IEnumerator routine) StartCoroutine(mb, routine, null);
            return true;
        }

        /// <summary>
        /// A message that no component has a method for is dropped without a word here, whereas
        /// Unity's SendMessage, with its default RequireReceiver option, logs an error.
        /// </summary>
        internal static void SendMessage(GameObject go, string name, object arg)
        {
            if (Object.IsNull(go) || go.isAsset || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Send(mb, name, arg, arg != null);
        }

        internal static void Report(Exception e, Type type, string method)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            string text = e.GetType().Name + ": " + e.Message + " (in " + type.Name + "." + method + ")";
            string trace = e.StackTrace;
            if (!string.IsNullOrEmpty(trace)) text += "\n" + trace.Split('\n')[0].TrimEnd();
            Print(text);
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (mb.destroyed || mb.owner.isAsset || !mb.owner.activeInHierarchy)
            {
                Print("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = mb, routine = routine, methodName = name };
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        internal static Coroutine StartCoroutineByName(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo[] ms = FindMethods(mb.GetType(), name).Where(m => typeof(IEnumerator).IsAssignableFrom(m.ReturnType)).ToArray();
            MethodInfo method = Pick(ms, arg != null);
            if (method == null)
            {
                Print("Coroutine '" + name + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = (IEnumerator)method.Invoke(mb, Args(method, arg));
            return StartCoroutine(mb, routine, name);
        }

        static void Resume(Coroutine co)
        {
            if (co.done) return;
            if (co.owner.destroyed || !co.owner.owner.activeInHierarchy) { co.done = true; return; }
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e)
            {
                string n = co.methodName ?? co.routine.GetType().Name;
                if (n.StartsWith("<") && n.IndexOf('>') > 1) n = n.Substring(1, n.IndexOf('>') - 1);
                Report(e, co.owner.GetType(), n);
                more = false;
            }
            if (!more) { co.done = true; return; }
            co.waitFor = co.routine.Current;
            co.readyFrame = Time.frameCount + 1;
        }

        static bool Ready(Coroutine co)
        {
            if (Time.frameCount < co.readyFrame) return false;
            object w = co.waitFor;
            if (w is AsyncOperation a) return a.isDone;
            if (w is WWW www) return www.isDone;
            if (w is Coroutine c) return c.done;
            // Any other yielded value, an IEnumerator included, lets the routine resume one frame
            // later; Unity runs a yielded IEnumerator as a nested coroutine and waits for it to
            // finish.
            return true;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines)
                if (ReferenceEquals(co.owner, mb) && which(co)) co.done = true;
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float t)
        {
            invokes.Add(new Invocation { owner = mb, name = name, due = Time.time + t });
        }

        internal static void CancelInvokes(MonoBehaviour mb) { invokes.RemoveAll(i => ReferenceEquals(i.owner, mb)); }

        static void RunInvokes()
        {
            float now = Time.time;
            List<Invocation> due = invokes.Where(i => i.due <= now).OrderBy(i => i.due).ToList();
            foreach (Invocation i in due)
            {
                if (!invokes.Remove(i) || i.owner.destroyed) continue;
                if (!Send(i.owner, i.name, null, false))
                    Print("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.name + " couldn't be called.");
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, bool posed, Vector3 pos, Quaternion rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject;
            if (src == null && original is Component oc) src = oc.owner;
            if (src == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component[]> pairs = new List<Component[]>();
            GameObject root = CloneTree(src, null, map, pairs);
            root.name = src.name + "(Clone)";
            Transform t = root.transform;
            if (posed)
            {
                t.localPosition = pos;
                t.localRotation = rot;
            }
            else
            {
                t.localPosition = src.transform.position;
                t.localRotation = src.transform.rotation;
                t.localScale = src.transform.lossyScale;
            }
            foreach (Component[] p in pairs) CopyFields(p[0], p[1], map, 0);
            foreach (Component[] p in pairs)
                if (p[1] is MonoBehaviour mb) Arrive(mb);
            return original is Component ? map[original] : root;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component[]> pairs)
        {
            GameObject dst = new GameObject(src.name);
            dst.tag = src.tag;
            dst.active = src.active;
            Transform st = src.transform, dt = dst.transform;
            map[src] = dst;
            map[st] = dt;
            dt.localPosition = st.localPosition;
            dt.localRotation = st.localRotation;
            dt.localScale = st.localScale;
            if (parent != null)
            {
                dt.parentTransform = parent;
                parent.children.Add(dt);
            }
            foreach (Component c in src.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                Component d = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(dst, d);
                if (c is Behaviour sb) ((Behaviour)d).isEnabled = sb.isEnabled;
                map[c] = d;
                pairs.Add(new[] { c, d });
            }
            foreach (Transform ch in st.children.ToArray())
                if (!ch.destroyed) CloneTree(ch.gameObject, dt, map, pairs);
            return dst;
        }

        // Copies what Unity serializes: public and [SerializeField] instance fields.
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the clone, while Unity's serialization replaces a null
            // field of a custom [Serializable] class type with a new instance.
            if (v == null) return null;
            if (v is Object o)
            {
                Object m;
                return map.TryGetValue(o, out m) ? m : o;
            }
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a && a.Rank == 1)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) nl.Add(CopyValue(e, map, depth));
                return nl;
            }
            // Delegates are copied and retargeted to the cloned objects here, while Unity does not
            // serialize plain delegate fields, so its clone keeps the value set by the field's
            // initializer.
            if (v is Delegate d)
            {
                Delegate result = null;
                foreach (Delegate part in d.GetInvocationList())
                {
                    Object target;
                    Object clone;
                    if ((target = part.Target as Object) != null && map.TryGetValue(target, out clone))
                        result = Delegate.Combine(result, Delegate.CreateDelegate(part.GetType(), clone, part.Method));
                    else
                        result = Delegate.Combine(result, part);
                }
                return result;
            }
            // [Serializable] classes of the game are copied by value, as Unity serializes them.
            if (t.IsDefined(typeof(SerializableAttribute), false) && depth < 8 && !(t.Namespace ?? "").StartsWith("System"))
            {
                object n = t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true)
                    : RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            // Other reference values, such as a Dictionary, a multidimensional array or a class
            // without [Serializable], are shared with the original here; Unity does not serialize
            // these, so its clone keeps the value from the field's initializer.
            return v;
        }
    }
}
