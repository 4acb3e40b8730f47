// Stand-in for the Google Play services Java binding classes that src's Com.Google.Android.Gms interfaces name.
// Nothing calls those interfaces, so these are empty shapes; Stats_LoadPlayerStatsResultObject is a plain class
// (src holds the Stats_LoadPlayerStatsResult interface it would implement).
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }

    public class PendingResult<R>
    {
    }

    public class GoogleApiClient
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class PlayerStats
    {
    }

    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
