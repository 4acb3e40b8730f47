/*
 * Overrides the font size on near-square screens: when the long side over the short side is below
 * 1.45 (4:3 gives 1.33), m_fontSize_3x4 is applied; otherwise the size is kept.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class ScreenFontSize : MonoBehaviour
{
    [SerializeField]
    private int m_fontSize_3x4 = 100;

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
        if(is3x4)
        {
            GetComponent<Text>().fontSize = m_fontSize_3x4;
        }      
    }
}
