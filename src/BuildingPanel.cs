/*
 * Drives a building carousel panel that shows one building's pending income and construction state
 * and helps the player collect that income. The scroller asks this class for cell count and views,
 * and its snap event selects the shown building through Refresh(int), which loads data into
 * `current` and rebuilds the labels. A timer callback recomputes the target income for `current`
 * and scans owned buildings for the first full one to offer as "next". Update eases the displayed
 * income toward that target, and Collect banks the target into the score and restarts accrual.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;

public class BuildingPanel : SSingleton<BuildingPanel>, IEnhancedScrollerDelegate
{
    public bool Visible { get; private set; }

    public EnhancedScroller scroller;
    public UIBuildingItem prefab;

    public CanvasGroup menu;
    public Text txtName;
    public Text txtIncome;
    public Text txtLevel;
    public Text txtDesc;
    public GameObject txtUnderConstruction;
    public Slider barIncome;
    public GameObject imgNew;
    public GameObject btnBack;
    public Text txtNextBuilding;
    public Button btnNext;
   
    public GameObject particleNext;
    /// <summary>
    /// Data index of the first owned building found full by the last timer tick, used as the jump
    /// target of OnBtnNext.
    /// </summary>
    private int nextIndex = 0;
    public GameObject particleCollect;
    public ParticleSystem particleCoin;

    private RectTransform rtm;
    /// <summary>
    /// Building shown in the panel; its level is overwritten from user data on each Refresh(int).
    /// </summary>
    private BuildingData.Data current;
    public BuildingData.Data Current { get { return current; } }

    public GameObject[] imgHand;

    /// <summary>
    /// Displayed income; Update eases it toward destIncome, which is the amount Collect actually
    /// pays out.
    /// </summary>
    private float income = 0f;
    private float destIncome = 0f;
    /// <summary>
    /// Data index the scroller last snapped to, used by the left/right buttons and the tutorial
    /// hand hints.
    /// </summary>
    private int currentIndex = 0;

    void Awake()
    {
        _instance = this;

        rtm = transform as RectTransform;
        rtm.anchoredPosition = Vector2.zero;
    }

    void Start()
    {
        scroller.Delegate = this;
        // Delegate must be assigned before ReloadData so the scroller can query cell count and
        // views.
        scroller.ReloadData(false);

        scroller.scrollerSnapped += (scroller, cellIndex, dataIndex) =>
        {
            Refresh(dataIndex);
            currentIndex = dataIndex;
        };

        // Owning one more building adds a cell to the carousel, so the data is reloaded.
        UserDataManager.AddValueChangedHandler("key_user_building_count", value =>
        {
            scroller.ReloadData(true);
        });
       
        Refresh(0);
        TimeManager.Instance.AddTimerHandler(OnTimeChanged);
        // The panel is fully wired before it is hidden, so the timer keeps updating income while
        // the panel is closed.
        Hide();
    }


    void Update()
    {
        // An unbuilt building (floor above the owned floor) has no income to animate.
        if (current.floor > UserData.Current.BuildingFloor[current.index])
        {
            return;
        }

        float dt = Time.deltaTime;

        if (income != destIncome)
        {
            // Moves a tenth of the gap per 0.01 s of frame time, clamped so it never overshoots;
            // e.g. income 0, target 100, dt 0.02 gives 20.
            if (income < destIncome)
                income = Mathf.Clamp(income + (destIncome - income) * 10f * dt, income, destIncome);
            else
                income = Mathf.Clamp(income + (destIncome - income) * 10f * dt, destIncome, income);

            txtIncome.text = string.Format("${0:N0}", income);
            barIncome.value = income;
        }
    }

    public void Show()
    {
        Visible = true;
        gameObject.SetActive(true);
        btnBack.SetActive(true);
        Player.Instance.particleAura.Stop();
        SA_Singleton<AndroidGoogleAnalytics>.Instance.SendView("Building");
    }

    public void Hide()
    {
        Visible = false;
        gameObject.SetActive(false);
        btnBack.SetActive(false);
        Player.Instance.particleAura.Play();
        GamePanel.Instance.AutoRoll();
        SA_Singleton<AndroidGoogleAnalytics>.Instance.SendView("Main");
    }

    public void Refresh()
    {
        // The building counts as built only when its floor matches the owned floor for that index;
        // otherwise the under-construction state is shown and the menu is locked.
        if (current.floor == UserData.Current.BuildingFloor[current.index])
        {
            txtName.text = current.name;
            txtDesc.text = GoogleDocsLocalization.Instance.Format("building_desc", new object[] { current.Income(), current.Capacity() });

            long time = TimeManager.CurrentTime - UserData.Current.BuildingIncome[current.index];
            // Income grows linearly from the last collect time and is capped at capacity; e.g.
            // 1000 elapsed × income 5 × 0.017 = 85, unless capacity is lower. Setting both values
            // skips the eased animation.
            income = destIncome = Mathf.Min(current.Capacity(), time * current.Income() * 0.017f);

            barIncome.maxValue = current.Capacity();
            barIncome.value = income;

            txtIncome.text = string.Format("${0:N0}", income);

            txtLevel.text = "Lv " + (current.level + 1);
            txtUnderConstruction.SetActive(false);
            menu.interactable = true;
        }
        else
        {
            txtName.text = string.Empty;
            txtDesc.text = string.Empty;
            txtIncome.text = "$0";
            barIncome.value = 0f;

            txtLevel.text = "Lv 0";
            txtUnderConstruction.SetActive(true);
            menu.interactable = false;

            income = 0f;
            destIncome = 0f;
        }
    }

    private void Refresh(int index)
    {
        current = DataManager.Building.GetData(index);
        current.level = UserData.Current.BuildingLevel[index];

        Refresh();
    }

    private void OnTimeChanged(long time)
    {
        // Elapsed time since the last collect on the shown building drives the collect particle
        // and the income target.
        long delta = TimeManager.CurrentTime - UserData.Current.BuildingIncome[current.index];
        particleCollect.SetActive(current.IsFull(delta));

        destIncome = Mathf.Min(current.Capacity(), delta * current.Income() * 0.017f);

        bool isNext = false;
        // Only owned buildings are scanned, bounded by how many exist in the data.
        int ownedCount = Mathf.Min(DataManager.Building.GetCount(), UserData.Current.BuildingCount);

        for (int i = 0; i < ownedCount; i++)
        {
            delta = TimeManager.CurrentTime - UserData.Current.BuildingIncome[i];

            BuildingData.Data building = DataManager.Building.GetData(i);

            // The first full building in index order wins, so a lower index always takes priority.
            if (building.IsFull(delta))
            {
                
                txtNextBuilding.text = building.name;
                nextIndex = i;
                
                isNext = true;
                break;
            }
        }

        imgNew.SetActive(isNext);

        if (!isNext)
        {
            txtNextBuilding.text = "-";
        }
        else if (!UserData.Current.Tutorials[UserData.TUTORIAL_BUILDING_INCOME])
        {

            imgHand[0].SetActive(nextIndex != currentIndex);
            imgHand[1].SetActive(nextIndex == currentIndex);
        }

        btnNext.interactable = isNext;
        particleNext.SetActive(isNext);
    }

    public void OnBtnNext()
    {
        scroller.JumpToDataIndex(nextIndex, 0f, 0f);
        scroller.Snap();

        btnNext.interactable = false;
        particleNext.SetActive(false);

        if (!UserData.Current.Tutorials[UserData.TUTORIAL_BUILDING_INCOME])
        {
            imgHand[0].SetActive(false);
            imgHand[1].SetActive(false);
        }
    }

    public void Collect(bool showCoins)
    {
        // Amounts below 1 are ignored, so the collect time is not reset for nothing.
        if (destIncome < 1f) return;

        // The fractional part of the income is dropped.
        GamePanel.Instance.Score += (long)destIncome;
       

        if (showCoins)
        {
            UIMessage.Instance.Show(GoogleDocsLocalization.Instance.Get("building_money"), GoogleDocsLocalization.Instance.Format("message_money_increase", new object[] { destIncome }));

            particleCollect.SetActive(false);
            // Stopping first restarts the coin burst even if it is still playing.
            particleCoin.Stop();
            SoundManager.Instance.Play("building_cash");

            particleCoin.Play();
        }
     


        // Resetting the collect time to now restarts accrual from zero for this building.
        UserData.Current.BuildingIncome[current.index] = TimeManager.CurrentTime;
        destIncome = 0f;

        // The first collect completes the income tutorial and hides both hands.
        if (!UserData.Current.Tutorials[UserData.TUTORIAL_BUILDING_INCOME])
        {
            UserData.Current.Tutorials[UserData.TUTORIAL_BUILDING_INCOME] = true;
            imgHand[0].SetActive(false);
            imgHand[1].SetActive(false);
        }
    }


    public void OnBtnLeft()
    {
        if (currentIndex > 0)
        {
            scroller.JumpToDataIndex(currentIndex - 1, 0f, 0f);
            scroller.Snap();
        }
    }

    public void OnBtnRight()
    {
        // Index may reach BuildingCount, the extra cell for the next unbuilt building.
        if (currentIndex < UserData.Current.BuildingCount)
        {
            scroller.JumpToDataIndex(currentIndex + 1, 0f, 0f);
            scroller.Snap();
        }
    }

    public void TutorialBuild()
    {
        UIBuildingItem.First.OnBtnConstruct();
    }

    #region EnhancedScroller Handlers
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // Owned buildings plus one slot for the next to build, capped by the data; e.g. 3 owned of
        // 10 gives 4 cells.
        return Mathf.Min(DataManager.Building.GetCount(), UserData.Current.BuildingCount + 1);
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 450f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        UIBuildingItem item = scroller.GetCellView(prefab) as UIBuildingItem;
        item.SetData(dataIndex);

        return item;
    }
    #endregion
}
