// Stand-in for the Google Mobile Ads SDK types that the game names and src/GoogleMobileAds/ lacks. An ad
// service is not rebuilt: this is a plain stand-in. A rewarded video loads unless the network is off,
// and Show plays the loaded one through its events, posted to the main-thread context so that they
// come after Show has returned.
using System;
using System.Threading;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() => new AdRequest();
		}
	}

	public class AdSize { }
	public class Reward : EventArgs { }
	public class AdFailedToLoadEventArgs : EventArgs { }
	public class CustomNativeEventArgs : EventArgs { }

	public class RewardBasedVideoAd
	{
		bool loaded;

		public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public void LoadAd(AdRequest request, string adUnitId) => Later(() =>
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
				return;
			}
			loaded = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		});

		public bool IsLoaded() => loaded;

		/// <summary>Plays the loaded ad to its end and uses it up.</summary>
		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			Later(() =>
			{
				OnAdOpening?.Invoke(this, EventArgs.Empty);
				OnAdStarted?.Invoke(this, EventArgs.Empty);
				OnAdRewarded?.Invoke(this, new Reward());
				OnAdClosed?.Invoke(this, EventArgs.Empty);
			});
		}

		static void Later(Action action) => (SynchronizationContext.Current ?? new SynchronizationContext()).Post(_ => action(), null);
	}
}
