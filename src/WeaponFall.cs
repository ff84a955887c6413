using UnityEngine;

/// <summary>
/// An item that falls in the ragdoll mini game: a weapon or a buck. It tells once whether it met
/// the character or the ground, then hides.
/// </summary>
public class WeaponFall : MonoBehaviour {

    public bool isBuck;
    // Units a second, set when it is spawned.
    public float speed;

    public delegate void OnHitCharacterDelegate(WeaponFall weaponFall, CharacterBone bone);
    public OnHitCharacterDelegate OnHitCharacter;

    public delegate void OnHitGroundDelegate(WeaponFall weaponFall);
    public OnHitGroundDelegate OnHitGround;

    public void Init() {
        gameObject.SetActive(true);
    }

    void Update() {
        transform.position = transform.position + Vector3.up * (-speed * Time.deltaTime);
    }

    void OnCollisionEnter(Collision collision) {
        if (!gameObject.activeSelf) {
            return;
        }
        CharacterBone bone = collision.collider.GetComponent<CharacterBone>();
        if (bone != null) {
            Hide();
            if (OnHitCharacter != null) {
                OnHitCharacter(this, bone);
            }
        } else if (collision.collider.gameObject.layer == Singleton<ScreenColliders>.Instance.numLocationLayer) {
            Hide();
            if (OnHitGround != null) {
                OnHitGround(this);
            }
        }
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public void Destroy() {
        Destroy(gameObject);
    }
}
