/*
 * Lists joinable game rooms, one element per room, built from LAN or online room lists that
 * ClientNetworker delivers through events. While the view is enabled it listens for both lists and
 * for the pull gesture. The pull gesture calls Refresh to ask the networker for new lists, and
 * each arriving list destroys the current elements and creates fresh ones. Join picks the LAN or
 * online join by whether the tapped element carries a RoomInfo. ResizeAllInternal stacks the pack
 * blocks vertically and sizes the scroll content to fit them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Serialization;

public class JoinView : LibrarySubPageView
{
    [SerializeField] private HostElementView elementViewPrefab;
    [SerializeField] private Transform parent;
    private bool m_baseEnabled;

    public JoinViewPackBlock localBlock;
    public JoinViewPackBlock onlineBlock;

    private IEnumerable<IGrouping<string, BonusImageInfo>> m_groupsByPack;

    private bool m_lock;

    [SerializeField]
    private PullHandler m_pullHandler;

    [SerializeField]
    private JoinViewPackBlock m_packBlockPrefab;

    [SerializeField]
    private JoinViewElement m_elementPrefab;

    protected override string WindowName { get { return "join"; } }
    private Dictionary<string, JoinViewPackBlock> m_packBlocks = new Dictionary<string, JoinViewPackBlock>();

    protected override void OnEnable()
    {
        // base.OnEnable runs only on the first enable. The subscriptions below run on every enable
        // and are undone in OnDisable, so handlers are not attached twice across repeated enables.
        if (!m_baseEnabled)
        {
            base.OnEnable();
            m_baseEnabled = true;
        }

        ClientNetworker.Instance.OnGetLocalRoomList += SetupLocalRooms;
        ClientNetworker.Instance.OnGetOnlineRoomList += SetupOnlineRooms;

        m_pullHandler.PullAction += Refresh;
    }

    private void OnDisable()
    {
        ClientNetworker.Instance.OnGetLocalRoomList -= SetupLocalRooms;
        ClientNetworker.Instance.OnGetOnlineRoomList -= SetupOnlineRooms;

        m_pullHandler.PullAction -= Refresh;
    }

    protected override void Awake()
    {
        base.Awake();
    }

    public void SetupLocalRooms(List<LanConnectionInfo> infos)
    {
        // A null or empty LAN list returns before anything is destroyed, so the previous elements
        // stay on screen.
        if (infos == null || infos.Count == 0)
        {
            return;
        }

        if (m_elements == null)
        {
            m_elements = new List<ViewableImageRenderer<ImageInfo>>();
        }

        foreach (ViewableImageRenderer<ImageInfo> element in m_elements)
        {
            Destroy(element.gameObject);
        }
        m_elements.Clear();

        List<ImageInfo> imageInfos = new List<ImageInfo>();

        foreach (LanConnectionInfo info in infos)
        {
            // An element is created for every room even when no image info is found; only the
            // non-null infos are collected for Init below.
            ImageInfo thumbInfo = DataManager.Instance.GetAnyImageInfo(info.broadcastData);
            if (thumbInfo != null)
            {
                imageInfos.Add(thumbInfo);
            }

            JoinViewElement element = Instantiate(m_elementPrefab);
            element.transform.SetParent(parent);
            element.transform.localScale = Vector3.one;
            element.gameObject.SetActive(true);

            element.Index = -1;
            // roomInfo stays null on LAN elements, which is how Join later tells them apart from
            // online ones.
            element.lanInfo = info;
            element.Init(thumbInfo);
            element.LoadContent();

            m_elements.Add(element);
        }

        Init(imageInfos);
    }

    public void SetupOnlineRooms(List<RoomInfo> infos)
    {
        if (infos == null)
        {
            return;
        }

        if (m_elements == null)
        {
            m_elements = new List<ViewableImageRenderer<ImageInfo>>();
        }

        foreach (ViewableImageRenderer<ImageInfo> element in m_elements)
        {
            Destroy(element.gameObject);
        }
        // Unlike the LAN path, the old elements are cleared before the count check, so an empty
        // online list empties the view.
        m_elements.Clear();

        if (infos.Count == 0)
        {
            return;
        }

        List<ImageInfo> imageInfos = new List<ImageInfo>();
        foreach (RoomInfo info in infos)
        {
            ImageInfo thumbInfo = DataManager.Instance.GetAnyImageInfo(info.pictureId);
            if (thumbInfo != null)
            {
                imageInfos.Add(thumbInfo);
            }

            JoinViewElement element = Instantiate(m_elementPrefab);
            element.transform.SetParent(parent);
            element.transform.localScale = Vector3.one;
            element.gameObject.SetActive(true);

            element.Index = -1;
            element.roomInfo = info;
            m_elements.Add(element);
            element.Init(thumbInfo);
            element.LoadContent();
        }
    }

    /// <summary>
    /// Both overrides have empty bodies, so the base row update and scroll reaction do nothing for
    /// this view. That includes the UpdateContentByRow call at the end of ResizeAllInternal.
    /// </summary>
    protected override void UpdateContentByRow(bool force = false) { }

    protected override void OnScrollRectScrolled(Vector2 pos) { }

    public void Refresh()
    {
        // Results arrive later through OnGetLocalRoomList and OnGetOnlineRoomList, which are
        // handled only while the view is enabled.
        ClientNetworker.Instance.Refresh();
    }

    public void Join(JoinViewElement joinElementView)
    {
        if (joinElementView.roomInfo == null)
        {
            ClientNetworker.Instance.JoinLocal(joinElementView.lanInfo);
        }
        else
        {
            ClientNetworker.Instance.JoinOnline(joinElementView.roomInfo);
        }
    }

    public override MainMenuPage GetMenuPage()
    {
        return MainMenuPage.Join;
    }

    public override WindowOpenStyle GetOpenStyle(MainMenuPage prevMenuPage)
    {
        return WindowOpenStyle.FromRight;
    }

    public JoinViewElement GetFreeJoinViewElement()
    {
        // Lookup order is a Free element, then a Hidden one, then a newly generated one.
        // m_elements must be non-null and hold only JoinViewElement instances, or the casts throw.
        ViewableImageRenderer<ImageInfo> freeJoinViewElement = m_elements.FirstOrDefault(
            a => ((JoinViewElement)a).State == JoinViewElement.BusynessState.Free
        );

        if (freeJoinViewElement == null)
        {
            freeJoinViewElement = m_elements.FirstOrDefault(
                a => ((JoinViewElement)a).State == JoinViewElement.BusynessState.Hidden
            );
        }

        if (freeJoinViewElement == null)
        {
            freeJoinViewElement = GenerateElement();
        }

        return (JoinViewElement)freeJoinViewElement;
    }

    void ShowCurrentImage()
    {
        ImageInfo currentImageInfo = null;

        MainMenu.CurrentImagesInfo.TryGetValue(GetMenuPage(), out currentImageInfo);

        if (currentImageInfo != null && currentImageInfo is BonusImageInfo)
        {
            BonusImageInfo currentBonusImage = (BonusImageInfo)currentImageInfo;

            if (m_packBlocks.ContainsKey(currentBonusImage.Pack))
            {
                m_packBlocks[currentBonusImage.Pack].ChangeFoldState(JoinViewPackBlock.FoldState.Unfolded);
                ResizeAll();
            }
        }
    }

    public void ResizeAll()
    {
        // Calls ResizeAllInternal by name about 0.1 seconds later; renaming that method breaks
        // this call without a compile error.
        Invoke("ResizeAllInternal", 0.1f);
    }

    void ResizeAllInternal()
    {
        Vector2 contentSize = m_scrollRect.content.sizeDelta;

        float sizeY = 0;
        // Blocks are stacked top to bottom in the dictionary's enumeration order, each placed at
        // the negated total height of the blocks above it. With sizes 120, 300 and 80 they land at
        // 0, -120 and -420, for a total of 500.
        var keys = m_packBlocks.Keys.ToList();
        for (int i = 0; i < keys.Count; i++)
        {
            m_packBlocks[keys[i]].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -sizeY);
            sizeY += m_packBlocks[keys[i]].Size;
        }
        // The content is kept at least 5 units taller than the scroll viewport; with an 800-high
        // viewport, a 500 total becomes 805.
        sizeY = Mathf.Max(sizeY, m_scrollRect.transform.GetComponent<RectTransform>().rect.height + 5);
        m_scrollRect.content.sizeDelta = new Vector2(contentSize.x, sizeY);

        UpdateContentByRow();
    }
}
