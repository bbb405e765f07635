/*
 * Shows the selected building's level, income and capacity now and after one upgrade, and charges
 * for that upgrade. Show takes the building panel's current data and resyncs its level from saved
 * user data. Refresh then fills both columns and caches the price that OnBtnUpgrade checks and
 * deducts.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingUpgradePopup : BasePopup<BuildingUpgradePopup>
{
    public Image imgBuilding;

    public Text txtName;

    public Text txtPrice;

    public Text[] txtLevel;

    public Text[] txtIncome;

    public Text[] txtCapacity;

    BuildingData.Data data;

    long price;

    public override void Show()
    {
        base.Show();

        data = BuildingPanel.Instance.Current;
        // The level comes from saved user data, so every value shown is for the saved level.
        data.level = UserData.Current.BuildingLevel[data.index];

        txtName.text = BuildingPanel.Instance.Current.name;

        imgBuilding.sprite = SpriteManager.Instance[data.icon];

        Refresh();
    }

    void Refresh()
    {
        // Levels are zero-based. A stored 0 shows as Lv 1, with Lv 2 as the next level.
        txtLevel[0].text = string.Format("Lv {0}", data.level + 1);

        txtLevel[1].text = string.Format("Lv {0}", data.level + 2);

        txtIncome[0].text = GoogleDocsLocalization.Instance.Format("building_income", data.Income());

        txtIncome[1].text = GoogleDocsLocalization.Instance.Format("building_income", data.NextIncome());

        txtCapacity[0].text = string.Format("${0:N0}", data.Capacity());

        txtCapacity[1].text = string.Format("${0:N0}", data.NextCapacity());

        price = data.Upgrade();

        txtPrice.text = string.Format("${0:N0}", price);
    }

    public void OnBtnUpgrade()
    {
        if (UserData.Current.Money < price)
        {
            UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("not_enough_money"));
            return;
        }

        // Income is collected before the level rises, so it is paid at the old level.
        BuildingPanel.Instance.Collect(false);

        GamePanel.Instance.Score -= price;

        // Both the saved level and the local copy go up, so the Refresh below shows the new level
        // and the next price.
        UserData.Current.BuildingLevel[data.index]++;
        data.level++;

        BuildingPanel.Instance.Refresh();

        UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("message_building_upgrade_success"));

        Refresh();

        SoundManager.Instance.Play("construct");
    }
}
