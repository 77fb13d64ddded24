/*
 * Message carrying a typed payload, with or without a recorded sender.
 */
namespace MireRa.Windows.Messaging;

public class Message<T> : Message
{
    public T Content { get; private set; }
    public Message(T content)
    {
        Content = content;
    }
    public Message(object sender, T content) : base(sender)
    {
        Content = content;
    }
}
