/*
 * Sets the preferred and minimum height to m_newHeight only when height over width lies strictly
 * between 1.49 and 1.51, around 3:2 portrait; landscape screens never match.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class ScreenFormatLayoutElement3_2 : MonoBehaviour
{
    [SerializeField]
    private float m_newHeight = 100;

    private void Awake()
    {
        LayoutElement layoutElement = GetComponent<LayoutElement>();

        float aspectRatio = Screen.height / (float)Screen.width;

        if(aspectRatio > 1.49f && aspectRatio < 1.51f)
        {
            layoutElement.preferredHeight = layoutElement.minHeight = m_newHeight;
        }
    }
}
