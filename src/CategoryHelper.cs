/*
 * Tells whether a category still has at least one image once the user's hide settings are applied,
 * so callers can tell if the selected category would show as empty.
 */
using System.Collections.Generic;

public class CategoryHelper
{
    public static bool CheckVisibleCategory(ImagesInfo imagesInfo)
    {
        return CheckVisibleCategory(imagesInfo, MainMenu.CatID);
    }

    /// <summary>
    /// Applies Hide3D, which drops 3D images, and HideCompleted, which drops images that have a
    /// saved work. It then keeps only images whose Category equals id and returns true when any
    /// remain. With both flags off every image is checked.
    /// </summary>
    public static bool CheckVisibleCategory(ImagesInfo imagesInfo, int id)
    {
        List<ImageInfo> list = new List<ImageInfo>();
        if (!AppData.Hide3D && !AppData.HideCompleted)
        {
            list.AddRange(imagesInfo.Images);
        }
        else if (AppData.Hide3D && !AppData.HideCompleted)
        {
            list = imagesInfo.Images.FindAll((ImageInfo a) => !a.Is3D);
        }
        else if (!AppData.Hide3D && AppData.HideCompleted)
        {
            list = imagesInfo.Images.FindAll((ImageInfo a) => !MainManager.Instance.SavedWorksList.CheckSaveOfImageId(a.Id));
        }
        else if (AppData.Hide3D && AppData.HideCompleted)
        {
            list = imagesInfo.Images.FindAll((ImageInfo a) => !a.Is3D && !MainManager.Instance.SavedWorksList.CheckSaveOfImageId(a.Id));
        }
        list = list.FindAll((ImageInfo a) => a.Category == id);
        if (list.Count > 0)
        {
            return true;
        }
        return false;
    }
}
