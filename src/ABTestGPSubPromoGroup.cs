/// <summary>
/// Groups for the Google Play subscription promo test; Undefined is the zero default.
/// </summary>
public enum ABTestGPSubPromoGroup
{
	Undefined,
	test_sub_promo_out_gp,
	test_sub_promo_current_gp,
	test_sub_promo_1_gp,
	test_sub_promo_2_gp,
	test_sub_promo_3_gp
}
