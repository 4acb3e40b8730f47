/// <summary>
/// Trial text test groups; Undefined, value zero, marks an unset group.
/// </summary>
public enum ABTestTextGroup
{
	Undefined,
	Test_trial_current_text,
	Test_trial_current_compliant,
	Test_trial_current_withprice,
	Test_trial_current_text_out
}
