/// <summary>
/// Groups for the test_inter split; Undefined, value zero, is the default.
/// </summary>
public enum ABTeseInterGroup
{
	Undefined,
	test_inter_out,
	test_inter_current,
	test_inter_start
}
