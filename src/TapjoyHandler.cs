using UnityEngine;
using TapjoyUnity;

/// <summary>
/// Handler for Tapjoy SDK. 
/// Works as a client application and performs actions in response to the notifications provided by the Tapjoy SDK Plugin.
/// This script should be attached to a persistent GameObject in the first scene.
/// </summary>
public class TapjoyHandler : SSingleton<TapjoyHandler>
{
    public delegate void OnBalanceChangedHander(int balance);
    private event OnBalanceChangedHander onBalanceChangedHander;

    public delegate void OnSpendHandler(int amount);
    private event OnSpendHandler onSpendHandler;

    private const bool DEBUG = false;

    private TJPlacement placement;

    public int Balance { get; private set; }

    private int spendAmount;

    /// <summary>
    /// Subscribes to static TJPlacement events, so each extra call adds another set of handlers.
    /// Content is requested now so ShowOfferwall can usually show at once. The balance fetch fills
    /// Balance.
    /// </summary>
    public void Init(OnBalanceChangedHander callback)
    {
        // Make a placement for Offerwall.
        placement = TJPlacement.CreatePlacement("Offerwall");

        // Request Offerwall Placement.
        TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
        TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;

        // Add Offerwall Callbacks for open and close events.
        TJPlacement.OnContentShow += HandlePlacementContentShow;
        TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;

        // Replaces any earlier callback; only one balance listener is kept.
        onBalanceChangedHander = callback;
        placement.RequestContent();
        Tapjoy.GetCurrencyBalance();
    }

    // Shows Offerwall.
    public void ShowOfferwall()
    {
        // If content is not loaded yet, the offerwall opens later from
        // HandlePlacementContentReady.
        if (placement.IsContentReady() == true)
        {
            //Show the Offerwall.
            placement.ShowContent();
        }
        else
        {
            // Removing before adding keeps one subscription, so repeated taps while loading open
            // the offerwall only once.
            TJPlacement.OnContentReady -= HandlePlacementContentReady;
            TJPlacement.OnContentReady += HandlePlacementContentReady;
            placement.RequestContent();
        }
    }

    // Called when the Offerwall Placement request succeeds.
    private void HandlePlacementRequestSuccess(TJPlacement placement)
    {
        ShowMessage("Tapjoy Offerwall", "HandlePlacementRequestSuccess");
    }

    // Called when the Offerwall Placement request fails.
    private void HandlePlacementRequestFailure(TJPlacement placement, string error)
    {
        ShowMessage("Tapjoy Offerwall", error);
    }

    // Called when the Offerwall Placement content is ready.
    private void HandlePlacementContentReady(TJPlacement placement)
    {
        // Unsubscribe first so later ready events, such as the preload after a dismiss, do not
        // open the offerwall on their own.
        TJPlacement.OnContentReady -= HandlePlacementContentReady;

        // Immediately shows content if content is Offerwall is ready and the user has requested for it.
        this.placement.ShowContent();

        ShowMessage("Tapjoy Offerwall", "HandlePlacementContentReady");
    }

    // Called when the Offerwall opens.
    private void HandlePlacementContentShow(TJPlacement placement)
    {
        ShowMessage("Tapjoy Offerwall", "HandlePlacementContentShow");
    }

    // Called when the Offerwall closes.
    private void HandlePlacementContentDismiss(TJPlacement placement)
    {
        // Offers may have paid out while the wall was open. The balance is refreshed and the next
        // offerwall preloaded.
        ShowMessage("Tapjoy Offerwall", "HandlePlacementContentDismiss");

        // Get the virtual currency balance.
        Tapjoy.GetCurrencyBalance();

        this.placement.RequestContent();
    }

