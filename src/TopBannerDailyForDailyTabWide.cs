/// <summary>
/// A wide variant that differs only in its banner type.
/// </summary>
public class TopBannerDailyForDailyTabWide : TopBannerDailyForDailyTab
{
    public override TopBannerTypes BannerType
    {
        get { return TopBannerTypes.DailyForDailyTabWide; }
    }
}
