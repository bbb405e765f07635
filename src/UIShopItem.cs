/*
 * Scroller cell for one shop product whose behaviour depends on its ShopData type. Gems are bought
 * with real money through BillingManager, and Rolls are bought with gems. Top items cover the
 * Tapjoy offerwall, a PVP rate upgrade and buying in-game money with gems. SetData lays out the
 * price text and icons per type, and OnBtnBuy carries out the purchase, updating UserData and
 * showing a message. Offerwall and Refresh keep the offerwall balance shown in the price field.
 */
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public class UIShopItem : EnhancedScrollerCellView 
{
	public Image imgBackground;
	public Image imgIcon;
	public Text txtDesc;
	public Text txtPrice;
	public Image imgGem;

	public GameObject btnBuy;

	private ShopData.Data data;

	public void SetData(int dataIndex, ShopData.Data data)
	{
		this.data = data;

		this.txtDesc.text = data.desc;

		switch(data.type)
		{
			case ShopData.eType.Gems:
				{ 
					// The price string comes from the billing store, so the gem icon is hidden.
					this.txtPrice.text = BillingManager.Instance.Price(ShopPopup.ITEMS[dataIndex]); 
					this.imgGem.gameObject.SetActive(false); 

					this.imgBackground.sprite = SpriteManager.Instance.ListLine[dataIndex % 2];

					break;
				}
			case ShopData.eType.Rolls:
				{ 
					this.txtPrice.text = data.price.ToString("N0");
					this.imgGem.gameObject.SetActive(true);

					this.imgBackground.sprite = SpriteManager.Instance.ListLine[dataIndex % 2];

					break;
				}
			case ShopData.eType.Top:
				{
					// In Top rows the position picks the product: 0 shows the offerwall balance,
					// and 3 is the PVP upgrade, whose button disappears once the rate reaches 0.9.
					if(dataIndex == 0)
					{
						this.txtPrice.text = TapjoyHandler.Instance.Balance.ToString();
					}
					else if (dataIndex == 3)
					{
						this.btnBuy.SetActive(UserData.Current.PVPRate < 0.9f);
						this.txtPrice.text = data.price.ToString("N0");
					}
					else 
					{ 
						this.txtPrice.text = data.price.ToString("N0");
						this.imgGem.gameObject.SetActive(true);
					}

					this.imgBackground.sprite = SpriteManager.Instance.ListLine[dataIndex % 2];
				break;
			}
		}

		this.imgIcon.sprite = data.image;
	}

	public void OnBtnBuy()
	{
		switch(this.data.type)
		{
			case ShopData.eType.Gems:
				{
					BillingManager.Instance.Purchase(ShopPopup.ITEMS[this.data.index]);

					break;
				}
			case ShopData.eType.Rolls:
				{ 
					// Each gem purchase checks the balance first; a shortfall only shows a
					// message.
					if(this.data.price <= UserData.Current.Gem)
					{
						UserData.Current.Gem -= this.data.price;
						UserData.Current.Rolls += this.data.count;

						TapjoyUnity.Tapjoy.TrackEvent("Shop", "Rolls", this.data.count);

						UserController.UpdateScore(new pBase(), delegate(BaseProtocol res)
						{
							if (!res.Valid)
							{
								MessagePopup.Show(GoogleDocsLocalization.Instance.Get("invalid_session"), UserData.Current.Logout);
							}
						});

						UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("purchase_rolls", this.data.count));
					}
					else
					{
						UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("not_enough_gem"));
					}
				break;
			}
			case ShopData.eType.Top:
			{
				if(this.data.index == 0)
				{
					Offerwall();
				}
				else if (this.data.index == 3)
				{
					if(this.data.price <= UserData.Current.Gem)
					{
						UserData.Current.Gem -= this.data.price;
						// Each upgrade adds 0.05 to the rate, and the description, price and
						// button are rebuilt in place.
						UserData.Current.PVPRate += 0.05f;

						this.data.desc = UserData.Current.PVPRate >= 0.9f ? GoogleDocsLocalization.Instance.Format("shop_item_battle_upgrade_max", UserData.Current.PVPRate) : GoogleDocsLocalization.Instance.Format("shop_item_battle_upgrade", UserData.Current.PVPRate, UserData.Current.PVPRate + 0.05f);
						this.txtDesc.text = this.data.desc;

						// The price doubles per step: 10 × 2^n with n = (rate − 0.5) / 0.05, so n
						// = 2 gives 40. The int cast truncates the float result.
						this.data.price = 10 * (int)Mathf.Pow(2, (UserData.Current.PVPRate - 0.5f) / 0.05f);
						this.txtPrice.text = this.data.price.ToString();
						this.btnBuy.SetActive(UserData.Current.PVPRate < 0.9f);

						UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("message_upgrade_complete"));

						TapjoyUnity.Tapjoy.TrackEvent("Shop", "PVP", 1);
					}
					else
					{
						UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("not_enough_gem"));
					}
				}
				else
				{ 
					if(this.data.price <= UserData.Current.Gem)
					{
						UserData.Current.Gem -= this.data.price;
						// Other Top items convert gems into count, which is added to the game
						// panel score.
						GamePanel.Instance.Score += this.data.count;

						UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("purchase_money", this.data.count));

						PVPPanel.Instance.particle.Play();

						TapjoyUnity.Tapjoy.TrackEvent("Shop", "Money", this.data.count);
					}
					else
					{
						UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("not_enough_gem"));
					}
				}
				break;
			}
		}
	}

	private void Offerwall()
	{
		// A positive balance is spent in full, and the callback credits the returned gem amount
		// and refreshes the shown balance; with no balance, the offerwall opens instead.
		if (TapjoyHandler.Instance.Balance > 0)
		{
			TapjoyHandler.Instance.Spend(TapjoyHandler.Instance.Balance,
				delegate(int gem)
				{
					UserData.Current.Gem += gem;

					TapjoyUnity.Tapjoy.TrackEvent("Shop", "Offerwall", gem);

					UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("get_gems", gem));

					this.txtPrice.text = TapjoyHandler.Instance.Balance.ToString();
				});
		}
		else
		{
			TapjoyHandler.Instance.ShowOfferwall();
		}
	}

	/// <summary>
	/// Lets other code update the shown offerwall balance.
	/// </summary>
	public void Refresh(int balance)
	{
		this.txtPrice.text = balance.ToString();
	}
}
