using UnityEngine;

/// <summary>
/// Receives the swipes and taps of an ISlideSender.
/// </summary>
public interface ISlideListener {
    void OnSlideBegin(Vector3 pos);
    void OnSlide(Vector3 startPos, Vector3 currPos, SliderTouch touch);
    void OnSlideEnd(Vector3 pos);
    void OnTap(Vector3 pos);
}
