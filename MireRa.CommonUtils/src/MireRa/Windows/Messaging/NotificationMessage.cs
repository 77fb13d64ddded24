/*
 * Message carrying a notification string, with an optional sender passed to the base message.
 */
namespace MireRa.Windows.Messaging;

public sealed class NotificationMessage : Message
{
    public string Notification { get; private set; }
    public NotificationMessage(string notification)
    {
        Notification = notification;
    }
    public NotificationMessage(object sender, string notification) : base(sender)
    {
        Notification = notification;
    }
}
