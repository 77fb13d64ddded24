/*
 * Models a group of students with the same shape as the class model, filled from the groupId,
 * groupName and studentList keys. Setters ignore unchanged values and otherwise raise notification
 * both by name and by expression. The id, name and list setters also raise the explicit
 * IGroupClass member names, so interface-based bindings refresh. The IGroupClass members forward
 * to GroupId, GroupName and StudentList, so code can treat a group and a class alike.
 */
using System.Collections.ObjectModel;
using System.Linq;
using MireRa.CommonUtils;
using MireRa.Interface;
using Newtonsoft.Json;

namespace MireRa.Models
{
    /// <summary>
    /// 组信息类
    /// </summary>
    [System.Serializable]
    public class Group : NotifyBase, IGroup, IGroupClass
    {
        #region 组ID
        private string _GroupId;
        /// <summary>
        /// 组ID
        /// </summary>
        [JsonProperty("groupId")]
        public string GroupId
        {
            get
            {
                return _GroupId;
            }
            set
            {
                if (value != _GroupId)
                {
                    _GroupId = value;
                    // This refreshes bindings made through IGroupClass.Id, which reads GroupId.
                    RaisePropertyChanged("MireRa.Interface.IGroupClass.Id");
                    RaisePropertyChanged("GroupId");
                    this.RaisePropertyChanged(r => r.GroupId);
                }
            }
        }
        #endregion

        #region 组名称
        private string _GroupName;
        /// <summary>
        /// 组名
        /// </summary>
        [JsonProperty("groupName")]
        public string GroupName
        {
            get { return _GroupName; }
            set
            {
                if (_GroupName == value) return;
                _GroupName = value;
                RaisePropertyChanged("MireRa.Interface.IGroupClass.Name");
                RaisePropertyChanged("GroupName");
                this.RaisePropertyChanged(r => r.GroupName);
            }
        }
        #endregion

        #region 组学生人数
        /// <summary>
        /// 组学生人数
        /// </summary>
        public int Count
        {
            get
            {
                // Count is read live from the list, but it is announced only when StudentList is
                // replaced, not when items change.
                return StudentList.Count;
            }
        }
        #endregion

        #region 组学生列表
        private ObservableCollection<Student> _StudentList;
        /// <summary>
        /// 组学生列表
        /// </summary>
        [JsonProperty("studentList")]
        public ObservableCollection<Student> StudentList
        {
            get
            {
                // Lazy creation means the getter never returns null. After null is assigned, the
                // next read silently builds an empty collection.
                if (_StudentList == null) _StudentList = new ObservableCollection<Student>();
                return _StudentList;
            }
            set
            {
                if (value == _StudentList) return;
                _StudentList = value;
                // Count depends on the list, so replacing the list announces it as well.
                RaisePropertyChanged("Count");
                RaisePropertyChanged("MireRa.Interface.IGroupClass.StudentList");
                RaisePropertyChanged("StudentList");
                this.RaisePropertyChanged(r => r.StudentList);
            }
        }
        #endregion

        #region Private Method
        //显式实现
        /// <summary>
        /// 组ID
        /// </summary>
        string IGroupClass.Id
        {
            get { return GroupId; }
        }
        /// <summary>
        /// 组名
        /// </summary>
        string IGroupClass.Name
        {
            get { return GroupName; }
            set
            {
                // The comparison is ordinal, so a change in letter case alone still updates
                // GroupName. GroupName's setter has already raised the interface name, so this
                // raises it again.
                if (string.Equals(((IGroupClass)this).Name, value, System.StringComparison.Ordinal)) { return; }
                GroupName = value;
                RaisePropertyChanged("MireRa.Interface.IGroupClass.Name");
            }
        }
        /// <summary>
        /// 组学生列表
        /// </summary>
        System.Collections.Generic.IEnumerable<IStudent> IGroupClass.StudentList
        {
            // Null entries are dropped, and the sequence reflects the collection's current content
            // each time it is enumerated.
            get { return StudentList.OfType<IStudent>(); }
        }
        #endregion
    }
}
