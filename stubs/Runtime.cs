// Stand-in for the Unity engine's services: a tiny physics step and raycasts on box bounds, Time,
// Input as the host feeds it, PlayerPrefs kept in a file, Resources read from the Resources folder
// beside the game, Application.Quit and the screen size.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
        public Vector3 relativeVelocity;
        public Vector3 impactForceSum;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
    }

    /// <summary>
    /// Bodies fall under gravity and move by their velocity; a joint holds its connected body; two
    /// colliders that start to overlap (one at least with a body, not of one root) both get
    /// OnCollisionEnter; a moving body that meets a collider without a body stops there.
    /// </summary>
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        private static HashSet<Tuple<Collider, Collider>> s_contacts = new HashSet<Tuple<Collider, Collider>>();

        private static List<T> All<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.s_objects)
                if (!go.m_destroyed && go.activeInHierarchy)
                    foreach (Component c in go.m_components)
                        if (c is T && !c.m_destroyed) found.Add((T)c);
            return found;
        }

        internal static void Simulate(float dt)
        {
            List<Rigidbody> bodies = All<Rigidbody>();
            Dictionary<Rigidbody, int> order = new Dictionary<Rigidbody, int>();
            for (int i = 0; i < bodies.Count; i++) order[bodies[i]] = i;
            Dictionary<Rigidbody, Vector3> before = new Dictionary<Rigidbody, Vector3>();
            foreach (Rigidbody rb in bodies)
            {
                if (rb.isKinematic) continue;
                before[rb] = rb.position;
                if (rb.useGravity) rb.velocity += gravity * dt;
                rb.velocity *= Mathf.Clamp01(1f - rb.drag * dt);
                rb.position += rb.velocity * dt;
            }
            foreach (Joint joint in All<Joint>())
            {
                Rigidbody rb = joint.connectedBody;
                if (rb == null || rb.isKinematic || !before.ContainsKey(rb)) continue;
                rb.position = joint.transform.position;
                rb.velocity = (rb.position - before[rb]) / dt;
            }
            List<Collider> colliders = All<Collider>().FindAll(c => c.enabled);
            HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();
            foreach (Rigidbody rb in bodies)
            {
                Collider a = rb.GetComponent<Collider>();
                if (a == null || !a.enabled) continue;
                foreach (Collider b in colliders)
                {
                    Rigidbody other = b.attachedRigidbody;
                    if (b == a || a.transform.root == b.transform.root) continue;
                    if (other != null && order[other] < order[rb]) continue;
                    if (!a.bounds.Intersects(b.bounds, 0.001f)) continue;
                    Tuple<Collider, Collider> pair = Tuple.Create(a, b);
                    touching.Add(pair);
                    bool isNew = !s_contacts.Contains(pair);
                    Collision onA = null, onB = null;
                    if (isNew)
                    {
                        Vector3 relative = rb.velocity - (other != null ? other.velocity : Vector3.zero);
                        float mass = (rb.isKinematic ? 0 : rb.mass) + (other != null && !other.isKinematic ? other.mass : 0);
                        Bounds ab = a.bounds, bb = b.bounds;
                        ContactPoint[] contact = { new ContactPoint { point = (Vector3.Max(ab.min, bb.min) + Vector3.Min(ab.max, bb.max)) * 0.5f } };
                        onA = new Collision { collider = b, contacts = contact, relativeVelocity = relative, impactForceSum = relative * (mass / dt) };
                        onB = new Collision { collider = a, contacts = contact, relativeVelocity = -relative, impactForceSum = -relative * (mass / dt) };
                    }
                    if (other == null && !rb.isKinematic) PushOut(rb, a, b);
                    if (isNew)
                    {
                        a.gameObject.SendMessage("OnCollisionEnter", onA);
                        b.gameObject.SendMessage("OnCollisionEnter", onB);
                    }
                }
            }
            s_contacts = touching;
        }

        private static void PushOut(Rigidbody rb, Collider a, Collider b)
        {
            Bounds ab = a.bounds, bb = b.bounds;
            float[] push = { bb.max.x - ab.min.x, bb.min.x - ab.max.x, bb.max.y - ab.min.y, bb.min.y - ab.max.y, bb.max.z - ab.min.z, bb.min.z - ab.max.z };
            int best = 0;
            for (int i = 1; i < push.Length; i++) if (Math.Abs(push[i]) < Math.Abs(push[best])) best = i;
            Vector3 move = best < 2 ? new Vector3(push[best], 0, 0) : best < 4 ? new Vector3(0, push[best], 0) : new Vector3(0, 0, push[best]);
            if (move.magnitude > 0) rb.position += move;
            rb.velocity = Vector3.zero;
        }

        public static bool Raycast(Ray ray, float distance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, distance, layerMask);
        }

        /// <summary>The nearest enabled collider on an active object of the mask's layers.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance = float.MaxValue, int layerMask = -1)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            foreach (Collider c in All<Collider>())
            {
                // The default mask of -1 includes the Ignore Raycast layer, unlike Unity, whose
                // default mask leaves that layer out.
                if (!c.enabled || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
                float d = c.bounds.IntersectRay(ray);
                if (d >= 0 && d <= distance && d < hit.distance) hit = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c };
            }
            return hit.collider != null;
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale = 1f;
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; private set; }

        internal static void Reset() { time = deltaTime = realtimeSinceStartup = 0; timeScale = 1f; frameCount = 0; }

        /// <summary>
        /// realtimeSinceStartup grows by the step the host passes in, not by the wall clock as in
        /// Unity.
        /// </summary>
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            realtimeSinceStartup += dt;
            frameCount++;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
        public int tapCount;
    }

    /// <summary>Touches and keys as the host sets them for the coming frame; the mouse follows touch 0.</summary>
    public static class Input
    {
        private static Touch[] s_touches = new Touch[0];
        private static bool s_escape;

        public static void Set(Touch[] touches, bool escape)
        {
            s_touches = touches;
            s_escape = escape;
        }

        internal static void Reset() { Set(new Touch[0], false); }

        public static int touchCount { get { return s_touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
        public static Vector3 mousePosition { get { return s_touches.Length > 0 ? (Vector3)s_touches[0].position : Vector3.zero; } }
        /// <summary>
        /// The button argument is ignored, so every button reports touch 0, whereas Unity tells the
        /// left, right and middle buttons apart.
        /// </summary>
        public static bool GetMouseButton(int button) { return s_touches.Length > 0 && s_touches[0].phase != TouchPhase.Ended; }
        public static bool GetMouseButtonDown(int button) { return s_touches.Length > 0 && s_touches[0].phase == TouchPhase.Began; }
        public static bool GetMouseButtonUp(int button) { return s_touches.Length > 0 && s_touches[0].phase == TouchPhase.Ended; }
        public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && s_escape; }
    }

    /// <summary>Kept in a file whose path the host sets, written on Save and on quit.</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Every value is kept as text, so GetString on a key set by SetInt gives its digits and
        /// GetInt on text that is not a number throws, whereas Unity keeps each value's type and
        /// gives the default on a mismatch.
        /// </summary>
        private static Dictionary<string, string> s_values = new Dictionary<string, string>();
        private static string s_path;

        public static void Open(string path)
        {
            s_path = path;
            s_values.Clear();
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0) s_values[line.Substring(0, tab)] = line.Substring(tab + 1);
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v;
            return s_values.TryGetValue(key, out v) ? int.Parse(v) : defaultValue;
        }

        public static void SetInt(string key, int value) { s_values[key] = value.ToString(); }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return s_values.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetString(string key, string value) { s_values[key] = value; }

        public static void Save()
        {
            if (s_path == null) return;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in s_values) lines.Add(pair.Key + "\t" + pair.Value);
            File.WriteAllLines(s_path, lines);
        }
    }

    public static class Resources
    {
        /// <summary>The file of that name, any extension, from the Resources folder beside the game.</summary>
        public static Object Load(string name)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (!Directory.Exists(folder)) return null;
            // Whatever the file holds comes back as a TextAsset of its text, unlike Unity, which
            // loads each asset as its own type.
            foreach (string file in Directory.GetFiles(folder))
                if (Path.GetFileNameWithoutExtension(file) == name) return new TextAsset(File.ReadAllText(file)) { name = name };
            return null;
        }
    }

    public static class Application
    {
        /// <summary>Every script gets OnApplicationQuit, PlayerPrefs are written and the frame loop ends.</summary>
        public static void Quit() { Engine.Quit(); }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, writable fields here, unlike Unity, where width and height are
        /// read-only and report the real screen or window.
        /// </summary>
        public static int width = 960;
        public static int height = 640;
    }
}
