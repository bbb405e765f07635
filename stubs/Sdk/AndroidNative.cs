// Stand-in for the Android native plugin: SA_Singleton, Google Play billing (unpaid), Google Play sign-in with a local account,
// notifications, share sheet, message dialog and analytics. Answers come on a later frame; device UI is one log line.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T made;
    public static T Instance
    {
        get
        {
            if (made == null)
            {
                var go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                made = go.AddComponent<T>();
            }
            return made;
        }
    }
}

public class BillingResult
{
    public const int OK = 0, USER_CANCELED = 1, ITEM_NOT_OWNED = 8;
    public readonly int response;
    public readonly string message;
    public readonly GooglePurchaseTemplate purchase;
    public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null) { this.response = response; this.message = message; this.purchase = purchase; }
    public bool isSuccess => response == OK;
}

public class GooglePurchaseTemplate
{
    public string SKU, packageName, token;
    public long time;
}

public class GoogleProductTemplate
{
    public string SKU, priceCurrencyCode;
    public long PriceAmountMicros;
    public float Price => PriceAmountMicros / 1000000f;
}

public class AndroidInventory
{
    public readonly List<GooglePurchaseTemplate> purchases = new List<GooglePurchaseTemplate>();
    // This store publishes no product details, so the game falls back to its own prices.
    public GoogleProductTemplate GetProductDetails(string SKU) => null;
}

// The static events keep their listeners on the manager object, so a new run (Engine.Reset) starts with none.
public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
    Action<BillingResult> setup, retrieved, purchased, consumed;
    public static event Action<BillingResult> ActionBillingSetupFinished { add => Instance.setup += value; remove => Instance.setup -= value; }
    public static event Action<BillingResult> ActionRetrieveProducsFinished { add => Instance.retrieved += value; remove => Instance.retrieved -= value; }
    public static event Action<BillingResult> ActionProductPurchased { add => Instance.purchased += value; remove => Instance.purchased -= value; }
    public static event Action<BillingResult> ActionProductConsumed { add => Instance.consumed += value; remove => Instance.consumed -= value; }
    public readonly AndroidInventory inventory = new AndroidInventory();

    public void LoadStore() => Engine.Later(() => setup?.Invoke(new BillingResult(BillingResult.OK, "Billing service connected")));
    public void RetrieveProducDetails() => Engine.Later(() => retrieved?.Invoke(new BillingResult(BillingResult.OK, "Inventory loaded")));

    // The store sheet is never paid here: every purchase that the game starts fails.
    public void Purchase(string SKU)
    {
        Debug.Log("[device] store purchase sheet: " + SKU + " (unpaid)");
        Engine.Later(() => purchased?.Invoke(new BillingResult(BillingResult.USER_CANCELED, "Purchase not paid", new GooglePurchaseTemplate { SKU = SKU })));
    }

    public void consume(string SKU) => Engine.Later(() =>
    {
        var owned = inventory.purchases.Find(p => p.SKU == SKU);
        inventory.purchases.Remove(owned);
        consumed?.Invoke(owned != null ? new BillingResult(BillingResult.OK, "Consumed", owned)
            : new BillingResult(BillingResult.ITEM_NOT_OWNED, "Item not owned", new GooglePurchaseTemplate { SKU = SKU }));
    });

    // For tests only: a paid purchase of SKU reaches the purchase event on the next frame and stays owned until consumed.
    public static void CompletePurchaseForTest(string SKU)
    {
        var store = Instance;
        Engine.Later(() =>
        {
            var paid = new GooglePurchaseTemplate { SKU = SKU, packageName = Application.identifier, token = Guid.NewGuid().ToString("N"), time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
            store.inventory.purchases.Add(paid);
            store.purchased?.Invoke(new BillingResult(BillingResult.OK, "Purchased", paid));
        });
    }
}

public class GooglePlayConnectionResult
{
    public bool IsSuccess;
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    Action<GooglePlayConnectionResult> result;
    Action connected;
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived { add => Instance.result += value; remove => Instance.result -= value; }
    public static event Action ActionPlayerConnected { add => Instance.connected += value; remove => Instance.connected -= value; }
    public bool IsConnected { get; private set; }

