using UnityEngine;

/// <summary>
/// Colliders at the screen's edges and around where the body may stand; keeps points inside them.
/// </summary>
public class ScreenColliders : Singleton<ScreenColliders> {

    public Collider left;
    public Collider right;
    public Collider top;
    public Collider bodyLeft;
    public Collider bodyRight;

    public int numLocationLayer;

    public float MinPositionX() {
        return right.bounds.max.x;
    }

    public float MaxPositionX() {
        return left.bounds.min.x;
    }

    public float MaxPositionY() {
        return top.bounds.min.y;
    }

    public Vector3 CorrectPosition(Vector3 pos, float marginLeft, float marginRight, float marginTop) {
        pos.x = Mathf.Clamp(pos.x, MinPositionX() + marginRight, MaxPositionX() - marginLeft);
        pos.y = Mathf.Min(pos.y, MaxPositionY() - marginTop);
        return pos;
    }
}
