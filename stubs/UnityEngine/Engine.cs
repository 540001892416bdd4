// Stand-in for the Unity player loop. Engine is the one class beyond Unity's API: the host (the example or a
// test) registers scenes, feeds input and runs frames through it. Messages are found by name with reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace UnityEngine
{
    public static class Engine
    {
        static List<GameObject> objects = new List<GameObject>();
        static List<Coroutine> routines = new List<Coroutine>();
        internal static List<Object> destroyQueue = new List<Object>();
        static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static List<GameObject> deferred;
        static int pendingScene = -1;
        internal static int activeScene = -1;
        static bool inEndOfFrame;
        static float deviceFps;
        internal static int frame;
        internal static double time;
        internal static string dataPath = System.IO.Path.GetTempPath();
        internal static SystemLanguage language = SystemLanguage.English;
        internal static int screenWidth = 720, screenHeight = 1280;
        internal static float axisH, axisV;
        internal static bool mouseLeft, mouseRightDown;
        internal static Vector3 mousePosition;
        internal static Dictionary<Animator, Dictionary<string, string>> clipEvents = new Dictionary<Animator, Dictionary<string, string>>();

        /// <summary>A fresh start, as a new process: no objects or scenes, time 0, every static field of this
        /// assembly (engine and game) back to its initial value, and dataPath as persistentDataPath.</summary>
        public static void Reset(string dataPath)
        {
            foreach (Type t in typeof(Engine).Assembly.GetTypes())
            {
                if (t.ContainsGenericParameters || t.IsEnum || t.IsInterface) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                if (t.TypeInitializer == null) continue;
                // Reflection will not run a type initializer twice; a call from IL does.
                DynamicMethod rerun = new DynamicMethod("cctor", null, Type.EmptyTypes, t.Module, true);
                ILGenerator il = rerun.GetILGenerator();
                il.Emit(OpCodes.Call, t.TypeInitializer);
                il.Emit(OpCodes.Ret);
                rerun.Invoke(null, null);
            }
            Engine.dataPath = dataPath;
        }

        public static void AddScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
        public static void SetLanguage(SystemLanguage l) { language = l; }
        public static void SetScreen(int width, int height) { screenWidth = width; screenHeight = height; }
        /// <summary>A slower device: frames take at least 1/fps seconds; 0 lifts it.</summary>
        public static void SetDeviceFps(float fps) { deviceFps = fps; }
        public static void SetAxes(float h, float v) { axisH = h; axisV = v; }
        /// <summary>A finger (left button) held at a screen pixel, or released.</summary>
        public static void SetTouch(bool held, Vector3 screen) { mouseLeft = held; mousePosition = screen; }
        /// <summary>The right button goes down for one frame at a screen pixel.</summary>
        public static void RightClick(Vector3 screen) { mouseRightDown = true; mousePosition = screen; }
        /// <summary>Ties an Animator trigger (null: the entry clip played when it is enabled) to a function that
        /// is sent to its object when that clip ends, as an animation event would.</summary>
        public static void TieClip(Animator a, string trigger, string function)
        {
            if (!clipEvents.ContainsKey(a)) clipEvents[a] = new Dictionary<string, string>();
            clipEvents[a][trigger ?? ""] = function;
        }
        /// <summary>An object kept out of the scene, for Instantiate; what is parented to it is out too.</summary>
        public static GameObject NewPrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.prefab = true;
            return go;
        }
        /// <summary>Builds objects as a scene load does: Awake and OnEnable come after the whole build.</summary>
        public static void Build(Action build)
        {
            List<GameObject> outer = deferred;
            deferred = new List<GameObject>();
            List<GameObject> built = deferred;
            try { build(); }
            finally { deferred = outer; }
            foreach (GameObject g in built) foreach (Component c in g.components.ToArray()) Refresh(c);
        }
        public static void Quit() { Send("OnApplicationQuit"); }
        public static void Pause(bool paused) { Send("OnApplicationPause", false, paused); }

        public static void Run(float seconds)
        {
            double end = time + seconds - 1e-6;
            while (time < end) Frame();
        }

        public static void Frame()
        {
            frame++;
            float dt = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            if (deviceFps > 0 && 1f / deviceFps > dt) dt = 1f / deviceFps;
            Time.deltaTime = dt;
            time += dt;
            Time.time = (float)time;
            foreach (Behaviour b in Behaviours()) if (b.live && !b.started) { b.started = true; Call(b, "Start"); }
            // FixedUpdate runs once each frame, with that frame's deltaTime, where Unity runs it
            // zero, one or more times a frame at its fixed timestep.
            Send("FixedUpdate", true);
            Physics.Step(dt);
            Send("Update", true);
            foreach (Coroutine c in routines.ToArray())
                if (!c.done && !c.endOfFrame && frame >= c.frame && time >= c.time - 1e-6) Step(c);
            Send("LateUpdate", true);
            inEndOfFrame = true;
            foreach (Coroutine c in routines.ToArray())
                if (!c.done && c.endOfFrame && frame >= c.frame) Step(c);
            inEndOfFrame = false;
            routines.RemoveAll(c => c.done);
            Application.splashDone = true;
            mouseRightDown = false;
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            if (pendingScene >= 0) LoadNow();
        }

        internal static void LoadScene(string name)
        {
            int i = scenes.FindIndex(s => s.Key == name);
            if (i < 0) Debug.Log("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            else pendingScene = i;
        }
        internal static void LoadScene(int index)
        {
            if (index < 0 || index >= scenes.Count) Debug.Log("Scene with build index " + index + " couldn't be loaded");
            else pendingScene = index;
        }
        internal static int SceneCount { get { return scenes.Count; } }
        internal static string SceneName(int i) { return i >= 0 && i < scenes.Count ? scenes[i].Key : ""; }

        static void LoadNow()
        {
            int index = pendingScene;
            pendingScene = -1;
            foreach (GameObject g in objects.ToArray())
                if (g.transform.parent == null && !g.keep && !g.prefab) DestroyNow(g);
            activeScene = index;
            Console.WriteLine("Loaded scene " + index + " \"" + scenes[index].Key + "\"");
            Build(scenes[index].Value);
            Send("OnLevelWasLoaded", false, index);
        }

        internal static void Register(GameObject g)
        {
            objects.Add(g);
            if (deferred != null) deferred.Add(g);
        }
        internal static List<GameObject> Live() { return objects.FindAll(g => g.InScene && !g.dying); }

        static List<Behaviour> Behaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject g in objects.ToArray()) foreach (Component c in g.components) if (c is Behaviour b) list.Add(b);
            return list;
        }

        /// <summary>Sends a message to every live behaviour (only started ones, for the per-frame messages).</summary>
        static void Send(string message, bool startedOnly = false, params object[] args)
        {
            foreach (Behaviour b in Behaviours())
                if (b.live && (!startedOnly || b.started)) Call(b, message, args.Length == 0 ? null : args);
        }

        static MethodInfo Method(Type type, string name, int args)
        {
            string key = type.FullName + "." + name + "/" + args;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == args) { m = mi; break; }
            methods[key] = m;
            return m;
        }

        /// <summary>Calls a message if the behaviour has it; an exception is printed and the frame goes on.</summary>
        internal static void Call(Component c, string message, object[] args = null)
        {
            MethodInfo m = Method(c.GetType(), message, args == null ? 0 : args.Length);
            if (m == null) return;
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Console.WriteLine("Exception in " + c.GetType().Name + "." + message + ": " + e.InnerException); }
        }
        /// <summary>Sends a function by name to every behaviour on an object, as an animation event does.</summary>
        internal static void SendMessage(GameObject g, string function)
        {
            foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour) Call(c, function);
        }

        internal static void RefreshTree(GameObject g)
        {
            foreach (Component c in g.components.ToArray()) Refresh(c);
            foreach (Transform child in g.transform.children.ToArray()) RefreshTree(child.gameObject);
        }

        /// <summary>Brings a component's messages in line with its state: Awake once its object is active in
        /// the scene, then OnEnable or OnDisable as it goes live or not; coroutines end when it goes inactive.</summary>
        internal static void Refresh(Component c)
        {
            GameObject g = c.go;
            if (deferred != null && deferred.Contains(g)) return;
            bool active = g.InScene && !c.destroyed && !g.dying && g.activeInHierarchy;
            if (active && !c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (!active) routines.ForEach(r => { if (r.owner == c) r.done = true; });
            Behaviour b = c as Behaviour;
            if (b == null) return;
            bool want = active && b.enabled && !c.dying;
            if (want && !b.live)
            {
                b.live = true;
                b.Enabled();
                Call(b, "OnEnable");
            }
            else if (!want && b.live)
            {
                b.live = false;
                Call(b, "OnDisable");
            }
        }

        /// <summary>
        /// Unity also sends OnDestroy to a behaviour that has been awakened when it is destroyed;
        /// here a destroyed behaviour gets only OnDisable, through Refresh.
        /// </summary>
        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            GameObject g = o as GameObject;
            if (g == null && o is Component c)
            {
                c.dying = true;
                Refresh(c);
                c.destroyed = true;
                c.go.components.Remove(c);
                return;
            }
            if (g == null) { o.destroyed = true; return; }
            MarkDying(g);
            RefreshTree(g);
            MarkDestroyed(g);
            if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
        }
        static void MarkDying(GameObject g)
        {
            g.dying = true;
            foreach (Transform t in g.transform.children) MarkDying(t.gameObject);
        }
        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            objects.Remove(g);
            foreach (Component c in g.components) c.destroyed = true;
            foreach (Transform t in g.transform.children) MarkDestroyed(t.gameObject);
        }

        internal static Coroutine StartRoutine(Behaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { routine = routine, owner = owner };
            if (!owner.go.activeInHierarchy || owner.destroyed)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return c;
            }
            routines.Add(c);
            Step(c);
            return c;
        }
        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Console.WriteLine("Exception in coroutine of " + c.owner.GetType().Name + ": " + e); more = false; }
            if (!more) { c.done = true; return; }
            object y = c.routine.Current;
            c.endOfFrame = y is WaitForEndOfFrame;
            c.frame = c.endOfFrame && !inEndOfFrame ? frame : frame + 1;
            c.time = y is WaitForSeconds w ? time + w.seconds : 0;
        }

        /// <summary>Instantiate: copies an object with its children and its components' field values, pointing
        /// references inside the copied hierarchy at the copies, then wakes the copy up.</summary>
        internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = null;
            Build(() =>
            {
                copy = CloneTree(original, null, map);
                copy.name = original.name + "(Clone)";
                // Unity's Instantiate copies and remaps only serialized fields. Here every
                // instance field of a copied component that points into the original hierarchy is
                // pointed at its copy, private and non-serialized fields included.
                foreach (Object o in map.Values)
                    for (Type t = o.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            Object v = f.GetValue(o) as Object;
                            if ((object)v != null && map.ContainsKey(v)) f.SetValue(o, map[v]);
                        }
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            });
            return copy;
        }
        static GameObject CloneTree(GameObject g, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(g.name);
            map[g] = copy;
            copy.tag = g.tag;
            copy.layer = g.layer;
            if (!g.activeSelf) copy.SetActive(false);
            copy.transform.parent = parent;
            copy.transform.localPosition = g.transform.localPosition;
            copy.transform.localRotation = g.transform.localRotation;
            copy.transform.localScale = g.transform.localScale;
            map[g.transform] = copy.transform;
            foreach (Component c in g.components)
            {
                if (c is Transform) continue;
                Component cc = (Component)c.CloneMembers();
                cc.go = copy;
                cc.awoken = false;
                if (cc is Behaviour b) { b.live = false; b.started = false; }
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in g.transform.children) CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }
    }
}
