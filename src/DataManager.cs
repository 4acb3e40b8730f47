/*
 * Serves the picture catalogue, categories, daily list and language table, and hands out picture
 * textures. LoadCatalogue fills m_images, m_embedded and m_categories together on first need, and
 * every getter goes through it, so setting m_images to null is how a reload is requested. A
 * texture comes from the cached <id>.ast file when one exists; otherwise a generated placeholder
 * is used and cached unless the picture is embedded. Callbacks run at once, except the language
 * table, which arrives through a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Assets.Scripts.Helper;
using UnityEngine;

// The catalogue, banners and language table ship as JSON under Data/ next to the game; picture
// art is a plain placeholder made here. Art not embedded in the app is "downloaded" once while
// online and kept in DownloadsPath as <id>.ast, like the photos.
public partial class DataManager : UnitySingleton<DataManager>
{
    private const int ArtSize = 32;

    /// <summary>
    /// Catalogue and DailyPlan use public fields, so IncludeFields is what lets them fill. JSON
    /// names match in any case, and enums are read from their names.
    /// </summary>
    private static readonly JsonSerializerOptions s_json = new JsonSerializerOptions
    {
        PropertyNameCaseInsensitive = true,
        IncludeFields = true,
        Converters = { new JsonStringEnumConverter() }
    };

    /// <summary>
    /// Null until LoadCatalogue runs, and null again after a forced reload request.
    /// </summary>
    private ImagesInfo m_images;
    /// <summary>
    /// Holds only the main-list pictures whose ids appear in the catalogue's Embedded list, with no
    /// daily or bonus lists.
    /// </summary>
    private ImagesInfo m_embedded;
    private CategoriesInfo m_categories;

    public event Action OnLibraryUpdated;
    public event Action OnBannersLoaded;
    public event Action OnBannersDisposed;

    public bool ImagesInfoExists
    {
        get { return m_images != null; }
    }

    public ImagesInfo LocalImagesInfo
    {
        get
        {
            LoadCatalogue();
            return m_embedded;
        }
    }

    // A forced call reads the catalogue again and raises OnLibraryUpdated when it changed (e.g. a
    // new day brings a new daily picture), unless silent.
    public void GetImages(bool force, Action<ImagesInfo> callback, bool silent = false)
    {
        // The ids are taken before the reload so a forced call can tell whether the catalogue
        // changed. On the very first load this is null, so no event is raised.
        string before = m_images == null ? null : Ids(m_images);
        if (force || m_images == null)
        {
            m_images = null;
            LoadCatalogue();
        }
        callback.SafeInvoke(m_images);
        if (force && !silent && before != null && before != Ids(m_images))
        {
            OnLibraryUpdated.SafeInvoke();
        }
    }

    public void GetEmbeddedImages(Action<ImagesInfo> callback)
    {
        callback.SafeInvoke(LocalImagesInfo);
    }

    public void GetCategories(bool force, Action<CategoriesInfo> callback)
    {
        if (force)
        {
            // Clearing m_images makes LoadCatalogue rebuild all three lists, categories included.
            // Unlike GetImages, this raises no OnLibraryUpdated.
            m_images = null;
        }
        LoadCatalogue();
        callback.SafeInvoke(m_categories);
    }

    public ImageInfo GetImageInfo(string id)
    {
        LoadCatalogue();
        return m_images.Images.Find(a => a.Id == id);
    }

    public ImageInfo GetAnyImageInfo(string id)
    {
        LoadCatalogue();
        // Searches the main list, then daily, then bonus, and returns null when no list holds the
        // id. The cast gives the ?? chain a single type.
        return GetImageInfo(id) ?? m_images.DailyImages.Find(a => a.Id == id) ?? (ImageInfo)m_images.BonusImages.Find(a => a.Id == id);
    }

    public bool CheckLocalAsset(ImageInfo info)
    {
        return IsEmbedded(info) || File.Exists(AssetPath(info));
    }

    // Each call makes its own texture; the callers destroy it.
    public void GetImageAsset(ImageInfo info, Action<bool, string, Texture2D> callback)
    {
        Texture2D texture = null;
        // A cached file always wins. If it fails to decode, the result is a failure and nothing is
        // regenerated.
        if (File.Exists(AssetPath(info)))
        {
            texture = new Texture2D(2, 2);
            if (!texture.LoadImage(File.ReadAllBytes(AssetPath(info))))
            {
                texture = null;
            }
        }
        else if (!info.IsPhoto && (IsEmbedded(info) || InternetConnection.IsAvailable))
        {
            texture = Placeholder(info.Id);
            // Once this file is written, later calls and CheckLocalAsset find it even offline.
            if (!IsEmbedded(info))
            {
                File.WriteAllBytes(AssetPath(info), texture.EncodeToPNG());
            }
        }
        if (callback != null)
        {
            callback(texture != null, info.Id, texture);
        }
    }

    public void GetImageAsset3D(ImageInfo info, Action<bool, CustomVox> callback = null)
    {
        // Succeeds only for 3D pictures that are local or can be fetched. The CustomVox handed
        // back is a new instance.
        bool ok = info.Is3D && (CheckLocalAsset(info) || InternetConnection.IsAvailable);
        callback.SafeInvoke(ok, ok ? new CustomVox() : null);
    }

    // The table arrives on the next frame, as from a download.
    public void GetNewLockit(bool alreadyLoaded, Action<NewLockitInfo> callback)
    {
        StartCoroutine(LoadLockit(callback));
    }

    private IEnumerator LoadLockit(Action<NewLockitInfo> callback)
    {
        yield return null;
        var table = ReadData<Dictionary<string, Dictionary<string, string>>>("lockit.json");
        // The table keeps the JSON's two levels of string keys and is paired with the device
        // locale.
        callback.SafeInvoke(new NewLockitInfo(table, SystemToolsWrapper.GetLocale()));
    }

    private void LoadCatalogue()
    {
        if (m_images != null)
        {
            return;
        }
        Catalogue data = ReadData<Catalogue>("catalogue.json");
        // Main and bonus pictures get their Url here; daily entries get theirs in MakeDaily.
        foreach (ImageInfo image in data.Images.Concat(data.Bonus))
        {
            image.Url = "art/" + image.Id + ".png";
        }
        m_images = new ImagesInfo { Images = data.Images, BonusImages = data.Bonus, DailyImages = MakeDaily(data.Daily) };
        m_embedded = new ImagesInfo { Images = data.Images.FindAll(a => data.Embedded.Contains(a.Id)) };
        m_categories = new CategoriesInfo { Categories = data.Categories };
    }

    // One picture a day, newest first, from today back to the start of the oldest month.
    private static List<DailyImageInfo> MakeDaily(DailyPlan plan)
    {
        var list = new List<DailyImageInfo>();
        DateTime today = DateTime.Today;
        // Months counts whole months including the current one. With Months = 2 and today 15
        // March, first is 1 February, so the list runs from 15 March down to 1 February. Months =
        // 1 stops at the 1st of this month, and 0 or less gives an empty list because first lies
        // after today.
        DateTime first = new DateTime(today.Year, today.Month, 1).AddMonths(1 - plan.Months);
        for (DateTime day = today; day >= first; day = day.AddDays(-1))
        {
            string id = day.ToString("yyyyMMdd") + "_daily";
            list.Add(new DailyImageInfo
            {
                Id = id,
                DateTime = day,
                Url = "art/" + id + ".png",
                Is3D = plan.Is3DEvery > 0 && day.Day % plan.Is3DEvery == 0
            });
        }
        return list;
    }

    private bool IsEmbedded(ImageInfo info)
    {
        // Goes through LocalImagesInfo, so it loads the catalogue if needed.
        return LocalImagesInfo.Images.Exists(a => a.Id == info.Id);
    }

    private static string AssetPath(ImageInfo info)
    {
        // DownloadsPath is joined with no separator, so it has to end with one.
        return AppPathsConfig.DownloadsPath + info.Id + ".ast";
    }

    // A plain light tone that differs a little per picture.
    private static Texture2D Placeholder(string id)
    {
        // The character codes summed mod 25 give a tone from 0.70 to 0.94. For example, "ab" sums
        // to 195, 195 % 25 = 20, and the tone is 0.90.
        float tone = 0.7f + id.Sum(c => c) % 25 / 100f;
        var texture = new Texture2D(ArtSize, ArtSize);
        texture.SetPixels(Enumerable.Repeat(new Color(tone, tone, tone, 1f), ArtSize * ArtSize).ToArray());
        texture.Apply();
        return texture;
    }

    private static string Ids(ImagesInfo info)
    {
        // Order counts: the same ids in another order read as a change.
        return string.Join(",", info.Images.Select(a => a.Id).Concat(info.DailyImages.Select(a => a.Id)).Concat(info.BonusImages.Select(a => a.Id)));
    }

    private static T ReadData<T>(string file)
    {
        // Reads from a Data folder under the app's base directory. If the file is missing or the
        // JSON is bad, this throws before LoadCatalogue assigns m_images, so the next call tries
        // again.
        return JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", file)), s_json);
    }

    private class Catalogue
    {
        public List<CategoryInfo> Categories;
        public List<ImageInfo> Images;
        public List<string> Embedded;
        public DailyPlan Daily;
        public List<BonusImageInfo> Bonus;
    }

    private class DailyPlan
    {
        public int Months;
        public int Is3DEvery;
    }
}
