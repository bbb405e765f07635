/*
 * Tests the shop tabs, gem and roll purchases, the battle upgrade, the Tapjoy offerwall balance,
 * the event pack, the 30-day ticket and the daily slot machine. Begin sets TAPJOY_BALANCE before a
 * guest's next start, and Dispose clears it after each test. Paid runs a store purchase through
 * verification and consumption so the game's own grant handlers run. Restart is used to check what
 * the game does at the next start of the program, such as the ticket's daily gems and prices
 * reloaded after a restart.
 */
using System;
using UnityEngine;
using Xunit;

public class ShopTests : IDisposable
{
    /// <summary>
    /// xUnit calls Dispose after each test, so a balance set by Begin does not carry into the next
    /// test.
    /// </summary>
    public void Dispose() => Environment.SetEnvironmentVariable("TAPJOY_BALANCE", null);

    // A paid purchase, which only a test may make: the store reports it paid and the game has the server check it (unpaid
    // there: the game shows its network message and does not consume); the test then consumes it itself, so the grant
    // runs through BillingManager.OnProductConsumed and the game's onPurchased handlers.
    static void Paid(string sku)
    {
        AndroidInAppPurchaseManager.CompletePurchaseForTest(sku);
        Play.Wait(0.5f);
        // Dismisses the network message shown after the unpaid server check.
        Play.Do("tap MessagePopup.OnBtnOK");
        SA_Singleton<AndroidInAppPurchaseManager>.Instance.consume(sku);
        Play.Wait(0.5f);
    }

    // A guest's next start of the program, so that scene Main loads once in this run, as on a device.
    static void Begin(string tapjoyBalance = null)
    {
        // Set before the guest starts so the game in this run reads it; null removes the variable.
        Environment.SetEnvironmentVariable("TAPJOY_BALANCE", tapjoyBalance);
        Play.Guest();
        Play.Restart();
    }

    static string Shop(int tab, int gems = 0)
    {
        // Gems are set before the popup opens, so it shows that balance.
        UserData.Current.Gem = gems;
        Play.Do("tap ShopPopup.Show");
        Play.Do("tap ShopPopup.OnBtnTab " + tab);
        return Play.Show();
    }

    static string Icon(int row) => ShopPopup.Instance.tmItems.GetComponentsInChildren<UIShopItem>()[row].imgIcon.sprite.name;

    /// <summary>
    /// The one-second wait runs inside the capture, so output the device logs during that second is
    /// included.
    /// </summary>
    static string Logged(string line) => Play.Logged(() => { Play.Do(line); Play.Wait(1); });

    static string Spin()
    {
        Play.Do("tap DailyPopup.OnPointerDown");
        Play.Do("tap DailyPopup.OnPointerUp");
        // Polls every 0.1 s, for at most 10 s, until Rolls changes, that is until the spin has
        // paid.
        for (int rolls = UserData.Current.Rolls, i = 0; i < 100 && UserData.Current.Rolls == rolls; i++) Play.Wait(0.1f);
        return Play.Show();
    }

