/// <summary>
/// Groups for the test_categories split; Undefined, value zero, is the default.
/// </summary>
public enum ABTestCatGroup
{
	Undefined,
	test_categories_out,
	test_categories_current,
	test_categories_displayed
}
