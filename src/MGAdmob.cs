using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Google Mobile Ads for the free version: the banner, the interstitial and the rewarded video.
/// Usable right after AddComponent.
/// </summary>
public class MGAdmob : MonoBehaviour
{
    // Ad unit ids
    public string bannerUnitId       = "YOUR_BANNER_AD_UNIT_ID";
    public string interstitialUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
    public string rewardVideoUnitId  = "YOUR_REWARD_VIDEO_AD_UNIT_ID";

    public BannerView bannerView = null;
    private InterstitialAd interstitial = null;
    private RewardBasedVideoAd rewardBasedVideo = null;

    /// <summary>
    /// Replaces the banner of the scene before. Only a request with true shows the new one.
    /// </summary>
    public void RequestBanner(bool show) {
        if(bannerView != null) {
            bannerView.Destroy();
        }

        bannerView = new BannerView(bannerUnitId);
        bannerView.LoadAd(new AdRequest());
        if(show) {
            bannerView.Show();
        }
    }

    public void ShowBanner() {
        if(bannerView != null) {
            bannerView.Show();
        }
    }

    public void HideBanner() {
        if(bannerView != null) {
            bannerView.Hide();
        }
    }

    public void RequestInterstitial() {
        interstitial = new InterstitialAd(interstitialUnitId);
        interstitial.LoadAd(new AdRequest());
    }

    public bool IsInterstitialReady() {
        return interstitial.IsLoaded();
    }

    /// <summary>
    /// Shows a loaded interstitial, then requests the next one.
    /// </summary>
    public void ShowInterstitial() {
        if(interstitial.IsLoaded()) {
            interstitial.Show();
            RequestInterstitial();
        }
    }

    public void RequestRewardBasedVideo() {
        if(rewardBasedVideo == null) {
            rewardBasedVideo = new RewardBasedVideoAd();
        }
        rewardBasedVideo.LoadAd(new AdRequest(), rewardVideoUnitId);
    }

    public RewardBasedVideoAd GetRewardBasedVideoAd() {
        return rewardBasedVideo;
    }

    public bool IsRewardVideoReady() {
        return rewardBasedVideo.IsLoaded();
    }

    public void ShowRewardVideo() {
        if(rewardBasedVideo.IsLoaded()) {
            rewardBasedVideo.Show();
            RequestRewardBasedVideo();
        }
    }
}
