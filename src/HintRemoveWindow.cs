/*
 * Fades a CanvasGroup-backed hint panel in after a 0.7 second delay, keeps it visible for 4
 * seconds, then fades it out, with each fade taking 12 frames. Show and Hide both fetch the
 * CanvasGroup again before starting their coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class HintRemoveWindow : MonoBehaviour
{
    CanvasGroup m_canvasGroup;

    [SerializeField]
    Text uiText;

    public void Show(string message = null)
    {
        uiText.text = message;

        m_canvasGroup = GetComponent<CanvasGroup>();

        StartCoroutine(FadeShow());
    }

    public void Hide()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();

        StartCoroutine(FadeHide());
    }

    IEnumerator FadeShow()
    {
        yield return new WaitForSeconds(0.7f);

        float alpha = 0;
        m_canvasGroup.alpha = 0;

        int frames = 12;
        for (int i = 0; i < frames; i++)
        {
            alpha += 1.0f / frames;
            m_canvasGroup.alpha = alpha;
            yield return null;
        }

        // Twelve steps of 1/12 land near 1 but may drift in float, so alpha is set to exactly 1.
        m_canvasGroup.alpha = 1;

        yield return new WaitForSeconds(4);
        Hide();
    }

    IEnumerator FadeHide()
    {
        float alpha = 1;
        // A fade-out jumps to full opacity first, even if a fade-in was cut off partway.
        m_canvasGroup.alpha = 1;

        int frames = 12;
        for (int i = 0; i < frames; i++)
        {
            alpha -= 1.0f / frames;
            m_canvasGroup.alpha = alpha;
            yield return null;
        }
        m_canvasGroup.alpha = 0;
    }

    public void CloseButtonClick()
    {
        // Stopping a running FadeShow keeps its delayed Hide from starting a second fade-out.
        StopAllCoroutines();
        Hide();
        AudioManager.Instance.PlayClick();
		AnalyticsManager.Instance.AlertHideColoredAction(AppData.HideCompleted);
    }
}
