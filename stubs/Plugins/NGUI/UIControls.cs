// Stand-in for NGUI's input controls (UIButtonColor, UIButton, UIToggle, UIInput, UIProgressBar,
// UISlider, UIPopupList, UIEventListener, UIPlayAnimation) and UICamera. There is no pointer:
// the host delivers NGUI's messages (OnClick, OnPress, OnHover, OnDragOut) by calling these
// methods by name, and the controls keep their values and run their handlers as NGUI does.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    protected enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    private Color mDefaultColor = Color.white;
    private bool mColorKnown;
    protected State mState = State.Normal;

    /// <summary>
    /// The colour the button shows at rest: the colour its widget had when first asked.
    /// </summary>
    public Color defaultColor
    {
        get
        {
            ReadDefaultColor();
            return mDefaultColor;
        }
        set
        {
            mColorKnown = true;
            mDefaultColor = value;
        }
    }

    public virtual bool isEnabled
    {
        get { return enabled; }
        set { enabled = value; }
    }

    private void ReadDefaultColor()
    {
        if (mColorKnown)
            return;
        mColorKnown = true;
        UIWidget[] widgets = gameObject.GetComponents<UIWidget>();
        if (widgets != null && widgets.Length > 0)
            mDefaultColor = widgets[0].color;
    }

    protected virtual void OnEnable()
    {
        ReadDefaultColor();
        mState = isEnabled ? State.Normal : State.Disabled;
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (!isEnabled)
            return;
        mState = isPressed ? State.Pressed : State.Normal;
    }

    protected virtual void OnDragOut()
    {
        if (!isEnabled)
            return;
        mState = State.Normal;
    }
}

public class UIButton : UIButtonColor
{
    /// <summary>
    /// The button whose onClick list is running (null otherwise).
    /// </summary>
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField] private string mNormalSprite;
    private bool mInteractive = true;

    /// <summary>
    /// Off when the game disables the button: it then ignores clicks (the component itself
    /// being disabled has the same effect).
    /// </summary>
    public override bool isEnabled
    {
        get { return enabled && mInteractive; }
        set
        {
            mInteractive = value;
            mState = value ? State.Normal : State.Disabled;
        }
    }

    /// <summary>
    /// The sprite shown at rest; setting it also sets the button's own sprite.
    /// </summary>
    public string normalSprite
    {
        get
        {
            if (string.IsNullOrEmpty(mNormalSprite))
            {
                UISprite sp = OwnSprite();
                if (sp != null)
                    mNormalSprite = sp.spriteName;
            }
            return mNormalSprite;
        }
        set
        {
            mNormalSprite = value;
            UISprite sp = OwnSprite();
            if (sp != null)
                sp.spriteName = value;
        }
    }

    private UISprite OwnSprite()
    {
        UISprite[] sprites = gameObject.GetComponents<UISprite>();
        return sprites != null && sprites.Length > 0 ? sprites[0] : null;
    }

    /// <summary>
    /// NGUI's click message: runs the onClick list with this button as current.
    /// </summary>
    private void OnClick()
    {
        if (current != null || !isEnabled)
            return;
        current = this;
        try
        {
            EventDelegate.Execute(onClick);
        }
        finally
        {
            current = null;
        }
    }
}

public class UIToggle : MonoBehaviour
{
    private static readonly List<UIToggle> mList = new List<UIToggle>();

    /// <summary>
    /// The toggle whose onChange list is running (null otherwise).
    /// </summary>
    public static UIToggle current;

    /// <summary>
    /// Toggles sharing a non-zero group act as radio buttons: turning one on turns the others off.
    /// </summary>
    public int group = 0;
    public bool optionCanBeNone = false;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] private bool mIsActive = false;

    public bool value
    {
        get { return mIsActive; }
        set { Set(value); }
    }

    private void Set(bool state)
    {
        if (mIsActive == state)
            return;

        if (state && group != 0)
        {
            for (int i = 0; i < mList.Count; ++i)
            {
                UIToggle other = mList[i];
                if (other != this && other != null && other.group == group && other.mIsActive)
                    other.Set(false);
            }
        }

        mIsActive = state;

        UIToggle previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(onChange);
        }
        finally
        {
            current = previous;
        }
    }

    private void OnEnable()
    {
        if (!mList.Contains(this))
            mList.Add(this);
    }

    private void OnDisable()
    {
        mList.Remove(this);
    }

    /// <summary>
    /// NGUI's click message: flips the toggle (a grouped toggle that is on stays on unless the
    /// group may have none).
    /// </summary>
    private void OnClick()
    {
        if (!enabled)
            return;
        if (group != 0 && mIsActive && !optionCanBeNone)
            return;
        value = !mIsActive;
    }
}

