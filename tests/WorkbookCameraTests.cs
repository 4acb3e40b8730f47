using UnityEngine;
using UnityEngine.EventSystems;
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

    // Through the screen's touch handling: a tap colours, two fingers zoom within the limits and move the view, a drag turns it without
    // colouring, a finger held still shows the loupe over it, looking along the turned view, until it lifts; the centre button frames the model again.
    [Fact]
    public void J19_TapColours_PinchZoomsWithinLimitsAndMoves_DragTurns_HeldFingerShowsLoupe_CentreButton()
    {
        GameObject picture = GameObject.Find("Canvas/Workbook/ColoringSpace/Picture");
        PointerInput.Tap(picture);
        Assert.Single(NewWorkbookManager.Instance.NumberColoring.GetHistory().Steps);
        PointerInput.Pinch(picture, 10f, Vector2.zero, 10);
        Assert.Equal(m_manager.MinOrtoSize, m_camera.orthographicSize);
        Assert.Equal(1f, m_cubes.GetFloat("_CamDepth"));
        PointerInput.Pinch(picture, 0.1f, Vector2.zero, 10);
        Assert.Equal(m_manager.MaxOrtoSize, m_camera.orthographicSize);
        Assert.Equal(0f, m_cubes.GetFloat("_CamDepth"));

        PointerInput.Pinch(picture, 1f, new Vector2(200f, 0f), 10);
        Assert.True(m_camera.transform.position.x < -1f);

        PointerInput.Drag(picture, new Vector2(0f, 600f), 10);
        Assert.InRange(Pitch(), -90f, -70f);
        Assert.Single(NewWorkbookManager.Instance.NumberColoring.GetHistory().Steps);

        PointerInput.Down(picture);
        EngineLoop.RunSeconds(0.6f);
        PointerInput.Move(new Vector2(300f, 900f));
        EngineLoop.RunFrame();
        Assert.True(m_loupe.gameObject.activeSelf);
        Assert.True(m_camera.ScreenToWorldPoint(new Vector2(300f, 900f)) == m_loupeCamera.position);
        Assert.True(m_camera.transform.rotation == m_loupeCamera.rotation);
        PointerInput.Up();
        Assert.False(m_loupe.gameObject.activeSelf);

        PointerInput.Tap(GameObject.Find("Canvas/Workbook/CentrateButton"));
        EngineLoop.RunSeconds(0.5f);
        Assert.Equal(21f, m_camera.orthographicSize);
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
