/*
 * Replaces the layout group's spacing with m_spacing4_3 when the long-to-short screen ratio is
 * below 1.55, so 4:3 (1.33) and 3:2 (1.5) qualify but 16:9 (1.78) does not.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(HorizontalOrVerticalLayoutGroup))]
class ScreenFormatLayoutGroup : MonoBehaviour
{
    [SerializeField]
    private float m_spacing4_3;

    private void Awake()
    {
        bool is4x3 = false;
        if (Screen.width > Screen.height)
        {
            is4x3 = Screen.width / (float)Screen.height < 1.55f;
        }
        else
        {
            is4x3 = Screen.height / (float)Screen.width < 1.55f;
        }
        if (is4x3)
        {
            GetComponent<HorizontalOrVerticalLayoutGroup>().spacing = m_spacing4_3;
        }
    }
}
