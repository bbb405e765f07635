using UnityEngine;

using EnhancedUI;
using EnhancedUI.EnhancedScroller;

using UnityEngine.UI;
using UnityEngine.EventSystems;
using TapjoyUnity;

/// <summary>
/// Daily slot. There is one free spin per INTERVAL plus any purchased spins, and the prize is the
/// ROLLS entry the reel stops on.
/// </summary>
public class DailyPopup : BasePopup<DailyPopup>, IEnhancedScrollerDelegate
{
    const string MORE_SPINS = "richkings_spins_3";
    const int MORE_SPINS_COUNT = 3;

    /// <summary>
    /// Update's stop check assumes exactly six cells: it uses the constants 5 and 6.
    /// </summary>
    static readonly int[] ROLLS = { 5, 10, 20, 30, 40, 50 };

    /// <summary>
    /// 86400 seconds is 24 hours.
    /// </summary>
    const long INTERVAL = 86400;

    public EnhancedScroller scroller;

    public EnhancedScrollerCellView prefab;

    public Button btnLever;

    public Text txtTimer;

    public Image imgLever;

    public GameObject imgNew;

    public GameObject moreSpins;

    public Text txtMoreSpins;

    enum eState {
        Idle,
        Down,
        Exit,
        Up
    }

    eState state;

    bool snap = true;

    float slotTime;

    int result;

    float speed = 5000;

    protected override void Start()
    {
        base.Start();

        scroller.ReloadData();

        scroller.Delegate = this;

        // A disabled lever means a spin is in progress. Snaps while the lever is enabled grant
        // nothing.
        scroller.scrollerSnapped = (scroller, cellIndex, dataIndex) =>
        {

            if (!btnLever.interactable)
            {
                UIMessage.Instance.Show(GoogleDocsLocalization.Instance.Get("message_daily_rolls_title"), GoogleDocsLocalization.Instance.Format("message_daily_rolls_message", ROLLS[dataIndex]));

                this.scroller.snapping = false;

                UserData.Current.Rolls += ROLLS[dataIndex];

                Tapjoy.TrackEvent("Daily", "Roll", ROLLS[dataIndex]);

                // Back to Idle, so the popup can close and the lever can be pulled again.
                state = eState.Idle;

                UserController.UpdateScore(new pBase(),
                    res => { if (!res.Valid) MessagePopup.Show(GoogleDocsLocalization.Instance.Get("invalid_session"), UserData.Current.Logout); }
                );

                // Only purchased spins re-enable the lever here. The timer handler re-enables it
                // once the free spin is due again.
                if (UserData.Current.Spins > 0)
                    btnLever.interactable = true;
                else
                    moreSpins.SetActive(false);
            }
        };

        TimeManager.Instance.AddTimerHandler(
            delegate (long time)
            {
                // Runs on every timer tick. Once the interval has passed, the free spin is ready
                // and the lever is enabled, unless a spin is running.
                if (time >= UserData.Current.DailyTime + INTERVAL)
                {
                    txtTimer.text = "NOW";

                    if (state == eState.Idle)
                        btnLever.interactable = true;

                    imgNew.SetActive(true);
                }
                else
                {
                    txtTimer.text = TimeManager.ToString(UserData.Current.DailyTime + INTERVAL - time, TimeManager.TimeFormat.HMS);

                    // During the cooldown the lever is disabled only when no purchased spins
                    // remain.
                    if (UserData.Current.Spins == 0)
                        btnLever.interactable = false;

                    imgNew.SetActive(false);
                }
            }
        );

        BillingManager.Instance.onPurchased += delegate (string item) {
            if (item == MORE_SPINS)
            {
                UserData.Current.Spins += MORE_SPINS_COUNT;

                if (state == eState.Idle)
                    btnLever.interactable = true;

                moreSpins.SetActive(true);

                // Bought spins make the pending daily reminder pointless, so it is cancelled.
                if (UserData.Current.PushIdDaily != -1)
                {
                    AndroidNotificationManager.Instance.CancelLocalNotification(UserData.Current.PushIdDaily);
                    UserData.Current.PushIdDaily = -1;
                }
            }
        };

        moreSpins.SetActive(UserData.Current.Spins > 0);
        txtMoreSpins.text = UserData.Current.Spins.ToString();
        UserDataManager.AddIntValueChangedHandler("key_user_spins", delegate (int value) {
            txtMoreSpins.text = value.ToString();
        });
    }

