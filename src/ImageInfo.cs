using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class ImageInfo : IViewableImage, IAccessStatusInfo
{
    public ImageInfo()
    {
    }

    // A user photo: it has no Url.
    public ImageInfo(string id, string source)
    {
        Id = id;
        Source = source;
        Url = string.Empty;
    }

    public string Id { get; set; }
    public string Source { get; set; }
    public string Url { get; set; }
    public bool Is3D { get; set; }
    public int Category { get; set; }
    public List<string> Tags { get; set; }
    public int Popularity { get; set; }
    public AccessStatus AccessStatus { get; set; }
    // The lock that the A/B groups with trial windows go by.
    public AccessStatus CustomAccessStatus { get; set; }

    public bool IsPhoto
    {
        get { return string.IsNullOrEmpty(Url); }
    }
}

[Serializable]
public class DailyImageInfo : ImageInfo
{
    // Midnight of the picture's day.
    public DateTime DateTime { get; set; }

    public DateTime Month
    {
        get { return new DateTime(DateTime.Year, DateTime.Month, 1); }
    }
}

[Serializable]
public class BonusImageInfo : ImageInfo
{
    // The pack key, also the localisation key of the pack title.
    public string Pack { get; set; }
}

public class ImagesInfo
{
    public List<ImageInfo> Images = new List<ImageInfo>();
    public List<DailyImageInfo> DailyImages = new List<DailyImageInfo>();
    public List<BonusImageInfo> BonusImages = new List<BonusImageInfo>();
}

public class CategoryInfo
{
    public int Id { get; set; }
    public string CategoryName { get; set; }
    public string Lockey { get; set; }
    public int Order { get; set; }
}

public class CategoriesInfo
{
    public List<CategoryInfo> Categories = new List<CategoryInfo>();

    public IEnumerable<CategoryInfo> CategoriesSorted
    {
        get { return Categories.OrderBy(c => c.Order); }
    }
}

[Serializable]
public class PhotoInfo : IViewableImage
{
    public PhotoInfo(string id, PhotoSource source)
    {
        Id = id;
        Source = source;
    }

    public string Id { get; set; }
    public PhotoSource Source { get; set; }
    public bool IsCloudUpdated { get; set; }
}

// The 3D voxel model of a picture.
public class CustomVox
{
}
