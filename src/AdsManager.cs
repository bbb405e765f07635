/*
 * Rotates rewarded video ads among Unity Ads, AdColony and Vungle, and tracks time and
 * screen-change counts for interstitials. CheckAds or IsAvailable fills the availability flags
 * that Show reads, so one of them must run before Show for the rotation to skip networks that are
 * not ready. Show starts after a network picked at random in Start, moves to the next ready one,
 * hands it the completion callback and reports the view to tracking services.
 */
using UnityEngine;
using System;

public class AdsManager : SSingleton<AdsManager>
{
    const long AD_INTERVAL = 180L;
    const int LEVEL_LIMIT = 15;
    const long VIDEO_AD_INTERVAL = 10L;
    public const int None = -1;
    public const int eUnityAds = 0;
    public const int eAdColony = 1;
    public const int eVungle = 2;
    public const int Count = 3;
    public const int iCount = 2;

    static string[] ADS = { "UnityAds", "AdColony", "Vungle" };

    public delegate void EventHandler();

    /// <summary>
    /// Holds the caller's callback only for AdColony and Vungle, whose end handlers are class
    /// methods; Unity Ads captures it in a closure instead.
    /// </summary>
    event EventHandler onAdsEnd;

    /// <summary>
    /// Computed as lastVideoAd + 10 - now, e.g. last ad at 100 and now 104 gives 6; it goes
    /// negative once the wait has passed.
    /// </summary>
    public int VideoAdInterval { get { return (int)(lastVideoAd + VIDEO_AD_INTERVAL - TimeManager.CurrentTime); } }

    long lastVideoAd;

    bool[] available = new bool[Count];

    public int Index { get; private set; }

    long lastAdTime;       // 최근 광고가 나온 시점
    int lastCount;      // 최근 광고 이후 화면 전환 횟수

    int showCount;
    int bottomBanner = None;
    int interstitialIndex = 2;

    void Awake()
    {
        _instance = this;
    }
    
    void Start()
    {
        // Unity Ads 초기화.
        if (UnityEngine.Advertisements.Advertisement.isSupported)
        {
            UnityEngine.Advertisements.Advertisement.allowPrecache = true;
            UnityEngine.Advertisements.Advertisement.Initialize(AppData.UNITY_ADS_KEY);
        }            

        // 광고 초기화
        Vungle.init(AppData.VUNGLE_APP_ID_ANDROID, AppData.VUNGLE_APP_ID_IOS, string.Empty);
        AdColony.Configure("0.0.1", AppData.ADCOLONY_KEY, AppData.ADCOLONY_ZONE);

        Index = UnityEngine.Random.Range(0, Count);

        UpdateInterstitialShowCount();

        // After the clock syncs, backdating the last video by the full interval makes
        // VideoAdInterval 0, so a video is allowed at once.
        TimeManager.Instance.AfterSync(delegate(long time) { lastVideoAd = time - VIDEO_AD_INTERVAL; });
    }

    public void ShowBottom()
    {
        AdMob.Instance.ShowBanner();

        bottomBanner = 1;
    }

    public void HideBottom()
    {
        AdMob.Instance.HideBanner();

        bottomBanner = 0;
    }

	public bool IsAvailable()
	{
        bool isAvailable = CheckAds(eUnityAds);
        isAvailable |= CheckAds(eAdColony);
        isAvailable |= CheckAds(eVungle);

        return isAvailable;		
	}

    public bool CheckAds(int index)
    {
        bool isAvailable = false;

        switch (index)
        {
            case eUnityAds:
                isAvailable = UnityEngine.Advertisements.Advertisement.isReady();
                break;
            case eVungle:
                isAvailable = Vungle.isAdvertAvailable();
                break;
            case eAdColony:
                isAvailable = AdColony.IsVideoAvailable(AppData.ADCOLONY_ZONE);
                break;
        }

        // Caches the result for Show's rotation.
        available[index] = isAvailable;

        return isAvailable;
    }

