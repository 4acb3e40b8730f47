using UnityEngine;

public class NewViewElement : LibrarySubPageViewElement
{
    private void Update()
    {
        if (!this.m_counted)
        {
            RectTransform rt = (RectTransform)base.transform;
            Vector2 position = rt.anchoredPosition + ((RectTransform)rt.parent).anchoredPosition;
            // The whole tile must lie vertically inside the viewport, with y going negative
            // downward. For example, with a 1000-high viewport, a 200-high tile at y -300 has its
            // bottom at -500 > -1000, so it counts. It counts once per Init and only after
            // loading.
            if (position.y < 0f && position.y - rt.sizeDelta.y > -((RectTransform)rt.parent.parent).rect.height && this.Loaded)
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
