namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the position of an ad view in an app. An ad can be positioned at the top or
    /// bottom of the screen and horizontally centered, left, or right justified. An ad can also be
    /// placed at the center of the screen.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Declaration order fixes the values 0 to 6; reordering shifts any stored integer.
        /// </summary>
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center,
    }
}
