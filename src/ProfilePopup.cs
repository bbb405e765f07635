/*
 * Fills the player profile with name, picture, flag, money, high score, league, PVP win rate and
 * the number of completed buildings. It also shows the current car next to the next one. ReloadCar
 * fills the car slots and is called again from ItemUpgradePopup after a car upgrade. Show also
 * controls the tutorial hand that points to the car button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfilePopup : BasePopup<ProfilePopup>
{
	public RawImage imgProfile;
	public Image imgFlag;
	public Text txtName;
	public Text txtMoney;

	public Image[] imgCar;
	public Text[] txtCarName;
	public Text[] txtCarDesc;
	public GameObject[] nextCar;

	public Text txtHighScore;
	public Text txtLeague;
	public Text txtPVP;
	public Text txtBuilding;

	public GameObject imgHand;

	private int dev;

	public override void Show()
	{
		base.Show();

		txtName.text = UserData.Current.Name;
		
		if (UserData.Current.Image != null)
		{
			imgProfile.texture = UserData.Current.Image;
		}

		txtMoney.text = string.Format("${0:N0}", UserData.Current.Money);
		txtHighScore.text = string.Format("${0:N0}", UserData.Current.HighScore);
		txtLeague.text = GamePanel.Instance.txtLeague.text;
		// The win rate is guarded against a total of zero. For example, 3 wins in 8 games shows
		// 37.50%.
		txtPVP.text = UserData.Current.PVPTotal == 0 ? "0%" : string.Format("{0:P2}", (float)UserData.Current.PVPWin / (float)UserData.Current.PVPTotal);

		imgFlag.sprite = SpriteManager.Instance.GetSpriteFromAtlas("Atlas/flags", UserData.Current.Locale);
		// The flag is hidden when Locale is empty.
		imgFlag.gameObject.SetActive(UserData.Current.Locale.Length > 0);

		// Counts the buildings whose saved floor equals the floor in their data row, which means
		// buildings that are fully built.
		int floors = 0;
		
		for (int i = 0; i < DataManager.Building.GetCount(); i++)
		{
			if (DataManager.Building.GetData(i).floor == UserData.Current.BuildingFloor[i])
			{
				floors ++;
			}
		}
		
		txtBuilding.text = floors.ToString();

		// Opening the profile clears the game panel's hand that pointed to it.
		GamePanel.Instance.imgHand[0].SetActive(false);

		// Price is the level-0 car upgrade cost.
		if (UserData.Current.UpgradeLevel[UserData.UPGRADE_PLAYER] == 0 && UserData.Current.Gem >= ItemUpgradePopup.Price && !UserData.Current.Tutorials[UserData.TUTORIAL_CAR_BUTTON])
		{
			imgHand.SetActive(true);
		}

		ReloadCar();
	}

	/// <summary>
	/// Slot 0 shows the current car level and slot 1 the next level, using the same car_NN keys and
	/// sprite indexes as ItemUpgradePopup.
	/// </summary>
	public void ReloadCar()
	{
		int last = UserData.Current.UpgradeLevel[UserData.UPGRADE_PLAYER];

		txtCarName[0].text = GoogleDocsLocalization.Instance.Get(string.Format("car_{0:00}", last));
		imgCar[0].sprite = Player.Instance.texPlayer[last];

		// Passes 0.5 per level, the same value ItemUpgradePopup shows as car income. Level 2
		// passes 1.0.
		txtCarDesc[0].text = GoogleDocsLocalization.Instance.Format("popup_profile_car_desc", last * 0.5f);

		// At the last sprite there is no next car, so both next-car objects are hidden.
		if (last == Player.Instance.texPlayer.Length - 1)
		{
			nextCar[0].SetActive(false);
			nextCar[1].SetActive(false);
		}
		else
		{
			txtCarName[1].text = GoogleDocsLocalization.Instance.Get(string.Format("car_{0:00}", last + 1));
			imgCar[1].sprite = Player.Instance.texPlayer[last + 1];
			
			txtCarDesc[1].text = GoogleDocsLocalization.Instance.Format("popup_profile_car_desc", (last + 1) * 0.5f);
		}
	}

	public void OnBtnShare()
	{
		SharePopup.Instance.Show();
	}

	public void OnBtnDev()
	{
		
	}
}
