// The chat connection, kept on this device: a message sent comes back to the chat panel under the
// player's chat name.
public class SimpleChatListener
{
    public static readonly SimpleChatListener Instance = new SimpleChatListener();

    private string name;

    public void ChangeName()
    {
        name = UserData.Current.Name;
    }

    public void Send(string message)
    {
        if (name == null)
            ChangeName();
        ChatPanel.Instance.MessageRichText(name, message);
    }
}
