/*
 * Scroller cell for one mission row. SetData stores the mission and picks its sprites. Check then
 * reads the player's progress and completed-tier count from UserData to color the stars, fill the
 * title and progress text and set up the reward button. OnBtnClicked either runs a share, review
 * or promotion action, or pays the current tier's gem or roll reward, advances the tier and calls
 * Check again. Update keeps the first row's progress text current every frame.
 */
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public class UIMissionItem : EnhancedScrollerCellView
{
	public Image imgBackground;
	public Text txtTitle;
	public Text txtDesc;
	public Image imgIcon;
	/// <summary>
	/// Five star images are expected, because SetData and Check both loop over exactly five
	/// indices.
	/// </summary>
	public Image[] imgStars;
	public Button btnReward;
	public Text txtReward;

	/// <summary>
	/// Row definition supplied by SetData; every other method reads it, so SetData must run before
	/// Update, Check or a click.
	/// </summary>
	private MissionData.Data data;
	/// <summary>
	/// Set by Check: true when the current tier's goal is met or every tier is claimed.
	/// OnBtnClicked uses it to choose between launching an action and paying a reward.
	/// </summary>
	private bool clear;

	public void SetData(int dataIndex, MissionData.Data data)
	{
		this.data = data;

		// Even and odd rows alternate between two background sprites.
		this.imgBackground.sprite = SpriteManager.Instance.ListLine[dataIndex % 2];
		this.imgIcon.sprite = this.data.type == MissionData.eType.Gem ? SpriteManager.Instance.ShopGems[0] : SpriteManager.Instance.ShopRolls[0];

		int count = this.data.goals.Length;
		// One star is shown per goal tier and the rest are hidden; with three goals, stars 3 and 4
		// are hidden.
		for (int i = 0; i < 5; i++)
		{
			this.imgStars[i].gameObject.SetActive(i < count);
		}

		this.Check();
	}

	void Update()
	{
		// dataIndex comes from the base cell view. Row 0 refreshes every frame, capping the shown
		// seconds at 300 and always showing the first goal, so a value of 412 displays as 300.
		if(dataIndex == 0)
		{
			int value = UserData.Current.MissionDaily5Min;
			txtDesc.text = string.Format("{0}/{1} {2}", value > 300 ? 300 : value, data.goals[0], GoogleDocsLocalization.Instance.Get("second"));
		}
	}

	public void Check()
	{
		// Number of tiers already claimed; it also indexes the next goal and the next reward.
		int clearCount = UserData.Current.MissionComplete[this.data.index];

		int value = 0;

		// Picks the progress counter for this mission. Unlisted missions read the generic Mission
		// array at index - 1, while THEKINGOFLOVE reads it at its own index.
		switch (this.data.index)
		{
			case MissionPopup.MISSION_DAILY_5MIN:
				{ value = UserData.Current.MissionDaily5Min; break; }
			case MissionPopup.MISSION_PVP:
				{ value = UserData.Current.PVPWin; break; }
			case MissionPopup.MISSION_BUILDINGS:
				{ value = UserData.Current.BuildingCount; break; }
			case MissionPopup.MISSION_DICE:
				{ value = UserData.Current.UpgradeLevel[UserData.UPGRADE_DICE]; break; }
			case MissionPopup.MISSION_CAR:
				{ value = UserData.Current.UpgradeLevel[UserData.UPGRADE_PLAYER]; break; }
			case MissionPopup.MISSION_SHARE:
				{ value = UserData.Current.Share; break; }
			case MissionPopup.MISSION_REVIEW:
				{ value = UserData.Current.Review; break; }
			case MissionPopup.MISSION_THEKINGOFLOVE:
				{ value = UserData.Current.Mission[this.data.index]; break; }
			default:
				{ value = UserData.Current.Mission[this.data.index - 1]; break; }
		}

		// Claimed tiers get white stars and the remaining stars are black.
		for(int i = 0 ; i < clearCount ; i++)
		{
			this.imgStars[i].color = Color.white;
		}
		for (int i = clearCount; i < 5; i++)
		{
			this.imgStars[i].color = Color.black;
		}

		// With goals {10, 50, 100}, clearCount 1 and value 37, the title is formatted with 50, the
		// text reads "37/50" and the button is not interactable because 37 < 50.
		if (clearCount < this.data.goals.Length)
		{
			int goal = this.data.goals[clearCount];

			this.btnReward.gameObject.SetActive(true);

			if (this.data.index == MissionPopup.MISSION_DAILY_5MIN)
			{
				// The daily mission's goal is in seconds and is converted to minutes for the
				// title.
				this.txtTitle.text = string.Format(this.data.desc, TimeManager.GetMinute(goal, false));
				this.txtDesc.text = string.Format("{0}/{1} {2}", value, this.data.goals[clearCount], GoogleDocsLocalization.Instance.Get("second"));
			}
			else
			{
				this.txtTitle.text = string.Format(this.data.desc, goal);
				this.txtDesc.text = string.Format("{0}/{1}", value, this.data.goals[clearCount]);
			}
			this.clear = value >= data.goals[clearCount];

			// Action missions stay clickable before completion so the button can launch the share,
			// review or promotion. While the button shows the action label, the label is moved
			// left and the reward icon is hidden.
			if (this.data.index == MissionPopup.MISSION_SHARE || this.data.index == MissionPopup.MISSION_REVIEW || this.data.index == MissionPopup.MISSION_THEKINGOFLOVE)
			{
				if (!this.clear)
				{
					this.btnReward.interactable = true;
					switch (this.data.index)
					{
						case MissionPopup.MISSION_SHARE:
							{ this.txtReward.text = GoogleDocsLocalization.Instance.Get("share"); break; }
						case MissionPopup.MISSION_REVIEW:
							{ this.txtReward.text = GoogleDocsLocalization.Instance.Get("review"); break; }
						case MissionPopup.MISSION_THEKINGOFLOVE:
							{ this.txtReward.text = GoogleDocsLocalization.Instance.Get("go"); break; }
					}
					this.txtReward.rectTransform.offsetMin = new Vector2(10, this.txtReward.rectTransform.offsetMin.y);
					this.imgIcon.gameObject.SetActive(false);
				}
				else
				{
					this.btnReward.interactable = this.clear;
					this.txtReward.text = this.data.rewards[clearCount].ToString();
					this.txtReward.rectTransform.offsetMin = new Vector2(50, this.txtReward.rectTransform.offsetMin.y);
					this.imgIcon.gameObject.SetActive(true);
				}
			}
			else
			{
				this.btnReward.interactable = this.clear;
				this.txtReward.text = this.data.rewards[clearCount].ToString();
				this.txtReward.rectTransform.offsetMin = new Vector2(50, this.txtReward.rectTransform.offsetMin.y);
				this.imgIcon.gameObject.SetActive(true);
			}
		}
		else
		{
			// All tiers are claimed: the last goal is shown and the button is hidden.
			int goal = this.data.goals[clearCount - 1];

			if (this.data.index == MissionPopup.MISSION_DAILY_5MIN)
			{
				this.txtTitle.text = string.Format(this.data.desc, TimeManager.GetMinute(goal, false));
				this.txtDesc.text = string.Format("{0}/{1} {2}", value, this.data.goals[clearCount - 1], GoogleDocsLocalization.Instance.Get("second"));
			}
			else
			{
				this.txtTitle.text = string.Format(this.data.desc, goal);
				this.txtDesc.text = value.ToString();
			}
			this.btnReward.gameObject.SetActive(false);
			this.clear = true;
		}
	}

	public void OnBtnClicked()
	{
		SoundManager.Instance.Play("button");

		// Before an action mission is cleared, a click only launches its action and re-checks
		// progress, without paying anything.
		if (this.data.index == MissionPopup.MISSION_SHARE || this.data.index == MissionPopup.MISSION_REVIEW || this.data.index == MissionPopup.MISSION_THEKINGOFLOVE)
		{
			if (!this.clear)
			{
				switch (this.data.index)
				{
					case MissionPopup.MISSION_SHARE:
						{ OptionPopup.Instance.OnBtnShare(); break; }
					case MissionPopup.MISSION_REVIEW:
						{ OptionPopup.Instance.OnBtnReview(); break; }
					case MissionPopup.MISSION_THEKINGOFLOVE:
						{ GamePanel.Instance.OnBtnPromotion(); break; }
				}

				this.Check();

				return;
			}
		}

		// Read before incrementing so the reward comes from the tier just completed; with
		// clearCount 1, rewards[1] is paid and the count becomes 2. Other missions reach this
		// point only through a button that Check made interactable when clear.
		int clearCount = UserData.Current.MissionComplete[this.data.index];
		UserData.Current.MissionComplete[this.data.index]++;

		if (this.data.type == MissionData.eType.Gem)
		{
			UserData.Current.Gem += this.data.rewards[clearCount];

			UIMessage.Instance.Show(GoogleDocsLocalization.Instance.Get("message_mission_complete"), GoogleDocsLocalization.Instance.Format("get_gems", data.rewards[clearCount]));

			TapjoyUnity.Tapjoy.TrackEvent("Mission", "Gem", data.rewards[clearCount]);
		}
		else
		{
			UserData.Current.Rolls += this.data.rewards[clearCount];

			// Roll rewards are sent to the server; an invalid response shows a session message and
			// logs out.
			UserController.UpdateScore(new pBase(), delegate(BaseProtocol res)
			{
				if (!res.Valid)
				{
					MessagePopup.Show(GoogleDocsLocalization.Instance.Get("invalid_session"), UserData.Current.Logout);
				}
			});

            UIMessage.Instance.Show(GoogleDocsLocalization.Instance.Get("message_mission_complete"), GoogleDocsLocalization.Instance.Format("get_rolls", data.rewards[clearCount]));

			TapjoyUnity.Tapjoy.TrackEvent("Mission", "Roll", data.rewards[clearCount]);
		}

		// Refreshes the row for the next tier, then lets the game panel re-evaluate quests.
		this.Check();

		GamePanel.Instance.CheckQuest(-1);
	}
}
