/*
 * Turns ragdoll bone collisions with the location layer, and direct hits, into damage on the
 * owning Character, scaled by powerDamage. Collisions above minImpactForce also award money and
 * notify HitOnGround, and stronger ones play sparks. GetSide classifies a world point around the
 * bone into a decal side for DecalSystem.
 */
using UnityEngine;

public class CharacterBone : MonoBehaviour {
	
	public Character character;
    /// <summary>
    /// Threshold on the magnitude of the collision's impactForceSum; weaker impacts do nothing.
    /// </summary>
    public float minImpactForce;
    public float powerDamage;
    public float minImpactForcePlaySpark;
    /// <summary>
    /// Selects the GetSide scheme: front/back only, or four sides.
    /// </summary>
    public BoneDecalSide boneDecalSide = BoneDecalSide.BDS_BACK_FRONT;
    
    private Transform cachedTransform = null;

    public enum BoneDecalSide {
	    BDS_BACK_FRONT = 0x00,
	    BDS_CUBE_SIDE  = 0x01
    }



    /// <summary>
    /// Caches base.transform on first use; this only hides MonoBehaviour.transform for callers
    /// typed as CharacterBone.
    /// </summary>
    public new Transform transform {
        get {
            if(cachedTransform == null) {
	            cachedTransform = base.transform;
            }

            return cachedTransform;
        }
    }
    
	void OnCollisionEnter(Collision collision) {
        
        // Collisions are ignored while the Character component is disabled.
        if(character.enabled) {
            if(collision.collider.gameObject.layer == Singleton<ScreenColliders>.Instance.numLocationLayer) {
                float impactForceSum = collision.impactForceSum.magnitude;
                if(impactForceSum > minImpactForce) {
                    // The contact point is converted to screen space and back into a camera ray,
                    // so the hit direction is the view direction through that point, not the
                    // collision normal.
                    Vector3 pos = Camera.main.WorldToScreenPoint(collision.contacts[0].point);
                    Ray ray = Camera.main.ScreenPointToRay(pos);
                    // Example: impact 50 and powerDamage 2 give 50*2*0.02 = 2 damage.
                    character.Damage(this, impactForceSum * powerDamage * 0.02f, collision.contacts[0].point, ray.direction);
                    Singleton<MoneyBar>.Instance.AddMoney(2, true);
                    character.HitOnGround(impactForceSum);

			        if(impactForceSum > minImpactForcePlaySpark) {
				        Singleton<EmitterManager>.Instance.Play(collision.contacts[0].point);
			        }
                }
            }
        }
	}
    
    /// <summary>
    /// Наносит заданный урон персонажу, домноженный на powerDamage
    /// </summary>
    /// <param name="damage">Урон для нанесения</param>
    public void Damage(float damage) {
        character.Damage(damage * powerDamage);
    }
    
    /// <summary>
    /// Наносит заданный урон персонажу, домноженный на powerDamage; оставляет кровавую кляксу в указанной позице
    /// </summary>
    /// <param name="damage">Урон для нанесения</param>
    /// <param name="point">Позиция, куда наносится удар</param>
    /// <param name="direction">Нормализованный вектор, направление нанесения удара</param>
    public void Damage(float damage, Vector3 point, Vector3 direction) {
        character.Damage(this, damage * powerDamage, point, direction);
    }
    
	 /// <summary>
	 /// Always returns true, and side starts as SD_BACK. upAngle is the 0–180 degree angle between
	 /// the bone's up axis and the direction to the point, while forwardAngle is a dot product
	 /// whose sign picks the branch.
	 /// </summary>
	 public bool GetSide(Vector3 point, out DecalSystem.SideDecal side) 
	 {
		side = DecalSystem.SideDecal.SD_BACK;
		
		Vector3 dir = (point - transform.position).normalized;
		float upAngle = Vector3.Angle(transform.up, dir);
		float forwardAngle = Vector3.Dot(transform.forward, dir);
		
		if (boneDecalSide == BoneDecalSide.BDS_BACK_FRONT)
		{
			// Example: upAngle 100 gives SD_BACK and 90 gives SD_FRONT.
			if (upAngle > 99f)
			{
				side = DecalSystem.SideDecal.SD_BACK;
			}
			else
			{
				side = DecalSystem.SideDecal.SD_FRONT;
			}
			
			return true;
		}
		
		// Forward half: above 125 is back, above 45 is left, otherwise front; for example, 60
		// degrees gives SD_LEFT.
		if (forwardAngle >= 0f)
		{
			if (upAngle > 125f)
			{
				side = DecalSystem.SideDecal.SD_BACK;
			}
			else if (upAngle > 45f)
			{
				side = DecalSystem.SideDecal.SD_LEFT;
			}
			else if (upAngle >= 0f)
			{
				side = DecalSystem.SideDecal.SD_FRONT;
			}
		}
		else
		{
			// The rear half uses its own thresholds: above 110 is back, above 55 is right,
			// otherwise front.
			if (upAngle > 110f)
			{
				side = DecalSystem.SideDecal.SD_BACK;
			}
			else if (upAngle > 55f)
			{
				side = DecalSystem.SideDecal.SD_RIGHT;
			}
			else if (upAngle >= 0f)
			{
				side = DecalSystem.SideDecal.SD_FRONT;
			}
		}
		
		return true;
	 }
}
