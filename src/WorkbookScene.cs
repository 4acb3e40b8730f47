using UnityEngine;
using UnityEngine.SceneManagement;

// The colouring screen as the scene it is in: "WorkbookScene" for a 2D picture (a 3D one's NewWorkbook3D makes
// "GameScene" active). Coming up under no popup it tells the window manager so, and going with the menu back over
// it it tells it again, so the ads badge shows on the bare colouring screen only.
public class WorkbookScene : MonoBehaviour
{
    private Scene m_previousScene;

    private void Awake()
    {
        m_previousScene = SceneManager.GetActiveScene();
        if (GetComponent<NewWorkbook3D>() == null)
        {
            SceneManager.SetActiveScene(SceneManager.CreateScene("WorkbookScene"));
        }
    }

    private void Start()
    {
        WindowManager.Instance.ChangePopupState.SafeInvoke(false);
    }

    private void OnDestroy()
    {
        WindowManager.Instance.ChangePopupState.SafeInvoke(true);
        if (GetComponent<NewWorkbook3D>() == null)
        {
            SceneManager.SetActiveScene(m_previousScene);
        }
    }
}
