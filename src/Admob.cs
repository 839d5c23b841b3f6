using UnityEngine;
using GoogleMobileAds.Api;
using System;

public class Admob : MonoBehaviour
{
	public static Admob instance;
	public string ad_banner_id;
	public string ad_interstitial_id;
	public string ad_video_id;
	public bool use_banners;
	public bool use_interstitials;
	public bool use_video;
	private bool rewardBasedEventHandlersSet;

	private BannerView bannerView;
	private InterstitialAd interstitial;
	public RewardBasedVideoAd rewardBasedVideo;
	
	void Start()
	{
		DontDestroyOnLoad(this.gameObject);
		instance = this;

		if (use_banners)
		{
			bannerView = new BannerView(ad_banner_id, AdSize.SmartBanner, AdPosition.Top);
			bannerView.LoadAd(new AdRequest.Builder().AddTestDevice("TEST_DEVICE_ID").AddKeyword("game").AddExtra("incl_cat", "games,craft").SetGender(Gender.Female).Build());
			bannerView.Show();
		}

		if (use_interstitials)
		{
			interstitial = new InterstitialAd(ad_interstitial_id);
			interstitial.LoadAd(new AdRequest.Builder().AddTestDevice("TEST_DEVICE_ID").AddKeyword("game").AddExtra("incl_cat", "games,craft").SetGender(Gender.Female).Build());
			interstitial.OnAdClosed += HandleAdClosed;
		}

		if (use_video)
		{
			// Get singleton reward based video ad reference.
			this.rewardBasedVideo = RewardBasedVideoAd.Instance;

			// RewardBasedVideoAd is a singleton, so handlers should only be registered once.
			if (!this.rewardBasedEventHandlersSet)
			{
				// Called when an ad request has successfully loaded.
				this.rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
				// Called when an ad request failed to load.
				this.rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
				// Called when an ad is shown.
				this.rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
				// Called when the ad starts to play.
				this.rewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
				// Called when the user should be rewarded for watching a video.
				this.rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
				// Called when the ad is closed.
				this.rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
				// Called when the ad click caused the user to leave the application.
				this.rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;

				this.rewardBasedEventHandlersSet = true;
			}
			RequestRewardBasedVideo();
		}

	}


	void Update()
	{



	}

	public void HandleAdClosed(object sender, EventArgs args)
	{
		// An interstitial is used once: the shown one is destroyed and a new one loaded.
		interstitial.Destroy();
		interstitial = new InterstitialAd(ad_interstitial_id);
		interstitial.OnAdClosed += HandleAdClosed;
		interstitial.LoadAd(new AdRequest.Builder().AddTestDevice("TEST_DEVICE_ID").AddKeyword("game").AddExtra("incl_cat", "games,craft").SetGender(Gender.Female).Build());

	}

	public void LoadInterstitial()
	{
		interstitial.LoadAd(new AdRequest.Builder().AddTestDevice("TEST_DEVICE_ID").AddKeyword("game").AddExtra("incl_cat", "games,craft").SetGender(Gender.Female).Build());
	}
	public void ShowInterstitial()
	{
		if (interstitial.IsLoaded())
		{
			interstitial.Show();
		}
	}
	private void OnApplicationQuit()
	{
		if (use_banners)
		{
			bannerView.Destroy();
		}
	}
	bool IsOnList(string str, string[] list)
	{
		bool ret = false;

		foreach(string s in list)
		{
			if (s.Equals(str))
			{
				ret = true;
			}
		}

		return ret;
	}
	private void RequestRewardBasedVideo()
	{
		string adUnitId = ad_video_id;

		if (!this.rewardBasedVideo.IsLoaded())
		{
			AdRequest request = new AdRequest.Builder().Build();
			this.rewardBasedVideo.LoadAd(request, adUnitId);
		}
	}
	public void ShowVideo()
	{
		if (this.rewardBasedVideo.IsLoaded())
		{
			this.rewardBasedVideo.Show();
		}
	}

	public void HandleRewardBasedVideoRewarded(object sender, Reward args)
	{
		string type = args.Type;
		double amount = args.Amount;
		int amount_int = Mathf.FloorToInt((float)amount);

		if (GameCore.instance != null)
		{
		}
		

	}

	public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
	{
	}

	public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
	{
		RequestRewardBasedVideo();
		if (GameCore.instance != null)
		{
		}
	}

	public void HandleRewardBasedVideoFailedToLoad(object sender, EventArgs args)
	{
		if (GameCore.instance != null)
		{
		}
	}

	public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
	{
		if (GameCore.instance != null)
		{
		}
	}

	public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
	{
		if (GameCore.instance != null)
		{
		}
	}

	public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
	{
		if (GameCore.instance != null)
		{
		}
	}

	
}