    public void Show(EventHandler onAdsEnd)
    {
        for (int i = 0; i < Count; ++i)
        {
            // Pre-increment, then wrap: from Index 1 it tries 2, 0, then 1; if no flag is set, it
            // ends back on the starting index after Count steps.
            Index = ++Index % Count;
            if (available[Index] == true)
                break;
        }

        switch (Index)
        {
            case eUnityAds:
                UnityEngine.Advertisements.ShowOptions options = new UnityEngine.Advertisements.ShowOptions();
                options.pause = true;
                options.resultCallback = delegate(UnityEngine.Advertisements.ShowResult result)
                {
                    if (result == UnityEngine.Advertisements.ShowResult.Finished)
                    {
                        if (onAdsEnd != null)
                            onAdsEnd();
                    }
                };

                UnityEngine.Advertisements.Advertisement.Show(null, options);
                break;
            case eAdColony:
                this.onAdsEnd = onAdsEnd;
                // Subscribed on each show; OnAdcolonyEnd removes itself, so repeated shows do not
                // stack handlers.
                AdColony.OnVideoFinished += OnAdcolonyEnd;                
                AdColony.ShowVideoAd(AppData.ADCOLONY_ZONE);
                break;
            case eVungle:
                this.onAdsEnd = onAdsEnd;
                Vungle.onAdEndedEvent += OnVungleEnd;
                Vungle.playAd(false, string.Empty, 6);
                break;
        }

        if (Index >= 0 && Index < Count)
        {
            // Restarts the video wait, increments the persisted AdsCount and reports the network
            // name from ADS to the tracking services.
            lastVideoAd = TimeManager.CurrentTime;

            AppData.AdsCount++;

            IgaworksManager.Retention("Ads", ADS[Index]);
            IgaworksManager.FirstTimeExperience("Ads", ADS[Index]);
            TapjoyUnity.Tapjoy.TrackEvent("Ads", ADS[Index], AppData.AdsCount.ToString());
        }
    }

    void OnAdcolonyEnd(bool ad_shown)
    {
        AdColony.OnVideoFinished -= OnAdcolonyEnd;

        // Fires the callback only when AdColony reports the ad was shown; the Vungle handler fires
        // on every ad end.
        if (ad_shown == true)
        {
            if (onAdsEnd != null)
                onAdsEnd.Invoke();
        }
    }

    void OnVungleEnd()
    {
        Vungle.onAdEndedEvent -= OnVungleEnd;
        if (onAdsEnd != null)
            onAdsEnd.Invoke();
    }

    #region Interstitial Ads

    public enum eInterstitialInterval
    {
        Time,
        Count,
    }

    public void ShowInterstitial(eInterstitialInterval interval)
    {
        if (AppData.Premium) return;

        switch (interval)
        {
            case eInterstitialInterval.Time:
                ShowInterstitialByTime();
                break;
            case eInterstitialInterval.Count:
                ShowInterstitialByCount();
                break;
        }
    }

    void ShowInterstitialByTime()
    {
        // The first call only records the start time; later calls move lastAdTime forward once
        // more than 180 has passed, e.g. last 1000 and now 1200 gives 200.
        if (lastAdTime == 0)
        {
            // 처음 초기화
            lastAdTime = TimeManager.CurrentTime;
        }
        else if (TimeManager.CurrentTime - lastAdTime > AD_INTERVAL)
        {
            lastAdTime = TimeManager.CurrentTime;
        }
    }

    void ShowInterstitialByCount()
    {
        // Counts calls and resets through UpdateInterstitialShowCount on every third call, e.g.
        // lastCount goes 1, 2, then 3 and back to 0.
        if (++lastCount == showCount)
        {
            UpdateInterstitialShowCount();
        }
    }

    void UpdateInterstitialShowCount()
    {
        showCount = 3;
        lastCount = 0;
    }

    #endregion
}
