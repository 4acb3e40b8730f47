using System;
using UnityEngine;
using Xunit;

// J19: CameraManager3D and Loupe3D made as the 3D workbook scene holds them.
public class WorkbookCameraTests : GameTest
{
    private readonly CameraManager3D m_manager;
    private readonly Camera m_camera;
    private readonly Material m_cubes;
    private readonly Loupe3D m_loupe;
    private readonly Transform m_loupeCamera;

    public WorkbookCameraTests()
    {
        new GameObject("IAPWrapper").AddComponent<IAPWrapper>();
        var canvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
        RectTransform space = SceneLoader.Node("CameraSpace", canvas.transform, new Vector2(1080f, 1200f), new Vector2(0f, 100f));
        m_camera = Camera(21f);
        m_camera.transform.position = new Vector3(0f, 0f, -50f);
        Camera save = Camera(12f);
        m_cubes = new Material(Shader.Find("Vox"));
        new GameObject("GameController").AddComponent<GameController>().Set("m_cubeMaterial", m_cubes);
        var centrate = SceneLoader.Add<Animator>("Centrate", canvas.transform);
        RectTransform lens = SceneLoader.Node("Loupe", canvas.transform, new Vector2(300f, 300f), Vector2.zero);
        m_loupeCamera = Camera(1f).transform;
        lens.gameObject.SetActive(false);
        m_loupe = lens.gameObject.AddComponent<Loupe3D>();
        var go = new GameObject("CameraManager3D");
        go.SetActive(false);
        m_manager = go.AddComponent<CameraManager3D>();
        m_manager.Set("m_canvasRectTransform", (RectTransform)canvas.transform).Set("m_camera", m_camera).Set("m_cameraSpace", space)
            .Set("_voxTransform", new GameObject("Model").transform).Set("m_loupe", m_loupe).Set("m_centrateButtonAnimator", centrate)
            .Set("m_saveCamera", save);
        m_loupe.Set("m_canvas", canvas).Set("m_loupeCamera", m_loupeCamera).Set("m_loupeRect", SceneLoader.Node("Lens", lens))
            .Set("m_cameraManager", m_manager).Set("m_workspaceRect", space);
        go.SetActive(true);
        m_manager.Init();
        EngineLoop.RunFrames(2);
    }

    private static Camera Camera(float size)
    {
        var camera = new GameObject("Camera").AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = size;
        return camera;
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
