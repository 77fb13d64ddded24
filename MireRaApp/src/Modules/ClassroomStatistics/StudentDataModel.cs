using System.Collections.ObjectModel;
using MireRa.CommonUtils;

namespace MireRa.Modules.ClassroomStatistics
{
    /// <summary>
    /// Thumbnails of the lesson's class answers or tests in the statistics window.
    /// </summary>
    public class StudentDataModel : ObservableCollection<StudentDataThumbModel>
    {
    }

    /// <summary>
    /// One thumbnail: the class average of one answer or test, its caption ("答题1", "检测1" ...)
    /// and its page group. OddCount marks the first of a pair on a page.
    /// </summary>
    public class StudentDataThumbModel : NotifyBase
    {
        private bool oddCount;

        public string AvgPercent { get; set; }

        public string Tag { get; set; }

        public string GroupName { get; set; }

        public bool OddCount
        {
            get { return oddCount; }
            set
            {
                if (oddCount == value)
                {
                    return;
                }
                oddCount = value;
                RaisePropertyChanged("OddCount");
            }
        }
    }
}
