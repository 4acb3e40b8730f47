/*
 * After the base reset, the debug title is replaced by id and popularity, for example "cat_12",
 * and shown only when debug texts are enabled.
 */
using UnityEngine;

public class PopularViewElement : LibrarySubPageViewElement
{
    public override void Init(ImageInfo imageInfo)
    {
        base.Init(imageInfo);
        if (this.m_title != null)
        {
            this.m_title.text = imageInfo.Id + "_" + imageInfo.Popularity;
            this.m_title.gameObject.SetActive(DebugController.Instance.EnableDebugTexts);
        }
    }
}
