// Stand-in for the Unity engine's built-in components: Camera, colliders, Rigidbody, Joint,
// Renderer and Material, Animation with its clips, AudioSource and AudioClip, ParticleSystem and
// TextAsset. Art is blank: clips and sounds are a name and a length, and nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public int cullingMask = -1;

        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go != null ? go.GetComponent<Camera>() : null;
            }
        }

        private float aspect { get { return (float)Screen.width / Screen.height; } }
        private float halfHeight(float depth) { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth; }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = halfHeight(local.z);
            return new Vector3((local.x / (h * aspect) + 1f) * 0.5f * Screen.width, (local.y / h + 1f) * 0.5f * Screen.height, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float h = halfHeight(s.z);
            Vector3 local = new Vector3((s.x / Screen.width * 2f - 1f) * h * aspect, (s.y / Screen.height * 2f - 1f) * h, s.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0)), transform.forward);
            return new Ray(transform.position, ScreenToWorldPoint(new Vector3(s.x, s.y, 1f)) - transform.position);
        }

        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 s = WorldToScreenPoint(p);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        /// <summary>
        /// A collider of any other kind reports a zero-size box at its object's position in this
        /// stub, while Unity gives the collider's world-space bounding box.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
    }

    /// <summary>An axis-aligned box: rotation is left out of its bounds.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// Only the object's own localScale counts here, and rotation and parent scale are left
        /// out; Unity's bounds use the world transform, so a rotated or nested box gets a different
        /// box there.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.localScale;
                return new Bounds(transform.position + Vector3.Scale(center, s), Vector3.Scale(size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))));
            }
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public bool useGravity = true;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        /// <summary>As Unity's default force mode: the force acts over one fixed step.</summary>
        public void AddForce(Vector3 force) { velocity += force / mass * Time.fixedDeltaTime; }
    }

    /// <summary>Holds its connectedBody at the joint's object each physics step.</summary>
    public class Joint : Component
    {
        public Rigidbody connectedBody;
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material(string name) { this.name = name; }
    }

    public class AnimationClip : Object
    {
        public float length;
        public bool isLooping;
        public AnimationClip(string name, float length, bool isLooping = false) { this.name = name; this.length = length; this.isLooping = isLooping; }
    }

    public class AnimationState
    {
        public AnimationClip clip;
        public float speed = 1f;
        internal float startTime;
        internal bool playing;
    }

    /// <summary>Plays clips by name; a clip that does not loop plays for its length over its speed.</summary>
    public class Animation : Behaviour
    {
        public AnimationClip[] clips = new AnimationClip[0];
        private Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!m_states.TryGetValue(name, out state))
                {
                    AnimationClip clip = Array.Find(clips, c => c != null && c.name == name);
                    if (clip == null) return null;
                    m_states[name] = state = new AnimationState { clip = clip };
                }
                return state;
            }
        }

        public bool Play(string name)
        {
            AnimationState state = this[name];
            if (state == null) return false;
            Stop();
            state.playing = true;
            state.startTime = Time.time;
            return true;
        }

        /// <summary>
        /// fadeLength is ignored in this stub: the clip starts at once and the others stop, unlike
        /// Unity, which blends them over fadeLength seconds.
        /// </summary>
        public void CrossFade(string name, float fadeLength) { Play(name); }

        public void Stop() { foreach (AnimationState s in m_states.Values) s.playing = false; }

        public void Stop(string name)
        {
            AnimationState state = this[name];
            if (state != null) state.playing = false;
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.playing && (s.clip.isLooping || (Time.time - s.startTime) * s.speed < s.clip.length);
        }
    }

    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    /// <summary>Plays a clip for its length in real time, or until stopped when it loops.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public float pitch = 1f;
        private float m_startTime;
        private bool m_playing;

        /// <summary>
        /// pitch does not change how long the clip plays here, while in Unity a pitch of 2 ends the
        /// clip in half its length.
        /// </summary>
        public bool isPlaying { get { return m_playing && clip != null && (loop || Time.realtimeSinceStartup - m_startTime < clip.length); } }
        public void Play() { m_playing = true; m_startTime = Time.realtimeSinceStartup; }
        public void Stop() { m_playing = false; }
    }

    /// <summary>Nothing is drawn: playing an effect leaves no trace beyond its object being shown.</summary>
    public class ParticleSystem : Component
    {
        /// <summary>
        /// Empty in this stub, while Unity's Play starts emitting particles.
        /// </summary>
        public void Play() { }
    }

    public class TextAsset : Object
    {
        private string m_text;
        public TextAsset(string text) { m_text = text; }
        public string text { get { return m_text; } }
    }
}
