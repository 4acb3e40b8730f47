/// <summary>
/// Groups for the iOS subscription promo test; Undefined is the zero default.
/// </summary>
public enum ABTestIosSubPromoGroup
{
	Undefined,
	test_sub_promo_out,
	test_sub_promo_current,
	test_sub_promo_12,
	test_sub_promo_13,
	test_sub_promo_12sale,
	test_sub_promo_13sale
}
