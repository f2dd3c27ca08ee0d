namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the gender of the user.
    /// NOTE: This feature is currently only available for DoubleClick mediation.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Unknown is 0, the default for an unset value.
        /// </summary>
        Unknown,
        Male,
        Female
    }
}
