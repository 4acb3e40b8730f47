/*
 * Keeps a category strip's horizontal scroll across recreations: saved to MainMenu.CatScroll on
 * destroy, restored by ShowCategory, reset to zero by ShowNewCategory.
 */
using UnityEngine;

public class CustomCategoryGrid : MonoBehaviour
{
    [SerializeField]
    private RectTransform transformPos;

    #region public_methods
    public void ShowCategory()
    {
        transformPos.anchoredPosition = new Vector2(MainMenu.CatScroll, transformPos.anchoredPosition.y);
    }
    #endregion public_methods

    private void OnDestroy()
    {
        MainMenu.CatScroll = transformPos.anchoredPosition.x;
    }

    public void ShowNewCategory()
    {
        transformPos.anchoredPosition = new Vector2(0, transformPos.anchoredPosition.y);
    }
}
