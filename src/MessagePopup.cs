using UnityEngine;
using UnityEngine.UI;

// A message with an OK button, or OK and Cancel; each button runs its handler once after closing.
public class MessagePopup : BasePopup<MessagePopup>
{
    public enum eButtonStyle
    {
        OK,
        OKCancel,
    }

    public Text txtMessage;
    public GameObject btnCancel;

    public static void Show(string message)
    {
        Show(message, eButtonStyle.OK, null, null);
    }

    public static void Show(string message, EventHandler onOK)
    {
        Show(message, eButtonStyle.OK, onOK, null);
    }

    public static void Show(string message, eButtonStyle style, EventHandler onOK, EventHandler onCancel)
    {
        MessagePopup popup = Instance;
        popup.txtMessage.text = message;
        popup.btnCancel.SetActive(style == eButtonStyle.OKCancel);
        popup.OnOK += onOK;
        popup.OnCancel += onCancel;
        popup.Show();
    }
}
