using UnityEngine;

/// <summary>
/// A decal placed on the model in the scene: the side it is seen from and the bone it belongs to.
/// </summary>
public class DecalTarget : MonoBehaviour {
    public DecalSystem.SideDecal sideDecal;
    public Transform target;
}
