/*
 * Edits a class's groups on a working copy. The constructor copies each existing group's Id and
 * Name into new GroupModel objects, and the chosen count, from 1 to 15, grows or shrinks that
 * copy. Save replaces the class's groups with the copy, gives each group a new Id, deals the
 * students across the groups in list order, and then reports true through ResultNotice.
 * CancelCommand reports false and leaves the class untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MireRa.ClassManager.Model;
using System.Collections.ObjectModel;
using MireRa.CommonUtils;
using MireRa.ClassManager.CommonUtils;
using Utils = MireRa.ClassManager.CommonUtils.Utils;

namespace MireRa.ClassManager.ViewModel
{
    /// <summary>
    /// 组设置
    /// </summary>
    public class GroupsViewModel : ViewModelBaseCore<GroupsViewModel>
    {
        public event EventHandler<NotificationEventArgs<bool>> ResultNotice;

        /// <summary>
        /// The class being edited; Save rewrites its groups and its students' group assignments.
        /// </summary>
        public ClassModel classModel;

        ObservableCollection<GroupModel> _groups;

        /// <summary>
        /// Throws on null. NewGroupCount is set last because CreateGroups reads classModel. With no
        /// existing groups this creates one group named 第1组; with n groups it resizes to n, which
        /// changes nothing.
        /// </summary>
        internal GroupsViewModel(ClassModel classModel)
        {
            if (classModel == null)
                throw new ArgumentNullException("classModel");

            this.Groups = new GroupCollection();

            foreach (GroupModel group in classModel.Groups)
            {
                GroupModel model = new GroupModel();
                CopyValues(group, model);
                Groups.Add(model);
            }

            this.classModel = classModel;

            GroupCounts.Clear();
            for (int i = 1; i <= 15; i++)
            {
                GroupCounts.Add(i);
            }
            NewGroupCount = System.Math.Max(Groups.Count, 1);
        }
        private ObservableCollection<int> _groupCounts = new ObservableCollection<int>();

        /// <summary>
        /// 组的集合
        /// </summary>
        public ObservableCollection<GroupModel> Groups
        {
            get
            {
                return _groups;
            }
            set
            {
                _groups = value;
                RaisePropertyChanged("Groups");
            }
        }

        /// <summary>
        /// 可选组数的集合
        /// </summary>
        public ObservableCollection<int> GroupCounts
        {
            get
            {
                return _groupCounts;
            }
            set
            {
                _groupCounts = value;
                RaisePropertyChanged("GroupCounts");
            }
        }

        /// <summary>
        /// Not stored: reading gives the size of the working copy, and writing resizes it through
        /// CreateGroups.
        /// </summary>
        public int NewGroupCount
        {
            get
            {
                return Groups.Count;
            }
            set
            {
                CreateGroups(value);
                RaisePropertyChanged("NewGroupCount");
            }
        }

        #region private funs
        private void CopyValues(GroupModel source, GroupModel dest)
        {
            dest.Id = source.Id;
            dest.Name = source.Name;
        }

        /// <summary>
        /// Growing reuses the class's group at the same index as a copy, not the same object, and
        /// names any further ones 第N by 1-based position. A class with 2 groups grown to 4 gets
        /// copies of both plus 第3组 and 第4组. Shrinking removes from the end, and a count of 0 or
        /// less empties the copy.
        /// </summary>
        public void CreateGroups(int groupCount)
        {
            if (groupCount > NewGroupCount)
            {
                for (int i = NewGroupCount; i < groupCount; i++)
                {
                    GroupModel groupModel;
                    if (i < classModel.Groups.Count)
                    {
                        groupModel = new GroupModel();
                        CopyValues(classModel.Groups[i], groupModel);
                    }
                    else
                    {
                        groupModel = new GroupModel() { Name = string.Format("第{0}组", (i + 1).ToString()) };
                    }

                    Groups.Add(groupModel);
                }
            }
            else
            {
                for (int i = NewGroupCount - 1; i >= groupCount; i--)
                {
                    Groups.RemoveAt(i);
                }
            }
        }

        public void Save()
        {
            AverageSave();
            Notify<bool>(ResultNotice, new NotificationEventArgs<bool>(string.Empty, true));
        }

        private void AverageSave()
        {
            //先移除所有组
            classModel.Groups.Clear();

            if (Groups.Count > 0)
            {
                foreach (GroupModel group in Groups)
                {
                    // Every group gets a fresh Id, including those copied from existing groups, so
                    // earlier group Ids are not kept.
                    group.Id = Utils.GenerateId();
                    classModel.Groups.Add(group);
                }

                if (classModel.Students.Count > 0 && Groups.Count > 0)
                {
                    // Students are dealt in blocks of avg. Integer division makes 10 students in 3
                    // groups give avg 3, and with fewer students than groups avg is 1, so the
                    // later groups get nobody.
                    int avg = Math.Max(1, classModel.Students.Count / Groups.Count);
                    GroupModel groupModel = null;
                    for (int i = 0; i < classModel.Students.Count; i++)
                    {
                        if (i % avg == 0)
                        {
                            // The cap sends the leftovers to the last group: with avg 3 and 3
                            // groups, index 9 gives 9 / 3 = 3, capped to 2, so the last group ends
                            // up with 4 students.
                            int groupIndex = Math.Min(i / avg, classModel.Groups.Count - 1);
                            groupModel = classModel.Groups[groupIndex];
                        }
                        if (groupModel == null)
                            throw new NotSupportedException();
                        StudentModel stModel = classModel.Students[i];
                        stModel.Group = groupModel;
                        stModel.Group.Students.Add(stModel);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike AverageSave, this keeps existing Ids and copies edited names back onto the
        /// class's own group objects, while groups without an Id get a new one. Students whose
        /// group no longer exists lose it, and the rest are pointed at the class's current object
        /// for that Id; students without a group stay without one.
        /// </summary>
        private void AppendSave()
        {
            List<GroupModel> freshGroups = new List<GroupModel>();
            foreach (GroupModel group in Groups)
            {
                GroupModel freshGroup;
                if (string.IsNullOrEmpty(group.Id))
                {
                    group.Id = Utils.GenerateId();
                    freshGroup = group;
                }
                else
                {
                    freshGroup = classModel.Groups.FindById(group.Id);
                    CopyValues(group, freshGroup);
                }
                freshGroups.Add(freshGroup);
            }
            classModel.Groups.Clear();
            foreach (GroupModel group in freshGroups)
            {
                classModel.Groups.Add(group);
            }

            //学生组信息设置
            foreach (StudentModel st in classModel.Students)
            {
                if (st.Group != null)
                {
                    GroupModel groupModel = classModel.Groups.FindById(st.Group.Id);
                    if (groupModel == null)
                    {
                        st.Group = null;
                    }
                    else
                    {
                        st.Group = groupModel;
                    }
                }
            }
        }

        #endregion

        #region command
        /// <summary>
        /// 确定保存并返回
        /// </summary>
        public DelegateCommand ConfirmSaveCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    Save();
                });
            }
        }

        /// <summary>
        /// 取消保存并返回
        /// </summary>
        public DelegateCommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    //送出关闭消息
                    Notify<bool>(ResultNotice, new NotificationEventArgs<bool>(string.Empty, false));
                });
            }
        }
        #endregion
    }
}
