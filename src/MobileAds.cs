/*
 * Manages ads: it estimates the height of the bottom banner in screen pixels, draws a black panel
 * of that height behind it, and shows interstitials from Unity Ads or AdMob. Awake derives a
 * starting height from screen size and density, lets any height saved earlier override it, and
 * builds the panel. Start creates the AdMob smart banner and preloads an interstitial unless the
 * remove-ads purchase exists. Update replaces the height with the banner's real height whenever
 * that changes. Other code reads AdPixels to lay out around the banner, and RemoveAds drops it to
 * zero.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnionAssets.FLE;

public class MobileAds : Singleton<MobileAds> {
    const float REFERENCE_AD_DPI = 160f;
    const int DEFAULT_SMART_BANNER_HEIGHT_MINIMUM = 32;
    const int DEFAULT_SMART_BANNER_HEIGHT_PHONE = 50;
    const int DEFAULT_SMART_BANNER_HEIGHT_TABLET = 90;

    const string KEY_GOOGLE_ADS_SMART_BANNER_HEIGHT = "GoogleMobileAdsSmartBannerHeight";

    bool isAdMobInterstitialAdLoaded = false;
    bool isAdMobInterstitialAdLoading = false;

    public GameObject backgroundPanel;
    RectTransform backgroundPanelRectTransform;
    public bool removeAdsInEditor = false;

    GoogleMobileAdBanner googleMobileAdBanner;

    Vector2 adPixels = new Vector2();
    public Vector2 AdPixels {
        get { return adPixels; }
    }

    bool started = false;
    /// <summary>
    /// Before Start runs, this answers from the purchase record; afterwards it reports whether the
    /// object is still active, which Start and RemoveAds can switch off.
    /// </summary>
    public bool Enabled {
        get { return started ? gameObject.activeSelf : !InAppPurchases.Instance.BoughtRemoveAds(); }
    }

    int lastGoogleMobileAdBannerHeight;

    void Awake() {
        string gameId = string.Empty;

        // DEFAULT
        adPixels.y = DEFAULT_SMART_BANNER_HEIGHT_PHONE;

        // Height for phones
        if (Screen.dpi != 0) {
            // Screen diagonal in inches; above 6 counts as a tablet. Example: 1536 by 2048 at 264
            // dpi gives 2560 / 264, about 9.7 inches, so the height is 90.
            float inches = Mathf.Sqrt(Screen.height * Screen.height + Screen.width * Screen.width) / Screen.dpi;

            // Height for tablets
            if (inches > 6) {
                adPixels.y = DEFAULT_SMART_BANNER_HEIGHT_TABLET;
            }
        }

        gameId = (Application.platform == RuntimePlatform.Android) ? Configuration.Instance.UnityAdGameIdAndroid : Configuration.Instance.UnityAdGameIdApple;

        // UNITY ADS
        if (UnityEngine.Advertisements.Advertisement.isSupported) {
            UnityEngine.Advertisements.Advertisement.allowPrecache = true;
            UnityEngine.Advertisements.Advertisement.debugLevel = UnityEngine.Advertisements.Advertisement.DebugLevel.Info;
            UnityEngine.Advertisements.Advertisement.Initialize(gameId, false);
        } else {
            Debug.Log("UnityAds: Platform not supported");
        }

        adPixels.x = Configuration.Instance.ScreenPixels.x;
        // Scales the height by density against the 160 dpi reference. Example: 90 at 264 dpi
        // becomes 148.5.
        adPixels.y = AdjustAdHeight(adPixels.y);

        // A height saved from a real banner, or 0 after RemoveAds, takes precedence over this
        // estimate.
        if (ObscuredPrefs.HasKey(KEY_GOOGLE_ADS_SMART_BANNER_HEIGHT)) {
            adPixels.y = ObscuredPrefs.GetInt(KEY_GOOGLE_ADS_SMART_BANNER_HEIGHT);
        }
        lastGoogleMobileAdBannerHeight = Mathf.RoundToInt(adPixels.y);

        GameObject backgroundCanvas = new GameObject();
        backgroundCanvas.transform.parent = transform;
        backgroundCanvas.name = "Canvas - MobileAds";

        Canvas canvas = backgroundCanvas.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;

        CanvasScaler canvasScaler = backgroundCanvas.AddComponent<CanvasScaler>();
        canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
        canvasScaler.referenceResolution = Configuration.Instance.ReferencePixels;
        // A match value of 1 matches height, so reference units stay proportional to screen
        // height.
        canvasScaler.matchWidthOrHeight = 1;

        backgroundPanel = new GameObject();
        backgroundPanel.transform.parent = backgroundCanvas.transform;
        backgroundPanel.name = "Panel - MobileAds Background";

        backgroundPanel.AddComponent<CanvasRenderer>();

        Image backgroundPanelImage = backgroundPanel.AddComponent<Image>();
        backgroundPanelImage.sprite = null;
        backgroundPanelImage.color = Color.black;

        backgroundPanelRectTransform = backgroundPanel.GetComponent<RectTransform>();
        // These anchors stretch the panel across the full width along the bottom edge.
        backgroundPanelRectTransform.anchorMin = new Vector2(0, 0);
        backgroundPanelRectTransform.anchorMax = new Vector2(1, 0);

        UpdateBackgroundPanel();

        if (Application.isEditor && removeAdsInEditor) {
            RemoveAds();
        }
    }

    void Start() {
        if (!InAppPurchases.Instance.BoughtRemoveAds()) {
            UpdateAdMobIds();

            GoogleMobileAd.Init();

            GoogleMobileAd.controller.addEventListener("on_interstitial_ad_loaded", OnAdMobInterstisialLoaded);
            GoogleMobileAd.controller.addEventListener("on_interstitial_ad_opened", OnAdMobInterstisialOpen);
            GoogleMobileAd.controller.addEventListener("on_interstitial_ad_closed", OnAdMobInterstisialClosed);

            // create banner object
            googleMobileAdBanner = GoogleMobileAd.CreateAdBanner(TextAnchor.LowerLeft, GADBannerSize.SMART_BANNER);

            LoadAdMobInterstitialAd();
        } else {
            adPixels.y = 0;
            gameObject.SetActive(false);
        }

        started = true;
    }

    void Update() {
        // Smart banner logic
        if (googleMobileAdBanner != null && googleMobileAdBanner.IsLoaded && googleMobileAdBanner.IsOnScreen) {
            // Only a change in the reported height triggers recalculation, so this runs once per
            // new banner size.
            if (lastGoogleMobileAdBannerHeight != googleMobileAdBanner.height) {
                lastGoogleMobileAdBannerHeight = googleMobileAdBanner.height;

                // Heights under 32 become 32 scaled up by density; others go through
                // AdjustStansHeight. Example: a reported 50 at the fallback 128 dpi becomes 50 /
                // 0.8 = 62.5.
                if (googleMobileAdBanner.height < DEFAULT_SMART_BANNER_HEIGHT_MINIMUM) {
                    adPixels.y = AdjustAdHeight(DEFAULT_SMART_BANNER_HEIGHT_MINIMUM);
                } else {
                    adPixels.y = AdjustStansHeight(googleMobileAdBanner.height);
                }

                // Saved so the next Awake starts from this height.
                ObscuredPrefs.SetInt(KEY_GOOGLE_ADS_SMART_BANNER_HEIGHT, Mathf.FloorToInt(adPixels.y));

                UpdateBackgroundPanel();

                Debug.Log("Ad height: " + googleMobileAdBanner.height + "pixels, " + adPixels.y + "pixels");
            }
        }
    }

    void UpdateBackgroundPanel()
    {
        // Height and offset are converted to reference pixels. With the default centre pivot, an
        // offset of half the height puts the panel's bottom edge on the screen's bottom edge.
        backgroundPanelRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Configuration.Instance.ActualPixelsToReferencePixels(0, adPixels.y).y);
        backgroundPanelRectTransform.anchoredPosition = Configuration.Instance.ActualPixelsToReferencePixels(0, adPixels.y / 2);
    }

    void UpdateAdMobIds() {
        // UPDATE ADMOB ADS
        if (GoogleMobileAd.IsInited == true) {
            Debug.LogError("AdMob Ids must be set prior to initialization");
        }

        if (Application.platform == RuntimePlatform.Android) {
            // Empty configuration ids leave the plugin's existing settings unchanged.
            if (!string.IsNullOrEmpty(Configuration.Instance.AdmobBannerIdAndroid)) {
                GoogleMobileAdSettings.Instance.Android_BannersUnitId = Configuration.Instance.AdmobBannerIdAndroid;
            }
            if (!string.IsNullOrEmpty(Configuration.Instance.AdmobInterstitialIdAndroid)) {
                GoogleMobileAdSettings.Instance.Android_InterstisialsUnitId = Configuration.Instance.AdmobInterstitialIdAndroid;
            }
        } else {
            if (!string.IsNullOrEmpty(Configuration.Instance.AdmobBannerId)) {
                GoogleMobileAdSettings.Instance.IOS_BannersUnitId = Configuration.Instance.AdmobBannerId;
            }
            if (!string.IsNullOrEmpty(Configuration.Instance.AdmobInterstitialId)) {
                GoogleMobileAdSettings.Instance.IOS_InterstisialsUnitId = Configuration.Instance.AdmobInterstitialId;
            }
        }
    }

    public void RemoveAds() {
        adPixels.y = 0;

        // Saving 0 keeps the banner space closed on later launches, since Awake prefers the saved
        // height.
        ObscuredPrefs.SetInt(KEY_GOOGLE_ADS_SMART_BANNER_HEIGHT, 0);

        if (googleMobileAdBanner != null) {
            googleMobileAdBanner.Hide();
        }

        // Deactivating also hides the child background panel and stops Update.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Enlarges only on screens above 160 dpi. An unknown density of 0 falls back to 128, which is
    /// below 160, so the height is returned unchanged.
    /// </summary>
    float AdjustAdHeight(float height) {
        float dpi = ((Screen.dpi != 0) ? Screen.dpi : 128);
        if (dpi > REFERENCE_AD_DPI) {
            height *= dpi / REFERENCE_AD_DPI;
        }
        return height;
    }
    /// <summary>
    /// The opposite correction: only screens below 160 dpi enlarge the height, by 160 / dpi.
    /// </summary>
    float AdjustStansHeight(float height) {
        float dpi = ((Screen.dpi != 0) ? Screen.dpi : 128);
        if (dpi < REFERENCE_AD_DPI) {
            height = height / (dpi / REFERENCE_AD_DPI);
        }
        return height;
    }

    public bool ShowInterstitialAd() {
        float chance = UnityEngine.Random.value;

        // Random.value lies between 0 and 1, so AdMobUnityRatio is the share of calls that try
        // AdMob first; 0.7 gives about 70%. Each network falls back to the other, and false means
        // neither had an ad ready.
        if (chance <= Configuration.Instance.AdMobUnityRatio) {
            if (ShowAdMobInterstitialAd()) {
                return true;
            }
            if (ShowUnityInterstitialAd()) {
                return true;
            }
        } else {
            if (ShowUnityInterstitialAd()) {
                return true;
            }
            if (ShowAdMobInterstitialAd()) {
                return true;
            }
        }

        return false;
    }

    public bool ShowRewardedInterstitialAd() {
        // Tries the rewarded zone first, then a plain Unity ad, then AdMob.
        if (ShowUnityRewardedInterstitialAd()) {
            return true;
        }
        if (ShowUnityInterstitialAd()) {
            return true;
        }
        if (ShowAdMobInterstitialAd()) {
            return true;
        }
        return false;
    }

    void LoadAdMobInterstitialAd() {
        if (!InAppPurchases.Instance.BoughtRemoveAds()) {
            // The two flags keep at most one AdMob interstitial request in flight or waiting.
            if (!isAdMobInterstitialAdLoading && !isAdMobInterstitialAdLoaded) {
                GoogleMobileAd.LoadInterstitialAd();
                isAdMobInterstitialAdLoading = true;
            }
        }
    }
    bool ShowAdMobInterstitialAd() {
        if (!InAppPurchases.Instance.BoughtRemoveAds() && isAdMobInterstitialAdLoaded) {
            // Cleared before showing, so the same loaded ad is not shown twice; a new one is
            // requested when it closes.
            isAdMobInterstitialAdLoaded = false;
            GoogleMobileAd.ShowInterstitialAd();
            return true;
        }
        return false;
    }
    void OnAdMobInterstisialLoaded() {
        isAdMobInterstitialAdLoading = false;
        isAdMobInterstitialAdLoaded = true;
    }
    void OnAdMobInterstisialOpen() {
        isAdMobInterstitialAdLoaded = false;
    }
    void OnAdMobInterstisialClosed() {
        // Requests the next interstitial as soon as one closes.
        LoadAdMobInterstitialAd();
    }

    bool ShowUnityInterstitialAd() {
        if (!InAppPurchases.Instance.BoughtRemoveAds() && UnityEngine.Advertisements.Advertisement.isReady("defaultVideoAndPictureZone")) {
            // No options are passed, so no result callback is registered for this ad.
            UnityEngine.Advertisements.Advertisement.Show("defaultVideoAndPictureZone", null);
            return true;
        }
        return false;
    }
    bool ShowUnityRewardedInterstitialAd() {
        if (!InAppPurchases.Instance.BoughtRemoveAds() && UnityEngine.Advertisements.Advertisement.isReady("rewardedVideoZone")) {
            UnityEngine.Advertisements.Advertisement.Show("rewardedVideoZone", null);
            return true;
        }
        return false;
    }
}
