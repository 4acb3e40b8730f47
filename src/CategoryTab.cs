/*
 * A tab in a scrollable category strip. InitCategory binds a category's id, name, label key and
 * click callback. OnClick reports the id to that callback unless a drag is in progress. Drag
 * events are passed on to the enclosing ScrollRect, so a swipe that starts on a tab still scrolls
 * the strip.
 */
using System;
using Assets.Scripts.Shared;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CategoryTab : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, IDropHandler
{
    [SerializeField]
    private LibraryTabButton libraryTabButton;
    [SerializeField]
    private ButtonEffectComponent buttonEffect;
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private RectTransform trans;
    private Action<int> ClickHandler;

    public int Id { get; set; }
    public string CategoryName { get; set; }
    public string Lockey { get; set; }
    public bool IsClicked { get; set; }
    /// <summary>
    /// True between OnBeginDrag and OnEndDrag. While set, OnClick ignores the press, so releasing a
    /// drag does not select the tab.
    /// </summary>
    private bool isDrag = false;
    private bool isScroll = false;

    public void InitCategory(CategoryInfo info, Action<int> onClick)
    {
        Id = info.Id;
        CategoryName = info.CategoryName;
        Lockey = info.Lockey;
        ClickHandler = onClick;
        libraryTabButton.SetTabButtonText(info.Lockey);
        SetHighlighted(false);
    }

    public void SetHighlighted(bool highlighted)
    {
        libraryTabButton.SetHighlighted(highlighted);
    }

    public void OnClick()
    {
        if (ClickHandler != null && !isDrag && !isScroll)
        {
            // The cached FavColor page image list is set to null before the handler gets the id.
            MainMenu.CurrentImagesInfo[MainMenuPage.FavColor] = null;
            ClickHandler(Id);
            buttonEffect.ButtonDownHandler();
        }
        isScroll = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        DebugLogger.Log("Category tab = OnPointerDown");
        // Touching a tab stops any inertial scrolling of the strip at once.
        scrollRect.velocity = new Vector2(0, 0);
    }



    public void OnPointerUp(PointerEventData eventData)
    {
        DebugLogger.Log("Category tab = OnPointerUp");
    }

    public void OnDrag(PointerEventData eventData)
    {
        // This component handles drag events itself, so it must forward them for the ScrollRect to
        // keep scrolling.
        scrollRect.OnDrag(eventData);
    }

    public void OnDrop(PointerEventData eventData)
    {

    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        DebugLogger.Log("Category tab = OnBeginDrag");
        isDrag = true;
        scrollRect.OnBeginDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        DebugLogger.Log("Category tab = OnEndDrag");
        isDrag = false;
        scrollRect.OnEndDrag(eventData);
    }
}
