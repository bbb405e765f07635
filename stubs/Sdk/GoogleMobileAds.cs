// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): banners and interstitials load on a later
// frame, show and hide, and log what the device would show.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Bottom }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize("320x50"), MediumRectangle = new AdSize("300x250");
        readonly string name;
        AdSize(string name) { this.name = name; }
        public override string ToString() => name;
    }

    public class AdRequest
    {
        public class Builder { public AdRequest Build() => new AdRequest(); }
    }

    public class BannerView
    {
        readonly string id;
        readonly AdSize size;
        readonly AdPosition position;
        public event EventHandler<EventArgs> AdLoaded;

        public BannerView(string adUnitId, AdSize size, AdPosition position) { id = adUnitId; this.size = size; this.position = position; }

        /// <summary>
        /// Every banner load succeeds a frame later; the real SDK can fail a request.
        /// </summary>
        public void LoadAd(AdRequest request) => Engine.Later(() =>
        {
            Debug.Log("[ads] banner " + size + " loaded (" + id + ")");
            AdLoaded?.Invoke(this, EventArgs.Empty);
        });

        public void Show() => Debug.Log("[ads] banner " + size + " shown at " + position + " (" + id + ")");
        public void Hide() => Debug.Log("[ads] banner " + size + " hidden (" + id + ")");
    }

    public class InterstitialAd
    {
        readonly string id;
        bool loaded;
        public event EventHandler<EventArgs> AdClosed;

        public InterstitialAd(string adUnitId) { id = adUnitId; }

        /// <summary>
        /// Interstitials also always load a frame later, where the real SDK can fail to fill.
        /// </summary>
        public void LoadAd(AdRequest request) => Engine.Later(() => loaded = true);
        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("[ads] interstitial shown (" + id + ")");
            Engine.Later(() => AdClosed?.Invoke(this, EventArgs.Empty));
        }
    }
}
