namespace GoogleMobileAds.Api
{
    /// <summary>
    /// CustomTemplate is the only member and also the default.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// Custom template native ad type.
        /// </summary>
        CustomTemplate = 0,
    }
}
