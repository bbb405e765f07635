/*
 * Battle tests reach the PVP panel either by auto roll with the die forced to face 1 or by moving
 * the player straight to the next battle room, a room whose Type / 10 is 5. Win rate and starting
 * score are set first, so the tests can work out the stake as a tenth of the score rounded up and
 * the result that follows. They also cover the recovery popup after a loss to zero or an all-in
 * loss, the reward ads and their network rotation, and the banners around the exit prompt.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
    static GamePanel Game => GamePanel.Instance;
    static PVPPanel Pvp => PVPPanel.Instance;
    static UserData User => UserData.Current;

    // Leaves the die only this face, as if it always settled on it.
    static void Face(int face)
    {
        foreach (var c in UIDice.Instance.tmDice.GetComponentsInChildren<Collider>()) c.enabled = c.name == face.ToString();
    }

    // A guest with this score and win rate; with auto on, the die shows 1 until the player lands on a battle room,
    // else the player walks straight to the next one.
    static long Battle(long score, float rate, bool auto = false)
    {
        Play.Guest();
        User.PVPRate = rate;
        Game.Score = score;
        if (auto)
        {
            // Plenty of rolls, so auto roll does not run out before it lands on a battle room.
            User.Rolls = 100;
            Face(1);
            Play.Do("set GamePanel.btnAuto 1");
        }
        else
            Walk();
        // Waits up to 900 steps of 0.1 seconds, 90 seconds of game time, for the panel; the
        // returned score is the one the stake is taken from.
        for (int i = 0; i < 900 && !Pvp.Visible; i++) Play.Wait(0.1f);
        Assert.True(Pvp.Visible);
        return Game.Score;
    }

    static void Walk()
    {
        var rooms = Game.tmRooms.GetComponentsInChildren<UIRoom>();
        // Moves by the distance, 1 to 24, to the first battle room ahead, wrapping past 24; First
        // throws if no room on the board is a battle room.
        Player.Instance.Move(rooms, Enumerable.Range(1, 24).First(i => rooms[(Player.Instance.Position + i) % 24].Type / 10 == 5));
    }

    [Fact]
    public void BattleOpensAndCountsUpTheStake()
    {
        long score = Battle(123456, 0.5f, auto: true);
        // While the stake counts up, the safes, all-in and close buttons are all disabled.
        Assert.False(Pvp.safes.interactable || Pvp.btnAllIn.interactable || Pvp.btnClose.interactable);
        Play.Wait(1.1f);
        // The stake is a tenth of the score rounded up: (123456 + 9) / 10 = 12346, shown as
        // $12,346.
        Assert.Contains("PVPPanel/txtBet: $" + ((score + 9) / 10).ToString("N0"), Play.Show());
        Assert.True(Pvp.safes.interactable && Pvp.btnAllIn.interactable && Pvp.btnClose.interactable);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BattleRoomWithoutMoneyOnlySaysSo()
    {
        // A new guest has no money, so the battle room only shows a message.
        Play.Guest();
        Walk();
        // Waits up to 30 seconds until the player stands in a battle room.
        for (int i = 0; i < 300 && Player.Instance.Room.Type / 10 != 5; i++) Play.Wait(0.1f);
        Play.Wait(0.3f);
        Assert.Contains("UIMessage/txtMessage: Not enough money.", Play.Show());
        Assert.False(Pvp.Visible);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SafeWinAddsTheStakeShowsAnInterstitialAndResumesAutoRoll()
    {
        // A rate of 1 makes the player win: 10000 plus the stake of 1000.
        long score = Battle(10000, 1f, auto: true);
        Play.Wait(1.1f);
        int rolls = User.Rolls;
        var log = Play.Logged(() =>
        {
            Play.Do("tap PVPPanel.OnBtnSelect 0");
            Assert.Contains("PVPPanel/txtResult: You won $" + ((score + 9) / 10).ToString("N0") + "!", Play.Show());
            Assert.Equal((score + (score + 9) / 10, 1, 1), (Game.Score, User.PVPWin, User.PVPTotal));
            Play.Wait(2.1f);
        });
        Assert.Contains("interstitial shown", log);
        Play.Wait(1);
        Assert.False(Pvp.Visible);
        // Auto roll resumes after the panel closes, spending one roll, and the die is rolling
        // again.
        Assert.Equal(rolls - 1, User.Rolls);
        Assert.Equal(UIDice.eDiceState.Roll, UIDice.Instance.State);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SafeLossTakesTheStakeAndCountsNoWin()
    {
        Battle(10000, 0f);
        Play.Wait(1.1f);
        var log = Play.Logged(() => { Play.Do("tap PVPPanel.OnBtnSelect 1"); Play.Wait(3.1f); });
        // A rate of 0 loses: 10000 less the stake of 1000 leaves 9000, and since money is not zero
        // and the bet was not all in, no ad popup follows.
        Assert.Equal((9000L, 0, 1), (Game.Score, User.PVPWin, User.PVPTotal));
        Assert.DoesNotContain("interstitial", log);
        Assert.False(Pvp.Visible || PVPAdPopup.Instance.Visible);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DiceSideWinsWhenTheDieFallsOnItsHalf()
    {
        Battle(10000, 0.5f);
        Play.Wait(1.1f);
        // Face 5 is on side 1's half, so the dice bet wins whatever the win rate.
        Face(5);
        Play.Do("tap PVPPanel.OnBtnDice 1");
        Assert.Equal(UIDice.eDiceState.Roll, UIDice.Instance.State);
        Play.Wait(2);
        Assert.Contains("PVPPanel/txtResult: You won $1,000!", Play.Show());
        Assert.Equal((11000L, 1, 1), (Game.Score, User.PVPWin, User.PVPTotal));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SideZeroWinsOnOneToThreeAndSideOneOnFourToSix()
    {
        Battle(10000, 0.5f);
        // Each case takes a tenth of the current score: 10000 wins to 11000, then losses of 1100
        // and 990 give 9900 and 8910, and a win of 891 gives 9801, two wins in four.
        foreach (var (face, side, win) in new[] { (3, 0, true), (4, 0, false), (3, 1, false), (4, 1, true) })
        {
            // A new walk is needed only when the last result closed the panel.
            if (!Pvp.Visible) Walk();
            for (int i = 0; i < 90 && !Pvp.Visible; i++) Play.Wait(0.1f);
            Play.Wait(1.1f);
            long score = Game.Score;
            Face(face);
            Play.Do("tap PVPPanel.OnBtnDice " + side);
            Play.Wait(2);
            Assert.Equal(score + (win ? 1 : -1) * ((score + 9) / 10), Game.Score);
            Play.Wait(3);
        }
        Assert.Equal((2, 4), (User.PVPWin, User.PVPTotal));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AllInBetsAllTheMoneyOnOk()
    {
        long score = Battle(5000, 1f);
        Play.Wait(1.1f);
        Play.Do("tap PVPPanel.OnBtnAllIn");
        Assert.Contains("MessagePopup/txtMessage: Bet all your money, $5,000, on this battle?", Play.Show());
        Play.Do("tap MessagePopup.OnBtnOK");
        Assert.Contains("PVPPanel/txtBet: $5,000", Play.Show());
        // After going all in, the all-in button stays disabled, and the win doubles 5000 to 10000.
        Assert.False(Pvp.btnAllIn.interactable);
        Play.Do("tap PVPPanel.OnBtnSelect 0");
        Assert.Equal(10000L, Game.Score);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AllInLossOffersTheAdThatReturnsHalf()
    {
        Battle(5000, 0f, auto: true);
        Play.Wait(1.1f);
        long money = User.Money;
        Play.Do("tap PVPPanel.OnBtnAllIn");
        Play.Do("tap MessagePopup.OnBtnOK");
        Play.Do("tap PVPPanel.OnBtnSelect 0");
        Assert.Equal(0L, Game.Score);
        Play.Wait(2.1f);
        // An all-in loss to zero opens the recovery popup with its ad button.
        Assert.True(PVPAdPopup.Instance.Visible && PVPAdPopup.Instance.btnAd.activeSelf);
        Play.Wait(1);
        int rolls = User.Rolls;
        Play.Do("tap PVPAdPopup.OnBtnAd");
        Play.Wait(0.5f);
        // The ad gives back half of the money before the battle, here 5000 / 2 = 2500, and auto
        // roll spends one more roll.
        Assert.Equal(money / 2, Game.Score);
        Assert.False(PVPAdPopup.Instance.Visible);
        Assert.Equal(rolls - 1, User.Rolls);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RecoveryOpensOnlyOnLossToZeroOrAllInAndGemsPayBackAll()
    {
        // A score of 10 stakes (10 + 9) / 10 = 1, so the loss leaves 9 and no recovery popup
        // opens.
        Battle(10, 0f);
        Play.Wait(1.1f);
        Play.Do("tap PVPPanel.OnBtnSelect 0");
        Play.Wait(3.1f);
        Assert.Equal(9L, Game.Score);
        Assert.False(PVPAdPopup.Instance.Visible);

        // A score of 1 stakes (1 + 9) / 10 = 1, so this loss leaves zero and opens the popup once
        // the panel is hidden.
        Game.Score = 1;
        Walk();
        for (int i = 0; i < 90 && !Pvp.Visible; i++) Play.Wait(0.1f);
        Play.Wait(1.1f);
        Play.Do("tap PVPPanel.OnBtnSelect 0");
        Play.Do("tap PVPPanel.Hide");
        Play.Wait(2.1f);
        Assert.Equal(0L, Game.Score);
        Assert.True(PVPAdPopup.Instance.Visible);

        User.Gem = 4;
        Play.Do("tap PVPAdPopup.OnBtnGem");
        var screen = Play.Show();
        // Four gems are too few: the gem shop opens on top and nothing changes; with five, the
        // gems are spent and the lost 1 is paid back.
        Assert.Contains("UIMessage/txtMessage: Not enough gems.", screen);
        Assert.Contains("ShopPopup", screen.Split('\n')[0]);
        Assert.Equal((4, 0L), (User.Gem, Game.Score));
        Play.Do("tap ShopPopup.OnBtnCancel");
        User.Gem = 5;
        Play.Do("tap PVPAdPopup.OnBtnGem");
        Assert.Equal((0, 1L), (User.Gem, Game.Score));
        Play.Wait(0.5f);
        Assert.False(PVPAdPopup.Instance.Visible);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AdBonusGivesMoneyAfterTheAd()
    {
        Play.Guest();
        Play.Wait(1.1f);
        int ads = AppData.AdsCount;
        Assert.Contains("GamePanel/txtAdBonus: Free Money", Play.Show());
        Play.Do("tap GamePanel.OnBtnAdBonus");
        Assert.Contains("AdPopup/txtDesc: Watch a video and get $1,000!", Play.Show());
        Play.Do("tap AdPopup.OnBtnOK");
        Play.Wait(0.5f);
        // The bonus ad pays 1000 at league 0, counts one more ad and hides the bonus button.
        Assert.Equal((1000L, ads + 1), (Game.Score, AppData.AdsCount));
        Assert.False(AdPopup.Instance.Visible || Game.btnAdBonus.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AdRewardsFollowTheLeagueAndRollsAndNetworksTakeTurns()
    {
        Play.Guest();
        User.League = 2;
        Play.Do("tap AdPopup.Show Money");
        // At league 2 the money ad offers $10,000, ten times the league-0 bonus.
        Assert.Contains("AdPopup/txtDesc: Watch a video and get $10,000!", Play.Show());
        Play.Do("tap AdPopup.OnBtnCancel");
        Play.Wait(0.5f);

        User.Rolls = 3;
        var names = new[] { "Unity Ads", "AdColony", "Vungle" };
        int first = AdsManager.Instance.Index, ads = AppData.AdsCount;
        for (int i = 1; i <= 3; i++)
        {
            int rolls = User.Rolls;
            Play.Do("tap AdPopup.Show Rolls");
            var log = Play.Logged(() => { Play.Do("tap AdPopup.OnBtnOK"); Play.Wait(0.5f); });
            // Each rolls ad goes to the next of the three networks in turn, starting after the
            // current Index, and gives between 1 and 5 rolls.
            Assert.Contains("[ads] " + names[(first + i) % 3] + " video", log);
            Assert.InRange(User.Rolls - rolls, 1, 5);
            Assert.Equal(ads + i, AppData.AdsCount);
            Assert.False(AdPopup.Instance.Visible);
        }
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BannerAtStartAndPopupBannerWithTheExitPrompt()
    {
        Play.Guest();
        var log = Play.Logged(() => { UnityEngine.SceneManagement.SceneManager.LoadScene(1); Play.Wait(2); });
        // At scene load the small banner is shown only when the promotion button is hidden.
        Assert.Equal(!Game.btnPromotion.activeSelf, log.Contains("banner 320x50 shown"));
        log = Play.Logged(() => Play.Do("tap GamePanel.OnBtnPause"));
        Assert.True(ExitPopup.Instance.Visible);
        Assert.Contains("banner 300x250 shown", log);
        log = Play.Logged(() => Play.Do("tap ExitPopup.OnBtnCancel"));
        Assert.Contains("banner 300x250 hidden", log);
        log = Play.Logged(() => { Play.Do("key Escape"); Play.Do("key Escape"); });
        // Two Escapes show the exit prompt's banner and then hide it, in that order.
        Assert.Matches("300x250 shown[^\n]*\n[^\n]*300x250 hidden", log);
        Assert.False(ExitPopup.Instance.Visible);
        Assert.Empty(Engine.Errors);
    }
}
