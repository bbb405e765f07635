/*
 * Runs a physics die as a state machine: OnBtnRollPress spends a roll and enters Press, where
 * Update swings a power bar back and forth. OnBtnRollRelease then launches the rigidbody with a
 * speed scaled by that power and enters Roll. Once the body has slept long enough, Update raycasts
 * for the face showing, plays its voice clip and calls the single callback set by SetOnDice,
 * staying in Result until ShowDice returns it to Idle. Roll throws the die with random power and
 * spends nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDice : MonoBehaviour
{
    private const float DiceSleepDelay = 0.1f;

    public enum eDiceState
    {
        Idle,
        Press,
        Roll,
        Result
    }

    public static UIDice Instance { get; private set; }
    public eDiceState State { get; private set; }

    public Button btnRoll;
    public Transform tmDice;
    public Rigidbody bodyDice;

    public Slider barPower;
    public Renderer renderer;
    public Material[] matDice;

    public Vector3 dicePosition;
    private static Vector3 DiceInitialVelocity = new Vector3(-10f, 14f, 10f);
    private static Vector3 DiceAddVelocity = new Vector3(-2f, 2f, 0f);
    public Vector3 diceVelocity;

    public RectTransform rtmPower;
    public Vector2[] posPower;
    public float[] anglePower;
    protected bool direction = true;
    protected const float speed = 10f;

    private float sleeping;

    private static Player.PlayerHandler afa;

    public delegate void DiceHandler(int dice);
    private event DiceHandler onDice;

    protected void Awake()
    {
        Instance = this;
        State = eDiceState.Idle;
    }

    protected void Start()
    {
        Player.Instance.AddOnMoved((room) =>
            {

            });

        ChangeDice();
    }

    protected void Update()
    {
        float dt = Time.deltaTime;
        if (State == eDiceState.Press)
        {
            // power bar effect
            barPower.value += (direction ? -3f : 3f) * dt;

            // update power bar transform
            Vector2 pos = rtmPower.anchoredPosition;
            // Below 0.5 the marker's x runs from posPower[0] to posPower[1] and its y follows
            // sin(value·π); above 0.5, x runs on to posPower[2] and y eases to posPower[2].y. At
            // 0.25, x is halfway to posPower[1].x and y is about 71% of the way to posPower[1].y;
            // both halves meet at posPower[1] at 0.5.
            if (barPower.value < 0.5f)
            {
                pos.x = Mathf.Lerp(posPower[0].x, posPower[1].x, barPower.value * 2f);
                pos.y = Mathf.Lerp(posPower[0].y, posPower[1].y, Mathf.Sin(barPower.value * Mathf.PI));
            }
            else
            {
                pos.x = Mathf.Lerp(posPower[1].x, posPower[2].x, (barPower.value - 0.5f) * 2f);
                pos.y = Mathf.Lerp(posPower[2].y, posPower[1].y, Mathf.Sin((0.5f - (barPower.value - 0.5f)) * Mathf.PI));
            }
            rtmPower.anchoredPosition = pos;

            Vector3 euler = rtmPower.eulerAngles;
            euler.z = Mathf.Lerp(anglePower[0], anglePower[1], barPower.value);
            rtmPower.eulerAngles = euler;

            if (barPower.value == 1f || barPower.value == 0f)
            {
                direction = !direction;
            }
        }
        else if (State == eDiceState.Roll)
        {
            // dice has come to rest
            if (bodyDice.IsSleeping())
            {
                // Only consecutive sleeping frames count, because any wake-up resets the timer
                // below, so a die that pauses mid-bounce is not read.
                sleeping += Time.deltaTime;
                if (sleeping > DiceSleepDelay)
                {
                    // Result is set before the raycast, so a miss still ends the roll, just with
                    // no callback.
                    State = eDiceState.Result;

                    // read the face the dice landed on
                    RaycastHit hit;
                    Vector3 pos = tmDice.position;
                    // The ray starts at z = -10 in line with the die and hits only the Dice layer.
                    // Each face collider must be named by its number for int.Parse, and the clip
                    // name pads that number to two digits, so 3 gives voice_dice_03 or
                    // voice_dice_en_03.
                    pos.z = -10f;

                    if (Physics.Raycast(pos, tmDice.position - pos, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Dice")) && onDice != null)
                    {
                        int dice = int.Parse(hit.collider.name);
                        SoundManager.Instance.Play(string.Format(GoogleDocsLocalization.Instance.IsKorean ? "voice_dice_{0:00}" : "voice_dice_en_{0:00}", dice));

                        if (onDice != null)
                        {
                            onDice(dice);
                        }
                    }
                }
            }
            else
            {
                sleeping = 0f;
            }
        }
    }

    #region COMMAND

    public void OnBtnRollPress()
    {
        if (State != eDiceState.Idle) return;

        if (UserData.Current.Rolls == 0)
        {
            ShowNotEnoughRolls();
            return;
        }
        UserData.Current.Rolls--;

        State = eDiceState.Press;
        direction = Random.value > 0.5f;
    }

    public static void ShowNotEnoughRolls()
    {
        UIMessage.Instance.Show(
            GoogleDocsLocalization.Instance.Get("not_enough_rolls"),
            GoogleDocsLocalization.Instance.Format("not_enough_rolls_time",
                TimeManager.ToString(UserData.Current.RollsInterval - TimeManager.CurrentTime + UserData.Current.RollsTime, TimeManager.TimeFormat.MS)));
        ShopPopup.Instance.Show(ShopData.eType.Rolls);
    }

    public void OnBtnRollRelease()
    {
        if (State != eDiceState.Press) return;

        tmDice.localPosition = dicePosition;
        // At power 0.5 the launch velocity is (-10,14,10) + (-1,1,0) = (-11,15,10), and each spin
        // axis is random within ±180.
        bodyDice.velocity = DiceInitialVelocity + DiceAddVelocity * barPower.value;
        bodyDice.angularVelocity = new Vector3(Random.Range(-180f, 180f), Random.Range(-180f, 180f), Random.Range(-180f, 180f));
        State = eDiceState.Roll;

        SoundManager.Instance.Play("dice_roll_up");
    }

    public void SetOnDice(DiceHandler callback)
    {
        onDice = callback;
    }

    public void Roll()
    {
        tmDice.localPosition = dicePosition;
        bodyDice.velocity = DiceInitialVelocity + DiceAddVelocity * Random.value;
        bodyDice.angularVelocity = new Vector3(Random.Range(-180f, 180f), Random.Range(-180f, 180f), Random.Range(-180f, 180f));
        State = eDiceState.Roll;
    }

    public void ShowDice()
    {
        // Only a finished roll can be dismissed, so a press or throw in progress is never cut
        // short here.
        if (State != eDiceState.Result)
            return;

        if (TutorialPopup.Instance.IsTutorial)
        {
            TutorialPopup.Instance.WakeUp();
        }

        State = eDiceState.Idle;
        btnRoll.interactable = true;
        tmDice.localPosition = dicePosition * -1f;
    }

    public void HideDice()
    {
        State = eDiceState.Idle;
        btnRoll.interactable = false;
    }

    #endregion COMMAND

    public void ChangeDice()
    {
        // The dice upgrade level indexes matDice directly, so the array needs a material for each
        // reachable level.
        renderer.material = matDice[UserData.Current.UpgradeLevel[UserData.UPGRADE_DICE]];
    }
}
