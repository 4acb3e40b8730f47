/*
 * Plays the win sequence for either the 2D number-coloring scene or the 3D voxel scene, chosen by
 * the active scene name. AnimateWin sets the mode, suspends save-on-pause and starts
 * AnimateCoroutine. That coroutine runs the stages in order: hide the panels, zoom out, lock the
 * camera, show a random congratulation, replay the coloring, play particles, then open the win
 * screen through the workbook. A skip button appears after the title; it stops every coroutine and
 * jumps straight to the finished result. is3d, m_fullTex and m_winParticle carry state between
 * these stages.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Assets.Scripts.Helper;

public class WinScreen : MonoBehaviour
{
    /// <summary>
    /// Set only by AnimateWin; it stays false in the 2D scene, and every later stage branches on
    /// it.
    /// </summary>
    bool is3d;

    [SerializeField]
    CameraManager m_cameraManager;
    [SerializeField]
    CameraManager3D m_cameraManager3d;
    [SerializeField]
    RectTransform m_coloringPanel;
    [SerializeField]
    RectTransform m_topPanel;
    [SerializeField]
    Image m_image;
    [SerializeField]
    RectTransform textTransform;
    [SerializeField]
    GameObject m_topParent;
    [SerializeField]
    List<ParticleSystem> m_winParticles = new List<ParticleSystem>();
    [SerializeField]
    NewWorkbook newWorkbook;
    [SerializeField]
    NewWorkbook3D newWorkbook3d;
    [SerializeField]
    CanvasGroup m_skipButtonGroup;

    public string TitleMessage { get; private set; }
    public string CongratulationWord;
    public int winParticleDebugIndex;

    /// <summary>
    /// Copy of the full-color texture made by AnimateProgress2d; SkipClick writes it back into the
    /// result texture.
    /// </summary>
    Texture2D m_fullTex;
    /// <summary>
    /// Picked once per AnimateWin; integer Random.Range excludes its upper bound, so any index of a
    /// non-empty m_winParticles can be chosen.
    /// </summary>
    ParticleSystem m_winParticle;

    public void AnimateWin()
    {
        AdsWrapper.Instance.HideBanner("gameScreen");

        // Only a scene named "GameScene" takes the 3D path; every other scene is treated as 2D.
        if (SceneManager.GetActiveScene().name == "GameScene")
        {
            is3d = true;

            // Save-on-pause stays off until OpenWinScreen has run, either at the end of
            // AnimateCoroutine or in SkipClick.
            newWorkbook3d.DisableSaveOnPause = true;
        }
        else
        {   
            NewWorkbookManager.Instance.DisableSaveOnPause = true;
        }

        m_winParticle = m_winParticles[UnityEngine.Random.Range(0, m_winParticles.Count)];

        m_skipButtonGroup.GetComponent<Button>().onClick.AddListener(() => SkipClick());

        StartCoroutine(AnimateCoroutine());
    }

    /// <summary>
    /// Each yield return StartCoroutine waits for the nested stage to finish, so the stages never
    /// overlap; only the skip-button fades run alongside them.
    /// </summary>
    IEnumerator AnimateCoroutine()
    {
        // 2D & 3D
        yield return StartCoroutine(AnimateHidePanels());
        ForceZoomOut();
        yield return new WaitForSeconds(0.3f);
        // The camera is locked only after ForceZoomOut and a 0.3 s wait.
        DisableCameraManager();
        yield return StartCoroutine(AnimateText());
        ShowSkipButton();

        // 2D / 3D
        if (!is3d)
        {
            yield return StartCoroutine(AnimateProgress2d());

            m_winParticle.gameObject.SetActive(true);
            m_winParticle.Play();
        }
        else
        {
            yield return StartCoroutine(AnimateProgress3d());

            m_winParticle.gameObject.SetActive(true);
            m_winParticle.Play();
        }
       
        // Particles play for two seconds before the skip button fades out; its 12-frame fade
        // overlaps the half-second wait.
        yield return new WaitForSeconds(2);

        HideSkipButton();

        yield return new WaitForSeconds(0.5f);

        OpenWinScreen();

        if (is3d)
        {
            newWorkbook3d.DisableSaveOnPause = false;
        }
        else
        {
            NewWorkbookManager.Instance.DisableSaveOnPause = false;
        }
    }

    /// <summary>
    /// The localized string is a comma-separated list, e.g. "Great, Wow" yields "Great" or "Wow".
    /// Only one leading space is trimmed, and an empty entry makes word[0] throw.
    /// </summary>
    public string GetRandomMessage()
    {
        string message = LocalizationManager.Instance.GetString("congratz_words");
        string[] words = message.Split(',');
        int index = Random.Range(0, words.Length);
        string word = words[index];
        if (word[0] == ' ')
        {
            word = word.Remove(0, 1);
        }
        // The word is stored in CongratulationWord as well as returned; AnimateText also copies it
        // into TitleMessage.
        CongratulationWord = word;
        return word;
    }

    /// <summary>
    /// Fades the top panel's CanvasGroup over 0.3 s while sliding the coloring panel down by its
    /// own height plus 300 units, then deactivates both.
    /// </summary>
    IEnumerator AnimateHidePanels()
    {
        var panelGroup = m_topPanel.GetComponent<CanvasGroup>();

        // top panel
        var toPos = new Vector2(m_coloringPanel.anchoredPosition.x, m_coloringPanel.anchoredPosition.y - (m_coloringPanel.rect.height + 300));

        var animTime = 0.3f;
        var targetTime = Time.time + animTime;
        float t;
        while (Time.time < targetTime)
        {
            // t runs from 0 toward 1 over animTime; lerping from the current position each frame,
            // not a fixed start, makes the slide ease out.
            t = 1 - ((targetTime - Time.time) / animTime);
            panelGroup.alpha = Mathf.Lerp(1, 0, t);
            m_coloringPanel.anchoredPosition = Vector2.Lerp(m_coloringPanel.anchoredPosition, toPos, t);
            yield return null;
        }
        // The loop can exit with t still below 1, so alpha is set to zero explicitly.
        panelGroup.alpha = 0;
        m_coloringPanel.gameObject.SetActive(false);
        panelGroup.gameObject.SetActive(false);
    }

    void ForceZoomOut()
    {
        if (is3d)
        {
            m_cameraManager3d.ForceZoomOut();
        }
        else
        {
            m_cameraManager.ForceZoomOut();
        }
    }

    IEnumerator AnimateText()
    {
        m_topParent.SetActive(true);

        // text
        var txt = textTransform.GetComponent<Text>();
        txt.text = GetRandomMessage();
        TitleMessage = txt.text;
        // The text starts as fully transparent dark gray; the loop below adds 1/6 to alpha per
        // frame, so it is opaque after 6 of the 12 frames.
        txt.color = new Color(50 / 255f, 50 / 255f, 50 / 255f, 0);

        // incr, to fade
        float incr = 0;

        // from nothing to full size
        for(int i = 0; i < 12; i++)
        {
            incr += 1 / 6f;
            txt.color = new Color(50 / 255f, 50 / 255f, 50 / 255f, incr);
            // Vector3.Lerp clamps t at 1, so from about the sixth frame on, the scale sits at 1.6
            // for the remaining frames.
            textTransform.localScale = Vector3.Lerp(textTransform.localScale, new Vector3(1.6f, 1.6f, 1f), incr);

            yield return null;
        }

        // reset to normal scale
        incr = 0f;

        // Shrinks back to scale one over six frames, with t reaching about 1 on the last.
        for (int i = 0; i < 6; i++)
        {
            incr += 1 / 6f;
            textTransform.localScale = Vector3.Lerp(textTransform.localScale, Vector3.one, incr);

            yield return null;
        }
    }

    /// <summary>
    /// Replays the 2D coloring in three passes. It blanks the result texture to white, repaints the
    /// pixels recorded in the history step by step, then fills each remaining non-white pixel of
    /// the full image in shuffled order.
    /// </summary>
    IEnumerator AnimateProgress2d()
    {
        var history = NewWorkbookManager.Instance.NumberColoring.GetHistory();

        var resTexture = NewWorkbookManager.Instance.NumberColoring.GetResTexture();
        var fullTexture = NewWorkbookManager.Instance.NumberColoring.GetFullTexture();

        // fill back texture
        m_fullTex = new Texture2D(fullTexture.width, fullTexture.height);

        // m_fullTex is assigned before this coroutine's first yield, so it already exists by the
        // time the skip button can be clicked.
        m_fullTex.SetPixels((Color[])fullTexture.GetPixels().Clone());

        var width = m_fullTex.width;
        var height = m_fullTex.height;

        var pixels = resTexture.GetPixels();

        for(int i=0; i<pixels.Length; i++)
        {
            pixels[i] = Color.white;
        }

        resTexture.SetPixels(pixels);
        resTexture.Apply();

        yield return null;

        var coloredFromHistory = new bool[width, height];

        int pixelsPerFrame = 0;

        // divisor for animation (fast = smaller)
        pixelsPerFrame = history == null || history.Steps == null ? 0 : history.Steps.Count / 5 / 5;

        var fullPixels = m_fullTex.GetPixels();

        int framePixelFillIncrement = 0;

        // Color first from history
        if (history != null && history.Steps != null)
        {
            
            for (int step = 0; step < history.Steps.Count; step++)
            {
                var currentStep = history.Steps[step];
                if (currentStep == null || currentStep.Vectors == null)
                {
                    continue;
                }

                // A vector outside the texture throws out of the inner loop, so the rest of that
                // step is skipped and only the message is logged.
                try
                {
                    for (int i = 0; i < currentStep.Vectors.Count; i++)
                    {
                        var vector = currentStep.Vectors[i];
                        if (vector == null)
                        {
                            continue;
                        }

                        // Pixel (x, y) sits at x + y * width in the row-major array from
                        // GetPixels; the flag stops the second pass from repainting it.
                        resTexture.SetPixel(vector.X, vector.Y, fullPixels[vector.X + vector.Y * width]);

                        coloredFromHistory[vector.X, vector.Y] = true;
                    }
                }
                catch (System.Exception ex)
                {
                    Debug.Log(ex.Message);
                }

                framePixelFillIncrement += currentStep.Vectors.Count;

                if (framePixelFillIncrement >= pixelsPerFrame)
                {
                    resTexture.Apply();
                    framePixelFillIncrement = 0;

                    yield return null;
                }
            }

            resTexture.Apply();
        }

        framePixelFillIncrement = 0;

        // Then color into place
        pixelsPerFrame = 0;

        var pixelsRes = resTexture.GetPixels();

        yield return null;

        var recalculatedToColorPositions = new List<int>();
        // Positions are flat indices into fullPixels; white ones are skipped because the result
        // texture was already filled with white.
        for (int i = 0; i < pixelsRes.Length; i++)
        {
            if(fullPixels[i] != Color.white)
            {
                recalculatedToColorPositions.Add(i);
            }
        }
        // shuffle
        recalculatedToColorPositions.Shuffle();

        // pixelsPerFrame was reset to 0 above, so this branch always runs: Count / 100. For
        // example, 10,000 positions give 100 pixels per frame; fewer than 100 positions give 0,
        // which yields after every pixel.
        if (pixelsPerFrame == 0)
        {
            // 5s of animation for final filling
            pixelsPerFrame = recalculatedToColorPositions.Count / 5 / 20;
        }

        // fill missing pixels correct color
        for (int i = 0; i < recalculatedToColorPositions.Count; i++)
        {
            // Converts the flat index to coordinates: with width 256, index 515 gives x = 515 %
            // 256 = 3 and y = 515 / 256 = 2. Only pixels not painted from history count toward the
            // frame budget.
            if (!coloredFromHistory[recalculatedToColorPositions[i] % width, recalculatedToColorPositions[i] / width])
            {
                framePixelFillIncrement++;
                var color = fullPixels[recalculatedToColorPositions[i]];
                resTexture.SetPixel(recalculatedToColorPositions[i] % width, recalculatedToColorPositions[i] / width, color);
                if (framePixelFillIncrement >= pixelsPerFrame)
                {
                    resTexture.Apply();
                    framePixelFillIncrement = 0;

                    yield return null;
                }
            }
        }

        resTexture.Apply();
    }

    /// <summary>
    /// Hides every voxel cube, then reveals them one palette color at a time, for color indices 1
    /// through the palette count; cubes with any other ColorIndex stay hidden on this path.
    /// </summary>
    IEnumerator AnimateProgress3d()
    {
        var cubes = UnitySingleton<GameController>.Instance.VoxCubeItems;

        for (int i = 0; i < cubes.Count; i++)
        {
            cubes[i].SetVisible(false);
        }
        
        int colorCount = UnitySingleton<GameController>.Instance.ColorSettings.GetColorPaletteList().Count();
        
        int colorIndex = 1;
        while (colorIndex < colorCount + 1)
        {
            for (int j = 0; j < cubes.Count; j++)
            {
                if (cubes[j].ColorIndex == colorIndex)
                {
                    cubes[j].SetVisible(true);

                    // The yield depends on the cube's list index, not on how many cubes were
                    // shown, so a frame ends after each matching cube whose index is a multiple of
                    // 4.
                    if (j % 4 == 0)
                    {
                        yield return null;
                    }
                }
            }
            colorIndex++;
        }
    }

    void DisableCameraManager()
    {
        if (is3d)
        {
            m_cameraManager3d.IsCameraManagerDisabled = true;
        }
        else
        {
            m_cameraManager.IsCameraManagerDisabled = true;
        }
    }

    /// <summary>
    /// Hands control to the OkButtonClick of the workbook for the current mode; called both at the
    /// end of the sequence and on skip.
    /// </summary>
    void OpenWinScreen()
    {
        if (is3d)
        {
            newWorkbook3d.OkButtonClick();
        }
        else
        {
            newWorkbook.OkButtonClick();
        }
    }

    void ShowSkipButton()
    {
        m_skipButtonGroup.gameObject.SetActive(true);

        StartCoroutine(ShowSkipButtonCoroutine());
    }

    /// <summary>
    /// Raises alpha from 1/12 up to 1 over 12 frames.
    /// </summary>
    IEnumerator ShowSkipButtonCoroutine()
    {
        for(int i=0; i<12; i++)
        {
            m_skipButtonGroup.alpha = (i + 1) / 12f;

            yield return null;
        }
    }

    void HideSkipButton()
    {
        StartCoroutine(HideSkipButtonCoroutine());
    }

    IEnumerator HideSkipButtonCoroutine()
    {
        // Disabling the Button first means a click during the fade no longer fires SkipClick.
        m_skipButtonGroup.GetComponent<Button>().enabled = false;

        int frames = 12;
        for (int i=0; i<frames; i++)
        {
            // Alpha steps from 12/12 down to 1/12; the object is then deactivated instead of
            // reaching zero.
            m_skipButtonGroup.alpha = (frames - i) / (float)frames;

            yield return null;
        }

        m_skipButtonGroup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ends the sequence wherever it is and shows the finished result at once: in 3D all cubes
    /// become visible, in 2D m_fullTex is copied over the result texture. This path starts no
    /// particles.
    /// </summary>
    void SkipClick()
    {
        m_skipButtonGroup.GetComponent<Button>().enabled = false;

        // Ends AnimateCoroutine and every nested stage and fade started on this component, so none
        // of them keeps writing to the texture, cubes or alpha afterwards.
        StopAllCoroutines();
        m_skipButtonGroup.gameObject.SetActive(false);

        if (is3d)
        {
            var cubes = UnitySingleton<GameController>.Instance.VoxCubeItems;
            for (int i = 0; i < cubes.Count; i++)
            {
                cubes[i].SetVisible(true);
            }
        }
        else
        {
            Texture2D resTexture = NewWorkbookManager.Instance.NumberColoring.GetResTexture();
            resTexture.SetPixels(m_fullTex.GetPixels());
            resTexture.Apply();
        }

        OpenWinScreen();

        // StopAllCoroutines cut AnimateCoroutine's tail, so save-on-pause is turned back on here.
        if (is3d)
        {
            newWorkbook3d.DisableSaveOnPause = false;
        }
        else
        {
            NewWorkbookManager.Instance.DisableSaveOnPause = false;
        }
    }
}
