using System.Linq;
using UnityEngine;

public static class RendererExtensions
{
    /// <summary>
    /// Returns how many of the rect's four world corners land inside the screen, from 0 to 4.
    /// </summary>
    private static int CountCornersVisibleFrom(this RectTransform rectTransform, Camera camera)
    {
        Rect screenBounds = new Rect(0f, 0f, Screen.width, Screen.height); // Screen space bounds (assumes camera renders across the entire screen)
        Vector3[] objectCorners = new Vector3[4];
        rectTransform.GetWorldCorners(objectCorners);

        int visibleCorners = 0;
        Vector3 screenPoint;
        for (var i = 0; i < objectCorners.Length; i++) // For each corner in rectTransform
        {
            screenPoint = camera.WorldToScreenPoint(objectCorners[i]); // Transform world space position of corner to screen space
            // Only x and y are tested, so the depth from the camera plays no part.
            if (screenBounds.Contains(screenPoint)) //If the corner is inside the screen
            {
                visibleCorners++;
            }
        }
        return visibleCorners;
    }

    public static bool IsFullyVisibleFrom(this RectTransform rectTransform, Camera camera)
    {
        return CountCornersVisibleFrom(rectTransform, camera) == 4; // True if all 4 corners are visible
    }

    public static bool IsVisibleFrom(this RectTransform rectTransform, Camera camera)
    {
        // A rect that covers the screen with all four corners outside it counts as not visible.
        return CountCornersVisibleFrom(rectTransform, camera) > 0; // True if any corners are visible
    }
}
