/*
 * Extension methods that replace one axis of an anchored position or local scale and keep the
 * other axes.
 */
using UnityEngine;

public static class CSRectTransform
{
    public static void SetAnchoredX(this RectTransform rt, float x)
    {
        rt.anchoredPosition = new Vector2(x, rt.anchoredPosition.y);
    }

    public static void SetLocalScaleX(this Transform t, float x)
    {
        t.localScale = new Vector3(x, t.localScale.y, t.localScale.z);
    }
}
