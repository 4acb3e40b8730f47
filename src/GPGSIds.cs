/// <summary>
/// String constants for game service ids; leaderboard_first is the only one declared.
/// </summary>
public static class GPGSIds
{
	public const string leaderboard_first = "LEADERBOARD_ID_PLACEHOLDER";
}
