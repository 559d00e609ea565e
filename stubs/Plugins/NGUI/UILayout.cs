// Stand-in for NGUI's layout and scrolling parts (UIGrid, UITable, UIScrollView, UICenterOnChild,
// UITextList, SpringPanel, SpringPosition). Children are placed in local space by their cells or
// widget sizes; springs move toward their target on the game clock (Time.deltaTime).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public enum Sorting
    {
        None,
        Alphabetic,
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    /// <summary>
    /// Cells per row (per column when vertical); 0 puts every child on one line.
    /// </summary>
    public int maxPerLine = 0;
    public bool hideInactive = true;

    private bool mReposition;

    /// <summary>
    /// Asks for a reposition on the next frame.
    /// </summary>
    public bool repositionNow
    {
        set
        {
            if (value)
            {
                mReposition = true;
                enabled = true;
            }
        }
    }

    protected virtual void Start()
    {
        Reposition();
    }

    protected virtual void Update()
    {
        if (mReposition)
            Reposition();
    }

    /// <summary>
    /// The children to lay out, in sibling order, skipping inactive ones when hideInactive.
    /// </summary>
    protected List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        Transform t = transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf)
                list.Add(child);
        }
        return list;
    }

    /// <summary>
    /// Lays the children out row by row (column by column when vertical) from the grid's origin,
    /// right and down, cellWidth by cellHeight each.
    /// </summary>
    public virtual void Reposition()
    {
        mReposition = false;
        List<Transform> list = GetChildList();

        if (sorting == Sorting.Alphabetic)
            list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        else if (sorting == Sorting.Horizontal)
            list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else if (sorting == Sorting.Vertical)
            list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));

        int x = 0;
        int y = 0;
        for (int i = 0; i < list.Count; ++i)
        {
            Transform t = list[i];
            float z = t.localPosition.z;
            if (arrangement == Arrangement.Horizontal)
                t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, z);
            else
                t.localPosition = new Vector3(cellWidth * y, -cellHeight * x, z);

            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}

public class UITable : MonoBehaviour
{
    /// <summary>
    /// Cells per row; 0 puts every child on one row.
    /// </summary>
    public int columns = 0;
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;

    private bool mReposition;

    public bool repositionNow
    {
        set
        {
            if (value)
            {
                mReposition = true;
                enabled = true;
            }
        }
    }

    private void Start()
    {
        Reposition();
    }

    private void Update()
    {
        if (mReposition)
            Reposition();
    }

    /// <summary>
    /// Lays the children out in rows, each cell as wide as the widest child of its column and
    /// as high as the highest child of its row (sizes from the widgets under each child).
    /// </summary>
    public void Reposition()
    {
        mReposition = false;
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform child = transform.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf)
                list.Add(child);
        }
        if (list.Count == 0)
            return;

        int cols = columns > 0 ? columns : list.Count;
        int rows = (list.Count + cols - 1) / cols;
        Bounds[] bounds = new Bounds[list.Count];
        float[] colWidth = new float[cols];
        float[] rowHeight = new float[rows];
        for (int i = 0; i < list.Count; ++i)
        {
            bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i], !hideInactive);
            int c = i % cols;
            int r = i / cols;
            colWidth[c] = Math.Max(colWidth[c], bounds[i].size.x);
            rowHeight[r] = Math.Max(rowHeight[r], bounds[i].size.y);
        }

        float top = 0f;
        for (int r = 0; r < rows; ++r)
        {
            float left = 0f;
            for (int c = 0; c < cols; ++c)
            {
                int i = r * cols + c;
                if (i >= list.Count)
                    break;
                Bounds b = bounds[i];
                Transform t = list[i];
                // The child's box starts at the cell's top-left corner, after the padding.
                float px = left + padding.x - b.min.x;
                float py = top - padding.y - b.max.y;
                t.localPosition = new Vector3(px, py, t.localPosition.z);
                left += colWidth[c] + padding.x * 2f;
            }
            top -= rowHeight[r] + padding.y * 2f;
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    private UIPanel mPanel;
    private Vector3 mStartPosition;
    private bool mStartKnown;

    public UIPanel panel
    {
        get
        {
            if (mPanel == null)
                mPanel = GetComponent<UIPanel>();
            return mPanel;
        }
    }

    protected virtual void Awake()
    {
        mStartPosition = transform.localPosition;
        mStartKnown = true;
    }

    /// <summary>
    /// Scrolls back to the start: any spring stops and the view returns to where it began.
    /// </summary>
    public void ResetPosition()
    {
        SpringPanel[] springs = gameObject.GetComponents<SpringPanel>();
        if (springs != null)
        {
            foreach (SpringPanel sp in springs)
                sp.enabled = false;
        }
        if (!mStartKnown)
        {
            mStartPosition = transform.localPosition;
            mStartKnown = true;
        }
        transform.localPosition = mStartPosition;
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public float springStrength = 8f;
    public OnCenterCallback onCenter;

    private bool mStarted;

    private void Start()
    {
        mStarted = true;
        Recenter();
    }

    private void OnEnable()
    {
        if (mStarted)
            Recenter();
    }

    /// <summary>
    /// Brings the active child nearest the middle of the view to the middle (by springing the
    /// scroll view that holds this object) and reports it through onCenter.
    /// </summary>
    public void Recenter()
    {
        UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
        Transform view = sv != null ? sv.transform : null;

        // The middle of the view, in this object's space: where the view's own origin lies.
        Vector3 viewOffset;
        Vector3 scale;
        NGUIMath.RelativeTo(transform, view, out viewOffset, out scale);
        if (view == null)
            viewOffset = Vector3.zero;

        Transform best = null;
        float bestDist = float.MaxValue;
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
                continue;
            Vector3 inView = viewOffset + child.localPosition;
            Vector3 fromMiddle = inView + (view != null ? view.localPosition : Vector3.zero);
            float d = fromMiddle.magnitude;
            if (d < bestDist)
            {
                bestDist = d;
                best = child;
            }
        }

        if (best == null)
            return;

        if (sv != null)
        {
            Vector3 inView = viewOffset + best.localPosition;
            Vector3 target = new Vector3(-inView.x, -inView.y, view.localPosition.z);
            SpringPanel.Begin(sv.gameObject, target, springStrength);
        }

        if (onCenter != null)
            onCenter(best.gameObject);
    }
}

