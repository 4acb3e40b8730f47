using System.Collections;
using UnityEngine;

// The 2D screen's view of the picture: its zoom is the picture's scale and position in the colouring space.
public class CameraManager : MonoBehaviour
{
    [SerializeField]
    private RectTransform m_picture;
    [SerializeField]
    private float m_animTime = .3f;

    // Turns the user's zoom and pan off.
    public bool IsCameraManagerDisabled { get; set; }

    // Back to the whole picture, animated.
    public void ForceZoomOut()
    {
        StartCoroutine(ZoomOutCoroutine());
    }

    private IEnumerator ZoomOutCoroutine()
    {
        Vector3 scale = m_picture.localScale;
        Vector2 pos = m_picture.anchoredPosition;
        float end = Time.time + m_animTime;
        while (Time.time < end)
        {
            float t = 1 - (end - Time.time) / m_animTime;
            m_picture.localScale = Vector3.Lerp(scale, Vector3.one, t);
            m_picture.anchoredPosition = Vector2.Lerp(pos, Vector2.zero, t);
            yield return null;
        }
        m_picture.localScale = Vector3.one;
        m_picture.anchoredPosition = Vector2.zero;
    }
}
