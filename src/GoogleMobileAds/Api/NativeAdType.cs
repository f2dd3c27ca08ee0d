namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The native ad types available for creation.
    /// NOTE: This feature is currently only available for DoubleClick mediation.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// As the only member, this is also the default value 0.
        /// </summary>
        CustomTemplate
    }
}
