/// <summary>
/// Groups pairing a rewarded yes or no choice with content difficulty, plus None, SEARCHING and the
/// zero-valued Undefined.
/// </summary>
public enum ABTestGroup
{
	Undefined,
	None,
	RewardedNo_ContentMedium,
	RewardedYes_ContentMedium_New,
	RewardedYes_ContentHard,
	RewardedNo_ContentHard,
	RewardedNo_ContentEasy,
	RewardedNo_ContentMedium_Old,
	Rewarded_yes_content_medium_no1screen,
	Rewarded_yes_content_hard_no1screen,
	RewardedNo_ContentMedium_Revealed,
	SEARCHING
}
