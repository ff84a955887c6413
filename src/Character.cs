/*
 * Moves the character between four states: standing on its idle clip with kinematic bones, dragged
 * by the joint object, lying free as a physical ragdoll, and getting up through RagdollToAnim.
 * Input code grabs and drags a bone through PickRagdoll, UpdatePickRagdoll and UpdateDragRagdoll,
 * while slaps and weapons lower strength through the Damage methods. Awake must record the bones'
 * pose and drags before Start or SetAnimState use them. When strength first reaches zero, Update
 * counts down the restore timer and then calls Revive. The ragdoll only gets up once strength is
 * back and every moving body has slowed down.
 */
using UnityEngine;

/// <summary>
/// The ragdoll character: it stands animated, is picked and dragged by the joint object, falls and
/// gets up through RagdollToAnim, loses strength and dies, and comes back by the restore timer or a
/// heart.
/// </summary>
public class Character : Singleton<Character> {

    /// <summary>
    /// SetState leaves the animated pose only when it switches out of CS_STAND or CS_GET_UP;
    /// switching between the two ragdoll states keeps the bones under physics.
    /// </summary>
    public enum CharState {
        CS_STAND,
        CS_RAGDOLL_DRAG,
        CS_RAGDOLL_FREE,
        CS_GET_UP
    }

    public enum CharAnimState {
        CAS_IDLE
    }

    public delegate void OnSlideOnCharDelegate();
    public OnSlideOnCharDelegate eventOnSlideOnChar;

    public delegate void OnCharacterAttackedDelegate();
    public OnCharacterAttackedDelegate notifyCharacterAttacked;

    /// <summary>
    /// Each per-bone array filled in Awake uses the same index order as this one, so this array's
    /// order and length must not change after Awake.
    /// </summary>
    public Rigidbody[] ragdollRigidBodies;
    public Rigidbody bodyHead;
    public GameObject model;
    public Transform miniGameTarget;
    public JointObject jointObject;
    public AnimationClip idleClip;
    /// <summary>
    /// A layer number, not a mask; picking shifts it into a one-layer mask.
    /// </summary>
    public int layerChar;

    public float strength = 100f;
    public float currStrength = 100f;
    // Seconds the zero-strength state waits before the character is restored.
    public float restoreTime = 10f;
    public float slapSpeed = 4f;
    public float slapDamage = 5f;
    // A ragdoll whose bodies are all slower than this is at rest and gets up.
    public float restVelocity = 0.05f;

    /// <summary>
    /// When false, PickRagdoll reports no hit without casting a ray, so no bone can be grabbed.
    /// </summary>
    public bool isUpdatePicked = true;
    /// <summary>
    /// When false, DoSlap does nothing.
    /// </summary>
    public bool isSlapped = true;

    public CharState charState = CharState.CS_STAND;

    private CharacterAnimation m_characterAnimation;
    private CharacterAudio m_characterAudio;
    private RagdollToAnim m_ragdollToAnim;

    /// <summary>
    /// The local pose and drags of each body as the scene set them; SetAnimState and
    /// BodiesSetDefaultParametres restore them.
    /// </summary>
    private Vector3[] m_poseLocalPositions;
    private Quaternion[] m_poseLocalRotations;
    private float[] m_defaultDrags;
    private float[] m_defaultAngularDrags;

    /// <summary>
    /// True only while the restore timer runs; ResetEvents clears it.
    /// </summary>
    private bool m_isRestablish;
    private float m_restablishEndTime;

    /// <summary>
    /// Kept from PickRagdoll so that UpdatePickRagdoll can place the joint at its point.
    /// </summary>
    private RaycastHit m_pickHit;

    public CharacterAnimation CharacterAnimation { get { return m_characterAnimation; } }

    public bool IsZeroStrength { get { return currStrength <= 0f; } }

    void Awake() {
        m_characterAnimation = GetComponent<CharacterAnimation>();
        m_characterAudio = GetComponent<CharacterAudio>();
        m_ragdollToAnim = GetComponent<RagdollToAnim>();

        int count = ragdollRigidBodies.Length;
        m_poseLocalPositions = new Vector3[count];
        m_poseLocalRotations = new Quaternion[count];
        m_defaultDrags = new float[count];
        m_defaultAngularDrags = new float[count];
        for (int i = 0; i < count; i++) {
            m_poseLocalPositions[i] = ragdollRigidBodies[i].transform.localPosition;
            m_poseLocalRotations[i] = ragdollRigidBodies[i].transform.localRotation;
            m_defaultDrags[i] = ragdollRigidBodies[i].drag;
            m_defaultAngularDrags[i] = ragdollRigidBodies[i].angularDrag;
        }
    }

