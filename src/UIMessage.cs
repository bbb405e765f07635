/*
 * Shows a title and message on a canvas group that fades in over 0.2 seconds, holds for one second
 * and fades out over 0.2 seconds, while a light image keeps sliding right at 500 units per second.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIMessage : SSingleton<UIMessage>
{
    public Text txtTitle;
    public Text txtMessage;
    public CanvasGroup group;
    public RectTransform imgLight;

    private const float LIGHT_MIN = -250f;
    private const float LIGHT_MAX = 250f;
    private const float LIGHT_SPEED = 500f;

    private RectTransform rtm;
    private IEnumerator animShow;

    private float showTime;

    private void Awake()
    {
        rtm = transform as RectTransform;
        rtm.anchoredPosition = Vector2.zero;
        group.alpha = 0f;
    }

    private void Update()
    {
        Vector2 pos = imgLight.anchoredPosition;
        pos.x += Time.deltaTime * LIGHT_SPEED;
        imgLight.anchoredPosition = pos;
    }

    public void Show(string title, string message)
    {
        txtTitle.text = title;
        txtMessage.text = message;

        // animShow is non-null only while the coroutine runs. A second Show during that time just
        // swaps the text and resets the hold timer, which lengthens the display only if the hold
        // phase is still running.
        if (animShow == null)
        {
            group.alpha = 0f;
            animShow = AnimShow();
            StartCoroutine(animShow);
        }
        else
        {
            showTime = 0f;
        }
    }

    private IEnumerator AnimShow()
    {
        // The light restarts from the left edge each time a new show begins.
        imgLight.anchoredPosition = new Vector2(LIGHT_MIN, 0f);

        float time = 0f;
        float duration = 0.2f;
        while (time < duration)
        {
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
            group.alpha = time / duration;
        }
        group.alpha = 1f;

        showTime = 0f;
        duration = 1f;

        while (showTime < duration)
        {
            yield return new WaitForEndOfFrame();
            showTime += Time.deltaTime;
        }

        time = 0f;
        duration = 0.2f;
        while (time < duration)
        {
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
            group.alpha = 1f - time / duration;
        }
        group.alpha = 0f;

        animShow = null;
    }
}
