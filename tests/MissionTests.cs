/*
 * Tests the mission popup and its claim tiers, the daily play-time counter, dice and car upgrades,
 * the profile, sharing, chat and the dev menu, each starting from a fresh guest made by
 * Play.Guest. Several tests write UserData counters directly and check the mission dot right away,
 * with no frame step, so the dot follows the counters as soon as they change. Results are read
 * from the "show" dump, from the live popup instances, and from console output captured with
 * Play.Logged.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MissionTests
{
    static UserData U => UserData.Current;
    /// <summary>
    /// The mission notification dot on the game panel.
    /// </summary>
    static bool Dot => GamePanel.Instance.imgMisstionNoti.activeSelf;
    /// <summary>
    /// The i-th mission cell in child order, which the tests match to "UIMissionItem#i" in command
    /// strings.
    /// </summary>
    static UIMissionItem Cell(int i) => MissionPopup.Instance.GetComponentsInChildren<UIMissionItem>()[i];

    [Fact]
    public void MissionsListAndClaimMovesToTheNextTier()
    {
        Play.Guest();
        Play.Do("tap MissionPopup.Show");
        var screen = Play.Show();
        Assert.Contains("UIMissionItem#1/txtTitle: Land on Real Estate Profits 10 times", screen);
        Assert.Contains("UIMissionItem#1/txtDesc: 0/10", screen);
        Assert.Contains("UIMissionItem#11/txtDesc: 0/1", screen);
        // Five active stars, one per tier.
        Assert.Equal(5, Cell(1).imgStars.Count(s => s.gameObject.activeSelf));
        Assert.False(Cell(1).btnReward.interactable);
        Assert.False(Dot);

        // Counter Mission[0] feeds item #1; 10 completes its first tier.
        U.Mission[0] = 10;
        Assert.True(Dot);
        Play.Do("tap MissionPopup.Show");
        Assert.True(Cell(1).btnReward.interactable);
        Play.Do("tap UIMissionItem#1.OnBtnClicked");
        Play.Wait(1);
        // The 10-roll reward on top of the starting 50.
        Assert.Equal(60, U.Rolls);
        Assert.Equal(1, U.MissionComplete[1]);
        screen = Play.Show();
        Assert.Contains("UIMessage/txtMessage: You got 10 rolls!", screen);
        Assert.Contains("UIMissionItem#1/txtDesc: 10/50", screen);
        Assert.Contains("UIMissionItem#1/txtReward: 20", screen);
        // After the claim, the first star is white and the second black, so one tier is done.
        Assert.Equal(new[] { Color.white, Color.black }, Cell(1).imgStars.Take(2).Select(s => s.color));
        Assert.False(Cell(1).btnReward.interactable);
        Assert.False(Dot);

        // An action mission runs its action first and pays only on the next touch.
        Play.Do("tap UIMissionItem#9.OnBtnClicked");
        // The first tap only ran the share action; the claim becomes available and lights the dot.
        Assert.Equal(1, U.Share);
        Assert.Equal(0, U.Gem);
        Assert.True(Dot);
        Play.Do("tap UIMissionItem#9.OnBtnClicked");
        Assert.Equal(5, U.Gem);
        Assert.False(Cell(9).btnReward.gameObject.activeSelf);
        // A list recycles its cells: the claimed one may come back for a mission with an open tier.
        Cell(9).SetData(1, DataManager.Mission.GetData(1));
        Assert.True(Cell(9).btnReward.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DailyCounterCountsSecondsAndRestartsOnANewDate()
    {
        Play.Guest();
        int start = U.MissionDaily5Min;
        Play.Wait(3);
        // The counter counts seconds of play; the range absorbs frame timing.
        Assert.InRange(U.MissionDaily5Min - start, 2, 4);

        // 300 seconds reaches the target of item #0, which pays 5 gems.
        U.MissionDaily5Min = 300;
        Play.Do("tap MissionPopup.Show");
        Assert.True(Cell(0).btnReward.interactable);
        Play.Do("tap UIMissionItem#0.OnBtnClicked");
        Assert.Equal(5, U.Gem);
        Assert.Equal(1, U.MissionComplete[0]);

        // An old stored date makes the next tick treat today as a new day, so the completion
        // resets to 0 and the counter starts again from 0.
        U.MissionDaily5MinDate = 20000101;
        Play.Wait(1.1f);
        Assert.Equal(0, U.MissionComplete[0]);
        Assert.InRange(U.MissionDaily5Min, 1, 2);
        Play.Do("tap MissionPopup.Show");
        Assert.True(Cell(0).btnReward.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MissionDotFollowsTheMissionItsCounterFeeds()
    {
        Play.Guest();
        // Each counter is set back to 0 before the next one, so every case lights the dot by
        // itself.
        U.PVPWin = 1;
        Assert.True(Dot);
        U.PVPWin = 0;
        U.BuildingCount = 1;
        Assert.True(Dot);
        U.BuildingCount = 0;
        U.Review = 1;
        Assert.True(Dot);
        Play.Do("tap MissionPopup.Show");
        // Item #10 pays 10 gems for the review counter and clears the dot.
        Play.Do("tap UIMissionItem#10.OnBtnClicked");
        Assert.Equal(10, U.Gem);
        Assert.False(Dot);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void UpgradeDiceAndCar()
    {
        Play.Guest();
        U.Gem = 30;
        // Argument 0 upgrades UpgradeLevel[1], the dice, which cuts the roll interval from 3600 to
        // 3000, shown as 60 and 50 minutes; argument 1 upgrades UpgradeLevel[0], the car.
        Play.Do("tap ItemUpgradePopup.Show 0");
        var screen = Play.Show();
        Assert.Contains("ItemUpgradePopup/txtIncome0: 5/60mins", screen);
        Assert.Contains("ItemUpgradePopup/txtIncome1: 5/50mins", screen);
        Assert.Contains("ItemUpgradePopup/txtPrice: 10", screen);
        Play.Do("tap ItemUpgradePopup.OnBtnUpgrade");
        Assert.Equal(20, U.Gem);
        Assert.Equal(1, U.UpgradeLevel[1]);
        Assert.Equal(3000, U.RollsInterval);
        screen = Play.Show();
        Assert.Contains($"GamePanel/barRolls: {U.Rolls}/60", screen);
        Assert.Contains($"GamePanel/txtRolls: {U.Rolls}/60", screen);
        Assert.Equal("matDice1", UIDice.Instance.renderer.material.name);
        Assert.Same(GamePanel.Instance.texDice[1], GamePanel.Instance.imgDice.sprite);
        Assert.True(Dot);

        // Rooms whose Type / 10 is 1, that is types 10 to 19; after the car upgrade each of their
        // values must be 1.5 times the recorded one.
        var rooms = GamePanel.Instance.GetComponentsInChildren<UIRoom>().Where(r => r.Type / 10 == 1).ToArray();
        var before = rooms.Select(r => (r.Type, r.Value)).ToArray();
        Play.Do("tap ItemUpgradePopup.Show 1");
        Assert.Contains("ItemUpgradePopup/txtName: Scooter", Play.Show());
        Play.Do("tap ItemUpgradePopup.OnBtnUpgrade");
        Play.Wait(1);
        Assert.Equal(10, U.Gem);
        Assert.Equal(1, U.UpgradeLevel[0]);
        Assert.Same(Player.Instance.texPlayer[1], Player.Instance.imgPlayer.sprite);
        Assert.Equal(before.Select(r => (r.Type, r.Value * 1.5f)), rooms.Select(r => (r.Type, r.Value)));
        Assert.Contains("+$" + (rooms[0].Value).ToString("N0"), Play.Show());
        Play.Do("tap ProfilePopup.Show");
        Assert.Contains("ProfilePopup/txtCarName0: Scooter", Play.Show());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void UpgradeWithoutEnoughGemsLeavesEverything()
    {
        Play.Guest();
        U.Gem = 30;
        U.UpgradeLevel[1] = 2;
        Play.Do("tap ItemUpgradePopup.Show 0");
        // At dice level 2 the price is 40, above the 30 gems held.
        Assert.Contains("ItemUpgradePopup/txtPrice: 40", Play.Show());
        Play.Do("tap ItemUpgradePopup.OnBtnUpgrade");
        Assert.Contains("UIMessage/txtMessage: Not enough gems.", Play.Show());
        Assert.Equal(30, U.Gem);
        Assert.Equal(2, U.UpgradeLevel[1]);
        Assert.Equal(3600, U.RollsInterval);
        // A failed upgrade leaves the popup open.
        Assert.True(ItemUpgradePopup.Instance.Visible);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ProfileShowsThePlayer()
    {
        Play.Guest();
        GamePanel.Instance.Score = 1234567;
        (U.PVPTotal, U.PVPWin) = (8, 3);
        // Building 0 at its full floor count is counted and building 1 at one floor is not, so the
        // profile shows 1.
        U.BuildingFloor[0] = DataManager.Building.GetData(0).floor;
        U.BuildingFloor[1] = 1;
        Play.Do("tap ProfilePopup.Show");
        var screen = Play.Show();
        Assert.Contains("ProfilePopup/txtName: Guest", screen);
        Assert.Contains("ProfilePopup/txtMoney: $1,234,567", screen);
        Assert.Contains("ProfilePopup/txtHighScore: $1,234,567", screen);
        Assert.Contains("ProfilePopup/txtLeague: Rookie League", screen);
        // 3 wins of 8 gives 0.375, formatted as a percentage with two decimals in the current
        // culture.
        Assert.Contains("ProfilePopup/txtPVP: " + string.Format("{0:P2}", 0.375f), screen);
        Assert.Contains("ProfilePopup/txtBuilding: 1", screen);
        Assert.Contains("ProfilePopup/txtCarName0: Bicycle", screen);
        Assert.Contains("ProfilePopup/txtCarName1: Scooter", screen);
        Play.Do("tap ProfilePopup.OnBtnShare");
        Assert.Contains("SharePopup", Play.Show().Split('\n')[0]);

        U.PVPTotal = 0;
        Play.Do("tap ProfilePopup.Show");
        // With no battles played, the profile shows "0%".
        Assert.Contains("ProfilePopup/txtPVP: 0%", Play.Show());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ShareSendsTheCapturedArea()
    {
        Play.Guest();
        Play.Do("tap SharePopup.Show");
        Play.Wait(1);
        // Reads the captured screenshot from the popup's private field "shot".
        var shot = (Texture2D)typeof(SharePopup).GetField("shot", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SharePopup.Instance);
        Assert.True(shot.width > 0 && shot.height > 0);
        var log = Play.Logged(() => Play.Do("tap SharePopup.OnBtnOK"));
        Assert.Contains("share sheet: Dice Tycoon | [Dice Tycoon] / Roll the dice", log);
        // The share carries the market URL and a picture of exactly the captured size.
        Assert.Contains(AppData.MarketURL + " | picture " + shot.width + "x" + shot.height, log);
        Assert.Equal(1, U.Share);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ChatSendsMessagesUnderTheNickname()
    {
        Play.Guest();
        Play.Do("tap ChatPanel.Show");
        // Setting the message field sends it; the field is then cleared.
        Play.Do("set ChatPanel.inputNickname Bob");
        Play.Do("set ChatPanel.inputMessage hello there");
        Assert.Contains("ChatPanel/txtChat: Bob:  hello there", Play.Show());
        Assert.Equal("", ChatPanel.Instance.inputMessage.text);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ChatSkipsEmptyMessagesAndKeepsNicknameRules()
    {
        Play.Guest();
        Play.Do("tap ChatPanel.Show");
        var chat = ChatPanel.Instance;
        // Spaces are trimmed, so "Al" is accepted; " B " trims to a single character and is
        // rejected, which keeps "Al".
        chat.OnNicknameSubmit("  Al  ");
        Assert.Equal("Al", U.Name);
        chat.OnNicknameSubmit(" B ");
        Assert.Equal("Al", U.Name);
        chat.inputMessage.text = "";
        // An empty message adds nothing to the chat.
        chat.OnChatSubmit("");
        Assert.Equal("", chat.txtChat.text);
        // Eleven characters are cut to the first eight.
        chat.OnNicknameSubmit("ABCDEFGHIJK");
        Assert.Equal("ABCDEFGH", U.Name);
        chat.inputMessage.text = "yo";
        chat.OnChatSubmit("yo");
        Assert.Contains("ABCDEFGH:  yo", Play.Show());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DevMenuItemsDoWhatTheySay()
    {
        Play.Guest();
        Play.Do("tap DevPopup.Show");
        Play.Wait(1);
        var screen = Play.Show();
        Assert.Contains("UIDevItem#12/txtName: Show EventPopup", screen);
        // Taps dev item i; each check below depends on the state left by the items before it.
        void Item(int i) => Play.Do("tap UIDevItem#" + i + ".OnBtnClick");
        Item(0); Assert.Equal(1000000, U.Money);
        Item(10); Assert.Equal(2000000, U.Money);
        Item(1); Assert.Equal(1000000, U.Money);
        Item(2); Assert.Equal(60, U.Rolls);
        Item(3); Assert.Equal(50, U.Rolls);
        Item(8); Assert.Equal(10, U.Gem);
        Item(9); Assert.Equal(0, U.Gem);
        // Item 5 writes the serialized user data to a device message dialog.
        Assert.Contains("message dialog: UserData Serialize: {", Play.Logged(() => Item(5)));
        Item(4); Assert.False(InvitePopup.Instance.Visible);
        Item(6); Assert.True(AdPopup.Instance.Visible);
        Item(7); Assert.True(PVPAdPopup.Instance.Visible);
        Item(12); Assert.True(EventPopup.Instance.Visible);
        Item(11);
        Play.Wait(1);
        Assert.Contains("MessagePopup/txtMessage: 0 0 | richkings_gem_1499 0", Play.Show());
        Assert.Empty(Engine.Errors);
    }
}
