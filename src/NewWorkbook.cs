using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The 2D colouring screen: a tap on the picture colours the pixel under it (with the lasso on, every pixel of its
// number); completion starts the win screen, whose OK saves the work and goes back to the library.
public class NewWorkbook : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    protected RawImage m_picture;
    [SerializeField]
    protected LassoButton m_lassoButton;
    [SerializeField]
    protected WinScreen m_winScreen;

    public bool DisableSaveOnPause
    {
        set { NewWorkbookManager.Instance.DisableSaveOnPause = value; }
    }

    protected NumberColoring Coloring
    {
        get { return NewWorkbookManager.Instance.NumberColoring; }
    }

    private void Start()
    {
        m_picture.texture = Coloring.GetResTexture();
        Coloring.OnCompleted += m_winScreen.AnimateWin;
        OnStart();
    }

    protected virtual void OnStart()
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        int x, y;
        if (eventData.dragging || !PixelAt(eventData.position, out x, out y))
        {
            return;
        }
        bool lasso = m_lassoButton != null && m_lassoButton.IsOn && Coloring.GetNumber(x, y) != 0;
        NewWorkbookManager.Instance.ColorPixel(x, y, lasso, false);
        if (lasso)
        {
            m_lassoButton.IsOn = false;
        }
    }

    protected virtual bool PixelAt(Vector2 screenPos, out int x, out int y)
    {
        var corners = new Vector3[4];
        m_picture.rectTransform.GetWorldCorners(corners);
        Texture2D tex = Coloring.GetResTexture();
        x = Mathf.FloorToInt((screenPos.x - corners[0].x) / (corners[2].x - corners[0].x) * tex.width);
        y = Mathf.FloorToInt((screenPos.y - corners[0].y) / (corners[2].y - corners[0].y) * tex.height);
        return x >= 0 && y >= 0 && x < tex.width && y < tex.height;
    }

    // The win screen's OK: the work is saved and its share window opens; closing it leaves the screen.
    public void OkButtonClick()
    {
        NewWorkbookManager.Instance.SaveWork();
        WindowManager.Instance.OpenShareWindow(NewWorkbookManager.Instance.MakeSaveData(), BackButtonClick);
    }

    // Back: the work is saved and the library comes back on the page it was left on.
    public void BackButtonClick()
    {
        Leave();
        MainManager.Instance.StartLibrary(MainMenu.LastPage, true);
    }

    // The colouring screen goes, its work saved.
    public void Leave()
    {
        NewWorkbookManager.Instance.SaveWork();
        // Leaving a shared picture leaves its room.
        if (HostNetworker.Instance != null && HostNetworker.Instance.IsConnected)
        {
            HostNetworker.Instance.Disconnect();
        }
        if (ClientNetworker.Instance != null && ClientNetworker.Instance.IsConnected)
        {
            ClientNetworker.Instance.Disconnect();
        }
        Destroy(NewWorkbookManager.Instance.gameObject);
    }
}
