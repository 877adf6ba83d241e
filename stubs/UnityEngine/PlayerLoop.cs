// Stand-in for the Unity player's own loop: scenes, object lifetimes, script messages, Invoke, coroutines and frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public const float FrameTime = 1f / 30f;
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        static readonly Dictionary<string, Func<GameObject>> prefabMakers = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static List<Component> loading;
        static string pendingScene;
        static string activeScene = "";

        /// <summary>Messages of script callbacks that threw; a run or a test reads them.</summary>
        public static readonly List<string> Exceptions = new List<string>();
        public static bool QuitRequested { get; internal set; }
        internal static bool BuildingAsset { get; private set; }
        public static string ActiveScene { get { return activeScene; } }
        public static IList<string> SceneNames { get { return sceneOrder; } }

        class InvokeEntry { public MonoBehaviour target; public string method; public float time; public float repeat; }

        // ---- scene table -------------------------------------------------------------------
        public static void RegisterScene(string name, Action build) {
            if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
            scenes[name] = build;
        }
        public static void RegisterPrefab(string path, Func<GameObject> make) { prefabMakers[path] = make; prefabs.Remove(path); }

        /// <summary>Script fields that the scene being built leaves empty, as a scene file may.</summary>
        public static void LeaveEmpty(Component script, params string[] fields) { SceneWiring.LeaveEmpty(script, fields); }

        internal static GameObject Prefab(string path) {
            GameObject go;
            if (prefabs.TryGetValue(path, out go)) return go;
            Func<GameObject> make;
            if (!prefabMakers.TryGetValue(path, out make)) return null;
            bool was = BuildingAsset;
            BuildingAsset = true;
            List<Component> saved = loading;
            loading = new List<Component>();
            try {
                go = make();
                go.isAsset = true;
                List<Component> placed = go.GetComponentsInChildren<Component>(true).ToList();
                foreach (Component c in placed) SceneWiring.Wire(c, placed);
            } finally { BuildingAsset = was; loading = saved; }
            prefabs[path] = go;
            return go;
        }

        /// <summary>Forgets every object, scene and prefab: a fresh player, for the start of a run or a test.</summary>
        public static void Reset() {
            // A script's OnDisable may make new objects (an instance asked for once more); they go too.
            while (roots.Count > 0) { GameObject[] all = roots.ToArray(); roots.Clear(); foreach (GameObject r in all) Forget(r.transform); }
            pendingStart.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
            scenes.Clear(); sceneOrder.Clear(); prefabMakers.Clear(); prefabs.Clear();
            Exceptions.Clear(); loading = null; pendingScene = null; activeScene = ""; QuitRequested = false;
            Time.Reset(); Input.Reset(); PlayerPrefs.Reload(); SceneWiring.Forget();
        }

        static void Forget(Transform t) {
            foreach (Transform child in t.children) Forget(child);
            foreach (Component c in t.gameObject.components) {
                if (c is MonoBehaviour) Disable((MonoBehaviour)c);
                c.destroyed = true;
            }
            t.gameObject.destroyed = true;
        }

        public static void LoadScene(string name) {
            if (!scenes.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            pendingScene = name;
        }
        public static int SceneIndex(string name) { return sceneOrder.IndexOf(name); }

        /// <summary>Builds a scene at once, as the player does for the first scene.</summary>
        public static void StartScene(string name) {
            pendingScene = name;
            SwitchScene();
        }

        static void SwitchScene() {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject r in roots.ToArray()) if (!r.persistent) DestroyNow(r);
            activeScene = name;
            loading = new List<Component>();
            try { scenes[name](); }
            catch (Exception e) { LogException(e); }
            List<Component> built = loading;
            List<Component> placed = built.ToList();
            foreach (Component c in placed) SceneWiring.Wire(c, placed);
            loading = null;
            foreach (Component c in built) Awaken(c);
            int index = SceneIndex(name);
            foreach (MonoBehaviour m in InTree<MonoBehaviour>(null, false).ToArray()) CallByName(m, "OnLevelWasLoaded", index, false);
        }

        // ---- roots and finders -------------------------------------------------------------
        internal static void AddRoot(GameObject go) { if (!go.isAsset && !roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
        public static IEnumerable<GameObject> Roots() { return roots.Where(r => !r.destroyed).ToArray(); }

        /// <summary>Components of type T in a tree (every scene root when top is null), depth first.</summary>
        public static IEnumerable<T> InTree<T>(Transform top, bool includeInactive) {
            List<T> found = new List<T>();
            if (ReferenceEquals(top, null)) { foreach (GameObject r in Roots()) Collect(r.transform, includeInactive, found); }
            else Collect(top, includeInactive, found);
            return found;
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> found) {
            GameObject go = t.gameObject;
            if (go.destroyed || (!includeInactive && !go.activeSelf)) return;
            foreach (Component c in go.components) if (!c.destroyed && c is T) found.Add((T)(object)c);
            foreach (Transform child in t.children.ToArray()) Collect(child, includeInactive, found);
        }
        internal static IEnumerable<Object> SceneObjects(Type type, bool includeInactive) {
            if (typeof(GameObject).IsAssignableFrom(type))
                return InTree<Transform>(null, includeInactive).Select(t => (Object)t.gameObject);
            return InTree<Component>(null, includeInactive).Where(c => type.IsInstanceOfType(c)).Cast<Object>();
        }

        // ---- lifetimes ---------------------------------------------------------------------
        internal static void ComponentAdded(Component c) {
            if (c.gameObject.isAsset) return;
            if (loading != null) { loading.Add(c); return; }
            Awaken(c);
        }

        static void Awaken(Component c) {
            if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            MonoBehaviour m = c as MonoBehaviour;
            if (!c.awoken) {
                c.awoken = true;
                if (m != null) CallByName(m, "Awake", null, false);
            }
            if (m != null && m.enabledFlag && !m.enabledCalled && !m.destroyed && m.gameObject.activeInHierarchy) {
                m.enabledCalled = true;
                CallByName(m, "OnEnable", null, false);
                if (!m.started && !pendingStart.Contains(m)) pendingStart.Add(m);
            }
        }

        static void Disable(MonoBehaviour m) {
            if (!m.enabledCalled) return;
            m.enabledCalled = false;
            CallByName(m, "OnDisable", null, false);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive) {
            if (go.isAsset || go.destroyed) return;
            List<Component> all = InTree<Component>(go.transform, true).ToList();
            if (nowActive) {
                foreach (Component c in all) if (c.gameObject.activeInHierarchy && (loading == null || !loading.Contains(c))) Awaken(c);
            } else {
                foreach (Component c in all) {
                    MonoBehaviour m = c as MonoBehaviour;
                    if (m == null) continue;
                    Disable(m);
                    coroutines.RemoveAll(r => r.owner == m);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b) {
            MonoBehaviour m = b as MonoBehaviour;
            if (m == null || m.gameObject.isAsset || !m.awoken) return;
            if (m.enabledFlag) Awaken(m); else Disable(m);
        }

        internal static void ScheduleDestroy(Object o, float t) { destroys.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

        internal static void DestroyNow(Object o) {
            if (!Object.Alive(o)) return;
            GameObject go = o as GameObject;
            if (go != null) {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                roots.Remove(go);
                return;
            }
            Component comp = o as Component;
            // Destroying a Transform removes its whole game object here, while Unity refuses and
            // logs that the Transform can't be destroyed and only its game object can.
            if (comp is Transform) { DestroyNow(comp.gameObject); return; }
            if (comp != null) { DestroyComponent(comp); comp.gameObject.components.Remove(comp); return; }
            o.destroyed = true;
        }

        static void DestroyComponent(Component c) {
            MonoBehaviour m = c as MonoBehaviour;
            if (m != null) {
                Disable(m);
                if (m.awoken) CallByName(m, "OnDestroy", null, false);
                coroutines.RemoveAll(r => r.owner == m);
                invokes.RemoveAll(i => i.target == m);
                pendingStart.Remove(m);
            }
            c.destroyed = true;
        }

        // ---- Instantiate -------------------------------------------------------------------
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent) {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            // An asset that is not a game object comes back as a member-for-member copy keeping
            // its old name, while Unity's Instantiate adds "(Clone)" to the name of every copy.
            if (srcGo == null) return original.CopyAsset();
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> made = new List<Component>();
            GameObject copy = CopyTree(srcGo.transform, parent, map, made);
            copy.name = srcGo.name + "(Clone)";
            if (parent == null && !BuildingAsset) AddRoot(copy);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            foreach (KeyValuePair<Object, Object> pair in map) {
                Component from = pair.Key as Component;
                if (from != null && !(from is Transform)) SceneWiring.CopyFields(from, (Component)pair.Value, map);
            }
            if (!BuildingAsset) {
                if (loading != null) loading.AddRange(made);
                else foreach (Component c in made) Awaken(c);
            }
            return map[original];
        }

        static GameObject CopyTree(Transform src, Transform parent, Dictionary<Object, Object> map, List<Component> made) {
            GameObject from = src.gameObject;
            GameObject go = new GameObject(from.name, true);
            go.isAsset = BuildingAsset;
            go.tag = from.tag; go.layer = from.layer; go.activeSelfFlag = from.activeSelfFlag;
            Transform t = go.transform;
            t.localPosition = src.localPosition; t.localRotation = src.localRotation; t.localScale = src.localScale;
            if (parent != null) { t.parentT = parent; parent.children.Add(t); }
            map[from] = go; map[src] = t;
            foreach (Component c in from.components) {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType());
                n.Attach(go);
                go.components.Add(n);
                if (c is Behaviour) ((Behaviour)n).enabledFlag = ((Behaviour)c).enabledFlag;
                map[c] = n;
                made.Add(n);
            }
            foreach (Transform child in src.children) CopyTree(child, t, map, made);
            return go;
        }

        // ---- messages ----------------------------------------------------------------------
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int argCount) {
            string key = type.FullName + ":" + name + ":" + argCount;
            MethodInfo mi;
            if (methodCache.TryGetValue(key, out mi)) return mi;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == argCount || (argCount == 1 && n == 0)) { mi = m; break; }
                }
                if (mi != null) break;
            }
            methodCache[key] = mi;
            return mi;
        }

        /// <summary>Calls a script method by name, as Unity's messages do; an IEnumerator result runs as a coroutine.</summary>
        internal static bool CallByName(MonoBehaviour m, string name, object arg, bool requireReceiver) {
            MethodInfo mi = FindMethod(m.GetType(), name, arg == null ? 0 : 1);
            if (mi == null) {
                if (requireReceiver) Debug.LogError("Trying to Invoke method: " + m.GetType().Name + "." + name + " couldn't be called.");
                return false;
            }
            object result = Call(m, mi, arg);
            IEnumerator e = result as IEnumerator;
            if (e != null) StartCoroutine(m, e, name);
            return true;
        }

        static object Call(MonoBehaviour m, MethodInfo mi, object arg) {
            try {
                ParameterInfo[] ps = mi.GetParameters();
                object[] args = ps.Length == 0 ? null : new object[] { ConvertArg(arg, ps[0].ParameterType) };
                return mi.Invoke(m, args);
            } catch (TargetInvocationException e) {
                LogException(e.InnerException ?? e);
            } catch (Exception e) {
                LogException(e);
            }
            return null;
        }

        static object ConvertArg(object arg, Type type) {
            if (arg == null || type.IsInstanceOfType(arg)) return arg;
            try { return Convert.ChangeType(arg, type); } catch { return arg; }
        }

        internal static IEnumerator CallForEnumerator(MonoBehaviour m, string name, object arg) {
            MethodInfo mi = FindMethod(m.GetType(), name, arg == null ? 0 : 1);
            if (mi == null) { Debug.LogError("Coroutine '" + name + "' couldn't be started!"); return null; }
            return Call(m, mi, arg) as IEnumerator;
        }

        internal static void LogException(Exception e) {
            Exceptions.Add(e.GetType().Name + ": " + e.Message);
            Debug.LogException(e);
        }

        /// <summary>Runs a callback the way the player runs script code: an exception is logged and the loop goes on.</summary>
        public static void Guard(Action action) {
            try { action(); } catch (TargetInvocationException e) { LogException(e.InnerException ?? e); } catch (Exception e) { LogException(e); }
        }

        // ---- Invoke ------------------------------------------------------------------------
        internal static void AddInvoke(MonoBehaviour m, string method, float time, float repeat) {
            invokes.Add(new InvokeEntry { target = m, method = method, time = Time.time + Math.Max(0f, time), repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour m, string method) {
            invokes.RemoveAll(i => i.target == m && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour m, string method) {
            return invokes.Any(i => i.target == m && (method == null || i.method == method));
        }

        static void RunInvokes() {
            foreach (InvokeEntry i in invokes.OrderBy(i => i.time).ToArray()) {
                if (!invokes.Contains(i) || i.time > Time.time + 1e-5f) continue;
                if (!Object.Alive(i.target)) { invokes.Remove(i); continue; }
                if (i.repeat > 0) i.time += i.repeat; else invokes.Remove(i);
                if (i.target.gameObject.activeInHierarchy || i.repeat <= 0) CallByName(i.target, i.method, null, true);
            }
        }

        // ---- coroutines --------------------------------------------------------------------
        internal static Coroutine StartCoroutine(MonoBehaviour m, IEnumerator routine, string method) {
            Coroutine c = new Coroutine { owner = m, method = method };
            if (routine == null) { c.done = true; return c; }
            if (!m.gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + m.name + "' is inactive!");
                c.done = true;
                return c;
            }
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour m, Func<Coroutine, bool> which) {
            foreach (Coroutine c in coroutines.Where(c => c.owner == m && which(c)).ToArray()) { c.done = true; coroutines.Remove(c); }
        }

        static bool Waiting(Coroutine c, bool endOfFrame) {
            if (c.endOfFrame) return !endOfFrame;
            if (c.waitFrame >= Time.frameCount) return true;
            if (Time.time + 1e-5f < c.waitUntil) return true;
            Coroutine other = c.waitFor as Coroutine;
            if (other != null && !other.done) return true;
            CustomYieldInstruction custom = c.waitFor as CustomYieldInstruction;
            if (custom != null) {
                bool keep = false;
                Guard(() => keep = custom.keepWaiting);
                if (keep) return true;
            }
            return false;
        }

        static void RunCoroutines(bool endOfFrame) {
            foreach (Coroutine c in coroutines.ToArray()) {
                if (c.done || !coroutines.Contains(c)) continue;
                if (Waiting(c, endOfFrame)) continue;
                Step(c);
            }
        }

        static void Step(Coroutine c) {
            c.waitFor = null; c.waitUntil = 0; c.endOfFrame = false; c.waitFrame = Time.frameCount;
            while (c.stack.Count > 0) {
                IEnumerator top = c.stack.Peek();
                bool more = false;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); Finish(c); return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator && !(y is CustomYieldInstruction)) { c.stack.Push((IEnumerator)y); continue; }
                if (y is WaitForSeconds) c.waitUntil = Time.time + ((WaitForSeconds)y).seconds;
                else if (y is WaitForEndOfFrame) c.endOfFrame = true;
                else if (y is Coroutine || y is CustomYieldInstruction) c.waitFor = y;
                return;
            }
            Finish(c);
        }

        static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }

        // ---- the frame ---------------------------------------------------------------------
        /// <summary>Runs one frame: Start, Update, Invoke, coroutines, LateUpdate, end of frame, destroys, scene change.</summary>
        public static void Frame() {
            // This loop sends no FixedUpdate or OnGUI messages, unlike the Unity player.
            Time.Advance();
            foreach (MonoBehaviour m in pendingStart.ToArray()) {
                pendingStart.Remove(m);
                // Start runs here even if the script was disabled, or its object deactivated,
                // after OnEnable queued it. Unity waits until the script is active and enabled
                // again.
                if (m.destroyed || m.started) continue;
                m.started = true;
                CallByName(m, "Start", null, false);
            }
            List<MonoBehaviour> live = InTree<MonoBehaviour>(null, false).Where(m => m.started).ToList();
            foreach (MonoBehaviour m in live) if (m.isActiveAndEnabled) CallByName(m, "Update", null, false);
            RunInvokes();
            RunCoroutines(false);
            foreach (MonoBehaviour m in live) if (m.isActiveAndEnabled) CallByName(m, "LateUpdate", null, false);
            RunCoroutines(true);
            foreach (KeyValuePair<Object, float> d in destroys.ToArray())
                if (d.Value <= Time.time + 1e-5f) { destroys.Remove(d); DestroyNow(d.Key); }
            Input.EndFrame();
            PlayerPrefs.Flush();
            if (pendingScene != null) SwitchScene();
        }

        /// <summary>Runs frames for the given game seconds (unscaled).</summary>
        public static void Run(float seconds) {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }
    }
}
