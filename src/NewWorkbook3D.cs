using System.Collections.Generic;
using Assets.Scripts.Helper;
using UnityEngine;
using UnityEngine.SceneManagement;

// The 3D colouring screen ("GameScene"): the picture's numbered pixels are cubes of one layer; a tap colours the cube
// under it, seen through the 3D camera.
public class NewWorkbook3D : NewWorkbook
{
    [SerializeField]
    private CameraManager3D m_cameraManager;
    [SerializeField]
    private Transform m_model;

    private readonly Dictionary<int, VoxCubeItem> m_cubes = new Dictionary<int, VoxCubeItem>();
    private Scene m_previousScene;

    private void Awake()
    {
        m_previousScene = SceneManager.GetActiveScene();
        SceneManager.SetActiveScene(SceneManager.CreateScene("GameScene"));
    }

    private void OnDestroy()
    {
        SceneManager.SetActiveScene(m_previousScene);
        if (m_model != null)
        {
            Destroy(m_model.parent.gameObject);
        }
    }

    protected override void OnStart()
    {
        int width = Coloring.GetFullTexture().width;
        foreach (VoxCubeItem cube in UnitySingleton<GameController>.Instance.VoxCubeItems)
        {
            Vector3 p = cube.transform.localPosition;
            m_cubes[Mathf.FloorToInt(p.x) + width / 2 + (Mathf.FloorToInt(p.y) + Coloring.GetFullTexture().height / 2) * width] = cube;
        }
        Coloring.OnChanged += ShowColored;
        ShowColored();
        m_cameraManager.Init();
    }

    private void ShowColored()
    {
        Color32[] res = Coloring.GetImageProgress();
        foreach (KeyValuePair<int, VoxCubeItem> pair in m_cubes)
        {
            pair.Value.SetColored(res[pair.Key]);
        }
    }

    // The ray from the tap along the camera's view meets the model's layer (z = 0) in a cube.
    protected override bool PixelAt(Vector2 screenPos, out int x, out int y)
    {
        Camera camera = m_cameraManager.MainCamera;
        Vector3 origin = m_model.InverseTransformPoint(camera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0f)));
        Vector3 direction = m_model.InverseTransformDirection(camera.transform.forward);
        x = y = -1;
        if (Mathf.Abs(direction.z) < 1e-5f)
        {
            return false;
        }
        Vector3 hit = origin - direction * (origin.z / direction.z);
        Texture2D tex = Coloring.GetFullTexture();
        x = Mathf.FloorToInt(hit.x) + tex.width / 2;
        y = Mathf.FloorToInt(hit.y) + tex.height / 2;
        return x >= 0 && y >= 0 && x < tex.width && y < tex.height;
    }
}
