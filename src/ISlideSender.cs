using UnityEngine;

/// <summary>
/// Sends swipes and taps to the listeners added to it.
/// </summary>
public interface ISlideSender {
    void AddListener(ISlideListener listener);
    void RemoveListener(ISlideListener listener);
    void NotifySlideBegin(Vector3 pos);
    void NotifySlide(Vector3 startPos, Vector3 currPos, SliderTouch touch);
    void NotifySlideEnd(Vector3 pos);
    void NotifyTap(Vector3 pos);
}
