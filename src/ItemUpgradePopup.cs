/*
 * Shows the upgrade offer for the dice (type 0) or the car (type 1), and charges gems to raise
 * that upgrade level. Show(int) reads the current level from UserData, fills in the current and
 * next values, and stores the price and level in fields. OnBtnUpgrade then relies on those stored
 * fields, so Show must run first. Show also hides the tutorial hands for the button that opened
 * it, and shows its own hand once, for a level-0 item the player can afford.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ItemUpgradePopup : BasePopup<ItemUpgradePopup>
{
	/// <summary>
	/// Used three ways: as the base gem price, as the number of minutes taken off the dice recovery
	/// interval per level, and as the number of rolls added to RollsMax per level.
	/// </summary>
	public const int Price = 10;

	private const string FORMAT_LEVEL = "Lv {0}";
	/// <summary>
	/// The {0} is minutes. The dice branch fills it with RollsInterval divided by 60, so the
	/// interval is kept in seconds.
	/// </summary>
	private const string FORMAT_INCOME = "5/{0}mins";

	public Image imgItem;
	public Text txtName;
	public Text txtPrice;

	public Text[] txtLevel;
	public Text[] txtIncome;
	public Text[] txtCapacity;
	public Text[] txtTitle;

	public Text txtGem;

	public GameObject imgHand;

	/// <summary>
	/// Set by Show and read by OnBtnUpgrade, so the amount charged always matches the amount
	/// displayed.
	/// </summary>
	private int price;

	/// <summary>
	/// 0 selects the dice branch and 1 the car branch. Any other value fills nothing, and
	/// OnBtnUpgrade then only charges gems and raises the stored level.
	/// </summary>
	private int type;
	/// <summary>
	/// The level as it was when Show ran. OnBtnUpgrade increments it and writes it back, so the
	/// saved level is overwritten with Show's value plus one.
	/// </summary>
	private int current;

	protected override void Start()
	{
		base.Start();

		// Keeps the gem label current while the popup is open, for example after a purchase made
		// from the shop.
		UserDataManager.AddIntValueChangedHandler("key_user_gem", (value) =>
		{
			txtGem.text = value.ToString();
		});

		txtGem.text = UserData.Current.Gem.ToString();
	}

	/// <summary>
	/// Fills both columns with index 0 for the current level and index 1 for the next level, then
	/// opens the popup.
	/// </summary>
	public void Show(int type)
	{
		this.type = type;

		if (type == 0)
		{
			// The dice level also indexes the dice sprite array directly.
			current = UserData.Current.UpgradeLevel[UserData.UPGRADE_DICE];

			// Names come from keys formatted with two digits. Level 0 displays "dice_01" as the
			// next dice and "dice_00" as the current one.
			txtName.text = GoogleDocsLocalization.Instance.Get(string.Format("dice_{0:00}", current + 1));
			imgItem.sprite = GamePanel.Instance.texDice[current];

			txtLevel[0].text = GoogleDocsLocalization.Instance.Get(string.Format("dice_{0:00}", current));
			txtLevel[1].text = txtName.text;

			// An interval of 3600 seconds shows "5/60mins" now and "5/50mins" next, because one
			// upgrade removes 600 seconds.
			txtIncome[0].text = string.Format(FORMAT_INCOME, UserData.Current.RollsInterval / 60);
			txtIncome[1].text = string.Format(FORMAT_INCOME, UserData.Current.RollsInterval / 60 - Price);

			txtCapacity[0].text = UserData.Current.RollsMax.ToString();
			txtCapacity[1].text = (UserData.Current.RollsMax + Price).ToString();

			// The price doubles with each level: 10 at level 0, 20 at level 1 and 80 at level 3.
			price = (int)(Price * Mathf.Pow(2, current));
			txtPrice.text = price.ToString();

			txtTitle[0].text = GoogleDocsLocalization.Instance.Get("popup_dice_rolls");
			txtTitle[1].text = GoogleDocsLocalization.Instance.Get("popup_dice_rolls");
			
			txtTitle[2].text = GoogleDocsLocalization.Instance.Get("popup_dice_recover");
			txtTitle[3].text = GoogleDocsLocalization.Instance.Get("popup_dice_recover");

			GamePanel.Instance.imgHand[1].SetActive(false);

			// The tutorial flag is set as soon as the hand appears, so the hand shows at most once
			// even if the player closes without upgrading.
			if (UserData.Current.UpgradeLevel[UserData.UPGRADE_DICE] == 0 && UserData.Current.Gem >= Price && !UserData.Current.Tutorials[UserData.TUTORIAL_DICE_UPGRADE_BUTTON])
			{
				UserData.Current.Tutorials[UserData.TUTORIAL_DICE_UPGRADE_BUTTON] = true;

				imgHand.SetActive(true);
			}
		}
		else if (type == 1)
		{
			current = UserData.Current.UpgradeLevel[UserData.UPGRADE_PLAYER];
		
			txtName.text = GoogleDocsLocalization.Instance.Get(string.Format("car_{0:00}", current + 1));
			// Unlike the dice, the car shows the sprite of the next level, at current + 1.
			imgItem.sprite = Player.Instance.texPlayer[current + 1];

			txtLevel[0].text = GoogleDocsLocalization.Instance.Get(string.Format("car_{0:00}", current));
			txtLevel[1].text = txtName.text;

			// P0 formats a fraction as a percent. Level 2 gives 1.0, which shows as 100 %, and the
			// next level shows 150 %. ProfilePopup describes cars with the same 0.5 per level.
			txtIncome[0].text = string.Format("{0:P0}", current * 0.5f);
			txtIncome[1].text = string.Format("{0:P0}", (current + 1) * 0.5f);

			// Each level adds 0.01. Level 3 shows 3 % and the next level 4 %.
			txtCapacity[0].text = string.Format("{0:P0}", current * 0.01f);
			txtCapacity[1].text = string.Format("{0:P0}", (current + 1) * 0.01f);

			price = (int)(Price * Mathf.Pow(2, current));
			txtPrice.text = price.ToString();

			txtTitle[0].text = GoogleDocsLocalization.Instance.Get("popup_car_pvp");
			txtTitle[1].text = GoogleDocsLocalization.Instance.Get("popup_car_pvp");

			txtTitle[2].text = GoogleDocsLocalization.Instance.Get("popup_car_income");
			txtTitle[3].text = GoogleDocsLocalization.Instance.Get("popup_car_income");

			// Opening the car upgrade counts as finishing the profile's car-button tutorial, so
			// its hand in ProfilePopup is hidden here.
			if (!UserData.Current.Tutorials[UserData.TUTORIAL_CAR_BUTTON])
			{
				ProfilePopup.Instance.imgHand.SetActive(false);
				UserData.Current.Tutorials[UserData.TUTORIAL_CAR_BUTTON] = true;
			}

			if (UserData.Current.UpgradeLevel[UserData.UPGRADE_PLAYER] == 0 && UserData.Current.Gem >= Price && !UserData.Current.Tutorials[UserData.TUTORIAL_CAR_UPGRADE_BUTTON])
			{
				UserData.Current.Tutorials[UserData.TUTORIAL_CAR_UPGRADE_BUTTON] = true;

				imgHand.SetActive(true);
			}
		}

		// Runs the base popup Show after every field has been filled.
		Show();
	}

	/// <summary>
	/// Charges the price that Show computed, then applies the upgrade for the stored type.
	/// </summary>
	public void OnBtnUpgrade()
	{
		imgHand.SetActive(false);

		// With too few gems, only a message appears. No gems are taken and the level stays the
		// same.
		if (UserData.Current.Gem < price)
		{
			UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("not_enough_gem"));

			return;
		}

		UserData.Current.Gem -= price;

		SoundManager.Instance.Play("upgrade");

		// The new level, written to UserData below and used to choose the next dice sprite.
		current++;

		if (type == 0)
		{		
			UserData.Current.UpgradeLevel[UserData.UPGRADE_DICE] = current;

			// 600 seconds off the interval matches the 10-minute drop shown by Show. RollsMax
			// grows by 10, as its preview said.
			UserData.Current.RollsInterval -= 60 * 10;
			UserData.Current.RollsMax += Price;
			UserData.Current.Rolls = UserData.Current.Rolls;

			UIDice.Instance.ChangeDice();

			UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("message_dice_upgrade_success"));

			// Once the level reaches the number of dice sprites, the dice image is hidden, because
			// texDice[current] would be out of range.
			if (current >= GamePanel.Instance.texDice.Length)
			{
				GamePanel.Instance.imgDice.gameObject.SetActive(false);
			}
			else
			{
				GamePanel.Instance.imgDice.sprite = GamePanel.Instance.texDice[current];
			}
		}
		else if (type == 1)
		{
			UserData.Current.UpgradeLevel[UserData.UPGRADE_PLAYER] = current;

			// The player's car and the profile's car slots are refreshed so they show the new
			// level.
			Player.Instance.Change();

			GamePanel.Instance.Replace(false);

			UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("message_player_upgrade_success"));

			ProfilePopup.Instance.ReloadCar();
		}

		// Finishes through OnBtnOK in both branches.
		OnBtnOK();
	}
}
