using UnityEngine;

/// <summary>
/// Behaves as an other-app banner shown only while its bonus pack is absent from
/// AppData.OpenedBonuses.
/// </summary>
public class TopBannerFbBonus : TopBannerOtherApp
{
    [SerializeField] private string m_bonusPack = string.Empty;

    public override TopBannerTypes BannerType
    {
        get { return TopBannerTypes.FbBonus; }
    }

    public override bool IsNeedToShow
    {
        get { return !AppData.OpenedBonuses.Contains(m_bonusPack); }
    }
}
