/*
 * Drives the game end to end through Play and checks the screen text, the current user's data and
 * the data sheets. Players sign in as a guest, or through a Google player id read from an
 * environment variable, then roll the die through its button taps. Each test first starts a
 * session, then acts on it through UserData.Current. Each ends by asserting that Engine.Errors is
 * empty.
 */
using System;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void GuestSignInLoadsTheBoard()
    {
        // With the tutorial not skipped, a new guest is expected to see the tutorial popup and a
        // full 50 of 50 rolls.
        Play.Guest(skipTutorial: false);
        var screen = Play.Show();
        Assert.Contains("GamePanel/txtRolls: 50/50", screen);
        Assert.Contains("TutorialPopup", screen);
        // Waiting lets errors raised after loading reach Engine.Errors before it is checked.
        Play.Wait(10);
        Assert.Empty(Engine.Errors);
    }

    // Rolls the die until the condition holds (a roll on a room without money leaves the score alone).
    static void RollUntil(Func<bool> done)
    {
        // Allows at most 30 rolls, so the final assert fails the test if thirty rolls never
        // satisfy the condition.
        for (int i = 0; i < 30 && !done(); i++)
        {
            // Press and release are both sent, as a real tap on the roll button would send them.
            Play.Do("tap UIDice.OnBtnRollPress");
            Play.Do("tap UIDice.OnBtnRollRelease");
            Play.Wait(6);
        }
        Assert.True(done());
    }

    [Fact]
    public void GoogleAccountKeepsItsMoneyOnTheServer()
    {
        // A fresh random id makes a new account each run, so the money is earned in this run; the
        // finally block clears the variable so later tests sign in as guests.
        Environment.SetEnvironmentVariable("GOOGLE_PLAYER_ID", "g-" + Guid.NewGuid().ToString("N"));
        try
        {
            Play.Start();
            Play.Do("tap LoadingPanel.OnBtnClicked 0");
            Play.Wait(3);
            Assert.Contains("screens: TutorialPopup, GamePanel", Play.Show());
            string id = UserData.Current.ID;
            Assert.NotEmpty(id);
            RollUntil(() => UserData.Current.Money > 0);
            long money = UserData.Current.Money;
            // The server ranking must hold a row with this account's id and its current money.
            Assert.Contains(UserController.Ranking, r => r.UserID == id && r.Money == money);

            // Restarting with the same player id must load the same account, whose score is shown
            // with thousands separators, e.g. 12345 as $12,345.
            Play.Start();
            Play.Do("tap LoadingPanel.OnBtnClicked 0");
            Play.Wait(3);
            Assert.Equal(id, UserData.Current.ID);
            Assert.Equal(money, UserData.Current.Money);
            Assert.Contains(string.Format("GamePanel/txtScore: ${0:N0}", money), Play.Show());
            Assert.Empty(Engine.Errors);
        }
        finally { Environment.SetEnvironmentVariable("GOOGLE_PLAYER_ID", null); }
    }

    [Fact]
    public void StaleSessionLogsOut()
    {
        Play.Guest();
        // Kept so the check below can confirm that the second login issued a different session.
        long session = UserData.Current.Session;
        // The same account signs in on another device, which gets a new session.
        var other = new HttpClient().PostAsync("http://game-server.example/user/login",
            new StringContent("{\"User\":{\"UserID\":\"" + UserData.Current.ID + "\"}}")).Result.Content.ReadAsStringAsync().Result;
        Assert.DoesNotContain("\"Session\":" + session, other);

        // Rolling goes on until the game shows its message popup for the outdated session.
        RollUntil(() => MessagePopup.Instance.Visible);
        Assert.Contains("MessagePopup/txtMessage: Your session has expired.", Play.Show());
        Play.Do("tap MessagePopup.OnBtnOK");
        Play.Wait(1);
        var screen = Play.Show();
        Assert.Contains("screens: LoadingPanel", screen);
        Assert.Contains("LoadingPanel/btnGuest", screen);
        // Pressing OK must sign the player out, leaving no login type and an empty id.
        Assert.Equal(UserData.LOGIN_NONE, UserData.Current.LoginType);
        Assert.Equal("", UserData.Current.ID);
        Assert.Empty(Engine.Errors);
    }

    // Every row of the sheets as DataManager loads them, and the texts the game builds from their indexes.
    [Fact]
    public void SheetsLoadWithTheirTexts()
    {
        Play.Guest();
        var loc = GoogleDocsLocalization.Instance;
        // A key counts as translated when the lookup returns anything other than the key itself.
        void Has(string key) => Assert.NotEqual(key, loc.Get(key));

        var building = DataManager.Building;
        Assert.InRange(building.GetCount(), 1, 31);
        for (int i = 0; i < building.GetCount(); i++)
        {
            var d = building.GetData(i);
            // Each name must differ from its raw key, which shows its translation was found.
            Assert.NotEqual(string.Format("building_{0:00}", i), d.name);
            Assert.True(d.price > 0 && d.income > 0 && d.capacity > 0 && d.upgrade > 0);
            Assert.NotNull(SpriteManager.Instance[d.icon]);
            Assert.All(d.spriteName, s => Assert.NotNull(SpriteManager.Instance[s]));
        }
        Assert.Equal(12, DataManager.Mission.GetCount());
        for (int i = 0; i < 12; i++)
        {
            var d = DataManager.Mission.GetData(i);
            Assert.NotEqual(string.Format("quest_name_{0:00}", i), d.title);
            Assert.NotEqual(string.Format("quest_desc_{0:00}", i), d.desc);
            Assert.InRange(d.level, 1, 5);
            Assert.All(d.goals.Concat(d.rewards), v => Assert.True(v > 0));
        }
        for (int i = 0; i < DataManager.Tutorial.GetCount(); i++)
        {
            Assert.NotEqual(string.Format("tutorial_{0:00}", i), DataManager.Tutorial.GetData(i).text);
            Assert.NotEqual(string.Format("tutorial_wait_{0:00}", i), DataManager.Tutorial.GetData(i).waitText);
        }
        // Gem rows must match ShopPopup.ITEMS one for one, and exactly 4 Top rows are required.
        Assert.Equal(ShopPopup.ITEMS.Length, DataManager.Shop.GetCount(ShopData.eType.Gems));
        Assert.Equal(4, DataManager.Shop.GetCount(ShopData.eType.Top));
        foreach (ShopData.eType t in new[] { ShopData.eType.Rolls, ShopData.eType.Gems, ShopData.eType.Top })
            for (int i = 0; i < DataManager.Shop.GetCount(t); i++)
                Assert.DoesNotContain("shop_item", DataManager.Shop.GetData(t, i).desc);

        for (int i = 0; i < GamePanel.LEAGUE_LIMIT.Length; i++) Has(string.Format("league_{0:00}", i));
        for (int i = 0; i < Player.Instance.texPlayer.Length; i++) Has(string.Format("car_{0:00}", i));
        for (int i = 0; i < GamePanel.Instance.texDice.Length; i++) Has(string.Format("dice_{0:00}", i));
        // Integer division keeps room types 10 to 39; for example, type 25 needs the key
        // message_room_25.
        foreach (var room in Engine.Roots().SelectMany(r => r.GetComponentsInChildren<UIRoom>()).Where(r => r.Type / 10 is >= 1 and <= 3))
            Has(string.Format("message_room_{0:00}", room.Type));
        Assert.Empty(Engine.Errors);
    }
}