    protected override void Update()
    {
        base.Update();

        if (!snap)
        {
            float delta = Time.deltaTime;

            slotTime += delta;

            // Speed is cos(t·π/4)·3000: 3000 at t=0 and 0 at t=2 s. After that it turns negative,
            // so the reel drifts back while it looks for the result cell.
            speed = Mathf.Cos(slotTime * Mathf.PI * 0.25f) * 3000f;

            scroller.ScrollPosition += speed * delta;

            if (speed < 10f)
            {
                int dif = scroller.StartDataIndex - scroller.EndDataIndex;

                if (dif == 1 || dif == -5)
                {
                    // Start 0 and end 5 give index 2. Start 3 and end 2 give (3+2+5)/2 % 6 = 5.
                    int index = (scroller.StartDataIndex < scroller.EndDataIndex ? (scroller.StartDataIndex + scroller.EndDataIndex) / 2 : (scroller.StartDataIndex + scroller.EndDataIndex + 5) / 2) % 6;

                    if (index == result)
                    {

                        // The reel snaps only on the cell already chosen in OnBtnLever, so the
                        // motion never decides the prize.
                        scroller.Snap();

                        speed = 0f;

                        snap = true;
                    }
                }
            }
        }
    }

    protected override void Close()
    {
        // Closing is blocked from the lever press until the prize is granted.
        if (state != eState.Idle)
            return;

        base.Close();
    }

    public void OnPointerDown(BaseEventData data)
    {
        if (state != eState.Idle || !btnLever.interactable)
            return;

        state = eState.Down;

        imgLever.sprite = SpriteManager.Instance["but_pull"];
    }

    public void OnPointerUp(BaseEventData data)
    {
        if (state == eState.Down)
        {
            state = eState.Up;

            OnBtnLever(-UnityEngine.Random.Range(5000f, 5100f));

            imgLever.sprite = SpriteManager.Instance["but_stay"];
        }
    }

    public void OnBtnLever(float velocity)
    {
        // The first spin ever, marked by the TUTORIAL_FIRST_DAILY flag, always lands on index 5
        // (50 rolls).
        if (!UserData.Current.Tutorials[UserData.TUTORIAL_FIRST_DAILY])
        {
            UserData.Current.Tutorials[UserData.TUTORIAL_FIRST_DAILY] = true;

            result = 5;
        }
        else
        {
            // Index 5 has a 50% chance and indexes 4 to 0 have 10% each. That averages 25 +
            // 0.1·(40+30+20+10+5) = 35.5 rolls.
            float random = UnityEngine.Random.value;

            if (random < 0.5f)
            {
                result = 5;
            }
            else if (random < 0.6f)
            {
                result = 4;
            }
            else if (random < 0.7f)
            {
                result = 3;
            }
            else if (random < 0.8f)
            {
                result = 2;
            }
            else if (random < 0.9f)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
        }

        btnLever.interactable = false;

        slotTime = 0;

        // Clearing snap starts the reel in Update. Library snapping stays off so it cannot stop
        // the reel early.
        snap = false;

        scroller.snapping = false;

        // Purchased spins are used first. Only when none remain does the free spin get used and
        // the cooldown restart.
        if (UserData.Current.Spins > 0)
        {
            UserData.Current.Spins--;
        }
        else
        {
            UserData.Current.DailyTime = TimeManager.CurrentTime;

            if (UserData.Current.PushIdDaily != -1)
                AndroidNotificationManager.Instance.CancelLocalNotification(UserData.Current.PushIdDaily);

            // Schedules a reminder INTERVAL seconds ahead and keeps its id so it can be cancelled
            // later.
            if (UserData.Current.PushMessage)
                UserData.Current.PushIdDaily = AndroidNotificationManager.Instance.ScheduleLocalNotification(GoogleDocsLocalization.Instance.Get("local_push_title"), GoogleDocsLocalization.Instance.Get("local_push_daily_desc"), (int)INTERVAL);
        }

        txtTimer.text = TimeManager.ToString(UserData.Current.DailyTime + INTERVAL - TimeManager.CurrentTime, TimeManager.TimeFormat.HMS);

        SoundManager.Instance.Play("slot");
    }

    public void OnBtnMoreSpins()
    {
        BillingManager.Instance.Purchase(MORE_SPINS);
    }

    #region EnhancedScroller Handlers

    /// <summary>
    /// This tells the scroller the number of cells that should have room allocated. This should be the length of your data array.
    /// </summary>
    /// <param name="scroller">The scroller that is requesting the data size</param>
    /// <returns>The number of cells</returns>
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return ROLLS.Length;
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
        return 77;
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
        UISlotItem cellView = scroller.GetCellView(prefab) as UISlotItem;

        cellView.SetData(ROLLS[dataIndex]);

        return cellView;
    }
    #endregion
}