public class UIInput : MonoBehaviour
{
    /// <summary>
    /// The input whose onChange list is running (null otherwise).
    /// </summary>
    public static UIInput current;

    public UILabel label;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] private string mValue = "";

    /// <summary>
    /// The typed text; setting it shows it on the label and runs onChange when it differs.
    /// </summary>
    public string value
    {
        get { return mValue; }
        set
        {
            string v = value ?? "";
            if (mValue == v)
                return;
            mValue = v;
            if (label != null)
                label.text = v;

            UIInput previous = current;
            current = this;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                current = previous;
            }
        }
    }
}

public class UIProgressBar : MonoBehaviour
{
    /// <summary>
    /// The bar whose onChange list is running (null otherwise).
    /// </summary>
    public static UIProgressBar current;

    public Transform thumb;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    // The game's bars are sprites (its scripts read the foreground as a UISprite), so placeholder
    // art fills this field with one.
    [SerializeField] private UISprite mFG;
    [SerializeField] private float mValue = 1f;

    public UIWidget foregroundWidget
    {
        get { return mFG; }
        set
        {
            mFG = (UISprite)value;
            ForceUpdate();
        }
    }

    /// <summary>
    /// 0 to 1 (clamped); a change updates the foreground and runs onChange.
    /// </summary>
    public float value
    {
        get { return mValue; }
        set
        {
            float v = value < 0f ? 0f : (value > 1f ? 1f : value);
            if (mValue == v)
                return;
            mValue = v;
            ForceUpdate();

            UIProgressBar previous = current;
            current = this;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                current = previous;
            }
        }
    }

    /// <summary>
    /// Shows the value on the foreground: a sprite's fill amount follows it.
    /// </summary>
    public void ForceUpdate()
    {
        UIBasicSprite sp = mFG as UIBasicSprite;
        if (sp != null)
            sp.fillAmount = mValue;
    }
}

public class UISlider : UIProgressBar
{
}

/// <summary>
/// A drop-down list; the game only keeps a reference to one.
/// </summary>
public class UIPopupList : MonoBehaviour
{
}

/// <summary>
/// Plays an animation on a UI event; the game only finds and removes these components.
/// </summary>
public class UIPlayAnimation : MonoBehaviour
{
}

public class UIEventListener : MonoBehaviour
{
    public delegate void BoolDelegate(GameObject go, bool state);

    public BoolDelegate onHover;

    public static UIEventListener Get(GameObject go)
    {
        return NGUITools.AddMissingComponent<UIEventListener>(go);
    }

    /// <summary>
    /// NGUI's hover message, passed on to onHover.
    /// </summary>
    private void OnHover(bool isOver)
    {
        if (onHover != null)
            onHover(gameObject, isOver);
    }
}

public class UICamera : MonoBehaviour
{
    /// <summary>
    /// A pointer or touch as NGUI tracks it: current is the object under it.
    /// </summary>
    public class MouseOrTouch
    {
        public GameObject current;
    }

    private static readonly List<UICamera> mList = new List<UICamera>();

    /// <summary>
    /// The touch of the event being delivered. The host sets current when it sends a press or
    /// drag; otherwise it is empty.
    /// </summary>
    public static MouseOrTouch currentTouch = new MouseOrTouch();

    /// <summary>
    /// There is no pointer on screen, so it is never over the UI.
    /// </summary>
    public static bool isOverUI
    {
        get { return false; }
    }

    /// <summary>
    /// No screen point hits the UI (there is nothing drawn to hit).
    /// </summary>
    public static bool Raycast(Vector3 inPos)
    {
        return false;
    }

    /// <summary>
    /// The camera of the first enabled UICamera, else the main camera.
    /// </summary>
    public static Camera mainCamera
    {
        get
        {
            for (int i = 0; i < mList.Count; ++i)
            {
                UICamera uc = mList[i];
                if (uc != null && uc.enabled)
                {
                    Camera cam = uc.GetComponent<Camera>();
                    if (cam != null)
                        return cam;
                }
            }
            return Camera.main;
        }
    }

    private void OnEnable()
    {
        if (!mList.Contains(this))
            mList.Add(this);
    }

    private void OnDisable()
    {
        mList.Remove(this);
    }
}
