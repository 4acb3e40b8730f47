/*
 * A library grid cell that shows one image's preview and overlays lock, 3D and completion marks.
 * Init resets the cell for a new image and frees its textures; LoadContentInternal then fetches
 * the preview through DataManager and, when the image has a save, decodes the save's preview in
 * LoadSaveCoroutine into the material's _ResTex with an optional filter overlay. The flags
 * m_loadIcon (request in flight), m_loadedIcon (content shown), m_saveId and m_needReload are
 * shared by OnEnable, ForceUpdateIfThis and ReloadContent to decide when to reload. Awake
 * subscribes to the debug-text toggle and to unlocked-image changes, and OnDestroy removes both
 * handlers.
 */
using System.Collections;
using Serialization;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0618

public abstract class LibrarySubPageViewElement : ViewableImageRenderer<ImageInfo>
{

    private void Awake()
    {
        // ReinitLocks runs on every change to the unlocked set, so overlays update without
        // reloading the image.
        DebugController.Instance.OnEnableDebugTexts += this.OnEnableDebugTextsHandler;
        AppData.UnlockedImagesChanged += this.ReinitLocks;
        // Materials are cloned here before any Init, so later texture changes stay on this cell.
        this.InitMaterials();
    }

    /// <summary>
    /// True only once content is shown: after the preview arrives (and, for 3D, the voxel asset
    /// too) or after a save preview is decoded.
    /// </summary>
    public override bool Loaded
    {
        get
        {
            return this.m_loadedIcon;
        }
    }

    /// <summary>
    /// Reflects only the m_adLocked overlay; the m_locked overlay used by other test groups does
    /// not count.
    /// </summary>
    public override bool Locked
    {
        get
        {
            return this.m_adLocked.activeSelf;
        }
    }

    public override Texture2D Texture
    {
        get
        {
            // The cast assumes the RawImage holds a Texture2D whenever it is not null.
            return (this.m_image.texture == null) ? null : ((Texture2D)this.m_image.texture);
        }
    }

    public override void Init(ImageInfo viewableInfo)
    {
        // Stopping coroutines first keeps a delayed waiter started for the previous image from
        // acting on the new one.
        this.StopAllCoroutines();
        base.Init(viewableInfo);
        if (this.m_image.texture != null)
        {
            UnityEngine.Object.Destroy(this.m_image.texture);
        }
        // A no-op after the first call, but it makes sure _ResTex is cleared on this cell's own
        // material copy rather than a shared one.
        this.InitMaterials();
        Texture resTex = this.m_image.material.GetTexture("_ResTex");
        if (resTex != null)
        {
            UnityEngine.Object.Destroy(resTex);
            this.m_image.material.SetTexture("_ResTex", null);
        }
        if (this.m_title != null && DebugController.Instance.EnableDebugTexts)
        {
            string tags = string.Empty;
            if (viewableInfo.Tags != null)
            {
                // Tags ["a","b"] give the text "a;b;".
                for (int i = 0; i < viewableInfo.Tags.Count; i++)
                {
                    tags = tags + viewableInfo.Tags[i] + ";";
                }
            }
            this.m_title.text = string.Concat(new object[]
            {
                    viewableInfo.Id,
                    "\nCat: ",
                    viewableInfo.Category,
                    "\nTags: ",
                    tags
            });
            this.m_title.gameObject.SetActive(true);
        }
        // Clearing these flags makes the next LoadContentInternal fetch again; resetting m_counted
        // lets a new impression be counted for the new image.
        this.m_image.texture = null;
        this.m_loadIcon = false;
        this.m_loadedIcon = false;
        this.m_counted = false;
        if (this.m_waiterCoroutine != null)
        {
            this.StopCoroutine(this.m_waiterCoroutine);
            this.m_waiterCoroutine = null;
        }
        this.m_image.gameObject.SetActive(true);
        // The button is looked up again on each Init, and it stays disabled until a preview
        // arrives.
        this.m_imageButton = this.m_image.gameObject.GetComponent<Button>();
        if (this.m_imageButton != null)
        {
            this.m_imageButton.enabled = false;
        }
        this.m_adLocked_mozaic.SetActive(false);
        this.m_adLocked_mozaic_other_group.SetActive(false);
        this.m_imageWaiter.SetActive(false);
        // The 3D mark is hidden with the others and then set from Is3D on the last line.
        this.m_3dMark.SetActive(false);
        this.m_adLocked.SetActive(false);
        this.m_locked.SetActive(false);
        this.m_completedMark.SetActive(false);
        this.m_3dMark.SetActive(viewableInfo.Is3D);
    }

