// Plain stand-ins for the game's plug-ins: TextMesh Pro, DOTween, Doozy UI, MK Glow, AdMob and the
// native sharing plug-in. They hold their state and print what a player would see; no ad,
// store or sharing service is reached.
using System;
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = string.Empty;
    }
}

namespace DG.Tweening
{
    public class DOTweenAnimation : Behaviour
    {
        public bool isPlaying, isComplete;

        public void DOPlay() { isPlaying = true; }
        public void DOComplete() { isPlaying = false; isComplete = true; }
        public void DORewind() { isPlaying = false; isComplete = false; }
    }
}

namespace DoozyUI
{
    /// <summary>A UI panel: shown is its object's active state.</summary>
    public class UIElement : Behaviour
    {
        public bool isVisible { get { return gameObject.activeSelf; } }

        public void Show() { gameObject.SetActive(true); }
        public void Hide() { gameObject.SetActive(false); }
        public void Hide(bool instantAction) { gameObject.SetActive(false); }
    }
}

namespace MK.Glow
{
    public class MKGlow : Behaviour
    {
        public Color GlowTint;
    }
}

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { Debug.Log("Ads initialized: " + appId); }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public class Reward : EventArgs
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class BannerView
    {
        readonly string adUnitId;

        public BannerView(string adUnitId, AdSize size, AdPosition position) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request) { }
        public void Show() { Debug.Log("Banner shown: " + adUnitId); }
        public void Hide() { }
        public void Destroy() { }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        /// <summary>
        /// Loading finishes at once with no request here, unlike AdMob, where an ad loads
        /// asynchronously and can fail.
        /// </summary>
        public void LoadAd(AdRequest request) { loaded = true; }
        public bool IsLoaded() { return loaded; }
        public void Destroy() { loaded = false; }

        /// <summary>
        /// OnAdClosed is raised before Show returns, while in AdMob it comes only when the player
        /// dismisses the ad.
        /// </summary>
        public void Show()
        {
            loaded = false;
            Debug.Log("Interstitial shown: " + adUnitId);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd instance;
        string adUnitId;
        bool loaded;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        /// <summary>Set by a test: the player closes each video before its end, so it gives no reward.</summary>
        public bool closedBeforeEnd;

        static RewardBasedVideoAd()
        {
            // Unlike the AdMob singleton, the instance is dropped on each engine reset, so the
            // next Instance has no handlers and closedBeforeEnd false.
            EnginePlayer.onReset += () => instance = null;
        }

        public static RewardBasedVideoAd Instance { get { return instance ?? (instance = new RewardBasedVideoAd()); } }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            loaded = true;
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            loaded = false;
            Debug.Log("Rewarded video shown: " + adUnitId);
            if (!closedBeforeEnd)
                OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace VoxelBusters.NativePlugins
{
    public class ShareSheet
    {
        public string Text;
        public bool screenShotAttached { get; private set; }

        public void AttachScreenShot() { screenShotAttached = true; }
    }

    public class Sharing
    {
        public void ShowView(ShareSheet sheet, Action completion)
        {
            Debug.Log("Share sheet: " + sheet.Text + (sheet.screenShotAttached ? " [screenshot attached]" : ""));
            completion?.Invoke();
        }
    }

    public static class NPBinding
    {
        public static readonly Sharing Sharing = new Sharing();
    }
}
