/*
 * Models a student as a bindable object. The id is read from the JSON key personid and the name
 * from name, while the class fields, check state and gender have no explicit key. Setters skip
 * unchanged values before raising change notification.
 */
using MireRa.CommonUtils;
using MireRa.CommonUtils.Trees;
using MireRa.Interface;
using Newtonsoft.Json;
namespace MireRa.Models
{
    /// <summary>
    /// 学生信息类
    /// </summary>
    [System.Serializable]
    public class Student : NotifyBase, ICheck, IStudent
    {
        #region 学生ID
        private string _UserId;
        /// <summary>
        /// 用户ID
        /// </summary>
        [JsonProperty("personid")]
        public string UserId
        {
            get
            {
                return _UserId;
            }
            set
            {
                // Identical strings, including two nulls, cause no notification.
                if (value != _UserId)
                {
                    _UserId = value;
                    RaisePropertyChanged("UserId");
                    this.RaisePropertyChanged(r => r.UserId);
                }
            }
        }
        #endregion
        #region 真实姓名
        private string _RealName;
        /// <summary>
        /// 真实姓名
        /// </summary>
        [JsonProperty("name")]
        public string RealName
        {
            get { return _RealName; }
            set
            {
                if (_RealName == value) return;
                _RealName = value;
                RaisePropertyChanged("RealName");
                this.RaisePropertyChanged(r => r.RealName);
            }
        }
        #endregion
        #region 所在班级ID
        /// <summary>
        /// ClassId has no JSON key, and it raises notification only by string name, not through the
        /// expression overload.
        /// </summary>
        private string _ClassId;
        /// <summary>
        /// 所在班级ID
        /// </summary>
        public string ClassId
        {
            get
            {
                return _ClassId;
            }
            set
            {
                // Ordinal comparison treats a difference in letter case as a change.
                if (string.Equals(_ClassId, value, System.StringComparison.Ordinal)) { return; }
                _ClassId = value;
                RaisePropertyChanged("ClassId");
            }
        }
        #endregion
        #region 班级名称
        private string _ClassName;
        /// <summary>
        /// 班级名称
        /// </summary>
        public string ClassName
        {
            get
            {
                return _ClassName;
            }
            set
            {
                if (string.Equals(_ClassName, value, System.StringComparison.Ordinal)) { return; }
                _ClassName = value;
                RaisePropertyChanged("ClassName");
            }
        }
        #endregion
        #region 被选中状态
        /// <summary>
        /// The check state is a nullable bool that starts as false rather than null. Null is a
        /// valid third value.
        /// </summary>
        private bool? _IsChecked = false;
        /// <summary>
        /// 被选中状态
        /// </summary>
        public bool? IsChecked
        {
            get { return _IsChecked; }
            set
            {
                // Comparing nullable bools makes null-to-false count as a change, while
                // null-to-null does not.
                if (_IsChecked == value) return;
                _IsChecked = value;
                RaisePropertyChanged("IsChecked");
                this.RaisePropertyChanged(r => r.IsChecked);
            }
        }
        #endregion
        #region 性别
        /// <summary>
        /// 性别
        /// </summary>
        public string Gender { get; set; }
        #endregion
    }
}
