/*
 * Account tests drive the game through Play's scripted taps, waits and screen dumps, with sign-in
 * identities fed in through environment variables that With sets and removes around each body. A
 * sign-in is a fresh Play.Start plus a tap on a loading-panel button. Restarts with keepPrefs
 * check automatic sign-in, and plain restarts check that data comes back from the account on an
 * empty device. Each test ends by expecting Engine.Errors to be empty.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class AccountTests
{
    /// <summary>
    /// Appends the first 10 of the 32 hex digits of a dashless GUID, so every call names a new
    /// account and no test meets an account left by another run.
    /// </summary>
    static string NewId(string prefix) => prefix + Guid.NewGuid().ToString("N")[..10];

    // Runs the body with these settings (name, value, ...), then clears them.
    static void With(string[] settings, Action body)
    {
        // Entries are name, value pairs, so the array length must be even; the finally block sets
        // each name to null, which deletes the variable rather than restoring any earlier value.
        for (int i = 0; i < settings.Length; i += 2) Environment.SetEnvironmentVariable(settings[i], settings[i + 1]);
        try { body(); }
        finally { for (int i = 0; i < settings.Length; i += 2) Environment.SetEnvironmentVariable(settings[i], null); }
    }

    // What the device logged while these lines ran.
    static string Log(params string[] lines) => Play.Logged(() => { foreach (var l in lines) Play.Do(l); });

    /// <summary>
    /// Button 0 is Google, 1 Facebook and 2 guest, as the first test pairs them; the 3 seconds of
    /// game time let sign-in and loading finish.
    /// </summary>
    static void SignIn(int button)
    {
        Play.Start();
        Play.Do("tap LoadingPanel.OnBtnClicked " + button);
        Play.Wait(3);
    }

    static UIRankingItem[] Rows() => Engine.Roots().SelectMany(r => r.GetComponentsInChildren<UIRankingItem>()).ToArray();

    /// <summary>
    /// The player's own row is the one whose background is RankingBar[2]; Single throws if no row
    /// or more than one row uses that sprite.
    /// </summary>
    static UIRankingItem OwnRow() => Rows().Single(r => r.imgBackground.sprite == SpriteManager.Instance.RankingBar[2]);

    [Fact]
    public void EachSignInLoadsMainAndTheNextStartSignsInAgain()
    {
        // Both ids are set, so each of the three buttons in the loop creates its own account.
        With(new[] { "GOOGLE_PLAYER_ID", NewId("g-"), "FACEBOOK_USER_ID", NewId("fb-") }, () =>
        {
            foreach (var (button, type) in new[] { (0, UserData.LOGIN_GOOGLE), (1, UserData.LOGIN_FACEBOOK), (2, UserData.LOGIN_GUEST) })
            {
                SignIn(button);
                Assert.Contains("GamePanel", Play.Show());
                string id = UserData.Current.ID;
                Assert.Equal(type, UserData.Current.LoginType);
                Assert.Contains(UserController.Ranking, r => r.UserID == id);

                // keepPrefs keeps the device's saved data, so this start is expected to sign in
                // again by itself with the same id and login type.
                Play.Start(keepPrefs: true);
                Play.Wait(3);
                Assert.Contains("screens: GamePanel", Play.Show());
                Assert.Equal((id, type), (UserData.Current.ID, UserData.Current.LoginType));
                Assert.Empty(Engine.Errors);
            }
        });
    }

    [Fact]
    public void NoNetworkShowsTheMessageWhoseOkTriesAgain()
    {
        Play.Start();
        // Offline only inside this block: the guest tap fails, and OK retries while still offline,
        // so the message is expected again.
        With(new[] { "UNITY_OFFLINE", "1" }, () =>
        {
            Log("tap LoadingPanel.OnBtnClicked 2", "wait 1", "tap MessagePopup.OnBtnOK", "wait 1");
            var screen = Play.Show();
            Assert.Contains("screens: LoadingPanel, MessagePopup", screen);
            // Newlines in the message are expected as " | " because the screen dump is line-based.
            Assert.Contains("MessagePopup/txtMessage: " + GoogleDocsLocalization.Instance.Get("message_network_unreachable").Replace("\n", " | "), screen);
        });
        Play.Do("tap MessagePopup.OnBtnOK");
        Play.Wait(3);
        Assert.Contains("GamePanel", Play.Show());
        Assert.NotEmpty(UserData.Current.ID);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WhatThePlayerHasComesBackOnAnEmptyDevice()
    {
        With(new[] { "GOOGLE_PLAYER_ID", NewId("g-") }, () =>
        {
            SignIn(0);
            var u = UserData.Current;
            (u.Rolls, u.BuildingFloor[2], u.BuildingLevel[2], u.Mission[1], u.MissionComplete[1], u.UpgradeLevel[0], u.Tutorials[4]) = (37, 3, 2, 5, 1, 4, true);
            // The first score, 1010100, becomes the high score; the later 4321 is lower, so it
            // becomes Money while HighScore stays 1010100.
            GamePanel.Instance.Score = 1010100;
            Play.Wait(1);
            GamePanel.Instance.Score = 4321;
            Play.Wait(1);

            // SignIn starts without keepPrefs, so every value checked next must come back from the
            // Google account with the same id.
            SignIn(0);
            u = UserData.Current;
            Assert.Equal((37, 3, 2, 5, 1, 4, true, 4321L, 1010100L), (u.Rolls, u.BuildingFloor[2], u.BuildingLevel[2], u.Mission[1], u.MissionComplete[1], u.UpgradeLevel[0], u.Tutorials[4], u.Money, u.HighScore));
            var screen = Play.Show();
            Assert.Contains("GamePanel/txtRolls: 37/50", screen);
            Assert.Contains("GamePanel/txtScore: $4,321", screen);
            Assert.Empty(Engine.Errors);
        });
    }

    [Fact]
    public void WorldRankingListsByMoneyAndFollowsTheScore()
    {
        Play.Guest();
        GamePanel.Instance.Score = 987654321;
        Play.Wait(1);
        // The world ranking must already be sorted by money, highest first.
        Assert.True(UserController.Ranking.Select(r => r.Money).SequenceEqual(UserController.Ranking.Select(r => r.Money).OrderByDescending(m => m)));
        var own = OwnRow();
        Assert.Equal("$987,654,321", own.txtMoney.text);
        // Ranking is zero-based, so the row shows it plus one.
        Assert.Equal((UserData.Current.Ranking + 1).ToString(), own.txtRanking.text);
        Assert.False(own.imgFlag.gameObject.activeSelf);
        Assert.Contains("RankingPanel/buttons1: [x] (disabled)", Play.Show());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FacebookOpensTheFriendsAndLocalTabs()
    {
        string friend = NewId("fb-");
        // This first sign-in creates the account named Friend, which the next block then lists as
        // a Facebook friend.
        With(new[] { "FACEBOOK_USER_ID", friend, "FACEBOOK_USER_NAME", "Friend" }, () => SignIn(1));
        With(new[] { "FACEBOOK_USER_ID", NewId("fb-"), "FACEBOOK_USER_NAME", "Me", "FACEBOOK_FRIENDS", friend }, () =>
        {
            SignIn(1);
            Assert.True(RankingPanel.Instance.buttons[0].interactable && RankingPanel.Instance.buttons[1].interactable);
            Play.Do("tap RankingPanel.OnBtnTab 0");
            Play.Wait(1);
            // The friends tab is expected to hold exactly the two accounts, compared in name
            // order.
            Assert.Equal(new[] { "Friend", "Me" }, Rows().Select(r => r.txtName.text).OrderBy(n => n));
            Play.Do("tap RankingPanel.OnBtnTab 2");
            Play.Wait(1);
            Assert.All(UserController.Ranking, r => Assert.Equal("us", r.Locale));
            Assert.All(Rows(), r => Assert.True(r.imgFlag.gameObject.activeSelf));
            Assert.Contains(Rows(), r => r.txtName.text == "Me");
            Assert.Empty(Engine.Errors);
        });
        With(new[] { "GOOGLE_PLAYER_ID", NewId("g-") }, () => SignIn(0));
        // After the Google sign-in, the friends and local tabs are both disabled.
        Assert.False(RankingPanel.Instance.buttons[0].interactable || RankingPanel.Instance.buttons[1].interactable);
    }

    [Fact]
    public void OptionsMusicSoundPushStoreShareAndGooglePlay()
    {
        Play.Guest();
        Play.Do("tap OptionPopup.Show");
        // Argument 1 turns music off and 0 turns it back on, as the asserts check both the playing
        // source and the saved flag.
        Play.Do("tap OptionPopup.OnBtnBGM 1");
        Assert.False(GamePanel.Instance.bgm.isPlaying || UserData.Current.Music);
        Play.Do("tap OptionPopup.OnBtnBGM 0");
        Assert.True(GamePanel.Instance.bgm.isPlaying && UserData.Current.Music);
        Play.Do("tap OptionPopup.OnBtnSound 1");
        Assert.True(SoundManager.Instance.Mute);
        UserData.Current.PushIdRolls = 7;
        // Turning notifications off cancels them all and resets PushIdRolls to -1; turning them on
        // leaves the id set just before untouched.
        Assert.Contains("all notifications cancelled", Log("tap OptionPopup.OnBtnNotification 1"));
        Assert.Equal((-1, false), (UserData.Current.PushIdRolls, UserData.Current.PushMessage));
        UserData.Current.PushIdRolls = 8;
        Assert.DoesNotContain("cancelled", Log("tap OptionPopup.OnBtnNotification 0"));
        Assert.Equal((8, true), (UserData.Current.PushIdRolls, UserData.Current.PushMessage));

        var log = Log("tap OptionPopup.OnBtnReview", "tap OptionPopup.OnBtnCommunity", "tap OptionPopup.OnBtnShare");
        Assert.Contains("open URL " + AppData.MarketURI, log);
        Assert.Contains("open URL http://community.example/cafe", log);
        Assert.Contains("share sheet: ", log);
        // Review and share are each counted once.
        Assert.Equal((1, 1), (UserData.Current.Review, UserData.Current.Share));

        // Each connects to Google Play first when it is not connected.
        log = Log("tap OptionPopup.OnBtnAchievement", "wait 1");
        Assert.Contains("Google Play signed in", log);
        Assert.Contains("achievements shown", log);
        Assert.DoesNotContain("leaderboards shown", log);
        // Disconnecting makes the leaderboard tap sign in again before submitting the score and
        // showing the list.
        GooglePlayConnection.Instance.Disconnect();
        GamePanel.Instance.Score = 500;
        log = Log("tap OptionPopup.OnBtnLeaderboard", "wait 1");
        Assert.Contains("Google Play signed in", log);
        Assert.Contains("score 500 submitted", log);
        Assert.Contains("leaderboards shown", log);
        Play.Do("tap OptionPopup.OnBtnBGM 1");
        // The music choice must survive a restart.
        Play.Restart();
        Assert.False(UserData.Current.Music);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void OptionsSignInLinksANewAccountAndSignOutWipes()
    {
        With(new[] { "GOOGLE_PLAYER_ID", NewId("g-") }, () =>
        {
            // A guest whose device has a Google id waiting, so linking from the options keeps the
            // guest's id and only changes its login type.
            Play.Guest();
            string id = UserData.Current.ID;
            Play.Do("tap OptionPopup.Show");
            Assert.Contains("OptionPopup/btnLogin0: [button]", Play.Show());
            Play.Do("tap OptionPopup.OnBtnGoogleLogin");
            Play.Wait(2);
            Assert.Equal((id, UserData.LOGIN_GOOGLE), (UserData.Current.ID, UserData.Current.LoginType));
            Play.Do("tap OptionPopup.Show");
            Assert.Contains("OptionPopup/btnLogout0: [button]", Play.Show());
            Play.Do("tap OptionPopup.OnBtnGoogleLogout");
            Play.Wait(1);
            Assert.Contains("screens: LoadingPanel", Play.Show());
            // Signing out wipes the current user back to an empty id and LOGIN_NONE.
            Assert.Equal(("", UserData.LOGIN_NONE), (UserData.Current.ID, UserData.Current.LoginType));

            // Back in within the same run: the new Main's list follows the score.
            Play.Do("tap LoadingPanel.OnBtnClicked 0");
            Play.Wait(3);
            // The same Google id signs back into the account that was linked above.
            Assert.Equal(id, UserData.Current.ID);
            GamePanel.Instance.Score = 2468;
            Play.Wait(1);
            Assert.Equal("$2,468", OwnRow().txtMoney.text);
            Assert.Empty(Engine.Errors);
        });
    }

    [Fact]
    public void OptionsSignInToAnExistingAccountReloadsItThroughLoading()
    {
        With(new[] { "GOOGLE_PLAYER_ID", NewId("g-"), "FACEBOOK_USER_ID", NewId("fb-") }, () =>
        {
            // Button 0 is Google and 1 Facebook; each pass first creates the account with 1357
            // money.
            foreach (var button in new[] { 0, 1 })
            {
                SignIn(button);
                string id = UserData.Current.ID;
                GamePanel.Instance.Score = 1357;
                Play.Wait(1);

                // A new guest then links to that existing account, which is reloaded through the
                // loading screen with the original id and money.
                Play.Guest();
                Play.Do("tap OptionPopup.Show");
                Play.Do(button == 0 ? "tap OptionPopup.OnBtnGoogleLogin" : "tap OptionPopup.OnBtnFacebookLogin");
                Play.Wait(5);
                Assert.Contains("screens: GamePanel", Play.Show());
                Assert.Equal((id, 1357L), (UserData.Current.ID, UserData.Current.Money));
                Assert.Empty(Engine.Errors);
            }
        });
    }

    static string Coupon(string code)
    {
        Play.Do("set CouponPopup.txtCoupon " + code);
        Play.Do("tap CouponPopup.OnBtnSubmit");
        Play.Wait(0.5f);
        // The submit button is expected to be enabled again half a second after each submit,
        // whatever the outcome.
        Assert.True(CouponPopup.Instance.btnSubmit.interactable);
        return Play.Show();
    }

    [Fact]
    public void KnownCouponAddsGemsAndRolls()
    {
        Play.Guest();
        Play.Do("tap OptionPopup.Show");
        Play.Do("tap OptionPopup.OnBtnCoupon");
        var screen = Coupon("WELCOME");
        Assert.Contains("UIMessage/txtMessage: " + GoogleDocsLocalization.Instance.Format("get_rolls_gems", 10, 5), screen);
        Assert.Contains("CouponPopup/txtCoupon: \"\"", screen);
        // A guest starts with 50 rolls, so 10 rolls give 60 and 5 gems give 5; the code field is
        // cleared after a valid code.
        Assert.Equal((5, 60), (UserData.Current.Gem, UserData.Current.Rolls));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CouponCodesOfEachKind()
    {
        Play.Guest();
        Play.Do("tap OptionPopup.OnBtnCoupon");
        string invalid = "MessagePopup/txtMessage: " + GoogleDocsLocalization.Instance.Get("message_coupon_invalid");
        // An empty code and an unknown code give the same message; an unknown code stays in the
        // field.
        Assert.Contains(invalid, Coupon(""));
        Play.Do("tap MessagePopup.OnBtnOK");
        var screen = Coupon("NOSUCHCODE");
        Assert.Contains(invalid, screen);
        Assert.Contains("CouponPopup/txtCoupon: \"NOSUCHCODE\"", screen);
        Play.Do("tap MessagePopup.OnBtnOK");
        Assert.Contains(GoogleDocsLocalization.Instance.Format("get_gems", 10), Coupon("GEMS10"));
        Assert.Contains(GoogleDocsLocalization.Instance.Format("get_rolls", 20), Coupon("ROLLS20"));
        // 10 gems from GEMS10, and 50 + 20 rolls from ROLLS20.
        Assert.Equal((10, 70), (UserData.Current.Gem, UserData.Current.Rolls));
        // Using a code a second time counts as invalid and adds nothing.
        Assert.Contains(invalid, Coupon("GEMS10"));
        Assert.Equal(10, UserData.Current.Gem);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void InviteOnlyWithFacebook()
    {
        Play.Guest();
        // For a guest, Show sends no invite and leaves the popup hidden.
        Assert.DoesNotContain("app invite", Log("tap InvitePopup.Show"));
        Assert.False(InvitePopup.Instance.Visible);

        With(new[] { "FACEBOOK_USER_ID", NewId("fb-") }, () => SignIn(1));
        Assert.Contains("app invite " + AppData.MarketURI, Log("tap InvitePopup.Show", "wait 1"));
        // The first line of the screen dump is expected to name InvitePopup.
        Assert.Contains("InvitePopup", Play.Show().Split('\n')[0]);
        Assert.Contains("UIInviteItem#0/txtName: User Name 0", Play.Show());
        Assert.Empty(Engine.Errors);
    }
}
