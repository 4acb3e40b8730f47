/*
 * Runs the 3D screen. Awake makes a new "GameScene" the active scene, and OnDestroy restores the
 * previous one and destroys the model's parent. OnStart indexes each cube by the pixel index of
 * its position, then redraws the cubes from the progress on every Coloring change. Pointer events
 * and Update share a small state, made of m_pressed, m_pressTime, m_loupeShown and m_finger, that
 * separates a turning drag from a held press. A held press opens the loupe. PixelAt turns a tap
 * into the pixel that the shared colouring logic paints.
 */
using System.Collections.Generic;
using Assets.Scripts.Helper;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

// The 3D colouring screen ("GameScene"): the picture's numbered pixels are cubes of one layer; a tap colours the cube
// under it, seen through the 3D camera. A drag turns the view round the model, two fingers zoom by their spread and
// move the view with their midpoint, and a finger held still shows the loupe, which follows it until it lifts.
public class NewWorkbook3D : NewWorkbook, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    /// <summary>
    /// In seconds: a press held still this long opens the loupe.
    /// </summary>
    private const float LoupeHoldTime = 0.5f;
    /// <summary>
    /// A 100-pixel drag turns the view 20 degrees.
    /// </summary>
    private const float DegreesPerPixel = 0.2f;

    [SerializeField]
    private CameraManager3D m_cameraManager;
    [SerializeField]
    private Transform m_model;

    /// <summary>
    /// Keyed by x + y * width, the index into GetImageProgress's array.
    /// </summary>
    private readonly Dictionary<int, VoxCubeItem> m_cubes = new Dictionary<int, VoxCubeItem>();
    private Scene m_previousScene;
    private bool m_pressed;
    private bool m_loupeShown;
    private float m_pressTime;
    private Vector2 m_finger;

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
            // The model's parent is the "World" object that carries the cameras and the
            // controller, so they all go with it.
            Destroy(m_model.parent.gameObject);
        }
    }

    protected override void OnStart()
    {
        int width = Coloring.GetFullTexture().width;
        foreach (VoxCubeItem cube in UnitySingleton<GameController>.Instance.VoxCubeItems)
        {
            Vector3 p = cube.transform.localPosition;
            // Inverts the placement in Build3D: for width 64, a cube at x = -31.5 gives floor -32
            // + 32 = 0. A cube for pixel (3, 2) gets key 3 + 2 * 64 = 131.
            m_cubes[Mathf.FloorToInt(p.x) + width / 2 + (Mathf.FloorToInt(p.y) + Coloring.GetFullTexture().height / 2) * width] = cube;
        }
        Coloring.OnChanged += ShowColored;
        // Called once directly so that the cubes show any saved progress before the first change.
        ShowColored();
        m_cameraManager.Init();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        m_pressed = true;
        m_pressTime = Time.time;
        m_finger = eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        m_finger = eventData.position;
        // The finger is still tracked during a loupe or a two-finger gesture, but the view turns
        // only for a one-finger drag with no loupe.
        if (m_loupeShown || Input.touchCount > 1)
        {
            return;
        }
        // Any turning drag cancels the press, so the loupe cannot open mid-drag.
        m_pressed = false;
        m_cameraManager.RotateCamera(eventData.delta.x * DegreesPerPixel, eventData.delta.y * DegreesPerPixel);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        m_pressed = false;
        // Lifting the finger is the only thing that closes the loupe.
        if (m_loupeShown)
        {
            m_loupeShown = false;
            m_cameraManager.SwitchLoupeOnOff(false);
        }
    }

    private void Update()
    {
        // A two-finger gesture pinches every frame and stops the hold timer from opening the loupe
        // while it lasts.
        if (Input.touchCount == 2)
        {
            Pinch(Input.GetTouch(0), Input.GetTouch(1));
        }
        else if (m_pressed && !m_loupeShown && Time.time - m_pressTime >= LoupeHoldTime)
        {
            // The flag makes the loupe switch on once per hold, not every frame.
            m_loupeShown = true;
            m_cameraManager.SwitchLoupeOnOff(true);
        }
        if (m_loupeShown)
        {
            // Moves the lens to the last finger position seen by the press or drag handlers.
            m_cameraManager.UpdateLoupe(m_finger);
        }
    }

    private void Pinch(Touch first, Touch second)
    {
        Camera camera = m_cameraManager.MainCamera;
        Vector2 wasFirst = first.position - first.deltaPosition, wasSecond = second.position - second.deltaPosition;
        // The size scales by the old spread over the new: fingers going from 200 to 400 px apart
        // turn 21 into 10.5. The result is then clamped to the manager's range.
        float size = camera.orthographicSize * Vector2.Distance(wasFirst, wasSecond) / Vector2.Distance(first.position, second.position);
        m_cameraManager.ChangeOrtoSize(Mathf.Clamp(size, m_cameraManager.MinOrtoSize, m_cameraManager.MaxOrtoSize));
        // Moves the camera by the world gap between the old and new midpoints, so the point under
        // the fingers stays under them.
        m_cameraManager.MoveCamera(camera.ScreenToWorldPoint((wasFirst + wasSecond) / 2f) - camera.ScreenToWorldPoint((first.position + second.position) / 2f));
    }

    private void ShowColored()
    {
        Color32[] progress = Coloring.GetImageProgress();
        foreach (KeyValuePair<int, VoxCubeItem> pair in m_cubes)
        {
            // Each cube gets the progress colour at its own pixel index.
            pair.Value.SetColored(progress[pair.Key]);
        }
    }

    // The ray from the tap along the camera's view meets the model's layer (z = 0) in a cube.
    protected override bool PixelAt(Vector2 screenPos, out int x, out int y)
    {
        Camera camera = m_cameraManager.MainCamera;
        Vector3 origin = m_model.InverseTransformPoint(camera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0f)));
        Vector3 direction = m_model.InverseTransformDirection(camera.transform.forward);
        // -1 for both coordinates when there is no hit.
        x = y = -1;
        if (Mathf.Abs(direction.z) < 1e-5f)
        {
            // A view parallel to the layer never meets z = 0.
            return false;
        }
        // Steps along the ray to the model's z = 0 plane: with origin.z = -50 and direction.z = 1,
        // it moves 50 units along direction.
        Vector3 hit = origin - direction * (origin.z / direction.z);
        Texture2D tex = Coloring.GetFullTexture();
        // The same floor-and-half-width step as OnStart, so a tap maps to the key of the cube it
        // hits.
        x = Mathf.FloorToInt(hit.x) + tex.width / 2;
        y = Mathf.FloorToInt(hit.y) + tex.height / 2;
        return x >= 0 && y >= 0 && x < tex.width && y < tex.height;
    }
}
