using System.Collections.ObjectModel;

namespace MireRa.CommonUtils.ViewModel
{
    /// <summary>
    /// Base of a view-model that shows a set of objects of type T (exercises, papers).
    /// </summary>
    public class ObjectSetViewModel<T> : NotifyBase
    {
        private readonly ObservableCollection<T> currentObjectList = new ObservableCollection<T>();

        /// <summary>
        /// The objects shown now.
        /// </summary>
        public ObservableCollection<T> CurrentObjectList
        {
            get { return currentObjectList; }
        }
    }
}
