/*
 * Declares loading player stats through an API client into a pending result, and a result that
 * carries player stats.
 */
namespace Com.Google.Android.Gms.Games.Stats
{
    public interface Stats
    {
        Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(Com.Google.Android.Gms.Common.Api.GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
    }
}
namespace Com.Google.Android.Gms.Games.Stats
{
    public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result
    {
        PlayerStats getPlayerStats();
    }
}