public class UITextList : MonoBehaviour
{
    public UILabel textLabel;
    public int paragraphHistory = 100;

    private readonly List<string> mParagraphs = new List<string>();

    public void Add(string text)
    {
        mParagraphs.Add(text);
        while (paragraphHistory > 0 && mParagraphs.Count > paragraphHistory)
            mParagraphs.RemoveAt(0);
        Rebuild();
    }

    public void Clear()
    {
        mParagraphs.Clear();
        Rebuild();
    }

    /// <summary>
    /// Shows the kept paragraphs, one a line, on the label.
    /// </summary>
    public void Rebuild()
    {
        if (textLabel != null)
            textLabel.text = string.Join("\n", mParagraphs);
    }
}

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    private UIPanel mPanel;
    private UIScrollView mScrollView;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = NGUITools.AddMissingComponent<SpringPanel>(go);
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }

    /// <summary>
    /// The game's own four-argument form; what its last argument did is not known from the
    /// callers, so the panel springs as with three.
    /// </summary>
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength, bool flag)
    {
        return Begin(go, pos, strength);
    }

    /// <summary>
    /// Finds the panel and scroll view that the spring moves.
    /// </summary>
    public void Init()
    {
        mPanel = gameObject.GetComponent<UIPanel>();
        mScrollView = gameObject.GetComponent<UIScrollView>();
    }

    /// <summary>
    /// Jumps straight to the target.
    /// </summary>
    public void SetEndPosition()
    {
        transform.localPosition = target;
    }

    private void Update()
    {
        if (Spring.Step(transform, target, strength))
        {
            enabled = false;
            if (onFinished != null)
                onFinished();
        }
    }
}

public class SpringPosition : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPosition sp = NGUITools.AddMissingComponent<SpringPosition>(go);
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }

    private void Update()
    {
        if (Spring.Step(transform, target, strength))
        {
            enabled = false;
            if (onFinished != null)
                onFinished();
        }
    }
}

/// <summary>
/// The spring both movers share: each frame the local position closes the gap to the target by
/// 1 - e^(-strength * dt), and snaps onto it once within half a unit. True when it arrives.
/// </summary>
internal static class Spring
{
    public static bool Step(Transform t, Vector3 target, float strength)
    {
        Vector3 pos = t.localPosition;
        Vector3 gap = target - pos;
        if (gap.magnitude < 0.5f)
        {
            t.localPosition = target;
            return true;
        }
        float k = 1f - (float)Math.Exp(-strength * Time.deltaTime);
        t.localPosition = pos + gap * k;
        return false;
    }
}
