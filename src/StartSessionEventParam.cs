/*
 * Holds static details of how the app was launched and reports them as a session start after a
 * five-second delay. Resuming from pause marks the load type as AltTab.
 */
using UnityEngine;
using System.Collections;


public class StartSessionEventParam : MonoBehaviour {
    public static LoadType LoadTypeParam = LoadType.New;
    public static LoadBy LoadByParam = LoadBy.Icon;

    public enum LoadBy
    {
        Undefined,
        Push,
        Local,
        Icon
    }
    public enum LoadType
    {
        Undefined,
        AltTab,
        New
    }

    public static void ApplicationPause(bool pause)
    {
        if (!pause)
            LoadTypeParam = LoadType.AltTab;

    }
    public static IEnumerator SendEvent()
    {
        yield return new WaitForSeconds(5f);
        AnalyticsManager.Instance.StartSession(AppData.SessionId, SystemToolsWrapper.GetAppSize(false),
            LoadTypeParam.ToString(), LoadByParam.ToString());
        // Only LoadBy goes back to Icon after reporting. LoadType stays AltTab once a resume has
        // set it.
        LoadByParam = LoadBy.Icon;

    }
}
