using UnityEngine;

/// <summary>
/// Marks where the game camera stands (tag CameraTarget) and the field of view it gets.
/// </summary>
public class CameraInit : MonoBehaviour {
    public float fieldOfView = 60f;
}
