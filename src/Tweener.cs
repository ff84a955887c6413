/*
 * Returns one bone to a recorded pose. Calculate stores the bone's world pose, and Play freezes
 * and detaches the body and starts from where it lies. Update then interpolates over duration,
 * stops itself and calls OnComplete. RetrieveParent restores the parent that was saved in Awake.
 */
using UnityEngine;

/// <summary>
/// Moves one ragdoll bone from where it lies back to the pose recorded by Calculate.
/// </summary>
public class Tweener : MonoBehaviour {

    public float duration = 0.4f;

    public Vector3 sourcePosition;
    public Quaternion sourceRotation;
    // The bone's offset from the relative transform when the pose was recorded.
    public Vector3 localPosition;

    public delegate void OnCompleteDelegate();
    public OnCompleteDelegate OnComplete;

    private Transform m_parent;
    private Vector3 m_startPosition;
    private Quaternion m_startRotation;
    private float m_time;

    void Awake() {
        m_parent = transform.parent;
        // Stays disabled until Play, so Update runs only during a move.
        enabled = false;
    }

    void Update() {
        m_time += Time.deltaTime;
        // With duration 0.4, after 0.2 seconds t is 0.5 and the bone is halfway; a zero duration
        // snaps it on the first frame.
        float t = duration > 0f ? m_time / duration : 1f;
        transform.position = Vector3.Lerp(m_startPosition, sourcePosition, t);
        transform.rotation = Quaternion.Slerp(m_startRotation, sourceRotation, t);
        if (t >= 1f) {
            enabled = false;
            if (OnComplete != null) {
                OnComplete();
            }
        }
    }

    public void Calculate(Transform bone, Transform relative) {
        sourcePosition = bone.position;
        sourceRotation = bone.rotation;
        localPosition = bone.position - relative.position;
    }

    public void Play() {
        // Freezing and detaching the body keep physics forces and parent movement from shifting
        // the pose being set.
        rigidbody.isKinematic = true;
        rigidbody.velocity = Vector3.zero;
        transform.parent = null;
        m_startPosition = transform.position;
        m_startRotation = transform.rotation;
        m_time = 0f;
        enabled = true;
    }

    public void Stop() {
        enabled = false;
    }

    public void RetrieveParent() {
        transform.parent = m_parent;
    }
}
