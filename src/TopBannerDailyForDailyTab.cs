/*
 * A daily banner that is not auto-shown, with a header holding today's month name and day. It
 * re-translates on every enable, so the date stays current.
 */
using System;
using UnityEngine;

public class TopBannerDailyForDailyTab : TopBannerDaily
{
    [SerializeField] private bool m_isActiveDaily = true;

    public override bool IsNeedToShow
    {
        get { return false; }
    }

    public override TopBannerTypes BannerType
    {
        get { return TopBannerTypes.DailyForDailyTab; }
    }

    public bool IsActiveDaily
    {
        get { return m_isActiveDaily; }
    }

    protected override void TranslateTexts()
    {
        var key = LocalizationManager.Instance.GetString(m_headerString);
        var now = DateTime.Today;
        var monthNum = now.Month;
        // Zero-pads the month: March gives "month_03", November gives "month_11".
        var monthKey = "month_" + (monthNum < 10 ? "0" : string.Empty) + monthNum;
        var monthStr = LocalizationManager.Instance.GetString(monthKey);
        // The localized header is a format string that takes {0} as the month name and {1} as the
        // day of month.
        m_header.text = string.Format(key, monthStr, now.Day);
        m_description.text = LocalizationManager.Instance.GetString(m_descriptionString);
    }

    protected void OnEnable()
    {
        TranslateTexts();
    }
}
