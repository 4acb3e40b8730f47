/*
 * Shows one foldable pack of bonus pictures: a title with the localized pack name and saved-count
 * progress above a CustomGrid of picture cells. Init must run first; it stores the picture list,
 * the callback that supplies free cells and the parent for released ones, and unfolds the block on
 * first use. Cells are pooled: UpdateChilds takes a cell for each picture near the visible area
 * and hands distant ones back. Folding hides the grid and raises OnSizeChanged so the owner can
 * lay blocks out again using Size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

#region MonoBehaviour
public class BonusViewPackBlock : MonoBehaviour
{
    /// <summary>
    /// Undefined is both the starting state and, as an argument to ChangeFoldState, the request to
    /// toggle.
    /// </summary>
    public enum FoldState { Undefined, Folded, Unfolded };

    public FoldState State { get; private set; }

    public delegate BonusViewElement GetFreeElementDelegate();
    private GetFreeElementDelegate GetFreeBonusViewElement;
    public Action OnSizeChanged;

    private List<BonusImageInfo> m_imageInfos;

    /// <summary>
    /// Cells currently in use, keyed by picture Id, so a picture has at most one cell here.
    /// </summary>
    private Dictionary<string, BonusViewElement> m_elements = new Dictionary<string, BonusViewElement>();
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
    /// Title block height, plus the grid height only while the grid is shown, so a folded block
    /// counts just its title.
    /// </summary>
    public float Size
    {
        get { return m_titleBlock.sizeDelta.y + (!m_childsBlock.gameObject.activeSelf ? 0.0f : m_grid.SizeY); }
    }

    public void Init(string packName, List<BonusImageInfo> imageInfos, Transform defaultElementsParent, GetFreeElementDelegate getFreeElement)
    {
        GetFreeBonusViewElement = getFreeElement;
        m_defaultElementsParent = defaultElementsParent;
        m_imageInfos = imageInfos;
        m_title.text = LocalizationManager.Instance.GetString(packName).ToUpper();
        // Only the first Init unfolds; a later Init keeps whatever fold state was chosen since.
        if (State == FoldState.Undefined)
        {
            ChangeFoldState(FoldState.Unfolded);
        }
        UpdateProgressText();
        // Rows rounded up. Example: 7 pictures and 2 columns give (7+1)/2 = 4 rows; 3 columns give (7+2)/3 = 3.
        m_grid.RowCount = (m_imageInfos.Count + m_grid.ColumnCount - 1) / m_grid.ColumnCount;
    }

    private void UpdateProgressText()
    {
        List<string> imageIdList = m_imageInfos.Select(a => a.Id).ToList();
        int readyCount = MainManager.Instance.SavedWorksList.GetSavedImagesCountFromList(imageIdList);
        m_progressText.text = readyCount + "/" + m_imageInfos.Count;
    }

    public void UpdateChilds()
    {
        if (m_childsBlock.gameObject.activeSelf)
        {
            RectTransform rectTransform = m_childsBlock;
            Vector2 realPos = new Vector2();
            // Sums anchored offsets up the parent chain to the object holding BonusView, giving
            // the grid's vertical offset inside that view.
            while (rectTransform.GetComponent<BonusView>() == null)
            {
                realPos += rectTransform.anchoredPosition;
                rectTransform = (RectTransform)rectTransform.parent;
            }

            Rect canvasRect = m_foldImage.canvas.transform.GetRectTransform().rect;
            for (int i = 0; i < m_imageInfos.Count; i++)
            {
                float pos = -m_grid.GetPositionForIndex(i);
                float posInView = pos + realPos.y;
                // Keeps cells for rows from 1000 units above the top to 1000 units below the
                // canvas bottom. Example: canvas height 1920, offset -500 and row position 2300
                // give -2800, inside the -2920 lower limit, so the cell is kept.
                if (posInView > 1000.0f || posInView < -canvasRect.height - 1000.0f)
                {
                    if (m_elements.ContainsKey(m_imageInfos[i].Id))
                    {
                        // Index -1, Free state and the default parent return the cell to the pool
                        // before its entry is dropped.
                        m_elements[m_imageInfos[i].Id].Index = -1;
                        m_elements[m_imageInfos[i].Id].State = BonusViewElement.BusynessState.Free;
                        m_elements[m_imageInfos[i].Id].transform.SetParent(m_defaultElementsParent);
                        m_elements.Remove(m_imageInfos[i].Id);
                    }

                }
                else
                {
                    if (!m_elements.ContainsKey(m_imageInfos[i].Id))
                    {
                        // A picture coming into range gets a cell from the callback, marked Busy,
                        // moved under the grid, filled from the picture info and given slot i.
                        BonusViewElement element = GetFreeBonusViewElement();
                        element.State = BonusViewElement.BusynessState.Busy;
                        element.transform.SetParent(null);
                        element.transform.SetParent(m_grid.transform);
                        element.Init(m_imageInfos[i]);
                        element.LoadContent(0);
                        m_elements.Add(m_imageInfos[i].Id, element);
                        m_elements[m_imageInfos[i].Id].Index = i;
                    }
                    else
                    {
                        m_elements[m_imageInfos[i].Id].State = BonusViewElement.BusynessState.Busy;
                        m_elements[m_imageInfos[i].Id].Index = i;
                    }
                }
            }
        }
        else
        {
            // Grid hidden: every cell goes back to the pool. Keys are copied first because entries
            // are removed during the loop.
            List<string> keys = m_elements.Keys.ToList();
            for (int i = keys.Count-1; i >= 0; i--)
            {
                if (m_elements.ContainsKey(keys[i]))
                {
                    m_elements[keys[i]].Index = -1;
                    m_elements[keys[i]].State = BonusViewElement.BusynessState.Free;
                    m_elements[keys[i]].transform.SetParent(m_defaultElementsParent);
                    m_elements.Remove(keys[i]);
                }
            }
        }
    }

    public void Click()
    {
        ChangeFoldState();
    }

    public void ChangeFoldState(FoldState state = FoldState.Undefined)
    {
        // With no target the state toggles; from Undefined it stays Undefined and ApplyFoldState
        // does nothing.
        if (state == FoldState.Undefined)
        {
            if (State == FoldState.Folded)
            {
                State = FoldState.Unfolded;
            }
            else if (State == FoldState.Unfolded)
            {
                State = FoldState.Folded;
            }
        }
        else
        {
            State = state;
        }
        ApplyFoldState();
    }

    private void ApplyFoldState()
    {
        switch (State)
        {
            case FoldState.Folded: Fold(); break;
            case FoldState.Unfolded: Unfold(); break;
        }
    }

    private void Fold()
    {
        m_foldImage.sprite = m_foldSprite;
        m_childsBlock.gameObject.SetActive(false);
        // Size has just shrunk to the title height, so listeners are told.
        OnSizeChanged.SafeInvoke();
    }

    private void Unfold()
    {
        m_foldImage.sprite = m_unfoldSprite;
        m_childsBlock.gameObject.SetActive(true);
        OnSizeChanged.SafeInvoke();
    }

    private void OnEnable()
    {
        // Progress is recounted each time the block is enabled, since saved works may have changed
        // while it was hidden.
        UpdateProgressText();
    }
}
#endregion MonoBehaviour