    /// <summary>
    /// The static Tapjoy events are added here and removed in OnDisable. Both lists must match, or
    /// a disabled handler keeps getting callbacks.
    /// </summary>
    void OnEnable()
    { 
        // Add listeners to the Tapjoy callbacks so that the app can be notified when E-guids, currency, and point purchases are completed. 
        Tapjoy.OnEarnedCurrency += HandleEarnedCurrency;
        Tapjoy.OnGetCurrencyBalanceResponse += HandleGetCurrencyBalanceResponse;
        Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleGetCurrencyBalanceResponseFailure;
        Tapjoy.OnSpendCurrencyResponse += HandleSpendCurrencyResponse;
        Tapjoy.OnSpendCurrencyResponseFailure += HandleSpendCurrencyResponseFailure;
    }

    void OnDisable()
    {
        // Remove listeners to Tapjoy callbacks
        Tapjoy.OnEarnedCurrency -= HandleEarnedCurrency;
        Tapjoy.OnGetCurrencyBalanceResponse -= HandleGetCurrencyBalanceResponse;
        Tapjoy.OnGetCurrencyBalanceResponseFailure -= HandleGetCurrencyBalanceResponseFailure;
        Tapjoy.OnSpendCurrencyResponse -= HandleSpendCurrencyResponse;
        Tapjoy.OnSpendCurrencyResponseFailure -= HandleSpendCurrencyResponseFailure;
    }

    private void HandleEarnedCurrency(string currencyName, int amount)
    {
        ShowMessage("Tapjoy Offerwall", "HandleEarnedCurrency : " + amount);
        // The event carries only the earned amount. The total is fetched again so Balance matches
        // the server.
        Tapjoy.GetCurrencyBalance();
    }

    // Implement this method if callback handling is needed for "GetCurrencyBalance" method.
    private void HandleGetCurrencyBalanceResponse(string currencyName, int balance)
    {
        Debug.Log("C#: HandleGetCurrencyBalanceResponse: currencyName: " + currencyName + ", balance: " + balance);

        ShowMessage("Tapjoy Offerwall", "HandleGetCurrencyBalanceResponse : " + balance);

        // Overwritten with the server's figure, never accumulated locally.
        Balance = balance;
        if (onBalanceChangedHander != null)
        {
            onBalanceChangedHander(balance);
        }
    }

    // Implement this method if callback handling is needed for "GetCurrencyBalance" method failure.
    private void HandleGetCurrencyBalanceResponseFailure(string error)
    {
        Debug.Log("C#: HandleGetCurrencyBalanceResponseFailure: " + error);
        ShowMessage("Tapjoy Offerwall", error);
    }

    // Implement this method to handle successes for "SpendCurrency" and "AwardCurrency".
    private void HandleSpendCurrencyResponse(string currencyName, int balance)
    {
        // spendAmount is the most recent request, not a value from this response.
        ShowMessage("Tapjoy Offerwall", "HandleSpendCurrencyResponse : " + spendAmount);

        Debug.Log("C#: HandleSpendCurrencyResponse: currencyName: " + currencyName + ", balance: " + balance);

        Balance = balance;
        if (onSpendHandler != null)
        {
            onSpendHandler(spendAmount);
            // The spend callback is one-shot. It is cleared so a later spend or award response
            // does not call it again.
            onSpendHandler = null;
        }
        if (onBalanceChangedHander != null)
        {
            onBalanceChangedHander(balance);
        }
    }


    // Implement this method to handle failures for "SpendCurrency" and "AwardCurrency".
    private void HandleSpendCurrencyResponseFailure(string error)
    {
        Debug.Log("C#: HandleSpendCurrencyResponseFailure: " + error);
        ShowMessage("Tapjoy Offerwall", error);
        if (onSpendHandler != null)
        {
            // -1 tells the spend callback it failed; success passes the requested amount.
            onSpendHandler(-1);
            onSpendHandler = null;
        }
    }

    /// <summary>
    /// Only one spend can be pending. Calling again before a response replaces the callback and
    /// amount, and the first caller is never notified.
    /// </summary>
    public void Spend(int amount, OnSpendHandler callback)
    {
        onSpendHandler = callback;
        spendAmount = amount;
        Tapjoy.SpendCurrency(amount);
    }

    private void ShowMessage(string title, string message)
    {
    }
}
