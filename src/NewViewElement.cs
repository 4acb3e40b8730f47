/*
 * Reports an impression once per Init, when the loaded cell lies fully inside its viewport (the
 * grandparent) on the vertical axis.
 */
using UnityEngine;

public class NewViewElement : LibrarySubPageViewElement
{
    private void Update()
    {
        if (!this.m_counted)
        {
            RectTransform rectTransform = (RectTransform)base.transform;
            Vector2 position = rectTransform.anchoredPosition + ((RectTransform)rectTransform.parent).anchoredPosition;
            // The top must be below 0, and the bottom (y minus height) above minus the viewport
            // height. With a viewport 1000 high and a cell 300 high at y -200, the bottom is at
            // -500, so it counts; at y -800 the bottom is at -1100, so it does not.
            if (position.y < 0f && position.y - rectTransform.sizeDelta.y > -((RectTransform)rectTransform.parent.parent).rect.height && this.Loaded)
            {
                this.m_counted = true;
                if (this.OnImpressed != null)
                {
                    this.OnImpressed(this.m_viewableInfo);
                }
            }
        }
    }

    public System.Action<ImageInfo> OnImpressed;
}
