using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using TapjoyUnity;

/// <summary>
/// Bet screen. The stake is a tenth of the score, or all money after all-in, and it is placed on
/// one of two safes. The outcome comes from a dice roll (OnBtnDice) or from a random draw against
/// PVPRate (OnBtnSelect).
/// </summary>
public class PVPPanel : SSingleton<PVPPanel>, IEnhancedScrollerDelegate
{
    public Sprite[] texSafe;

    public Sprite[] texResult;

    public GameObject select;

    Button[] buttons;

    public GameObject result;

    public Image imgSafe;

    public Image imgResult;

    public Text txtName;

    public Text txtMoney;

    public Text txtResult;

    public Button btnClose;

    public Button btnAllIn;

    public Text txtBet;

    public CanvasGroup safes;

    public Image[] imgSafes;

    public EnhancedScroller scroller;

    public UIPVPProfileItem prefab;

    public ParticleSystem particle;

    pRanking[] users = new pRanking[10];

    int userCount;

    public bool Visible { get; private set; }

    float spinTime;

    pRanking enemy;

    long reward = 0;

    int selection = 0;

    RectTransform rtm;

    void Awake()
    {
        _instance = this;

        rtm = transform as RectTransform;

        buttons = select.GetComponentsInChildren<Button>();

        // Pins the panel to its parent's origin, whatever its placement in the scene.
        rtm.anchoredPosition = Vector2.zero;
    }

    void Start()
    {
        // Hide also hands dice results back to GamePanel and restarts its auto roll, so the game
        // keeps running while this panel is closed.
        Hide();
    }

    public void Show()
    {
        Visible = true;

        gameObject.SetActive(true);

        select.SetActive(false);

        safes.interactable = false;

        result.SetActive(false);

        btnClose.interactable = btnAllIn.interactable = false;

        buttons[0].interactable = buttons[1].interactable = true;
        buttons[0].gameObject.SetActive(true);
        buttons[1].gameObject.SetActive(true);

        imgSafe.sprite = imgSafes[0].sprite = imgSafes[1].sprite = texSafe[0];

        // Dice results go to this panel while it is open. Hide must restore GamePanel.OnDice, or
        // the main board stops receiving rolls.
        UIDice.Instance.SetOnDice(OnDice);

        txtBet.text = string.Empty;
        // The safes, all-in and close stay disabled until AnimMoney has set the reward and
        // finished counting up.
        StartCoroutine(AnimMoney());

        allin = false;
        particle.Stop();

        AndroidGoogleAnalytics.Instance.SendView("PVP");
        Tapjoy.TrackEvent("PVP", "Show", 1);
    }

    public void Hide() {
        Visible = false;

        gameObject.SetActive(false);

        UIDice.Instance.SetOnDice(GamePanel.Instance.OnDice);

        GamePanel.Instance.AutoRoll();

        AndroidGoogleAnalytics.Instance.SendView("Main");
    }

    public void OnBtnDice(int index)
    {
        btnClose.interactable = btnAllIn.interactable = false;

        buttons[0].interactable = buttons[1].interactable = false;

        // Hides the option that was not picked, so only the chosen one stays on screen during the
        // roll.
        buttons[(index + 1) % 2].gameObject.SetActive(false);

        UIDice.Instance.Roll();

        selection = index;

        UserData.Current.PVPTotal++;
    }

    void OnDice(int dice)
    {
        btnClose.interactable = true;

        UIDice.Instance.ShowDice();

        select.SetActive(false);

        safes.interactable = false;

        result.SetActive(true);

        // Choice 0 wins on 1 to 3 and choice 1 wins on 4 to 6, so both sides cover half of a
        // six-sided die.
        bool win = (selection == 0 && dice <= 3) || (selection == 1 && dice >= 4);

        imgResult.sprite = texResult[win ? 0 : 1];
        imgResult.SetNativeSize();

        txtResult.text = GoogleDocsLocalization.Instance.Format(win ? "pvp_result_win" : "pvp_result_lose", reward);

        if (win)
        {
            UserData.Current.PVPWin++;

            GamePanel.Instance.Score += reward;

            imgSafe.sprite = texSafe[1];

            particle.Play();

            SoundManager.Instance.Play("coin");
            SoundManager.Instance.Play("pvp_win");

            GamePanel.Instance.StartCoroutine(AnimAds(true));
        }
        else {
            GamePanel.Instance.Score -= reward;

            SoundManager.Instance.Play("pvp_lose");

            // On a loss, the ad offer appears only when the score is exactly zero or the bet was
            // all-in.
            if (GamePanel.Instance.Score == 0 || allin)
            {
                GamePanel.Instance.StartCoroutine(AnimAds(false));
            }
                
        }

        StartCoroutine(AnimHide());
    }

    IEnumerator AnimAds(bool win)
    {
        yield return new WaitForSeconds(2f);

        if (win)
            AdMob.Instance.ShowInterstitial();
        else
            PVPAdPopup.Instance.Show(reward);
    }

