using UnityEngine;
using UnityEngine.UI;

// A cell of the Create tab: a user photo with its latest progress over it, or, for the photo with an
// empty id, the "create new" placeholder. The placeholder has nothing to load, so it counts as loaded.
public class PhotosViewElement : ViewableImageRenderer<PhotoInfo>
{
    [SerializeField] private RawImage m_image;
    [SerializeField] private GameObject m_createNew;
    private Material m_material;
    private ISavedWorkData m_savedWork;

    private bool IsPlaceholder
    {
        get { return m_viewableInfo != null && string.IsNullOrEmpty(m_viewableInfo.Id); }
    }

    public override bool Loaded
    {
        get { return IsPlaceholder || m_image.texture != null; }
    }

    public override bool Locked
    {
        get { return false; }
    }

    public override Texture2D Texture
    {
        get { return (Texture2D)m_image.texture; }
    }

    public override void Init(PhotoInfo viewableInfo)
    {
        base.Init(viewableInfo);
        if (m_material == null)
        {
            m_image.material = m_material = new Material(Shader.Find("My/GrayAndResComposeShader"));
        }
        if (m_image.texture != null)
        {
            Destroy(m_image.texture);
        }
        Texture progress = m_image.material.GetTexture("_ResTex");
        if (progress != null)
        {
            Destroy(progress);
        }
        m_image.material.SetTexture("_ResTex", null);
        m_image.texture = null;
        m_image.enabled = !IsPlaceholder;
        m_createNew.SetActive(IsPlaceholder);
        m_imageWaiter.SetActive(!IsPlaceholder);
        m_savedWork = null;
        if (!IsPlaceholder)
        {
            // The latest save of the photo, completed or not, is the progress shown.
            string saveId = MainManager.Instance.SavedWorksList.LastSaveOfImageIdWithCompleted(viewableInfo.Id);
            if (saveId != null)
            {
                m_savedWork = MainManager.Instance.SavedWorksList.LoadById(saveId);
            }
        }
    }

    protected override void LoadContentInternal()
    {
        if (m_viewableInfo == null || Loaded)
        {
            return;
        }
        PhotoInfo photo = m_viewableInfo;
        var info = new ImageInfo(photo.Id, photo.Source.ToString().ToLower());
        DataManager.Instance.GetImageAsset(info, (loaded, id, texture) =>
        {
            // A recycled cell drops the picture of the photo it showed before.
            if (this == null || m_viewableInfo != photo || !loaded)
            {
                return;
            }
            m_image.texture = texture;
            m_imageWaiter.SetActive(false);
            if (m_savedWork != null)
            {
                var tex = new Texture2D(1, 1, TextureFormat.ARGB32, false) { filterMode = FilterMode.Point };
                tex.LoadImage(m_savedWork.Preview);
                m_image.material.SetTexture("_ResTex", tex);
            }
        });
    }

    public override void ShowWaiter()
    {
        StopCoroutine("ShowWaiterDelay");
        StartCoroutine("ShowWaiterDelay");
    }

    // The cloud and the colouring screen name a change by save id and picture id, in either order.
    public void ForceUpdateIfThis(string workId, string id)
    {
        if (m_viewableInfo == null || IsPlaceholder)
        {
            return;
        }
        string photoId = m_viewableInfo.Id;
        string oldSave = m_savedWork != null ? m_savedWork.Id : null;
        string lastSave = MainManager.Instance.SavedWorksList.LastSaveOfImageIdWithCompleted(photoId);
        System.Func<string, bool> mine = s => s != null && (s == photoId || s == oldSave || s == lastSave);
        if (!mine(workId) && !mine(id))
        {
            return;
        }
        Init(m_viewableInfo);
        LoadContent();
    }
}