    void Start() {
        CharacterGenerateDecals generateDecals = GetComponent<CharacterGenerateDecals>();
        if (generateDecals) {
            generateDecals.GenerateDecals();
        }
        // The bones become kinematic in their recorded pose and idle starts with no fade, so the
        // character begins standing.
        SetAnimState(CharAnimState.CAS_IDLE, 0f);
    }

    void Update() {
        switch (charState) {
            case CharState.CS_STAND:
                // Replays the animation each time CharacterAnimation reports that its time is
                // reached.
                if (m_characterAnimation.IsReachedTime()) {
                    m_characterAnimation.PlayAnim();
                }
                break;
            case CharState.CS_RAGDOLL_FREE:
                // A ragdoll with no strength keeps lying here until Revive gives strength back.
                if (!IsZeroStrength && IsRagdollAtRest()) {
                    charState = CharState.CS_GET_UP;
                    m_ragdollToAnim.Play();
                }
                break;
        }

        if (m_isRestablish) {
            // Rounded up, so the label never shows zero while time remains: with 75.2 seconds left
            // this gives 76, shown as 1:16.
            int seconds = Mathf.CeilToInt(m_restablishEndTime - Time.time);
            if (seconds <= 0) {
                // Revive clears the timer flag, so this runs only once per countdown.
                Revive();
            } else {
                Singleton<BriefingController>.Instance.labelTimer.text = string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
            }
        }
    }

    public Rigidbody GetBodyHead() {
        return bodyHead;
    }

    private bool IsRagdollAtRest() {
        foreach (Rigidbody rb in ragdollRigidBodies) {
            // Kinematic bodies count as still, and an empty body list counts as at rest.
            if (!rb.isKinematic && rb.velocity.magnitude > restVelocity) {
                return false;
            }
        }
        return true;
    }

    public bool PickRagdoll(Vector3 screenPos) {
        if (!isUpdatePicked) {
            return false;
        }
        Ray ray = Camera.main.ScreenPointToRay(screenPos);
        // Casts up to 100 units against the character layer only; a hit counts only when its
        // rigidbody is one of the ragdoll bodies.
        if (Physics.Raycast(ray, out m_pickHit, 100f, 1 << layerChar)) {
            return System.Array.IndexOf(ragdollRigidBodies, m_pickHit.rigidbody) >= 0;
        }
        return false;
    }

    public bool UpdatePickRagdoll(Vector3 screenPos) {
        if (PickRagdoll(screenPos)) {
            // The joint object moves to the hit point before it connects, so the bone is held
            // where the finger touched it.
            jointObject.transform.position = m_pickHit.point;
            jointObject.ConnectedBody = m_pickHit.rigidbody;
            return true;
        }
        return false;
    }

    public void UpdateDragRagdoll(Vector3 screenPos) {
        jointObject.Drag(screenPos);
    }

    public void SetState(CharState state) {
        // Bodies become physical only when leaving a pose-driven state; switching between drag and
        // free keeps their velocities.
        if (charState == CharState.CS_STAND || charState == CharState.CS_GET_UP) {
            // The animated pose ends here: the clip stops and the bones go to the physics.
            m_characterAnimation.Stop();
            if (charState == CharState.CS_GET_UP) {
                m_ragdollToAnim.Stop();
            }
            animation.Stop();
            foreach (Rigidbody rb in ragdollRigidBodies) {
                rb.isKinematic = false;
            }
        }
        // Going free releases the held bone; CS_RAGDOLL_DRAG keeps the body that UpdatePickRagdoll
        // connected.
        if (state == CharState.CS_RAGDOLL_FREE) {
            jointObject.ConnectedBody = null;
        }
        charState = state;
    }

    public void SetAnimState(CharAnimState animState, float fade) {
        // Velocities are zeroed and the recorded pose is set before the crossfade, so the clip
        // starts from a clean pose whatever the ragdoll was doing.
        for (int i = 0; i < ragdollRigidBodies.Length; i++) {
            Rigidbody rb = ragdollRigidBodies[i];
            rb.isKinematic = true;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            rb.transform.localPosition = m_poseLocalPositions[i];
            rb.transform.localRotation = m_poseLocalRotations[i];
        }
        animation.CrossFade(idleClip.name, fade);
        charState = CharState.CS_STAND;
    }