    public void ReloadContent()
    {
        // Only the loaded flag is cleared, so a load already in flight (m_loadIcon) still blocks a
        // second request.
        this.m_loadedIcon = false;
        this.LoadContentInternal();
    }

    /// <summary>
    /// Chooses which lock overlay to show from purchase state and the A/B test group. Groups None
    /// and Old show m_adLocked unless the image is free or unlocked; Revealed does the same and
    /// hides the mosaic when the ad lock is not active; every other group uses CustomAccessStatus
    /// and shows m_locked together with the other-group mosaic.
    /// </summary>
    public void ReinitLocks()
    {
        if (this.m_viewableInfo == null)
        {
            // No image assigned yet, so there is nothing to check.
            return;
        }
        // NoAds or a subscription hides all four overlays.
        if (IAPWrapper.Instance.NoAds || IAPWrapper.Instance.Subscribed)
        {
            this.m_adLocked_mozaic.SetActive(false);
            this.m_adLocked.SetActive(false);
            this.m_adLocked_mozaic_other_group.SetActive(false);
            this.m_locked.SetActive(false);
            return;
        }
        if (CalroRexPluginWrapper.Instance.GetAbTestGroup() == ABTestGroup.None || CalroRexPluginWrapper.Instance.GetAbTestGroup() == ABTestGroup.RewardedNo_ContentMedium_Old)
        {
            this.m_adLocked.SetActive(!(this.m_viewableInfo.AccessStatus == AccessStatus.Free || IAPWrapper.Instance.Subscribed || AppData.UnlockedImages.Contains(this.m_viewableInfo.Id)));
            return;
        }
        if (CalroRexPluginWrapper.Instance.GetAbTestGroup() == ABTestGroup.RewardedNo_ContentMedium_Revealed)
        {
            this.m_adLocked.SetActive(!(this.m_viewableInfo.AccessStatus == AccessStatus.Free || IAPWrapper.Instance.Subscribed || AppData.UnlockedImages.Contains(this.m_viewableInfo.Id)));
            // activeInHierarchy is also false when a parent is inactive, so the mosaic is hidden
            // then too; when the ad lock is visible, the mosaic is left as it was.
            if (!this.m_adLocked.activeInHierarchy)
            {
                this.m_adLocked_mozaic.SetActive(false);
                return;
            }
        }
        else
        {
            bool active = !(this.m_viewableInfo.CustomAccessStatus == AccessStatus.Free || IAPWrapper.Instance.Subscribed || AppData.UnlockedImages.Contains(this.m_viewableInfo.Id));
            this.m_locked.SetActive(active);
            this.m_adLocked_mozaic_other_group.SetActive(active);
        }
    }

    public override void ShowWaiter()
    {
        // Restarting cancels any earlier delay, so only one waiter timer runs at a time.
        if (this.m_waiterCoroutine != null)
        {
            this.StopCoroutine(this.m_waiterCoroutine);
            this.m_waiterCoroutine = null;
        }
        // Unity cannot start a coroutine on an inactive object, so the waiter is skipped while
        // hidden.
        if (base.isActiveAndEnabled)
        {
            this.m_waiterCoroutine = base.StartCoroutine("ShowWaiterDelay");
        }
    }

