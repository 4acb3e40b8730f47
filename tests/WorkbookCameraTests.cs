using UnityEngine;
using Xunit;

// J19: CameraManager3D and Loupe3D of the 3D colouring screen.
public class WorkbookCameraTests : GameTest
{
    private readonly CameraManager3D m_manager;
    private readonly Camera m_camera;
    private readonly Material m_cubes;
    private readonly Loupe3D m_loupe;
    private readonly Transform m_loupeCamera;

    // The 3D picture opened from its library tile.
    public WorkbookCameraTests()
    {
        WorkbookTests.OpenFromLibrary("20250811_cat");
        m_manager = Object.FindObjectOfType<CameraManager3D>();
        m_camera = m_manager.MainCamera;
        m_cubes = Object.FindObjectOfType<VoxCubeItem>().GetComponent<MeshRenderer>().sharedMaterial;
        m_loupe = m_manager.Loupe;
        m_loupeCamera = GameObject.Find("LoupeCamera").transform;
    }

    private float Pitch()
    {
        float x = m_camera.transform.rotation.eulerAngles.x;
        return x > 180f ? x - 360f : x;
    }

    [Fact]
    public void J19_ZoomPanOrbitCentreAndLoupe()
    {
        m_manager.ChangeOrtoSize(m_manager.MinOrtoSize);
        Assert.Equal(1f, m_cubes.GetFloat("_CamDepth"));
        m_manager.ChangeOrtoSize(m_manager.MaxOrtoSize);
        Assert.Equal(0f, m_cubes.GetFloat("_CamDepth"));

        m_manager.MoveCamera(new Vector3(500f, 0f, 0f));
        Assert.InRange(m_camera.WorldToViewportPoint(Vector3.zero).x, -0.001f, 1.001f);

        for (int i = 0; i < 30; i++)
        {
            m_manager.RotateCamera(5f, 10f);
        }
        Assert.InRange(Pitch(), -90f, -70f);

        m_manager.CenterateCamera();
        EngineLoop.RunSeconds(0.5f);
        Assert.Equal(21f, m_camera.orthographicSize);
        Assert.True(m_manager.GetComponent<CameraManager3D>().Loupe != null);

        m_loupe.SwitchOnOff(true);
        m_manager.UpdateLoupe(new Vector2(300f, 900f));
        Assert.Equal(m_camera.ScreenToWorldPoint(new Vector2(300f, 900f)), m_loupeCamera.position);
    }

    // While the win screen holds the camera, input is ignored.
    [Fact]
    public void CameraManager3D_DisabledIgnoresInput()
    {
        m_manager.IsCameraManagerDisabled = true;
        m_manager.ChangeOrtoSize(8f);
        m_manager.RotateCamera(30f, 30f);

        Assert.Equal(21f, m_camera.orthographicSize);
        Assert.Equal(Quaternion.identity, m_camera.transform.rotation);
    }
}
