/*
 * Drives whole screens of the game through simulated taps and engine frames, checking the
 * colouring screen's win flow, reopening a 3D picture, the first-run tutorial and partner progress
 * colouring. OpenFromLibrary builds the main manager, runs frames until the library can be used,
 * then taps one picture's tile; most tests here and the camera tests start from it. TapTile
 * reopens a picture after the screen was left, within the same run. The smaller tests build bare
 * GameObjects with the Cube and Blank helpers instead of opening a screen.
 */
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class WorkbookTests : GameTest
{
    // The game from its start with the picture's library tile tapped.
    internal static void OpenFromLibrary(string imageId)
    {
        new GameObject("MainManager").AddComponent<MainManager>();
        // The 30 frames give the library time to build its tiles; without them TapTile's First
        // finds no match and throws.
        EngineLoop.RunFrames(30);
        TapTile(imageId);
    }

    private static void TapTile(string imageId)
    {
        // Only tiles active in the hierarchy count, so inactive tiles with the same id are
        // skipped; First throws if none matches.
        NewViewElement tile = Object.FindObjectsOfType<NewViewElement>().First(e => e.gameObject.activeInHierarchy && e.ViewableInfo.Id == imageId);
        // The tap goes to the tile's child named Image, not to the tile's root object.
        PointerInput.Tap(InView(tile.transform.Find("Image").gameObject));
        // Two frames let the tap's handling run before the caller inspects the opened screen.
        EngineLoop.RunFrames(2);
    }

    [Fact]
    public void J18_CompletedPictureRunsTheWinScreen_SkipSavesAndItsShareWindowReturnsToLibrary()
    {
        OpenFromLibrary("20251201_fox");
        // Errors logged while opening are dropped so the final Assert.Empty judges only the win
        // flow.
        Debug.Errors.Clear();
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/TopPanel/lasso_button"));
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/ColoringSpace/Picture"));
        // Waits frame by frame until the skip button exists rather than for a fixed count of
        // frames.
        EngineLoop.RunUntil(() => GameObject.Find("Canvas/Workbook/WinScreen/SkipButton") != null);

        Assert.Null(GameObject.Find("Canvas/Workbook/TopPanel"));
        Assert.Contains(GameObject.Find("Canvas/Workbook/WinScreen/WinTop/Title").GetComponent<Text>().text,
            LocalizationManager.Instance.GetString("congratz_words"));
        // Saving on pause stays switched off while the win screen shows and is switched on again
        // by the skip.
        Assert.True(NewWorkbookManager.Instance.DisableSaveOnPause);

        PointerInput.Tap(GameObject.Find("Canvas/Workbook/WinScreen/SkipButton"));
        Assert.False(NewWorkbookManager.Instance.DisableSaveOnPause);
        PointerInput.Tap(GameObject.Find("Canvas/ShareWindow/CloseButton"));
        EngineLoop.RunSeconds(0.5f);
        Assert.Null(GameObject.Find("Canvas/Workbook"));
        Assert.NotNull(GameObject.Find("Canvas/MainMenu"));
        Assert.Null(GameObject.Find("Canvas/MainMenu/BlockPlane"));
        Assert.True(MainManager.Instance.SavedWorksList.CheckSaveOfImageId("20251201_fox"));
        Assert.Empty(Debug.Errors);
    }

    // Left and opened again in one run, a 3D picture's screen finds its own new controller, not the destroyed one.
    [Fact]
    public void J19_3DPictureOpenedTwiceInOneRun_KeepsItsCubesAndCentreButton()
    {
        OpenFromLibrary("20250811_cat");
        // Cube count taken on the first visit, compared after the reopen.
        int cubes = GameController.Instance.VoxCubeItems.Count;
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/TopPanel/BackButton"));
        EngineLoop.RunFrames(30);
        // The old controller is gone, so after the reopen Instance can only be valid if it points
        // at the new one.
        Assert.Empty(Object.FindObjectsOfType<GameController>());

        TapTile("20250811_cat");
        // Errors from leaving and reopening are dropped; only the centre button's handling is
        // judged.
        Debug.Errors.Clear();
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/CentrateButton"));
        EngineLoop.RunSeconds(0.5f);

        Assert.True(cubes > 0);
        Assert.Equal(cubes, GameController.Instance.VoxCubeItems.Count);
        Assert.Same(GameController.Instance, Object.FindObjectOfType<GameController>());
        Assert.Empty(Debug.Errors);
    }

    // A cube as the tutorial prefab holds it: 24 vertices, one number cell per face.
    private static GameObject Cube(Transform parent, int colorIndex)
    {
        var go = new GameObject("Cube");
        // False keeps the local position, rotation and scale as created, under the parent.
        go.transform.SetParent(parent, false);
        go.AddComponent<VoxCubeItem>().Set("m_colorIndex", colorIndex);
        // Six faces with four vertices each give the 24 vertices; all positions and uvs start at
        // zero.
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[24], uv = new Vector2[24] };
        go.AddComponent<MeshRenderer>();
        return go;
    }

    private static Texture2D Blank(int size)
    {
        var texture = new Texture2D(size, size);
        // Every pixel white, e.g. Blank(2) fills four pixels; Apply uploads them to the texture.
        texture.SetPixels(Enumerable.Repeat(Color.white, size * size).ToArray());
        texture.Apply();
        return texture;
    }

    // The first colouring screen on the device opens the tutorial, the second does not. Its pages play in turn (the
    // animations' events are called as the engine would), the brush paints, the overlay fades and the cubes get numbers.
    [Fact]
    public void J20_FirstColouringScreenOpensTheTutorialOnce_BrushPaints_OverlayFades_CubesNumbered()
    {
        OpenFromLibrary("20251201_fox");
        var colour = GameObject.Find("Canvas/TutorialWindow/ColourPage").GetComponent<TutorialPage>();
        Assert.Equal("play", colour.GetComponent<Animator>().CurrentState);
        var brush = colour.GetComponent<TutorBrushResImageAnimationController>();
        // The animation events are called by hand with the indices 0 and then 6.
        brush.AnimationEventHandler(0);
        brush.AnimationEventHandler(6);
        // Colours are compared as strings, so the formatted, rounded components decide rather than
        // exact floats.
        Assert.Equal(new Color(174 / 255f, 204 / 255f, 85 / 255f).ToString(),
            colour.transform.Find("LoupePicture").GetComponent<Image>().sprite.texture.GetPixel(15, 11).ToString());
        // After one frame the component has passed its alpha to the material's _Alpha property.
        var gray = colour.GetComponentInChildren<TutorGrayImageAnimationController>().Set("m_alpha", 0.25f);
        EngineLoop.RunFrame();
        Assert.Equal(0.25f, gray.GetComponent<Image>().material.GetFloat("_Alpha"));

        // The close button is enabled first, which the page's animation would otherwise do.
        colour.EnableCloseButton();
        PointerInput.Tap(PointerInput.ScreenPoint(GameObject.Find("Canvas/TutorialWindow/ColourPage/CloseButton")));
        EngineLoop.RunFrames(2);
        Assert.False(colour.gameObject.activeSelf);
        GameObject model = GameObject.Find("Canvas/TutorialWindow/ModelPage");
        Assert.Equal("play", model.GetComponent<Animator>().CurrentState);
        Mesh mesh = model.GetComponentInChildren<MeshFilter>().mesh;
        Assert.Equal(new Vector2(0f, 0.2f), mesh.uv[7]);
        // The mesh's first vertex colour has alpha 0.
        Assert.Equal(new Color(240 / 255f, 116 / 255f, 28 / 255f, 0f).ToString(), mesh.colors[0].ToString());

        model.GetComponent<TutorialPage>().EnableCloseButton();
        PointerInput.Tap(GameObject.Find("Canvas/TutorialWindow/ModelPage/CloseButton"));
        EngineLoop.RunSeconds(0.5f);
        Assert.Null(GameObject.Find("Canvas/TutorialWindow"));
        Assert.Contains(FB.LoggedEvents, e => e.Name == "tutorial_opened");
        Assert.Contains(FB.LoggedEvents, e => e.Name == "tutorial_closed");

        // Leaving and reopening the same picture in one run must not bring the tutorial window
        // back.
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/TopPanel/BackButton"));
        EngineLoop.RunSeconds(0.5f);
        TapTile("20251201_fox");
        Assert.NotNull(GameObject.Find("Canvas/Workbook"));
        Assert.Null(GameObject.Find("Canvas/TutorialWindow"));
    }

    // The cube's own colour index reaches the tutorial component; with the serialized -1 Start threw.
    [Fact]
    public void TutorialCube_TakesItsColourIndexFromTheCube()
    {
        var model = new GameObject("Model");
        GameObject cube = Cube(model.transform, 1);
        cube.AddComponent<Tutorial3DMoveVoxCube>();
        // One frame runs the components' Start, where the cube's colour index is read.
        EngineLoop.RunFrame();

        Assert.Empty(Debug.Errors);
        Assert.Equal(new Vector2(0f, 0.2f), cube.GetComponent<MeshFilter>().mesh.uv[0]);
    }

    // A reset drops the previous copy but never the authored texture.
    [Fact]
    public void TutorialBrush_ResetDestroysOnlyItsOwnCopies()
    {
        var image = new GameObject("Res").AddComponent<Image>();
        image.sprite = Sprite.Create(Blank(32), new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f));
        Texture2D authored = image.sprite.texture;
        var brush = new GameObject("Brush");
        // Kept inactive while its private fields are set, so the component's activation logic sees
        // them once it is active.
        brush.SetActive(false);
        var controller = brush.AddComponent<TutorBrushResImageAnimationController>()
            .Set("m_resImage", image).Set("m_loupeResImage", new GameObject("LoupeRes").AddComponent<Image>());
        brush.SetActive(true);
        // After activation the sprite's texture is the controller's own copy, not the authored
        // one.
        Texture2D copy = image.sprite.texture;
        controller.AnimationEventHandler(-1);
        // Destroy takes effect at the end of a frame; Unity's == then reports a destroyed texture
        // as null.
        EngineLoop.RunFrame();

        Assert.True(copy == null);
        Assert.False(authored == null);
        Assert.False(image.sprite.texture == null);
    }

    // A partner's progress colours only the pixels that hold their own colour; the completion is raised once.
    [Fact]
    public void NumberColoring_PartnerProgressCountsOnlyRightColours()
    {
        Texture2D full = Blank(2);
        // The 2x2 texture holds red at (0,0), blue at (1,0) and white on the top row.
        full.SetPixel(0, 0, Color.red);
        full.SetPixel(1, 0, Color.blue);
        full.Apply();
        var coloring = new NumberColoring(full, null);
        int completed = 0;
        coloring.OnCompleted += () => completed++;
        // Read row by row, the partner has red at (0,0), matching, and red at (1,0), not matching
        // the blue; the top row is white.
        var partner = new Color32[] { new Color32(255, 0, 0, 255), new Color32(255, 0, 0, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255) };

        coloring.OnGetImageProgress(partner);
        Assert.False(coloring.IsCompleted);
        // The mismatched pixel stays white, so only (0,0) took the partner's colour.
        Assert.Equal(Color.white, coloring.GetResTexture().GetPixel(1, 0));
        coloring.ColorPixel(1, 0, true, false);
        // Coloured twice, the completion event still fires once, and the history holds two steps.
        coloring.ColorPixel(1, 0, false, false);

        Assert.Equal(1, completed);
        Assert.Equal(2, coloring.GetHistory().Steps.Count);
    }
}
