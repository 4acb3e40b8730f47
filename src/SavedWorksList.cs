using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Serialization;

// The records of saved works (by picture id) and photos, with their deletions, kept in
// SavesPath/cloudInfo.swl in the same form as the cloud copy. Each work is SavesPath/<id>.dat.
public class SavedWorksList
{
    private const string ListFile = "cloudInfo.swl";

    private readonly CloudInfo m_info;

    public Action<ImageInfo> OnWorkDeleted;

    public SavedWorksList()
    {
        string path = AppPathsConfig.SavesPath + ListFile;
        m_info = (File.Exists(path) ? Serializer.LoadFromFile<CloudInfo>(path) : null) ?? new CloudInfo();
        m_info.m_dict = m_info.m_dict ?? new Dictionary<string, List<SavedWorkInfo>>();
        m_info.m_deleteDict = m_info.m_deleteDict ?? new Dictionary<string, List<SavedWorkInfo>>();
        m_info.m_photoList = m_info.m_photoList ?? new List<PhotoInfo>();
        m_info.m_photoDeleteList = m_info.m_photoDeleteList ?? new List<PhotoInfo>();
    }

    public Dictionary<string, List<SavedWorkInfo>> Dict
    {
        get { return m_info.m_dict; }
    }

    public Dictionary<string, List<SavedWorkInfo>> DeleteDict
    {
        get { return m_info.m_deleteDict; }
    }

    public List<PhotoInfo> PhotoList
    {
        get { return m_info.m_photoList; }
    }

    public List<PhotoInfo> DeletePhotoList
    {
        get { return m_info.m_photoDeleteList; }
    }

    public static string GetPathToSave(string saveId)
    {
        return AppPathsConfig.SavesPath + saveId + ".dat";
    }

    // A local change goes to the cloud too; a list just merged from the cloud (isFromCloud) stays here.
    public void Save(bool isFromCloud)
    {
        Serializer.SaveToFile(AppPathsConfig.SavesPath + ListFile, m_info);
        if (!isFromCloud && ICloudConnector.Instance != null)
        {
            ICloudConnector.Instance.SaveRecord(AppPathsConfig.SavesPath, ListFile);
        }
    }

    public void SavePhotos(bool isFromCloud)
    {
        Save(isFromCloud);
    }

    // Newest first.
    public List<SavedWorkInfo> GetSavedWorkInfos()
    {
        return Dict.Values.SelectMany(a => a).OrderByDescending(a => a.DateTime).ToList();
    }

    public List<PhotoInfo> GetPhotos()
    {
        return new List<PhotoInfo>(PhotoList);
    }

    public ISavedWorkData Load(string path)
    {
        return File.Exists(path) ? Serializer.LoadFromFile<ISavedWorkData>(path) : null;
    }

    public ISavedWorkData LoadById(string saveId, Action<ISavedWorkData> onLoaded = null)
    {
        ISavedWorkData data = Load(GetPathToSave(saveId));
        onLoaded.SafeInvoke(data);
        return data;
    }

    public bool CheckById(string saveId)
    {
        return LoadById(saveId) != null;
    }

    // The picture has a completed work.
    public bool CheckSaveOfImageId(string imageId)
    {
        return Works(imageId).Any(a => a.Completed);
    }

    public string LastSaveOfImageId(string imageId)
    {
        return Works(imageId).Where(a => !a.Completed).OrderByDescending(a => a.DateTime).Select(a => a.Id).FirstOrDefault();
    }

    public string LastSaveOfImageIdWithCompleted(string imageId)
    {
        return Works(imageId).OrderByDescending(a => a.DateTime).Select(a => a.Id).FirstOrDefault();
    }

    public int GetSavedImagesCount()
    {
        return Dict.Values.Sum(a => a.Count);
    }

    // How many of the pictures are completed.
    public int GetSavedImagesCountFromList(List<string> imageIds)
    {
        return imageIds.Count(CheckSaveOfImageId);
    }

    // Drops the records whose work file is gone.
    public void CheckSavedWorks()
    {
        foreach (string key in Dict.Keys.ToList())
        {
            Dict[key].RemoveAll(a => !File.Exists(GetPathToSave(a.Id)));
            if (Dict[key].Count == 0)
            {
                Dict.Remove(key);
            }
        }
        Save(false);
    }

    // Writes the work and records it under its picture, in place of an older record with the same id. A work in
    // progress or a photo's work goes to the cloud, remembered until the upload is done; a completed one is
    // made again from its picture on the other device.
    public void Add(SavedWorkData data)
    {
        Serializer.SaveToFile(GetPathToSave(data.Id), data);
        if ((!data.Completed || data.ImageInfo.IsPhoto) && ICloudConnector.Instance != null)
        {
            AppData.ChangeSavedWorkId = data.Id + ".dat";
            ICloudConnector.Instance.SaveRecord(AppPathsConfig.SavesPath, AppData.ChangeSavedWorkId, "Saves", true);
        }
        string imageId = data.ImageInfo.Id;
        if (!Dict.ContainsKey(imageId))
        {
            Dict[imageId] = new List<SavedWorkInfo>();
        }
        Dict[imageId].RemoveAll(a => a.Id == data.Id);
        Dict[imageId].Add(new SavedWorkInfo(data.Id, DateTime.Now, data.Completed, data.ImageInfo.IsPhoto, data.FilterId, data.ImageInfo.Is3D));
        Save(false);
    }

    public void Delete(string saveId)
    {
        ISavedWorkData data = LoadById(saveId);
        foreach (KeyValuePair<string, List<SavedWorkInfo>> pair in Dict.ToList())
        {
            SavedWorkInfo info = pair.Value.Find(a => a.Id == saveId);
            if (info == null)
            {
                continue;
            }
            pair.Value.Remove(info);
            if (pair.Value.Count == 0)
            {
                Dict.Remove(pair.Key);
            }
            if (!DeleteDict.ContainsKey(pair.Key))
            {
                DeleteDict[pair.Key] = new List<SavedWorkInfo>();
            }
            DeleteDict[pair.Key].Add(info);
        }
        File.Delete(GetPathToSave(saveId));
        File.Delete(GetPathToSave(saveId) + ".his");
        Save(false);
        if (data != null)
        {
            OnWorkDeleted.SafeInvoke(data.ImageInfo);
        }
    }

    // Removes the photo's works and keeps the photo.
    public void DeletePhotoSavedWork(string photoId)
    {
        foreach (SavedWorkInfo info in Works(photoId).ToList())
        {
            Delete(info.Id);
        }
    }

    public void DeletePhoto(string photoId)
    {
        DeletePhotoSavedWork(photoId);
        PhotoInfo photo = PhotoList.Find(a => a.Id == photoId);
        if (photo != null)
        {
            PhotoList.Remove(photo);
            DeletePhotoList.Add(photo);
        }
        File.Delete(AppPathsConfig.DownloadsPath + photoId + ".ast");
        SavePhotos(false);
    }

    private List<SavedWorkInfo> Works(string imageId)
    {
        List<SavedWorkInfo> works;
        return imageId != null && Dict.TryGetValue(imageId, out works) ? works : new List<SavedWorkInfo>();
    }
}
