/*
 * After one frame, sizes this square RectTransform from a pixel count scaled by density and by the
 * canvas aspect relative to 16:9.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PixelSize : MonoBehaviour
{
    [SerializeField]
    private RectTransform m_canvas = null;
    [SerializeField]
    private float m_pixels = 0;

    void Awake()
    {
        StartCoroutine(InitCoroutine());
    }

    private IEnumerator InitCoroutine()
    {
        yield return null;
        float density = ScreenToolWrapper.Density;
        // For a 1080x1920 canvas the factor is about 1, so the side equals pixels times density.
        float newSize = m_pixels * density * 1.777778f / (m_canvas.rect.height / m_canvas.rect.width);
        (transform as RectTransform).sizeDelta = new Vector2(newSize, newSize);
    }
}
