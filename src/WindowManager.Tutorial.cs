using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The tutorial, made as its prefab would be: a page where the brush colours a picture seen also in the loupe, under a
// grey overlay that fades, and a page with a 3D model of numbered cubes. Each page's close button, shown by the end
// of its animation, goes on to the next page. The art is a blank placeholder.
public partial class WindowManager
{
    // The first colouring screen on the device opens it; the saved settings keep that it was opened.
    public void OpenTutorialOnce()
    {
        if (AppData.TutorialShown)
        {
            return;
        }
        AppData.TutorialShown = true;
        var window = Create<TutorialWindow>("TutorialWindow");
        TutorialPage colour = TutorialPage(window, "ColourPage", "tutorial_colour");
        var blank = new Texture2D(32, 32);
        blank.SetPixels(Enumerable.Repeat(Color.white, 32 * 32).ToArray());
        blank.Apply();
        var picture = SceneLoader.Add<Image>("Picture", colour.transform);
        picture.sprite = Sprite.Create(blank, new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f));
        var gray = SceneLoader.Add<Image>("Gray", colour.transform);
        gray.material = new Material(Shader.Find("TutorGray"));
        gray.gameObject.AddComponent<TutorGrayImageAnimationController>().Set("m_material", gray.material);
        var loupe = SceneLoader.Add<Image>("LoupePicture", colour.transform);
        colour.gameObject.AddComponent<TutorBrushResImageAnimationController>().Set("m_resImage", picture).Set("m_loupeResImage", loupe);
        // The art lets the finger through to the page's close button.
        picture.raycastTarget = gray.raycastTarget = loupe.raycastTarget = false;

        TutorialPage model = TutorialPage(window, "ModelPage", "tutorial_3d");
        var vox = new GameObject("Model").AddComponent<Tutorial3DMoveVox>();
        vox.transform.SetParent(model.transform, false);
        for (int i = 1; i <= 6; i++)
        {
            var cube = new GameObject("Cube").AddComponent<VoxCubeItem>().Set("m_colorIndex", i);
            cube.transform.SetParent(vox.transform, false);
            cube.transform.localPosition = new Vector3(i % 3, i / 3, 0f);
            cube.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[24], uv = new Vector2[24] };
            cube.gameObject.AddComponent<MeshRenderer>();
        }
        window.Set("m_pages", new List<TutorialPage> { colour, model });
        Open(window);
    }

    private static TutorialPage TutorialPage(TutorialWindow window, string name, string key)
    {
        RectTransform page = SceneLoader.Node(name, window.transform);
        page.gameObject.SetActive(false);
        Text title = SceneLoader.TranslatedLabel("Title", page, key);
        ((RectTransform)title.transform).anchorMin = new Vector2(0f, 0.85f);
        Button close = SceneLoader.TranslatedButton("CloseButton", page, "ok", window.NextPage);
        PlaceButton(close, -700f);
        close.gameObject.SetActive(false);
        return page.gameObject.AddComponent<TutorialPage>()
            .Set("m_animator", page.gameObject.AddComponent<Animator>()).Set("m_closeButton", close.gameObject);
    }
}
