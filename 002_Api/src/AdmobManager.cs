/*
 * Loads and shows AdMob interstitial and rewarded-video ads, and reports their lifecycle events to
 * analytics. Awake keeps a single persistent manager and subscribes its handlers to an
 * interstitial and to the shared rewarded-video object; Start picks the banner size and issues the
 * first loads. A rewarded video runs from ShowRewardBasedVideo, which stores the caller's
 * callback, through the opened, rewarded and closed handlers, which share isVideoSuccess to pick
 * SUCCESS or SKIP before requesting the next video. Each interstitial request that goes ahead
 * builds a fresh ad object, and ShowInterstitial shows one only when ads are enabled and the
 * config allows it. All loads share the request built by createAdRequest.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;

using Firebase.Analytics;


public class AdmobManager : Singleton<AdmobManager>
{

    #region Interface

    /// <summary>
    /// Holds the delegate from the most recent ShowRewardBasedVideo call; nothing clears it, so
    /// later close and load-failure events also report to it.
    /// </summary>
    Action<AdsCallback> CoinCallback;

    public string BANNER_ID;
    public string INTERSTITIAL_ID;
    public string VIDEO_ID;

    [Space(5)]
    public bool hideBannerLoaded;

    #endregion

    #region config
    public AdmobConfig admobConfig;

    public AdPosition admobPosition;
    public AdBannerSize adSizeType;
    #endregion
    BannerView bannerView;

    InterstitialAd interstitial;

    RewardBasedVideoAd videoAds;

    AdSize adSize;

    int numberView;

    /// <summary>
    /// Counts consecutive ShowRewardBasedVideo calls that found no loaded video; a successful show
    /// resets it, and so does every RequestRewardBasedVideo.
    /// </summary>
    int failedVideoShows;

    /// <summary>
    /// Set false when a video opens and true when the reward event fires, so HandleVideoClosed can
    /// tell a watched video from a skipped one.
    /// </summary>
    bool isVideoSuccess;

    /// <summary>
    /// The forced reload fires on the attempt that pushes the failure count above this value, which
    /// is the fourth unloaded attempt.
    /// </summary>
    static int maxFailedVideoShows = 3;

    /// <summary>
    /// If another AdmobManager already exists, this copy destroys itself before subscribing, so the
    /// shared rewarded-video instance gets handlers from one manager only.
    /// </summary>
    public override void Awake()
    {
        DontDestroyOnLoad(gameObject);
        AdmobManager[] admmobManagers = FindObjectsOfType<AdmobManager>();
        if (admmobManagers.Length > 1)
        {
            Destroy(gameObject);
            return;
        }


        // This object is never loaded; the first RequestInterstitial replaces it, because CheckAds
        // is false for it.
        interstitial = new InterstitialAd(INTERSTITIAL_ID);

        interstitial.OnAdLoaded += this.HandleInterstitialLoaded;
        interstitial.OnAdFailedToLoad += this.HandleInterstitialFailedToLoad;
        interstitial.OnAdOpening += this.HandleInterstitialOpened;
        interstitial.OnAdClosed += this.HandleInterstitialClosed;

        // RewardBasedVideoAd.Instance is one shared object, so handlers are attached once here and
        // every later load reuses it.
        videoAds = RewardBasedVideoAd.Instance;
        videoAds.OnAdClosed += this.HandleVideoClosed;
        videoAds.OnAdFailedToLoad += this.HandleVideoFailedToLoad;
        videoAds.OnAdLoaded += this.HandleVideoLoaded;
        videoAds.OnAdOpening += this.HandleVideoOpened;
        videoAds.OnAdRewarded += this.HandleAdRewarded;
    }

    void Start()
    {
        // Maps the inspector choice onto the library's AdSize; an unlisted value leaves adSize
        // unset, and RequestBanner passes it on unchanged.
        switch (adSizeType)
        {
            case AdBannerSize.Banner:
                adSize = AdSize.Banner;
                break;
            case AdBannerSize.MediumRectangle:
                adSize = AdSize.MediumRectangle;
                break;
            case AdBannerSize.IABBanner:
                adSize = AdSize.IABBanner;
                break;
            case AdBannerSize.Leaderboard:
                adSize = AdSize.Leaderboard;
                break;
            case AdBannerSize.SmartBanner:
                adSize = AdSize.SmartBanner;
                break;
            default:
                break;
        }

        if (admobConfig.bannerShow)
        {
        }


        // With showType 1, an interstitial is tried at startup before the loads below are issued;
        // InterShow also schedules reloads in this mode.
        if (admobConfig.showType == 1)
        {
            ShowInterstitial();
        }

        RequestInterstitial();

        RequestRewardBasedVideo();

    }

    #region Show
    public void ShowBanner()
    {
        if (!admobConfig.bannerShow)
            return;
    }
    public void HideBanner()
    {
    }

    /// <summary>
    /// Needs both ConfigManager.isAdsEnabled and admobConfig.interShow; if no interstitial is
    /// loaded, it only logs.
    /// </summary>
    public void ShowInterstitial()
    {

        if (!ConfigManager.isAdsEnabled)
            return;

        DebugManager.Log("ShowInterstitial()");

        if (!admobConfig.interShow)
            return;

        InterShow();
    }

    public void ShowVideo()
    {
        // This path stores no new callback, so results go to whatever callback an earlier
        // ShowRewardBasedVideo left.
        if (videoAds.IsLoaded())
        {
            videoAds.Show();
        }
    }

    public bool CheckVideo()
    {
        if (videoAds != null && videoAds.IsLoaded())
        {
            return true;
        }
        return false;
    }

    public bool CheckAds()
    {
        if (interstitial != null && interstitial.IsLoaded())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The result of a shown video arrives later through HandleVideoClosed as SUCCESS or SKIP; when
    /// no video is ready, NOT_DONE is reported at once instead.
    /// </summary>
    public void ShowRewardBasedVideo(Action<AdsCallback> CoinCallback)
    {
        this.CoinCallback = CoinCallback;

        if (videoAds.IsLoaded())
        {
            failedVideoShows = 0;
            videoAds.Show();
        }
        else
        {
            AdsCallback adsCallback = new AdsCallback();
            adsCallback.result = AdsCallback.RESULT.NOT_DONE;
            adsCallback.text = "Video's loading...Please try again!";
            if (!object.ReferenceEquals(CoinCallback, null))
            {
                CoinCallback(adsCallback);
            }

            failedVideoShows++;

            // Example: with the count at 3, a fourth unloaded call raises it to 4, which exceeds
            // 3, so a new video is requested. That request resets the count to 0, so the next
            // escalation again needs four failures.
            if (failedVideoShows > maxFailedVideoShows)
            {
                RequestRewardBasedVideo();
                // The warning goes to whichever UI manager exists, checked in this order; if
                // neither exists, no popup appears.
                if (GUIManager2.instance != null)
                {
                    PopUpWarning.instance.Show("VIDEO NOT LOADED", "Video is still not loaded, attempting to request a new one.", 3, true);
                }
                else if (IngameGUIManager.instance != null)
                {
                    IngameGUIManager.instance.popUpMisc.ShowPopUp("VIDEO NOT LOADED", "Video is still not loaded, attempting to request a new one.");
                    IngameGUIManager.instance.BlockInputFor(3);
                }
            }
            else if (GUIManager2.instance != null)
            {
                PopUpWarning.instance.Show("VIDEO NOT LOADED", "Video is not loaded, please check your internet connection.", 0, true);
            }
            else if (IngameGUIManager.instance != null)
            {
                IngameGUIManager.instance.popUpMisc.ShowPopUp("VIDEO NOT LOADED", "Video is not loaded, please check your internet connection.");
            }
        }
    }

    /// <summary>
    /// Skips the isAdsEnabled and interShow checks that ShowInterstitial applies.
    /// </summary>
    public void ShowInterstitialDirect()
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
        else
        {
            DebugManager.Log("Interstitial is not ready yet.");
        }
    }
    void InterShow()
    {
        DebugManager.Log("InterShow()");
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
            if (admobConfig.showType == 1)
            {
                // Invoke by name calls RequestInterstitial after 10 seconds, which builds a fresh
                // interstitial to replace the one just shown.
                Invoke("RequestInterstitial", 10);
            }

        }
        else

        {
            DebugManager.Log("Interstitial is not ready yet.");
        }
    }
    #endregion
    #region Request
    /// <summary>
    /// Creates a new BannerView from BANNER_ID, the size chosen in Start and admobPosition.
    /// </summary>
    public void RequestBanner()
    {
        string adUnitId = BANNER_ID;
        bannerView = new BannerView(adUnitId, adSize, admobPosition);

        // Register for ad events.
        bannerView.OnAdLoaded += this.HandleAdLoaded;
        bannerView.OnAdFailedToLoad += this.HandleAdFailedToLoad;
        bannerView.OnAdOpening += this.HandleAdOpened;
        bannerView.OnAdClosed += this.HandleAdClosed;

        // Load a banner ad.
        bannerView.LoadAd(createAdRequest());
    }

    public void RequestInterstitial()
    {
        // Returning when one is already loaded keeps a ready interstitial from being discarded by
        // the replacement below.
        if (!ConfigManager.isAdsEnabled || CheckAds())
        {
            return;
        }

        string adUnitId = INTERSTITIAL_ID;

        // An interstitial is single-use once shown, so each load gets a new one.
        interstitial = new InterstitialAd(adUnitId);
        // Handlers are attached to each new object, because the earlier object's subscriptions do
        // not carry over to it.
        interstitial.OnAdLoaded += this.HandleInterstitialLoaded;
        interstitial.OnAdFailedToLoad += this.HandleInterstitialFailedToLoad;
        interstitial.OnAdOpening += this.HandleInterstitialOpened;
        interstitial.OnAdClosed += this.HandleInterstitialClosed;

        // Load an interstitial ad.
        interstitial.LoadAd(createAdRequest());
    }

    public void RequestRewardBasedVideo()
    {
        // The counter resets even when a video is already loaded and no load is made.
        failedVideoShows = 0;

        if (CheckVideo())
        {
            return;
        }
        string adUnitId = VIDEO_ID;

        // Load a rewarded video ad.
        videoAds.LoadAd(createAdRequest(), adUnitId);
    }
    #endregion
    #region Create Request

    private AdRequest createAdRequest()
    {
        // Banner, interstitial and video loads all use this same request setup; test devices only
        // for a debug login, and no gender or birthday, since none is known of the player.
        AdRequest.Builder builder = new AdRequest.Builder();
        if (ConfigManager.isLoggedInDebug)
        {
            builder.AddTestDevice(AdRequest.TestDeviceSimulator)
                .AddTestDevice("0123456789ABCDEF0123456789ABCDEF");
        }
        return builder
                .AddKeyword("game")
                .TagForChildDirectedTreatment(false)
                .AddExtra("color_bg", "9B30FF")
                .Build();
    }
    #endregion
    #region Admob Callback
    public void HandleAdLoaded(object sender, EventArgs args)
    {
        DebugManager.Log("HandleAdLoaded event received.");
        if (hideBannerLoaded)
        {
            HideBanner();
        }
    }

    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        DebugManager.Log(
                "HandleFailedToReceiveAd event received with message: "
                                 + args.Message);
    }

    public void HandleAdOpened(object sender, EventArgs args)
    {
        DebugManager.Log("HandleAdOpened event received");
    }

    void HandleAdClosing(object sender, EventArgs args)
    {
        DebugManager.Log("HandleAdClosing event received");
    }

    public void HandleAdClosed(object sender, EventArgs args)
    {
        DebugManager.Log("HandleAdClosed event received");


    }

    public void HandleAdLeftApplication(object sender, EventArgs args)
    {
        DebugManager.Log("HandleAdLeftApplication event received");
    }
    #endregion
    #region Interstitial callback handlers

    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        DebugManager.Log("HandleInterstitialLoaded event received.");
        // Each interstitial handler forwards its lifecycle step to AnalyticManager as an event
        // named after the EventCategory value.
        AnalyticManager.Instance.ReportEvent(EventCategory.AdmobInterRequestSuccess.ToString());
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        DebugManager.Log(
                "HandleInterstitialFailedToLoad event received with message: "
                                 + args.Message);
        AnalyticManager.Instance.ReportEvent(EventCategory.AdmobInterRequestFailed.ToString());
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        DebugManager.Log("HandleInterstitialOpened event received");
        AnalyticManager.Instance.ReportEvent(EventCategory.AdmobInterOpen.ToString());
    }

    void HandleInterstitialClosing(object sender, EventArgs args)
    {
        DebugManager.Log("HandleInterstitialClosing event received");
    }

    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        DebugManager.Log("HandleInterstitialClosed event received");
        AnalyticManager.Instance.ReportEvent(EventCategory.AdmobInterClosed.ToString());
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        DebugManager.Log("HandleInterstitialLeftApplication event received");
    }
    #endregion
    #region HandleRewardBasedVideo callback

    public void HandleVideoLoaded(object sender, EventArgs args)
    {
        DebugManager.Log("HandleVideoLoaded event received.");
        AnalyticManager.Instance.ReportEvent(EventCategory.AdmobVideoLoaded.ToString());
    }

    /// <summary>
    /// Reports ERROR to the stored callback on any load failure, including the reload
    /// HandleVideoClosed issues, and starts no retry itself.
    /// </summary>
    public void HandleVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        AdsCallback adsCallback = new AdsCallback();
        adsCallback.result = AdsCallback.RESULT.ERROR;
        adsCallback.text = "Video is loading...Please try again!";
        if (!object.ReferenceEquals(CoinCallback, null))
        {
            CoinCallback(adsCallback);
        }
    }

    /// <summary>
    /// Resetting the flag here means a reward from an earlier viewing cannot count for this one.
    /// </summary>
    public void HandleVideoOpened(object sender, EventArgs args)
    {
        isVideoSuccess = false;
        DebugManager.Log("HandleVideoOpened event received");
        AnalyticManager.Instance.ReportEvent(EventCategory.AdmobVideoOpen.ToString());
    }

    void HandleVideoClosing(object sender, EventArgs args)
    {
        DebugManager.Log("HandleVideoClosing event received");
    }

    /// <summary>
    /// The result is SUCCESS if HandleAdRewarded ran since the video opened, otherwise SKIP. The
    /// callback is told first, and then the next video is requested so that one can be ready for
    /// the following show.
    /// </summary>
    void HandleVideoClosed(object sender, EventArgs args)
    {
        AdsCallback adsCallback = new AdsCallback();
        adsCallback.result = isVideoSuccess ? AdsCallback.RESULT.SUCCESS : AdsCallback.RESULT.SKIP;

        if (isVideoSuccess)
        {
            AnalyticManager.Instance.ReportEvent(EventCategory.AdmobVideoSuccess.ToString());
        }
        else
        {
            AnalyticManager.Instance.ReportEvent(EventCategory.AdmobVideoSkipped.ToString());
        }


        if (!object.ReferenceEquals(CoinCallback, null))
        {

            CoinCallback(adsCallback);

        }

        DebugManager.Log("HandleVideoClosed: " + adsCallback.result.ToString());
        RequestRewardBasedVideo();
    }

    /// <summary>
    /// Only raises the flag; the callback hears of the reward when HandleVideoClosed runs.
    /// </summary>
    void HandleAdRewarded(object sender, Reward reward)
    {
        DebugManager.Log("HandleAdRewarded: " + CoinCallback);
        isVideoSuccess = true;
    }

    public void HandleVideoLeftApplication(object sender, EventArgs args)
    {
        DebugManager.Log("HandleInterstitialLeftApplication event received");
    }
    #endregion
}
