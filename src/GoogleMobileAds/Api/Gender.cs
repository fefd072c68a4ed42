namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Unknown = 0, so it is also the default value.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Unknown gender.
        /// </summary>
        Unknown = 0,
  
        /// <summary>
        /// Male gender.
        /// </summary>
        Male = 1,
  
        /// <summary>
        /// Female gender.
        /// </summary>
        Female = 2,
    }
}
