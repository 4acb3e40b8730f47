/*
 * Library tab button showing today's day of month, refreshed by a coroutine that waits until just
 * after midnight, with the day text colored to match the highlight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyTabButton : LibraryTabButton
{
    [SerializeField]
    private Text m_dayField;

    private DateTime m_today = DateTime.MinValue;

    private void Awake()
    {
        base.StartCoroutine(UpdateDateCoroutine());
    }

    private IEnumerator UpdateDateCoroutine()
    {
        while (true)
        {
           // Waits until one second past the next midnight; at 23:59:00 that is 61 seconds.
           yield return new WaitForSeconds((float)(DateTime.Today + new TimeSpan(1,0,0,1) - DateTime.Now).TotalSeconds);
            m_today = DateTime.Today;
            UpdateDate();
        }
    }

    public override void SetHighlighted(bool value)
    {
        base.SetHighlighted(value);
        m_dayField.color = !value ? m_nonactiveColor : m_activeColor;
    }

    private void OnEnable()
    {
        // Coroutines stop when the object is disabled, so enabling restarts exactly one waiting
        // loop and refreshes the day at once.
        base.StopAllCoroutines();
        base.StartCoroutine(UpdateDateCoroutine());
        UpdateDate();
    }

    private void UpdateDate()
    {
        m_dayField.text = DateTime.Today.Day.ToString();
    }

    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            m_dayField.text = DateTime.Today.Day.ToString();
            // The wait counts game time, which stood still during the pause, so it starts again
            // for the current time (an inactive button does so in OnEnable).
            if (isActiveAndEnabled)
            {
                OnEnable();
            }
        }
    }
}
