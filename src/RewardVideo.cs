using UnityEngine;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;
using UnityEngine.UI;
using System;

public class RewardVideo : MonoBehaviour {
    public GameObject panel;
    public GameObject ErrorText;
    public static RewardVideo Instance { get; set; }
    private RewardBasedVideoAd rewardBasedVideo;

    public static bool rewarded;
    public static bool adplaying = false;
    public static bool fail;

    private void Start()
    {
       

        // A single instance is kept across scene loads. Its handlers are attached to the shared
        // rewarded-video ad; one from a reloaded scene takes over from the kept one, whose handlers
        // are released when it is destroyed.
        if (Instance != null)
        {
            Destroy(Instance.gameObject);
        }
        Instance = this;
        DontDestroyOnLoad(this.gameObject);
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        adplaying = false;
        // Called when an ad request has successfully loaded.
        rewardBasedVideo.OnAdLoaded += HandleOnAdLoaded;
        // Called when an ad request failed to load.
        rewardBasedVideo.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        // Called when an ad is shown.
        rewardBasedVideo.OnAdOpening += HandleOnAdOpening;
        // Called when the ad starts to play.
        rewardBasedVideo.OnAdStarted += HandleOnAdStarted; 
        // Called when the user should be rewarded for watching a video.
        rewardBasedVideo.OnAdRewarded += HandleOnAdRewarded;
        // Called when the ad is closed.
        rewardBasedVideo.OnAdClosed += HandleOnAdClosed;
        // Called when the ad click caused the user to leave the application.
        rewardBasedVideo.OnAdLeavingApplication += HandleOnAdLeavingApplication;

        LoadRewardVideo();
    }

    private void OnDestroy()
    {
        rewardBasedVideo.OnAdLoaded -= HandleOnAdLoaded;
        rewardBasedVideo.OnAdFailedToLoad -= HandleOnAdFailedToLoad;
        rewardBasedVideo.OnAdOpening -= HandleOnAdOpening;
        rewardBasedVideo.OnAdStarted -= HandleOnAdStarted;
        rewardBasedVideo.OnAdRewarded -= HandleOnAdRewarded;
        rewardBasedVideo.OnAdClosed -= HandleOnAdClosed;
        rewardBasedVideo.OnAdLeavingApplication -= HandleOnAdLeavingApplication;
    }
    
    private void FixedUpdate()
    {
        // The revive sets the scale to 0.5. With a 0.02 fixed step, each step adds 0.01, so it
        // takes about 50 steps to reach 1. It can end slightly above 1.
        if (Time.timeScale < 1)
        {
            Time.timeScale += Time.deltaTime * 0.5f;
        }
    }

    public void LoadRewardVideo()
    { 

        string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";

        rewardBasedVideo.LoadAd(new AdRequest.Builder().Build(), adUnitId);
    }

    public void ShowRewardVideo()
    {
        if(rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
            adplaying = true;
            
        }
        else
        {
            // Starts a new load when none is ready. The player has to tap again once it loads.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                Error("Ad is loading");
                LoadRewardVideo();
               
            }
            else
            {
                Error("No Internet Connection");
            }
        }
    }

    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // The first failed load is silent. Later failures show an error, because fail is never
        // cleared here.
        if (fail)
        {
            Error("Failed to load ad");
            
        }
        else
        {
            fail = true;
        }
    }

    public void HandleOnAdOpening(object sender, EventArgs args)
    {
        adplaying = true;
    }

    public void HandleOnAdStarted(object sender, EventArgs args)
    {
        adplaying = true;
    }

    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        // Revives only if the reward event fired before this ad closed; the reward is used up.
        if (rewarded)
        {
            rewarded = false;
            ClosePanel();
            Time.timeScale = 0.5f;
            BirdMove.Resurrect();
        }
        adplaying = false;
        
        
    }

    public void HandleOnAdRewarded(object sender, Reward args)
    {
        rewarded = true;
    }

    public void HandleOnAdLeavingApplication(object sender, EventArgs args)
    {
    }

    public void ClosePanel()
    {
        panel.SetActive(false);
    }

    public void Error(string err)
    {
        ErrorText.SetActive(true);
        BirdMove.errtime = 3f;
        ErrorText.GetComponent<Text>().text = "Error: " + err;
    }
}
