using UnityEngine;

/// <summary>
/// A weapon prefab and its thrown or held copies: throwing kinds fly at the character and hurt the
/// bone they hit, the shoot kind is the gun that fires along its forward while it is held.
/// </summary>
public class Weapon : MonoBehaviour {

    public enum WeaponType {
        WT_STUCK,
        WT_BOUNCE,
        WT_SHOOT
    }

    public WeaponType type;
    public float force = 500f;
    public float damage = 10f;
    public float lifeTime = 3f;
    public float shotInterval = 0.25f;
    public float shotDistance = 30f;

    public SliderTouch sliderTouch;

    private bool m_isHit;
    private bool m_isStuck;
    private bool m_isWaitSlide;
    private Vector3 m_slideEndPos;
    private float m_destroyTime;
    private float m_shotTime = -1000f;

    /// <summary>
    /// Makes a copy of this prefab at position facing direction. With isAddForce it is pushed at
    /// once; without it, it flies with the swipe's speed when the swiping finger lifts.
    /// </summary>
    public Weapon InitWeapon(Vector3 position, Vector3 direction, Vector3 increaseForce, bool isAddForce) {
        Weapon weapon = (Weapon)Instantiate(this, position, Quaternion.identity);
        if (direction != Vector3.zero) {
            weapon.transform.forward = direction;
        }
        weapon.m_destroyTime = Time.time + lifeTime;
        if (type == WeaponType.WT_SHOOT) {
            // The gun is shown only while a finger holds it.
            weapon.gameObject.SetActive(false);
        } else if (isAddForce) {
            weapon.rigidbody.AddForce(direction * force + increaseForce);
        } else {
            weapon.rigidbody.isKinematic = true;
            weapon.m_isWaitSlide = true;
        }
        return weapon;
    }

    void Update() {
        if (m_isWaitSlide) {
            UpdateWaitSlide();
        } else if (type != WeaponType.WT_SHOOT && !m_isStuck && Time.time > m_destroyTime) {
            Destroy();
        }
    }

    private void UpdateWaitSlide() {
        if (sliderTouch == null) {
            return;
        }
        // Until the finger is seen again, it is where the swipe was reported.
        if (m_slideEndPos == Vector3.zero) {
            m_slideEndPos = sliderTouch.beginPos;
        }
        foreach (Touch touch in Input.touches) {
            if (touch.fingerId == sliderTouch.idTouch) {
                m_slideEndPos = Camera.main.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, Camera.main.transform.position.z - transform.position.z));
                m_slideEndPos.z = transform.position.z;
                if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) {
                    return;
                }
            }
        }
        // The finger has lifted: the weapon flies with the swipe's speed.
        m_isWaitSlide = false;
        m_destroyTime = Time.time + lifeTime;
        rigidbody.isKinematic = false;
        rigidbody.velocity = (m_slideEndPos - sliderTouch.beginPos) / Mathf.Max(Time.time - sliderTouch.beginTime, Time.fixedDeltaTime);
    }

    void OnCollisionEnter(Collision collision) {
        if (m_isHit || m_isWaitSlide || type == WeaponType.WT_SHOOT) {
            return;
        }
        CharacterBone bone = collision.collider.GetComponent<CharacterBone>();
        if (bone == null) {
            return;
        }
        m_isHit = true;
        bone.Damage(damage, collision.contacts[0].point, rigidbody.velocity.normalized);
        if (type == WeaponType.WT_STUCK) {
            // Stays in the bone, out of the physics, until Character.DestroyStuckWeapons.
            m_isStuck = true;
            rigidbody.isKinematic = true;
            rigidbody.velocity = Vector3.zero;
            collider.enabled = false;
            transform.parent = bone.transform;
        } else {
            rigidbody.velocity = rigidbody.velocity * -0.3f;
        }
    }

    /// <summary>
    /// Fires at its interval along its forward; a ray that hits a bone hurts it.
    /// </summary>
    public void Shotting() {
        if (Time.time - m_shotTime < shotInterval) {
            return;
        }
        m_shotTime = Time.time;
        RaycastHit hit;
        if (Physics.Raycast(new Ray(transform.position, transform.forward), out hit, shotDistance, 1 << Singleton<WeaponController>.Instance.layerChar)) {
            CharacterBone bone = hit.collider.GetComponent<CharacterBone>();
            if (bone != null) {
                bone.Damage(damage, hit.point, transform.forward);
            }
        }
    }

    public void Destroy() {
        Destroy(gameObject);
    }
}
