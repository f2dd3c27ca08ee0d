using System;

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// IBannerView client.
    /// </summary>
    public interface IBannerClient
    {
        /// <summary>
        /// Called when an ad request has successfully loaded.
        /// </summary>
        event EventHandler<EventArgs> OnAdLoaded;

        /// <summary>
        /// Called when an ad request failed to load.
        /// </summary>
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// Called when an ad opens an overlay that covers the screen.
        /// </summary>
        event EventHandler<EventArgs> OnAdOpening;

        /// <summary>
        /// Called when the user is about to return to the application after tapping on an ad.
        /// </summary>
        event EventHandler<EventArgs> OnAdClosed;

        /// <summary>
        /// Called when an ad is clicked.
        /// </summary>
        event EventHandler<EventArgs> OnAdLeavingApplication;

        /// <summary>
        /// Create the banner view.
        /// </summary>
        void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);

        /// <summary>
        /// Create the banner view.
        /// </summary>
        void CreateBannerView(string adUnitId, AdSize adSize, int x, int y);

        /// <summary>
        /// Loads the ad.
        /// </summary>
        void LoadAd(AdRequest request);

        /// <summary>
        /// Shows the ad on the screen.
        /// </summary>
        void ShowBannerView();

        /// <summary>
        /// Hides the ad from the screen.
        /// </summary>
        /// <remarks>
        /// Note that the ad will continue to refresh.
        /// </remarks>
        void HideBannerView();

        /// <summary>
        /// Destroy the banner view.
        /// </summary>
        void DestroyBannerView();
    }
}
