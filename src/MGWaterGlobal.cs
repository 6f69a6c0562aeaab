/*
 * Holds state that lives across scenes, as a singleton kept by DontDestroyOnLoad. Its lazy getter
 * creates it and runs InitGlobal, which adds the ad and shop components and, for the free version,
 * preloads an interstitial and a rewarded video. MGWaterGame reads its version and unlock flags
 * every frame. Ad rewards are routed by first setting unlockType and then calling SuccessReward
 * from the Unity Ads or AdMob callbacks. Purchase handlers set isFullVersion and
 * isFullVersionUpdated so the game scene rebuilds its UI.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;
using GoogleMobileAds.Api;

public class MGWaterGlobal : MonoBehaviour 
{

    // game related
    public bool isLoadStore = true;
    public bool isFullVersion = false;
    public bool isFullVersionUpdated = false;
    public bool isIAPLoadComplete = false;

    public bool isAdventureUnlocked = false;
    public bool isRiverUnlocked = false;

    public GameObject batchComponent = null;

    // Item access key
    public const string FULL_VERSION = "southsurfer3dfull";
    public const string NO_AD        = "ss3d_noad";

    public MGAdmob admob;

    public string unlockType = string.Empty;

    public float lifeUnlockedTime;


    private static MGWaterGlobal _instance = null;


    /// <summary>
    /// The object is created only through this getter, and InitGlobal runs right after
    /// AddComponent.
    /// </summary>
    public static MGWaterGlobal instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject gobj = new GameObject("MGWaterGlobal");
                DontDestroyOnLoad(gobj);
                _instance = gobj.AddComponent<MGWaterGlobal>();
                _instance.InitGlobal();
            }
            return _instance;
        }
    }


    void OnDestroy() {}
    // Use this for initialization
    void InitGlobal () {

        // Starting far in the past makes CanRewardLife true from launch, since
        // realtimeSinceStartup is at least 0 and 0 > -10000 + 600.
        lifeUnlockedTime = -10000.0f;


        isFullVersionUpdated = false;
        isIAPLoadComplete = false;

        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);



        admob = gameObject.AddComponent<MGAdmob>();
        if(!isFullVersion) {
            admob.RequestInterstitial();

            admob.RequestRewardBasedVideo();
            // The reward handler is attached only if the rewarded ad object exists.
            if(admob.GetRewardBasedVideoAd() != null) {
                admob.GetRewardBasedVideoAd().OnAdRewarded += this.OnAdmobRewardBasedVideoRewarded;
            }
        }

        // add IAP
        gameObject.AddComponent<Shop>();
    }


    /// <summary>
    /// Tries the Unity Ads "video" placement first and the AdMob interstitial second. It returns
    /// true as soon as one starts, without waiting for it to finish.
    /// </summary>
    public bool ShowVideoInterstitial() {

        // Unity ad first
            if (Advertisement.IsReady("video")) {
            
                Advertisement.Show("video");
                return true;
            }

            if (admob.IsInterstitialReady()) 
            {
                admob.ShowInterstitial();
                return true;
            }

        
        return false;
    }

    /// <summary>
    /// The mode is unlocked as soon as the ad starts, not when it has been watched.
    /// </summary>
    public void UnlockGameMode() {
        if(MGWaterGlobal.instance.ShowVideoInterstitial()) {
            MGWaterGame.Instance.ClosePopup();
            if(unlockType == "Adventure") {
                UnlockAdventure();
            }else if(unlockType == "River") {
                UnlockRiver();
            }
        }
    }

    /// <summary>
    /// Unity Ads reports its result through UnityADSuccessRewardVideo, while the AdMob path rewards
    /// through the OnAdRewarded handler attached in InitGlobal.
    /// </summary>
    public bool ShowRewardVideo() {

        // Unity ad first
            if (Advertisement.IsReady("rewardedVideo")) {
                Advertisement.Show("rewardedVideo", new ShowOptions
                        {
                            resultCallback = UnityADSuccessRewardVideo
                        });
                return true;
            }  

            if(admob.IsRewardVideoReady())
            {
                admob.ShowRewardVideo();
                return true;

            }
                
        return false;
    }


    public void OnAdmobRewardBasedVideoRewarded(object sender, Reward args)
    {
        SuccessReward();
    }
    
    void OnAdmobInterstisialsClosed()
    {
        SuccessReward();
    }

    
    /// <summary>
    /// Only a finished view grants the reward; skipped or failed views give nothing.
    /// </summary>
    private void UnityADSuccessRewardVideo(ShowResult result)
    {
        if (result == ShowResult.Finished) {
            SuccessReward();
        }                   
    }

    /// <summary>
    /// Life ads have a 600-second cooldown in real time, so pausing does not shorten it. For
    /// example, a reward at 100 s allows the next one after 700 s.
    /// </summary>
    public bool CanRewardLife() {
  
        if(Time.realtimeSinceStartup > lifeUnlockedTime + 600.0f) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// This becomes negative once a new life reward is available.
    /// </summary>
    public float GetRewardLifeLeftTime() {
        return lifeUnlockedTime + 600.0f - Time.realtimeSinceStartup; 
    }

    /// <summary>
    /// unlockType selects the reward: the Adventure or River mode, or a life for "Life". The popup
    /// is closed in every case.
    /// </summary>
    public void SuccessReward() {
        // Only the Life reward updates lifeUnlockedTime, which starts the cooldown.
        if(unlockType == "Adventure") {
            UnlockAdventure();
        }else if(unlockType == "River") {
            UnlockRiver();
        }else if(unlockType == "Life") {
            MGWaterGame.Instance.AddLife();
            lifeUnlockedTime = Time.realtimeSinceStartup;
        }

        MGWaterGame.Instance.ClosePopup();
    }

    // Shop
    public void buyItem ( string productId ) {
        // productId is not read; the call always goes to Shop.UnlockFullVersion.
        GetComponent<Shop>().UnlockFullVersion();
    }

    public void RestorePurchasedItems() {

        GetComponent<Shop>().RestorePurchase();
    }

    /// <summary>
    /// Setting isIAPLoadComplete also makes a later MGWaterGame.Start raise the update flag.
    /// </summary>
    public void UnlockFullVersionSuccess() {
        MGWaterGame.Instance.ClosePopup();
        isFullVersion = true;
        isFullVersionUpdated = true;
        isIAPLoadComplete = true;
    }

    public void UnlockNoADSuccess() {
        MGWaterGame.Instance.ClosePopup();
        isFullVersion = true;
        isFullVersionUpdated = true;
        isIAPLoadComplete = true;

    }

    public void UnlockAdventure() {
        isAdventureUnlocked = true;
    }

    public void UnlockRiver() {
        isRiverUnlocked = true;
    }

    /// <summary>
    /// Maps the two product constants to their success handlers; any other identifier does nothing.
    /// </summary>
    void UnlockProducts( string productIdentifier )
    {
            switch( productIdentifier )
            {
            case FULL_VERSION:
                    {
                        UnlockFullVersionSuccess();
                    }
                    break;

            case NO_AD:
                 {
                        UnlockNoADSuccess();
                    break;
            }
                           
            
        }
    }


    void onRestoreTransactionFailed()
    {
        

    }
}
