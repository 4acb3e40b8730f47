/*
 * Moves this RectTransform to m_pos_4x3 when the long-to-short ratio is under 1.51 or when
 * MySystemInfo.IsTablet is set. The tablet check overrides the ratio, so tablets get the position
 * even on wide screens.
 */
using UnityEngine;

public class ScreenFormatPos : MonoBehaviour
{
    [SerializeField]
    private Vector2 m_pos_4x3 = Vector2.zero;

    private void Awake()
    {
        bool is4x3 = false;
        if (Screen.width > Screen.height)
        {
            is4x3 = Screen.width / (float)Screen.height < 1.51f;
        }
        else
        {
            is4x3 = Screen.height / (float)Screen.width < 1.51f;
        }
        if(MySystemInfo.IsTablet)
        {
            is4x3 = true;
        }
        if (is4x3)
        {
            transform.GetComponent<RectTransform>().anchoredPosition = m_pos_4x3;
        }     
    }
}
