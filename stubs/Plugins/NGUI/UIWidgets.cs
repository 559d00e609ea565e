// Stand-in for NGUI's drawn elements (UIRect, UIWidget, UIBasicSprite, UISprite, UILabel,
// UITexture, UIPanel) and the assets they name (UIAtlas, UIFont). Nothing is drawn: each element
// keeps the values the game sets (text, sprite name, colour, size, depth, alpha) so they can be
// read back and shown as text.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }

    /// <summary>
    /// Called each frame by the player loop and by the game to refresh at once; there is no
    /// layout to redo beyond the anchors.
    /// </summary>
    public void Update()
    {
        UpdateAnchors();
    }

    /// <summary>
    /// Anchors are not modelled: the element keeps the position and size it was given.
    /// </summary>
    public void UpdateAnchors()
    {
    }
}

public class UIWidget : UIRect
{
    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mDepth = 0;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;

    private UIPanel mPanel;
    private int mChangeCount;

    public virtual Color color
    {
        get { return mColor; }
        set
        {
            if (mColor != value)
            {
                mColor = value;
                MarkAsChanged();
            }
        }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set
        {
            Color c = mColor;
            c.a = value;
            color = c;
        }
    }

    public int depth
    {
        get { return mDepth; }
        set
        {
            if (mDepth != value)
            {
                mDepth = value;
                MarkAsChanged();
            }
        }
    }

    public int width
    {
        get { return mWidth; }
        set { SetDimensions(value, mHeight); }
    }

    public int height
    {
        get { return mHeight; }
        set { SetDimensions(mWidth, value); }
    }

    public void SetDimensions(int w, int h)
    {
        if (w < 2)
            w = 2;
        if (h < 2)
            h = 2;
        if (mWidth != w || mHeight != h)
        {
            mWidth = w;
            mHeight = h;
            MarkAsChanged();
        }
    }

    /// <summary>
    /// No sprite or font sizes are known here, so the widget keeps its size.
    /// </summary>
    public virtual void MakePixelPerfect()
    {
    }

    public void MarkAsChanged()
    {
        ++mChangeCount;
    }

    /// <summary>
    /// Finds the panel the widget belongs to (the nearest UIPanel up the parents).
    /// </summary>
    public void FindPanel()
    {
        mPanel = null;
        for (Transform t = transform; t != null; t = t.parent)
        {
            UIPanel[] panels = t.gameObject.GetComponents<UIPanel>();
            if (panels != null && panels.Length > 0)
            {
                mPanel = panels[0];
                break;
            }
        }
    }

    /// <summary>
    /// Offset from the widget's position to the centre of its rectangle (the pivot is the centre).
    /// </summary>
    internal virtual Vector3 PivotCenterOffset(Vector3 scale)
    {
        return Vector3.zero;
    }
}

public class UIBasicSprite : UIWidget
{
    [SerializeField] protected float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set
        {
            float v = value < 0f ? 0f : (value > 1f ? 1f : value);
            if (mFillAmount != v)
            {
                mFillAmount = v;
                MarkAsChanged();
            }
        }
    }
}

public class UISprite : UIBasicSprite
{
    [HideInInspector] [SerializeField] private UIAtlas mAtlas;
    [SerializeField] private string mSpriteName;
    private bool mGray;

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set
        {
            if (mAtlas != value)
            {
                mAtlas = value;
                MarkAsChanged();
            }
        }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set
        {
            if (mSpriteName != value)
            {
                mSpriteName = value;
                MarkAsChanged();
            }
        }
    }

    /// <summary>
    /// The game's own addition to its NGUI copy: draws the sprite in grey. Only the flag is kept.
    /// </summary>
    public void GrayScale(bool on)
    {
        if (mGray != on)
        {
            mGray = on;
            MarkAsChanged();
        }
    }
}

public class UITexture : UIBasicSprite
{
}

public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Shadow,
        Outline,
        Outline8,
    }

    [SerializeField] private string mText = "";
    [SerializeField] private int mFontSize = 16;
    [SerializeField] private Effect mEffectStyle = Effect.None;
    [SerializeField] private Color mEffectColor = Color.black;
    [SerializeField] private Vector2 mEffectDistance = Vector2.one;
    [SerializeField] private bool mApplyGradient = false;
    [SerializeField] private Color mGradientTop = Color.white;
    [SerializeField] private Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);
    [SerializeField] private int mMaxLineCount = 0;

    public string text
    {
        get { return mText; }
        set
        {
            string v = value ?? "";
            if (mText != v)
            {
                mText = v;
                MarkAsChanged();
            }
        }
    }

    /// <summary>
    /// The text as printed; no wrapping or symbol processing is done, so it is the text itself.
    /// </summary>
    public string processedText
    {
        get { return mText; }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { mFontSize = value; MarkAsChanged(); }
    }

    public Effect effectStyle
    {
        get { return mEffectStyle; }
        set { mEffectStyle = value; MarkAsChanged(); }
    }

    public Color effectColor
    {
        get { return mEffectColor; }
        set { mEffectColor = value; MarkAsChanged(); }
    }

    public Vector2 effectDistance
    {
        get { return mEffectDistance; }
        set { mEffectDistance = value; MarkAsChanged(); }
    }

    public bool applyGradient
    {
        get { return mApplyGradient; }
        set { mApplyGradient = value; MarkAsChanged(); }
    }

    public Color gradientTop
    {
        get { return mGradientTop; }
        set { mGradientTop = value; MarkAsChanged(); }
    }

    public Color gradientBottom
    {
        get { return mGradientBottom; }
        set { mGradientBottom = value; MarkAsChanged(); }
    }

    public int maxLineCount
    {
        get { return mMaxLineCount; }
        set { mMaxLineCount = value; MarkAsChanged(); }
    }

    /// <summary>
    /// An estimate of the printed size: the longest line's character count times the font size
    /// wide, the line count times the font size high.
    /// </summary>
    public Vector2 printedSize
    {
        get
        {
            if (string.IsNullOrEmpty(mText))
                return Vector2.zero;
            string[] lines = mText.Split('\n');
            int count = lines.Length;
            if (mMaxLineCount > 0 && count > mMaxLineCount)
                count = mMaxLineCount;
            int longest = 0;
            for (int i = 0; i < count; ++i)
            {
                if (lines[i].Length > longest)
                    longest = lines[i].Length;
            }
            return new Vector2(longest * mFontSize, count * mFontSize);
        }
    }
}

public class UIPanel : UIRect
{
    [SerializeField] private float mAlpha = 1f;
    [SerializeField] private int mDepth = 0;
    [SerializeField] private Vector2 mClipSoftness = new Vector2(4f, 4f);

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = value < 0f ? 0f : (value > 1f ? 1f : value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public Vector2 clipSoftness
    {
        get { return mClipSoftness; }
        set { mClipSoftness = value; }
    }

    /// <summary>
    /// The panel does not clip, so it sees the whole screen.
    /// </summary>
    public Vector2 GetViewSize()
    {
        return new Vector2(Screen.width, Screen.height);
    }
}

public class UIAtlas : MonoBehaviour
{
}

public class UIFont : MonoBehaviour
{
    [HideInInspector] [SerializeField] private UIFont mReplacement;

    public UIFont replacement
    {
        get { return mReplacement; }
        set
        {
            // A font that would end up replacing itself is not set.
            UIFont rep = value;
            if (rep == this)
                rep = null;
            mReplacement = rep;
        }
    }
}
