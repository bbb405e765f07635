/*
 * Shows one building in a scrolling list as stacked floor images, with the next floor to buy drawn
 * faded under a lock with its price. OnBtnConstruct spends the score, bumps the saved floor count
 * and runs AnimContruct. That coroutine fills the new floor, then calls Refresh to redraw from the
 * saved count, and counts the building once every floor is built.
 */
using UnityEngine;
using UnityEngine.UI;
using UTIL;
using System.Collections;

using EnhancedUI;
using EnhancedUI.EnhancedScroller;

public class UIBuildingItem : EnhancedScrollerCellView
{
	public static UIBuildingItem First { get; private set; }
	public Image[] imgFloors;
	public Image imgLock;
	public Text txtPrice;
	public ParticleSystem particle;
	private BuildingData.Data data;
	private long price;
	private int floor;
	private RectTransform rtmParticle;

	public void SetData(int index)
	{
		data = DataManager.Building.GetData(index);

		for (int i = data.floor; i < imgFloors.Length; ++i)
		{
			imgFloors[i].gameObject.SetActive(false);
		}

		Refresh();

		rtmParticle = particle.transform as RectTransform;
		if (index == 0)
		{
			First = this;
		}
	}

	public void OnBtnConstruct()
	{
		if (GamePanel.Instance.Score < price)
		{
			// not enough money!!
			UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("not_enough_money"));
			return;
		}

		GamePanel.Instance.Score -= price;

		UserData.Current.BuildingFloor[data.index]++;
		UserData.Current.BuildingIncome[data.index] = TimeManager.CurrentTime;

		SoundManager.Instance.Play("construct");

		StartCoroutine(AnimContruct());
	}

	public void Refresh()
	{
		floor = UserData.Current.BuildingFloor[data.index];

		for (int i = 0; i < data.floor; ++i)
		{
			// Floors already built are shown, and so is the next one to buy (index equal to
			// floor); higher ones stay hidden.
			if (floor >= i)
			{
				imgFloors[i].sprite = SpriteManager.Instance[data.spriteName[i]];
				imgFloors[i].SetNativeSize();
				imgFloors[i].gameObject.SetActive(true);
				imgFloors[i].color = Color.white;
				continue;
			}

			imgFloors[i].gameObject.SetActive(false);
		}

		if (floor < data.floor)
		{
			imgFloors[floor].color = new Color(1f, 1f, 1f, 0.5f);
			imgLock.transform.SetParent(imgFloors[floor].transform);
			imgLock.rectTransform.anchoredPosition = Vector2.zero;
			if (data.index == 0 && floor == 0)
			{
				price = 0;
			}
			else
			{
				// Price grows 10% per built floor and is truncated: a base price of 1000 at floor
				// 1 costs 1100.
				price = (long)(data.price * Mathf.Pow(1.1f, floor));
			}
			txtPrice.text = string.Format("${0:N0}", price);
			imgLock.gameObject.SetActive(true);
		}
		else
		{
			imgLock.gameObject.SetActive(false);
		}
	}

	IEnumerator AnimContruct()
	{
		float time = 0;
		float duration = 0.7f;
		// The floor field still holds the count from before the purchase, so this is the image of
		// the floor just bought.
		Image imgFloor = imgFloors[floor];
		imgFloor.color = Color.white;
		imgFloor.fillAmount = 0f;
		imgLock.gameObject.SetActive(false);

		rtmParticle.SetParent(imgFloor.transform);
		particle.Play();
		Vector2 pos = Vector2.zero;
		rtmParticle.anchoredPosition = pos;

		while (time < duration)
		{
			yield return new WaitForEndOfFrame();
			time += Time.deltaTime;
			float t = time / duration;
			// The last step can push t past 1; fillAmount is clamped to 0..1.
			imgFloor.fillAmount = t;

			pos.y = Mathf.Lerp(0f, imgFloor.rectTransform.sizeDelta.y, t);
			rtmParticle.anchoredPosition = pos;
		}
		particle.Stop();

		Refresh();
		if (floor == data.floor)
		{
			UserData.Current.BuildingCount++;
			BuildingPanel.Instance.Refresh();
		}

		if (TutorialPopup.Instance.IsTutorial)
		{
			TutorialPopup.Instance.WakeUp();
		}
	}
}
