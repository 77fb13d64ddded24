/*
 * Helpers that store a new value into a backing field by reference and return a change message,
 * naming the calling member by default; e.g. field 3 and newValue 5 leave the field at 5 and give
 * OldValue 3, NewValue 5.
 */
using System.Runtime.CompilerServices;

namespace MireRa.Windows.Messaging {
    public static class PropertyChangedMessage {
        public static PropertyChangedMessage<T> Create<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null) {
            var oldValue = field;
            field = newValue;
            return new PropertyChangedMessage<T>(oldValue, newValue, propertyName);
        }
        public static PropertyChangedMessage<T> Create<T>(object sender, ref T field, T newValue, [CallerMemberName] string propertyName = null) {
            var oldValue = field;
            field = newValue;
            return new PropertyChangedMessage<T>(sender, oldValue, newValue, propertyName);
        }
    }
}
