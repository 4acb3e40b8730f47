using Assets.Scripts.Helper;
using System.Collections;
using UnityEngine;

public class StartTimeImageEventParam : UnitySingleton<StartTimeImageEventParam>
{
    Coroutine corutine;
    ISavedWorkData _saved;
    
    public bool IsColoring { get; set; }

    public void OpenImage(ISavedWorkData saved)
    {

        // Stops the previous timer first, so only one timer coroutine runs per opened image.
        if (corutine != null)
        {
            StopColoringImage();
        }

        _saved = saved;
        IsColoring = true;

        corutine = StartCoroutine(StartTimer());
    }

    public void StopColoringImage()
    {
        IsColoring = false;

        // The flag is cleared before stopping, so a loop still running would end on its next
        // check.
        if (corutine != null)
            StopCoroutine(corutine);

        corutine = null;
    }

    IEnumerator StartTimer()
    {
        // Ticks once per second until coloring stops.
        while (IsColoring)
        {
            yield return new UnityEngine.WaitForSeconds(1f);
        }
    }
}
