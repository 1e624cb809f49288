// Stand-in for NGUI's layout and control components (UIRoot, UIPanel, UIScrollView, UIDragScrollView, UIGrid, UIAnchor,
// UIProgressBar, UIButton): they keep their state, lay out and move children plainly, and run their event delegates.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public static List<UIRoot> list = new List<UIRoot>();

    /// <summary>The virtual screen height the UI is laid out for.</summary>
    public int manualHeight = 1280;

    public int activeHeight { get { return manualHeight; } }

    /// <summary>UI units per screen pixel.</summary>
    internal static float PixelScale { get { return list.Count > 0 && Screen.height > 0 ? (float)list[0].activeHeight / Screen.height : 1f; } }

    void OnEnable()
    {
        list.RemoveAll(r => r == null);
        list.Add(this);
    }

    void OnDisable() { list.Remove(this); }
}

public class UIPanel : UIRect
{
    [SerializeField] private float mAlpha = 1f;
    [SerializeField] private Vector2 mClipOffset = Vector2.zero;
    [SerializeField] private Vector2 mClipCenter = Vector2.zero;
    [SerializeField] private Vector2 mClipSize = Vector2.zero;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

    /// <summary>How far the clipped view has moved from its base region (a scroll view moves it).</summary>
    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

    internal bool clipped { get { return mClipSize.x > 0f && mClipSize.y > 0f; } }
    internal Vector2 viewCenter { get { return mClipCenter + mClipOffset; } }

    /// <summary>The view's size: the clip region's, or the screen's when the panel does not clip.</summary>
    public float width { get { return clipped ? mClipSize.x : Screen.width * UIRoot.PixelScale; } }
    public float height { get { return clipped ? mClipSize.y : Screen.height * UIRoot.PixelScale; } }

    /// <summary>Sets the clip region: centre (x, y) and size.</summary>
    public void SetRect(float x, float y, float width, float height)
    {
        mClipCenter = new Vector2(x, y);
        mClipSize = new Vector2(Mathf.Max(2f, width), Mathf.Max(2f, height));
    }

    public void SetScreenRect(int x, int y, int width, int height) { SetRect(x, y, width, height); }
}

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    public OnDragNotification onDragStarted;
    public OnDragNotification onMomentumMove;
    public OnDragNotification onStoppedMoving;

    private UIPanel mPanel;
    private bool pressed, dragging;

    public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }

    /// <summary>Moves the content by the given amount; the clipped view stays where it is on screen.</summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        if (panel != null) panel.clipOffset -= new Vector2(relative.x, relative.y);
    }

    /// <summary>Moves the content back so that it fills the view (or, if smaller, lies inside it); true if it moved.</summary>
    public bool RestrictWithinBounds(bool instant)
    {
        if (panel == null || !panel.clipped) return false;
        float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
        foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
        {
            for (int i = 0; i < 4; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? -w.width * 0.5f : w.width * 0.5f, (i & 2) == 0 ? -w.height * 0.5f : w.height * 0.5f, 0f);
                Vector3 p = transform.InverseTransformPoint(w.transform.TransformPoint(corner));
                minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
                minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
            }
        }
        if (minX > maxX) return false;
        Vector2 half = new Vector2(panel.width * 0.5f, panel.height * 0.5f), c = panel.viewCenter;
        Vector2 shift = new Vector2(Constrain(minX, maxX, c.x - half.x, c.x + half.x), Constrain(minY, maxY, c.y - half.y, c.y + half.y));
        if (shift.sqrMagnitude < 1e-6f) return false;
        MoveRelative(new Vector3(-shift.x, -shift.y, 0f));
        return true;
    }

    /// <summary>How far the view [lo, hi] must move along one axis to stay within the content [min, max] (or around it).</summary>
    private static float Constrain(float min, float max, float lo, float hi)
    {
        if (max - min >= hi - lo)
        {
            if (lo < min) return min - lo;
            if (hi > max) return max - hi;
        }
        else
        {
            if (min < lo) return min - lo;
            if (max > hi) return max - hi;
        }
        return 0f;
    }

    /// <summary>A press on the content starts (true) or ends (false) a drag.</summary>
    public void Press(bool isPressed)
    {
        if (isPressed) { pressed = true; dragging = false; return; }
        if (!pressed) return;
        pressed = false;
        if (!dragging) return;
        dragging = false;
        RestrictWithinBounds(true);
        if (onStoppedMoving != null) onStoppedMoving();
    }

    /// <summary>Drags the content by a screen-pixel delta.</summary>
    public void Drag(Vector2 delta)
    {
        if (!pressed || !enabled) return;
        if (!dragging)
        {
            dragging = true;
            if (onDragStarted != null) onDragStarted();
        }
        MoveRelative(new Vector3(delta.x, delta.y, 0f) * UIRoot.PixelScale);
    }
}

/// <summary>Passes the presses and drags that reach its object (NGUI's OnPress/OnDrag messages) to its scroll view.</summary>
public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    private UIScrollView Target
    {
        get
        {
            if (scrollView == null) scrollView = GetComponentInParent<UIScrollView>();
            return enabled && scrollView != null && scrollView.enabled ? scrollView : null;
        }
    }

    void OnPress(bool pressed) { if (Target != null) Target.Press(pressed); }
    void OnDrag(Vector2 delta) { if (Target != null) Target.Drag(delta); }
}

/// <summary>Places its active children, in sibling order, in a grid of cells.</summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    public void Reposition()
    {
        int x = 0, y = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf) continue;
            float z = child.localPosition.z;
            child.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; y++; }
        }
    }
}

public class UIAnchor : MonoBehaviour { }

public class UIProgressBar : MonoBehaviour
{
    public UIWidget foregroundWidget;
    [SerializeField] private float mValue = 1f;

    public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }

    /// <summary>Sets the value; notify would tell change listeners, of which the game has none.</summary>
    public void Set(float value, bool notify = true) { this.value = value; }
}

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    [SerializeField] private bool mIsEnabled = true;

    /// <summary>Whether the button takes clicks.</summary>
    public bool isEnabled { get { return enabled && mIsEnabled; } set { mIsEnabled = value; } }

    /// <summary>NGUI's click message: runs the onClick delegates while the button is enabled.</summary>
    void OnClick() { if (isEnabled) EventDelegate.Execute(onClick); }
}
