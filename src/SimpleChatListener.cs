// Stand-in for the chat service, which can't be had here: a message sent comes back to the same chat
// panel under the player's chat name.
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
