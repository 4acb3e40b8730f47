using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ads;
using ArabicSupport;
using Assets.Scripts.Shared;
using I2.Loc;
using Serialization;
using UnityEngine;

#if UNITY_IOS
using UnityEngine.SocialPlatforms.GameCenter;
#endif


public class ICloudConnector : MonoBehaviour
{

    private CloudInfo m_cloudInfo = new CloudInfo();
    private Dictionary<string, List<SavedWorkInfo>> m_localDict = new Dictionary<string, List<SavedWorkInfo>>();
    private Dictionary<string, List<SavedWorkInfo>> m_cloudDict = new Dictionary<string, List<SavedWorkInfo>>();
    private Dictionary<string, List<SavedWorkInfo>> m_cloudDeleteDict = new Dictionary<string, List<SavedWorkInfo>>();
    private List<PhotoInfo> m_cloudPhotoList = new List<PhotoInfo>();
    private List<PhotoInfo> m_cloudDeleteList = new List<PhotoInfo>();
    private List<PhotoInfo> m_localPhotoList = new List<PhotoInfo>();

    private GooglePlayConnector gpConnector;

    public static ICloudConnector Instance { get; private set; }

    public bool IsSavesSynced { get; private set; }

    public bool IsPhotosSynced { get; private set; }

    public bool IsSettingsSynced { get; private set; }

    public Action<Dictionary<string, string>> OnGetSettings;

    public bool isGotSettings;
    private int m_pendingWorkDownloads;

    public void Awake()
    {
        Instance = this;
    }

    public void Init()
    {
        if (!AppData.IsDictionaryRewrited)
        {
            StartCoroutine(RewriteDictionary());
        }


        if (AppData.GPServiceEnable)
        {

            InitGP();
        }
    }

    public void InitGP(Action<bool> handler = null)
    {
        if(gpConnector == null)
        {
            gpConnector = new GooglePlayConnector();
        }
        gpConnector.Init(handler);
    }

    IEnumerator WaitForInternetAndSyncCoroutine()
    {

        while (!InternetConnection.IsAvailable)
        {
            yield return new WaitForSeconds(5);
        }

        while (!AppData.IsDictionaryRewrited)
            yield return null;

        debugString = "try to get dict";


        GetSettingsFromCloud(AppPathsConfig.SavesPath, "settings.sav");

        GetCloudInfo(AppPathsConfig.SavesPath, "cloudInfo.swl");
    }

    public void SaveRecord(string shortPath, string fileName, string type = "Saves", bool isWork = false)
    {
        if (gpConnector != null && AppData.GPServiceEnable && Social.localUser.authenticated && !fileName.Contains(".his"))
        {
            gpConnector.Save(new RequestInfo(shortPath, fileName, true, isWork));

        }

    }

    IEnumerator SaveRecordCoroutine(string fullPath, string name, string type)
    {
        yield return new WaitForSeconds(3);

        if (!Directory.Exists("VirtualCloud"))
        {
            Directory.CreateDirectory("VirtualCloud");
        }

        File.Copy(fullPath, "VirtualCloud/" + name, true);
    }

    public void DeleteRecord(string name)
    {

    }

    public void GetAllRecords(string folderPath)
    {

    }

    public void GetDictFromCloud(string path, string fileName, string type)
    {

    }

    public void GetCloudInfo(string path, string fileName)
    {

    }

    public void GetOneRecordFromCloud(string shortPath, string fileName, bool isLast)
    {

        if (gpConnector != null && AppData.GPServiceEnable && Social.localUser.authenticated && !fileName.Contains(".his"))
        {
            gpConnector.Read(new RequestInfo(shortPath, fileName, false));
        }


    }

    IEnumerator GetOneRecordFromCloudCoroutine(string shortPath, string fileName, bool isLast)
    {

        if (fileName.Contains(".ast"))
            yield return new WaitForSeconds(1);
        yield return new WaitForSeconds(0.5f);


        if (File.Exists("VirtualCloud/" + fileName))
        {
            File.Copy("VirtualCloud/" + fileName, shortPath + fileName, true);
            FinishDownload(fileName);
        }
    }


    public void GetSettingsFromCloud(string path, string fileName)
    {
    }


