using UnityEngine;

/// <summary>
/// The finger of a swipe as SliderController reports it: its id, when and where it was seen.
/// </summary>
public class SliderTouch {
    public int idTouch;
    public float beginTime;
    public Vector3 beginPos;
}
