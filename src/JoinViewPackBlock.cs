/*
 * A foldable block with a title, a count text and a grid of image elements. Elements come from a
 * shared pool through the delegate given to Init. UpdateChilds binds pool elements only to images
 * near the visible area and hands the rest back, marked Free with Index -1 under the default
 * parent. Folding hides the child block, which drops the grid height from Size, and raises
 * OnSizeChanged so the owner can lay the blocks out again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class JoinViewPackBlock : MonoBehaviour
{
    public delegate JoinViewElement GetFreeElementDelegate();
    /// <summary>
    /// Stored by Init and called by UpdateChilds, so Init must run before UpdateChilds on an
    /// unfolded block.
    /// </summary>
    GetFreeElementDelegate GetFreeJoinViewElement;

    public Action OnSizeChanged;

    /// <summary>
    /// Starts as Undefined, the enum default. Init unfolds the block only in that state, so later
    /// Init calls keep the current fold choice.
    /// </summary>
    public FoldState State { get; private set; }

    [SerializeField]
    public CustomGrid m_grid;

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
    /// Title height plus the grid height while the child block is active. With a 60-high title and
    /// a 400-high grid that is 460 unfolded and 60 folded.
    /// </summary>
    public float Size { get { return m_titleBlock.sizeDelta.y + (!m_childsBlock.gameObject.activeSelf ? 0 : m_grid.SizeY); } }

    /// <summary>
    /// Maps an image id to the element bound to it; every held element is marked Busy and parented
    /// to the grid.
    /// </summary>
    private Dictionary<string, JoinViewElement> m_elements = new Dictionary<string, JoinViewElement>();

    private List<ImageInfo> m_imageInfos;
    private Transform m_defaultElementsParent;

    public enum FoldState
    {
        Undefined,
        Folded,
        Unfolded
    }

    public void Init(string packName, List<ImageInfo> imageInfos, Transform defaultElementsParent, GetFreeElementDelegate del)
    {
        // Elements held for images that the new list lacks go back to the pool, as UpdateChilds
        // no longer walks their ids.
        foreach (string id in m_elements.Keys.Where(id => !imageInfos.Exists(a => a.Id == id)).ToList())
        {
            m_elements[id].Index = -1;
            m_elements[id].State = JoinViewElement.BusynessState.Free;
            m_elements[id].transform.SetParent(m_defaultElementsParent);
            m_elements.Remove(id);
        }
        GetFreeJoinViewElement = del;
        // Assigned after the release loop above, so elements released there go to the parent from
        // the previous Init call.
        m_defaultElementsParent = defaultElementsParent;

        m_imageInfos = imageInfos;

        // packName serves as the localization key for the title, which is shown in upper case.
        m_title.text = LocalizationManager.Instance.GetString(packName).ToUpper();

        if (State == FoldState.Undefined)
        {
            ChangeFoldState(FoldState.Unfolded);
        }

        UpdateProgressText();

        // Rows are the count divided by the columns, rounded up. With 7 images and 2 columns that
        // gives 4 rows; with 3 columns it gives 3.
        m_grid.RowCount = (m_imageInfos.Count + m_grid.ColumnCount - 1) / m_grid.ColumnCount;
    }

    private void UpdateProgressText()
    {
        // Shows the image count, or "0" when there is no list yet, as in OnEnable before the first
        // Init.
        if (m_imageInfos == null || m_imageInfos.Count <= 0)
        {
            m_progressText.text = "0";
        }
        else
        {
            m_progressText.text = m_imageInfos.Count.ToString();
        }
    }

    public void UpdateChilds()
    {
        if (m_childsBlock.gameObject.activeSelf)
        {
            RectTransform rectTransform = m_childsBlock;
            Vector2 blockOffset = Vector2.zero;
            // Sums anchored positions up the parent chain until it reaches a RectTransform with a
            // BonusView component. That ancestor must exist, because past the root the parent is
            // null and GetComponent fails.
            while (rectTransform.GetComponent<BonusView>() == null)
            {
                blockOffset += rectTransform.anchoredPosition;
                rectTransform = (RectTransform)rectTransform.parent;
            }

            // The canvas rect height sets the lower edge of the visible band.
            Rect viewRect = m_foldImage.canvas.transform.GetComponent<RectTransform>().rect;
        
            for (int i = 0; i < m_imageInfos.Count; i++)
            {
                float posY = -m_grid.GetPositionForIndex(i);
                float posInView = posY + blockOffset.y;

                // Images outside a band from 1000 above the top to 1000 below the bottom are
                // released. With a canvas height of 1920, an offset of -500 and a grid position of
                // 300, posInView is -800 and the image is bound. A grid position of 3000 gives
                // -3500, which is below -2920, so that image is released.
                if (posInView > 1000 || posInView < -viewRect.height - 1000)
                {
                    if (m_elements.ContainsKey(m_imageInfos[i].Id))
                    {
                        m_elements[m_imageInfos[i].Id].Index = -1;
                        m_elements[m_imageInfos[i].Id].State = JoinViewElement.BusynessState.Free;
                        m_elements[m_imageInfos[i].Id].transform.SetParent(m_defaultElementsParent);

                        m_elements.Remove(m_imageInfos[i].Id);
                    }
                }
                else
                {
                    if (!m_elements.ContainsKey(m_imageInfos[i].Id))
                    {
                        JoinViewElement element = GetFreeJoinViewElement();

                        element.State = JoinViewElement.BusynessState.Busy;
                        element.transform.SetParent(null);
                        element.transform.SetParent(m_grid.transform);

                        element.Init(m_imageInfos[i]);
                        element.LoadContent();

                        m_elements.Add(m_imageInfos[i].Id, element);
                        m_elements[m_imageInfos[i].Id].Index = i;
                    }
                    else
                    {
                        // An element that is already bound is marked Busy again and given its
                        // current index, which can shift when Init supplies a new list.
                        m_elements[m_imageInfos[i].Id].State = JoinViewElement.BusynessState.Busy;
                        m_elements[m_imageInfos[i].Id].Index = i;
                    }
                }
            }
        }
        else
        {
            // Keys are copied first because removing from a dictionary while enumerating it
            // throws.
            List<string> keys = m_elements.Keys.ToList();

            for (int i = keys.Count-1; i >= 0; i--)
            {
                if (m_elements.ContainsKey(keys[i]))
                {
                    m_elements[keys[i]].Index = -1;
                    m_elements[keys[i]].State = JoinViewElement.BusynessState.Free;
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
        // The default argument toggles between Folded and Unfolded. A State that is still
        // Undefined stays Undefined, and ApplyFoldState then does nothing.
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

        // Size reads this active flag, so the size-changed notification after it sees the new
        // height.
        m_childsBlock.gameObject.SetActive(false);
        
        SystemExtends.SafeInvoke(OnSizeChanged);
    }

    private void Unfold()
    {
        m_foldImage.sprite = m_unfoldSprite;

        m_childsBlock.gameObject.SetActive(true);
        
        SystemExtends.SafeInvoke(OnSizeChanged);
    }

    private void OnEnable()
    {
        UpdateProgressText();
    }
}
