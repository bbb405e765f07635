/*
 * Provides a developer menu. Start creates one UIDevItem for each ITEMS label under tmGrid and
 * passes it its index. OnBtnItem runs the action whose case number equals that index, so ITEMS
 * order and case numbers must match: inserting a label shifts every later action. The actions
 * change money, rolls or gems, open other popups, dump the serialized user data or send a test
 * purchase request.
 */
using UnityEngine;
using UnityEngine.UI;


public class DevPopup : BasePopup<DevPopup>
{
    static readonly string[] ITEMS = {
        "Money +1000000",
        "Money -1000000",
        "Rolls +10",
        "Rolls -10",
        "Invite Popup",
        "UserData Serialize",
        "Show AdPopup",
        "Show PVPAdPopup",
        "Gem +10",
        "Gem -10",
        "Money x2",
        "IAP Test",
        "Show EventPopup"
    };

    public UIDevItem prefab;

    public Transform tmGrid;

    protected override void Start()
    {
        base.Start();

        RefreshItems();
    }

    void RefreshItems()
    {
        // Only Start calls this method here, so the list is built once.
        for(int i = 0, size = ITEMS.Length; i < size; i++)
        {
            UIDevItem instance = Instantiate(prefab);

            instance.Init(ITEMS[i], i, UIDevItem.eType.Dev);

            instance.transform.SetParent(tmGrid, false);
        }
    }

    /// <summary>
    /// An index with no matching case does nothing.
    /// </summary>
    public void OnBtnItem(int index)
    {
        switch (index)
        {
            case 0:
                GamePanel.Instance.Score += 1000000;
                break;

            case 1:
                GamePanel.Instance.Score -= 1000000;
                break;

            case 2:
                UserData.Current.Rolls += 10;
                break;

            case 3:
                UserData.Current.Rolls -= 10;
                break;

            case 4:
                InvitePopup.Instance.Show();
                break;

            case 5:

                // The serialized user data is shown in a native dialog and also written to the
                // log.
                string data = UserData.Current.Serialize();
                AndroidMessage.Create("UserData Serialize", data);
                Debug.Log(data);
                break;

            case 6:
                AdPopup.Instance.Show(AdPopup.eType.Rolls);
                break;

            case 7:
                PVPAdPopup.Instance.Show(GamePanel.Instance.Score);
                break;

            case 8:
                UserData.Current.Gem += 10;
                break;

            case 9:
                UserData.Current.Gem -= 10;
                break;

            case 10:
                // Doubles the current score through GamePanel.
                GamePanel.Instance.Score *= 2;
                break;

            case 11:
                // Builds a purchase request with fixed test values.
                pIAP protocol = new pIAP
                {
                    Package = "com.norsazo.richkings",
                    PurchaseToken = "test",
                    SubscriptionID = "richkings_gem_1499"
                };

                // The callback casts the reply to pIAP and shows its result, consumption state,
                // subscription id and purchase time in a message popup.
                UserController.IAP(protocol,
                    delegate (BaseProtocol r)
                    {
                        pIAP result = r as pIAP;
                        MessagePopup.Show(string.Format("{0} {1}\n{2} {3}", result.Result, result.ConsumptionState, result.SubscriptionID, result.PurchaseTimeMillis));
                    }
                );
                break;

            case 12:
                EventPopup.Instance.Show();
                break;
        }
    }
}
