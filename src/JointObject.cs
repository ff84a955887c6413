using UnityEngine;

/// <summary>
/// The object whose joint holds the dragged bone; it follows the finger on its own plane.
/// </summary>
public class JointObject : MonoBehaviour {

    public Joint jointDrag;

    // How quickly the object follows the finger, in units a second.
    public float time = 100f;

    public Rigidbody ConnectedBody {
        get { return jointDrag.connectedBody; }
        set { jointDrag.connectedBody = value; }
    }

    public void Drag(Vector3 screenPos) {
        Vector3 target = Camera.main.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, Camera.main.transform.position.z - transform.position.z));
        target.z = transform.position.z;
        transform.position = Vector3.MoveTowards(transform.position, target, time * Time.deltaTime);
    }
}
