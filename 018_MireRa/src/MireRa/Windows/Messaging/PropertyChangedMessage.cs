using System.Runtime.CompilerServices;

namespace MireRa.Windows.Messaging {
    public static class PropertyChangedMessage {
        /// <summary>
        /// The field is assigned before the message is built, so OldValue and NewValue are both
        /// newValue; for example, a field of 1 set to 2 gives old 2 and new 2.
        /// </summary>
        public static PropertyChangedMessage<T> Create<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null) {
            field = newValue;
            return new PropertyChangedMessage<T>(field, newValue, propertyName);
        }
        public static PropertyChangedMessage<T> Create<T>(object sender, ref T field, T newValue, [CallerMemberName] string propertyName = null) {
            field = newValue;
            return new PropertyChangedMessage<T>(sender, field, newValue, propertyName);
        }
    }
}
