/*
 * Draws one cell of the saved works grid. Init clears the old texture and preview and loads the
 * save asynchronously. The load callback sets the completed and 3D markers, then calls
 * LoadContentInternal. That method requests the image asset and composes it with the save's
 * preview bytes through per-cell materials, adding a filter overlay when the save has one.
 * ForceUpdateIfThis repeats this for the cell showing a given save and defers the load to OnEnable
 * when the cell is inactive.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyWorksViewElement : ViewableImageRenderer<SavedWorkInfo>
{
    /// <summary>
    /// Keeps the materials from being created twice, since InitMaterials runs from both Awake and
    /// Init.
    /// </summary>
    private bool m_materialsInited;
    [SerializeField] private RawImage m_image;
    [SerializeField] private Text m_title;
    [SerializeField] private GameObject m_completedTick;
    [SerializeField] private RawImage m_filterImage;
    [SerializeField] private GameObject m_3dMark;
    private ISavedWorkData m_savedWork;
    private bool m_needReload;

    /// <summary>
    /// A cell counts as loaded once the asset texture is set; the grids ignore taps on cells that
    /// are not loaded.
    /// </summary>
    public override bool Loaded
    {
        get { return m_image.texture != null; }
    }

    public override bool Locked
    {
        get { return false; }
    }

    public override Texture2D Texture
    {
        get
        {
            return (Texture2D)m_image.texture;
        }
    }

    private void Awake()
    {
        DebugController.Instance.OnEnableDebugTexts += OnEnableDebugTextsHandler;
        InitMaterials();
    }

    private void InitMaterials()
    {
        if (!m_materialsInited)
        {
            // Each cell gets its own material instances, so setting _ResTex on one cell leaves the
            // others unchanged.
            m_filterImage.material = new Material(Shader.Find("My/SimpleTiledShader"));
            m_image.material = new Material(Shader.Find("My/GrayAndResComposeShader"));
            m_materialsInited = true;
        }
    }

    public override void Init(SavedWorkInfo viewableInfo)
    {
        // Unity overloads == so that a destroyed component compares equal to null; calls arriving
        // after the cell is destroyed return early.
        if (this == null)
            return;
        if (m_title == null)
            return;

        base.Init(viewableInfo);

        // The previous asset texture and the preview held in _ResTex are destroyed so they do not
        // remain when the cell is bound to another save.
        if (m_image.texture != null)
            Destroy(m_image.texture);

        InitMaterials();

        Texture resTex = m_image.material.GetTexture("_ResTex");
        if (resTex != null)
        {
            Destroy(resTex);
            m_image.material.SetTexture("_ResTex", null);
        }

        if (m_title != null)
        {
            // The title shows the save id, visible only while debug texts are enabled.
            m_title.text = viewableInfo.Id;
            m_title.gameObject.SetActive(DebugController.Instance.EnableDebugTexts);
        }

        // Clearing the texture makes Loaded false and lets LoadContentInternal request the asset
        // again.
        m_image.texture = null;
        m_imageWaiter.SetActive(true);
        m_3dMark.SetActive(false);
        m_completedTick.SetActive(false);
        // The markers stay hidden until the save loads asynchronously; the callback then replaces
        // m_savedWork and starts the image load.
        m_savedWork = MainManager.Instance.SavedWorksList.LoadById(m_viewableInfo.Id, loadedSave =>
        {
            m_savedWork = loadedSave;
            // The callback can arrive after the cell is destroyed; the null check on the
            // serialized field then stops it.
            if (m_completedTick == null)
                return;

            if (m_savedWork != null)
            {
                m_completedTick.SetActive(m_savedWork.Completed);
                m_3dMark.SetActive(m_savedWork.ImageInfo.Is3D);
            }
            else
            {
                // With no save, the markers stay hidden and the waiter stays on;
                // LoadContentInternal below then returns at once because m_savedWork is null.
                m_completedTick.SetActive(false);
                m_3dMark.SetActive(false);
                m_imageWaiter.SetActive(true);
            }
            LoadContentInternal();
        });
    }

    protected override void LoadContentInternal()
    {
        // Returns while the save has not loaded yet or after the cell's objects are gone.
        if (m_image == null || m_savedWork == null ||
            m_imageWaiter == null)
            return;

        // The asset is requested only when no texture is bound, so repeated calls on a loaded cell
        // do nothing.
        if (m_image.texture == null && m_viewableInfo != null)
        {
            m_imageWaiter.SetActive(true);
            DataManager.Instance.GetImageAsset(m_savedWork.ImageInfo, (loaded, id, texture) =>
            {
                if (m_image == null || m_savedWork == null ||
                    m_imageWaiter == null)
                    return;

                // A result that arrives after the cell was disabled is dropped; the texture stays
                // null, so a later load requests the asset again.
                if (loaded && isActiveAndEnabled)
                {
                    m_image.texture = texture;
                    m_image.enabled = true;
                    m_imageWaiter.SetActive(false);
                    // LoadImage replaces the 1x1 size with the size of the decoded preview. 3D
                    // images use bilinear filtering and flat ones point filtering, which keeps
                    // pixel edges sharp.
                    Texture2D tex = new Texture2D(1, 1, TextureFormat.ARGB32, false)
                    {
                        filterMode = m_savedWork.ImageInfo.Is3D ? FilterMode.Bilinear : FilterMode.Point
                    };
                    tex.LoadImage(m_savedWork.Preview);
                    m_image.material.SetTexture("_ResTex", tex);
                    Texture2D filterTexture = MainManager.Instance.FilterManager.GetFilter(m_savedWork.FilterId);
                    if (filterTexture != null)
                    {
                        // The filter tiles once per preview pixel; for a 64x64 preview the tiling
                        // scale is (64, 64).
                        m_filterImage.material.mainTextureScale = new Vector2(tex.width, tex.height);
                        m_filterImage.texture = filterTexture;
                        m_filterImage.enabled = true;
                        // The overlay copies the image's scale so both line up.
                        m_filterImage.transform.localScale = m_image.transform.localScale;
                    }
                    else
                    {
                        m_filterImage.enabled = false;
                    }
                }
            });
        }
    }

    public override void ShowWaiter()
    {
        // Stopping before starting keeps repeated calls from running two delay coroutines at once.
        StopCoroutine("ShowWaiterDelay");
        StartCoroutine("ShowWaiterDelay");
    }

    public void ForceUpdateIfThis(string saveId, string id)
    {
        // Only the cell that shows the given save reacts.
        if (m_savedWork == null || m_savedWork.Id != saveId)
            return;

        // Records whether the cell had content before Init clears it; a cell that never loaded
        // gets no extra load here.
        bool wasLoaded = m_image.texture != null || m_image.material.GetTexture("_ResTex") != null;

        Init(m_viewableInfo);
        if (!wasLoaded)
            return;

        if (isActiveAndEnabled)
        {
            LoadContentInternal();
        }
        else
        {
            // An inactive cell remembers the reload and performs it in OnEnable.
            m_needReload = true;
        }
    }

    private void OnEnableDebugTextsHandler(bool show)
    {
        if (m_title == null)
            return;

        m_title.gameObject.SetActive(show);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (m_needReload)
        {
            // A pending reload rebinds the cell and loads its content now that it is active; the
            // flag is then cleared in every case.
            Init(m_viewableInfo);
            LoadContentInternal();
        }
        m_needReload = false;
    }

    private void OnDestroy()
    {
        // Checks that the controller still exists before unsubscribing.
        if (DebugController.Instance != null)
            DebugController.Instance.OnEnableDebugTexts -= OnEnableDebugTextsHandler;
        // The cell's own materials and the preview bound to one go with it.
        if (m_materialsInited)
        {
            Destroy(m_image.material.GetTexture("_ResTex"));
            Destroy(m_image.material);
            Destroy(m_filterImage.material);
        }
    }
}
