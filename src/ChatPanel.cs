/*
 * Runs a chat panel that shows received messages as colored rich text, sends typed messages
 * through SimpleChatListener and lets the player set a nickname. Awake clears the log and hides
 * the panel, and Show resets the scrollbar position before the panel appears.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatPanel : SSingleton<ChatPanel>
{
    public bool Visible { get; private set; }

    public Text txtChat;
    public Scrollbar scrollbar;

    public InputField inputMessage;
    public InputField inputNickname;

    private RectTransform rtm;

    void Awake()
    {
        _instance = this;

        rtm = transform as RectTransform;
        rtm.anchoredPosition = new Vector2(0f, rtm.anchoredPosition.y);

        txtChat.text = string.Empty;
        Hide();
    }

    public void OnChatSubmit(string chat)
    {
        Submit();
    }

    public void OnNicknameSubmit(string nickname)
    {
        nickname = nickname.Trim();

        // A trimmed name needs at least 2 characters and is cut to 8; e.g. "abcdefghij" becomes
        // "abcdefgh". Shorter input is ignored.
        if (nickname.Length > 1)
        {
            if (nickname.Length > 8)
                UserData.Current.Name = nickname.Substring(0, 8);
            else
                UserData.Current.Name = nickname;

            SimpleChatListener.Instance.ChangeName();
        }
    }

    public void MessageRichText(string sender, string message)
    {
        // The old log comes first, so each new message is added as the last line, with the sender
        // in cyan.
        txtChat.text = string.Format("{2}<color=#66ffff>{0}: </color> {1}\n", sender, message, txtChat.text);
    }


    private void ScrollToBottom()
    {
        scrollbar.value = 0;
    }

    private void Submit()
    {
        // Empty input is not sent; the field is cleared only after sending.
        if (inputMessage.text.Length > 0)
        {
            SimpleChatListener.Instance.Send(inputMessage.text);
            inputMessage.text = string.Empty;

            ScrollToBottom();
        }
    }

    public void Show()
    {
        Visible = true;
        ScrollToBottom();
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        Visible = false;
        gameObject.SetActive(false);
    }
}
