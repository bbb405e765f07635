// Stand-in for the Tapjoy SDK (TapjoyUnity): a virtual-currency balance that starts from TAPJOY_BALANCE
// (default 0), kept in the device's prefs, and placements such as the offerwall; answers come on a later frame.
using System;
using UnityEngine;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        const string Currency = "Gems", BalanceKey = "tapjoy.balance";

        public static event Action<string, int> OnGetCurrencyBalanceResponse, OnSpendCurrencyResponse;
        public static event Action<string> OnSpendCurrencyResponseFailure;
        // Nothing is earned here (no offer is ever completed) and a balance query never fails.
        public static event Action<string, int> OnEarnedCurrency { add { } remove { } }
        public static event Action<string> OnGetCurrencyBalanceResponseFailure { add { } remove { } }

        static Tapjoy() => Engine.Resetting += () => { OnGetCurrencyBalanceResponse = OnSpendCurrencyResponse = null; OnSpendCurrencyResponseFailure = null; };

        static int Balance
        {
            get => PlayerPrefs.GetInt(BalanceKey, int.TryParse(Environment.GetEnvironmentVariable("TAPJOY_BALANCE"), out int start) ? start : 0);
            set => PlayerPrefs.SetInt(BalanceKey, value);
        }

        public static void GetCurrencyBalance() => Engine.Later(() => OnGetCurrencyBalanceResponse?.Invoke(Currency, Balance));

        public static void SpendCurrency(int amount) => Engine.Later(() =>
        {
            if (amount < 0 || amount > Balance)
            {
                OnSpendCurrencyResponseFailure?.Invoke("Balance too low");
                return;
            }
            Balance -= amount;
            OnSpendCurrencyResponse?.Invoke(Currency, Balance);
        });

        public static void TrackEvent(string category, string name, long value) { }
        public static void TrackEvent(string category, string name, string parameter) { }
        public static void TrackPurchase(string productId, string currencyCode, double productPrice) { }
    }

    public class TJPlacement
    {
        public static event Action<TJPlacement> OnRequestSuccess, OnContentReady, OnContentShow, OnContentDismiss;
        // A request here always succeeds.
        public static event Action<TJPlacement, string> OnRequestFailure { add { } remove { } }

        static TJPlacement() => Engine.Resetting += () => OnRequestSuccess = OnContentReady = OnContentShow = OnContentDismiss = null;

        readonly string name;
        bool ready;

        TJPlacement(string name) { this.name = name; }

        public static TJPlacement CreatePlacement(string placementName) => new TJPlacement(placementName);

        public void RequestContent() => Engine.Later(() =>
        {
            ready = true;
            OnRequestSuccess?.Invoke(this);
            OnContentReady?.Invoke(this);
        });

        public bool IsContentReady() => ready;

        // The content shows, and the player closes it on the frame after.
        public void ShowContent()
        {
            if (!ready) return;
            ready = false;
            Debug.Log("[tapjoy] " + name.ToLowerInvariant());
            Engine.Later(() =>
            {
                OnContentShow?.Invoke(this);
                Engine.Later(() => OnContentDismiss?.Invoke(this));
            });
        }
    }
}
