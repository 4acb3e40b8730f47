using System;
using UnityEngine;

// The colouring screen's owner: the picture's NumberColoring, the work it is saved as, and the shared room.
public class NewWorkbookManager : MonoBehaviour
{
    public static NewWorkbookManager Instance { get; private set; }

    [SerializeField]
    private Popup m_popup;

    private ImageInfo m_imageInfo;
    private string m_saveId;
    private int m_filterId;
    private bool m_continued;

    public NumberColoring NumberColoring { get; private set; }

    // While set (the win animation), a pause does not save the work.
    public bool DisableSaveOnPause { get; set; }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    // A continued work keeps its save id; any other opening starts a new work.
    public void Init(ImageInfo imageInfo, ISavedWorkData savedWork, ImageOpenType openType, NumberColoring coloring)
    {
        m_imageInfo = imageInfo;
        m_continued = savedWork != null && openType == ImageOpenType.Continued;
        m_saveId = m_continued ? savedWork.Id : Guid.NewGuid().ToString("N");
        m_filterId = savedWork != null ? savedWork.FilterId : 0;
        NumberColoring = coloring;
        VideoCreatorWrapper.Init(MakeSaveData(), m_popup);
        NumberColoring.OnChanged += () => VideoCreatorWrapper.AddHistoryStep(NumberColoring.GetFullTexture(), NumberColoring.GetResTexture());
        SetupClient();
        // A partner who has just joined asks for the host's progress.
        if (ClientNetworker.Instance != null && ClientNetworker.Instance.IsConnected)
        {
            ClientNetworker.Instance.SendImageProgressRequest();
        }
        if (HostNetworker.Instance != null && HostNetworker.Instance.IsConnected)
        {
            SetupServer();
        }
    }

    // The user's stroke, passed on to the room.
    public void ColorPixel(int x, int y, bool isLasso, bool isBomb)
    {
        if (!NumberColoring.ColorPixel(x, y, isLasso, isBomb))
        {
            return;
        }
        var pos = new Vector2(x, y);
        Color color = NumberColoring.GetFullTexture().GetPixel(x, y);
        if (HostNetworker.Instance != null && HostNetworker.Instance.IsConnected)
        {
            HostNetworker.Instance.SendSetPixelColor(pos, color, isLasso, isBomb);
        }
        if (ClientNetworker.Instance != null && ClientNetworker.Instance.IsConnected)
        {
            ClientNetworker.Instance.SendSetPixelColor(pos, color, isLasso, isBomb);
        }
    }

    // Hosts this picture's room, on the LAN or online.
    public void StartServer(bool isLocal)
    {
        HostNetworker host = HostNetworker.Instance ?? new GameObject("HostNetworker").AddComponent<HostNetworker>();
        host.NumberColoring = NumberColoring;
        host.Create(m_imageInfo, isLocal);
    }

    public void SetupServer()
    {
        HostNetworker.Instance.NumberColoring = NumberColoring;
    }

    public void SetupClient()
    {
        if (ClientNetworker.Instance != null)
        {
            ClientNetworker.Instance.NumberColoring = NumberColoring;
        }
    }

    // Nothing is saved for a new picture that has not been touched.
    public void SaveWork()
    {
        if (m_continued || NumberColoring.GetHistory().Steps.Count > 0)
        {
            MainManager.Instance.SavedWorksList.Add(MakeSaveData());
            m_continued = true;
        }
    }

    public SavedWorkData MakeSaveData()
    {
        SavedWorkData data = m_imageInfo.Is3D ? new SavedWorkData3D(m_saveId) : new SavedWorkData(m_saveId);
        data.Init(m_imageInfo, NumberColoring.GetResTexture().EncodeToPNG(), 1, NumberColoring.IsCompleted);
        data.FilterId = m_filterId;
        return data;
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause && !DisableSaveOnPause)
        {
            SaveWork();
        }
    }
}
