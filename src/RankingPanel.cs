using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using EnhancedUI;
using EnhancedUI.EnhancedScroller;

/// <summary>
/// Leaderboard with three tabs that share one scroller. Each tab keeps its own scroll position.
/// </summary>
public class RankingPanel : SSingleton<RankingPanel>, IEnhancedScrollerDelegate
{
    /// <summary>
    /// Static, so the selected tab survives a rebuilt panel. It must stay in 0..2 to index
    /// scrollPosition.
    /// </summary>
    static int current = 1;

    public static int Current { get { return current; } private set { current = value; } }

    public EnhancedScroller scroller;

    public EnhancedScrollerCellView prefab;

    public Toggle[] buttons;

    float[] scrollPosition = new float[3];

    void Awake()
    {
        // Rebuilds the list whenever the ranking data changes, whichever tab is showing.
        UserController.onRankingChanged += delegate {
            scroller.ReloadData(true);
         };

        scroller.Delegate = this;
    }

    void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        // The first two tabs can be used only with a Facebook login. Otherwise only the remaining
        // tab stays selectable.
        if (UserData.Current.LoginType == UserData.LOGIN_FACEBOOK)
        {
            buttons[0].interactable = true;

            buttons[1].interactable = true;
        }
        else
        {
            buttons[0].interactable = false;

            buttons[1].interactable = false;
        }
    }

    public void OnBtnTab(int index)
    {
        // Saves the old tab's position before switching, then restores the new tab's position
        // after the reload.
        scrollPosition[Current] = scroller.ScrollPosition;

        Current = index;

        scroller.ReloadData(true);

        scroller.ScrollPosition = scrollPosition[Current];

        // Fetches the full ranking when none is loaded yet. Otherwise it only pushes a score
        // update.
        if (UserController.Ranking.Count == 0)
        {
            UserController.GetRanking(new pBase(), null);
        }
        else
        {
            UserController.UpdateScore(new pBase(), null);
        }
    }

    #region EnhancedScroller Handlers

    /// <summary>
    /// This tells the scroller the number of cells that should have room allocated. This should be the length of your data array.
    /// </summary>
    /// <param name="scroller">The scroller that is requesting the data size</param>
    /// <returns>The number of cells</returns>
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return UserController.Ranking.Count;
    }

    /// <summary>
    /// This tells the scroller what the size of a given cell will be. Cells can be any size and do not have
    /// to be uniform. For vertical scrollers the cell size will be the height. For horizontal scrollers the
    /// cell size will be the width.
    /// </summary>
    /// <param name="scroller">The scroller requesting the cell size</param>
    /// <param name="dataIndex">The index of the cell that the scroller is requesting</param>
    /// <returns>The size of the cell</returns>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 60;
    }

    /// <summary>
    /// Gets the cell to be displayed. You can have numerous cell types, allowing variety in your list.
    /// Some examples of this would be headers, footers, and other grouping cells.
    /// </summary>
    /// <param name="scroller">The scroller requesting the cell</param>
    /// <param name="dataIndex">The index of the data that the scroller is requesting</param>
    /// <param name="cellIndex">The index of the list. This will likely be different from the dataIndex if the scroller is looping</param>
    /// <returns>The cell for the scroller to use</returns>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        UIRankingItem cellView = scroller.GetCellView(prefab) as UIRankingItem;

        cellView.SetData(dataIndex);

        return cellView;
    }
    #endregion
}
