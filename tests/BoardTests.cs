/*
 * Board tests drive the die and the player through Play's taps and waits, and force outcomes by
 * writing room types or calling GamePanel.OnDice with a fixed face. Land sets the room one step
 * ahead and moves onto it, so the tests can check what a landing shows and pays with set numbers.
 * Rolls are counted from a guest's starting 50, and auto roll is expected to pause while another
 * panel is open and to stop at a battle.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The board: rolling and moving, the rooms' effects, auto roll, refill, leagues, the tutorial, the back key.
public class BoardTests
{
    static UserData U => UserData.Current;
    static UIRoom[] Rooms => GamePanel.Instance.tmRooms.GetComponentsInChildren<UIRoom>();

    // The die settles on face 1 with the next room set to this type, as the game joins a landing.
    static string Land(int type)
    {
        // The index wraps with GamePanel.ROOMS, so landing from the last room sets room 0.
        Rooms[(Player.Instance.Position + 1) % GamePanel.ROOMS].Type = type;
        Play.Do("tap GamePanel.OnDice 1");
        Play.Wait(0.5f);
        return Play.Show();
    }

    [Fact]
    public void RollSpendsOneAndMovesTheFace()
    {
        Play.Guest();
        // Holding the roll button for half a second and then releasing it starts the roll.
        Play.Do("tap UIDice.OnBtnRollPress");
        Play.Wait(0.5f);
        Play.Do("tap UIDice.OnBtnRollRelease");
        Assert.Equal(UIDice.eDiceState.Roll, UIDice.Instance.State);
        Play.Wait(5);
        int steps = Player.Instance.Position - Player.Instance.LastPosition;
        Assert.InRange(steps, 1, 6);
        // From the start room a roll cannot wrap, so the step count is 1 to 6; one roll is spent,
        // but landing on a type 4x room gives it back.
        Assert.Equal(49 + (Player.Instance.Room.Type / 10 == 4 ? 1 : 0), U.Rolls);
        Assert.Equal(UIDice.eDiceState.Idle, UIDice.Instance.State);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void NoRollsShowsTheWaitAndTheRollsShop()
    {
        Play.Guest();
        U.Rolls = 0;
        Play.Do("tap UIDice.OnBtnRollPress");
        var screen = Play.Show();
        Assert.Equal(UIDice.eDiceState.Idle, UIDice.Instance.State);
        Assert.Contains("UIMessage/txtTitle: Out of rolls", screen);
        // With no rolls, the die stays idle and the message names the 60:00 wait for the next 5
        // rolls, with the rolls shop on top; auto roll is refused the same way.
        Assert.Contains("The next 5 rolls arrive in 60:00.", screen);
        Assert.Contains("ShopPopup", screen.Split('\n')[0]);
        Assert.Contains("item0/txtDesc: 50 Rolls", screen);
        Play.Do("tap GamePanel.OnBtnAuto true");
        Assert.Contains("Out of rolls", Play.Show());
        Assert.Equal(UIDice.eDiceState.Idle, UIDice.Instance.State);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RoomsApplyTheirEffects()
    {
        Play.Guest();
        var before = Rooms.Select(r => r.Type).ToArray();
        // 24 steps make a full lap back to room 0, after which the rooms are shuffled: the same
        // types in a new order, none of them type 1.
        Play.Do("tap GamePanel.OnDice 24");
        Play.Wait(7.5f);
        var after = Rooms.Select(r => r.Type).ToArray();
        Assert.Equal(0, Player.Instance.Position);
        Assert.DoesNotContain(1, after);
        Assert.Equal(before.OrderBy(t => t), after.OrderBy(t => t));
        Assert.NotEqual(before, after);

        U.UpgradeLevel[UserData.UPGRADE_PLAYER] = 2;
        // With player upgrade level 2, room type 13 pays 600, from a score of 0, and counts toward
        // Mission[2].
        Assert.Contains("UIMessage/txtMessage: +$600", Land(13));
        Assert.Equal(600, GamePanel.Instance.Score);
        Assert.Equal(1, U.Mission[2]);
        GamePanel.Instance.Score = 12345;
        // Type 24 pays a tenth of the score, cut to a whole number: 12345 gives 1234, making
        // 13579.
        Assert.Contains("UIMessage/txtMessage: +$1,234", Land(24));
        Assert.Equal(13579, GamePanel.Instance.Score);
        U.League = 1;
        // At league 1, type 32 takes 2000, leaving 11579; type 41 then adds a roll, 50 to 51,
        // shown as one extra over the maximum.
        Assert.Contains("UIMessage/txtMessage: -$2,000", Land(32));
        Assert.Equal(11579, GamePanel.Instance.Score);
        Assert.Contains("UIMessage/txtMessage: +1 Roll!", Land(41));
        Assert.Equal(51, U.Rolls);
        Assert.Contains("+EXTRA 1", Play.Show());
        Assert.Contains("PVPPanel", Land(51).Split('\n')[0]);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TaxStopsAtZeroAndBattleNeedsMoney()
    {
        Play.Guest();
        GamePanel.Instance.Score = 100;
        // The tax message says 400, but money stops at 0 instead of going below it.
        Assert.Contains("UIMessage/txtMessage: -$400", Land(34));
        Assert.Equal(0, GamePanel.Instance.Score);
        Assert.Equal(0, U.Money);
        Play.Do("tap UIDice.OnBtnRollPress");
        Play.Do("tap GamePanel.OnBtnAuto true");
        // Pressing the roll button without a release starts nothing, and turning on auto spends
        // one roll: 50 to 49.
        Assert.Equal(49, U.Rolls);
        var screen = Land(53);
        Assert.Contains("UIMessage/txtMessage: Not enough money.", screen);
        Assert.DoesNotContain("PVPPanel", screen.Split('\n')[0]);
        // A battle room without money shows the message, opens no battle, and auto roll goes on
        // spending a roll: 49 to 48.
        Assert.Equal(48, U.Rolls);
        Assert.Equal(UIDice.eDiceState.Roll, UIDice.Instance.State);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AutoRollsOnUntilABattleOrTheBuildings()
    {
        Play.Guest();
        // Every room but the start gets type 11, so no landing stops auto roll.
        foreach (var r in Rooms.Skip(1)) r.Type = 11;
        Play.Do("tap GamePanel.OnBtnAuto true");
        Assert.True(GamePanel.Instance.btnAuto.isOn);
        Assert.Equal(49, U.Rolls);
        Assert.Equal(UIDice.eDiceState.Roll, UIDice.Instance.State);
        Play.Wait(3.5f);
        Assert.Equal(48, U.Rolls);
        Play.Do("tap BuildingPanel.Show");
        // While the building panel is open, auto roll waits: no roll is spent and the die is idle.
        Play.Wait(4);
        Assert.Equal(48, U.Rolls);
        Assert.Equal(UIDice.eDiceState.Idle, UIDice.Instance.State);
        // Closing the panel resumes auto roll, which spends one roll at once.
        Play.Do("key Escape");
        Assert.Equal(47, U.Rolls);
        Assert.Equal(UIDice.eDiceState.Roll, UIDice.Instance.State);
        // With every room a battle room, auto roll stops at the battle without spending another
        // roll.
        foreach (var r in Rooms.Skip(1)) r.Type = 51;
        Play.Wait(4);
        Assert.Contains("PVPPanel", Play.Show().Split('\n')[0]);
        Assert.Equal(47, U.Rolls);
        Assert.Equal(UIDice.eDiceState.Idle, UIDice.Instance.State);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RollsRefillEachIntervalUpToTheMax()
    {
        Play.Guest();
        U.Rolls = 38;
        // One interval of 3600 seconds adds 5 rolls, 38 to 43, and the countdown starts over.
        U.RollsTime = TimeManager.CurrentTime - 3600;
        Play.Wait(1);
        Assert.Equal(43, U.Rolls);
        Assert.Matches("txtRollChargeTime: \\+5 rolls in (60:00|59:59)", Play.Show());
        Play.Wait(2);
        Assert.Matches("txtRollChargeTime: \\+5 rolls in 59:5[6-8]", Play.Show());
        Assert.NotEqual(-1, U.PushIdRolls);
        U.Rolls = 46;
        Play.Wait(1);
        Assert.Equal(-1, U.PushIdRolls);
        // Two intervals would add 10 to 46, but rolls are capped at 50.
        U.RollsTime = TimeManager.CurrentTime - 7200;
        Play.Wait(1);
        Assert.Equal(50, U.Rolls);
        Assert.Contains("txtRollChargeTime: Rolls full", Play.Show());
        U.Rolls = 53;
        // Rolls above the maximum show as extra: 53 is +EXTRA 3.
        Assert.Contains("txtRollChargeTime: +EXTRA 3", Play.Show());
        Assert.Contains("txtAdBonus: Free Money", Play.Show());
        GamePanel.Instance.Score = 1000;
        Play.Wait(1);
        // The money bonus shows only while money is zero; with few rolls the bonus offers rolls
        // instead.
        Assert.False(GamePanel.Instance.btnAdBonus.activeSelf);
        U.Rolls = 9;
        Play.Wait(1);
        Assert.Contains("txtAdBonus: Free Rolls", Play.Show());
        Assert.Equal(3, U.FreeRollsBonusCount);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LeagueNeedsItsScoreAndRaisesTheRooms()
    {
        Play.Guest();
        var room = Rooms.First(r => r.Type / 10 == 1);
        float value = room.Value;
        GamePanel.Instance.Score = 99999;
        // League 1 needs 100000: 99999 is refused, and entering multiplies the room's value by 10.
        Play.Do("tap GamePanel.OnBtnLeague 1");
        Assert.Contains("UIMessage/txtMessage: You need more money to enter this league.", Play.Show());
        Assert.Equal(0, U.League);
        GamePanel.Instance.Score = 100000;
        Play.Do("tap GamePanel.OnBtnLeague 1");
        Play.Wait(1);
        Assert.Equal(1, U.League);
        Assert.Contains("GamePanel/txtLeague: Silver League", Play.Show());
        Assert.Equal(value * 10, room.Value);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TutorialRunsOnceStepByStep()
    {
        Play.Guest(skipTutorial: false);
        GamePanel.Instance.Score = 1000;
        // During the tutorial a battle room opens no battle, even with money.
        Assert.DoesNotContain("PVPPanel", Land(51).Split('\n')[0]);
        string[] texts = { "Tap the dice", "Now tap the building button", "Build your first building", "Tap Back", "Roll again!", "Well done!" };
        // Each of the six steps must show its text before its tap, with 5 seconds for the step's
        // action.
        for (int i = 0; i < texts.Length; i++)
        {
            Assert.Contains("TutorialPopup/txtMessage: ", Play.Show());
            Assert.Contains(texts[i], TutorialPopup.Instance.txtMessage.text);
            Play.Do("tap TutorialPopup.OnBtnClicked");
            Play.Wait(5);
        }
        Assert.DoesNotContain("TutorialPopup", Play.Show().Split('\n')[0]);
        Assert.Equal(1, U.BuildingFloor[0]);
        Assert.True(GamePanel.Instance.Score >= 10000);
        Assert.True(U.Rolls >= 50);
        // The finished tutorial is saved, so a restart with the same data shows it no more.
        Play.Start(keepPrefs: true);
        Play.Wait(3);
        Assert.NotNull(GamePanel.Instance);
        Assert.DoesNotContain("TutorialPopup", Play.Show().Split('\n')[0]);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BackKeyClosesInOrderAndExitQuits()
    {
        Play.Guest();
        Play.Do("tap BuildingPanel.Show");
        Play.Do("tap ExitPopup.Show");
        MessagePopup.Show("hello");
        // Escape closes the topmost window first: the message, then the exit prompt, then the
        // building panel.
        Play.Do("key Escape");
        Assert.False(MessagePopup.Instance.Visible);
        Assert.True(ExitPopup.Instance.Visible);
        Play.Do("key Escape");
        Assert.False(ExitPopup.Instance.Visible);
        Assert.True(BuildingPanel.Instance.Visible);
        Play.Do("key Escape");
        Assert.False(BuildingPanel.Instance.Visible);
        Play.Wait(1);
        // Console output is captured here so the saved data written on quit can be checked; it is
        // restored in the finally block even when an assert fails.
        var log = new System.IO.StringWriter();
        var console = System.Console.Out;
        System.Console.SetOut(log);
        try
        {
            // With no window open, Escape opens the exit prompt.
            Play.Do("key Escape");
            Assert.Contains("ExitPopup", Play.Show().Split('\n')[0]);
            U.Money = 777;
            Play.Do("tap ExitPopup.OnBtnOK");
            Play.Wait(1);
        }
        finally { System.Console.SetOut(console); }
        Assert.Contains("banner 300x250 shown", log.ToString());
        Assert.Contains("\"Money\":777", log.ToString());
        Assert.True(Engine.QuitRequested);
        Assert.Empty(Engine.Errors);
    }
}
