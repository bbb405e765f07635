/*
 * Offers the player a reward for watching an ad. Show picks the message, records the reward kind
 * and opens the popup only when the ad manager reports an ad ready. Update blinks the close image
 * while the popup is visible. OnBtnOK plays the ad, and its completion callback grants and tracks
 * the reward, hides the ad bonus button and closes the popup. The money amount is fixed in Show
 * and reused in OnBtnOK, so Show must run first.
 */
using UnityEngine;

using UnityEngine.UI;
using TapjoyUnity;

public class AdPopup : BasePopup<AdPopup>
{
    public Text txtDesc;

    public GameObject imgClose;

    eType type;

    long money;

    float timeClose;

    public void Show(eType type)
    {
        switch (type)
        {
            case eType.Rolls:
                txtDesc.text = GoogleDocsLocalization.Instance.Get("popup_ad_message_roll");
                break;
            case eType.Money:
                // The amount is 1% of the current league's limit, raised to at least 1000. For
                // example, a limit of 50,000 gives 500, which becomes 1000, while 2,000,000 gives
                // 20,000.
                money = (long)(GamePanel.LEAGUE_LIMIT[UserData.Current.League] * 0.01f);

                if (money < 1000)
                    money = 1000;

                txtDesc.text = GoogleDocsLocalization.Instance.Format("popup_ad_message_money", money);
                break;
        }

        this.type = type;

        // The type and text are set even when no ad is available, and the popup then stays hidden.
        if(AdsManager.Instance.IsAvailable())
            base.Show();
    }

    protected override void Update()
    {
        base.Update();

        if (Visible)
        {
            float delta = Time.deltaTime;

            timeClose += delta;

            // After 2.5 s the close image appears and the timer restarts at -0.25. The image hides
            // again once the timer passes 0, so it shows for about 0.25 s of each 2.75 s cycle.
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

    public override void OnBtnOK()
    {
        // The reward, tracking and close all run inside the callback handed to the ad manager, not
        // right after the call.
        AdsManager.Instance.Show(delegate () {
            switch (type)
            {
                case eType.Rolls:

                    // 보상 처리

                    int rolls = Random.Range(1, 6);
                    // The int form of Random.Range excludes its upper bound, so this adds 1 to 5
                    // rolls.
                    UserData.Current.Rolls += rolls;

                    UIMessage.Instance.Show(GoogleDocsLocalization.Instance.Get("popup_ad_reward"), GoogleDocsLocalization.Instance.Format("get_rolls", rolls));

                    Tapjoy.TrackEvent("AdPopup", "Roll", rolls);
                    break;
                case eType.Money:
                    // The money reward is added through GamePanel's Score, whereas the rolls
                    // reward is added through UserData.
                    GamePanel.Instance.Score += money;

                    UIMessage.Instance.Show(GoogleDocsLocalization.Instance.Get("popup_ad_reward"), GoogleDocsLocalization.Instance.Format("message_money_increase", money));

                    PVPPanel.Instance.particle.Play();

                    Tapjoy.TrackEvent("AdPopup", "Money", money);
                    break;
            }

            GamePanel.Instance.btnAdBonus.SetActive(false);

            base.OnBtnOK();

        });       
    }

    #region Enum

    public enum eType
    {
        Rolls,//광고후 굴림 지급
        Money,//광고후 최소머니 획득
    }

    #endregion
}
