// Stand-in for Google Mobile Ads (GoogleMobileAds.Api), an ad service: an ad loads at once, a
// loaded interstitial or rewarded video can be shown once, and a rewarded video shown to its end
// raises OnAdRewarded.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest {}

    public class Reward : EventArgs {}

    public class BannerView
    {
        private string adUnitId;
        private bool loaded;

        public BannerView(string adUnitId) { this.adUnitId = adUnitId; }

        public bool isShown { get; private set; }

        public void LoadAd(AdRequest request) { loaded = true; }

        public void Show()
        {
            if(loaded && !isShown) Debug.Log("Banner " + adUnitId + " shown");
            isShown = loaded;
        }

        public void Hide()
        {
            if(isShown) Debug.Log("Banner " + adUnitId + " hidden");
            isShown = false;
        }

        public void Destroy()
        {
            Hide();
            loaded = false;
        }
    }

    public class InterstitialAd
    {
        private string adUnitId;
        private bool loaded;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request) { loaded = true; }
        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if(!loaded) return;
            loaded = false;
            Debug.Log("Interstitial " + adUnitId + " shown");
        }
    }

    public class RewardBasedVideoAd
    {
        private string adUnitId;

        public event EventHandler<Reward> OnAdRewarded;

        /// <summary>
        /// This stub only records the unit id, so IsLoaded is true at once; the real SDK loads over
        /// the network and reports readiness later.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId) { this.adUnitId = adUnitId; }
        public bool IsLoaded() { return adUnitId != null; }

        public void Show()
        {
            if(adUnitId == null) return;
            Debug.Log("Rewarded video " + adUnitId + " shown to its end");
            adUnitId = null;
            OnAdRewarded?.Invoke(this, new Reward());
        }
    }
}
