/*
 * Message with typed content that also carries a notification string; both constructors forward
 * the content, and the sender when given, to the base message.
 */
namespace MireRa.Windows.Messaging {
    public class NotificationMessage<T> : Message<T> {
        public string Notification { get; private set; }
        public NotificationMessage(T content, string notification) : base(content) {
            Notification = notification;
        }
        public NotificationMessage(object sender, T content, string notification) : base(sender, content) {
            Notification = notification;
        }
    }
}
