/*
 * Message describing a property change through its old value, new value and property name, with an
 * optional sender; all values are set only by the constructors.
 */
namespace MireRa.Windows.Messaging {
    public sealed class PropertyChangedMessage<T> : Message {
        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
        public string PropertyName { get; private set; }
        public PropertyChangedMessage(T oldValue, T newValue, string propertyName) {
            OldValue = oldValue;
            NewValue = newValue;
            PropertyName = propertyName;
        }
        public PropertyChangedMessage(object sender, T oldValue, T newValue, string propertyName) : base(sender) {
            OldValue = oldValue;
            NewValue = newValue;
            PropertyName = propertyName;
        }
    }
}
