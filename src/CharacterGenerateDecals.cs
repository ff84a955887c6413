/*
 * Places initial decals on the character by temporarily turning the main camera into an
 * orthographic camera. Each child of decalTargetParents that has a DecalTarget is projected into
 * viewport coordinates from a side-specific camera pose and passed to DecalSystem with a small
 * random jitter. The target parents and the object tagged CameraTarget are then destroyed, and the
 * camera is restored from that object's pose and its CameraInit field of view. GenerateDecals sets
 * m_character and m_sizeRandom, so it must run before GenerateDecal or
 * GenerateDecalFromTransforms.
 */
using UnityEngine;

public class CharacterGenerateDecals : MonoBehaviour 
{
	public Transform head;
	public Transform pelvis;
	public Transform spinne;

	public Transform leftArm;
	public Transform leftForearm;
	public Transform rightArm;
	public Transform rightForearm;
	public Transform leftThigh;
	public Transform leftCalf;
	public Transform rightThigh;
	public Transform rightCalf;
	
	/// <summary>
	/// Parents whose children carry DecalTarget; they are destroyed in GenerateDecals whether or
	/// not decals are enabled.
	/// </summary>
	public Transform[] decalTargetParents;
	

	public float characterYawOffset;
	private Character m_character;

	private float m_sizeRandom;

    public void GenerateDecals()
    {
        // Jitter half-width in viewport units; for example, a target at x 0.5 lands between 0.488
        // and 0.512.
        m_sizeRandom = 0.012f;
        m_character = GetComponent<Character>();
        Vector3 oldCamPos = Camera.main.transform.position;
            
        Vector3 pos = m_character.transform.position;
        // Starts the camera 10 units along z and 0.42 up from the character root; the per-side
        // poses below replace this position.
        pos.z = pos.z + 10f;
        pos.y = pos.y + 0.42f;
        
         if(Singleton<DecalSystem>.Instance.isEnabled) {
            Camera.main.orthographic = true;
            Camera.main.orthographicSize = 0.5f;
            Camera.main.transform.position = pos;
            
            // Fixes the character's yaw so the fixed per-side camera poses line up with it.
            CharacterSetYaw(0 + characterYawOffset);
        }

        // The camera is moved only when the side differs from the previous target's, and null
        // forces the first target to set a pose.
        DecalSystem.SideDecal? prevSide = null;

        foreach (Transform decalTarget in decalTargetParents)
        {
            if(Singleton<DecalSystem>.Instance.isEnabled) {
                for(int i = 0; i < decalTarget.childCount; i++) {
                    Transform target = decalTarget.GetChild(i);
                    
                    DecalTarget data = target.GetComponent<DecalTarget>();
                    
                    if(data) {
                        if(data.sideDecal != prevSide) {
                            switch (data.sideDecal)
                            {
                            case DecalSystem.SideDecal.SD_FRONT:
                                // For each side the camera sits 5 units out along an axis, looking
                                // back at the world origin rather than at the character.
                                Camera.main.transform.forward = new Vector3(0, 0, -1);
                                Camera.main.transform.position = new Vector3(0, 0, 5);
                                break;
                            case DecalSystem.SideDecal.SD_LEFT:
                                Camera.main.transform.forward = new Vector3(1, 0, 0);
                                Camera.main.transform.position = new Vector3(-5, 0, 0);
                                break;
                            case DecalSystem.SideDecal.SD_RIGHT:
                                Camera.main.transform.forward = new Vector3(-1, 0, 0);
                                Camera.main.transform.position = new Vector3(5, 0, 0);
                                break;
                            case DecalSystem.SideDecal.SD_BACK:
                                Camera.main.transform.forward = new Vector3(0, 0, 1);
                                Camera.main.transform.position = new Vector3(0, 0, -5);
                                break;
                            }
                        }
                        
                        GenerateDecal(data.transform, data.target, data.sideDecal);
                        
                        prevSide = data.sideDecal;
                    }
                }
            }
            
            if (decalTarget != null)
            {
                Destroy(decalTarget.gameObject);
            }
        }
        
        // The CameraTarget object is read and then destroyed, so a second GenerateDecals call
        // would find no tagged object.
        Camera.main.transform.forward = new Vector3(0, 0, -1);
        
        GameObject cameraTarget = GameObject.FindGameObjectWithTag("CameraTarget");
        CameraInit cameraInit = cameraTarget.GetComponent<CameraInit>();
        Camera.main.transform.position = cameraTarget.transform.position;
        Camera.main.transform.eulerAngles = cameraTarget.transform.eulerAngles;
        Camera.main.orthographic = false;

        // Field of view is restored only when CameraInit is present.
        if (cameraInit)
        {
            Camera.main.fieldOfView = cameraInit.fieldOfView;
        }

        Destroy(cameraTarget.gameObject);
    }
    
    /// <summary>
    /// Each transform is destroyed after use, so the array cannot be used again.
    /// </summary>
    public void GenerateDecalFromTransforms(Transform[] targets, Transform boneTarget, DecalSystem.SideDecal typeSide) {
        foreach (Transform item in targets) {
            GenerateDecal(item, boneTarget, typeSide);

            Destroy(item.gameObject);
        }
    }

    public void GenerateDecal(Transform target, Transform boneTarget, DecalSystem.SideDecal typeSide) {
        Vector3 view = Camera.main.WorldToViewportPoint(target.position);
            
        // The same random offset formula is used on both axes, added on x and subtracted on y.
        view.x = view.x + RandomFromCenter(0f);
        view.y = view.y - RandomFromCenter(0f);
            
        Singleton<DecalSystem>.Instance.GenerateDecal(m_character.model, boneTarget, view, typeSide);
    }
     
    /// <summary>
    /// Uniform in [val - m_sizeRandom, val + m_sizeRandom]; before GenerateDecals sets it,
    /// m_sizeRandom is 0 and there is no jitter.
    /// </summary>
    public float RandomFromCenter(float val)
    {
        return Random.Range(val - m_sizeRandom, val + m_sizeRandom);
    }

    /// <summary>
    /// Changes only the Y Euler angle and keeps X and Z.
    /// </summary>
    public void CharacterSetYaw(float yaw)
    {
        Vector3 eul = m_character.transform.eulerAngles;
        eul.y = yaw;
        m_character.transform.eulerAngles = eul;
    }
}