    public void Connect() => Engine.Later(() =>
    {
        var player = GooglePlayManager.Instance.SignIn();
        // Sign-in always succeeds a frame later with the local account, whereas the real Google
        // Play service runs its own sign-in flow and can report a failed connection.
        IsConnected = true;
        connected?.Invoke();
        result?.Invoke(new GooglePlayConnectionResult { IsSuccess = true });
        // The photo is a blank 32x32 texture delivered a frame after sign-in, not the player's
        // picture that the real plugin loads.
        Engine.Later(player.PhotoLoaded);
    });

    public void Disconnect()
    {
        IsConnected = false;
        Debug.Log("[device] Google Play signed out");
    }
}

public class GooglePlayerTemplate
{
    public readonly string playerId, name, iconImageUrl = string.Empty;
    public event Action<Texture2D> SmallPhotoLoaded;
    public GooglePlayerTemplate(string id, string name) { playerId = id; this.name = name; }
    internal void PhotoLoaded() => SmallPhotoLoaded?.Invoke(new Texture2D(32, 32));
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    public GooglePlayerTemplate player { get; private set; }

    // Each connection loads the player anew: handlers on an earlier player's photo never run again.
    internal GooglePlayerTemplate SignIn()
    {
        player = new GooglePlayerTemplate(Setting("GOOGLE_PLAYER_ID", "g-local-player"), Setting("GOOGLE_PLAYER_NAME", "Local Player"));
        Debug.Log("[device] Google Play signed in: " + player.name + " (" + player.playerId + ")");
        return player;
    }

    static string Setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) is string v && v.Length > 0 ? v : fallback;

    /// <summary>
    /// Scores and achievements go nowhere in this stub; the real manager sends them to Google Play
    /// Games.
    /// </summary>
    public void SubmitScoreById(string leaderboardId, long score) => Debug.Log("[device] leaderboard " + leaderboardId + ": score " + score + " submitted");
    public void ShowLeaderBoardsUI() => Debug.Log("[device] leaderboards shown");
    public void ShowAchievementsUI() => Debug.Log("[device] achievements shown");
    public void UnlockAchievement(string achievementName) => Debug.Log("[device] achievement unlocked: " + achievementName);
}

public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
    const string LastIdKey = "AndroidNotificationManager.lastId";

    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        int id = PlayerPrefs.GetInt(LastIdKey, 0) + 1;
        PlayerPrefs.SetInt(LastIdKey, id);
        // No notification is ever shown or fired here, unlike the real manager; only the id
        // counter in PlayerPrefs advances, so ids keep rising across runs.
        Debug.Log("[device] notification #" + id + " scheduled in " + seconds + " s: " + title + " - " + message);
        return id;
    }

    public void CancelLocalNotification(int id, bool clearFromPrefs = true) => Debug.Log("[device] notification #" + id + " cancelled");
    public void CancelAllLocalNotifications() => Debug.Log("[device] all notifications cancelled");
}

public static class AndroidSocialGate
{
    public static void StartShareIntent(string caption, string message, string packageNamePattern = "") =>
        Debug.Log("[device] share sheet: " + caption + " | " + message.Replace("\n", " / "));
    public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern = "") =>
        Debug.Log("[device] share sheet: " + caption + " | " + message.Replace("\n", " / ") + (texture != null ? " | picture " + texture.width + "x" + texture.height : ""));
}

public class AndroidMessage
{
    public static AndroidMessage Create(string title, string message)
    {
        Debug.Log("[device] message dialog: " + title + ": " + message);
        return new AndroidMessage();
    }
}

public class AndroidGoogleAnalytics : SA_Singleton<AndroidGoogleAnalytics>
{
    /// <summary>
    /// Only logs; unlike the real plugin, no hit reaches Google Analytics.
    /// </summary>
    public void StartTracking() => Debug.Log("[device] analytics tracking started");
    public void SendView(string screen) => Debug.Log("[device] analytics view: " + screen);
}
