/*
 * After the player loses money, offers two ways to get it back: watching an ad returns half, and
 * paying 5 gems returns all of it. The amount lost is passed to Show(long) and kept in a field for
 * both buttons. While the popup is visible, Update flashes the close image, and closing the popup
 * logs an event and resumes auto-rolling.
 */
using UnityEngine;
using UnityEngine.UI;

using TapjoyUnity;

public class PVPAdPopup : BasePopup<PVPAdPopup>
{
	/// <summary>
	/// The gem cost of a full recovery.
	/// </summary>
	private const int Price = 5;

	public Text txtPrice;

	public GameObject btnAd;
	public Text txtGem;

	/// <summary>
	/// The amount lost, set by Show(long) and used by both recovery buttons.
	/// </summary>
	private long money;


	public GameObject imgClose;


	/// <summary>
	/// Keeps counting across openings, because Show does not reset it.
	/// </summary>
	private float timeClose;
	
	protected override void Start()
	{
		base.Start();

		UserDataManager.AddIntValueChangedHandler("key_user_gem", (value) =>
		{
			txtGem.text = value.ToString();
		});

		txtGem.text = UserData.Current.Gem.ToString();
	}

	/// <summary>
	/// The ad button is shown only when an ad is available at the moment the popup opens.
	/// </summary>
	public void Show(long money)
	{
		Show();

		this.money = money;
		this.txtPrice.text = Price.ToString();
		this.btnAd.SetActive(AdsManager.Instance.IsAvailable());
	}
	
	protected override void Update()
	{
		base.Update();
		
		if (Visible)
		{
			float delta = Time.deltaTime;
			
			timeClose += delta;
			
			// Hidden for 2.5 seconds, then shown. Resetting to -0.25 keeps it visible until the
			// timer passes 0, so it flashes for about 0.25 seconds in every 2.75.
			if (timeClose > 2.5f)
			{
				timeClose = -0.25f;
				
				imgClose.SetActive(true);
			}
			else if (imgClose.activeInHierarchy && timeClose > 0)
			{
				imgClose.SetActive(false);
			}
		}
	}
	public void OnBtnAd()
	{
		AdsManager.Instance.Show(() =>
		{
			// Half of the amount, truncated. A loss of 1001 returns 500.
			long recovered = (long)(money * 0.5f);
			GamePanel.Instance.Score += recovered;

			UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("message_recover_money", recovered));

			OnBtnCancel();
			
			Tapjoy.TrackEvent("PVPAdPopup", "Ads", 1);
		});
	}

	/// <summary>
	/// Runs on every close, whichever button led there, so auto-roll resumes after either recovery
	/// path.
	/// </summary>
	protected override void Close()
	{
		base.Close();

		Tapjoy.TrackEvent("PVPAdPopup", "Close", 1);
		GamePanel.Instance.AutoRoll();
	}

	/// <summary>
	/// Returns the full lost amount for Price gems.
	/// </summary>
	public void OnBtnGem()
	{
		if (UserData.Current.Gem < Price)
		{
			UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("not_enough_gem"));

			// With too few gems, a message appears, the shop opens on its gem tab, and nothing is
			// charged.
			ShopPopup.Instance.Show(ShopData.eType.Gems);

			return;
		}

		UserData.Current.Gem -= Price;

		GamePanel.Instance.Score += money;
		
		Tapjoy.TrackEvent("PVPAdPopup", "Gem", 1);
		
		UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("message_recover_money", money));

		OnBtnCancel();
	}
}
