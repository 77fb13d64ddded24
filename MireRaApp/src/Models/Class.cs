/*
 * Models a class of students as a bindable object that Newtonsoft.Json fills from the classId,
 * className and studentList keys. Every setter skips the update when the value is unchanged.
 * Otherwise it raises change notification twice, once by string name and once through the
 * expression overload. The id, name and list setters also raise the explicit IGroupClass member
 * names, so bindings made through the interface refresh too. The IGroupClass members only forward
 * to ClassId, ClassName and StudentList, so the class and its interface view always hold the same
 * data.
 */
using System.Collections.ObjectModel;
using System.Linq;
using MireRa.CommonUtils;
using MireRa.Interface;
using Newtonsoft.Json;
namespace MireRa.Models
{
    /// <summary>
    /// 班级信息类
    /// </summary>
    [System.Serializable]
    public class Class : NotifyBase, IClass, IGroupClass
    {
        /// <summary>
        /// Expand has no JSON key; it only holds UI state and is changed by callers.
        /// </summary>
        private bool expand;
        public bool Expand
        {
            get
            {
                return expand;
            }
            set
            {
                if (expand == value) { return; }
                expand = value;
                RaisePropertyChanged("Expand");
                this.RaisePropertyChanged(r => r.Expand);
            }
        }
        #region 班级ID
        private string _ClassId;
        /// <summary>
        /// 班级ID
        /// </summary>
        [JsonProperty("classId")]
        public string ClassId
        {
            get
            {
                return _ClassId;
            }
            set
            {
                if (value != _ClassId)
                {
                    _ClassId = value;
                    // This raises the explicit interface name so bindings made through
                    // IGroupClass.Id also refresh when ClassId changes.
                    RaisePropertyChanged("MireRa.Interface.IGroupClass.Id");
                    RaisePropertyChanged("ClassId");
                    this.RaisePropertyChanged(r => r.ClassId);
                }
            }
        }
        #endregion
        #region 班级名称
        private string _ClassName;
        /// <summary>
        /// 班级名称
        /// </summary>
        [JsonProperty("className")]
        public string ClassName
        {
            get { return _ClassName; }
            set
            {
                if (_ClassName == value) return;
                _ClassName = value;
                RaisePropertyChanged("MireRa.Interface.IGroupClass.Name");
                RaisePropertyChanged("ClassName");
                this.RaisePropertyChanged(r => r.ClassName);
            }
        }
        #endregion
        #region 班级学生人数
        /// <summary>
        /// 班级学生人数
        /// </summary>
        public int Count
        {
            // Count is read live from StudentList. It is announced only when the whole list is
            // replaced, not when students are added to or removed from the current collection.
            get
            {
                return StudentList.Count;
            }
        }
        #endregion
        #region 班级学生列表
        private ObservableCollection<Student> _StudentList;
        /// <summary>
        /// 班级学生列表
        /// </summary>
        [JsonProperty("studentList")]
        public ObservableCollection<Student> StudentList
        {
            get
            {
                // Lazy creation means the getter never returns null. If null is assigned, the next
                // read builds a fresh empty collection without raising any notification.
                if (_StudentList == null) _StudentList = new ObservableCollection<Student>();
                return _StudentList;
            }
            set
            {
                if (value == _StudentList) return;
                _StudentList = value;
                // Count is derived from the list, so replacing the list must also announce Count.
                RaisePropertyChanged("Count");
                RaisePropertyChanged("MireRa.Interface.IGroupClass.StudentList");
                RaisePropertyChanged("StudentList");
                this.RaisePropertyChanged(r => r.StudentList);
            }
        }
        #endregion
        #region 是否被选中
        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked == value)
                    return;

                _isChecked = value;
                RaisePropertyChanged("IsChecked");
                this.RaisePropertyChanged(r => r.IsChecked);
            }
        }
        #endregion
        #region Private Method
        //显式实现
        /// <summary>
        /// 班级ID
        /// </summary>
        string IGroupClass.Id
        {
            // The interface id is read-only and always mirrors ClassId.
            get { return ClassId; }
        }
        /// <summary>
        /// 班级名字
        /// </summary>
        string IGroupClass.Name
        {
            get { return ClassName; }
            set
            {
                // Ordinal comparison means a change in letter case counts as a new name.
                // ClassName's own setter already raises the interface name, so this path raises it
                // a second time.
                if (string.Equals(((IGroupClass)this).Name, value, System.StringComparison.Ordinal)) { return; }
                ClassName = value;
                RaisePropertyChanged("MireRa.Interface.IGroupClass.Name");
            }
        }
        /// <summary>
        /// 班级学生列表
        /// </summary>
        System.Collections.Generic.IEnumerable<IStudent> IGroupClass.StudentList
        {
            // OfType skips any null entries and is evaluated lazily, so each enumeration sees the
            // collection as it is at that moment.
            get { return StudentList.OfType<IStudent>(); }
        }
        #endregion
    }
}
