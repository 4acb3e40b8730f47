/*
 * A Result that also carries PlayerStats, read through getPlayerStats.
 */
using System.Xml.XPath;

using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Games.Stats {
	public interface Stats_LoadPlayerStatsResult : Result
	{
		PlayerStats getPlayerStats();
	}
}
