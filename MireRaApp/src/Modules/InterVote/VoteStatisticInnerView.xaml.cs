/*
 * Holds the state of a drill-down view for one answer option: its name, how many students chose
 * it, those students, a submission count and a round number. UpdateInfo fills the first three from
 * an AnswerOption, and ReturnCmd lets the view ask its owner to go back through the OnReturnClick
 * event. Each setter ignores an unchanged value and otherwise calls both OnPropertyChanged and
 * Notify with the property name.
 */
using System;
using System.Collections.ObjectModel;

namespace MireRa.Modules.InterVote
{
    public class VoteStatisticBehindViewModel : ObservableObject
    {
        private ObservableCollection<StudentModel> sourceItems = new ObservableCollection<StudentModel>();

        private string optionName = string.Empty;

        private int submitNum;

        private int studentCount;

        private int voteOrder;

        public VoteStatisticBehindViewModel()
        { }

        /// <summary>
        /// 提交次数
        /// </summary>
        public int SubmitNum
        {
            get
            {
                return this.submitNum;
            }

            set
            {
                if (this.submitNum == value)
                {
                    return;
                }

                this.submitNum = value;
                this.OnPropertyChanged("SubmitNum");
                this.Notify("SubmitNum");
            }
        }

        /// <summary>
        /// 选项名称
        /// </summary>
        public string OptionName
        {
            get
            {
                return this.optionName;
            }

            set
            {
                // Comparison is ordinal, so names differing only in case, such as "a" and "A",
                // count as a change.
                if (string.Equals(this.optionName, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.optionName = value;
                this.OnPropertyChanged("OptionName");
                this.Notify("OptionName");
            }
        }

        /// <summary>
        /// 选择该选项的人数
        /// </summary>
        public int StudentCount
        {
            get
            {
                return this.studentCount;
            }

            set
            {
                if (this.studentCount == value)
                {
                    return;
                }

                this.studentCount = value;
                this.OnPropertyChanged("StudentCount");
                this.Notify("StudentCount");
            }
        }

        /// <summary>
        /// 答题次数
        /// </summary>
        public int VoteOrder
        {
            get
            {
                return this.voteOrder;
            }

            set
            {
                if (this.voteOrder == value)
                {
                    return;
                }

                this.voteOrder = value;
                this.OnPropertyChanged("VoteOrder");
                this.Notify("VoteOrder");
            }
        }

        public ObservableCollection<StudentModel> SourceItems
        {
            get
            {
                return this.sourceItems;
            }
            set
            {
                // object.Equals compares collections by reference, so a new collection holding the
                // same students still counts as a change and is notified.
                if (object.Equals(this.sourceItems, value))
                {
                    return;
                }

                this.sourceItems = value;
                this.OnPropertyChanged("SourceItems");
                this.Notify("SourceItems");
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="item"></param>
        public void UpdateInfo(AnswerOption item)
        {
            // item and its ResultDataList must be non-null. StudentCount is the list length, e.g.
            // 5 entries gives 5, and SourceItems is a new collection copied from the list, so
            // later changes to ResultDataList do not show here; SubmitNum and VoteOrder are left
            // untouched.
            this.OptionName = item.Number;
            this.StudentCount = item.ResultDataList.Count;
            this.SourceItems = new ObservableCollection<StudentModel>(item.ResultDataList);
        }

        public event Action OnReturnClick;

        public CommonUtils.DelegateCommand ReturnCmd
        {
            get
            {
                // Each read of ReturnCmd builds a new command object; the event is read when the
                // command runs, not when it is created, so subscribers added later still receive
                // it.
                return new CommonUtils.DelegateCommand(() =>
                {
                    Action handler = this.OnReturnClick;
                    if (handler != null)
                    {
                        handler();
                    }
                });
            }
        }
    }
}
