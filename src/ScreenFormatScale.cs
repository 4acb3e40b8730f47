/*
 * Interpolates a uniform X/Y scale from height over width: 1.33 gives m_3x4Scale, 1.78 gives
 * m_9x16Scale, and Lerp clamps ratios outside that range.
 */
using UnityEngine;

public class ScreenFormatScale : MonoBehaviour
{
    [SerializeField]
    private float m_9x16Scale = 1;
    [SerializeField]
    private float m_3x4Scale = 1;

    private void Start()
    {
        float aspectRatio = Screen.height / (float)Screen.width;
        float resultScale = Mathf.Lerp(m_3x4Scale, m_9x16Scale, (aspectRatio - 1.33f) / 0.44999993f);
        transform.localScale = new Vector3(resultScale, resultScale, 1);
    }
}
