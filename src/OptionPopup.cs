/*
 * Settings popup. Its toggles drive music, sound and push notifications, and its buttons handle
 * login state, sharing, reviews, coupons and the Google Play leaderboard and achievements. When
 * Google Play is not connected, the leaderboard and achievement buttons start a connection. They
 * register a handler that removes itself once it runs, so the requested screen opens after
 * sign-in.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionPopup : BasePopup<OptionPopup>
{
	private const string LEADERBOARD_RICH = "LEADERBOARD_ID_PLACEHOLDER";

	/// <summary>
	/// Index 0 is music, 1 is sound and 2 is notifications. Each toggle is "on" when its feature is
	/// disabled.
	/// </summary>
	public Toggle[] btnToggles;
	public GameObject[] btnLogin;
	public GameObject[] btnLogout;
    public GameObject[] btnGameService;
    
	protected override void Start()
	{
		base.Start();

		// Initial states are inverted to match the handlers. A toggle that is on means music off,
		// sound muted or push disabled.
		btnToggles[0].isOn = !UserData.Current.Music;
		btnToggles[1].isOn = SoundManager.Instance.Mute;
		btnToggles[2].isOn = !UserData.Current.PushMessage;
	}
	
	public override void Show()
	{
		// Facebook and Google logins each show one logout button. No login or a guest shows every login button.
		// Any other value leaves the buttons as they were.
		switch (UserData.Current.LoginType)
		{
			case UserData.LOGIN_FACEBOOK:
			{
                for (int i = 0; i < btnLogin.Length; i++)
                {
                    btnLogin[i].SetActive(false);
                }

                btnLogout[0].SetActive(false);
                btnLogout[1].SetActive(true);
            }
			break;

			case UserData.LOGIN_GOOGLE:
			{
                for (int i = 0; i < btnLogin.Length; i++)
                {
                    btnLogin[i].SetActive(false);
                }

                btnLogout[0].SetActive(true);
                btnLogout[1].SetActive(false);
            }
			break;

			case UserData.LOGIN_NONE:
			case UserData.LOGIN_GUEST:
			{
				for (int i = 0; i < btnLogin.Length; i++)
				{
					btnLogin[i].SetActive(true);
					btnLogout[i].SetActive(false);
				}
			}
			break;
		}


        base.Show();
	}

	/// <summary>
	/// isOn means "music off". Music is started or stopped at once, and the choice is saved in
	/// UserData.
	/// </summary>
	public void OnBtnBGM(bool isOn)
	{
		UserData.Current.Music = !isOn;

		if (UserData.Current.Music)
		{
			GamePanel.Instance.bgm.Play();
		}
		else
		{
			GamePanel.Instance.bgm.Stop();
		}
	}

	public void OnBtnSound(bool isOn)
	{
		SoundManager.Instance.Mute = isOn;
	}

	/// <summary>
	/// Turning push off also resets PushIdRolls to -1 and cancels any local notifications already
	/// scheduled.
	/// </summary>
	public void OnBtnNotification(bool isOn)
	{
		UserData.Current.PushMessage = !isOn;

		if (isOn)
		{
			UserData.Current.PushIdRolls = -1;

            AndroidNotificationManager.Instance.CancelAllLocalNotifications();
		}
    }

    /// <summary>
    /// Each press raises Review, which MissionPopup uses as the progress of the review mission.
    /// </summary>
    public void OnBtnReview()
    {
        Application.OpenURL(AppData.MarketURI);

		UserData.Current.Review++;
    }

	public void OnBtnCommunity()
	{
		Application.OpenURL("http://community.example/cafe");
    }

    /// <summary>
    /// Sends a text-only share intent with the title, description and market URL. Share feeds the
    /// share mission's progress.
    /// </summary>
    public void OnBtnShare()
    {
        AndroidSocialGate.StartShareIntent(GoogleDocsLocalization.Instance.Get("title"), 
            string.Format("[{0}]\n{1}\n{2}", 
                // Title
                GoogleDocsLocalization.Instance.Get("title"),

                // Content
                GoogleDocsLocalization.Instance.Get("popup_share_desc"),

                // URL
                AppData.MarketURL), string.Empty);

		UserData.Current.Share++;
    }

    public void OnCouponSubmit(string code)
    {
        MessagePopup.Show(GoogleDocsLocalization.Instance.Get("message_coupon_invalid"));
    }

    /// <summary>
    /// Submits the current Money as the score before opening the leaderboard, so the board shows
    /// the latest value.
    /// </summary>
    public void OnBtnLeaderboard()
	{
        if (GooglePlayConnection.Instance.IsConnected)
        {
            GooglePlayManager.Instance.SubmitScoreById(LEADERBOARD_RICH, UserData.Current.Money);

	        GooglePlayManager.Instance.ShowLeaderBoardsUI();
        }
        else
        {
            // The handler removes itself when it runs, so a later connection does not reopen the
            // board. Pressing the button again before connecting adds the handler a second time.
            GooglePlayConnection.ActionPlayerConnected += OnActionPlayerConnectedLeaderboard;
            GooglePlayConnection.Instance.Connect();
        }
	}

	public void OnBtnAchievement()
	{
        if (GooglePlayConnection.Instance.IsConnected)
        {
		    GooglePlayManager.Instance.ShowAchievementsUI();
        }
        else
        {
            GooglePlayConnection.ActionPlayerConnected += OnActionPlayerConnectedAchievement;
            GooglePlayConnection.Instance.Connect();
        }
    }

    /// <summary>
    /// Does the same as the connected branch of OnBtnLeaderboard, after sign-in succeeds.
    /// </summary>
    private void OnActionPlayerConnectedLeaderboard()
    {
        GooglePlayConnection.ActionPlayerConnected -= OnActionPlayerConnectedLeaderboard;

        GooglePlayManager.Instance.SubmitScoreById(LEADERBOARD_RICH, UserData.Current.Money);

        GooglePlayManager.Instance.ShowLeaderBoardsUI();
    }

    private void OnActionPlayerConnectedAchievement()
    {
        GooglePlayConnection.ActionPlayerConnected -= OnActionPlayerConnectedAchievement;
        
        GooglePlayManager.Instance.ShowAchievementsUI();
    }

    /// <summary>
    /// Login(0) is used for Google and Login(1) for Facebook.
    /// </summary>
    public void OnBtnGoogleLogin()
	{
		UserData.Current.Login(0);
	}

	public void OnBtnGoogleLogout()
	{
		UserData.Current.Logout();
	}

	public void OnBtnFacebookLogin()
	{
		UserData.Current.Login(1);
	}

	public void OnBtnFacebookLogout()
	{
		UserData.Current.Logout();
	}

	public void OnBtnCoupon()
	{
		CouponPopup.Instance.Show();
	}
}
