/*
 * Tests the building panel, the construct flow, the income bar and the upgrade popup by sending
 * Play command strings ("tap X.Method", "set", "show") and then checking both the "show" text dump
 * and the game's static state in UserData.Current, GamePanel.Instance and BuildingPanel.Instance.
 * Each test starts again from Play.Guest or Built, so no state carries over between tests. Income
 * is simulated by moving a BuildingIncome timestamp back from TimeManager.CurrentTime and then
 * advancing time with Play.Wait. Line and Bar read one labelled line of the dump, and every test
 * ends by requiring Engine.Errors to be empty.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class BuildingTests
{
    // A guest (tutorial done) with the building panel open and the free first floor of building 0 built.
    static void Built()
    {
        Play.Guest();
        Play.Do("tap BuildingPanel.Show");
        Play.Do("tap UIBuildingItem.OnBtnConstruct");
        // One second lets the floor's fill animation finish; right after a construct the floor
        // image is still only partly filled.
        Play.Wait(1);
    }

    /// <summary>
    /// Returns the text after "key: " on the first dump line that starts with it, for example "Lv
    /// 0" for key "BuildingPanel/txtLevel". It returns null when no such line exists, which is how
    /// the tests assert that an element is absent.
    /// </summary>
    static string Line(string key) => Play.Show().Split('\n').FirstOrDefault(l => l.StartsWith(key + ": "))?.Substring(key.Length + 2);

    /// <summary>
    /// Takes the part before the slash, for example 3600 from "3600/3600". Invariant culture keeps
    /// decimal parsing independent of the machine locale. If the bar line is missing, Line returns
    /// null and this call throws.
    /// </summary>
    static float Bar() => float.Parse(Line("BuildingPanel/barIncome").Split('/')[0], CultureInfo.InvariantCulture);

    /// <summary>
    /// The panel's "new" marker, which the tests see come on once a building's income reaches
    /// capacity.
    /// </summary>
    static bool ImgNew => BuildingPanel.Instance.imgNew.activeSelf;

    [Fact]
    public void OpenAndCloseThePanel()
    {
        Play.Guest();
        // Turning auto on starts a roll, so the test can check that the open panel lets the dice
        // settle to Idle and that closing it resumes Roll.
        Play.Do("set GamePanel.btnAuto 1");
        Assert.Equal(UIDice.eDiceState.Roll, UIDice.Instance.State);
        Play.Do("tap BuildingPanel.Show");
        var screen = Play.Show();
        // The first line of the dump names the panel currently on top.
        Assert.Contains("BuildingPanel", screen.Split('\n')[0]);
        Assert.Contains("UIBuildingItem#0/txtPrice: $0", screen);
        Assert.Contains("BuildingPanel/txtLevel: Lv 0", screen);
        // Ten seconds gives the running roll time to stop while the panel is open.
        Play.Wait(10);
        Assert.Equal(UIDice.eDiceState.Idle, UIDice.Instance.State);
        Play.Do("tap BuildingPanel.Hide");
        Assert.DoesNotContain("BuildingPanel", Play.Show().Split('\n')[0]);
        Assert.Equal(UIDice.eDiceState.Roll, UIDice.Instance.State);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ConstructTheFirstBuilding()
    {
        Built();
        Assert.Equal(1, UserData.Current.BuildingFloor[0]);
        Assert.Equal(1, UserData.Current.BuildingCount);
        // The first floor of building 0 is priced at $0, so constructing it leaves the score at 0.
        Assert.Equal(0, GamePanel.Instance.Score);
        var screen = Play.Show();
        Assert.Contains("BuildingPanel/txtName: Lemonade Stand", screen);
        Assert.Contains("BuildingPanel/txtLevel: Lv 1", screen);
        Assert.Contains("UIBuildingItem#1/txtPrice: $2,000", screen);
        // Cell 0 of the scroller is building 0; a built floor shows its image and hides the lock.
        var cell = BuildingPanel.Instance.scroller.GetComponentsInChildren<UIBuildingItem>()[0];
        Assert.True(cell.imgFloors[0].gameObject.activeSelf);
        Assert.False(cell.imgLock.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ConstructTakesThePriceFloorByFloorAndOpensTheNextSlot()
    {
        Built();
        // Moves the panel to the next, unbuilt slot.
        Play.Do("tap BuildingPanel.OnBtnRight");
        // One below the $2,000 price, so the construct must fail and change nothing.
        GamePanel.Instance.Score = 1999;
        Play.Do("tap UIBuildingItem#1.OnBtnConstruct");
        Assert.Contains("UIMessage/txtMessage: Not enough money.", Play.Show());
        Assert.Equal(0, UserData.Current.BuildingFloor[1]);
        Assert.Equal(1999, GamePanel.Instance.Score);

        // 5000 pays for both floors: 5000 − 2000 = 3000, then 3000 − 2200 = 800.
        GamePanel.Instance.Score = 5000;
        Play.Do("tap UIBuildingItem#1.OnBtnConstruct");
        var cell = BuildingPanel.Instance.scroller.GetComponentsInChildren<UIBuildingItem>()[1];
        Assert.Equal(1, UserData.Current.BuildingFloor[1]);
        Assert.True(cell.imgFloors[0].fillAmount < 1f);
        Play.Wait(1);
        Assert.Equal(1f, cell.imgFloors[0].fillAmount);
        Assert.Equal(3000, GamePanel.Instance.Score);
        // A single floor of building 1 does not raise BuildingCount; it reaches 2 only after the
        // second floor.
        Assert.Equal(1, UserData.Current.BuildingCount);
        var screen = Play.Show();
        Assert.Contains("UIBuildingItem#1/txtPrice: $2,200", screen);
        Assert.Contains("BuildingPanel/txtLevel: Lv 0", screen);
        // Slot 2 has no price line until building 1 is finished.
        Assert.Null(Line("UIBuildingItem#2/txtPrice"));

        Play.Do("tap UIBuildingItem#1.OnBtnConstruct");
        Play.Wait(1);
        Assert.Equal(800, GamePanel.Instance.Score);
        Assert.Equal(2, UserData.Current.BuildingCount);
        screen = Play.Show();
        Assert.Contains("BuildingPanel/txtName: Food Truck", screen);
        Assert.Contains("UIBuildingItem#2/txtPrice: $4,000", screen);
        Assert.Null(Line("UIBuildingItem#1/txtPrice"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void IncomeFillsTheBarAndLightsNext()
    {
        Built();
        Assert.False(ImgNew);
        // 100000 seconds back is far more than needed to fill the bar to its 3600 capacity.
        UserData.Current.BuildingIncome[0] = TimeManager.CurrentTime - 100000;
        // While the next slot is shown, a full building is offered through btnNext and lights
        // imgNew.
        Play.Do("tap BuildingPanel.OnBtnRight");
        Play.Wait(1.1f);
        var screen = Play.Show();
        Assert.Contains("BuildingPanel/txtNextBuilding: Lemonade Stand", screen);
        Assert.Equal("[button]", Line("BuildingPanel/btnNext"));
        Assert.True(ImgNew);
        Assert.Contains("BuildingPanel/txtLevel: Lv 0", screen);
        // OnBtnNext jumps back to the full building.
        Play.Do("tap BuildingPanel.OnBtnNext");
        screen = Play.Show();
        Assert.Contains("BuildingPanel/txtName: Lemonade Stand", screen);
        Assert.Contains("BuildingPanel/txtIncome: $3,600", screen);
        Assert.Contains("BuildingPanel/barIncome: 3600/3600", screen);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void IncomeRunsAtItsRateUpToCapacity()
    {
        Built();
        Play.Do("tap BuildingPanel.OnBtnRight");
        UserData.Current.BuildingIncome[0] = TimeManager.CurrentTime - 1000;
        Play.Do("tap BuildingPanel.OnBtnLeft");
        // At 60 * 0.017 = 1.02 a second, 1000 s gives about 1020; the range allows for frames that
        // pass during the taps.
        Assert.InRange(Bar(), 1019f, 1023f);
        // The income text shows the same amount with thousands separators and no decimals.
        Assert.Equal(string.Format("${0:N0}", Bar()), Line("BuildingPanel/txtIncome"));

        // Full once 60 * 0.017 a second passes 3600, after 3530 s; it then stays at 3600.
        UserData.Current.BuildingIncome[0] = TimeManager.CurrentTime - 3520;
        Play.Wait(2);
        Assert.False(ImgNew);
        // About 3522 s have passed, so about 3592, still below 3600, and the marker stays off.
        Assert.InRange(Bar(), 3580f, 3599f);
        // Ten more seconds passes the 3530 s point; the bar stops at 3600 and the marker lights.
        Play.Wait(10);
        Assert.True(ImgNew);
        Assert.Equal(3600f, Bar());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CollectAddsTheIncome()
    {
        Built();
        UserData.Current.BuildingIncome[0] = TimeManager.CurrentTime - 100000;
        Play.Wait(1.1f);
        Play.Do("tap BuildingPanel.Collect true");
        Assert.Equal(3600, GamePanel.Instance.Score);
        Assert.Contains("UIMessage/txtMessage: +$3,600", Play.Show());
        // The first collect marks the building income tutorial as done.
        Assert.True(UserData.Current.Tutorials[UserData.TUTORIAL_BUILDING_INCOME]);
        // Collecting resets the income timestamp to the current time, within one second.
        Assert.InRange(TimeManager.CurrentTime - UserData.Current.BuildingIncome[0], 0, 1);
        Play.Wait(1.1f);
        Assert.False(ImgNew);
        Assert.InRange(Bar(), 0f, 100f);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CollectUnderOneDoesNothingAndTheFirstCollectEndsTheHint()
    {
        Built();
        Play.Do("tap BuildingPanel.OnBtnRight");
        UserData.Current.BuildingIncome[0] = TimeManager.CurrentTime - 100000;
        Play.Wait(1.1f);
        // With a full building and the next slot shown, hint hand 0 appears; back on the building
        // itself, hand 1 replaces it.
        Assert.True(BuildingPanel.Instance.imgHand[0].activeSelf);
        Play.Do("tap BuildingPanel.OnBtnLeft");
        Play.Wait(1.1f);
        Assert.False(BuildingPanel.Instance.imgHand[0].activeSelf);
        Assert.True(BuildingPanel.Instance.imgHand[1].activeSelf);
        Play.Do("tap BuildingPanel.Collect true");
        Assert.False(BuildingPanel.Instance.imgHand[1].activeSelf);
        // Taken right after the first collect. With less than one unit accrued since then, the
        // second collect must leave both the score and this timestamp unchanged.
        long income = UserData.Current.BuildingIncome[0];
        Play.Do("tap BuildingPanel.Collect true");
        Assert.Equal(3600, GamePanel.Instance.Score);
        Assert.Contains("UIMessage/txtMessage: +$3,600", Play.Show());
        Assert.Equal(income, UserData.Current.BuildingIncome[0]);

        // Once ended, a later full building shows no hand.
        UserData.Current.BuildingIncome[0] = TimeManager.CurrentTime - 100000;
        Play.Wait(1.1f);
        Assert.True(ImgNew);
        // Neither hint hand shows again after the first collect, even when the building is full.
        Assert.False(BuildingPanel.Instance.imgHand[0].activeSelf || BuildingPanel.Instance.imgHand[1].activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void UpgradeRaisesTheLevel()
    {
        Built();
        // 1000 covers the $500 upgrade.
        GamePanel.Instance.Score = 1000;
        Play.Do("tap BuildingUpgradePopup.Show");
        var screen = Play.Show();
        // The popup shows the current level's values and the next level's values side by side.
        foreach (var s in new[] { "txtName: Lemonade Stand", "txtPrice: $500", "txtLevel0: Lv 1", "txtLevel1: Lv 2", "txtIncome0: $60/min", "txtIncome1: $62/min", "txtCapacity0: $3,600", "txtCapacity1: $7,594" })
            Assert.Contains("BuildingUpgradePopup/" + s, screen);
        Play.Do("tap BuildingUpgradePopup.OnBtnUpgrade");
        Assert.Equal(1, UserData.Current.BuildingLevel[0]);
        // An upgrade first collects whatever accrued since the build, so a few units may remain on
        // top of 1000 − 500.
        Assert.InRange(GamePanel.Instance.Score, 500, 503);
        screen = Play.Show();
        Assert.Contains("UIMessage/txtMessage: Building upgraded!", screen);
        Assert.Contains("BuildingUpgradePopup/txtPrice: $530", screen);
        Assert.Contains("BuildingPanel/txtLevel: Lv 2", screen);
        // After the upgrade, the bar restarts from 0 against the new, larger capacity.
        Assert.Contains("BuildingPanel/barIncome: 0/7594", screen);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void UpgradeCollectsFirstAndNeedsItsPrice()
    {
        Built();
        // Level 3 with 1000000 s elapsed, so income is full at level-3 capacity.
        UserData.Current.BuildingLevel[0] = 3;
        UserData.Current.BuildingIncome[0] = TimeManager.CurrentTime - 1000000;
        // One below the $595 price.
        GamePanel.Instance.Score = 594;
        Play.Do("tap BuildingUpgradePopup.Show");
        Play.Wait(1.1f);
        Assert.Contains("BuildingUpgradePopup/txtPrice: $595", Play.Show());
        Play.Do("tap BuildingUpgradePopup.OnBtnUpgrade");
        Assert.Contains("UIMessage/txtMessage: Not enough money.", Play.Show());
        Assert.Equal(3, UserData.Current.BuildingLevel[0]);
        // A failed upgrade does not collect, so the score stays at 594.
        Assert.Equal(594, GamePanel.Instance.Score);

        // Capacity at level 3 is (long)(3600 * 1.055^3) * 4.
        long capacity = (long)(3600 * Mathf.Pow(1.055f, 3)) * 4;
        GamePanel.Instance.Score = 595;
        Play.Do("tap BuildingUpgradePopup.OnBtnUpgrade");
        Assert.Equal(4, UserData.Current.BuildingLevel[0]);
        // Collecting adds the full capacity to 595 and the price then takes 595 back, which leaves
        // exactly the capacity.
        Assert.Equal(capacity, GamePanel.Instance.Score);
        Assert.InRange(TimeManager.CurrentTime - UserData.Current.BuildingIncome[0], 0, 1);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BrowseOwnedBuildingsAndTheNextSlot()
    {
        Built();
        // From building 0, OnBtnLeft has no earlier slot and stays on it.
        Play.Do("tap BuildingPanel.OnBtnLeft");
        Assert.Equal("Lemonade Stand", Line("BuildingPanel/txtName"));
        Play.Do("tap BuildingPanel.OnBtnRight");
        Assert.Null(Line("BuildingPanel/txtName"));
        Assert.Equal("Lv 0", Line("BuildingPanel/txtLevel"));
        Assert.True(BuildingPanel.Instance.txtUnderConstruction.activeSelf);
        // OnBtnRight from the next slot stays there, because no further slot exists.
        Play.Do("tap BuildingPanel.OnBtnRight");
        Assert.Equal("Lv 0", Line("BuildingPanel/txtLevel"));
        Play.Do("tap BuildingPanel.OnBtnLeft");
        Assert.Equal("Lemonade Stand", Line("BuildingPanel/txtName"));
        Assert.False(BuildingPanel.Instance.txtUnderConstruction.activeSelf);
        Assert.Empty(Engine.Errors);
    }
}
