/*
 * Shows a scrolling invite list and opens the Facebook app invite for the market address, but only
 * when Facebook is initialized and logged in. The scroller asks this class for the cell count,
 * sizes and views.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using Facebook.Unity;

public class InvitePopup : BasePopup<InvitePopup>, IEnhancedScrollerDelegate
{
    public EnhancedScroller scroller;
    public EnhancedScrollerCellView prefab;
    public Scrollbar scrollbar;
    public Slider barFriends;

    // Use this for initialization
    protected override void Start () {
        base.Start();

        scroller.ReloadData(false, 0);
        scroller.Delegate = this;
    }

    public override void Show()
    {
        // If either check fails, neither base.Show nor the invite runs.
        if (!FB.IsInitialized || !FB.IsLoggedIn)
        {
            return;
        }

        base.Show();
        FB.Mobile.AppInvite(new System.Uri(AppData.MarketURI));
    }

    public void OnBtnInvite()
    {
    }

    // IEnhancedScrollerDelegate
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return 100;
    }
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 62f;
    }
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        UIInviteItem item = scroller.GetCellView(prefab) as UIInviteItem;
        // Rows carry only their index, so index 3 reads User Name 3.
        item.SetData(dataIndex, string.Format("User Name {0}", dataIndex));

        return item;
    }
    // ~IEnhancedScrollerDelegate
}
