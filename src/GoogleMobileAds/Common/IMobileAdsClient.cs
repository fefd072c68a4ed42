/*
 * Declares one call that initializes mobile ads with an app ID.
 */
namespace GoogleMobileAds.Common
{
    public interface IMobileAdsClient
    {
        void Initialize(string appId);
    }
}
