/*
 * Declares an ad loader that loads from a request and reports custom template ads or failures
 * through events.
 */
namespace GoogleMobileAds.Common
{
    using System;
    using GoogleMobileAds.Api;
  
    public interface IAdLoaderClient
    {
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        void LoadAd(AdRequest request);
    }
}
