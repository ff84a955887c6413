// Stand-in for the Unity engine's player loop: the scene's object lists, Awake/OnEnable/Start,
// FixedUpdate with the physics step, Update, Invoke, coroutines, LateUpdate, deferred Destroy and OnDestroy,
// messages by method name, application pause and quit. The host (example/) drives it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Pending
        {
            public MonoBehaviour owner;
            public string name;
            public float time;
            public int frame;
            public IEnumerator routine;
        }

        internal static List<GameObject> s_objects = new List<GameObject>();
        internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static List<Object> s_destroyQueue = new List<Object>();
        internal static List<Pending> s_invokes = new List<Pending>();
        internal static List<Pending> s_coroutines = new List<Pending>();
        internal static bool s_loading;
        internal static bool s_cloning;
        private static Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

        /// <summary>Exceptions thrown by scripts; as in Unity they are logged and the loop goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static bool HasQuit { get; private set; }

        /// <summary>Drops the whole scene and every engine state, as a new launch of the player.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray())
                if (!go.m_destroyed) DestroyTree(go);
            s_objects.Clear(); s_behaviours.Clear(); s_destroyQueue.Clear(); s_invokes.Clear(); s_coroutines.Clear();
            Errors.Clear();
            HasQuit = false;
            Time.Reset();
            Input.Reset();
            Physics.gravity = new Vector3(0, -9.81f, 0);
        }

        /// <summary>While the scene is being built, Awake waits; EndLoad wakes every active object.</summary>
        public static void BeginLoad() { s_loading = true; }

        public static void EndLoad()
        {
            s_loading = false;
            foreach (GameObject go in s_objects.ToArray())
                if (go.transform.parent == null && go.activeSelf) Activate(go);
        }

        public static void Frame(float dt)
        {
            Time.Advance(dt);
            MonoBehaviour[] all = s_behaviours.ToArray();
            foreach (MonoBehaviour b in all)
            {
                if (!b.m_started && b.m_awoken && b.isActiveAndEnabled)
                {
                    b.m_started = true;
                    Call(b, "Start", null);
                }
            }
            // FixedUpdate and the physics step run at most once per frame here, over the whole
            // frame time. Unity runs them zero or more times a frame at Time.fixedDeltaTime. A
            // frame with deltaTime 0 gets none.
            if (Time.deltaTime > 0)
            {
                RunPhase(all, "FixedUpdate");
                Physics.Simulate(Time.deltaTime);
            }
            RunPhase(all, "Update");
            foreach (Pending p in s_invokes.ToArray())
            {
                if (p.time <= Time.time && s_invokes.Remove(p) && !p.owner.m_destroyed) Call(p.owner, p.name, null);
            }
            foreach (Pending p in s_coroutines.ToArray())
            {
                if (!s_coroutines.Contains(p)) continue;
                if (p.owner.m_destroyed || !p.owner.gameObject.activeInHierarchy) s_coroutines.Remove(p);
                else if (p.time <= Time.time && p.frame < Time.frameCount) Step(p);
            }
            RunPhase(all, "LateUpdate");
            ProcessDestroy();
        }

        private static void RunPhase(MonoBehaviour[] all, string phase)
        {
            foreach (MonoBehaviour b in all)
                if (b.m_started && b.isActiveAndEnabled) Call(b, phase, null);
        }

        internal static void Step(Pending p)
        {
            bool more;
            try { more = p.routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (!more) { s_coroutines.Remove(p); return; }
            WaitForSeconds wait = p.routine.Current as WaitForSeconds;
            // Only WaitForSeconds gives a timed wait here. Any other yielded value resumes on a
            // later frame, including a nested Coroutine, which Unity would wait on until it
            // finishes.
            p.time = Time.time + (wait != null ? wait.m_seconds : 0f);
            p.frame = Time.frameCount;
        }

        /// <summary>Sends a message to every script on an active object (OnApplicationQuit, OnApplicationPause).</summary>
        public static void SendToAll(string methodName, object value = null)
        {
            foreach (MonoBehaviour b in s_behaviours.ToArray())
                if (!b.m_destroyed && b.gameObject.activeInHierarchy) Call(b, methodName, value);
        }

        public static void Quit()
        {
            if (HasQuit) return;
            HasQuit = true;
            SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        internal static void Activate(GameObject go)
        {
            if (s_loading || go.m_destroyed) return;
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || !go.activeInHierarchy) continue;
                if (!b.m_awoken) Awake(b);
                else if (b.m_enabled) Call(b, "OnEnable", null);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        internal static void Awake(MonoBehaviour b)
        {
            b.m_awoken = true;
            Call(b, "Awake", null);
            if (b.m_enabled && !b.m_destroyed) Call(b, "OnEnable", null);
        }

        internal static MethodInfo Find(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && m.GetParameters().Length <= 1 && (found == null || m.GetParameters().Length < found.GetParameters().Length)) found = m;
            }
            s_methods[key] = found;
            return found;
        }

        /// <summary>Calls a method by name with or without its one argument, as SendMessage does.</summary>
        internal static void Call(MonoBehaviour b, string name, object value)
        {
            MethodInfo m = Find(b.GetType(), name);
            if (m == null) return;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                if (value != null && !ps[0].ParameterType.IsInstanceOfType(value)) return;
                args = new object[] { value ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
                if (args[0] == null && ps[0].ParameterType.IsValueType) return;
            }
            try { m.Invoke(b, args); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        private static void Report(Exception e)
        {
            Errors.Add(e);
            Console.Error.WriteLine("Exception: " + e);
        }

        private static void ProcessDestroy()
        {
            while (s_destroyQueue.Count > 0)
            {
                Object[] queue = s_destroyQueue.ToArray();
                s_destroyQueue.Clear();
                foreach (Object o in queue)
                {
                    GameObject go = o as GameObject;
                    if (go != null) DestroyTree(go);
                    else if (o is Component && !o.m_destroyed)
                    {
                        o.m_destroyed = true;
                        ((Component)o).gameObject.m_components.Remove((Component)o);
                    }
                }
            }
            s_behaviours.RemoveAll(b => b.m_destroyed);
            s_objects.RemoveAll(g => g.m_destroyed);
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            foreach (Component c in go.m_components)
                if (c is MonoBehaviour && ((MonoBehaviour)c).m_awoken && !c.m_destroyed) Call((MonoBehaviour)c, "OnDestroy", null);
            go.m_destroyed = true;
            foreach (Component c in go.m_components) c.m_destroyed = true;
        }

        internal static Object Clone(Object original)
        {
            GameObject source = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            s_cloning = true;
            GameObject clone = CloneTree(source, null, map);
            s_cloning = false;
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (!(pair.Key is Component) || pair.Key is Transform) continue;
                // Only public instance fields are copied. Object references into the copied tree
                // are remapped and arrays are copied, but a public List or serializable class
                // instance stays shared with the original. Unity's Instantiate gives the clone its
                // own copies and also copies private fields marked SerializeField.
                foreach (FieldInfo f in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(pair.Value, MapValue(f.GetValue(pair.Key), map));
                }
                if (pair.Key is Behaviour) ((Behaviour)pair.Value).m_enabled = ((Behaviour)pair.Key).m_enabled;
            }
            if (!s_loading && clone.activeInHierarchy) Activate(clone);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.m_activeSelf = source.m_activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            if (parent != null) go.transform.Attach(parent);
            for (int i = 1; i < source.m_components.Count; i++)
                map[source.m_components[i]] = go.AddComponent(source.m_components[i].GetType());
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        private static object MapValue(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            Object mapped;
            if (!ReferenceEquals(o, null)) return map.TryGetValue(o, out mapped) ? mapped : o;
            Array array = value as Array;
            if (array == null) return value;
            array = (Array)array.Clone();
            if (typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
                for (int i = 0; i < array.Length; i++) array.SetValue(MapValue(array.GetValue(i), map), i);
            return array;
        }
    }
}
