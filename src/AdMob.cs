/*
 * Loads three AdMob placements when the component wakes: a bottom banner, a medium-rectangle popup
 * banner and an interstitial. Show and hide calls for the bottom banner made before its first load
 * are remembered and applied by its load handler. The popup is hidden as soon as it loads, until
 * ShowPopup is called. The interstitial requests a fresh ad each time one is closed.
 */
using GoogleMobileAds.Api;
using System;

public class AdMob : SSingleton<AdMob>
{
    private BannerView BannerBottom;
    private BannerView BannerPopup;
    private InterstitialAd BannerInterstitial;

    /// <summary>
    /// Set by the bottom banner's load handler; until then ShowBanner and HideBanner only record
    /// the wanted state in bannerShowOnLoad.
    /// </summary>
    private bool bannerInit;
    private bool bannerShowOnLoad;

    void Awake()
    {
        Init();
    }

    public void Init()
    {
        // create bottom banner
        BannerBottom = new BannerView(AppData.ADMOB_BOTTOM_ID, AdSize.Banner, AdPosition.Bottom);
        AdRequest requestBottom = new AdRequest.Builder().Build();
        BannerBottom.LoadAd(requestBottom);
        BannerBottom.AdLoaded += delegate(System.Object sender, EventArgs e)
        {
            bannerInit = true;
            if (bannerShowOnLoad)
                BannerBottom.Show();
            else
                BannerBottom.Hide();
        };

        // create popup banner
        BannerPopup = new BannerView(AppData.ADMOB_POPUP_ID, AdSize.MediumRectangle, AdPosition.Bottom);
        AdRequest requestPopup = new AdRequest.Builder().Build();
        BannerPopup.LoadAd(requestPopup);
        BannerPopup.AdLoaded += delegate (System.Object sender, EventArgs e)
        {
            BannerPopup.Hide();
        };

        // create interstitial ad
        BannerInterstitial = new InterstitialAd(AppData.ADMOB_INTERSTITIONAL_ID);
        AdRequest requestInterstitial = new AdRequest.Builder().Build();
        BannerInterstitial.LoadAd(requestInterstitial);
        BannerInterstitial.AdClosed += delegate (System.Object sender, EventArgs e)
        {
	        // Reloading on close keeps an ad ready, since ShowInterstitial does nothing unless
	        // IsLoaded is true.
	        BannerInterstitial.LoadAd(new AdRequest.Builder().Build());
        };
    }

    public void ShowInterstitial()
    {
        if (BannerInterstitial != null && BannerInterstitial.IsLoaded())
            BannerInterstitial.Show();
    }

    public void ShowBanner()
    {
        if (!bannerInit)
            bannerShowOnLoad = true;
        else
            BannerBottom.Show();
    }

    public void HideBanner()
    {
        if (!bannerInit)
            bannerShowOnLoad = false;
        else
            BannerBottom.Hide();
    }

    public void ShowPopup()
    {
        if (BannerPopup != null)
            BannerPopup.Show();
    }

    public void HidePopup()
    {
        if (BannerPopup != null)
            BannerPopup.Hide();
    }
}