    public void ForceUpdateIfThis(string saveId, string id)
    {
        // Acts only when the changed save is the one this cell shows.
        if (this.m_saveId == saveId)
        {
            // This is captured before Init, because Init clears both textures.
            bool needRelease = this.m_image.texture != null || this.m_image.material.GetTexture("_ResTex") != null;
            this.Init(this.m_viewableInfo);
            if (needRelease)
            {
                if (base.isActiveAndEnabled)
                {
                    this.LoadContentInternal();
                }
                else
                {
                    // While hidden, the reload is deferred; OnEnable picks it up.
                    this.m_needReload = true;
                }
            }
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Reloads when the latest save of this image changed while the cell was hidden (for
        // example, a newer save now exists), or when ForceUpdateIfThis deferred a reload.
        if ((this.m_viewableInfo != null && this.m_saveId != null) || this.m_needReload)
        {
            string newSaveId = this.GetSaveId();
            if (this.m_saveId != newSaveId || this.m_needReload)
            {
                bool needRelease = this.m_image.texture != null || this.m_image.material.GetTexture("_ResTex");
                this.Init(this.m_viewableInfo);
                if (needRelease || this.m_needReload)
                {
                    this.LoadContentInternal();
                }
            }
        }
        // Cleared on every enable, whether or not a reload ran.
        this.m_needReload = false;
    }

    /// <summary>
    /// Returns the image's latest save id; a null result means there is no save, and the cell shows
    /// the plain preview.
    /// </summary>
    protected virtual string GetSaveId()
    {
        return MainManager.Instance.SavedWorksList.LastSaveOfImageId(this.m_viewableInfo.Id);
    }

    private void OnDestroy()
    {
        // Guarded because DebugController.Instance can be null at this point;
        // UnlockedImagesChanged is removed in every case.
        if (DebugController.Instance != null)
        {
            DebugController.Instance.OnEnableDebugTexts -= this.OnEnableDebugTextsHandler;
        }
        AppData.UnlockedImagesChanged -= this.ReinitLocks;
    }

    /// <summary>
    /// Clones both materials once, so SetTexture and mainTextureScale on this cell do not change
    /// other cells that share the original material.
    /// </summary>
    private void InitMaterials()
    {
        if (this.m_initedMaterials)
        {
            return;
        }
        this.m_filterImage.material = new Material(this.m_filterImage.material);
        this.m_image.material = new Material(this.m_image.material);
        this.m_initedMaterials = true;
    }

    /// <summary>
    /// Already loaded: the image is only made visible again. Otherwise m_loadIcon blocks duplicate
    /// requests. A 3D image with a save loads only the save, while other images fetch the preview,
    /// and 3D ones also fetch the voxel asset. The two locals are shared by both callbacks, so
    /// whichever finishes second marks the cell loaded. For example, if the voxel asset arrives
    /// first, it only sets is3dAssetLoaded, and the preview callback then completes the load.
    /// </summary>
    protected override void LoadContentInternal()
    {
        if (!this.m_loadedIcon && this.m_viewableInfo != null)
        {
            if (m_loadIcon)
                return;
            bool is3dAssetLoaded = false;
            bool isPreviewLoaded = false;

            this.m_loadIcon = true;
            this.m_imageWaiter.SetActive(true);
            this.ReinitLocks();
            this.m_saveId = this.GetSaveId();
            if (this.m_viewableInfo.Is3D && this.m_saveId != null)
            {
                this.m_image.gameObject.SetActive(true);
                // Runs on CoroutineController, so the load continues even if this cell is
                // disabled; m_loadIcon is cleared at once because nothing else is pending.
                CoroutineController.Instance.StartCoroutine(LoadSaveCoroutine());
                m_loadIcon = false;
                if (this.m_imageButton != null)
                {
                    this.m_imageButton.enabled = true;
                }
            }
            else
            {
                DataManager.Instance.GetImageAsset(this.m_viewableInfo, delegate (bool loaded, string id, Texture2D tex)
                {
                    // Results are dropped if the cell was destroyed (Unity's null check) or
                    // disabled in the meantime.
                    if (loaded && this != null && this.isActiveAndEnabled)
                    {
                        try
                        {
                            // The cell was reused for another image before this callback returned.
                            if (this.m_viewableInfo.Id != id)
                            {
                                Debug.Log("ImagePreview: m_imageInfo.Id != id  " + this.m_viewableInfo.Id + " " + id);
                                return;
                            }
                            this.m_image.texture = tex;
                            if (this.m_imageButton != null)
                            {
                                this.m_imageButton.enabled = true;
                            }
                            if (this.m_saveId != null)
                            {
                                CoroutineController.Instance.StartCoroutine(LoadSaveCoroutine());
                            }
                            else
                            {
                                // Without a save, the filter is hidden and the full texture is
                                // shown.
                                this.m_filterImage.enabled = false;
                                this.m_image.uvRect = new Rect(0f, 0f, 1f, 1f);
                                this.m_filterImage.uvRect = this.m_image.uvRect;
                            }
                            if (!m_viewableInfo.Is3D)
                            {
                                m_loadedIcon = true;
                                m_imageWaiter.SetActive(false);
                                m_image.gameObject.SetActive(true);
                            }
                            else if (is3dAssetLoaded)
                            {
                                m_loadedIcon = true;
                                m_imageWaiter.SetActive(false);
                                m_image.gameObject.SetActive(true);
                            }
                            isPreviewLoaded = true;
                        }
                        catch (System.Exception ex)
                        {
                            Debug.Log(ex.Message);
                        }
                    }
                    // Cleared even after a failure or a dropped result, so a later call can retry.
                    m_loadIcon = false;
                });
                if (m_viewableInfo.Is3D)
                {
                    DataManager.Instance.GetImageAsset3D(m_viewableInfo, delegate (bool loaded, CustomVox vox)
                    {
                        // Checked again because the cell may have been given a non-3D image since
                        // the request.
                        if (m_viewableInfo.Is3D)
                        {
                            if (loaded && this != null)
                            {
                                is3dAssetLoaded = true;
                                if (isPreviewLoaded)
                                {
                                    m_loadedIcon = true;
                                    m_imageWaiter.SetActive(false);
                                    m_image.gameObject.SetActive(true);
                                }
                            }
                        }
                    });
                }
            }
        }
        else
        {
            this.m_image.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Because this runs on CoroutineController, the cell may already be destroyed after the
    /// one-frame wait, hence the `this` check. The 1x1 texture is resized by LoadImage to the
    /// decoded save preview. 2D previews use point filtering to keep pixels sharp, and 3D ones use
    /// bilinear.
    /// </summary>
    protected IEnumerator LoadSaveCoroutine()
    {
        if (isActiveAndEnabled)
        {
            yield return null;
        }
        if (this && this.m_viewableInfo != null)
        {
            Texture2D resTex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            resTex.filterMode = m_viewableInfo.Is3D ? FilterMode.Bilinear : FilterMode.Point;
            if (m_saveId != null)
            {
                ISavedWorkData savedWork = null;

                m_imageWaiter.SetActive(true);
                m_completedMark.SetActive(false);
                m_3dMark.SetActive(false);
                // savedWork is set both from the return value and in the callback. A null save falls
                // back to the plain preview with no filter.
                savedWork = MainManager.Instance.SavedWorksList.LoadById(m_saveId, delegate (ISavedWorkData loadedSave)
                {
                    savedWork = loadedSave;
                    if (savedWork != null && this != null)
                    {
                        m_imageWaiter.SetActive(false);
                        m_3dMark.SetActive(savedWork.ImageInfo.Is3D);
                        resTex.LoadImage(savedWork.Preview);
                        m_image.material.SetTexture("_ResTex", resTex);
                        m_completedMark.SetActive(savedWork.Completed);
                        Texture2D filter = MainManager.Instance.FilterManager.GetFilter(savedWork.FilterId);
                        if (filter != null)
                        {
                            // The filter's texture scale is set to the preview's pixel size, for
                            // example (64, 64) for a 64×64 preview.
                            m_filterImage.material.mainTextureScale = new Vector2(resTex.width, resTex.height);
                            m_filterImage.texture = filter;
                            m_filterImage.enabled = true;
                        }
                        else
                        {
                            m_filterImage.enabled = false;
                        }
                        m_loadedIcon = true;
                    }
                    else
                    {
                        // The decoded texture is freed when there is no save or the cell is gone.
                        UnityEngine.Object.Destroy(resTex);
                    }
                    // With no save, the cell falls back to the plain preview with no filter.
                    if (savedWork == null && this != null)
                    {
                        m_imageWaiter.SetActive(false);
                        m_3dMark.SetActive(m_viewableInfo.Is3D);
                        m_filterImage.enabled = false;
                        m_image.uvRect = new Rect(0f, 0f, 1f, 1f);
                        m_filterImage.uvRect = m_image.uvRect;
                    }
                });
            }
        }
    }

    private void OnEnableDebugTextsHandler(bool show)
    {
        // Only the title text follows the debug toggle.
        if (this.m_title != null)
        {
            this.m_title.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Handle of the delayed waiter, kept so ShowWaiter and Init can stop it.
    /// </summary>
    private Coroutine m_waiterCoroutine;

    /// <summary>
    /// True while a preview request is in flight.
    /// </summary>
    protected bool m_loadIcon;

    protected bool m_loadedIcon;

    protected bool m_initedMaterials;

    protected string m_saveId;

    /// <summary>
    /// Set by NewViewElement once an impression has been reported for the current image.
    /// </summary>
    protected bool m_counted;

    /// <summary>
    /// Set by ForceUpdateIfThis while hidden; consumed and cleared in OnEnable.
    /// </summary>
    protected bool m_needReload;

    [SerializeField]
    protected Button m_imageButton;

    [SerializeField]
    protected RawImage m_image;

    [SerializeField]
    protected RawImage m_filterImage;

    [SerializeField]
    protected GameObject m_locked;

    [SerializeField]
    protected GameObject m_adLocked;

    [SerializeField]
    protected GameObject m_adLocked_mozaic;

    [SerializeField]
    protected GameObject m_adLocked_mozaic_other_group;

    [SerializeField]
    protected GameObject m_adLocked_icon;

    [SerializeField]
    protected Text m_title;

    [SerializeField]
    protected GameObject m_completedMark;

    [SerializeField]
    protected GameObject m_3dMark;
}
