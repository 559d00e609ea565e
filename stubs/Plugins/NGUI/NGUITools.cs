// Stand-in for NGUI's NGUITools and NGUIMath helpers: activation, component lookup, delegate
// parameters and the bounds of the widgets under a transform (rotation is not taken into account).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null)
            return;
        go.SetActive(state);
    }

    public static T AddMissingComponent<T>(GameObject go) where T : Component
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
            comp = go.AddComponent<T>();
        return comp;
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null)
            return null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T[] found = t.gameObject.GetComponents<T>();
            if (found != null && found.Length > 0)
                return found[0];
        }
        return null;
    }

    public static EventDelegate.Parameter MakeParameter(UnityEngine.Object obj, Type type)
    {
        EventDelegate.Parameter p = new EventDelegate.Parameter();
        p.obj = obj;
        p.expectedType = type;
        return p;
    }
}

public static class NGUIMath
{
    /// <summary>
    /// Bounds of the widgets under trans (trans included), in trans's own space.
    /// </summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive)
    {
        if (trans == null)
            return new Bounds(Vector3.zero, Vector3.zero);
        UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>(considerInactive);
        return Collect(widgets, trans, considerInactive);
    }

    /// <summary>
    /// Bounds of the widgets under trans (trans included), in world space. The panel is not
    /// needed for the sum; it is accepted as the callers pass it.
    /// </summary>
    public static Bounds CalculateAbsoluteWidgetBounds2(Transform trans, UIPanel panel)
    {
        if (trans == null)
            return new Bounds(Vector3.zero, Vector3.zero);
        UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>(false);
        return Collect(widgets, null, false);
    }

    private static Bounds Collect(UIWidget[] widgets, Transform space, bool considerInactive)
    {
        bool any = false;
        Bounds b = new Bounds(Vector3.zero, Vector3.zero);
        if (widgets == null)
            return b;
        foreach (UIWidget w in widgets)
        {
            if (w == null)
                continue;
            if (!considerInactive && !w.enabled)
                continue;
            Vector3 offset;
            Vector3 scale;
            RelativeTo(w.transform, space, out offset, out scale);
            Vector3 half = new Vector3(w.width * 0.5f * scale.x, w.height * 0.5f * scale.y, 0f);
            Vector3 c = offset + w.PivotCenterOffset(scale);
            Vector3 lo = c - half;
            Vector3 hi = c + half;
            if (!any)
            {
                b = new Bounds(lo, Vector3.zero);
                any = true;
            }
            else
            {
                b.Encapsulate(lo);
            }
            b.Encapsulate(hi);
        }
        return b;
    }

    /// <summary>
    /// Position and scale of t in the space of ancestor (the world when ancestor is null or
    /// not above t), following local positions and scales up the parent chain.
    /// </summary>
    internal static void RelativeTo(Transform t, Transform ancestor, out Vector3 offset, out Vector3 scale)
    {
        offset = Vector3.zero;
        scale = Vector3.one;
        for (Transform cur = t; cur != null && cur != ancestor; cur = cur.parent)
        {
            Vector3 s = cur.localScale;
            offset = new Vector3(offset.x * s.x, offset.y * s.y, offset.z * s.z) + cur.localPosition;
            scale = new Vector3(scale.x * s.x, scale.y * s.y, scale.z * s.z);
        }
    }
}
