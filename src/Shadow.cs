/*
 * Draws a blob shadow that follows targetCenter on x, widens with the horizontal spread between
 * targetA and targetB, and fades as targetCenter moves away vertically. Start detaches it from its
 * parent so its own y and z stay fixed in the world.
 */
using UnityEngine;

public class Shadow : MonoBehaviour {
	
	public Transform targetA;
	public Transform targetB;
	public Transform targetCenter;
    
    private Transform m_cachedTransform = null;

    public float scaleFactor = 5f;
    
    public float scaleMinFactor = 0.3f;
    
    private Material m_material;
    
    private Color m_color;

    protected new Transform transform {
        get {
            if(m_cachedTransform == null) {
	            m_cachedTransform = base.transform;
            }

            return m_cachedTransform;
        }
    }
    
	void Start () {
        // Accessing renderer.material gives this renderer its own material instance, so alpha
        // changes do not affect the shared material.
        m_material = renderer.material;
        // After unparenting, only x is driven, by Update.
        transform.parent = null;
	}
	
	void Update () {
        
        // Example: targets 0.2 apart give 0.8, times scaleFactor 5 is 4; the spread is clamped to
        // the range scaleMinFactor to 1 before scaling.
        float scaleX = Mathf.Abs(targetA.position.x - targetB.position.x) * 4;
        if(scaleX < scaleMinFactor) {
            scaleX = scaleMinFactor;
        } else if(scaleX > 1) {
            scaleX = 1;
        }

        Vector3 scale = transform.localScale;
            
        scale.x = scaleX * scaleFactor;
            
        transform.localScale = scale;
        
        Vector3 pos = transform.position;
        pos.x = targetCenter.position.x;
        transform.position = pos;
        
        float diffY = Mathf.Abs(transform.position.y - targetCenter.position.y);
        
        // alpha is 1.7 minus diffY, capped at 1: a difference of 0.5 gives 1 and 1.2 gives 0.5;
        // above 1.7 the value is negative and the material keeps its last alpha.
        float alpha = 1 - diffY + 0.7f;
        if(alpha > 1) {
            alpha = 1;
        }
        if(alpha >= 0) {
            m_color = m_material.color;
            m_color.a = alpha;
            m_material.color = m_color;
        }
	}
}
