/*
 * Stats service: loadPlayerStats takes a client and a flag, returning a pending player-stats
 * result.
 */
using System.Xml.XPath;

using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Games.Stats {
	public interface Stats
	{
		PendingResult<global::Com.Google.Android.Gms.Games.Stats.Stats_LoadPlayerStatsResultObject> loadPlayerStats(GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
	}
}