    public IEnumerator RewriteDictionary()
    {
        while (!DataManager.Instance.ImagesInfoExists)
            yield return null;

        m_localDict = MainManager.Instance.SavedWorksList.Dict;

        foreach (string key in m_localDict.Keys)
        {
            List<SavedWorkInfo> works = new List<SavedWorkInfo>();
            m_localDict.TryGetValue(key, out works);
            ImageInfo imageInfo = DataManager.Instance.GetAnyImageInfo(key);

            if (works != null)
            {
                for (int i = 0; i < works.Count; i++)
                {
                    if (imageInfo != null)
                    {
                        works[i].Is3D = imageInfo.Is3D;
                        works[i].IsPhoto = imageInfo.IsPhoto;
                    }
                    else
                    {
                        works[i].IsPhoto = true;
                        works[i].Is3D = false;
                    }
                }
            }
        }

        AppData.IsDictionaryRewrited = true;

        MainManager.Instance.SavedWorksList.Save(false);
    }

    public void CheckExistFiles()
    {
        try
        {
            if (m_cloudDict == null)
            {
                return;
            }
            if (IsSavesSynced)
            {
                List<SavedWorkInfo> localList = MainManager.Instance.SavedWorksList.GetSavedWorkInfos();
                List<SavedWorkInfo> cloudList = m_cloudDict.SelectMany(a => a.Value).OrderByDescending(b => b.DateTime).ToList();

                foreach (string key in m_localDict.Keys.ToList())
                {
                    foreach (SavedWorkInfo localInfo in m_localDict[key].ToList())
                    {
                        SavedWorkInfo localWork = localList.FirstOrDefault(a => a.Id == localInfo.Id);
                        SavedWorkInfo cloudWork = cloudList.FirstOrDefault(a => a.Id == localInfo.Id);

                        bool hasNewWork = false;

                        if (!localInfo.Completed || localInfo.IsPhoto)
                        {
                            if (!File.Exists(AppPathsConfig.SavesPath + localInfo.Id + extDat) || (localWork != null && cloudWork != null && cloudWork.DateTime > localWork.DateTime))
                            {
                                if (localWork != null && cloudWork != null)
                                    localWork.DateTime = cloudWork.DateTime;
                                GetOneRecordFromCloud(AppPathsConfig.SavesPath, localInfo.Id + extDat, true);
                                hasNewWork = true;
                            }
                        }

                        if (!localInfo.Is3D)
                        {
                            if (!localInfo.Completed || localInfo.IsPhoto)
                            {
                                if (!File.Exists(AppPathsConfig.SavesPath + localInfo.Id + extHis) || (localWork != null && cloudWork != null && hasNewWork))
                                {
                                    GetOneRecordFromCloud(AppPathsConfig.SavesPath, localInfo.Id + extHis, true);
                                }
                            }
                        }


                        if (localInfo.Completed && !MainManager.Instance.SavedWorksList.CheckById(localInfo.Id))
                        {
                            GenerateCompletedWork(localInfo, key);
                        }
                    }
                }

            }


            if (IsPhotosSynced)
            {
                List<PhotoInfo> localList = MainManager.Instance.SavedWorksList.PhotoList;
                debugString = "local lisr count " + localList.Count;
                foreach (PhotoInfo info in localList)
                {
                    debugString = "local lisy " + info.Id;
                    if (info.Id != string.Empty && !File.Exists(AppPathsConfig.DownloadsPath + info.Id + ".ast"))
                        GetOneRecordFromCloud(AppPathsConfig.DownloadsPath, info.Id + ".ast", true);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }



    }


    public void FileInCloudNotFound(string fileName)
    {

        MainMenu menu = FindObjectOfType<MainMenu>();
        if (fileName.Contains(extDat))
        {
            string correctId = fileName.Replace(extDat, string.Empty);
            SavedWorkInfo toDelete;

            foreach (List<SavedWorkInfo> works in m_localDict.Values)
            {
                toDelete = works.Find(x => x.Id == correctId);
                if (toDelete != null)
                {
                    works.Remove(toDelete);

                    if (menu != null)
                    {
                        menu.MyWorksViewReinit();
                    }
                }

            }
        }
        else
        { 

            string correctId = fileName.Replace(".ast", string.Empty);
            PhotoInfo toDelete;

            List<PhotoInfo> photos = MainManager.Instance.SavedWorksList.PhotoList;
        
            toDelete = photos.Find(x => x.Id == correctId);
            if (toDelete != null)
            {
                photos.Remove(toDelete);

                List<SavedWorkInfo> works = null;
                m_localDict.TryGetValue(correctId, out works);
                if (works != null)
                {
                    foreach (SavedWorkInfo work in works)
                    {
                        if (File.Exists(AppPathsConfig.SavesPath + work.Id + extDat))
                            File.Delete(AppPathsConfig.SavesPath + work.Id + extDat);
                        if (File.Exists(AppPathsConfig.SavesPath + work.Id + extHis))
                            File.Delete(AppPathsConfig.SavesPath + work.Id + extHis);
                    }
                    m_localDict.Remove(correctId);
                }

                    if (menu != null)
                    {
                        menu.MyWorksViewReinit();
                    }
                
            }

        }
    }


    public void OnRecordSaved(string id)
    {
        AnalyticsManager.Instance.Backup_pictureSaved();
        AppData.ChangeSavedWorkId = String.Empty;
        if (id.EndsWith(".ast"))
            PhotoUpdated(id.Replace(".ast", string.Empty));
        else
            SaveWorkUpdated(id.Replace(extDat, string.Empty));
        MainManager.Instance.SavedWorksList.Save(/*isFromCloud*/true);
    }


    public void UploadLostFile()
    {

        if (AppData.ChangeSavedWorkId == String.Empty)
        {
            return;
        }

        if (AppData.ChangeSavedWorkId.Contains(".ast"))
        {
            SaveRecord(AppPathsConfig.DownloadsPath, AppData.ChangeSavedWorkId, "Photos");
        }
        else
        {
            SaveRecord(AppPathsConfig.SavesPath, AppData.ChangeSavedWorkId, "Saves");
        }
    }


    public void CheckSettings(string path)
    {
        if (path != "empty")
        {
            Dictionary<string, string> cloudSettings = Serializer.LoadFromFile<Dictionary<string, string>>(path);

            if (cloudSettings == null)
            {
                IsSettingsSynced = true;
                return;
            }

            foreach (var cloudSetting in cloudSettings)
            {
                 DebugLogger.Log($"InsertLocalImages AppData.LocalSettings cloudSettings = {cloudSetting.Key}");
            }



            AppData.LocalSettings = cloudSettings;

            if (!AppData.LocalSettings.ContainsKey("dateOnFirstLauch"))
                AppData.LocalSettings.Add("dateOnFirstLauch", AppData.DateOnFirstLauch.ToString());

            string openedBonusesList = string.Empty;


            cloudSettings.TryGetValue("openedBonuses", out openedBonusesList);

            if (!string.IsNullOrEmpty(openedBonusesList))
            {
                List<string> openedBonusesFromCloud = openedBonusesList.Split('\n').ToList();
                List<string> localOpenedBonuses = AppData.OpenedBonuses;
                IEnumerable<string> sumOfBonuses = openedBonusesFromCloud.Union(localOpenedBonuses);
                AppData.OpenedBonuses = sumOfBonuses.ToList();
            }

            openedBonusesList = string.Empty;
            cloudSettings.TryGetValue("openedBonusPictures", out openedBonusesList);

            if (!string.IsNullOrEmpty(openedBonusesList))
            {
                List<string> openedBonusesFromCloud = openedBonusesList.Split('\n').ToList();
                List<string> localOpenedBonuses = AppData.OpenedBonusPictures;
                IEnumerable<string> sumOfBonuses = localOpenedBonuses.Union(openedBonusesFromCloud);
                AppData.OpenedBonusPictures = sumOfBonuses.ToList();
            }

            IsSettingsSynced = true;

            string noAdsSetting = string.Empty;

            AppData.LocalSettings.TryGetValue("hasSaleSubcription", out noAdsSetting);

            if (noAdsSetting == "1" && AppData.SessionId <= 1)
            {
                IAPWrapper.Instance.RestorePurchases((success) =>
                {
                    if (!success)
                    {
                        AppData.NoAds = false;
                    }
                });
            }

            DebugLogger.Log("InsertLocalImages AppData.SetPrefsFromSettings");


            AppData.SetPrefsFromSettings();




            SystemExtends.SafeInvoke(OnGetSettings, cloudSettings);

        }

        SaveRecord(AppPathsConfig.SavesPath, "settings.sav");
        IsSettingsSynced = true;
        isGotSettings = true;
    }


    void OnApplicationPause(bool pauseStatus)
    {
        if (gpConnector != null)
            gpConnector.ApplicationBackground(pauseStatus);
    }
    


    public void CheckCloudInfo(string path)
    {
        debugProgress = "SYNC WORKS START";

        MainManager.Instance.SavedWorksList.GetPhotos();
        m_localPhotoList = MainManager.Instance.SavedWorksList.PhotoList;
        m_localDict = MainManager.Instance.SavedWorksList.Dict;

        if (path != "empty")
        {
            m_cloudInfo = Serializer.LoadFromFile<CloudInfo>(path);

            if (m_cloudInfo == null)
            {
                FillEmptyCloud();
                IsSavesSynced = true;
                IsPhotosSynced = true;
                MainManager.Instance.SavedWorksList.CheckSavedWorks();
                return;
            }

            m_cloudDict = m_cloudInfo.m_dict;
            m_cloudDeleteDict = m_cloudInfo.m_deleteDict;
            m_cloudPhotoList = m_cloudInfo.m_photoList;
            m_cloudDeleteList = m_cloudInfo.m_photoDeleteList;

            CheckSaves();

            CheckPhotos();

        }
        else
        {
            FillEmptyCloud();
        }


        MainManager.Instance.SavedWorksList.SavePhotos(/*isFromCloud*/ false);

    }

    private void FillEmptyCloud()
    {
        foreach (PhotoInfo info in m_localPhotoList)
        {
            if (info.Id != string.Empty)
                SaveRecord(AppPathsConfig.DownloadsPath, info.Id + ".ast", "Photos", true);
        }

        IsPhotosSynced = true;
        UploadLocalToCloudAll();
    }






    private void AddToDeleteDict()
    {
        Dictionary<string, List<SavedWorkInfo>> deleteDict = MainManager.Instance.SavedWorksList.DeleteDict;

        foreach (string key in deleteDict.Keys)
        {
            List<SavedWorkInfo> deletedWorks;
            deleteDict.TryGetValue(key, out deletedWorks);

            if (deletedWorks != null)
            {
                if (!m_cloudDeleteDict.ContainsKey(key))
                {
                    m_cloudDeleteDict.Add(key, deletedWorks);
                }
                else
                {
                    List<SavedWorkInfo> cloudDeletedWorks;
                    m_cloudDeleteDict.TryGetValue(key, out cloudDeletedWorks);

                    if (cloudDeletedWorks != null)
                    {
                        foreach (SavedWorkInfo item in deletedWorks)
                        {
                            if (!cloudDeletedWorks.Exists(x => item.Id == x.Id))
                            {
                                cloudDeletedWorks.Add(item);
                            }
                        }
                    }
                }
            }



        }
    }

    private void AddToDeletePhotoList()
    {
        List<PhotoInfo> deleteList = MainManager.Instance.SavedWorksList.DeletePhotoList;

        foreach (PhotoInfo item in deleteList)
        {
            if (item != null && !m_cloudDeleteList.Exists(x => x != null && x.Id == item.Id))
            {
                m_cloudDeleteList.Add(item);
            }
        }

    }

    private void CheckSaves()
    {
        AddToDeleteDict();

        foreach (string key in m_cloudDeleteDict.Keys)
        {
            debugString2 = "foreach key " + key;
            List<SavedWorkInfo> cloudDeletedWorks = new List<SavedWorkInfo>();
            m_cloudDeleteDict.TryGetValue(key, out cloudDeletedWorks);

            foreach (SavedWorkInfo info in cloudDeletedWorks)
            {
                List<SavedWorkInfo> localWorks = new List<SavedWorkInfo>();
                m_localDict.TryGetValue(key, out localWorks);

                List<SavedWorkInfo> cloudWorks = new List<SavedWorkInfo>();
                m_cloudDict.TryGetValue(key, out cloudWorks);

                if (localWorks != null)
                {
                    if (localWorks.Exists(x => x != null && x.Id == info.Id))
                        MainManager.Instance.SavedWorksList.Delete(info.Id);
                }

                if (cloudWorks != null)
                {
                    if (cloudWorks.Exists(x => x != null && x.Id == info.Id))
                    {
                        SavedWorkInfo itemForRemove = cloudWorks.Find(x => x.Id == info.Id);
                        cloudWorks.Remove(itemForRemove);

                    }
                }
            }
        }

        UploadLocalToCloud();

        if (m_cloudDict.Count < m_localDict.Count)
        {
            IsSavesSynced = true;
            MainManager.Instance.SavedWorksList.CheckSavedWorks();
        }

        AnalyticsManager.Instance.Backup_restore();

        DownloadCloudToLocal();
    }

    private void CheckPhotos()
    {
        AddToDeletePhotoList();

        foreach (PhotoInfo item in m_cloudDeleteList)
        {
            if (m_localPhotoList.Exists(x => x.Id == item.Id))
            {
                MainManager.Instance.SavedWorksList.DeletePhoto(item.Id);
            }

            if (m_cloudPhotoList.Exists(x => x.Id == item.Id))
            {
                PhotoInfo photo = m_cloudPhotoList.Find(x => x.Id == item.Id);
                m_cloudPhotoList.Remove(photo);
            }
        }




        foreach (PhotoInfo item in m_localPhotoList)
        {
            if (!m_cloudPhotoList.Exists(x => x.Id == item.Id) && item.Id != string.Empty)
            {
                SaveRecord(AppPathsConfig.DownloadsPath, item.Id + ".ast", "Photos", true);
            }
        }

        foreach (PhotoInfo item in m_cloudPhotoList)
        {
            if (!m_localPhotoList.Exists(x => x.Id == item.Id))
            {
                MainManager.Instance.SavedWorksList.PhotoList.Add(item);
                GetOneRecordFromCloud(AppPathsConfig.DownloadsPath, item.Id + ".ast", true);
            }
        }
        IsPhotosSynced = true;
    }

    IEnumerator CheckSettingsCoroutine(string message)
    {

        Dictionary<string, string> settings = new Dictionary<string, string>();

        settings.Add("f", "item");


        SystemExtends.SafeInvoke(OnGetSettings, settings);

        yield return new WaitForSeconds(1);
    }

    private void UploadLocalToCloud()
    {
        List<SavedWorkInfo> localList = MainManager.Instance.SavedWorksList.GetSavedWorkInfos();
        List<SavedWorkInfo> cloudList = m_cloudDict.SelectMany(a => a.Value).OrderByDescending(b => b.DateTime).ToList();
        for (int i = 0; i < localList.Count; i++)
        {

            SavedWorkInfo localWork = localList.FirstOrDefault(a => a.Id == localList[i].Id);
            SavedWorkInfo cloudWork = cloudList.FirstOrDefault(a => a.Id == localList[i].Id);



            if (cloudWork == null || (cloudWork != null && localWork != null && (cloudWork.DateTime < localWork.DateTime || !localWork.IsCloudUpdated)))
            {
                
                if (!localWork.Completed || localWork.IsPhoto)
                {
                    if (File.Exists(AppPathsConfig.SavesPath + localWork.Id + extDat))
                        SaveRecord(AppPathsConfig.SavesPath, localWork.Id + extDat, "Saves", true);
                }

                if (!localWork.Completed || localWork.IsPhoto)
                {
                    if (File.Exists(AppPathsConfig.SavesPath + localWork.Id + extHis))
                        SaveRecord(AppPathsConfig.SavesPath, localWork.Id + extHis, "Saves", false);

                }

            }
        }
    }


    public void GenerateCompletedWork(SavedWorkInfo element, string key)
    {
        StartCoroutine(GenerateCompletedWorkCoroutine(element, key));
    }

    IEnumerator GenerateCompletedWorkCoroutine(SavedWorkInfo element, string key)
    {

        while (!DataManager.Instance.ImagesInfoExists)
            yield return null;


        ImageInfo imageInfo = DataManager.Instance.GetAnyImageInfo(key);

        if (imageInfo == null)
        {
            List<SavedWorkInfo> works = new List<SavedWorkInfo>();
            m_localDict.TryGetValue(key, out works);
            if (works != null)
            {
                if (m_localDict[key].Count == 1)
                {
                    m_localDict.Remove(key);
                }



                else
                    m_localDict[key].Remove(element);
            }
        }
        else
        {
            DataManager.Instance.GetImageAsset(imageInfo, (loaded, id, texture) =>
            {
                if (texture == null)
                {
                    List<SavedWorkInfo> works = new List<SavedWorkInfo>();
                    m_localDict.TryGetValue(key, out works);
                    if (works != null)
                    {
                        if (m_localDict[key].Count == 1)
                        {
                            m_localDict.Remove(key);
                        }
                        else
                            m_localDict[key].Remove(element);
                    }

                    return;
                }
                byte[] preview = texture.EncodeToPNG();
                SavedWorkData savedWorkData = new SavedWorkData(element.Id);
                savedWorkData.Init(imageInfo, preview, 4, true);

                if (element.Is3D)
                {
                    SavedWorkData3D savedWorkData3D = new SavedWorkData3D(element.Id);
                    savedWorkData3D.SetFile(element.Id);
                    savedWorkData3D.Init(imageInfo, preview, 4, true);
                    Serializer.SaveToFile(AppPathsConfig.SavesPath + element.Id + extDat, savedWorkData3D);
                }
                else

                {
                    savedWorkData.SetFile(element.Id);
                    if (savedWorkData.FilterId == 0)
                        savedWorkData.FilterId = element.FilterId;
                    Serializer.SaveToFile(AppPathsConfig.SavesPath + element.Id + extDat, savedWorkData);
                }
            });
        }
    }

    private string debugString;
    public string debugString2;

    bool finished;
    private int fCount;
    private int requestedWorkDownloads;
    private string debugProgress;

    private void DownloadCloudToLocal()
    {

        debugProgress = "SYNCING";
        List<string> listToSync = new List<string>();
        List<string> unlockedImages = new List<string>();
        unlockedImages.AddRange(AppData.UnlockedImages);

        List<SavedWorkInfo> localList = MainManager.Instance.SavedWorksList.GetSavedWorkInfos();
        List<SavedWorkInfo> cloudList = m_cloudDict.SelectMany(a => a.Value).OrderByDescending(b => b.DateTime).ToList();

        foreach (string key in m_cloudDict.Keys)
        {
            List<SavedWorkInfo> cloudWorks = new List<SavedWorkInfo>();
            m_cloudDict.TryGetValue(key, out cloudWorks);
            List<SavedWorkInfo> localWorks = new List<SavedWorkInfo>();
            m_localDict.TryGetValue(key, out localWorks);

            if (!unlockedImages.Contains(key))
                unlockedImages.Add(key);

            if (cloudWorks != null)
            {

                foreach (SavedWorkInfo info in cloudWorks)
                {

                    SavedWorkInfo localWork = localList.FirstOrDefault(a => a.Id == info.Id);
                    SavedWorkInfo cloudWork = cloudList.FirstOrDefault(a => a.Id == info.Id);
                    
                    if (localWorks == null || (localWorks != null && (!localWorks.Exists(x => x.Id == info.Id) || (localWork != null && cloudWork != null && cloudWork.DateTime > localWork.DateTime)|| !MainManager.Instance.SavedWorksList.CheckById(info.Id))))
                    {


                        if (m_localDict.ContainsKey(key))
                        {
                            SavedWorkInfo local = m_localDict[key].Find(x => x.Id == info.Id);
                            if (local != null)
                            {
                                m_localDict[key][m_localDict[key].IndexOf(local)] = info;
                            }
                            else
                            {
                                m_localDict[key].Add(info);
                            }
                        }
                        else
                        {
                            m_localDict.Add(key, new List<SavedWorkInfo>());
                            m_localDict[key].Add(info);


                        }

                        if (!info.Completed || info.IsPhoto)
                        {
                            listToSync.Add(info.Id + extDat);
                            if (!info.Is3D)
                                listToSync.Add(info.Id + extHis);
                        }
                        else
                        {
                            GenerateCompletedWork(info, key);
                        }
                    }
                }
            }
        }

        m_pendingWorkDownloads = 0;
        for (int i = 0; i < listToSync.Count; i++)
        {
            if (!listToSync[i].Contains(".his"))
                m_pendingWorkDownloads++;
            GetOneRecordFromCloud(AppPathsConfig.SavesPath, listToSync[i], true);
        }

        requestedWorkDownloads = m_pendingWorkDownloads;

        AppData.UnlockedImages = unlockedImages;

        IsSavesSynced = true;

        var mainMenu = FindObjectOfType<MainMenu>();
        if (mainMenu != null)
        {
            mainMenu.MyWorksViewReinit();
            mainMenu.UpdateLibraryWorksList();
        }
    }

    private void UploadLocalToCloudAll()
    {

        foreach (string key in m_localDict.Keys)
        {
            List<SavedWorkInfo> localWorks = new List<SavedWorkInfo>();
            m_localDict.TryGetValue(key, out localWorks);

            foreach (SavedWorkInfo localInfo in localWorks)
            {

                if (!localInfo.Completed || localInfo.IsPhoto)
                {
                    if (File.Exists(AppPathsConfig.SavesPath + localInfo.Id + extDat))
                        SaveRecord(AppPathsConfig.SavesPath, localInfo.Id + extDat, "Saves", true);
                }

                if (!localInfo.Completed || localInfo.IsPhoto)
                {
                    if (File.Exists(AppPathsConfig.SavesPath + localInfo.Id + extHis))
                        SaveRecord(AppPathsConfig.SavesPath, localInfo.Id + extHis, "Saves", false);

                }
            }
        }

        IsSavesSynced = true;
        
        MainManager.Instance.SavedWorksList.CheckSavedWorks();
    }

    public void SaveWorkUpdated(string saveId)
    {

        List<SavedWorkInfo> works = m_localDict.Values.FirstOrDefault(x => x.Exists(y => y.Id == saveId));
        if (works != null)
        {
            SavedWorkInfo saveInfo = works.FirstOrDefault(z => z.Id == saveId);

            if (saveInfo != null)
            {
                saveInfo.IsCloudUpdated = true;
            }

        }

    }

    public void PhotoUpdated(string photoId)
    {
       
            PhotoInfo photo = m_localPhotoList.FirstOrDefault(z => z.Id == photoId);
            if(photo != null)
            photo.IsCloudUpdated = true;

    }


    public void FinishDownload(string fileName)
    {
        if (fileName == null)
        {
            return;
        }

        MainMenu mainMenu = null;

        if (WindowManager.Instance != null)
        {

            mainMenu = WindowManager.Instance.GetMainMenu();
        }

        if(fileName.Contains(extDat))
        {

            m_pendingWorkDownloads--;

            if (m_pendingWorkDownloads <= 0)
            {




                MainManager.Instance.SavedWorksList.CheckSavedWorks();

                if (mainMenu != null && !finished)
                { 
                    finished = true;
                    mainMenu.MyWorksViewReinit();

                }

            }


            if (fileName.EndsWith(extDat))
            {
                string id = fileName.Replace(extDat, string.Empty);
                SaveWorkUpdated(id);
                ISavedWorkData data = MainManager.Instance.SavedWorksList.LoadById(id);


                if (mainMenu != null && data != null)
                {
                    mainMenu.UpdateSavedWork(data.Id, id);
                }

                MainManager.Instance.SavedWorksList.Save(/*isFromCloud*/true);
            }



        }

        if(fileName.EndsWith(".ast"))
        {
            string id = fileName.Replace(".ast", string.Empty);

            PhotoUpdated(id);

            string saveid = MainManager.Instance.SavedWorksList.LastSaveOfImageId(id);

            if (mainMenu != null && saveid != null)
            {
                mainMenu.UpdateSavedWork(id, saveid);
            }

            MainManager.Instance.SavedWorksList.SavePhotos(/*isFromCloud*/ true);
        }
    }

    public void DeleteAllRecords() {}

    private string extDat = ".dat";
    private string extHis = ".dat.his";

}
