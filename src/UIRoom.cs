/*
 * Displays one board room. Setting Type picks a sprite set by the tens digit and an icon by the
 * ones digit, and computes Value and its label from the league and the player upgrade level. Turn
 * slides the room image in or out with a fade, and Pass plays a step sound and a brief downward
 * dip.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIRoom : MonoBehaviour
{
    private const float Y_START = -3f;
    private const float Y_END = -9f;

    protected Transform tm;
    protected int index = -1;
    protected int type = -1;

    public Image imgRoom;
    public Image imgIcon;
    public Text txtValue;

    private RectTransform rtmRoom;
    private CanvasGroup groupRoom;

    public float Value { get; private set; }

    public int Index
    {
        get
        {
            return index;
        }
        set
        {
            index = value;
        }
    }

    public int Type
    {
        get
        {
            return type;
        }
        set
        {
            // Room 0 is always forced to type 0, so Index must be set before Type. Type 0 and
            // unlisted tens digits leave the sprites, text and Value as they were, and types in
            // the 40s and 50s also leave Value unchanged.
            type = index == 0 ? 0 : value;
            switch (type / 10)
            {
                case 0:
                    break;
                case 1:
                    imgRoom.sprite = RoomManager.Instance.texWhite[0];
                    imgIcon.sprite = RoomManager.Instance.texWhite[type % 10];
                    // Example: type 13 at league 1 with player upgrade 2 gives 3 × 100 × 10 × 2 =
                    // 6000, shown as +$6,000.
                    Value = (type % 10) * 100 * Mathf.Pow(10, UserData.Current.League) * (1f + UserData.Current.UpgradeLevel[UserData.UPGRADE_PLAYER] * 0.5f);
                    txtValue.text = string.Format("+${0:N0}", Value);
                    break;
                case 2:
                    imgRoom.sprite = RoomManager.Instance.texGold[0];
                    imgIcon.sprite = RoomManager.Instance.texGold[type % 10];
                    // Type 22 with no upgrade gives (2 + 1) × 0.01 = 0.03, shown as +3%.
                    Value = (type % 10 + 1) * 0.01f * (1f + UserData.Current.UpgradeLevel[UserData.UPGRADE_PLAYER] * 0.5f);
                    txtValue.text = string.Format("+{0:N0}%", Value * 100);
                    break;
                case 3:
                    imgRoom.sprite = RoomManager.Instance.texBlack[0];
                    imgIcon.sprite = RoomManager.Instance.texBlack[type % 10];
                    // Penalties ignore the player upgrade: type 15 at league 0 gives 500, shown as
                    // -$500.
                    Value = (type % 10) * 100 * Mathf.Pow(10, UserData.Current.League);
                    txtValue.text = string.Format("-${0:N0}", Value);
                    break;
                case 4:
                    imgRoom.sprite = RoomManager.Instance.texGreen[0];
                    imgIcon.sprite = RoomManager.Instance.texGreen[type % 10];
                    txtValue.text = "+1 Roll";
                    break;
                case 5:
                    imgRoom.sprite = RoomManager.Instance.texViolet[0];
                    imgIcon.sprite = RoomManager.Instance.texViolet[type % 10];
                    txtValue.text = "Battle";
                    break;
                default:
                    break;
            }
        }
    }

    protected void Awake()
    {
        tm = transform;
        rtmRoom = imgRoom.rectTransform;
        // imgRoom must carry a CanvasGroup, because both animations fade through it.
        groupRoom = imgRoom.GetComponent<CanvasGroup>();
    }

    public void Turn(bool front)
    {
        StartCoroutine(TurnAnimation(front));
    }

    protected IEnumerator TurnAnimation(bool front)
    {
        float time = 0f;
        float duration = 0.25f;

        float start = front ? Y_END : Y_START;
        float end = front ? Y_START : Y_END;

        Vector2 pos = rtmRoom.anchoredPosition;
        pos.y = start;
        rtmRoom.anchoredPosition = pos;

        groupRoom.alpha = front ? 0f : 1f;

        while (time < duration)
        {
            yield return new WaitForEndOfFrame();
            // t is taken before time advances, so it lags by a frame and never reaches 1 inside
            // the loop; the lines after the loop set the final alpha and height.
            float t = time / duration;
            time += Time.deltaTime;

            groupRoom.alpha = front ? t : 1f - t;
            pos.y = Mathf.Lerp(start, end, t);
            rtmRoom.anchoredPosition = pos;
        }

        groupRoom.alpha = front ? 1f : 0f;
        pos.y = end;
        rtmRoom.anchoredPosition = pos;
    }

    public void Pass()
    {
        SoundManager.Instance.Play("step");
        StartCoroutine(PassAnimation());
    }

    protected IEnumerator PassAnimation()
    {
        float time = 0f;
        float duration = 0.25f;

        Vector2 pos = rtmRoom.anchoredPosition;

        while (time < duration)
        {
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;

            // The sine goes from 0 to 1 and back to 0, so the room dips from -3 to -9 at the
            // midpoint and returns, then snaps exactly to Y_START.
            pos.y = Y_START + (Y_END - Y_START) * Mathf.Sin((time / duration) * Mathf.PI);
            rtmRoom.anchoredPosition = pos;
        }

        pos.y = Y_START;
        rtmRoom.anchoredPosition = pos;
    }
}
