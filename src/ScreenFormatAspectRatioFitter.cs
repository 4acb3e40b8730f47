/*
 * Uses a long-over-short screen ratio test: below 1.45 (4:3 at 1.33 qualifies, 16:9 at 1.78 does
 * not) the fitter's aspect ratio is replaced with the serialized value; otherwise it stays.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AspectRatioFitter))]
public class ScreenFormatAspectRatioFitter : MonoBehaviour
{
    [SerializeField]
    private float m_aspectRation4_3 = 100;

    private void Awake()
    {
        bool is3x4 = false;
        if (Screen.width > Screen.height)
        {
            is3x4 = Screen.width / (float)Screen.height < 1.45f;
        }
        else
        {
            is3x4 = Screen.height / (float)Screen.width < 1.45f;
        }
        if (is3x4)
        {
            GetComponent<AspectRatioFitter>().aspectRatio = m_aspectRation4_3;
        }
    }
}
