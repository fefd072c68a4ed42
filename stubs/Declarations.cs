// Stand-ins for types that only the Play Games and Mobile Ads plugin fragments in src/ name
// (IClientImpl, IEventsClient, Stats, the ad client interfaces). Nothing in the game calls them, so
// each is an empty declaration that lets those fragments compile.
namespace GooglePlayGames
{
    public class PlatformConfiguration { }

    public class TokenClient { }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayerStats { }

    public enum CommonStatusCodes { }
}

namespace GooglePlayGames.BasicApi.Events
{
    public enum ResponseStatus { }

    public interface IEvent { }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public class Status { }

    public class PendingResult<R> { }

    public class GoogleApiClient { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class PlayerStats { }

    public class Stats_LoadPlayerStatsResultObject { }
}

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs { }

    public class CustomNativeEventArgs { }
}
