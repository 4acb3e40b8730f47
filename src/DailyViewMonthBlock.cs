/*
 * Shows one collapsible month section of a daily image view. Init sets the localized month title,
 * a saved-versus-days progress label and the grid row count, and unfolds the block on first use.
 * Folding or unfolding switches the child block and raises OnSizeChanged, so the parent can lay
 * out again using Size. UpdateChilds recycles element objects. Items whose grid position lies far
 * outside the screen hand their element back as Free to the default parent. Items near the view
 * take one from GetFreeDailyViewElement, tracked by image id in m_elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Shared;
using UnityEngine;
using UnityEngine.UI;

public class DailyViewMonthBlock : MonoBehaviour
{
    public enum FoldState
    {
        Undefined = 0,
        Folded = 1,
        Unfolded = 2
    }

    public delegate DailyViewElement GetFreeElementDelegate();

    private GetFreeElementDelegate GetFreeDailyViewElement;
    public Action OnSizeChanged;

    private List<DailyImageInfo> m_imageInfos;
    private Transform m_defaultElementsParent;
    [SerializeField]
    private CustomGrid m_grid;
    [SerializeField]
    private RectTransform m_titleBlock;
    [SerializeField]
    private Image m_foldImage;
    [SerializeField]
    private Sprite m_foldSprite;
    [SerializeField]
    private Sprite m_unfoldSprite;
    [SerializeField]
    private Text m_title;
    [SerializeField]
    private Text m_progressText;
    [SerializeField]
    private RectTransform m_childsBlock;
    /// <summary>
    /// Elements currently bound to this block, keyed by image id. An id is present only while its
    /// element is Busy and parented to the grid.
    /// </summary>
    private Dictionary<string, DailyViewElement> m_elements = new Dictionary<string, DailyViewElement>();

    public FoldState State { get; private set; }

    public float Size
    {
        get
        {
            // Title height plus grid height while unfolded. A folded block measures only its
            // title.
            return m_titleBlock.sizeDelta.y + (m_childsBlock.gameObject.activeSelf ? m_grid.SizeY : 0f);
        }
    }

    public void Init(DateTime dateTime, List<DailyImageInfo> imageInfos, Transform defaultElementsParent, GetFreeElementDelegate getFreeElement, bool thisMonth)
    {
        GetFreeDailyViewElement = getFreeElement;
        m_defaultElementsParent = defaultElementsParent;
        m_imageInfos = imageInfos;
        // Builds a two-digit key, e.g. month 3 gives "month_03" and month 11 gives "month_11".
        m_title.text = LocalizationManager.Instance.GetString("month_" + ((dateTime.Month < 10) ? "0" : string.Empty) + dateTime.Month).ToUpper();
        // Only the first Init unfolds. Later calls keep whatever state the user chose.
        if (State == FoldState.Undefined)
        {
            ChangeFoldState(FoldState.Unfolded);
        }
        // Progress counts this month's saved images against the number of days, e.g. 12/31 for
        // January, not against the number of images.
        int savedCount = MainManager.Instance.SavedWorksList.GetSavedImagesCountFromList(imageInfos.Select(a => a.Id).ToList());
        int daysInMonth = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
        m_progressText.text = savedCount + "/" + daysInMonth;
        // Rows rounded up. With 2 columns, 7 images give (7+1)/2 = 4 rows; with 3 columns, (7+2)/3 = 3.
        m_grid.RowCount = (m_imageInfos.Count + m_grid.ColumnCount - 1) / m_grid.ColumnCount;
    }

    /// <summary>
    /// Walks up from the child block, summing anchoredPosition offsets until it reaches the object
    /// carrying DailyView. It then adds the grid's negated position for the image's index to get
    /// the image's y inside that view. A DailyView ancestor is required.
    /// </summary>
    public float GetYPosInDailyViewForElement(DailyImageInfo imageInfo)
    {
        RectTransform rectTransform = m_childsBlock;
        Vector2 offset = Vector2.zero;
        while (rectTransform.GetComponent<DailyView>() == null)
        {
            offset += rectTransform.anchoredPosition;
            rectTransform = (RectTransform)rectTransform.parent;
        }
        int index = m_imageInfos.IndexOf(imageInfo);
        float position = -m_grid.GetPositionForIndex(index);
        return position + offset.y;
    }

    public void UpdateChilds()
    {
        if (m_childsBlock.gameObject.activeSelf)
        {
            RectTransform rectTransform = m_childsBlock;
            Vector2 offset = Vector2.zero;
            while (rectTransform.GetComponent<DailyView>() == null)
            {
                offset += rectTransform.anchoredPosition;
                rectTransform = (RectTransform)rectTransform.parent;
            }
            // The canvas height stands for the visible screen height in the range test below.
            Rect rect = ((RectTransform)m_foldImage.canvas.transform).rect;
            for (int i = 0; i < m_imageInfos.Count; i++)
            {
                float position = -m_grid.GetPositionForIndex(i);
                float positionInView = position + offset.y;
                // Keeps elements within a 1000-unit margin beyond both screen edges. With a
                // 1920-tall canvas, positions from 1000 down to -2920 stay bound and anything
                // outside releases its element.
                if (positionInView > 1000f || positionInView < -rect.height - 1000f)
                {
                    if (m_elements.ContainsKey(m_imageInfos[i].Id))
                    {
                        m_elements[m_imageInfos[i].Id].Index = -1;
                        m_elements[m_imageInfos[i].Id].State = DailyViewElement.BusynessState.Free;
                        m_elements[m_imageInfos[i].Id].transform.SetParent(m_defaultElementsParent);
                        m_elements.Remove(m_imageInfos[i].Id);
                    }
                    continue;
                }
                if (!m_elements.ContainsKey(m_imageInfos[i].Id))
                {
                    DailyViewElement freeDailyViewElement = GetFreeDailyViewElement();
                    freeDailyViewElement.State = DailyViewElement.BusynessState.Busy;
                    freeDailyViewElement.transform.SetParent(null);
                    freeDailyViewElement.transform.SetParent(m_grid.transform);
                    freeDailyViewElement.Init(m_imageInfos[i]);
                    freeDailyViewElement.LoadContent();
                    m_elements.Add(m_imageInfos[i].Id, freeDailyViewElement);
                    m_elements[m_imageInfos[i].Id].Index = i;
                }
                else
                {
                    // An element that is already bound is kept, and only its Busy state and its
                    // index are refreshed.
                    m_elements[m_imageInfos[i].Id].State = DailyViewElement.BusynessState.Busy;
                    m_elements[m_imageInfos[i].Id].Index = i;
                }
            }
            return;
        }
        // A folded block returns every bound element as Free to the default parent. The keys are
        // copied first because entries are removed inside the loop.
        List<string> keys = m_elements.Keys.ToList();
        for (int i = keys.Count - 1; i >= 0; i--)
        {
            if (m_elements.ContainsKey(keys[i]))
            {
                m_elements[keys[i]].Index = -1;
                m_elements[keys[i]].State = DailyViewElement.BusynessState.Free;
                m_elements[keys[i]].transform.SetParent(m_defaultElementsParent);
                m_elements.Remove(keys[i]);
            }
        }
    }

    public void Click()
    {
        ChangeFoldState();
    }

    /// <summary>
    /// An explicit state is applied as given. Undefined toggles between Folded and Unfolded, and
    /// leaves a state that is still Undefined unchanged. The state is applied again in every case.
    /// </summary>
    public void ChangeFoldState(FoldState state = FoldState.Undefined)
    {
        if (state != FoldState.Undefined)
        {
            State = state;
        }
        else if (State == FoldState.Folded)
        {
            State = FoldState.Unfolded;
        }
        else if (State == FoldState.Unfolded)
        {
            State = FoldState.Folded;
        }
        ApplyFoldState();
    }

    private void ApplyFoldState()
    {
        // An Undefined state matches neither case, so nothing visible changes.
        switch (State)
        {
            case FoldState.Folded:
                Fold();
                break;
            case FoldState.Unfolded:
                Unfold();
                break;
        }
    }

    private void Fold()
    {
        m_foldImage.sprite = m_foldSprite;
        m_childsBlock.gameObject.SetActive(false);
        OnSizeChanged.SafeInvoke();
    }

    private void Unfold()
    {
        m_foldImage.sprite = m_unfoldSprite;
        m_childsBlock.gameObject.SetActive(true);
        OnSizeChanged.SafeInvoke();
    }
}
