// Small replacement for NGUI (not the real library): widget state and simple behaviour.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    public float alpha
    {
        get => color.a;
        set => color.a = value;
    }
}

public class UILabel : UIWidget
{
    public string text = "";
    public Color gradientTop = Color.white;
    public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
}

public class UISprite : UIWidget
{
    public string spriteName = "";
    public Color gradientTop = Color.white;
    public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
}

public class UISlider : MonoBehaviour
{
    [SerializeField]
    float sliderValue = 1f;
    public UIWidget foregroundWidget;

    public float value
    {
        get => sliderValue;
        // The setter here only clamps and stores, where NGUI's also updates the foreground and
        // fires onChange.
        set => sliderValue = Mathf.Clamp01(value);
    }
}

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine;

    // Active children in order, in rows of maxPerLine (0: all in one row).
    public void Reposition()
    {
        int i = 0, line = maxPerLine > 0 ? maxPerLine : int.MaxValue;
        for (int c = 0; c < transform.childCount; c++)
        {
            Transform t = transform.GetChild(c);
            if (t.gameObject.activeSelf)
            {
                t.localPosition = new Vector3(i % line * cellWidth, -(i / line) * cellHeight, t.localPosition.z);
                i++;
            }
        }
    }
}

public class UIInput : MonoBehaviour
{
    public string value = "";
}

public class UIPanel : MonoBehaviour
{
    public int depth;
}

public class UICamera : MonoBehaviour
{
    public static GameObject hoveredObject;
}

// Plays while enabled: from its start to its end over duration seconds of game time, then disables itself.
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    float factor;

    protected abstract void Apply(float t);

    public void ResetToBeginning()
    {
        factor = 0;
        Apply(0);
    }

    /// <summary>
    /// PlayForward here restarts from the beginning, where NGUI's carries on from the current
    /// factor.
    /// </summary>
    public void PlayForward()
    {
        ResetToBeginning();
        enabled = true;
    }

    void Update()
    {
        // This advances by Time.deltaTime, where NGUI's tweens ignore time scale by default.
        factor = duration > 0 ? factor + Time.deltaTime / duration : 1;
        Apply(Mathf.Clamp01(factor));
        enabled = factor < 1;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Apply(float t) => transform.localPosition = from + (to - from) * t;
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void Apply(float t)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null)
        {
            w.alpha = from + (to - from) * t;
        }
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    public static UIEventListener Get(GameObject go) => go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();

    void OnClick() => onClick?.Invoke(gameObject);
}

public class UIDragDropItem : MonoBehaviour
{
    protected virtual void OnDragStart()
    {
    }

    protected virtual void OnDragEnd() => OnDragDropRelease(UICamera.hoveredObject);

    protected virtual void OnDragDropRelease(GameObject surface)
    {
    }
}

public static class NGUIText
{
    public static Color ParseColor24(string text, int offset)
    {
        int rgb = System.Convert.ToInt32(text.Substring(offset, 6), 16);
        return new Color((rgb >> 16) / 255f, (rgb >> 8 & 255) / 255f, (rgb & 255) / 255f);
    }
}
