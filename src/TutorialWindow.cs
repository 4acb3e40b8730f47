/*
 * Start reports the opening to analytics and then calls NextPage. NextPage stops and hides the
 * page on screen, advances m_current, then shows and plays the next page. Stepping past the last
 * page goes through CloseButtonClick, so the closing is reported too.
 */
using System.Collections.Generic;
using UnityEngine;

// The tutorial: its pages play one after another; the last page's close button closes it.
public class TutorialWindow : BaseWindow
{
    [SerializeField]
    private List<TutorialPage> m_pages = new List<TutorialPage>();

    /// <summary>
    /// -1 means no page is shown yet, so the first NextPage hides nothing and moves to page 0.
    /// </summary>
    private int m_current = -1;

    protected override string WindowName
    {
        get { return null; }
    }

    private void Start()
    {
        AnalyticsManager.Instance.TutorialOpened();
        NextPage();
    }

    public void NextPage()
    {
        if (m_current >= 0)
        {
            m_pages[m_current].Stop();
            m_pages[m_current].gameObject.SetActive(false);
        }
        m_current++;
        // With an empty page list, the first NextPage closes the window straight away.
        if (m_current >= m_pages.Count)
        {
            CloseButtonClick();
            return;
        }
        m_pages[m_current].gameObject.SetActive(true);
        m_pages[m_current].Play();
    }

    public override void CloseButtonClick()
    {
        AnalyticsManager.Instance.TutorialClosed();
        base.CloseButtonClick();
    }
}
