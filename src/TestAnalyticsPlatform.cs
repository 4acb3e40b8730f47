/*
 * An analytics platform whose two send overloads both pass the event to the base Log, with null
 * parameters when none are given.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestAnalyticsPlatform : AnalyticsPlatform
{

    public override void Init()
    {
        base.Init();
    }

    protected override void SendEventInternal(AnalyticsEvents eventType)
    {
        Log(eventType, null);
    }
    protected override void SendEventInternal(AnalyticsEvents eventType, Dictionary<string, object> parameters)
    {

        Log(eventType, parameters);
    }

}
