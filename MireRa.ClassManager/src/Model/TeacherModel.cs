/*
 * Holds a teacher's identity, school and class list for JSON, exposes them through the IUser
 * members, and merges a newly loaded class list into the one it already holds. Opt-in
 * serialization means only members tagged JsonProperty are read or written, so HasChanged and the
 * IUser members stay in memory only. MergeFrom first folds the current classes into the incoming
 * list, then refills the same ClassCollection instance from it, so bound views get Clear and Add
 * notifications instead of a new object. Init only reaches classes already in Classs, so it has to
 * run after the list is filled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace MireRa.ClassManager.Model
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TeacherModel : MireRa.CommonUtils.NotifyBase, Interface.IUser
    {
        #region Fields
        private string _id;
        private string _name;
        private string _type;
        private string _schoolId;
        private string _schoolName;
        /// <summary>
        /// Created once and never replaced, because Classs has no setter; MergeFrom edits this
        /// instance in place.
        /// </summary>
        private ClassCollection _classs = new ClassCollection();
        private bool _cacheLoaded;
        private bool _cloudLoaded;
        /// <summary>
        /// Not serialized. It is set only by the three-argument constructor and takes precedence
        /// over Name in UserName.
        /// </summary>
        private string _loginName;
        #endregion

        public TeacherModel()
        {
        }

        public TeacherModel(string id, string name, string loginName)
        {
            _id = id;
            _name = name;
            _loginName = loginName;
        }

        #region Properties
        [JsonProperty("userid")]
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [JsonProperty("name")]
        public string Name
        {
            get { return _name; }
            set
            {
                // A null is ignored, so Name can't be cleared once set, and assigning an equal
                // value raises no change notification.
                if (value != null && !value.Equals(_name))
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }


        [JsonProperty("type")]
        public string Type
        {
            get { return _type; }
            set
            {
                if (value != null && !value.Equals(_type))
                {
                    _type = value;
                    RaisePropertyChanged("Type");
                }
            }
        }


        [JsonProperty("schoolId")]
        public string SchoolId
        {
            get { return _schoolId; }
            set
            {
                // Nulls are skipped here too, but unlike Name and Type no PropertyChanged is
                // raised for this property or SchoolName.
                if (value != null && !value.Equals(_schoolId))
                {
                    _schoolId = value;
                }
            }
        }

        [JsonProperty("schoolName")]
        public string SchoolName
        {
            get { return _schoolName; }
            set
            {
                if (value != null && !value.Equals(_schoolName))
                {
                    _schoolName = value;
                }
            }
        }


        [JsonProperty("classlist")]
        public ClassCollection Classs
        {
            get { return _classs; }
        }

        [JsonProperty("cacheLoaded")]
        public bool CacheLoaded
        {
            get { return _cacheLoaded; }
            set
            {
                // A plain flag with no notification; the comparison only skips writing a value
                // that is already there.
                if (!value.Equals(_cacheLoaded))
                {
                    _cacheLoaded = value;
                }
            }
        }

        [JsonProperty("cloudLoaded")]
        public bool CloudLoaded
        {
            get { return _cloudLoaded; }
            set
            {
                if (!value.Equals(_cloudLoaded))
                {
                    _cloudLoaded = value;
                }
            }
        }
        #endregion

        #region IUser 成员
        public string UserId
        {
            get { return Id; }
        }

        public string UserName
        {
            // The login name wins when the three-argument constructor supplied one; otherwise the
            // display name is used, so new TeacherModel("1", "T", null) reports "T".
            get { return _loginName ?? Name; }
        }

        public string USessionId
        {
            get;
            set;
        }

        public string RealName
        {
            get
            {
                return Name;
            }
        }

        public string Email
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public string UserType
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public string Gender
        {
            get;
            set;
        }

        public string Status
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public string ClassId
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public string ClassName
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public byte[] ImageByte
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public string PlatformCode
        {
            get;
            set;
        }

        public string LoginPlatformCode
        {
            get;
            set;
        }
        #endregion

        private bool hasChanged;

        [JsonIgnore]
        public bool HasChanged
        {
            get { return hasChanged; }
            set { hasChanged = value; }
        }

        public void Init()
        {
            foreach (ClassModel item in Classs)
            {
                item.InitGroup();
            }
        }

        /// <summary>
        /// The incoming list is changed as well, since local classes from the current data are
        /// appended to it. For example, current [A (Cloud), B (Local)] and incoming [A2, C] with
        /// A2.Id == A.Id leave Classs as [A2 merged with A, C, B].
        /// </summary>
        public void MergeFrom(IList<ClassModel> classes)
        {
            // 将当前数据的学生加入到classes中
            CopyClasses(Classs, classes);

            // 重置班级数据
            Classs.Clear();

            // 班级信息
            foreach (var item in classes)
            {
                Classs.Add(item);
            }
        }

        private static void CopyClasses(IList<ClassModel> fromClass, IList<ClassModel> toClass)
        {
            foreach (var fc in fromClass)
            {
                // A cloud class is merged into the incoming class with the same Id and simply
                // dropped when none matches. A local class is appended unchanged, and any other
                // source throws NotSupportedException, which happens before Classs is cleared.
                switch (fc.Source)
                {
                    case StoreSource.Cloud:
                        {
                            var toc = toClass.FirstOrDefault(item => item.Id == fc.Id);
                            if (toc != null)
                            {
                                toc.MergeFrom(fc);
                            }
                        }
                        break;
                    case StoreSource.Local:
                        toClass.Add(fc);
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }
        }
    }

    public class ClassCollection : ObservableCollection<ClassModel>
    {
        /// <summary>
        /// Removes the first class whose Id equals classId, and does nothing for an unknown Id; the
        /// inner call binds to the ClassModel overload, not back to this method.
        /// </summary>
        public void Remove(string classId)
        {
            ClassModel model = this.FirstOrDefault<ClassModel>(item => item.Id == classId);
            if (model != null)
            {
                this.Remove(model);
            }
        }
    }

}
