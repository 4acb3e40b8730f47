/*
 * Leaderboard start positions begin at 1; zero names no member.
 */
namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardStart
	{
		TopScores = 1,
		PlayerCentered
	}
}
