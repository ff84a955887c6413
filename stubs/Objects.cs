// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform. Only what the game's scripts call; Instantiate clones a hierarchy
// with its public fields as Unity's serialization would, and Destroy takes effect at frame end.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class HideInInspector : Attribute { }

    public class Object
    {
        internal bool m_destroyed;
        private string m_name;

        public virtual string name { get { return m_name; } set { m_name = value; } }

        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        /// <summary>
        /// Equals compares references only, so a destroyed object is not Equals to null in this
        /// stub, unlike Unity, whose Equals treats a destroyed object as null the way == does.
        /// </summary>
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

        public static Object Instantiate(Object original) { return Engine.Clone(original); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object clone = Engine.Clone(original);
            Transform t = clone is GameObject ? ((GameObject)clone).transform : ((Component)clone).transform;
            t.position = position;
            t.rotation = rotation;
            return clone;
        }

        public static void Destroy(Object obj) { if (obj) Engine.s_destroyQueue.Add(obj); }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>Components of that type on active objects, as an array of the type asked for.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.s_objects)
            {
                if (!go.m_destroyed && go.activeInHierarchy)
                    foreach (Component c in go.m_components)
                        if (type.IsInstanceOfType(c)) found.Add(c);
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            AddComponent(typeof(Transform));
            Engine.s_objects.Add(this);
        }

        public Transform transform { get { return (Transform)m_components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy { get { return m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        /// <summary>
        /// Turning an object off only clears the flag, so its scripts get no OnDisable in this
        /// stub, unlike Unity, which calls OnDisable on each enabled script that goes inactive.
        /// </summary>
        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            if (!wasActive && activeInHierarchy) Engine.Activate(this);
        }

        public void SetActiveRecursively(bool value)
        {
            for (int i = 0; i < transform.childCount; i++) transform.GetChild(i).gameObject.SetActiveRecursively(value);
            SetActive(value);
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is MonoBehaviour) Engine.s_behaviours.Add((MonoBehaviour)c);
            if (!Engine.s_loading && !Engine.s_cloning && activeInHierarchy && c is MonoBehaviour) Engine.Awake((MonoBehaviour)c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public T GetComponentInChildren<T>() where T : Component
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> found) where T : Component
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_components)
                if (!c.m_destroyed && c is T) found.Add((T)c);
            for (int i = 0; i < go.transform.childCount; i++) Collect(go.transform.GetChild(i).gameObject, found);
        }

        /// <summary>Calls the method of that name, private ones too, on every script of the object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in m_components.ToArray())
                if (c is MonoBehaviour && !c.m_destroyed) Engine.Call((MonoBehaviour)c, methodName, value);
        }

        /// <summary>No pose data exists in the stand-in, so sampling leaves the pose as it is.</summary>
        public void SampleAnimation(AnimationClip clip, float time) { }

        /// <summary>
        /// A tag that was never defined just gives null in this stub, unlike Unity, which throws
        /// for an undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.s_objects)
                if (!go.m_destroyed && go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        public Collider collider { get { return m_gameObject.collider; } }
        public Renderer renderer { get { return m_gameObject.renderer; } }
        public Animation animation { get { return m_gameObject.animation; } }
        public ParticleSystem particleSystem { get { return m_gameObject.particleSystem; } }
        public Rigidbody rigidbody { get { return m_gameObject.rigidbody; } }
        public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return m_gameObject.GetComponentsInChildren<T>(); }
        public void SendMessage(string methodName, object value = null) { m_gameObject.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        internal bool m_awoken;
        internal bool m_started;

        public bool enabled
        {
            get { return m_enabled; }
            // Disabling sends no OnDisable in this stub, unlike Unity, which calls it when an
            // active script is turned off.
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (value && m_awoken && gameObject.activeInHierarchy && this is MonoBehaviour) Engine.Call((MonoBehaviour)this, "OnEnable", null);
            }
        }

        public bool isActiveAndEnabled { get { return m_enabled && !m_destroyed && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the method after delay seconds of scaled time, even if the object is inactive by then.</summary>
        public void Invoke(string methodName, float delay)
        {
            Engine.s_invokes.Add(new Engine.Pending { owner = this, name = methodName, time = Time.time + delay });
        }

        /// <summary>
        /// Nothing checks that the object is active, unlike Unity, which refuses to start a
        /// coroutine on an inactive object and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(string methodName)
        {
            IEnumerator routine = (IEnumerator)Engine.Find(GetType(), methodName).Invoke(this, null);
            return StartCoroutine(routine, methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }

        private Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            Engine.Pending p = new Engine.Pending { owner = this, name = methodName, routine = routine, time = Time.time };
            Engine.s_coroutines.Add(p);
            Engine.Step(p);
            return new Coroutine();
        }

        public void StopCoroutine(string methodName)
        {
            Engine.s_coroutines.RemoveAll(p => p.owner == this && p.name == methodName);
        }
    }

    public class Coroutine { }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public class Transform : Component
    {
        private Transform m_parent;
        private List<Transform> m_children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                Vector3 pos = position;
                Quaternion rot = rotation;
                if (m_parent != null) m_parent.m_children.Remove(this);
                m_parent = value;
                if (value != null) value.m_children.Add(this);
                position = pos;
                rotation = rot;
            }
        }

        public Transform root { get { return m_parent == null ? this : m_parent.root; } }
        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int index) { return m_children[index]; }
        internal List<Transform> children { get { return m_children; } }
        internal void Attach(Transform p) { m_parent = p; p.m_children.Add(this); }

        /// <summary>
        /// The parent's localScale is never applied here, unlike Unity, where a scaled parent also
        /// scales its children's world offsets.
        /// </summary>
        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.position + m_parent.rotation * localPosition; }
            set { localPosition = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
            set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
    }
}
