// Stand-in for NGUI's tweens (UITweener and TweenAlpha, TweenColor, TweenPosition, TweenRotation,
// TweenScale): a value eased linearly from `from` to `to` over `duration` seconds of the game
// clock (Time.deltaTime), after `delay`, once, looping or ping-ponging; when a one-shot tween
// ends it disables itself and runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    /// <summary>
    /// The tween whose onFinished list is running (null otherwise).
    /// </summary>
    public static UITweener current;

    public Style style = Style.Once;
    public float delay = 0f;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private bool mStarted;
    private float mDelayLeft;
    private float mFactor;
    private float mDirection = 1f;

    /// <summary>
    /// How far along the tween is, 0 to 1.
    /// </summary>
    public float tweenFactor
    {
        get { return mFactor; }
        set { mFactor = Clamp01(value); }
    }

    protected static float Clamp01(float v)
    {
        return v < 0f ? 0f : (v > 1f ? 1f : v);
    }

    protected static float Lerp(float a, float b, float t)
    {
        return a + (b - a) * t;
    }

    protected static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
        return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
    }

    protected static Color Lerp(Color a, Color b, float t)
    {
        return new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
    }

    private void Update()
    {
        float dt = Time.deltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= dt;
            if (mDelayLeft > 0f)
                return;
            dt = -mDelayLeft;
            mDelayLeft = 0f;
        }

        if (duration > 0f)
            mFactor += mDirection * dt / duration;
        else
            mFactor = mDirection > 0f ? 1f : 0f;

        if (style == Style.Loop)
        {
            if (mFactor > 1f)
                mFactor -= (float)System.Math.Floor(mFactor);
            else if (mFactor < 0f)
                mFactor += (float)System.Math.Ceiling(-mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 1f - (mFactor - (float)System.Math.Floor(mFactor));
                mDirection = -mDirection;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mFactor -= (float)System.Math.Floor(mFactor);
                mDirection = -mDirection;
            }
        }

        if (style == Style.Once && AtEnd())
        {
            mFactor = Clamp01(mFactor);
            OnUpdate(mFactor, true);
            enabled = false;
            Finish();
        }
        else
        {
            OnUpdate(mFactor, false);
        }
    }

    private bool AtEnd()
    {
        return mDirection > 0f ? mFactor >= 1f : mFactor <= 0f;
    }

    private void Finish()
    {
        UITweener previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(onFinished);
        }
        finally
        {
            current = previous;
        }
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    /// <summary>
    /// Runs the tween toward `to` (forward) or back toward `from`, from where it stands.
    /// </summary>
    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        enabled = true;
        OnUpdate(mFactor, false);
    }

    /// <summary>
    /// Puts the tween back at its start (the `from` end when going forward) and restarts the
    /// delay.
    /// </summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDirection < 0f ? 1f : 0f;
        OnUpdate(mFactor, false);
    }

    /// <summary>
    /// Applies the value at factor (0 = from, 1 = to).
    /// </summary>
    protected abstract void OnUpdate(float factor, bool isFinished);

    /// <summary>
    /// Gets or adds the tween T on go and starts it forward from the beginning.
    /// </summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = NGUITools.AddMissingComponent<T>(go);
        comp.mStarted = false;
        comp.mDirection = 1f;
        comp.mFactor = 0f;
        comp.duration = duration;
        comp.style = Style.Once;
        comp.enabled = true;
        return comp;
    }

    /// <summary>
    /// For the static Begin helpers: with no duration the tween lands on its end at once.
    /// </summary>
    protected void FinishAtOnceIfInstant()
    {
        if (duration <= 0f)
        {
            mFactor = 1f;
            OnUpdate(1f, true);
            enabled = false;
        }
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    private float mAlpha = 1f;

    /// <summary>
    /// The alpha of the UIRect (widget or panel) on this object.
    /// </summary>
    public float value
    {
        get
        {
            UIRect rect = Rect();
            return rect != null ? rect.alpha : mAlpha;
        }
        set
        {
            mAlpha = value;
            UIRect rect = Rect();
            if (rect != null)
                rect.alpha = value;
        }
    }

    private UIRect Rect()
    {
        UIRect[] rects = gameObject.GetComponents<UIRect>();
        return rects != null && rects.Length > 0 ? rects[0] : null;
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Lerp(from, to, factor);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        comp.FinishAtOnceIfInstant();
        return comp;
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    private Color mColor = Color.white;

    /// <summary>
    /// The colour of the UIWidget on this object.
    /// </summary>
    public Color value
    {
        get
        {
            UIWidget w = Widget();
            return w != null ? w.color : mColor;
        }
        set
        {
            mColor = value;
            UIWidget w = Widget();
            if (w != null)
                w.color = value;
        }
    }

    private UIWidget Widget()
    {
        UIWidget[] widgets = gameObject.GetComponents<UIWidget>();
        return widgets != null && widgets.Length > 0 ? widgets[0] : null;
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Lerp(from, to, factor);
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = Begin<TweenColor>(go, duration);
        comp.from = comp.value;
        comp.to = color;
        comp.FinishAtOnceIfInstant();
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from = Vector3.zero;
    public Vector3 to = Vector3.zero;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localPosition = Lerp(from, to, factor);
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from = Vector3.zero;
    public Vector3 to = Vector3.zero;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localRotation = Quaternion.Euler(Lerp(from, to, factor));
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localScale = Lerp(from, to, factor);
    }
}
