/*
 * Drives the main board screen: it deals 24 room types onto the UIRoom children, moves the player
 * by dice results and applies each landed room's effect to money, rolls or a PVP match. Money has
 * two copies: the Score property holds the target value and pushes it to UserData and the server,
 * while Update eases the shown number toward it each frame. A timer handler refills rolls on a
 * fixed interval, keeps a local push notification in step, and decides when to offer an ad bonus.
 * Start wires these handlers in order, so the room array and the types must be filled before
 * StartAnimation and Player.Init read room 0.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UTIL;

public class GamePanel : BasePanel
{
    private const int START_ROOMS = 2;
    private const int LEVELS = 15;
    private const float AD_BONUS_MONEY_LIMIT = 1000f;
    private const long AD_BONUS_INTERVAL = 21600;
    private const int AD_BONUS_COUNT = 3;
    private const int ROLLS_RESTORE = 5;

    public static GamePanel Instance { get; private set; }

    public static int ROOMS = 24;
    /// <summary>
    /// One entry per room, ROOMS in all. The tens digit picks the effect in OnMoved, so 11–14 give
    /// flat money, 21–24 a share of money, 31–34 lose money, 41 gives a roll and 51 starts PVP. The
    /// single 1 has tens digit 0 and is always dealt to room 0.
    /// </summary>
    private static int[] TYPES = new int[]{11,12,13,14,11,12,13,14,21,22,23,24,31,32,33,34,41,41,41,41,1,51,51,51};

    /// <summary>
    /// The minimum Score needed to pick each league index in OnBtnLeague. Index 0 has no check.
    /// </summary>
    public static int[] LEAGUE_LIMIT = new int[] {0,100000,1000000,10000000};

    public AudioSource bgm;
    public Transform tmRooms;
    int[] types = new int[ROOMS];
    protected UIRoom[] rooms;

    public Text txtScore;
    public Text txtLeague;
    public GameObject listLeague;

    /// <summary>
    /// The value shown in txtScore. Update moves it toward destScore.
    /// </summary>
    long score;
    /// <summary>
    /// The target money value, read and written through Score.
    /// </summary>
    long destScore;

    int lastType;
    int level = 0;

    public Image imgDice;
    public Sprite[] texDice;
    
    public Toggle btnAuto;

    public Slider barRolls;
    public Text txtRolls;
    public Text txtRollChargeTime;
    bool isFull;

    public GameObject btnAdBonus;
    public Text txtAdBonus;
    AdPopup.eType typeAdBonus;

    public GameObject imgMisstionNoti;

    public RawImage imgProfile;

    public GameObject[] imgHand;

    public Button btn30Days;
    public Text txt30Days;

    public GameObject btnPromotion;

    public long Score
    { 
        get { return destScore; }
        // Negative results are stored as 0, so a flat loss bigger than the balance leaves 0. Every
        // set also writes Money and sends a score update, and an invalid reply shows a session
        // popup that logs the user out.
        set
        {
            if (value < 0)
            {
                destScore = 0;
            }
            else
            {
                destScore = value;
            }

            UserData.Current.Money = destScore;
            UserController.UpdateScore(new pBase(), (res) =>
            {
                if (!res.Valid)
                {
                    MessagePopup.Show(GoogleDocsLocalization.Instance.Get("invalid_session"), UserData.Current.Logout);
                }
            });
        }
    }

    protected float[] heart = new float[] { -0.06f, 0f, 0.05f, -1f };

    #region mono

    protected override void Awake()
    {
        base.Awake();

        Instance = this;

        rooms = tmRooms.GetComponentsInChildren<UIRoom>();

        // score is still 0 here. Start sets the real money through Score, and Update then counts
        // the label up to it.
        this.txtScore.text = string.Format("${0:N0}", score);
        this.txtLeague.text = GoogleDocsLocalization.Instance.Get(string.Format("league_{0:00}", UserData.Current.League));
    }

	protected override void Start()
    {
        if (UserData.Current.Image != null)
        {
            this.imgProfile.texture = UserData.Current.Image;
        }

        for (var i = 0; i < ROOMS; i++)
        {
            rooms[i].Index = i;
            types[i] = TYPES[i];
        }

        // The first deal reveals the rooms one by one and then places the player on room 0.
        StartCoroutine(StartAnimation(true));

        UIDice.Instance.SetOnDice(OnDice);
        Player.Instance.AddOnMoved(OnMoved);

        // About 90% of launches hide the promotion button and show a banner ad instead.
        if (UnityEngine.Random.value > 0.1f)
        {
            btnPromotion.SetActive(false);
            AdMob.Instance.ShowBanner();
        }

        UserDataManager.AddIntValueChangedHandler("key_user_rolls", (value) =>
        {
            this.barRolls.maxValue = UserData.Current.RollsMax;
            this.txtRolls.text = string.Format("{0}/{1}", Mathf.Min(value, UserData.Current.RollsMax), UserData.Current.RollsMax);
            this.barRolls.value = value;

            // isFull remembers that the bar was at or above the maximum. The first change below
            // the maximum after that resets RollsTime to now, so the charge countdown starts fresh
            // instead of counting the time spent full.
            if (value >= UserData.Current.RollsMax)
            {
                isFull = true;
                // Above the maximum, for example 33 rolls against 30, the label shows "+EXTRA 3".
                this.txtRollChargeTime.text = (value == UserData.Current.RollsMax) ? GoogleDocsLocalization.Instance.Get("rolls_full") : string.Format("+EXTRA {0}", value - UserData.Current.RollsMax);
            }
            else if(isFull)
            {
                isFull = false;
                UserData.Current.RollsTime = TimeManager.CurrentTime;
            }
        });

        UserDataManager.AddIntValueChangedHandler("key_user_gem", (value) =>
        {
            // Once the player has the level-0 upgrade price in gems, the upgrade hint hand is shown
            // at most once per tutorial flag. The car hint is checked before the dice hint.
            if (UserData.Current.UpgradeLevel[UserData.UPGRADE_PLAYER] == 0 && value >= ItemUpgradePopup.Price && !UserData.Current.Tutorials[UserData.TUTORIAL_CAR_PROFILE])
            {
                UserData.Current.Tutorials[UserData.TUTORIAL_CAR_PROFILE] = true;
                imgHand[0].SetActive(true);
            }
            else if (UserData.Current.UpgradeLevel[UserData.UPGRADE_DICE] == 0 && value >= ItemUpgradePopup.Price && !UserData.Current.Tutorials[UserData.TUTORIAL_DICE_BUTTON])
            {
                UserData.Current.Tutorials[UserData.TUTORIAL_DICE_BUTTON] = true;
                imgHand[1].SetActive(true);
            }

            UserController.UpdateScore(new pBase(), (res) =>
            {
                if (!res.Valid)
                {
                    MessagePopup.Show(GoogleDocsLocalization.Instance.Get("invalid_session"), UserData.Current.Logout);
                }
            });
        });

        btn30Days.interactable = false;
        // The 30-day button stays disabled until the clock has synced, because Check30Days and the
        // roll refill need the synced current time.
        TimeManager.Instance.AfterSync((time) =>
        {
            Check30Days();
            OnTimeChanged(time);
        });
        TimeManager.Instance.AddTimerHandler(OnTimeChanged);

        // Assigning Rolls to itself runs its setter again now that the handler above is
        // registered.
        UserData.Current.Rolls = UserData.Current.Rolls;

        InitMissionChangeHandler();

        // Setting Score here clamps the stored money and also sends a score update.
        Score = UserData.Current.Money;
        // This local shadows the level field. The dice upgrade level picks the dice sprite, and the dice
        // image is hidden once the level runs past the sprite list.
        int level = UserData.Current.UpgradeLevel[UserData.UPGRADE_DICE];
        if (level >= Instance.texDice.Length)
        {
            Instance.imgDice.gameObject.SetActive(false);
        }
        else
        {
            Instance.imgDice.sprite = Instance.texDice[level];
        }

        AndroidGoogleAnalytics.Instance.SendView("Main");
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            UserController.UpdateScore(new pBase(), null);
        }
    }

    public void Check30Days()
    {
        int days = 0;
        // The date is an int in yyyyMMdd form, which is why it is parsed back with that exact
        // format below.
        int date = TimeManager.GetDate(TimeManager.CurrentTime, true);

        if (UserData.Current.BoughtTicket30Days > 0 && date < UserData.Current.BoughtTicket30DaysExpire)
        {
            // The 10 gems are granted at most once per date, because Ticket30DaysLogin records the
            // last date that paid out.
            if(UserData.Current.Ticket30DaysLogin != date)
            {
                UserData.Current.Ticket30DaysLogin = date;
                UserData.Current.Gem += 10;
                
                UIMessage.Instance.Show(GoogleDocsLocalization.Instance.Get("message_30days_title"), GoogleDocsLocalization.Instance.Format("get_gems", 10));
            }

            System.DateTime dt1 = System.DateTime.ParseExact(date.ToString(),
                                       "yyyyMMdd",
                                       System.Globalization.CultureInfo.InvariantCulture);
            System.DateTime dt2 = System.DateTime.ParseExact(UserData.Current.BoughtTicket30DaysExpire.ToString(),
                                       "yyyyMMdd",
                                       System.Globalization.CultureInfo.InvariantCulture);
            // The result is the number of full days between today and the expiry, less one. If the
            // expiry date is three days after today, days is 2 and the label reads "D -2".
            days = (int)(dt2 - dt1).TotalDays - 1;
        }

        // The purchase button is enabled only when there is no ticket or no days remain, so the
        // ticket can't be bought while one is still running.
        if (days > 0)
        {
            this.txt30Days.text = string.Format("D -{0}", days);
            this.btn30Days.interactable = false;
        }
        else
        {
            this.btn30Days.interactable = true;
            this.txt30Days.text = "EVENT";
        }
    }

    void InitMissionChangeHandler()
    {
        UserDataManager.AddIntValueChangedHandler("key_user_pvp", (value) =>
        {
            CheckQuest(MissionPopup.MISSION_PVP);
        });
        UserDataManager.AddIntValueChangedHandler("key_user_building_count", (value) =>
        {
            CheckQuest(MissionPopup.MISSION_BUILDINGS);
        });
        UserDataManager.AddIntValueChangedHandler(UserData.Current.UpgradeLevel.GetKey(UserData.UPGRADE_DICE), (value) =>
        {
            CheckQuest(MissionPopup.MISSION_DICE);
        });
        UserDataManager.AddIntValueChangedHandler(UserData.Current.UpgradeLevel.GetKey(UserData.UPGRADE_PLAYER), (value) =>
        {
            CheckQuest(MissionPopup.MISSION_CAR);
        });
        UserDataManager.AddIntValueChangedHandler("key_share", (value) =>
        {
            CheckQuest(MissionPopup.MISSION_SHARE);
        });
        UserDataManager.AddIntValueChangedHandler("key_review", (value) =>
        {
            CheckQuest(MissionPopup.MISSION_REVIEW);
        });

        // One handler for each of the four mission counters that OnMoved increments for room types
        // 11–14.
        for (int i = 0; i < 4; i++)
        {
            UserDataManager.AddIntValueChangedHandler(UserData.Current.Mission.GetKey(i), (value) =>
            {
                CheckQuest(-1);
            });
        }

        CheckQuest(-1);
    }

    public void CheckQuest(int index)
    {
        // -1 re-checks every mission, and any other index checks only that mission. The
        // notification dot follows the result.
        imgMisstionNoti.SetActive((index == -1)? MissionPopup.Instance.CheckAll():MissionPopup.Instance.Check(index));
    }

    private void OnTimeChanged(long time)
    {
        var elapsed = time - UserData.Current.RollsTime;

        // Each full interval elapsed since RollsTime adds ROLLS_RESTORE rolls, capped at RollsMax.
        // RollsTime is moved forward but keeps the leftover time. With an interval of 300, 700
        // elapsed and 10 of 30 rolls, the loop runs twice and gives 20 rolls. RollsTime becomes
        // now minus 100, so partial progress is kept.
        while(UserData.Current.Rolls < UserData.Current.RollsMax && elapsed >= UserData.Current.RollsInterval)
        {
            UserData.Current.Rolls += ROLLS_RESTORE;
            elapsed -= UserData.Current.RollsInterval;
            UserData.Current.RollsTime = TimeManager.CurrentTime - elapsed;
            if (UserData.Current.Rolls > UserData.Current.RollsMax)
            {
                UserData.Current.Rolls = UserData.Current.RollsMax;
            }
        }

        var id = UserData.Current.PushIdRolls;
        if (UserData.Current.Rolls < UserData.Current.RollsMax)
        {
            // The countdown shows the time left in the current interval, which is RollsInterval
            // minus the leftover elapsed time.
            this.txtRollChargeTime.text = GoogleDocsLocalization.Instance.Format("rolls_charge", TimeManager.ToString(UserData.Current.RollsInterval - elapsed, TimeManager.TimeFormat.MS));

            if (id != -1)
            {
                AndroidNotificationManager.Instance.CancelLocalNotification(id, true);
            }

            // A new notification is scheduled only when more than one refill step is missing. The
            // delay uses integer division: with a maximum of 30 and 12 rolls, 18/5 is 3, so the
            // delay is three intervals.
            if (UserData.Current.PushMessage && (UserData.Current.RollsMax - UserData.Current.Rolls) > ROLLS_RESTORE)
            {
                AndroidNotificationManager.Instance.CancelAllLocalNotifications();
                UserData.Current.PushIdRolls = AndroidNotificationManager.Instance.ScheduleLocalNotification(GoogleDocsLocalization.Instance.Get("local_push_title"), GoogleDocsLocalization.Instance.Get("local_push_rolls_desc"), ((UserData.Current.RollsMax - UserData.Current.Rolls) / ROLLS_RESTORE) * UserData.Current.RollsInterval);
            }
            else
            {
                UserData.Current.PushIdRolls = -1;
            }
        }
        else if(id != -1)
        {
            AndroidNotificationManager.Instance.CancelLocalNotification(id, true);
            UserData.Current.PushIdRolls = -1;
        }

        if (!btnAdBonus.activeInHierarchy)
        {
            // The roll bonus needs AD_BONUS_INTERVAL to have passed since FreeRollsBonusTime and
            // fewer than 10 rolls. The count is refilled to AD_BONUS_COUNT only once it has run
            // out, and OnBtnAdBonus stamps a new FreeRollsBonusTime when it reaches zero.
            if (time >= UserData.Current.FreeRollsBonusTime + AD_BONUS_INTERVAL && UserData.Current.Rolls < 10)
            {
                if (UserData.Current.FreeRollsBonusCount == 0)
                {
                    UserData.Current.FreeRollsBonusCount = AD_BONUS_COUNT;
                }
                btnAdBonus.SetActive(true);
                txtAdBonus.text = "Free Rolls";
                typeAdBonus = AdPopup.eType.Rolls;
            }
            else if (!TutorialPopup.Instance.IsTutorial && (Score < AD_BONUS_MONEY_LIMIT))
            {
                btnAdBonus.SetActive(true);
                txtAdBonus.text = "Free Money";
                typeAdBonus = AdPopup.eType.Money;
            }
        }
        else if(typeAdBonus == AdPopup.eType.Money && Score >= AD_BONUS_MONEY_LIMIT)
        {
            btnAdBonus.SetActive(false);
        }
    }

    public void Replace(bool shuffle)
    {
        StartCoroutine(StartAnimation(false, shuffle));
    }

    protected override void Update()
    {
        base.Update();

        float delta = Time.deltaTime;

        if(score != Score)
        {
            // The step is the remaining gap plus 10, times 10, times the frame time. With score 0,
            // target 1000 and a 0.016 s frame, that is 1010 × 0.16, or 161. The extra 10 keeps the
            // step from rounding to zero when the gap is small, and the clamp below stops
            // overshoot.
            if(score < Score)
            {
                score = (long)(score + (Score - score + 10f) * 10f * delta);
                if (score > Score)
                {
                    score = Score;
                }
            }
            else if(score > Score)
            {
                // This mirrors the upward case, with the 10 subtracted so the value still falls
                // when the gap is small.
                score = (long)(score + (Score - score - 10f) * 10f * delta);
                if (score < Score)
                {
                    score = Score;
                }
            }
            txtScore.text = string.Format("${0:N0}", score);
        }
    }
    #endregion

    #region room

    protected IEnumerator StartAnimation(bool first, bool shuffle = true)
    {
        float duration = 0.05f;
        int i = 1;

        if(shuffle)
        {
            // Shuffles the instance copy of types, so the order carries over to later deals that
            // don't shuffle.
            Utils.RandomizeBuiltinArray(types);
        }

        // Swaps the start room, type 1, into index 0 after any shuffle. The player is placed on
        // room 0, and landing on type 1 later makes OnMoved deal again.
        while (i < ROOMS)
        {
            if (types[0] == 1)
            {
                break;
            }
            else if (types[i] == 1)
            {
                types[i] = types[0];
                types[0] = 1;
                break;
            }
            i++;
        }

        // When rooms are dealt again, all cards flip down at once, wait 0.5 s, then flip up with
        // their new types. Only the first deal reveals them one by one, 0.05 s apart, and calls
        // Player.Init.
        if (first == false)
        {
            for (i = 0; i < ROOMS; i++)
            {
                rooms[i].Turn(false);
            }
            yield return new WaitForSeconds(0.5f);
            for (i = 0; i < ROOMS; i++)
            {
                rooms[i].Type = types[i];
                rooms[i].Turn(true);
            }
        }
        else
        {
            for (i = 0; i < ROOMS; i++)
            {
                rooms[i].Type = types[i];
                rooms[i].Turn(true);
                yield return new WaitForSeconds(duration);
            }

            Player.Instance.Init(rooms[0]);
        }
    }

    #endregion

    public void RefreshRooms()
    {
        StartCoroutine(AnimRefreshRooms());
    }

    /// <summary>
    /// Shows the current types again with the same flip animation but without shuffling or moving
    /// the start room.
    /// </summary>
    IEnumerator AnimRefreshRooms()
    {
        for (int i = 0; i < ROOMS; i++)
        {
            rooms[i].Turn(false);
        }

        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < ROOMS; i++)
        {
            rooms[i].Type = types[i];
            rooms[i].Turn(true);
        }
    }

    #region action

    public void OnDice(int dice)
    {
        Player.Instance.Move(rooms, dice);
    }

    protected void OnMoved(UIRoom room)
    {
        float delay = 0;

        // The tens digit of the room type picks the effect. Room type 1, the start room, gives 0,
        // which has no case and reaches the deal again at the end.
        var type = room.Type / 10;

        // lastType records the landed effect before case 5 can change the local type below.
        lastType = type;
        switch (type)
        {
            case 1:
                {
                    long amount = (long)(room.Value);
                    Score += amount;
                    UIMessage.Instance.Show(GoogleDocsLocalization.Instance.Get(string.Format("message_room_{0:00}", room.Type)), string.Format(GoogleDocsLocalization.Instance.Get("message_money_increase"), amount));
                    // Room types 11–14 add to mission counters 0–3.
                    UserData.Current.Mission[room.Type % 10 - 1]++;
                }
                break;
            case 2:
                {
                    // room.Value is a fraction of the current money here, so the gain grows with
                    // the balance.
                    long amount = (long)(Score * (room.Value));
                    Score += amount;
                    UIMessage.Instance.Show(GoogleDocsLocalization.Instance.Get(string.Format("message_room_{0:00}", room.Type)), string.Format(GoogleDocsLocalization.Instance.Get("message_money_increase"), amount));
                }
                break;
            case 3:
                {
                    long amount = (long)(room.Value);
                    // A loss bigger than the balance leaves money at 0 through the Score setter.
                    Score -= amount;
                    UIMessage.Instance.Show(GoogleDocsLocalization.Instance.Get(string.Format("message_room_{0:00}", room.Type)), string.Format(GoogleDocsLocalization.Instance.Get("message_money_decrease"), amount));
                }
                break;
            case 4:
                {
                    UserData.Current.Rolls++;
                    {
                        UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("room_roll_bonus", 1));
                    }
                }
                break;
            case 5:
                {
                    // PVP needs money above 0 and is skipped during the tutorial. With no money,
                    // type is changed to 1 so auto-roll below still continues.
                    if (Score > 0)
                    {
                        if (false == TutorialPopup.Instance.IsTutorial)
                        {
                            PVPPanel.Instance.Show();
                        }
                    }
                    else
                    {
                        UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("not_enough_money"));
                        type = 1;
                    }
                }
                break;
        }

        UIDice.Instance.ShowDice();
        // Auto-roll continues after every landing except a PVP start, and not while the building
        // panel is open.
        if (false == BuildingPanel.Instance.Visible && btnAuto.isOn && type != 5)
        {
            AutoRoll();
        }

        if (type == 0)
        {
            StartCoroutine(StartAnimation(false, true));
        }
    }

    public void OnBtnPause()
    {
        if (BuildingPanel.Instance.Visible)
        {
            BuildingPanel.Instance.Hide();
        }
        else if (PVPPanel.Instance.Visible)
        {
            PVPPanel.Instance.Hide();
        }
        else
        {
            ExitPopup.Instance.Show();
        }
    }

    public void OnBtnLeague(int index)
    {
        // League 0 is always allowed. Higher leagues need Score at or above LEAGUE_LIMIT for that
        // index.
        if (index > 0 && Score < LEAGUE_LIMIT[index])
        {
            UIMessage.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("message_league_limit"));
        }
        else if(UserData.Current.League != index)
        {
            UserData.Current.League = index;
            txtLeague.text = GoogleDocsLocalization.Instance.Get(string.Format("league_{0:00}", index));
            listLeague.SetActive(false);

            // A league change deals the rooms again without shuffling, so the room layout stays
            // the same.
            StartCoroutine(StartAnimation(false, false));
        }
    }

    #endregion

    public void OnBtnAuto(bool isOn)
    {
        // Turning auto on while the dice are idle spends a roll at once. After that, OnMoved keeps
        // rolling through AutoRoll. The tutorial hand for this toggle is hidden in either case.
        if (isOn && UIDice.Instance.State == UIDice.eDiceState.Idle)
        {
            if (UserData.Current.Rolls > 0)
            {
                --UserData.Current.Rolls;

                UIDice.Instance.Roll();
            }
            else
            {
                UIDice.ShowNotEnoughRolls();
            }
        }

        Instance.imgHand[2].SetActive(false);
    }

    public void AutoRoll()
    {
        // Each roll costs one roll from UserData. Auto-roll pauses while the PVP ad popup is
        // visible, and shows the not-enough-rolls message when none are left.
        if (btnAuto.isOn && false == PVPAdPopup.Instance.Visible)
        {
            if (UserData.Current.Rolls > 0)
            {
                --UserData.Current.Rolls;

                UIDice.Instance.Roll();
            }
            else
            {
                UIDice.ShowNotEnoughRolls();
            }
        }
    }

    public void OnBtnEvent()
    {
        BillingManager.Instance.Purchase("richkings_30days_ticket");
    }

    public void OnBtnAdBonus()
    {
        AdPopup.Instance.Show(typeAdBonus);
        btnAdBonus.SetActive(false);

        if(typeAdBonus == AdPopup.eType.Rolls)
        {
            // Each roll bonus used lowers the remaining count. When it reaches zero, the cooldown
            // in OnTimeChanged starts from now.
            if (--UserData.Current.FreeRollsBonusCount <= 0)
            {
                UserData.Current.FreeRollsBonusTime = TimeManager.CurrentTime;
            }
        }
    }

    public void OnBtnPromotion()
    {
        Application.OpenURL("market://details?id=com.example.promotion");

        // Mission counter 11 counts presses of the promotion button.
        UserData.Current.Mission[11]++;
    }
}
