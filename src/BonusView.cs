/*
 * Shows the player's opened bonus pictures grouped by pack, with one foldable block per pack
 * stacked in a scroll view. Init filters the opened images and groups them by pack. It orders the
 * packs by the opened-bonus list, creates or re-initialises a block for each pack and then lays
 * the blocks out. Blocks draw their cells from a shared pool through GetFreeBonusViewElement.
 * Layout runs delayed through Invoke and runs again when a block reports a size change or the view
 * is enabled. Taps open a new or saved workbook, clicks and long taps show a preview with an
 * action sheet, and m_lock holds off taps while a workbook is starting.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BonusView : LibrarySubPageView
{
    /// <summary>
    /// Init shows this only when no bonus has been opened.
    /// </summary>
    [SerializeField]
    private GameObject m_noBonusesBlock;

    [SerializeField]
    private BonusViewPackBlock m_packBlockPrefab;

    [SerializeField]
    private BonusViewElement m_elementPrefab;

    /// <summary>
    /// Pack groups in display order; the ordering is deferred and is evaluated again each time this
    /// is enumerated.
    /// </summary>
    private IEnumerable<IGrouping<string, BonusImageInfo>> m_groupsByPack;

    /// <summary>
    /// One block per pack key, kept across Init calls; the order of its keys is the stacking order
    /// used by ResizeAllInternal.
    /// </summary>
    private Dictionary<string, BonusViewPackBlock> m_packBlocks = new Dictionary<string, BonusViewPackBlock>();

    /// <summary>
    /// Set while a workbook is being started or loaded; taps are ignored while it is set, and
    /// DrawAction only logs.
    /// </summary>
    private bool m_lock;

    protected override string WindowName
    {
        get
        {
            return "mainMenu_bonusTab";
        }
    }

    public override MainMenuPage GetMenuPage()
    {
        return MainMenuPage.Bonus;
    }

    /// <summary>
    /// Coming from Library or Popular, the view slides in from the right; from any other previous
    /// page it slides in from the left.
    /// </summary>
    public override WindowOpenStyle GetOpenStyle(MainMenuPage prevMenuPage)
    {
        switch (prevMenuPage)
        {
            case MainMenuPage.Library:
                return WindowOpenStyle.FromRight;

            case MainMenuPage.Popular:
                return WindowOpenStyle.FromRight;

            default:
                return WindowOpenStyle.FromLeft;
        }
    }

    public override void Init(ImagesInfo imagesInfo, LibraryPageView libraryPageView = null)
    {
        base.Init(imagesInfo, libraryPageView);

        m_noBonusesBlock.SetActive(AppData.OpenedBonuses.Count == 0);

        var images = FilterAndOrderBonusImages();

        // Opened bonus keys with every '#' removed, reversed so that the last entry gets index 0.
        var bonusesList = AppData.OpenedBonuses.Select(a => a.Replace("#", string.Empty)).ToList();
        bonusesList.Reverse();
        m_groupsByPack = images.GroupBy(a => a.Pack);
        // Packs sort by their index in that reversed list. With opened ["A", "B"] the list is
        // ["B", "A"], so pack B comes before A. A pack missing from the list gets index -1 and
        // sorts ahead of all listed ones. OrderBy keeps ties in grouping order.
        m_groupsByPack = m_groupsByPack.OrderBy(gr => bonusesList.IndexOf(gr.Key));

        foreach (var group in m_groupsByPack)
        {
            // A new block is cloned next to the prefab and subscribed to size changes. An existing
            // block is re-initialised with the current images instead, so each pack key has at
            // most one block.
            if (!m_packBlocks.ContainsKey(group.Key))
            {
                var pack = Instantiate(m_packBlockPrefab, m_packBlockPrefab.transform.parent);
                pack.Init(group.Key, group.ToList(), m_grid.transform, GetFreeBonusViewElement);
                pack.gameObject.SetActive(true);
                pack.OnSizeChanged += ResizeAll;
                m_packBlocks.Add(group.Key, pack);
            }
            else
            {
                m_packBlocks[group.Key].Init(group.Key, group.ToList(), m_grid.transform, GetFreeBonusViewElement);
            }
        }

        // Rebuilds the dictionary with keys inserted in the same pack order, because
        // ResizeAllInternal stacks blocks in key enumeration order.
        m_packBlocks = m_packBlocks.OrderBy(gr => bonusesList.IndexOf(gr.Key)).ToDictionary(x => x.Key, x => x.Value);

        ResizeAll();

        ShowCurrentImage();
    }

    public override void ReInit()
    {
    }

    /// <summary>
    /// If the image last selected on this page is a bonus image whose pack has a block, unfolds
    /// that block and schedules a new layout for its changed height.
    /// </summary>
    private void ShowCurrentImage()
    {
        ImageInfo image = null;
        MainMenu.CurrentImagesInfo.TryGetValue(GetMenuPage(), out image);

        if (image != null && image is BonusImageInfo)
        {
            var bonusInfo = (BonusImageInfo)image;

            if (m_packBlocks.ContainsKey(bonusInfo.Pack))
            {
                m_packBlocks[bonusInfo.Pack].ChangeFoldState(BonusViewPackBlock.FoldState.Unfolded);
                ResizeAll();
            }
        }
    }

    /// <summary>
    /// Schedules ResizeAllInternal by name 0.1 seconds later, so renaming that method breaks this
    /// without an error; each call schedules one more run.
    /// </summary>
    public void ResizeAll()
    {
        Invoke("ResizeAllInternal", 0.1f);
    }

    /// <summary>
    /// Places blocks top to bottom, each at minus the total height of the blocks before it. Sizes
    /// 200 and 350 give positions 0 and -200 and a total height of 550.
    /// </summary>
    private void ResizeAllInternal()
    {
        var contentSize = m_scrollRect.content.sizeDelta;
        float height = 0;
        var packBlockKeys = m_packBlocks.Keys.ToList();

        for (int i = 0; i < packBlockKeys.Count; i++)
        {
            m_packBlocks[packBlockKeys[i]].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -height);
            height += m_packBlocks[packBlockKeys[i]].Size;
        }

        // Content is never shorter than the viewport height plus 5: blocks totalling 550 in an
        // 800-high viewport give 805.
        height = Mathf.Max(height, m_scrollRect.transform.GetComponent<RectTransform>().rect.height + 5);
        m_scrollRect.content.sizeDelta = new Vector2(contentSize.x, height);
        UpdateContentByRow();
    }

    protected override ViewableImageRenderer<ImageInfo> GetPrefab()
    {
        return m_elementPrefab;
    }

    /// <summary>
    /// Returns nothing for the base image list; this view builds its content from
    /// FilterAndOrderBonusImages and the pack blocks.
    /// </summary>
    protected override List<ImageInfo> FilterAndOrderImages(ImagesInfo imagesInfo)
    {
        return new List<ImageInfo>();
    }

    /// <summary>
    /// Whole opened packs come first in image-list order, then single opened pictures in the order
    /// they were opened. If either list is null, the result is empty.
    /// </summary>
    private List<BonusImageInfo> FilterAndOrderBonusImages()
    {
        var images = m_imagesInfo.BonusImages;
        var orderedImages = new List<BonusImageInfo>();
        var openedPacks = AppData.OpenedBonuses;
        var openedPictures = AppData.OpenedBonusPictures;
        if (openedPacks != null && openedPictures != null)
        {
            // Only entries without '#' count as whole opened packs, and every image of such a pack
            // is taken in image-list order.
            var fullPacks = openedPacks.Where(a => !a.Contains("#")).ToList();
            orderedImages = images.Where(b => fullPacks.Contains(b.Pack)).ToList();

            for (int i = 0; i < openedPictures.Count; i++)
            {
                // Picture ids not found among the bonus images are skipped, and pictures already
                // added with their pack are not added twice.
                var bonus = images.FirstOrDefault(a => a.Id == openedPictures[i]);

                if (bonus != null && !orderedImages.Contains(bonus))
                {
                    orderedImages.Add(bonus);
                }
            }
        }

        return orderedImages;
    }

    /// <summary>
    /// Reuses a pooled element, preferring Free over Hidden, and creates a new one only when
    /// neither exists. Pack blocks get this as their element source. The cast relies on each pooled
    /// element being a BonusViewElement, which the prefab from GetPrefab gives.
    /// </summary>
    public BonusViewElement GetFreeBonusViewElement()
    {
        var target = m_elements.FirstOrDefault(a => ((BonusViewElement)a).State == BonusViewElement.BusynessState.Free);

        if (target == null)
        {
            target = m_elements.FirstOrDefault(a => ((BonusViewElement)a).State == BonusViewElement.BusynessState.Hidden);
        }

        if (target == null)
        {
            target = GenerateElement();
        }

        return (BonusViewElement)target;
    }

    /// <summary>
    /// Records the image as current for the bonus page and globally before showing its actions.
    /// </summary>
    protected override void ClickElementHandler(ImageInfo image, ViewableImageRenderer<ImageInfo> renderer)
    {
        MainMenu.CurrentImagesInfo[GetMenuPage()] = image;
        MainMenu.CurrentImageInfo = image;
        DrawAction(image, renderer);
    }

    public override void LongTapElementHandler(ImageInfo image, ViewableImageRenderer<ImageInfo> renderer)
    {
        DrawAction(image, renderer);
    }

    /// <summary>
    /// Opens a new workbook when the image has no save, otherwise continues the last save.
    /// </summary>
    public override void TapElementHandler(ImageInfo image, ViewableImageRenderer<ImageInfo> renderer)
    {
        if (!renderer.Loaded || m_lock)
        {
            return;
        }
        MainMenu.CurrentImagesInfo[GetMenuPage()] = image;

        var saveId = MainManager.Instance.SavedWorksList.LastSaveOfImageId(image.Id);

        if (saveId == null)
        {
            StartNewImage(image, ImageOpenType.New);
        }
        else
        {
            LoadSavedImage(image);
        }
    }

    /// <summary>
    /// Without a texture this acts as the two-argument click, which also records the current image;
    /// with a texture it goes straight to DrawAction and records nothing.
    /// </summary>
    protected void ClickElementHandler(ImageInfo image, ViewableImageRenderer<ImageInfo> renderer, Texture2D tex)
    {
        if (tex == null)
        {
            ClickElementHandler(image, renderer);
            return;
        }
        else
        {
            DrawAction(image, renderer, tex);
        }
    }

    /// <summary>
    /// Offline with no local asset, this only shows the no-internet dialog. Otherwise, when
    /// unlocked, it needs a save of the image, and completed saves count; without one it returns
    /// silently. With a save it opens the big preview and an action sheet whose choice continues,
    /// restarts, deletes or cancels.
    /// </summary>
    public void DrawAction(ImageInfo imageInfo, ViewableImageRenderer<ImageInfo> preview, Texture2D tex = null)
    {
        if (!InternetConnection.IsAvailable && !DataManager.Instance.CheckLocalAsset(imageInfo))
        {
            DialogToolWrapper.ShowNoInternetDialog();
        }
        else if (!m_lock)
        {
            var saveId = MainManager.Instance.SavedWorksList.LastSaveOfImageIdWithCompleted(imageInfo.Id);
            if (saveId == null)
            {
                return;
            }

            m_lock = true;
            SelectPreview(saveId, preview, tex);

            ActionSheetWrapper.ShowSavedWorkActionSheet((a => {
                switch (a)
                {
                    case ActionSheetResult.Continue:
                        LoadSavedImage(imageInfo);
                        break;
                    case ActionSheetResult.Restart:
                        RestartAction(imageInfo, saveId);
                        break;
                    case ActionSheetResult.Delete:
                        DeleteAction(saveId);
                        break;
                    case ActionSheetResult.Cancel:
                        m_bigPreview.Close();
                        break;
                }
            }));

            m_lock = false;
            AnalyticsManager.Instance.PictureLongTap();
        }
        else
        {
            Debug.Log("Library is locked");
        }
    }

    /// <summary>
    /// Deletes the save, then starts the image again as new.
    /// </summary>
    private void RestartAction(ImageInfo imageInfo, string saveId)
    {
        AnalyticsManager.Instance.PictureRestarted();
        MainManager.Instance.SavedWorksList.Delete(saveId);
        StartNewImage(imageInfo, ImageOpenType.New);
    }

    /// <summary>
    /// Closes the preview before asking. The save is deleted only if the player confirms, and then
    /// the saved-works view is re-initialised and the work is updated by its id.
    /// </summary>
    private void DeleteAction(string saveId)
    {
        m_bigPreview.Close();

        DialogToolWrapper.ShowDeleteDialog(confirmed => {
            if (confirmed)
            {
                AnalyticsManager.Instance.PictureDeleted();
                MainManager.Instance.SavedWorksList.Delete(saveId);
                WindowManager.Instance.GetMainMenu().MyWorksViewReinit();
                ForceUpdateWork(saveId, saveId);
            }
        });
    }

    /// <summary>
    /// Records the bonus page and the image id for the menu before the workbook starts.
    /// </summary>
    protected override void StartNewImage(ImageInfo imageInfo, ImageOpenType imageOpenType)
    {
        MainMenu.LastPage = MainMenuPage.Bonus;
        MainMenu.ImageId = imageInfo.Id;

        StartCoroutine(StartNewImageCoroutine(imageInfo, imageOpenType));
    }

    /// <summary>
    /// Holds the lock until StartWorkbook's completion callback closes the preview and releases it;
    /// the coroutine itself ends one frame after the call.
    /// </summary>
    private IEnumerator StartNewImageCoroutine(ImageInfo imageInfo, ImageOpenType imageOpenType)
    {
        m_lock = true;
        
        Debug.Log("BonusView.StartWorkbook");
        MainManager.Instance.StartWorkbook(imageInfo, imageOpenType, MainMenuPage.Bonus, ()=> {
            m_bigPreview.Close();
            m_lock = false;
        });

        yield return null;
    }

    /// <summary>
    /// Every scroll change refreshes the children of the pack blocks.
    /// </summary>
    protected override void OnScrollRectScrolled(Vector2 pos)
    {
        UpdateContentByRow();
    }

    /// <summary>
    /// The force flag is not used; each block updates its children in stacking order.
    /// </summary>
    protected override void UpdateContentByRow(bool force = false)
    {
        if(m_packBlocks != null)
        {
           var packBlockKeys = m_packBlocks.Keys.ToList();

            for (int i = 0; i < packBlockKeys.Count; i++)
            {
                m_packBlocks[packBlockKeys[i]].UpdateChilds();
            }
        }
    }

    public override void AddNewContentIcon()
    {
    }

    /// <summary>
    /// Locks the view and loads the last save of the image, completed saves included. It records
    /// the page, image id and work id from the loaded data. StartWorkbook's completion callback
    /// then releases the lock and the preview.
    /// </summary>
    protected override void LoadSavedImage(ImageInfo imageInfo)
    {
        m_lock = true;

        var saveId = MainManager.Instance.SavedWorksList.LastSaveOfImageIdWithCompleted(imageInfo.Id);
        ISavedWorkData savedWorkData = MainManager.Instance.SavedWorksList.Load(SavedWorksList.GetPathToSave(saveId));
        
        MainMenu.LastPage = MainMenuPage.Bonus;
        MainMenu.ImageId = savedWorkData.ImageInfo.Id;
        MainMenu.WorkId = savedWorkData.Id;

        MainManager.Instance.StartWorkbook(savedWorkData, ImageOpenType.Continued, ()=> {
            m_bigPreview.Close();
            m_lock = false;
        });
    }

    /// <summary>
    /// With a renderer, the big preview grows from that cell using its texture and locked state.
    /// Without one, it grows from this view with the given texture and is never locked. Save data
    /// stays null when there is no save id.
    /// </summary>
    private void SelectPreview(string saveId, ViewableImageRenderer<ImageInfo> preview, Texture2D tex)
    {
        ISavedWorkData saveData = null;

        if (saveId != null)
        {
            saveData = MainManager.Instance.SavedWorksList.LoadById(saveId, null);
        }

        if (preview != null)
        {
            m_bigPreview.Init(preview.transform as RectTransform, preview.Texture, preview.Locked, saveData);
        }
        else
        {
            m_bigPreview.Init(transform as RectTransform, tex, false, saveData);
        }
    }

    /// <summary>
    /// Folds every pack block.
    /// </summary>
    public void FoldAll()
    {
        foreach (var pack in m_packBlocks.Values)
        {
            pack.ChangeFoldState(BonusViewPackBlock.FoldState.Folded);
        }
    }

    /// <summary>
    /// Lays out again 0.1 seconds after each enable, by method name as ResizeAll does.
    /// </summary>
    protected override void OnEnable()
    {
        Invoke("ResizeAllInternal", 0.1f);
    }

    /// <summary>
    /// Opens the page in the installed app when its package is present, otherwise opens the web
    /// link in the browser.
    /// </summary>
    public void OpenFbPage()
    {
        string webLink = "https://facebook.com/100000000000001/";
        string packagePath = "fb://page/100000000000001";
        string packageName = "com.facebook.katana";

        if (SystemToolsWrapper.IsOtherAppInstalled(packageName))
        {
            Application.OpenURL(packagePath);
        }
        else
        {
            Application.OpenURL(webLink);
        }
    }
}
