/// <summary>
/// Subscription product kinds; the zero default is one_week_subscription.
/// </summary>
public enum SubscriptionType
{
	one_week_subscription,
	one_month_subscription,
	one_year_subscription,
	remove_ads,
	one_week_subscription_sale50,
	six_months_subscription
}
