// Stand-in for the NGUI interface library: widgets, labels, sprites, sliders, image buttons,
// colour and position tweens, the draggable panel and its spring, the UI camera and the button
// message that forwards a click. Nothing is drawn; the host prints the labels and windows.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
}

public class UISprite : UIWidget
{
    public string spriteName;
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISlider : MonoBehaviour
{
    public float sliderValue;
}

public class UIImageButton : MonoBehaviour
{
    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;
}

/// <summary>Runs from its start to its end over duration seconds of real time, then tells its receiver.</summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public GameObject eventReceiver;
    public string callWhenFinished;
    private float m_factor;
    private bool m_forward = true;

    public void Play(bool forward)
    {
        m_forward = forward;
        enabled = true;
    }

    void Update()
    {
        float delta = duration > 0 ? Time.unscaledDeltaTime / duration : 1f;
        m_factor = Mathf.Clamp01(m_factor + (m_forward ? delta : -delta));
        OnUpdate(m_factor);
        if (m_factor == (m_forward ? 1f : 0f))
        {
            enabled = false;
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished, this);
        }
    }

    protected abstract void OnUpdate(float factor);
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float factor)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null) widget.color = Color.Lerp(from, to, factor);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}

public class UIDraggablePanel : MonoBehaviour { }

public class SpringPanel : MonoBehaviour { }

public class UICamera : MonoBehaviour
{
    public static Camera currentCamera;

    void Awake() { currentCamera = GetComponent<Camera>(); }
}

/// <summary>A click on its object sends functionName, with the clicked object, to the target.</summary>
public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    void OnClick()
    {
        if (target != null) target.SendMessage(functionName, gameObject);
    }
}
