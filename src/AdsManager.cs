/*
 * Loads and shows Google Mobile Ads banner, interstitial and rewarded video ads from a singleton
 * that outlives scene changes, and can swap its ad unit IDs for ones downloaded as JSON. Awake
 * keeps the first instance and reads the stored removal flag. Start initializes the SDK, hooks the
 * reward events and requests all three kinds, then starts the download when isOnlineAds is set.
 * Interstitials are re-requested after each show or close, and the rewarded ad is reloaded when it
 * closes. Callers poll rewardInShow and rewardGet to learn whether a rewarded view is still open
 * and whether it paid out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;
using Newtonsoft.Json;

public class AdsManager : MonoBehaviour {
    /// <summary>
    /// Set by the first Awake. Any later copy destroys its own GameObject, so every caller reaches
    /// the surviving one through this field.
    /// </summary>
    public static AdsManager instance;
    [Header("Online Ads")]
    public bool isOnlineAds;
    /// <summary>
    /// Read only when isOnlineAds is true. The text must be JSON whose keys match the fields of
    /// Ads.
    /// </summary>
    public string adsURL = "https://ads.example/Ads.txt";
    private BannerView bannerView;
    private InterstitialAd interstitialView;
    private RewardBasedVideoAd rewardView;

    [Header("Admob ID")]
    [SerializeField]
    string bannerID = "ca-app-pub-3940256099942544/6300978111";
    [SerializeField]
    string interstitialID = "ca-app-pub-3940256099942544/1033173712";
    [SerializeField]
    string rewardID = "ca-app-pub-3940256099942544/5224354917";
    [SerializeField]
    string appID = "ca-app-pub-0000000000000000~0000000000";

    [Space]
    public int showInterstitialEvery = 2;
    public AdSize bannerSize = AdSize.SmartBanner;
    public AdPosition bannerPosition = AdPosition.Bottom;

    /// <summary>
    /// Cleared when a rewarded ad starts and set by the reward event. After the ad closes, it tells
    /// whether that viewing earned the reward.
    /// </summary>
    public bool rewardGet { get; set; }
    /// <summary>
    /// True from ShowReward until the rewarded ad closes. WaitContinueAds polls it each frame.
    /// </summary>
    public bool rewardInShow { get; set; }
    /// <summary>
    /// Loaded in Awake from the isRemove preference, where 1 means true. When true, RequestBanner,
    /// ShowInterstitial and ShowReward all return before showing anything.
    /// </summary>
    public bool isRemove { get; set; }

    protected int intersCount;

    /// <summary>
    /// Target type for the downloaded JSON. Keys missing from the JSON leave these initial values
    /// in place, and UnityID is not read by this class.
    /// </summary>
    public class Ads {
        public string AppID = "ca-app-pub-0000000000000000~0000000000";
        public string Banner = "ca-app-pub-3940256099942544/6300978111";
        public string Interstitial = "ca-app-pub-3940256099942544/1033173712";
        public string Reward = "ca-app-pub-3940256099942544/5224354917";
        public string UnityID = string.Empty;
    }

    /// <summary>
    /// Singleton setup: a second manager entering a new scene removes itself, so ads are requested
    /// by one object only.
    /// </summary>
    private void Awake() {
        if (instance != null) {
            Destroy(gameObject);
        } else {
            instance = this;
            isRemove = PlayerPrefs.GetInt("isRemove", 0) == 1;
            DontDestroyOnLoad(gameObject);
        }
    }

    // Use this for initialization
    void Start () {
        // Initialize admob
        if (appID != null) {
            MobileAds.Initialize(appID);
        }
        // initialize reward
        rewardView = RewardBasedVideoAd.Instance;
        rewardView.OnAdRewarded += HandleAdRewards;
        rewardView.OnAdClosed += HandleAdRewardClose;

        // request
        RequestInterstitial();
        RequestBanner();
        RequestReward();

        // The requests above use the serialized IDs. The coroutine repeats them only after a
        // successful download.
        if (isOnlineAds) {
            StartCoroutine("CheckOnlineAds");
        }
    }

    public void Initialize() {
        // Initialize admob
        if (appID != null) {
            MobileAds.Initialize(appID);
        }
        // initialize reward
        rewardView = RewardBasedVideoAd.Instance;
        rewardView.OnAdRewarded += HandleAdRewards;
        rewardView.OnAdClosed += HandleAdRewardClose;

        // request
        RequestInterstitial();
        RequestBanner();
        RequestReward();
    }

    /// <summary>
    /// Waits for the download, overwrites all four IDs, re-initializes the SDK when the new app ID
    /// is non-empty, then rebuilds every ad with the new IDs.
    /// </summary>
    IEnumerator CheckOnlineAds() {
        WWW www = new WWW(adsURL);
        yield return www;

        // A failed or empty download keeps the serialized IDs.
        if (!string.IsNullOrEmpty(www.error)) {
            www.Dispose();
            yield break;
        }
        Ads ads = JsonConvert.DeserializeObject<Ads>(www.text);
        www.Dispose();
        // JSON text such as null deserializes to no object, and the serialized IDs then stay.
        if (ads == null) {
            yield break;
        }

        appID = ads.AppID;
        bannerID = ads.Banner;
        interstitialID = ads.Interstitial;
        rewardID = ads.Reward;

        if (!string.IsNullOrEmpty(appID)) {
            MobileAds.Initialize(appID);
        }

        RequestInterstitial();
        RequestBanner();
        RequestReward();
    }

    public void RequestBanner() {
        if (isRemove) {
            return;
        }
        // The old view is destroyed before being replaced, so only one banner exists. Each call
        // creates, loads and shows a fresh banner.
        if (bannerView != null) {
            bannerView.Destroy();
        }

        bannerView = new BannerView(bannerID, bannerSize, bannerPosition);

        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);
        bannerView.Show();
    }

    private void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e) {
        RequestBanner();
    }

    public void HideBanner() {
        if (bannerView != null) {
            bannerView.Hide();
        }
    }

    public void ShowBanner() {
        if (bannerView != null) {
            bannerView.Show();
        }
    }

    // interstitial ads
    public void RequestInterstitial() {
        // delete prev ads
        if (interstitialView != null) {
            interstitialView.Destroy();
        }

        // create ads
        interstitialView = new InterstitialAd(interstitialID);
        interstitialView.OnAdClosed += HandleAdInterstitialClose;

        // request ads
        AdRequest request = new AdRequest.Builder().Build();
        interstitialView.LoadAd(request);
    }

    /// <summary>
    /// Needs RequestInterstitial to have run first, as Start does, so that interstitialView exists.
    /// </summary>
    public bool isInterstitialReady {
        get {
            return interstitialView.IsLoaded();
        }
    }

    public void ShowInterstitial() {
        if (isRemove) {
            return;
        }
        // Both branches request a new interstitial, so an ad that had not loaded gets another load
        // attempt.
        if (interstitialView.IsLoaded()) {
            interstitialView.Show();
            RequestInterstitial();
        } else {
            RequestInterstitial();
        }
    }

    /// <summary>
    /// Counts calls and resets the count after each attempt. With showInterstitialEvery 2, the
    /// first call counts to 1, and the second counts to 2, tries ShowInterstitial and resets to 0.
    /// </summary>
    public void ShowCountInterstitial() {
        intersCount++;
        if (intersCount >= showInterstitialEvery) {
            ShowInterstitial();
            intersCount = 0;
        }
    }

    public void HandleAdInterstitialClose(object sender, System.EventArgs args) {
        RequestInterstitial();
    }

    // reward based video ads
    public void RequestReward() {
        AdRequest request = new AdRequest.Builder().Build();
        rewardView.LoadAd(request, rewardID);
    }

    /// <summary>
    /// Fires during playback when the viewer earns the reward. Only the flag is set here; the stage
    /// reads it after the close.
    /// </summary>
    public void HandleAdRewards(object sender, Reward args) {
        rewardGet = true;
    }

    /// <summary>
    /// Clearing rewardInShow releases WaitContinueAds. Reloading here readies the next rewarded ad.
    /// </summary>
    public void HandleAdRewardClose(object sender, System.EventArgs args) {
        rewardInShow = false;        
        RequestReward();
    }

    public bool isRewardReady {
        get {
            return rewardView.IsLoaded();
        }
    }

    /// <summary>
    /// Returns true only when the ad was loaded and Show was called. ContinueWatchAds uses the
    /// result to decide whether to wait for the close.
    /// </summary>
    public bool ShowReward() {
        if (isRemove) {
            return false;
        }
        if (rewardView.IsLoaded()) {
            rewardGet = false;
            rewardInShow = true;
            rewardView.Show();
            return true;
        }
        return false;
    }
}
