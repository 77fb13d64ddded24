/*
 * Builds the display state for the classroom statistics window. The constructor pulls single-board
 * answer records and test records from shared instances, and the two data setters turn each record
 * into a thumbnail entry. The same setters decide which of the vote and test panels show and how
 * those panels split a two-column grid. Three visibility properties feed a fourth, the
 * no-interaction placeholder, which is recomputed whenever any of them changes. A one-minute
 * dispatcher timer keeps the elapsed lesson text current, and the constructor assigns vote data
 * before test data because only the test setter re-stamps the other list's alternation flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MireRa.CommonUtils;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;
using System.Windows;
using MireRa.Modules.ClassroomStatistics.PieChart;
using System.Windows.Threading;
using MireRa.Framework;
using MireRa.Model.ClassStatistics;
using MireRa.Transports;
using MireRa.Modules.InterVote;
using MireRa.Modules.Authorization;

namespace MireRa.Modules.ClassroomStatistics
{
    public class ClassroomStatisticsWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Window this view model drives; it is assigned after both data properties are set, so
        /// setters must not rely on it, and only the close and more-info commands use it.
        /// </summary>
        ClassroomStatisticsWindow csw;
        /// <summary>
        /// Created and started in the constructor with a one-minute interval at Background
        /// dispatcher priority, so ticks run after input and rendering work already queued on the
        /// UI thread.
        /// </summary>
        public DispatcherTimer dispatcherTimer;
        public int currentSelect = 1;
        private System.Windows.Point _oldPositoin = new System.Windows.Point(0, 0);
        object changeLock = new object();


        /// <summary>
        /// Read-only: the instance is never replaced, so its contents change only through the Add
        /// calls and OddCount updates made in the StudentVoteData and StudentTestData setters.
        /// </summary>
        private StudentDataModel _StudentVoteDataList = new StudentDataModel();
        public StudentDataModel StudentVoteDataList
        {
            get { return _StudentVoteDataList; }

        }

        /// <summary>
        /// Filled only by the StudentTestData setter, one thumbnail per test record, in record
        /// order.
        /// </summary>
        private StudentDataModel _StudentTestDataList = new StudentDataModel();
        public StudentDataModel StudentTestDataList
        {
            get { return _StudentTestDataList; }

        }

        private string _ClassName = "";
        public string ClassName
        {
            get
            {
                return _ClassName;
            }
            set
            {
                if (string.Equals(_ClassName, value)) { return; }

                _ClassName = value;
                this.RaisePropertyChanged("ClassName");
                this.RaisePropertyChanged(r => r.ClassName);
            }
        }

        private string _LessonTimeSpan = "";
        public string LessonTimeSpan
        {
            get
            {
                return _LessonTimeSpan;
            }
            set
            {
                if (string.Equals(_LessonTimeSpan, value)) { return; }

                _LessonTimeSpan = value;
                this.RaisePropertyChanged("LessonTimeSpan");
                this.RaisePropertyChanged(r => r.LessonTimeSpan);
            }
        }

        private string _ChapterName = "";
        public string ChapterName
        {
            get
            {
                return _ChapterName;
            }
            set
            {
                if (string.Equals(_ChapterName, value)) { return; }

                _ChapterName = value;
                this.RaisePropertyChanged("ChapterName");
                this.RaisePropertyChanged(r => r.ChapterName);
            }
        }

        private string _LessonTime = "";
        public string LessonTime
        {
            get
            {
                return _LessonTime;
            }
            set
            {
                if (string.Equals(_LessonTime, value)) { return; }

                _LessonTime = value;
                this.RaisePropertyChanged("LessonTime");
                this.RaisePropertyChanged(r => r.LessonTime);
            }
        }

        /// <summary>
        /// Starts at default(Visibility), which is Visible, so the no-interaction placeholder stays
        /// collapsed until this property is set to Collapsed.
        /// </summary>
        private System.Windows.Visibility _GroupScoreDataVisisble;
        public System.Windows.Visibility GroupScoreDataVisisble
        {
            get { return _GroupScoreDataVisisble; }

            set
            {
                if (_GroupScoreDataVisisble == value)
                {
                    return;
                }
                _GroupScoreDataVisisble = value;
                this.RaisePropertyChanged("GroupScoreDataVisisble");

                // The placeholder shows only when the vote/test block, the group score block and
                // the interaction count block are all collapsed; each of those three setters
                // repeats this check so the result holds whichever one changed last.
                if (this.StudentVoteTestDataVisisble == System.Windows.Visibility.Collapsed && this._GroupScoreDataVisisble == System.Windows.Visibility.Collapsed && this._NoInterActiveNumVisisble == System.Windows.Visibility.Collapsed)
                {
                    this.NoInterActiveVisisble = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.NoInterActiveVisisble = System.Windows.Visibility.Collapsed;
                }

                this.RaisePropertyChanged(r => r.GroupScoreDataVisisble);
            }
        }



        /// <summary>
        /// Also starts Visible by default; the data setters collapse it only when both the vote and
        /// the test lists are empty.
        /// </summary>
        private System.Windows.Visibility _StudentVoteTestDataVisisble;
        public System.Windows.Visibility StudentVoteTestDataVisisble
        {
            get { return _StudentVoteTestDataVisisble; }

            set
            {
                if (_StudentVoteTestDataVisisble == value)
                {
                    return;
                }
                _StudentVoteTestDataVisisble = value;
                this.RaisePropertyChanged("StudentVoteTestDataVisisble");

                // Same all-collapsed rule as in GroupScoreDataVisisble, read after this property's
                // new value is stored.
                if (this._StudentVoteTestDataVisisble == System.Windows.Visibility.Collapsed && this.GroupScoreDataVisisble == System.Windows.Visibility.Collapsed && this._NoInterActiveNumVisisble == System.Windows.Visibility.Collapsed)
                {
                    this.NoInterActiveVisisble = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.NoInterActiveVisisble = System.Windows.Visibility.Collapsed;
                }

                this.RaisePropertyChanged(r => r.StudentVoteTestDataVisisble);
            }
        }

        /// <summary>
        /// Derived state, set only by the three setters that run the all-collapsed check; it starts
        /// Collapsed to match the default Visible values of two of its inputs.
        /// </summary>
        private System.Windows.Visibility _NoInterActiveVisisble = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility NoInterActiveVisisble
        {
            get { return _NoInterActiveVisisble; }

            set
            {
                if (_NoInterActiveVisisble == value)
                {
                    return;
                }
                _NoInterActiveVisisble = value;
                this.RaisePropertyChanged("NoInterActiveVisisble");
                this.RaisePropertyChanged(r => r.NoInterActiveVisisble);
            }
        }



        /// <summary>
        /// Starts Collapsed to agree with InterActiveNum's starting value of zero, since setting
        /// InterActiveNum to zero again returns early and would not reach its update.
        /// </summary>
        private System.Windows.Visibility _NoInterActiveNumVisisble = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility NoInterActiveNumVisisble
        {
            get { return _NoInterActiveNumVisisble; }
            set
            {
                if (_NoInterActiveNumVisisble == value)
                {
                    return;
                }
                _NoInterActiveNumVisisble = value;
                this.RaisePropertyChanged("NoInterActiveNumVisisble");

                if (this.StudentVoteTestDataVisisble == System.Windows.Visibility.Collapsed && this.GroupScoreDataVisisble == System.Windows.Visibility.Collapsed && this._NoInterActiveNumVisisble == System.Windows.Visibility.Collapsed)
                {
                    this.NoInterActiveVisisble = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.NoInterActiveVisisble = System.Windows.Visibility.Collapsed;
                }
                this.RaisePropertyChanged(r => r.NoInterActiveNumVisisble);
            }
        }

        private BitmapImage _infoImage;
        public BitmapImage InfoImage
        {
            get { return _infoImage; }

            set
            {
                // Compared by reference, so assigning the same BitmapImage instance raises no
                // change notification.
                if (value != _infoImage)
                {
                    _infoImage = value;
                    this.RaisePropertyChanged("InfoImage");
                    this.RaisePropertyChanged(r => r.InfoImage);
                }
            }
        }


        private List<SingleBoardAnswerModel> _StudentVoteData = new List<SingleBoardAnswerModel>();
        public List<SingleBoardAnswerModel> StudentVoteData
        {
            get
            {
                return _StudentVoteData;
            }
            set
            {
                // Lists compare by reference here: reassigning the same list instance is ignored,
                // and a null value is ignored entirely, leaving the previous list and thumbnails
                // in place.
                if (Object.Equals(_StudentVoteData, value)) { return; }
                if (value != null)
                {
                    this._StudentVoteData = value;
                    this.RaisePropertyChanged("StudentVoteData");

                    // Appends to StudentVoteDataList without clearing it, so each new list
                    // assigned adds its thumbnails after any already present.
                    if (_StudentVoteData.Count > 0)
                    {
                        int i = 0;
                        foreach (var item in _StudentVoteData)
                        {
                            // Each record's last SingleTimeVoteDataModelList entry supplies the
                            // percent, so every record needs at least one entry. Four records with
                            // no test data give AvgPercent 0.75 as "75", GroupName 1,1,2,2, and
                            // OddCount true only for i=0 and i=3 (first and last); with test data,
                            // OddCount alternates true, false, true, false.
                            StudentVoteDataList.Add(new StudentDataThumbModel() { AvgPercent = (item.SingleTimeVoteDataModelList[item.SingleTimeVoteDataModelList.Count - 1].AvgPercent * 100).ToString(), Tag = "答题" + (i + 1).ToString(), GroupName = ((i / 2) + 1).ToString(), OddCount = StudentTestData.Count == 0 ? (i == 0 || i == _StudentVoteData.Count - 1 ? true : false) : ((i + 1) % 2 == 0 ? false : true) });
                            i = i + 1;
                        }
                    }

                    // Rebuilt even when the list is empty, so the count text then reads zero.
                    this.StudentVoteDataNum = string.Format("发起次数：{0}次", _StudentVoteData.Count);

                    // Layout rule for a two-column grid: when both panels have data each takes one
                    // column, and when only one does it spans both columns starting at column 0.
                    if (_StudentVoteData.Count == 0 && StudentTestData.Count != 0)
                    {
                        this.StudentVoteTestDataVisisble = System.Windows.Visibility.Visible;
                        StudentTestDataVisisble = System.Windows.Visibility.Visible;
                        StudentVoteDataVisisble = System.Windows.Visibility.Collapsed;

                        // Only tests present: the test panel moves from its default column 1 to
                        // column 0 and spans both columns.
                        StudentTestDataGridColumn = 0;
                        StudentTestDataGridColumnSpan = 2;
                    }
                    else if (StudentTestData.Count != 0 && _StudentVoteData.Count != 0)
                    {
                        StudentVoteTestDataVisisble = System.Windows.Visibility.Visible;
                        StudentVoteDataVisisble = System.Windows.Visibility.Visible;
                        StudentTestDataVisisble = System.Windows.Visibility.Visible;

                        // Both present: vote panel on the left, test panel on the right, one
                        // column each.
                        StudentVoteDataGridColumn = 0;
                        StudentVoteDataGridColumnSpan = 1;
                        StudentTestDataGridColumn = 1;
                        StudentTestDataGridColumnSpan = 1;
                    }
                    else if (StudentTestData.Count == 0 && _StudentVoteData.Count != 0)
                    {
                        // Only votes present: the vote panel spans both columns, and the test
                        // panel is collapsed.
                        StudentVoteTestDataVisisble = System.Windows.Visibility.Visible;
                        StudentTestDataVisisble = System.Windows.Visibility.Collapsed;

                        StudentVoteDataGridColumn = 0;
                        StudentVoteDataGridColumnSpan = 2;
                    }
                    else if (StudentTestData.Count == 0 && _StudentVoteData.Count == 0)
                    {
                        // Neither present: collapsing the combined block lets its setter show the
                        // placeholder if the other two blocks are collapsed as well.
                        StudentVoteTestDataVisisble = System.Windows.Visibility.Collapsed;
                    }
                    this.RaisePropertyChanged(r => r.StudentVoteData);
                }

            }
        }

        private System.Windows.Visibility _StudentVoteDataVisisble;
        public System.Windows.Visibility StudentVoteDataVisisble
        {
            get { return _StudentVoteDataVisisble; }

            set
            {
                if (_StudentVoteDataVisisble == value)
                {
                    return;
                }
                _StudentVoteDataVisisble = value;
                this.RaisePropertyChanged("StudentVoteDataVisisble");
                this.RaisePropertyChanged(r => r.StudentVoteDataVisisble);
            }
        }

        /// <summary>
        /// Column 0 with span 1 is the vote panel's position when both panels share the grid.
        /// </summary>
        private int _StudentVoteDataGridColumn=0;
        public int StudentVoteDataGridColumn
        {
            get { return _StudentVoteDataGridColumn; }

            set
            {
                if (_StudentVoteDataGridColumn == value)
                {
                    return;
                }
                _StudentVoteDataGridColumn = value;
                this.RaisePropertyChanged("StudentVoteDataGridColumn");
                this.RaisePropertyChanged(r => r.StudentVoteDataGridColumn);
            }
        }


         private int _StudentVoteDataGridColumnSpan = 1;
        public int StudentVoteDataGridColumnSpan
        {
            get { return _StudentVoteDataGridColumnSpan; }

            set
            {
                if (_StudentVoteDataGridColumnSpan == value)
                {
                    return;
                }
                _StudentVoteDataGridColumnSpan = value;
                this.RaisePropertyChanged("StudentVoteDataGridColumnSpan");
                this.RaisePropertyChanged(r => r.StudentVoteDataGridColumnSpan);
            }
        }



        private string _StudentVoteDataNum = "";
        public string StudentVoteDataNum
        {
            get
            {
                return _StudentVoteDataNum;
            }
            set
            {
                if (string.Equals(_StudentVoteDataNum, value)) { return; }

                _StudentVoteDataNum = value;
                this.RaisePropertyChanged("StudentVoteDataNum");
                this.RaisePropertyChanged(r => r.StudentVoteDataNum);
            }
        }

        private List<StudentTestDataForShow> _StudentTestData = new List<StudentTestDataForShow>();
        public List<StudentTestDataForShow> StudentTestData
        {
            get
            {
                return _StudentTestData;
            }
            set
            {
                // Same rules as StudentVoteData: a same-instance or null assignment is ignored,
                // and thumbnails are appended without clearing.
                if (Object.Equals(_StudentTestData, value)) { return; }
                if (value != null)
                {
                    this._StudentTestData = value;
                    this.RaisePropertyChanged("StudentTestData");
                    if (_StudentTestData.Count > 0)
                    {
                        int i = 0;
                        foreach (var item in _StudentTestData)
                        {
                            // AvgPercent is copied as it is, without the ×100 scaling applied to
                            // vote thumbnails. Tags run "检测1", "检测2" and so on, and GroupName
                            // pairs records as 1,1,2,2. OddCount is first-and-last when there are
                            // no votes, and otherwise alternates starting with true.
                            StudentTestDataList.Add(new StudentDataThumbModel() { AvgPercent = item.AvgPercent, Tag = "检测" + (i + 1).ToString(), GroupName = ((i / 2) + 1).ToString(), OddCount = StudentVoteData.Count == 0 ? (i == 0 || i == _StudentTestData.Count - 1 ? true : false) : ((i + 1) % 2 == 0 ? false : true) });
                            i = i + 1;
                        }
                        // Vote thumbnails built while the test list was empty got the
                        // first-and-last OddCount pattern; now that tests exist they are
                        // re-stamped to alternate, e.g. three votes become true, false, true,
                        // matching the test thumbnails.
                        if (StudentVoteDataList.Count > 0)
                        {
                            for (int j = 0; j < StudentVoteDataList.Count; j++)
                            {
                                StudentVoteDataList[j].OddCount = (j + 1) % 2 == 0 ? false : true;
                            }
                        }
                    }
                    // Count text follows the same form as the vote count, with its own label.
                    this.StudentTestDataNum = string.Format("检测次数：{0}次", _StudentTestData.Count);

                    // This check stands alone, before the chain below; its case (no tests, some
                    // votes) matches none of that chain's conditions, so at most one layout branch
                    // runs.
                    if (_StudentTestData.Count == 0 && StudentVoteData.Count != 0)
                    {
                        this.StudentVoteTestDataVisisble = System.Windows.Visibility.Visible;
                        StudentTestDataVisisble = System.Windows.Visibility.Collapsed;
                        StudentVoteDataVisisble = System.Windows.Visibility.Visible;

                        StudentVoteDataGridColumn = 0;
                        StudentVoteDataGridColumnSpan = 2;
                    }

                    // Both lists non-empty: the grid is split one column each, mirroring the same
                    // branch in the vote setter.
                    if (_StudentTestData.Count != 0 && StudentVoteData.Count != 0)
                    {
                        this.StudentVoteTestDataVisisble = System.Windows.Visibility.Visible;
                        StudentTestDataVisisble = System.Windows.Visibility.Visible;
                        StudentVoteDataVisisble = System.Windows.Visibility.Visible;

                        StudentVoteDataGridColumn = 0;
                        StudentVoteDataGridColumnSpan = 1;
                        StudentTestDataGridColumn = 1;
                        StudentTestDataGridColumnSpan = 1;
                    }
                    else if (_StudentTestData.Count != 0 && StudentVoteData.Count == 0)
                    {
                        this.StudentVoteTestDataVisisble = System.Windows.Visibility.Visible;
                        StudentTestDataVisisble = System.Windows.Visibility.Visible;
                        StudentVoteDataVisisble = System.Windows.Visibility.Collapsed;

                        StudentTestDataGridColumn = 0;
                        StudentTestDataGridColumnSpan = 2;
                    }
                    else if (_StudentTestData.Count == 0 && StudentVoteData.Count == 0)
                    {
                        StudentVoteTestDataVisisble = System.Windows.Visibility.Collapsed;
                    }
                    this.RaisePropertyChanged(r => r.StudentTestData);
                }

            }
        }

        private System.Windows.Visibility _StudentTestDataVisisble;
        public System.Windows.Visibility StudentTestDataVisisble
        {
            get { return _StudentTestDataVisisble; }

            set
            {
                if (_StudentTestDataVisisble == value)
                {
                    return;
                }
                _StudentTestDataVisisble = value;
                this.RaisePropertyChanged("StudentTestDataVisisble");
                this.RaisePropertyChanged(r => r.StudentTestDataVisisble);
            }
        }

        /// <summary>
        /// Defaults to column 1, so before any layout branch runs the test panel sits to the right
        /// of the vote panel.
        /// </summary>
        private int _StudentTestDataGridColumn = 1;
        public int StudentTestDataGridColumn
        {
            get { return _StudentTestDataGridColumn; }

            set
            {
                if (_StudentTestDataGridColumn == value)
                {
                    return;
                }
                _StudentTestDataGridColumn = value;
                this.RaisePropertyChanged("StudentTestDataGridColumn");
                this.RaisePropertyChanged(r => r.StudentTestDataGridColumn);
            }
        }

         private int _StudentTestDataGridColumnSpan = 1;
        public int StudentTestDataGridColumnSpan
        {
            get { return _StudentTestDataGridColumnSpan; }

            set
            {
                if (_StudentTestDataGridColumnSpan == value)
                {
                    return;
                }
                _StudentTestDataGridColumnSpan = value;
                this.RaisePropertyChanged("StudentTestDataGridColumnSpan");
                this.RaisePropertyChanged(r => r.StudentTestDataGridColumnSpan);
            }
        }


        private string _StudentTestDataNum = "";
        public string StudentTestDataNum
        {
            get
            {
                return _StudentTestDataNum;
            }
            set
            {
                if (string.Equals(_StudentTestDataNum, value)) { return; }

                _StudentTestDataNum = value;
                this.RaisePropertyChanged("StudentTestDataNum");
                this.RaisePropertyChanged(r => r.StudentTestDataNum);
            }
        }


        /// <summary>
        /// Number of recognised interaction modules counted by the constructor; its setter drives
        /// NoInterActiveNumVisisble.
        /// </summary>
        private int _InterActiveNum=0;
        public int InterActiveNum
        {
            get { return _InterActiveNum; }
            set
            {
                if (_InterActiveNum == value)
                {
                    return;
                }
                _InterActiveNum = value;                
                this.RaisePropertyChanged("InterActiveNum");

                // Zero modules hides the count block, which can then let the placeholder show; any
                // positive count shows the block and hides the placeholder.
                if(_InterActiveNum==0)
                {
                    this.NoInterActiveNumVisisble = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    this.NoInterActiveNumVisisble = System.Windows.Visibility.Visible;
                }

                this.RaisePropertyChanged(r => r.InterActiveNum);
            }
        }

        ICommand _closemand;
        public ICommand Closemand { get { return _closemand; } set { if (Object.Equals(_closemand, value)) { return; } _closemand = value; RaisePropertyChanged("Closemand"); } }

        ICommand _checkMoreInfoCommand;
        public ICommand CheckMoreInfoCommand { get { return _checkMoreInfoCommand; } set { if (Object.Equals(_checkMoreInfoCommand, value)) { return; } _checkMoreInfoCommand = value; RaisePropertyChanged("CheckMoreInfoCommand"); } }

        ICommand _reActiveCommand;
        public ICommand ReActiveCommand { get { return _reActiveCommand; } set { if (Object.Equals(_reActiveCommand, value)) { return; } _reActiveCommand = value; RaisePropertyChanged("ReActiveCommand"); } }

        /// <summary>
        /// Loads both data sets, wires the three commands, keeps the window reference, then starts
        /// the lesson timer and counts interaction modules; each step's setters raise their own
        /// change notifications.
        /// </summary>
        public ClassroomStatisticsWindowViewModel(ClassroomStatisticsWindow _csw)
        {
            // Vote data must be assigned before test data: the test setter re-stamps vote
            // thumbnail OddCount flags, while the vote setter never revisits test thumbnails.
            StudentVoteData = StudentAnswerManage.Instance.SingleBoardAnswerModelList;
            StudentTestData = ClassStatisticsData.StudentTestDataForShow;
            Closemand = new DelegateCommand(onClosemandCommand);

            CheckMoreInfoCommand = new DelegateCommand(onCheckMoreInfoCommand);

            ReActiveCommand = new DelegateCommand(onReActiveCommand);

            csw = _csw;

            // Runs LocalVerify on the shared Authority3DES instance before SetRemind and the timer
            // start; an exception here ends construction before the timer exists.
            Authority3DES auth = Authority3DES.Instance;
            auth.LocalVerify();

            SetRemind();

            dispatcherTimer = new DispatcherTimer(DispatcherPriority.Background);
            dispatcherTimer.Interval = TimeSpan.FromMinutes(1d);
            dispatcherTimer.Tick += new EventHandler(DispatcherTimer_Tick);
            dispatcherTimer.Start();
            // Calling the handler once by hand fills LessonTimeSpan at once instead of leaving it
            // blank for the first minute.
            this.DispatcherTimer_Tick(this, EventArgs.Empty);

            // k counts the entries of GlobalConstantCU.clsassenumerator whose value is one of the
            // nine listed enum members; entries with any other value add nothing, and a repeated
            // member is counted each time it appears.
            int k = 0;
            foreach (ClassroomStatisticsICModuleEnum item in GlobalConstantCU.clsassenumerator)
            {
                switch (item)
                {
                    case ClassroomStatisticsICModuleEnum.InClassExercise:
                        k++;
                        break;
                    case ClassroomStatisticsICModuleEnum.SingleBoardAnswer:
                        k++;
                        break;
                    case ClassroomStatisticsICModuleEnum.InteractiveMethodStatistics:
                        k++;
                        break;
                    case ClassroomStatisticsICModuleEnum.GroupScoreData:
                        k++;
                        break;
                    case ClassroomStatisticsICModuleEnum.InteractiveMethodStaticsRage:
                        k++;
                        break;
                    case ClassroomStatisticsICModuleEnum.SingleBoardTeacher:
                        k++;
                        break;
                    case ClassroomStatisticsICModuleEnum.DefaultView:
                        k++;
                        break;
                    case ClassroomStatisticsICModuleEnum.OpenFileForStatistics:
                        k++;
                        break;
                    case ClassroomStatisticsICModuleEnum.AddInsertForStatistics:
                        k++;
                        break;
                }
            }

            // Assigned once here; zero keeps NoInterActiveNumVisisble collapsed, and any other
            // count makes it visible.
            InterActiveNum = k;
        }


        /// <summary>
        /// Hides this window rather than closing it, so its state and timer stay alive while the
        /// detail window runs as a dialog.
        /// </summary>
        private void onCheckMoreInfoCommand()
        {
            csw.Visibility = System.Windows.Visibility.Collapsed;
            CheckMoreInfoWindow cmiw = new CheckMoreInfoWindow();

            if (App.Current != null)
            {
                // The detail window is owned by the application's main window only when
                // App.Current exists; otherwise it has no owner.
                cmiw.Owner = App.Current.MainWindow as Window;
            }
            // Hands the hidden statistics window to the detail window through its tw field before
            // the dialog opens.
            cmiw.tw = csw;
            cmiw.ShowDialog(null, true);
        }

        /// <summary>
        /// Elapsed time since the lesson start picks one of three formats by size: 45 minutes gives
        /// "45 分钟", 2 h 5 min gives "02 小时 05 分钟", and 1 day 3 h 7 min gives "01 天 03 小时 07 分钟",
        /// since the TimeSpan hh and mm specifiers pad to two digits.
        /// </summary>
        public void DispatcherTimer_Tick(Object sender, EventArgs e)
        {
            TimeSpan lessonTime = DateTime.Now - App.Current.LessonTime.Value;
            LessonTimeSpan = string.Format(lessonTime.TotalDays < 1 ? (lessonTime.TotalHours < 1 ? "{0:mm} 分钟" : "{0:hh} 小时 {0:mm} 分钟") : "{0:dd} 天 {0:hh} 小时 {0:mm} 分钟", lessonTime) ;
        }

        private void SetRemind()
        {
        }

        private void onReActiveCommand()
        {
        }

        private void onClosemandCommand()
        {
            // Closes the window outright, unlike the more-info command, which only hides it.
            csw.Close();
        }
    }
}
