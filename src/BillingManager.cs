/*
 * Connects a single scene object to the Android in-app billing plugin and turns its events into
 * verified, consumed purchases. On the Play Store platform, Start subscribes to the purchase,
 * consume and setup events and loads the store. A successful setup requests product details. When
 * those arrive, each purchase already in the inventory is sent for server verification, and each
 * new successful purchase is sent the same way. A matching server reply consumes the item, and a
 * successful consume reports analytics and raises onPurchased with the SKU.
 */
using System.Collections.Generic;
using TapjoyUnity;
using UnityEngine;

public class BillingManager : MonoBehaviour {

    public delegate void OnPurchased(string item);
    /// <summary>
    /// Raised only after a purchase has been verified and consumed, not when the store first
    /// reports it.
    /// </summary>
    public event OnPurchased onPurchased;

    private const bool DEBUG = false;
    private bool init = false;

    private AndroidJavaObject AndroidPlugin;

    private Dictionary<string, int> price = new Dictionary<string, int>();
    private Dictionary<string, string> items = new Dictionary<string, string>();

    /// <summary>
    /// Assigned in Awake, so it is null until some BillingManager has awoken, and it points at the
    /// most recently awoken one if there are several.
    /// </summary>
    public static BillingManager Instance {
        get;
        private set;
    }

    private void Awake() {
        Instance = this;
    }

    private void Start() {
        if (AppData.Platform == AppData.ePlatform.PlayStore) {
            AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
            AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
            AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;

            SA_Singleton<AndroidInAppPurchaseManager>.Instance.LoadStore();
        } else if (AppData.Platform == AppData.ePlatform.AppStore) {
        }
    }

    void OnBillingConnected(BillingResult result) {
        //remove listener
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
        if (result.isSuccess) {
            //Store connection is Successful. Next we loading product and customer purchasing details

            SA_Singleton<AndroidInAppPurchaseManager>.Instance.RetrieveProducDetails();
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetriveProductsFinised;
            Tapjoy.TrackEvent("IAP", "Connected", UserData.Current.BuildingCount);
        } else {

            Tapjoy.TrackEvent("IAP", "ConnectionFailed", UserData.Current.BuildingCount);
        }
    }

    void OnRetriveProductsFinised(BillingResult result) {
        //remove listener
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetriveProductsFinised;


        if (result.isSuccess) {


            // Set only when product details load successfully; a failed load leaves it false.
            init = true;

            // Purchases the inventory still holds from earlier sessions go through the same
            // verification, so a reply that matches gets them consumed now.
            foreach (GooglePurchaseTemplate purchase in SA_Singleton<AndroidInAppPurchaseManager>.Instance.inventory.purchases) {
                Verification(purchase);
            }
        } else {
            
        }


        Debug.Log("Connection Responce: " + result.response.ToString() + " " + result.message);
    }

    private void OnProductPurchased(BillingResult result) {
        if (result.isSuccess) {
            Verification(result.purchase);
        } else {
            Tapjoy.TrackEvent("IAP", "PurchaseFailed", result.purchase.SKU);
        }
    }

    private void Verification(GooglePurchaseTemplate purchase) {
        UserController.IAP(new pIAP {
            Package = purchase.packageName,
            SubscriptionID = purchase.SKU,
            PurchaseToken = purchase.token
        }, response => {
            pIAP data = response as pIAP;

            // All three checks must hold: server Result 1, ConsumptionState 0, and a purchase time
            // equal to the server's PurchaseTimeMillis. Otherwise a network message is shown and
            // the purchase stays unconsumed, so the inventory pass in OnRetriveProductsFinised
            // will send it again later.
            if (data.Result == 1 && data.ConsumptionState == 0 && purchase.time == data.PurchaseTimeMillis) {
                SA_Singleton<AndroidInAppPurchaseManager>.Instance.consume(purchase.SKU);
            } else {
                MessagePopup.Show( GoogleDocsLocalization.Instance.Get("message_network_unreachable") );
            }
        });
    }

    void OnProductConsumed(BillingResult result) {
        if (result.isSuccess) {
            Tapjoy.TrackEvent("IAP", "Purchased", result.purchase.SKU);
            GoogleProductTemplate product = SA_Singleton<AndroidInAppPurchaseManager>.Instance.inventory.GetProductDetails(result.purchase.SKU);
            // The division turns micros into currency units, so 1,200,000,000 micros are reported
            // as 1200; with no product details only the events are tracked.
            if(product != null) Tapjoy.TrackPurchase(product.SKU, product.priceCurrencyCode, product.PriceAmountMicros/1000000);
            
            Tapjoy.TrackEvent("IAP", "Consumed", result.purchase.SKU);

            // The null check covers the case where nothing has subscribed.
            if (onPurchased != null) onPurchased(result.purchase.SKU);
        } else {
            Tapjoy.TrackEvent("IAP", "ConsumeFailed", result.purchase.SKU);
        }
    }

    public void Purchase(string item) {
        Tapjoy.TrackEvent("IAP", "Purchase", item);

        if (AppData.Platform == AppData.ePlatform.PlayStore) {
            SA_Singleton<AndroidInAppPurchaseManager>.Instance.Purchase(item);
        }
    }

    /// <summary>
    /// Uses the store's price text when on the Play Store and the product is known. Otherwise it
    /// falls back to the local price table, where 1200 is formatted with N0 grouping as 1,200 after
    /// the same prefix the default carries. An unknown item gets the fixed default string.
    /// </summary>
    public string Price(string item) {
        string price = string.Empty;

        if (AppData.Platform == AppData.ePlatform.PlayStore) {
            GoogleProductTemplate product = SA_Singleton<AndroidInAppPurchaseManager>.Instance.inventory.GetProductDetails(item);
            price = (product == null) ? string.Empty : product.Price.ToString();
        }

        if (price.Length == 0) {
            if (this.price.ContainsKey(item)) {
                price = string.Format(@"\{0:N0}", this.price[item]);
            } else {
                price = @"\1,000";
            }
        }

        return price;
    }
    
}
