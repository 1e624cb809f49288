// Stand-in for NGUI's widgets (UIRect, UIWidget, UIBasicSprite, UISprite, UI2DSprite, UITexture, UILabel):
// they keep the colour, alpha, depth, size, sprite name and text the game sets; nothing is drawn.
using UnityEngine;

/// <summary>What widgets and panels share: an alpha that tweens can drive.</summary>
public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mDepth;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;

    public Color color { get { return mColor; } set { mColor = value; } }
    public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public int width { get { return mWidth; } set { mWidth = Mathf.Max(2, value); } }
    public int height { get { return mHeight; } set { mHeight = Mathf.Max(2, value); } }

    /// <summary>Sizes the widget to its art's native size; with no art here the size stays.</summary>
    public virtual void MakePixelPerfect() { }
}

public class UIBasicSprite : UIWidget
{
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    [SerializeField] protected Flip mFlip = Flip.Nothing;
    [SerializeField] protected float mFillAmount = 1f;

    public Flip flip { get { return mFlip; } set { mFlip = value; } }
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] private string mSpriteName = string.Empty;

    public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? string.Empty; } }
}

public class UI2DSprite : UIBasicSprite { }

public class UITexture : UIBasicSprite { }

public class UILabel : UIWidget
{
    [SerializeField] private string mText = string.Empty;
    [SerializeField] private int mFontSize = 16;

    public string text { get { return mText; } set { mText = value ?? string.Empty; } }
    public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Clamp(value, 0, 256); } }
}
