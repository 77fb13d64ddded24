using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace System
{
    /// <summary>
    /// MVVM实体基类 - 支持绑定字段
    /// </summary>
    [Serializable]
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        /// <summary>
        /// The event's backing field is not serialized, so handlers are not carried into copies or
        /// DeepClone results.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;


        protected ObservableObject() { }


        /// <summary>
        /// CallerMemberName fills in the calling property's name when no name is passed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Lets MireRa.CommonUtils.NotifyBaseExtensions raise the event from outside.
        /// </summary>
        internal void RaisePropertyChanged(string propertyName) => OnPropertyChanged(propertyName);

        /// <summary>
        /// Raises PropertyChanged for the named property (the name the view models call it by).
        /// </summary>
        protected void Notify(string propertyName) => OnPropertyChanged(propertyName);

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The handler is read once, so one removed on another thread between check and call
            // cannot cause a null call.
            PropertyChanged?.Invoke(this, e);
        }
    }
}
