/*
 * Base for messages passed through the messenger, optionally recording who sent them.
 */
namespace MireRa.Windows.Messaging {
    public abstract class Message {
        public object Sender { get; private set; }
        public Message() {
            // Empty
        }
        public Message(object sender) {
            Sender = sender;
        }
    }
}
