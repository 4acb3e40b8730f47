/*
 * Where data is read from: cache or network, or network only; ReadCacheOrNetwork is the default.
 */
namespace GooglePlayGames.BasicApi
{
	public enum DataSource
	{
		ReadCacheOrNetwork,
		ReadNetworkOnly
	}
}
