/// <summary>
/// Color groups for the trial test, from a current red variant to an out group, with Undefined as
/// the zero default.
/// </summary>
public enum ABTestColorGroup
{
	Undefined,
	Test_trial_color_current_red,
	Test_trial_color_yellow,
	Test_trial_color_red,
	Test_trial_color_pink,
	Test_trial_color_blue,
	Test_trial_color_green,
	Test_trial_color_violet,
	Test_trial_color_purple,
	Test_trial_color_orange,
	Test_trial_color_glowing,
	Test_trial_color_out
}