    /// <summary>
    /// Pushes the standing character sideways the way the finger went and hurts it as Damage does.
    /// </summary>
    public bool DoSlap(bool isLeftToRight, Vector3 screenPos) {
        if (!isSlapped || charState != CharState.CS_STAND) {
            return false;
        }
        SetState(CharState.CS_RAGDOLL_FREE);
        // Every body gets the same velocity: with slapSpeed 4, that is 4 along the camera's right
        // or left and 2 upward.
        Vector3 side = Camera.main.transform.right * (isLeftToRight ? slapSpeed : -slapSpeed);
        foreach (Rigidbody rb in ragdollRigidBodies) {
            rb.velocity = side + Vector3.up * slapSpeed * 0.5f;
        }
        // This hit may kill the character and start the restore timer before the slide event
        // fires.
        Damage(slapDamage);
        if (eventOnSlideOnChar != null) {
            eventOnSlideOnChar();
        }
        return true;
    }

    public void Damage(float damage) {
        bool isDied = LoseStrength(damage);
        // Fires on every hit, even when strength was already zero.
        if (notifyCharacterAttacked != null) {
            notifyCharacterAttacked();
        }
        // Only the blow that takes the last strength starts the restore timer.
        if (isDied) {
            EnableRestablishState(true);
        }
    }

    public void Damage(CharacterBone bone, float damage, Vector3 point, Vector3 direction) {
        GenerateWound(bone, point);
        Damage(damage);
    }

    /// <summary>
    /// This can take the last strength without any event or restore timer, and the character then
    /// stays down until Revive is called.
    /// </summary>
    public void DamageWithoutEvents(float damage, Vector3 point, CharacterBone bone) {
        GenerateWound(bone, point);
        LoseStrength(damage);
    }

    /// <summary>
    /// Strength drops, not below zero; returns true when this loss took the last of it.
    /// </summary>
    private bool LoseStrength(float damage) {
        bool wasAlive = !IsZeroStrength;
        // With 8 strength and 10 damage, 8 - 10 is clamped to 0 and wasAlive was true, so the die
        // sound plays and true is returned; later hits at zero play the hit sound and return
        // false.
        currStrength = Mathf.Max(0f, currStrength - damage);
        if (wasAlive && IsZeroStrength) {
            m_characterAudio.PlayDie();
            return true;
        }
        m_characterAudio.PlayHit();
        return false;
    }

    private void GenerateWound(CharacterBone bone, Vector3 point) {
        DecalSystem.SideDecal side;
        // The bone decides which of its faces the point lies on, and the decal is placed from the
        // point's viewport position.
        bone.GetSide(point, out side);
        Singleton<DecalSystem>.Instance.GenerateDecal(model, bone.transform, Camera.main.WorldToViewportPoint(point), side);
    }

    public void HitOnGround(float impactForce) {
        m_characterAudio.PlayHit();
    }

    /// <summary>
    /// The zero-strength state: the character lies as a ragdoll; with isTimer the restore timer
    /// runs on the timer label, without it the character waits for a heart.
    /// </summary>
    public void EnableRestablishState(bool isTimer) {
        // A dragged character stays on the joint; any other state becomes a free ragdoll.
        if (charState != CharState.CS_RAGDOLL_DRAG) {
            SetState(CharState.CS_RAGDOLL_FREE);
        }
        m_isRestablish = isTimer;
        // The end time is set in both cases, but it is only counted down when isTimer is true.
        m_restablishEndTime = Time.time + restoreTime;
    }

    public void ResetEvents() {
        m_isRestablish = false;
        Singleton<BriefingController>.Instance.labelTimer.text = string.Empty;
    }

    /// <summary>
    /// Gives back full strength at once; the ragdoll gets up once it is at rest.
    /// </summary>
    public void Revive() {
        ResetEvents();
        // charState does not change here, so a dragged character keeps hanging until SetState
        // frees it.
        currStrength = strength;
        m_characterAudio.PlayWakeUp();
    }

    /// <summary>
    /// Overrides the drag on every body; BodiesSetDefaultParametres puts back the values recorded
    /// in Awake.
    /// </summary>
    public void BodiesSetParametres(float drag, float angularDrag) {
        foreach (Rigidbody rb in ragdollRigidBodies) {
            rb.drag = drag;
            rb.angularDrag = angularDrag;
        }
    }

    public void BodiesSetDefaultParametres() {
        for (int i = 0; i < ragdollRigidBodies.Length; i++) {
            ragdollRigidBodies[i].drag = m_defaultDrags[i];
            ragdollRigidBodies[i].angularDrag = m_defaultAngularDrags[i];
        }
    }

    public void BodiesVelocityZeroing() {
        foreach (Rigidbody rb in ragdollRigidBodies) {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
        }
    }

    /// <summary>
    /// A weapon that sticks is parented to the bone it hit, so it is found among that bone's
    /// children.
    /// </summary>
    public void DestroyStuckWeapons() {
        foreach (Rigidbody rb in ragdollRigidBodies) {
            foreach (Weapon weapon in rb.GetComponentsInChildren<Weapon>()) {
                weapon.Destroy();
            }
        }
    }
}