    [Fact]
    public void TabsFillTheRowsFromTheSheet()
    {
        // The balance "7" appears as the price of top row 0 and of freeCharge.
        Begin("7");
        var rolls = Shop(0);
        Assert.Contains("item0/txtDesc: 50 Rolls", rolls);
        Assert.Contains("item3/txtPrice: 130", rolls);
        Assert.Equal("ShopRolls3", Icon(3));
        var gems = Shop(1);
        Assert.Contains("item1/txtDesc: 55 Gems (50 + 5 bonus)", gems);
        Assert.Contains("item1/txtPrice: \\1,000", gems);
        Assert.Equal("ShopGems1", Icon(1));
        var top = Shop(2);
        Assert.Contains("item0/txtPrice: 7", top);
        Assert.Contains("freeCharge/txtPrice: 7", top);
        Assert.Contains("item2/txtDesc: $1,000,000", top);
        Assert.Contains("item3/txtDesc: Battle win rate 50 % > 55 %", top);
        Assert.Equal("ShopTop3", Icon(3));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RollsForGems()
    {
        Begin();
        Shop(0, 15);
        Play.Do("tap UIShopItem#3.OnBtnBuy");
        // Row 3 takes 10 of the 15 gems and adds 50 rolls to the starting 50.
        Assert.Equal((5, 100), (UserData.Current.Gem, UserData.Current.Rolls));
        var screen = Play.Show();
        Assert.Contains("UIMessage/txtMessage: Purchased 50 rolls!", screen);
        Assert.Contains("ShopPopup/txtGem: 5", screen);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TopRowsBuyMoneyAndBattleUpgrade()
    {
        Begin();
        Shop(2, 1000);
        Play.Do("tap UIShopItem#4.OnBtnBuy");
        Play.Do("tap UIShopItem#2.OnBtnBuy");
        // Together, the two rows cost 90 gems and bring the score to 1,100,000.
        Assert.Equal((1100000, 910), (GamePanel.Instance.Score, UserData.Current.Gem));
        Play.Do("tap UIShopItem#6.OnBtnBuy");
        // The battle upgrade costs 10 and raises the rate by 0.05; the next one costs 20.
        Assert.Equal((0.55f, 900), (UserData.Current.PVPRate, UserData.Current.Gem));
        var screen = Play.Show();
        Assert.Contains("item3/txtDesc: Battle win rate 55 % > 60 %", screen);
        Assert.Contains("item3/txtPrice: 20", screen);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void GemPackGrantsItsRowOnceCompleted()
    {
        Begin();
        Shop(1);
        // Tapping a gem pack only opens the store sheet; nothing is granted until a paid purchase
        // is consumed.
        Assert.Contains("store purchase sheet: " + ShopPopup.ITEMS[0] + " (unpaid)", Logged("tap UIShopItem#3.OnBtnBuy"));
        Assert.Equal(0, UserData.Current.Gem);
        Paid(ShopPopup.ITEMS[5]);
        Assert.Equal(1499, UserData.Current.Gem);
        Assert.Contains("UIMessage/txtMessage: Purchased 1499 gems!", Play.Show());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void OfferwallSpendsTheBalanceOrShows()
    {
        Begin("25");
        Assert.Contains("item0/txtPrice: 25", Shop(2));
        // With a balance of 25, the offer spends all of it into gems; at 0, a second tap opens the
        // offerwall and grants nothing.
        Play.Do("tap UIShopItem#3.OnBtnBuy");
        Play.Wait(0.5f);
        Assert.Equal(25, UserData.Current.Gem);
        var screen = Play.Show();
        Assert.Contains("UIMessage/txtMessage: You got 25 gems!", screen);
        Assert.Contains("item0/txtPrice: 0", screen);
        Assert.Contains("[tapjoy] offerwall", Logged("tap UIShopItem#3.OnBtnBuy"));
        Assert.Equal(25, UserData.Current.Gem);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EventPackOpensWhenTheShopClosesWithNoRolls()
    {
        Begin();
        Shop(0);
        // Closing with rolls left opens nothing; with 0 rolls, closing opens the event pack.
        Play.Do("tap ShopPopup.OnBtnCancel");
        Assert.False(EventPopup.Instance.Visible);
        Shop(0);
        UserData.Current.Rolls = 0;
        Play.Do("tap ShopPopup.OnBtnCancel");
        Assert.True(EventPopup.Instance.Visible);
        Assert.Contains("store purchase sheet: " + ShopPopup.EVENT_100ROLLS_10GEMS, Logged("tap EventPopup.OnBtnBuy"));
        Paid(ShopPopup.EVENT_100ROLLS_10GEMS);
        Assert.Equal((100, 10), (UserData.Current.Rolls, UserData.Current.Gem));
        Assert.False(EventPopup.Instance.Visible);
        Assert.Contains("UIMessage/txtMessage: Purchased 100 rolls and 10 gems!", Play.Show());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TicketGivesGemsEachNewDayUntilItExpires()
    {
        Begin();
        Paid(ShopPopup.DAILY_TICKET);
        // The ticket pays 10 gems at once and starts a countdown with its button disabled.
        Assert.Equal(10, UserData.Current.Gem);
        Assert.Contains("GamePanel/txt30Days: D -29", Play.Show());
        Assert.False(GamePanel.Instance.btn30Days.interactable);
        long now = TimeManager.CurrentTime;
        // The next start on the following day (as if bought yesterday), again that day, and once expired.
        (UserData.Current.Ticket30DaysLogin, UserData.Current.BoughtTicket30DaysExpire) = (TimeManager.AddDate(now, true, -1), TimeManager.AddDate(now, true, 29));
        Play.Restart();
        Assert.Equal(20, UserData.Current.Gem);
        Assert.Contains("GamePanel/txt30Days: D -28", Play.Show());
        // A second start on the same day pays nothing.
        Play.Restart();
        Assert.Equal(20, UserData.Current.Gem);
        (UserData.Current.Ticket30DaysLogin, UserData.Current.BoughtTicket30DaysExpire) = (TimeManager.AddDate(now, true, -1), TimeManager.GetDate(now, true));
        Play.Restart();
        Assert.Equal(20, UserData.Current.Gem);
        Assert.Contains("GamePanel/txt30Days: EVENT", Play.Show());
        Assert.True(GamePanel.Instance.btn30Days.interactable);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DailySlotFirstFreeSpinGives50AndCannotCloseWhileRunning()
    {
        Begin();
        Play.Do("tap DailyPopup.Show");
        Play.Wait(1);
        Assert.Contains("DailyPopup/txtTimer: NOW", Play.Show());
        Play.Do("tap DailyPopup.OnPointerDown");
        Play.Do("tap DailyPopup.OnPointerUp");
        // Cancel is ignored while the reels run.
        Play.Do("tap DailyPopup.OnBtnCancel");
        Play.Wait(1);
        Assert.True(DailyPopup.Instance.Visible);
        Assert.Equal(50, UserData.Current.Rolls);
        Play.Wait(2.5f);
        // The free first spin pays 50 on top of the starting 50.
        Assert.Equal(100, UserData.Current.Rolls);
        var screen = Play.Show();
        Assert.Contains("UIMessage/txtMessage: You won 50 rolls!", screen);
        Assert.Contains("DailyPopup/txtTimer: 23:59:5", screen);
        Assert.Contains("DailyPopup/btnLever: [button] (disabled)", screen);
        Play.Do("tap DailyPopup.OnBtnCancel");
        Play.Wait(1);
        Assert.False(DailyPopup.Instance.Visible);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void NotEnoughGemsChangesNothing()
    {
        Begin();
        // Nine gems is one short of the 10-gem rows, so none of the three purchases changes
        // anything.
        Shop(0, 9);
        Play.Do("tap UIShopItem#3.OnBtnBuy");
        Play.Do("tap ShopPopup.OnBtnTab 2");
        Play.Do("tap UIShopItem#4.OnBtnBuy");
        Play.Do("tap UIShopItem#6.OnBtnBuy");
        Assert.Equal((9, 50, 0L, 0.5f), (UserData.Current.Gem, UserData.Current.Rolls, GamePanel.Instance.Score, UserData.Current.PVPRate));
        Assert.Contains("UIMessage/txtMessage: Not enough gems.", Play.Show());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BattleUpgradePriceDoublesAndStopsAt90Percent()
    {
        Begin();
        Shop(2, 10000);
        // The price doubles after each buy: 10, 20 and 40, with 80 next.
        for (int i = 0; i < 3; i++) Play.Do("tap UIShopItem#6.OnBtnBuy");
        Assert.Equal(10000 - 10 - 20 - 40, UserData.Current.Gem);
        Assert.Contains("item3/txtPrice: 80", Play.Show());
        // 0.85 is seven 0.05 steps above 0.5, so after the restart the price is 10 × 2^7 = 1,280.
        UserData.Current.PVPRate = 0.85f;
        Play.Restart();
        Assert.Contains("item3/txtPrice: 1,280", Shop(2, 10000));
        Play.Do("tap UIShopItem#6.OnBtnBuy");
        Assert.Equal(10000 - 1280, UserData.Current.Gem);
        Assert.Equal(0.9f, UserData.Current.PVPRate, 3);
        Assert.Contains("item3/txtDesc: Battle win rate 90 % (max)", Play.Show());
        // At 90% the buy button is removed, and it stays removed after a restart.
        Assert.DoesNotContain("item3/btnBuy", Play.Show());
        Play.Restart();
        Assert.DoesNotContain("item3/btnBuy", Shop(2, 10000));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void UnpaidOrUnverifiedPurchasesGrantNothing()
    {
        Begin();
        Play.Do("tap GamePanel.OnBtnEvent");
        Play.Do("tap DailyPopup.OnBtnMoreSpins");
        AndroidInAppPurchaseManager.CompletePurchaseForTest(ShopPopup.ITEMS[0]);
        Play.Wait(1);
        Assert.Contains("MessagePopup/txtMessage: No network connection.", Play.Show());
        // Consuming a SKU whose purchase never completed grants nothing.
        SA_Singleton<AndroidInAppPurchaseManager>.Instance.consume(ShopPopup.ITEMS[1]);
        Play.Wait(1);
        Assert.Equal((0, 0, 0), (UserData.Current.Gem, UserData.Current.Spins, UserData.Current.BoughtTicket30Days));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BoughtSpinsComeFirstAndTheFreeSpinReturnsAfter24Hours()
    {
        Begin();
        Play.Do("tap DailyPopup.Show");
        Spin();
        long daily = UserData.Current.DailyTime;
        Paid("richkings_spins_3");
        Assert.Equal(3, UserData.Current.Spins);
        var screen = Spin();
        // A bought spin is used before the free one: spins go from 3 to 2 and DailyTime does not
        // change.
        Assert.Equal((2, daily), (UserData.Current.Spins, UserData.Current.DailyTime));
        // The free first spin brought rolls to 100, so the difference is this spin's win.
        int won = UserData.Current.Rolls - 100;
        Assert.Contains(won, new[] { 5, 10, 20, 30, 40, 50 });
        Assert.Contains("UIMessage/txtMessage: You won " + won + " rolls!", screen);
        // The trailing newline checks that the lever is not disabled while bought spins remain.
        Assert.Contains("DailyPopup/btnLever: [button]\n", screen);
        UserData.Current.Spins = 0;
        // With no bought spins left, the free spin becomes due 3 s from now: still disabled after
        // 1 s, NOW after 2 more.
        UserData.Current.DailyTime = TimeManager.CurrentTime - 86400 + 3;
        Play.Wait(1);
        Assert.Contains("DailyPopup/btnLever: [button] (disabled)", Play.Show());
        Play.Wait(2);
        Assert.Contains("DailyPopup/txtTimer: NOW", Play.Show());
        Assert.True(DailyPopup.Instance.btnLever.interactable);

        // A bought spin while the free one is due pays, and the popup can close afterwards.
        UserData.Current.Spins = 1;
        int before = UserData.Current.Rolls;
        Spin();
        Assert.True(UserData.Current.Rolls > before);
        Play.Do("tap DailyPopup.OnBtnCancel");
        Play.Wait(1);
        Assert.False(DailyPopup.Instance.Visible);
        Assert.Empty(Engine.Errors);
    }
}
