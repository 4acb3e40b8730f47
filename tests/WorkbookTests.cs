using System.Linq;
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
        EngineLoop.RunFrames(30);
        NewViewElement tile = Object.FindObjectsOfType<NewViewElement>().First(e => e.gameObject.activeInHierarchy && e.ViewableInfo.Id == imageId);
        PointerInput.Tap(tile.transform.Find("Image").gameObject);
        EngineLoop.RunFrames(2);
    }

    [Fact]
    public void J18_CompletedPictureRunsTheWinScreen_SkipSavesAndReturnsToLibrary()
    {
        OpenFromLibrary("20251201_fox");
        Debug.Errors.Clear();
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/TopPanel/lasso_button"));
        PointerInput.Tap(GameObject.Find("Canvas/Workbook/ColoringSpace/Picture"));
        EngineLoop.RunUntil(() => GameObject.Find("Canvas/Workbook/WinScreen/SkipButton") != null);

        Assert.Null(GameObject.Find("Canvas/Workbook/TopPanel"));
        Assert.Contains(GameObject.Find("Canvas/Workbook/WinScreen/WinTop/Title").GetComponent<Text>().text,
            LocalizationManager.Instance.GetString("congratz_words"));
        Assert.True(NewWorkbookManager.Instance.DisableSaveOnPause);

        PointerInput.Tap(GameObject.Find("Canvas/Workbook/WinScreen/SkipButton"));
        EngineLoop.RunSeconds(0.5f);
        Assert.Null(GameObject.Find("Canvas/Workbook"));
        Assert.NotNull(GameObject.Find("Canvas/MainMenu"));
        Assert.Null(GameObject.Find("Canvas/MainMenu/BlockPlane"));
        Assert.True(MainManager.Instance.SavedWorksList.CheckSaveOfImageId("20251201_fox"));
        Assert.Empty(Debug.Errors);
    }

    // A cube as the tutorial prefab holds it: 24 vertices, one number cell per face.
    private static GameObject Cube(Transform parent, int colorIndex)
    {
        var go = new GameObject("Cube");
        go.transform.SetParent(parent, false);
        go.AddComponent<VoxCubeItem>().Set("m_colorIndex", colorIndex);
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[24], uv = new Vector2[24] };
        go.AddComponent<MeshRenderer>();
        return go;
    }

    private static TutorialPage Page(Transform parent)
    {
        var page = new GameObject("Page").AddComponent<TutorialPage>();
        page.transform.SetParent(parent, false);
        var close = new GameObject("Close");
        close.SetActive(false);
        return page.Set("m_animator", page.gameObject.AddComponent<Animator>()).Set("m_closeButton", close);
    }

    private static Texture2D Blank(int size)
    {
        var texture = new Texture2D(size, size);
        texture.SetPixels(Enumerable.Repeat(Color.white, size * size).ToArray());
        texture.Apply();
        return texture;
    }

    [Fact]
    public void J20_TutorialCubesGetNumbersAndColours_BrushPaints_OverlayFades_PagesPlay()
    {
        var window = new GameObject("TutorialWindow");
        window.SetActive(false);
        TutorialPage first = Page(window.transform), second = Page(window.transform);
        window.AddComponent<TutorialWindow>().Set("m_pages", new System.Collections.Generic.List<TutorialPage> { first, second });
        var model = new GameObject("Model").AddComponent<Tutorial3DMoveVox>();
        model.transform.SetParent(window.transform, false);
        model.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        GameObject cube = Cube(model.transform, 6);
        var material = new Material(Shader.Find("TutorGray"));
        var gray = new GameObject("Gray").AddComponent<TutorGrayImageAnimationController>();
        gray.Set("m_material", material);
        var image = new GameObject("Res").AddComponent<Image>();
        image.sprite = Sprite.Create(Blank(32), new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f));
        Texture2D authored = image.sprite.texture;
        var loupe = new GameObject("LoupeRes").AddComponent<Image>();
        var brush = new GameObject("Brush");
        brush.SetActive(false);
        var controller = brush.AddComponent<TutorBrushResImageAnimationController>().Set("m_resImage", image).Set("m_loupeResImage", loupe);
        brush.SetActive(true);
        window.SetActive(true);
        EngineLoop.RunFrames(2);

        Mesh mesh = cube.GetComponent<MeshFilter>().mesh;
        Assert.Equal(new Vector2(0.2f, 0.2f), mesh.uv[7]);
        Assert.All(mesh.colors, c => Assert.Equal(new Color(220 / 255f, 77 / 255f, 110 / 255f, 0f).ToString(), c.ToString()));
        Assert.Equal(Vector3.one, model.transform.localScale);

        controller.AnimationEventHandler(0);
        controller.AnimationEventHandler(6);
        Assert.Equal(new Color(174 / 255f, 204 / 255f, 85 / 255f).ToString(), loupe.sprite.texture.GetPixel(15, 11).ToString());
        Assert.Equal(Color.white, authored.GetPixel(14, 14));

        gray.Set("m_alpha", 0.25f);
        EngineLoop.RunFrame();
        Assert.Equal(0.25f, material.GetFloat("_Alpha"));

        Assert.Equal("play", first.GetComponent<Animator>().CurrentState);
        window.GetComponent<TutorialWindow>().NextPage();
        Assert.False(first.gameObject.activeSelf);
        Assert.Equal("play", second.GetComponent<Animator>().CurrentState);
    }

    // The cube's own colour index reaches the tutorial component; with the serialized -1 Start threw.
    [Fact]
    public void TutorialCube_TakesItsColourIndexFromTheCube()
    {
        var model = new GameObject("Model");
        GameObject cube = Cube(model.transform, 1);
        cube.AddComponent<Tutorial3DMoveVoxCube>();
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
        brush.SetActive(false);
        var controller = brush.AddComponent<TutorBrushResImageAnimationController>()
            .Set("m_resImage", image).Set("m_loupeResImage", new GameObject("LoupeRes").AddComponent<Image>());
        brush.SetActive(true);
        Texture2D copy = image.sprite.texture;
        controller.AnimationEventHandler(-1);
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
        full.SetPixel(0, 0, Color.red);
        full.SetPixel(1, 0, Color.blue);
        full.Apply();
        var coloring = new NumberColoring(full, null);
        int completed = 0;
        coloring.OnCompleted += () => completed++;
        var partner = new Color32[] { new Color32(255, 0, 0, 255), new Color32(255, 0, 0, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255) };

        coloring.OnGetImageProgress(partner);
        Assert.False(coloring.IsCompleted);
        Assert.Equal(Color.white, coloring.GetResTexture().GetPixel(1, 0));
        coloring.ColorPixel(1, 0, true, false);
        coloring.ColorPixel(1, 0, false, false);

        Assert.Equal(1, completed);
        Assert.Equal(2, coloring.GetHistory().Steps.Count);
    }
}
