/*
 * Lists missions in a scroller and checks each mission's progress against its next goal tier.
 * Check(index) reads a progress counter from UserData, and the counter depends on the mission
 * index. It compares that counter with goals[tier], where tier is the number of tiers already
 * completed. CheckAll runs Check over every mission. Once time has synced, a timer handler raises
 * the daily play counter and resets it, and that mission's completed tier, when the date changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

public class MissionPopup : BasePopup<MissionPopup>, IEnhancedScrollerDelegate
{
	/// <summary>
	/// These values serve as indexes into DataManager.Mission rows, into MissionComplete and,
	/// shifted by one, into Mission.
	/// </summary>
	public const int MISSION_DAILY_5MIN = 0;
	public const int MISSION_REAL_ESTATE = 1;
	public const int MISSION_DEPOSIT = 2;
	public const int MISSION_STOCK = 3;
	public const int MISSION_TAX = 4;
	public const int MISSION_PVP = 5;
	public const int MISSION_BUILDINGS = 6;
	public const int MISSION_DICE = 7;
	public const int MISSION_CAR = 8;
	public const int MISSION_SHARE = 9;
	public const int MISSION_REVIEW = 10;
	public const int MISSION_THEKINGOFLOVE = 11;

    public EnhancedScroller scroller;
    public EnhancedScrollerCellView prefab;
    public Scrollbar scrollbar;

    /// <summary>
    /// Ordered to match MISSION_REAL_ESTATE through MISSION_TAX. Entry index - 1 is the format for
    /// that mission, and its {0} takes a goal value.
    /// </summary>
    private static string[] ACHIEVEMENT_NAME_FORMAT = new string[]
    {
        "achievement_real_estate_profits_{0}_times",
        "achievement_deposit_rising_{0}_times",
        "achievement_stock_rising_{0}_times",
        "achievement_tax_refund_{0}_times",
    };

	protected override void Start()
	{
        base.Start();

        scroller.ReloadData();

        scroller.Delegate = this;
        
		// The handler is added only after time sync, so the date it computes comes from the synced
		// clock.
		TimeManager.Instance.AfterSync((time) =>
		{
			TimeManager.Instance.AddTimerHandler(OnTimerHandler);
		});
	}

	/// <summary>
	/// Called on each timer tick. The handler only counts ticks, so the daily mission's goals are
	/// measured in ticks.
	/// </summary>
	private void OnTimerHandler(long time)
	{
		int date = TimeManager.GetDate(time, true);

		// On a new date, both the counter and the daily mission's completed tier return to 0, so
		// its goals can be reached again that day.
		if (UserData.Current.MissionDaily5MinDate != date)
		{
			UserData.Current.MissionDaily5MinDate = date;
            UserData.Current.MissionDaily5Min = 0;
            UserData.Current.MissionComplete[MISSION_DAILY_5MIN] = 0;
		}

		UserData.Current.MissionDaily5Min++;
	}

	public override void Show()
	{
		base.Show();

        scroller.ReloadData();
	}
    
    /// <summary>
    /// Returns true if any mission has reached its next goal.
    /// </summary>
    public bool CheckAll()
    {
        bool reached = false;

        for (int i = 0; i < DataManager.Mission.GetCount(); i++)
        {
            // The non-short-circuit |= calls Check for every index, so achievement unlocks inside
            // Check happen for all missions, not just up to the first one reached.
            reached |= Check(i);
        }

        return reached;
    }

    /// <summary>
    /// Returns true when the mission's progress meets the goal of its next uncompleted tier. It
    /// returns false once every tier is complete.
    /// </summary>
    public bool Check(int index)
    {
        // The number of tiers already claimed, which is also the index of the next goal.
        int tier = UserData.Current.MissionComplete[index];

        int current = 0;

        switch (index)
        {
            case MISSION_DAILY_5MIN: current = UserData.Current.MissionDaily5Min; break;
            case MISSION_PVP: current = UserData.Current.PVPWin; break;
            case MISSION_BUILDINGS: current = UserData.Current.BuildingCount; break;
            case MISSION_DICE: current = UserData.Current.UpgradeLevel[UserData.UPGRADE_DICE]; break;
            case MISSION_CAR: current = UserData.Current.UpgradeLevel[UserData.UPGRADE_PLAYER]; break;
            case MISSION_SHARE: current = UserData.Current.Share; break;
            case MISSION_REVIEW: current = UserData.Current.Review; break;
            // This mission reads Mission at its own index, 11.
            case MISSION_THEKINGOFLOVE: current = UserData.Current.Mission[index]; break;
            // Covers MISSION_REAL_ESTATE through MISSION_TAX, which are stored one slot lower.
            // Real estate (1) reads Mission[0] and tax (4) reads Mission[3].
            default: current = UserData.Current.Mission[index - 1]; break;
        }

        MissionData.Data mission = DataManager.Mission.GetData(index);

        // With goals of length 3 and tier 3, every tier is done and the method returns false
        // without reading goals.
        if (tier < mission.goals.Length)
        {
            bool reached = current >= mission.goals[tier];

            if (index >= MISSION_REAL_ESTATE && index <= MISSION_TAX && reached && GooglePlayConnection.Instance.IsConnected)
            {
                // Unlocks the achievement for every tier up to this one, not just this tier. For
                // example, tier 2 unlocks goals[0], goals[1] and goals[2], catching tiers reached
                // while signed out.
                for (int i = 0; i <= tier; i++)
                {
                    GooglePlayManager.Instance.UnlockAchievement(string.Format(ACHIEVEMENT_NAME_FORMAT[index - MISSION_REAL_ESTATE], mission.goals[i]));
                }
            }

            return reached;
        }
        else return false;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return DataManager.Mission.GetCount();
    }

    /// <summary>
    /// Every row has the same fixed height of 62.
    /// </summary>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 62.0f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // The scroller recycles cell views made from the prefab, and each is filled with the row
        // data for its data index.
        UIMissionItem cellView = scroller.GetCellView(prefab) as UIMissionItem;

        cellView.SetData(dataIndex, DataManager.Mission.GetData(dataIndex));

        return cellView;
    }
}
