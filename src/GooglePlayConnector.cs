/*
 * Keeps Google Play saved-game uploads and downloads in one queue and opens a single cloud file at
 * a time. Save and Read add a request to requestsList, and they start an open only when the list
 * was empty. SaveGameOpened removes the matching request, either commits the local bytes or starts
 * a binary read, and then opens the new head, so the chain keeps itself going. Binary reads wait
 * in readRequests until ReadSave sends the data to ICloudConnector according to the file name.
 * ApplicationBackground moves pending requests into lostRequests on pause and puts them back on
 * resume.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine;
using System.IO;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public class GooglePlayConnector
{
    public bool IsSavesSynced { get; private set; }
    public bool IsPhotosSynced { get; private set; }
    public bool IsSettingsSynced { get; private set; }

    public string debugString = string.Empty;
    public string debugString2 = string.Empty;
    public string debugString3 = string.Empty;
    public string debugString4 = string.Empty;

    /// <summary>
    /// Name of the cloud info file. ReadSave passes its contents to ICloudConnector.CheckCloudInfo,
    /// and finishing that read hides the updating icon.
    /// </summary>
    private string cloudInfoName = "cloudInfo.swl";

    /// <summary>
    /// Reads whose ReadBinaryData call is still running. ReadSave dequeues one entry per callback,
    /// so results are matched to requests only by the order of the calls.
    /// </summary>
    private Queue<RequestInfo> readRequests = new Queue<RequestInfo>();
    /// <summary>
    /// Pending opens in arrival order. The head is the file currently being opened, and a non-empty
    /// list means an open chain is running.
    /// </summary>
    private List<RequestInfo> requestsList = new List<RequestInfo>();
    private List<RequestInfo> readRequestsList = new List<RequestInfo>();
    /// <summary>
    /// Requests set aside by ApplicationBackground while the app is paused, with duplicates skipped
    /// by file name and direction.
    /// </summary>
    private Queue<RequestInfo> lostRequests = new Queue<RequestInfo>();

    RequestInfo lastRequest;
    private bool isTryingToOpen = false;

    /// <summary>
    /// The handler is invoked only after an Authenticate attempt; when the user is already signed
    /// in, OnAuth runs and the handler is not called.
    /// </summary>
    public void Init(Action<bool> handler = null)
    {
        if(Social.localUser.authenticated)
        {
            OnAuth();
        }
        else
        {
            var config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();

            debugString = "try to auth";

            Social.localUser.Authenticate(success =>
            {
                if (success)
                {
                    // AppData.GPServiceAuth makes the analytics event fire on the first success
                    // only, and failures are reported only until a first success is recorded.
                    if (!AppData.GPServiceAuth)
                    {
                        AppData.GPServiceAuth = true;
                        AnalyticsManager.Instance.Backup_permission_action(true);
                    }

                    OnAuth();
                }
                else
                {
                    if (!AppData.GPServiceAuth)
                    {
                        AnalyticsManager.Instance.Backup_permission_action(false);
                    }

                    debugString = " not äuth";
                }

                if (handler != null)
                    handler.SafeInvoke(success);
            });
        }
    }

    public void OnAuth()
    {
        MainMenu menu = GameObject.FindObjectOfType<MainMenu>();

        if (menu != null) {
            menu.SetActiveUpdatingImage(true);
        }

        debugString = "auth";

        // settings.sav is queued before the cloud info file, so it is opened and read first; the
        // icon shown above is hidden when the cloud info read completes or any read fails.
        Read(new RequestInfo(AppPathsConfig.SavesPath, "settings.sav", false));
        Read(new RequestInfo(AppPathsConfig.SavesPath, cloudInfoName, false));
        ICloudConnector.Instance.UploadLostFile();
    }

    public void Save(RequestInfo requestInfo)
    {
        debugString = "save";
        requestInfo.isSaving = true;

        bool canAdd = true;

        // A second save for a file that is already queued for saving is dropped, since the commit
        // reads the local file only when it runs and so uploads the latest bytes anyway.
        foreach (var request in requestsList)
        {
            if (request.fileName == requestInfo.fileName && request.isSaving)
            {
                canAdd = false;
            }
        }

        if (canAdd)
        {
            requestsList.Add(requestInfo);
            // Only a request that finds the list empty starts an open. Later requests are opened
            // by SaveGameOpened when the ones before them finish.
            if (requestsList.Count == 1)
            {
                OpenSave(requestInfo.fileName);
            }
        }
    }

    public void Read(RequestInfo requestInfo)
    {
        bool canAdd = true;

        foreach (var request in requestsList)
        {
            // Only a pending read of the same name blocks this one, so one save and one read of a
            // file can be queued together.
            if (request.fileName == requestInfo.fileName && !request.isSaving
                )
            {
                canAdd = false;
            }
        }

        if (canAdd)
        {
            requestInfo.isSaving = false;
            requestsList.Add(requestInfo);
            if (requestsList.Count == 1)
            {
                OpenSave(requestInfo.fileName);
            }
        }
    }

    public void OpenSave(string fileName)
    {
        // When the user is not signed in, nothing is opened and the request stays at the head
        // until a later OpenSave call.
        if (Social.localUser.authenticated)
        {
            debugString = "try to open " + fileName;

            ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(fileName,
                          DataSource.ReadNetworkOnly,
                          ConflictResolutionStrategy.UseMostRecentlySaved,
                          SaveGameOpened);
            isTryingToOpen = true;
        }
    }

    public void UpdateDebug()
    {
        debugString2 = "requests count " + requestsList.Count + "read req count " + readRequests.Count;
    }

    /// <summary>
    /// Each side's bytes are treated as an ASCII integer and the larger one wins; for example "12"
    /// against "7" keeps original. A side with null data loses to the other.
    /// </summary>
    private void HandleConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData,
      ISavedGameMetadata unmerged, byte[] unmergedData)
    {
        if (originalData == null)
        {
            resolver.ChooseMetadata(unmerged);
        }
        else if (unmergedData == null)
        {
            resolver.ChooseMetadata(original);
        }
        else
        {

            string originalStr = Encoding.ASCII.GetString(originalData);
            string unmergedStr = Encoding.ASCII.GetString(unmergedData);

            // int.Parse throws when either side's text is not an integer.
            int origValue = int.Parse(originalStr);
            int unmergedValue = int.Parse(unmergedStr);

            if (origValue > unmergedValue)
            {
                resolver.ChooseMetadata(original);
                return;
            }
            if (unmergedValue > origValue)
            {
                resolver.ChooseMetadata(unmerged);
                return;
            }

            // On a tie the original metadata is kept.
            resolver.ChooseMetadata(original);
        }
    }

    public void SaveGameOpened(SavedGameRequestStatus status, ISavedGameMetadata meta)
    {
        debugString = "try to open opened " + status.ToString();
        isTryingToOpen = false;

        if (requestsList.Count == 0) return;

        // With no metadata nothing is removed and the same head is opened again.
        if (meta == null)
        {
            if (requestsList.Count > 0) OpenSave(requestsList[0].fileName);
            return;
        }

        // Find returns the first match, so when a save and a read of one file are both queued, the
        // earlier request is taken.
        var request = requestsList.Find(x => x.fileName == meta.Filename);
        if (request == null)
        {
            if (requestsList.Count > 0) OpenSave(requestsList[0].fileName);
            return;
        }

        requestsList.Remove(request);

        if (request.isSaving)
        {
            if (status == SavedGameRequestStatus.Success)
            {
                try
                {
                    // The local source is shortPath followed by fileName; the two strings are
                    // joined with no separator.
                    FileStream stream = File.Open(request.shortPath + request.fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);

                    byte[] savedData = new byte[stream.Length];

                    stream.Read(savedData, 0, savedData.Length);
                    stream.Close();

                    debugString = "opened read bytes to save";

                    // An empty local file is not committed and gets no UpdateSave callback.
                    if (savedData.Length > 0)
                    {
                        // сохраняем
                        var updateDescription = new SavedGameMetadataUpdate.Builder().Build();
                        ((PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate(meta, updateDescription, savedData, (updated, updatedMeta) => UpdateSave(updated, updatedMeta, request.isWork));
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }
            }
        }
        else
        {



            if (status == SavedGameRequestStatus.Success)
            {


                // The request is queued before the read starts so that ReadSave has an entry to
                // dequeue when its callback arrives.
                readRequests.Enqueue(request);
                ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(meta, ReadSave);
            }
        }

        // A request with a failed status is dropped without a retry, and the chain moves on to the
        // next head.
        if (requestsList.Count > 0) OpenSave(requestsList[0].fileName);
    }

    public void ApplicationBackground(bool isPause)
    {
        // On resume, a signed-out user with the service enabled is authenticated again; Init's
        // OnAuth then queues the startup reads.
        if(!isPause && AppData.GPServiceEnable
            &&!Social.localUser.authenticated)
        {
            Init();
        }

        // While ICloudConnector reports saves as not synced, pending requests are neither moved
        // aside on pause nor restored on resume.
        if (!ICloudConnector.Instance.IsSavesSynced)
            return;

        debugString = "on pause";

        if (isPause)
        {
            foreach (var request in requestsList)
            {

                bool canAdd = true;

                // Both operands are bools, so & gives the same result as && here; a request is
                // parked only if no parked one has the same name and direction.
                foreach (var lostRequest in lostRequests)
                {
                    if (lostRequest.fileName == request.fileName
                        & lostRequest.isSaving == request.isSaving)
                        canAdd = false;
                }

                if (canAdd)
                    lostRequests.Enqueue(request);
            }

            // Clearing the list makes the next Save or Read start a fresh chain, even when an open
            // callback is still due.
            requestsList.Clear();
 
            lastRequest = null;
        }
        else
        {
            // сразу вытаскиваем все и выполняем.

            foreach (var lostRequest in lostRequests)
            {
                // Parked requests are appended after anything queued since the pause, and the head
                // is then opened.
                requestsList.Add(lostRequest);
            }

            lostRequests.Clear();

            if (requestsList.Count > 0)
            {
                OpenSave(requestsList[0].fileName);
            }
        }
    }


    public IEnumerator ResendRequests()
    {
        // The coroutine only waits until no open is in progress and sends nothing itself.
        yield return new WaitUntil(() => !isTryingToOpen);
    }

    void ReadSave (SavedGameRequestStatus status, byte[] data)
    {
        debugString = status.ToString();

        // The entry is dequeued before the status is checked, so failed reads still use up their
        // entry. Dequeue throws if the queue is empty.
        RequestInfo info = readRequests.Dequeue();

        if (status == SavedGameRequestStatus.Success)
        {
            debugString = "try to read";

            if (info == null)
            {
                DisableUpdatingIcon();
                return;
            }

            string fileName = info.fileName;

            if (fileName == cloudInfoName)
            {
                debugString = fileName;

                if (data != null && data.Length > 0)
                {
                    // The cloud copy gets a "cloud" suffix so that it is written beside the local
                    // file without replacing it; "empty" is passed when there is no data.
                    File.WriteAllBytes(AppPathsConfig.SavesPath + fileName + "cloud", data);
                    ICloudConnector.Instance.CheckCloudInfo(AppPathsConfig.SavesPath + fileName + "cloud");
                }
                else
                {
                    ICloudConnector.Instance.CheckCloudInfo("empty");
                }

                DisableUpdatingIcon();
            }
            else if (fileName == "settings.sav")
            {
                // Unlike the cloud info branch, this branch leaves the updating icon as it is.
                if (data != null && data.Length > 0)
                {
                    string path = AppPathsConfig.SavesPath + fileName + "cloud";

                    File.WriteAllBytes(path, data);
                    ICloudConnector.Instance.CheckSettings(path);
                }
                else
                {
                    ICloudConnector.Instance.CheckSettings("empty");
                }
            }
            else
            {
                if (data != null && data.Length > 0)
                {
                    // Names containing ".ast" are written to DownloadsPath and all other names to
                    // SavesPath.
                    string fileSavePath = !fileName.Contains(".ast") ? AppPathsConfig.SavesPath : AppPathsConfig.DownloadsPath;

                    File.WriteAllBytes(fileSavePath + fileName, data);

                    ICloudConnector.Instance.FinishDownload(fileName);
                }
                else
                {
                    ICloudConnector.Instance.FileInCloudNotFound(fileName);
                }
            }
        }
        else
        {
            // Any failed read hides the updating icon, whatever file it was for.
            DisableUpdatingIcon();
        }
    }

    void DisableUpdatingIcon ()
    {
        // The menu is taken from WindowManager here, while OnAuth finds it with FindObjectOfType.
        var mainMenu = WindowManager.Instance.GetMainMenu();

        if (mainMenu != null)
        {
            mainMenu.SetActiveUpdatingImage(false);
        }
    }

    void UpdateSave(SavedGameRequestStatus status, ISavedGameMetadata meta, bool isWork)
    {
        // A failed commit is only recorded in debugString3. The request was already removed, so
        // the commit is not retried here; a changed work (AppData.ChangeSavedWorkId) is sent again at
        // the next sign-in, and a committed work clears it.
        if (status != SavedGameRequestStatus.Success)
        {
            // handle updataing error

            debugString3 = "data updated " + status;
        }
        else if (isWork)
        {
            // Only requests created with isWork report the committed file name back to
            // ICloudConnector.
            ICloudConnector.Instance.OnRecordSaved(meta.Filename);
        }

        debugString = "data updated " + status.ToString();
    }
}