    IEnumerator AnimHide()
    {
        yield return new WaitForSeconds(3f);
        // The player may already have closed the panel during the wait. A second Hide would call
        // AutoRoll again.
        if (Visible)
        {
            Hide();
        }
    }

	bool allin = false;

    IEnumerator AnimMoney()
    {
        // The stake is the score times 0.1, rounded up: a score of 1234 gives 123.4, which becomes
        // 124.
        reward = (long)Mathf.Ceil(GamePanel.Instance.Score * 0.1f);

		float time = 0f;

		float duration = 1f;

		while (time < duration) {
			
			// Counts up from 0 to the stake with a sine ease-out over one second.
			txtBet.text = string.Format("${0:N0}", Mathf.Lerp (0, reward, Mathf.Sin (time / duration * Mathf.PI * 0.5f)));

			yield return new WaitForEndOfFrame();

			time += Time.deltaTime;
		}
        
        safes.interactable = true;

        btnAllIn.interactable = btnClose.interactable = true;

        // Sets the exact figure at the end, because the last animated frame can stop short of the
        // full value.
        txtBet.text = string.Format("${0:N0}", reward);

    }

    public void OnBtnAllIn()
    {
        // The amount is read when the dialog opens, not when OK is pressed.
        long money = UserData.Current.Money;

        MessagePopup.Show(
            GoogleDocsLocalization.Instance.Format("message_allin", money),
            MessagePopup.eButtonStyle.OKCancel,
            delegate {
                btnAllIn.interactable = false;

                reward = money;

                txtBet.text = string.Format("${0:N0}", reward);

				allin = true;

				Tapjoy.TrackEvent("PVP", "AllIn", 1);
            },
            null
        );        
    }

    public void OnBtnSelect(int index)
    {
        btnClose.interactable = btnAllIn.interactable = false;

        buttons[0].interactable = buttons[1].interactable = false;

        selection = index;

        UserData.Current.PVPTotal++;

        btnClose.interactable = true;

        safes.interactable = false;

        result.SetActive(true);

        // PVPRate works as the win chance against a uniform draw: 0.3 wins about three times in
        // ten.
        bool win = UserData.Current.PVPRate > Random.value;

        imgResult.sprite = texResult[win ? 0 : 1];
        imgResult.SetNativeSize();

        txtResult.text = GoogleDocsLocalization.Instance.Format(win ? "pvp_result_win" : "pvp_result_lose", reward);

        if (win)
        {
            UserData.Current.PVPWin++;

            GamePanel.Instance.Score += reward;

            // The chosen safe shows texSafe[1] on a win and texSafe[2] on a loss. The other safe
            // shows the opposite sprite.
            imgSafes[index].sprite = texSafe[1];
			imgSafes[(index + 1) % 2].sprite = texSafe[2];
            particle.Play();

            SoundManager.Instance.Play("coin");
            SoundManager.Instance.Play("pvp_win");

            GamePanel.Instance.StartCoroutine(AnimAds(true));
			Tapjoy.TrackEvent("PVP", "Win", 1);
        }
        else
        {
            GamePanel.Instance.Score -= reward;

            SoundManager.Instance.Play("pvp_lose");

			imgSafes[(index + 1) % 2].sprite = texSafe[1];
			imgSafes[index].sprite = texSafe[2];

			if (GamePanel.Instance.Score == 0 || allin)
            {
                GamePanel.Instance.StartCoroutine(AnimAds(false));
            }

			Tapjoy.TrackEvent("PVP", "Lose", 1);
        }

        StartCoroutine(AnimHide());
    }

    #region EnhancedScroller Handlers

    /// <summary>
    /// This tells the scroller the number of cells that should have room allocated. This should be the length of your data array.
    /// </summary>
    /// <param name="scroller">The scroller that is requesting the data size</param>
    /// <returns>The number of cells</returns>
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return userCount;
    }

    /// <summary>
    /// This tells the scroller what the size of a given cell will be. Cells can be any size and do not have
    /// to be uniform. For vertical scrollers the cell size will be the height. For horizontal scrollers the
    /// cell size will be the width.
    /// </summary>
    /// <param name="scroller">The scroller requesting the cell size</param>
    /// <param name="dataIndex">The index of the cell that the scroller is requesting</param>
    /// <returns>The size of the cell</returns>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 70f;
    }

    /// <summary>
    /// Gets the cell to be displayed. You can have numerous cell types, allowing variety in your list.
    /// Some examples of this would be headers, footers, and other grouping cells.
    /// </summary>
    /// <param name="scroller">The scroller requesting the cell</param>
    /// <param name="dataIndex">The index of the data that the scroller is requesting</param>
    /// <param name="cellIndex">The index of the list. This will likely be different from the dataIndex if the scroller is looping</param>
    /// <returns>The cell for the scroller to use</returns>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        UIPVPProfileItem cellView = scroller.GetCellView(prefab) as UIPVPProfileItem;

            // users has room for 10 entries, so userCount must stay within the filled ones.
            cellView.SetData(users[dataIndex].Picture);

        return cellView;
    }
    #endregion
}
