/*
 * Sells one fixed product: OnBtnBuy asks the billing manager to buy it, and a purchase callback
 * reporting that same id runs OnBtnOK.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventPopup : BasePopup<EventPopup> {

    // Use this for initialization
    protected override void Start () {
        base.Start();

        BillingManager.Instance.onPurchased += (string item) =>
        {
            if (item.Equals("richkings_100_roll_10_gem"))
            {
                OnBtnOK();
            }
        };
    }

    public void OnBtnBuy()
    {
        BillingManager.Instance.Purchase("richkings_100_roll_10_gem");
    }
}
