/// <summary>
/// Top banner kinds stored in one byte; Subscription is the zero default.
/// </summary>
public enum TopBannerTypes : byte
{
	Subscription,
	Url,
	OtherApp,
	FbBonus,
	Daily,
	DailyForDailyTab,
	DailyForDailyTabWide,
	SubscriptionSettings
}
