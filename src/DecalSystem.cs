using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts wound decals on the character's bones and keeps them until they are hidden.
/// </summary>
public class DecalSystem : Singleton<DecalSystem> {

    public enum SideDecal {
        SD_FRONT,
        SD_BACK,
        SD_LEFT,
        SD_RIGHT
    }

    public bool isEnabled = true;
    public GameObject decalPrefab;

    private List<GameObject> m_decals = new List<GameObject>();

    /// <summary>
    /// The decal goes where the viewport point of the main camera falls at the bone's depth, faces
    /// the side and follows the bone.
    /// </summary>
    public void GenerateDecal(GameObject model, Transform bone, Vector3 viewportPoint, SideDecal side) {
        if (!isEnabled) {
            return;
        }
        Camera camera = Camera.main;
        viewportPoint.z = camera.WorldToScreenPoint(bone.position).z;
        GameObject decal = (GameObject)Instantiate(decalPrefab);
        decal.transform.position = camera.ScreenToWorldPoint(camera.ViewportToScreenPoint(viewportPoint));
        switch (side) {
            case SideDecal.SD_FRONT: decal.transform.forward = bone.forward; break;
            case SideDecal.SD_BACK: decal.transform.forward = -bone.forward; break;
            case SideDecal.SD_LEFT: decal.transform.forward = -bone.right; break;
            case SideDecal.SD_RIGHT: decal.transform.forward = bone.right; break;
        }
        decal.transform.parent = bone;
        m_decals.Add(decal);
    }

    public void HideAllDecals() {
        foreach (GameObject decal in m_decals) {
            if (decal) {
                decal.SetActive(false);
            }
        }
    }
}
