/*
 * Runs the shop. It has a free charge item and money items in the top section, and a tabbed list
 * of gem, money or other items. Start counts each tab's rows, binds the fixed items and subscribes
 * to purchase results. Purchases grant gems, rolls or a 30-day ticket, depending on the product
 * ID. The tab index set by OnBtnTab decides both the listed rows and the scroller's cell count.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using EnhancedUI.EnhancedScroller;

public class ShopPopup : BasePopup<ShopPopup>, IEnhancedScrollerDelegate
{
    public const string DAILY_TICKET = "richkings_30days_ticket";
    public const string EVENT_100ROLLS_10GEMS = "richkings_100_roll_10_gem";

    /// <summary>
    /// Index i matches row i of the Gems shop data, and the purchase handler reads that row's count
    /// as the number of gems to grant.
    /// </summary>
    public static string[] ITEMS = 
    {
        "richkings_gem_30",
        "richkings_gem_55",
        "richkings_gem_120",
        "richkings_gem_390",
        "richkings_gem_700",
        "richkings_gem_1499",
    };

    public static string[] ITEMS_MONEY = 
    {
        "richkings_money_100000",
        "richkings_money_1000000",
    };

    public EnhancedScroller scroller;
    public EnhancedScrollerCellView prefab;
    public Scrollbar scrollbar;

    public UIShopItem freeCharge;
    public UIShopItem[] itemMoney;
    public Transform tmItems;

    public const int DAILY_DAYS = 30;
    public const int DAILY_GEM = 10;

    /// <summary>
    /// UIShopItem children of tmItems, including inactive ones, filled from the current tab's rows.
    /// </summary>
    private UIShopItem[] items;

    public Text txtGem;

	private ShopData.eType type = ShopData.eType.Gems;
	/// <summary>
	/// The row count for each of the first three shop types, cached in Start and read by
	/// GetNumberOfCells.
	/// </summary>
	private int[] count = new int[3];

    private int iType;

	protected override void Start()
	{
        base.Start();

		for (int i = 0; i < 3; i++)
		{
			count[i] = DataManager.Shop.GetCount((ShopData.eType)i);
		}
		
		// The Top section's row 0 is the free charge item. The money items use rows 1 and up.
		freeCharge.SetData(0, DataManager.Shop.GetData(ShopData.eType.Top, 0));

        for (int i = 0; i < itemMoney.Length; i++)
        {
            itemMoney[i].SetData(i + 1, DataManager.Shop.GetData(ShopData.eType.Top, i + 1));
        }

        // Tapjoy calls Refresh on the free charge item when its balance changes, and Show also
        // refreshes it from the current balance.
        TapjoyHandler.Instance.Init(freeCharge.Refresh);

        UserDataManager.AddIntValueChangedHandler("key_user_gem", (value) =>
        {
            txtGem.text = value.ToString();
        });

        txtGem.text = UserData.Current.Gem.ToString();

        items = tmItems.GetComponentsInChildren<UIShopItem>(true);

        // Subscribed once in Start. Product IDs not matched below grant nothing.
        BillingManager.Instance.onPurchased += (item) =>
        {
            if (item.Equals(DAILY_TICKET))
            {
                // Stores the purchase date and an expiry 30 days later, and resets the ticket's
                // login count before the game panel checks it.
                UserData.Current.BoughtTicket30Days = TimeManager.GetDate(TimeManager.CurrentTime, true);
                UserData.Current.BoughtTicket30DaysExpire = TimeManager.AddDate(TimeManager.CurrentTime, true, DAILY_DAYS);
                UserData.Current.Ticket30DaysLogin = 0;

                GamePanel.Instance.Check30Days();
            }
            else if (item.Equals(EVENT_100ROLLS_10GEMS))
            {
                UserData.Current.Rolls += 100;
                // The event pack gives DAILY_GEM gems, 10, along with 100 rolls.
                UserData.Current.Gem += DAILY_GEM;

                UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("purchase_rolls_gems", 100, DAILY_GEM));
            }
            else
            {
                // The loop stops at the first matching gem product, so each purchase adds one
                // row's gem count.
                for (int i = 0; i < ITEMS.Length; i++)
                {
                    if (item == ITEMS[i])
                    {
                        int gem = DataManager.Shop.GetData(ShopData.eType.Gems, i).count;

                        UserData.Current.Gem += gem;

                        UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("purchase_gems", gem));
                        break;
                    }
                }
            }
        };
	}
    
    public override void Show()
    {
        base.Show();

        freeCharge.Refresh(TapjoyHandler.Instance.Balance);

        for (int i = 0; i < items.Length; i++)
        {
            items[i].SetData(i, DataManager.Shop.GetData(type, i));
        }
    }

    /// <summary>
    /// Show fills the items with the previous tab, and OnBtnTab then refills them for the requested
    /// type.
    /// </summary>
    public void Show(ShopData.eType type)
    {
        Show();

        OnBtnTab((int)type);
    }

    /// <summary>
    /// The index is cast directly to ShopData.eType, so tab order must follow the enum order.
    /// </summary>
    public void OnBtnTab(int index)
    {
        iType = index;

        type = (ShopData.eType)index;

        for (int i = 0; i < items.Length; i++)
        {
            items[i].SetData(i, DataManager.Shop.GetData(type, i));
        }
    }

    /// <summary>
    /// If the player leaves the shop with no rolls, the event popup is offered, unless it is
    /// already open.
    /// </summary>
    protected override void Close()
    {
        base.Close();

        if (UserData.Current.Rolls == 0 && !EventPopup.Instance.Visible)
        {
            EventPopup.Instance.Show();
        }
    }

    /// <summary>
    /// Uses the cached count for the selected tab.
    /// </summary>
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return count[iType];
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 62.0f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        UIShopItem cellView = scroller.GetCellView(prefab) as UIShopItem;

		cellView.SetData(dataIndex, DataManager.Shop.GetData(type, dataIndex));

        return cellView;
    }
}
