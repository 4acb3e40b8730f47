/*
 * Extension helpers: null-checked delegate calls for zero to three arguments, alpha-only colour
 * changes for UI graphics, and two identical casts from Transform to RectTransform.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public static class SystemExtends
{
    public static void SafeInvoke(this Action action)
    {
        // A null delegate is skipped silently, with no exception.
        if (action != null)
        {
            action();
        }
    }

    public static void SafeInvoke<T>(this Action<T> action, T arg)
    {
        if (action != null)
        {
            action(arg);
        }
    }

    public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
    {
        if (action != null)
        {
            action(arg1, arg2);
        }
    }

    // Keeps the colour and changes only its alpha.
    public static void SetAlpha(this Graphic graphic, float alpha)
    {
        Color color = graphic.color;
        color.a = alpha;
        graphic.color = color;
    }

    public static RectTransform GetRectTransform(this Transform transform)
    {
        // The explicit cast throws InvalidCastException when the transform is not a RectTransform.
        return (RectTransform)transform;
    }

    public static RectTransform rectTransform(this Transform transform)
    {
        return (RectTransform)transform;
    }

    public static void SafeInvoke<T1, T2, T3>(this Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
    {
        if (action != null)
        {
            action(arg1, arg2, arg3);
        }
    }
}
