/*
 * Builds the colouring screen at run time under the main canvas and returns its
 * NewWorkbookManager, or null when no art comes back. BuildWorkbook reads the picture's full
 * texture and any saved progress, then wraps both in a NumberColoring. It creates the panels,
 * buttons, popup and win screen and hands them to the screen's components through chained Set
 * calls. For 3D pictures, Build3D adds a cube model, its cameras and a loupe. The root stays
 * inactive until every field is filled and Init has run. Only then is it activated and the
 * tutorial opened.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The colouring screen as its scene would give it (the 2D workbook scene, or "GameScene" for 3D pictures).
public partial class MainManager
{
    private FreeImageSaver m_freeImageSaver;

    public FreeImageSaver FreeImageSaver
    {
        // Created on the first read and the same instance returned afterwards.
        get { return m_freeImageSaver ?? (m_freeImageSaver = new FreeImageSaver()); }
    }

    // Null when the picture's art cannot be had.
    private NewWorkbookManager BuildWorkbook(ImageInfo imageInfo, ISavedWorkData savedWork, ImageOpenType openType)
    {
        Texture2D full = null;
        // The result is used straight after this call, so only a callback that runs before
        // GetImageAsset returns can supply the texture; otherwise full stays null and the method
        // returns null.
        DataManager.Instance.GetImageAsset(imageInfo, (ok, id, texture) => full = ok ? texture : null);
        if (full == null)
        {
            return null;
        }
        Texture2D progress = null;
        // A New open ignores any saved preview, so the picture starts with no progress even when a
        // save exists.
        if (savedWork != null && openType != ImageOpenType.New && savedWork.Preview != null)
        {
            // The 1×1 size is a placeholder: LoadImage replaces the texture's size with that of
            // the decoded PNG.
            progress = new Texture2D(1, 1);
            progress.LoadImage(savedWork.Preview);
        }
        // progress is null here for a fresh start.
        var coloring = new NumberColoring(full, progress);

        RectTransform root = SceneLoader.Node("Workbook", m_canvas.transform);
        // Inactive while components are added, so Unity defers their Awake until the root is
        // activated at the end, after their fields are set and manager.Init has run.
        root.gameObject.SetActive(false);
        var manager = root.gameObject.AddComponent<NewWorkbookManager>();
        // Both variants are held as NewWorkbook so that the shared Set calls below serve either
        // one.
        NewWorkbook workbook = imageInfo.Is3D ? root.gameObject.AddComponent<NewWorkbook3D>() : root.gameObject.AddComponent<NewWorkbook>();
        root.gameObject.AddComponent<WorkbookScene>();

        // Under the top panel, its width the screen's; the 3D camera's viewport is fitted to it.
        RectTransform space = SceneLoader.Node("ColoringSpace", root);
        space.anchorMin = new Vector2(0f, 1f);
        space.pivot = new Vector2(0.5f, 1f);
        space.sizeDelta = new Vector2(0f, 1420f);
        // Moved down by 200, the top panel's height, so the space starts just below it.
        space.anchoredPosition = new Vector2(0f, -200f);
        var picture = SceneLoader.Add<RawImage>("Picture", space);
        ((RectTransform)picture.transform).anchorMin = ((RectTransform)picture.transform).anchorMax = new Vector2(0.5f, 0.5f);
        ((RectTransform)picture.transform).sizeDelta = new Vector2(1000f, 1000f);

        RectTransform topPanel = SceneLoader.Node("TopPanel", root, new Vector2(1080f, 200f), new Vector2(0f, 860f));
        topPanel.gameObject.AddComponent<CanvasGroup>();
        // Side by side along the panel, so that each takes the finger on its own place.
        Vector2 middle = new Vector2(0.5f, 0.5f), size = new Vector2(150f, 150f);
        // Centres at x = -440, -240 and -60 with 150-wide buttons leave gaps of 50 and 30 between
        // neighbours.
        SetRect(SceneLoader.Button("BackButton", topPanel, "<", workbook.BackButtonClick).transform, middle, middle, size, new Vector2(-440f, 0f));
        // Named as the ads badge's reward window finds them (PromoBoostWindow.Collect).
        var lasso = SceneLoader.Add<LassoButton>("lasso_button", topPanel);
        lasso.Set("m_icon", lasso.gameObject.AddComponent<Image>());
        // A button, so the press stays on it and is not taken by the 3D screen's touch handling.
        lasso.gameObject.AddComponent<Button>();
        SetRect(lasso.transform, middle, middle, size, new Vector2(-240f, 0f));
        // Only an Image, with no Button, unlike the lasso.
        SetRect(SceneLoader.Add<Image>("bomb_button", topPanel).transform, middle, middle, size, new Vector2(-60f, 0f));
        BuildCreateRoomButton(topPanel);
        RectTransform coloringPanel = SceneLoader.Node("ColoringPanel", root, new Vector2(1080f, 300f), new Vector2(0f, -810f));
        coloringPanel.gameObject.AddComponent<Image>();

        var popup = SceneLoader.Add<Popup>("Popup", root);
        // Starts with empty text and hidden; the manager receives it as m_popup.
        popup.Set("m_text", SceneLoader.Label("Text", popup.transform, string.Empty));
        popup.gameObject.SetActive(false);

        var win = SceneLoader.Add<WinScreen>("WinScreen", root);
        RectTransform top = SceneLoader.Node("WinTop", win.transform, new Vector2(1080f, 200f), new Vector2(0f, 700f));
        // The win screen's title row, skip button and particles all start hidden.
        top.gameObject.SetActive(false);
        Text title = SceneLoader.Label("Title", top, string.Empty);
        Button skip = SceneLoader.TranslatedButton("SkipButton", win.transform, "skip", null);
        skip.gameObject.SetActive(false);
        var particles = new List<ParticleSystem>();
        // Two particle systems, both inactive, passed to the win screen as one list.
        for (int i = 0; i < 2; i++)
        {
            var system = new GameObject("WinParticles" + i).AddComponent<ParticleSystem>();
            system.transform.SetParent(win.transform, false);
            system.gameObject.SetActive(false);
            particles.Add(system);
        }
        // Each Set returns its target, so the win screen gets both panels, its title, the hidden
        // parts and the skip group in one chain.
        win.Set("m_coloringPanel", coloringPanel).Set("m_topPanel", topPanel).Set("textTransform", title.transform)
            .Set("m_topParent", top.gameObject).Set("m_winParticles", particles)
            .Set("m_skipButtonGroup", skip.gameObject.AddComponent<CanvasGroup>());

        workbook.Set("m_picture", picture).Set("m_lassoButton", lasso).Set("m_winScreen", win);
        manager.Set("m_popup", popup);
        // 3D pictures get their camera wiring in Build3D; 2D pictures get a CameraManager on the
        // colouring space that moves the RawImage.
        if (imageInfo.Is3D)
        {
            Build3D(root, space, picture, (NewWorkbook3D)workbook, win, coloring);
        }
        else
        {
            var camera = space.gameObject.AddComponent<CameraManager>();
            camera.Set("m_picture", picture.transform);
            win.Set("m_cameraManager", camera).Set("newWorkbook", workbook);
        }
        // Init runs while the root is still inactive, before any Awake on its components.
        manager.Init(imageInfo, savedWork, openType, coloring);
        root.gameObject.SetActive(true);
        // Only reached after activation, so the tutorial opens over a live screen.
        WindowManager.Instance.OpenTutorialOnce();
        return manager;
    }

    // The model (one cube per numbered pixel), its camera with the camera the shots are framed by, and the loupe.
    private void Build3D(RectTransform root, RectTransform space, RawImage picture, NewWorkbook3D workbook, WinScreen win, NumberColoring coloring)
    {
        // The RawImage is made transparent and stretched over the whole colouring space, instead
        // of the 1000×1000 square set for 2D.
        picture.color = Color.clear;
        ((RectTransform)picture.transform).anchorMin = Vector2.zero;
        ((RectTransform)picture.transform).anchorMax = Vector2.one;
        ((RectTransform)picture.transform).sizeDelta = Vector2.zero;

        // At the world origin, which the camera's pan keeps in view; NewWorkbook3D takes it away with the screen.
        var world = new GameObject("World").transform;
        var controller = new GameObject("GameController").AddComponent<GameController>();
        controller.transform.SetParent(world, false);
        // One material, shared by every cube's renderer and handed to the controller.
        var material = new Material(Shader.Find("Vox"));
        controller.Set("m_cubeMaterial", material);
        // The controller's palette gets the picture's palette appended.
        controller.ColorSettings.GetColorPaletteList().AddRange(coloring.Palette);
        Transform model = new GameObject("Model").transform;
        model.SetParent(world, false);
        Texture2D full = coloring.GetFullTexture();
        // A single Mesh with 24 vertices is shared by all cubes through sharedMesh.
        var cubeMesh = new Mesh { vertices = new Vector3[24] };
        for (int y = 0; y < full.height; y++)
        {
            for (int x = 0; x < full.width; x++)
            {
                // Number 0 makes no cube, so such pixels leave a hole in the layer.
                if (coloring.GetNumber(x, y) == 0)
                {
                    continue;
                }
                var cube = new GameObject("Cube").AddComponent<VoxCubeItem>();
                cube.transform.SetParent(model, false);
                // Centres the grid on the origin with integer halves: for width 64, x = 0 lands at
                // -31.5 and x = 63 at 31.5; for width 5, x = 0 lands at -1.5 and x = 4 at 2.5.
                cube.transform.localPosition = new Vector3(x - full.width / 2 + 0.5f, y - full.height / 2 + 0.5f, 0f);
                cube.gameObject.AddComponent<MeshFilter>().sharedMesh = cubeMesh;
                cube.gameObject.AddComponent<MeshRenderer>().sharedMaterial = material;
                // The cube's colour index is the pixel's number.
                cube.Set("m_colorIndex", coloring.GetNumber(x, y));
                controller.VoxCubeItems.Add(cube);
            }
        }

        // The view camera shows 42 world units vertically (size 21), and the save camera shows 24
        // (size 12).
        Camera camera = MakeCamera("Camera3D", world, 21f);
        Camera saveCamera = MakeCamera("SaveCamera", world, 12f);
        // Disabled, so it does not render every frame.
        saveCamera.enabled = false;
        RectTransform centrateButton = SceneLoader.Node("CentrateButton", root, new Vector2(150f, 150f), new Vector2(440f, -600f));
        centrateButton.gameObject.AddComponent<Image>();
        var centrate = centrateButton.gameObject.AddComponent<Animator>();
        // The centre button starts hidden, and its Animator goes to the camera manager.
        centrateButton.gameObject.SetActive(false);

        RectTransform loupeRoot = SceneLoader.Node("Loupe", root, new Vector2(300f, 300f), Vector2.zero);
        RectTransform lensRect = SceneLoader.Node("Lens", loupeRoot);
        // Under the main camera, so the loupe looks along the view as it turns; the loupe moves it under the finger.
        Camera lensCamera = MakeCamera("LoupeCamera", camera.transform, 1f);
        var loupe = loupeRoot.gameObject.AddComponent<Loupe3D>();
        loupeRoot.gameObject.SetActive(false);

        var cameras = root.gameObject.AddComponent<CameraManager3D>();
        cameras.Set("m_canvasRectTransform", (RectTransform)m_canvas.transform).Set("m_camera", camera).Set("m_cameraSpace", space)
            .Set("_voxTransform", model).Set("m_loupe", loupe).Set("m_centrateButtonAnimator", centrate).Set("m_saveCamera", saveCamera);
        // Tapping the centre button calls the camera manager's CenterateCamera.
        centrateButton.gameObject.AddComponent<Button>().onClick.AddListener(cameras.CenterateCamera);
        // The loupe gets the canvas, its lens camera's transform, the lens rect, the camera
        // manager and the colouring space.
        loupe.Set("m_canvas", m_canvas).Set("m_loupeCamera", lensCamera.transform).Set("m_loupeRect", lensRect)
            .Set("m_cameraManager", cameras).Set("m_workspaceRect", space);
        workbook.Set("m_cameraManager", cameras).Set("m_model", model);
        win.Set("m_cameraManager3d", cameras).Set("newWorkbook3d", workbook);
    }

    // An orthographic camera looking at the model from in front (the model faces -z).
    private static Camera MakeCamera(string name, Transform parent, float size)
    {
        var camera = new GameObject(name).AddComponent<Camera>();
        camera.transform.SetParent(parent, false);
        // Fifty units in front along -z, looking at the z = 0 layer. Being orthographic, the
        // distance does not change the scale; only size sets how much is seen.
        camera.transform.localPosition = new Vector3(0f, 0f, -50f);
        camera.orthographic = true;
        camera.orthographicSize = size;
        return camera;
    }
}
