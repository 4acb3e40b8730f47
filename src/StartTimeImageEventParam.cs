/*
 * Tracks whether a saved image is being colored, using a coroutine that waits one second per loop
 * while IsColoring is true. Opening an image stops any running timer before starting a new one.
 */
using Assets.Scripts.Helper;
using System.Collections;
using UnityEngine;

public class StartTimeImageEventParam : UnitySingleton<StartTimeImageEventParam>
{
    Coroutine m_timerCoroutine;
    ISavedWorkData _saved;
    
    public bool IsColoring { get; set; }

    public void OpenImage(ISavedWorkData saved)
    {

        // Stopping first means only one timer coroutine runs at a time.
        if (m_timerCoroutine != null)
        {
            StopColoringImage();
        }

        _saved = saved;
        IsColoring = true;

        m_timerCoroutine = StartCoroutine(StartTimer());
    }

    public void StopColoringImage()
    {
        IsColoring = false;

        if (m_timerCoroutine != null)
            StopCoroutine(m_timerCoroutine);

        m_timerCoroutine = null;
    }

    IEnumerator StartTimer()
    {
        while (IsColoring)
        {
            yield return new UnityEngine.WaitForSeconds(1f);
        }
    }
}
