/*
 * Steps through the tutorial data rows, one overlay at a time. Each row sets a message, a pointing
 * hand and a highlighted hole. Start decides whether the tutorial runs, and each button click
 * performs that step's game action before moving to the next row. A "wait" row hides the overlay
 * until WakeUp restores it. Reaching the last row ends the tutorial and hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialPopup : MonoBehaviour
{
	private const int REWARD = 100;

	public static TutorialPopup Instance { get; private set; }

    public TutorialData.Data currentData;

	public bool Visible { get { return gameObject.activeInHierarchy; } }

    public bool IsTutorial { get; private set; }

	public int Current { get; private set; }

    public GameObject imgCover;

    public Text txtMessage;
    public RectTransform rtmText;

    public UITutorialHand hand;

    public RectTransform rtmHole;

    private Image imgBackground;

    private RectTransform rtm;

    /// <summary>
    /// Sets the static Instance and caches the background and transform before any Start runs.
    /// </summary>
    private void Awake()
    {
        Instance = this;

        imgBackground = GetComponent<Image>();

        rtm = transform as RectTransform;

        rtm.anchoredPosition = Vector2.zero;
    }

	/// <summary>
	/// The saved step is set to the full count as soon as the tutorial starts, so quitting midway
	/// does not replay it.
	/// </summary>
	private void Start()
	{
        Current = UserData.Current.Tutorial;

        IsTutorial = Current < DataManager.Tutorial.GetCount();

        if (IsTutorial)
        {
            UserData.Current.Tutorial = DataManager.Tutorial.GetCount();
            
            ShowTutorial();
        }
        else
        {
            Hide();
        }
	}
    
	/// <summary>
	/// Advances to the next row and applies it. It returns early when Current is already on the
	/// last row.
	/// </summary>
	private void ShowTutorial()
	{
        if (Current == DataManager.Tutorial.GetCount() - 1)
        {
            IsTutorial = false;

            UserData.Current.Tutorial = DataManager.Tutorial.GetCount();

            Hide();

            return;
        }

        // Current is incremented before the lookup. With Current at 0, row 1 is loaded.
        currentData = DataManager.Tutorial.GetData(++Current);

        // A wait row shows its wait text with no cover, hand or hole, so the game stays visible
        // until WakeUp.
        txtMessage.text = currentData.wait ? currentData.waitText : currentData.text;
        rtmText.anchoredPosition = currentData.textPos;

        hand.Set(currentData.handPos, currentData.handAngle);

        rtmHole.anchoredPosition = currentData.holePos;
        rtmHole.sizeDelta = currentData.holeSize;
        
        imgCover.SetActive(!currentData.wait);
        hand.gameObject.SetActive(!currentData.wait);
        rtmHole.gameObject.SetActive(!currentData.wait);

        // A row with noCover lets clicks pass through the background to the game.
        imgBackground.raycastTarget = !currentData.noCover;
	}

	/// <summary>
	/// Carries out the current step's game action, then advances. Steps without a case only
	/// advance.
	/// </summary>
	public void OnBtnClicked()
	{
		switch (Current)
		{
            case 0: UIDice.Instance.Roll(); break;
            case 1:
                SoundManager.Instance.Play("button");
                BuildingPanel.Instance.Show();
                break;
            case 2: BuildingPanel.Instance.TutorialBuild(); break;
            case 3: BuildingPanel.Instance.Hide(); break;
            // Step 4 rolls the dice, adds 10000 to the score and shows game panel hand 2.
            case 4: UIDice.Instance.Roll(); GamePanel.Instance.Score += 10000; GamePanel.Instance.imgHand[2].SetActive(true); break;
        }
        
		ShowTutorial();
	}

    /// <summary>
    /// Restores the full text, cover, hand and hole of the current row after a wait step. It does
    /// nothing outside the tutorial.
    /// </summary>
    public void WakeUp()
    {
        if (!IsTutorial) return;

        hand.Set(currentData.handPos, currentData.handAngle);

        txtMessage.text = currentData.text;

        imgCover.SetActive(true);
        hand.gameObject.SetActive(true);
        rtmHole.gameObject.SetActive(true);
        imgBackground.raycastTarget = true;
    }

	/// <summary>
	/// Activates the overlay only while the tutorial is running.
	/// </summary>
	public void Show()
	{
		if (IsTutorial)
		{
			gameObject.SetActive(true);
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
