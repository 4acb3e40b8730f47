/// <summary>
/// Subscription price test groups; Undefined, value zero, marks an unset group.
/// </summary>
public enum ABTestSubPrice
{
	Undefined,
	test_sub_price_out,
	test_sub_price_week8_current,
	test_sub_price_week10_trial7
}
