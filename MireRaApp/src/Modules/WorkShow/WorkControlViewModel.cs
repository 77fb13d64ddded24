/*
 * Drives the teacher-side collection of student handwritten work, one numbered question at a time,
 * and keeps a mobile remote controller informed of progress. AddQuestion creates a question;
 * StartReceive starts the writing collector and a one-second timer; StopReceive ends both and
 * stores the question's results in the class data. Incoming writings are marshalled to the UI
 * thread and written into each student's answer record and to a JPEG file. CompareWorks polls
 * those records and pushes only newly submitted student ids to the mobile platform. Question ids
 * are the strings "1", "2", … so a zero-based SelectIndex maps to id SelectIndex + 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;

using MireRa.Model;
using MireRa.Core;
using MireRa.Net;
using MireRa.RemoteControl;
using MireRa.CommonUtils;
using MireRa.DrawingBoard;
using MireRa.DrawingBoard.Core.Model;
using MireRa.Model.WorkShow;
using MireRa.Model.InteractClassData;
using System.Windows.Media;

namespace MireRa.Modules.WorkShow
{
    /// <summary>
    /// View model shared through the static Instance, holding the question counter, the selected
    /// question and the bound status texts for the work display.
    /// </summary>
    public class WorkControlViewModel : ObservableObject
    {
        // constructor
        public WorkControlViewModel()
        {           
            // Integer division gives how many whole 242-wide cells fit after a 20 margin, e.g. a
            // width of 1920 gives (1900) / 242 = 7 columns.
            Column = ((int)GlobalConstantCU.ViewboxWidth - 20) / 242;
        }

        /// <summary>
        /// Count of questions added so far and also the id of the newest question; 0 means none has
        /// been added, and AddQuestion is the only place that raises it.
        /// </summary>
        public int QuestionNum = 0;

        //startreceive
        public void StartReceive()
        {            
            // Status text always names the newest question (QuestionNum), which is the one being
            // received.
            ShowDes = "正在接收第" + QuestionNum.ToString() + "题";
            // Goes through the SelectIndex setter, so compare mode and selection on the previously
            // shown question are cleared and the arrow flags are updated.
            SelectIndex = QuestionNum - 1;
            GlobalMethod.UnLockScreen();
            string VaildQuestionIndex = QuestionNum.ToString();
            // A list of received student ids is kept per question id; it must exist before any
            // writing arrives because the receive handler indexes it directly.
            if (!studentDictionaryToRecv.Keys.Contains(VaildQuestionIndex))
            {
                studentDictionaryToRecv.Add(VaildQuestionIndex, new List<string>());
            }
            WritingCollector.Instance.Start(VaildQuestionIndex, false);
            // Detaching before attaching keeps a single subscription when StartReceive is called
            // again for the same or a later question.
            WritingCollector.Instance.StudentWritingReceived -= Instance_StudentWritingReceived;
            WritingCollector.Instance.StudentWritingReceived += Instance_StudentWritingReceived;
            MutualFuncHelper.Instance.UpdateModulNetState(MutualFuncModule.StudentWork, true);
            // Passes the selectIndex field, which already holds QuestionNum - 1 after the
            // assignment above.
            NotifyMobileCommand(QuestionNum, selectIndex, true);
            //across quesiton need to collect works serveral time
            StartCollectorWorks();

        }

        /// <summary>
        /// Runs on the collector's thread; all work is queued to the UI dispatcher because it
        /// touches bitmaps and bound model objects.
        /// </summary>
        void Instance_StudentWritingReceived(string subjectiveQuestionId, string studentId, BelraTro.MireRa.Communication.Data.Heartbeat.StudentTerminalType studentTerminalType,
            byte[] writingJpegData, byte[] handwritingData, int handwritingWdith, int handwritingHeight, string videopath)
        {
            Application.Current.Dispatcher.BeginInvoke((Action)delegate()
            {
                // A writing whose JPEG cannot be turned into a thumbnail is dropped without
                // recording the student.
                BitmapSource bs = Utils.ByteToThumbnail(writingJpegData);
                if (bs == null)
                {
                    return;
                }

                // The writing is ignored if the question id or the student id is unknown to the
                // shared models.
                QuestionWritingModel questionWritingModel = WritingWatchDataModel.Instance.GetQuestionWritingModel(subjectiveQuestionId);
                if (questionWritingModel == null)
                {
                    return;
                }

                StudentModel student = ClassModel.CurrentClass.StudentCollectionModel.GetStudent(studentId);
                if (student == null)
                {
                    return;
                }

                // The student id is recorded as received even if the answer record below is
                // missing; a student who resubmits is added again.
                studentDictionaryToRecv[subjectiveQuestionId].Add(student.Id);
                // set writing watch model
                if (student.SubjectiveQuestionAnswerDic.ContainsKey(questionWritingModel.QuestionId))
                {
                    // The answer record is only filled when the student already has an entry for
                    // this question; otherwise nothing is stored.
                    SubjectiveQuestionStudentAnswer ssa = student.SubjectiveQuestionAnswerDic[questionWritingModel.QuestionId];
                    if (ssa != null)
                    {
                        try
                        {
                            // A fresh tick-based file name under the student writing folder is
                            // created for each received writing.
                            string fullpath = Utils.GetTickFilePath(
                                                    GlobalConstant.ClassData_StudentWritingData,
                                                    GlobalConstant.Prefix_WorkCompare,
                                                    ".jpg");
                            // The fields are assigned before the file write, so a write failure is
                            // logged and leaves them set, with AnswerImagePath pointing at the
                            // intended path.
                            ssa.AnswerImage = bs;
                            ssa.HandwritingData = handwritingData;
                            ssa.HandwritingWidth = handwritingWdith;
                            ssa.HandwritingHeight = handwritingHeight;
                            ssa.StudentTerminalType = studentTerminalType;
                            ssa.IsSubmit = true;
                            ssa.AnswerImagePath = fullpath;
                            ssa.AnswerVideoPath = videopath;

                            File.WriteAllBytes(fullpath, writingJpegData);
                        }
                        catch (System.Exception ex)
                        {
                            Logger.Log.Error(ex.ToString());
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Raised by ShowImageCommand with the Grid passed from the view; nothing is raised when no
        /// handler is attached.
        /// </summary>
        public event Action<FrameworkElement> OnNotifyEvent;
        //end receive
        public void StopReceive()
        {
            // The collector and timer are only stopped if the collector is running, but the class
            // data below is saved either way.
            if (WritingCollector.Instance.IsStarted)
            {
                IsEndReceive = true;
                ShowDes = "已停止接收第" + QuestionNum.ToString() + "题";
                WritingCollector.Instance.StudentWritingReceived -= Instance_StudentWritingReceived;
                WritingCollector.Instance.Stop();
                MutualFuncHelper.Instance.UpdateModulNetState(MutualFuncModule.StudentWork, false);
                StopCollectorWorks();
            }
            if (this.WorkDataModel != null)
            {
                // Only the newest question (QuestionNum) is saved; SaveClassData skips it if an
                // entry for that id already exists.
                MireRa.Model.WorkShow.QuestionWritingModel qwModel = this.WorkDataModel.GetQuestionWritingModel(QuestionNum.ToString());
                if (qwModel != null)
                {
                    SaveClassData(qwModel);
                }
            }
        }

        /// <summary>
        /// 添加问题，所有问题界面数据都需要在此添加
        /// </summary>
        public void AddQuestion()
        {
            // The new id is QuestionNum after the increment, e.g. the third call creates question
            // "3" and selects index 2.
            this.QuestionNum++;
            this.WorkDataModel.AddNewQuestion(QuestionNum.ToString(), "第" + QuestionNum.ToString() + "题");
            this.SelectIndex = this.QuestionNum - 1;

            // Clearing IsEndReceive marks the new question as not yet stopped.
            this.IsEndReceive = false;
        }

        // BInding
        private WritingWatchDataModel _workDataModel = WritingWatchDataModel.Instance;
        /// <summary>
        /// Raising both notifications keeps bindings using either mechanism of the base class in
        /// step.
        /// </summary>
        public WritingWatchDataModel WorkDataModel
        {
            set
            {
                if (_workDataModel != value)
                {
                    _workDataModel = value;
                    OnPropertyChanged("WorkDataModel");
                    base.Notify("WorkDataModel");
                }
            }
            get
            {
                return _workDataModel;
            }
        }

        private static WorkControlViewModel _instance;
        /// <summary>
        /// Created lazily on first read; the setter lets callers replace the shared instance.
        /// </summary>
        public static WorkControlViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new WorkControlViewModel();
                }
                return _instance;
            }
            set
            {
                if (_instance != value)
                {
                    _instance = value;
                }
            }
        }

        private bool _isNotLeftMost;
        /// <summary>
        /// True when a question exists to the left of the selection; only recalculated by the
        /// SelectIndex setter.
        /// </summary>
        public bool IsNotLeftMost
        {
            get
            {
                return _isNotLeftMost;
            }
            set
            {
                if (_isNotLeftMost != value)
                {
                    _isNotLeftMost = value;
                    OnPropertyChanged("IsNotLeftMost");
                    base.Notify("IsNotLeftMost");
                }
            }
        }

        private bool _isNotRightMost;
        /// <summary>
        /// True when a question exists to the right of the selection; only recalculated by the
        /// SelectIndex setter.
        /// </summary>
        public bool IsNotRightMost
        {
            get
            {
                return _isNotRightMost;
            }
            set
            {
                if (_isNotRightMost != value)
                {
                    _isNotRightMost = value;
                    OnPropertyChanged("IsNotRightMost");
                    base.Notify("IsNotRightMost");
                }
            }
        }

        private int _column = 1;
        public int Column
        {
            get { return _column; }
            set
            {
                if (_column != value)
                {
                    _column = value;
                    OnPropertyChanged("Column");
                }
            }
        }

        /// <summary>
        /// Falls back to 0 when the current class or its student list cannot be read.
        /// </summary>
        public int TotalCount
        {
            get
            {
                try
                {
                    return ClassModel.CurrentClass.StudentCollectionModel.StudentInfo.Count;
                }
                catch
                { return 0; }
            }
        }

        private int selectIndex = 0;
        /// <summary>
        /// Zero-based index of the displayed question; question id is SelectIndex + 1.
        /// </summary>
        public int SelectIndex
        {
            get
            {
                return selectIndex;
            }
            set
            {
                if (selectIndex != value)
                {
                    // Runs while selectIndex still holds the old value, so compare mode is
                    // switched off for the question being left.
                    SetCompareMode(false); // notify mobile platform
                    // With no student id, every writing of every question is unselected.
                    SetIsSelected(false); // set as non-selective status
                    selectIndex = value;
                    // The two commands are rebuilt on each read, so these notifications make
                    // bindings fetch fresh command objects.
                    OnPropertyChanged("TurnLeftCommand");
                    OnPropertyChanged("TurnRightCommand");
                    OnPropertyChanged("SelectIndex");
                    base.Notify("SelectIndex");
                    ClassStatusInfoRecorder.CurrentRecorder.CurrentQuestionIndex = selectIndex;
                    // The arrow flags are only set with two or more questions; with fewer they
                    // keep their previous values. E.g. QuestionNum 3: index 2 disables right,
                    // index 1 enables both, index 0 disables left.
                    if (QuestionNum >= 2)
                    {
                        if (selectIndex == QuestionNum - 1)
                        {
                            IsNotRightMost = false;
                            IsNotLeftMost = true;
                        }
                        else if (selectIndex > 0 && selectIndex < (QuestionNum - 1))
                        {
                            IsNotLeftMost = true;
                            IsNotRightMost = true;
                        }
                        else
                        {
                            IsNotLeftMost = false;
                            IsNotRightMost = true;
                        }
                    }

                    // The count is taken for the newest question (QuestionNum), not for the
                    // selected index.
                    RefreshSubmitInfo(QuestionNum.ToString());
                }
            }
        }

        private bool _isEndReceive = false;
        public bool IsEndReceive
        {
            get
            {
                return _isEndReceive;
            }
            set
            {
                if (_isEndReceive != value)
                {
                    _isEndReceive = value;
                    OnPropertyChanged("IsEndReceive");
                    base.Notify("IsEndReceive");
                }
            }
        }

        private string _showDes;
        public string ShowDes
        {
            get { return _showDes; }
            set
            {
                if (_showDes != value)
                {
                    _showDes = value;
                    OnPropertyChanged("ShowDes");
                    base.Notify("ShowDes");
                }
            }
        }

        private string showSubmitInfo = string.Empty;
        public string ShowSubmitInfo
        {
            // The getter ignores the stored field and rebuilds the text from SubmitCount and the
            // class size on every read.
            get { return " 已接收" + SubmitCount + "/" + ClassModel.CurrentClass.StudentCollectionModel.StudentInfo.Count + "人"; }
            set
            {
                if (showSubmitInfo != value)
                {
                    showSubmitInfo = value;
                    OnPropertyChanged("ShowSubmitInfo");
                    base.Notify("ShowSubmitInfo");
                }
            }

        }

        private int submitCount = 0;
        public int SubmitCount
        {
            get
            {
                return submitCount;
            }
            set
            {
                if (submitCount != value)
                {
                    submitCount = value;
                    // ShowSubmitInfo is announced here because its getter depends on SubmitCount.
                    OnPropertyChanged("ShowSubmitInfo");
                    OnPropertyChanged("SubmitCount");
                    base.Notify("SubmitCount");
                    // The text is only stored when the class and its student list exist, since the
                    // getter reads them without checks.
                    if (ClassModel.CurrentClass != null && ClassModel.CurrentClass.StudentCollectionModel != null && ClassModel.CurrentClass.StudentCollectionModel.StudentInfo != null)
                    {
                        this.ShowSubmitInfo = " 已接收" + SubmitCount + "/" + ClassModel.CurrentClass.StudentCollectionModel.StudentInfo.Count + "人";
                    }
                }
            }
        }

        #region turn left/turn right
        public DelegateCommand TurnLeftCommand
        {
            get
            {
                // Stops at the first question, so SelectIndex never goes below 0 through this
                // command.
                return new DelegateCommand(() =>
                {
                    if (SelectIndex <= 0)
                    {
                        return;
                    }
                    SelectIndex--;
                });
            }
        }

        public DelegateCommand TurnRightCommand
        {
            get
            {
                // Stops at index QuestionNum - 1, the newest question.
                return new DelegateCommand(() =>
                {
                    if (SelectIndex >= (QuestionNum - 1))
                    {
                        return;
                    }
                    SelectIndex++;
                });
            }
        }

        public DelegateCommand<Grid> ShowImageCommand
        {
            get
            {
                return new DelegateCommand<Grid>((g) =>
                {
                    if (this.OnNotifyEvent != null)
                    {
                        this.OnNotifyEvent(g);
                    }
                });
            }
        }
        #endregion

        /// <summary>
        /// Per question id, the student ids whose writings arrived through the receive handler.
        /// </summary>
        private Dictionary<string, List<string>> studentDictionaryToRecv = new Dictionary<string, List<string>>();
        /// <summary>
        /// Polls every 1000 ms while receiving; null whenever collection is stopped.
        /// </summary>
        private SingleThreadTimer collectorWorksTimer = null;
        /// <summary>
        /// Per question id, the student ids found newly submitted in the current poll; emptied
        /// after each push.
        /// </summary>
        private Dictionary<string, List<string>> studentDictionary = null;
        /// <summary>
        /// Submitted ids seen at the last poll that pushed anything, used to detect new
        /// submissions.
        /// </summary>
        private List<string> LastStuListSubmited = null;
        private List<string> NewStuListSubmited = null;

        public void SetCompareMode(bool mode)
        {
            // Applies to the question at the current selectIndex, mapped to its id by adding 1.
            WorkDataModel.SetStudentWritingIsCompare((selectIndex + 1).ToString(), mode);
        }

        /// <summary>
        /// An empty stuId applies the value to all students across all questions; otherwise only
        /// that student's writings change.
        /// </summary>
        public void SetIsSelected(bool isSelected,string stuId="")
        {
            foreach(QuestionWritingModel qw in this.WorkDataModel)
            {
                foreach(GroupStudentWritingModel gs in qw.ClassStudentsWriting)
                {
                    foreach(StudentWritingModel ws in gs.StudentWritings)
                    {
                        if (stuId == "" || ws.Student.Id == stuId)
                        {
                            ws.Writing.Isselect = isSelected;
                        }
                    }
                }
            }
        }

        public void TransferCompareWriting(List<string> listStudentId)
        {
            // The compare list is rebuilt from scratch for each call.
            MessageNotifiViewModel.Instance.CompareTaskInfo.Clear();
            // Writings are looked up in the currently selected question only.
            QuestionWritingModel quesMoel = WorkDataModel.GetQuestionWritingModel((selectIndex + 1).ToString());
            if (quesMoel != null)
            {
                for (int i = 0; i < listStudentId.Count; i++)
 		                {
 		                    string _stuId = listStudentId[i];
                            foreach (GroupStudentWritingModel _gs in quesMoel.ClassStudentsWriting)
                            {
                                foreach (StudentWritingModel writingModel in _gs.StudentWritings)
                                {
                                    if (writingModel.Student.Id == _stuId)
                                    {
                                        //同一个作品只能添加一次
                                        if (MessageNotifiViewModel.Instance.CompareTaskInfo.ToList().Find((m) => { return m == writingModel; }) == null)
                                        {
                                            // At most 6 writings are kept; further ids are
                                            // ignored.
                                            if (MessageNotifiViewModel.Instance.CompareTaskInfo.Count < 6)
                                            {
                                                MessageNotifiViewModel.Instance.CompareTaskInfo.Add(writingModel);

                                                // The compare task is sent after every single
                                                // addition, and the board window is brought to the
                                                // front each time.
                                                MessageNotifiViewModel.Instance.SendCompareTask();

                                                MainWindow mw = Window.GetWindow(App.BoardWindow as MainWindow) as MainWindow;
                                                mw.Activate();
                                            }                                      
                                        }
                                    }
                                }
                            }
 		            
 	            }
              
            }
        }

        /// <summary>
        /// Rebuilds WorkObservateModel from scratch: one entry per question with the ids of
        /// students whose writing is marked submitted.
        /// </summary>
        public void ConvertWorkDataModel()
        {
            WorkObservateModel.Instance.Clear();
            foreach (QuestionWritingModel item in this.WorkDataModel)
            {
                WorkQuestionModel wqModel = new WorkQuestionModel();
                wqModel.QuestionId = item.QuestionId;
                wqModel.QuestionTitle = item.QuestionTitle;
                List<string> studentid = new List<string>();
                foreach (GroupStudentWritingModel gsmodel in item.ClassStudentsWriting)
                {
                    foreach (StudentWritingModel model in gsmodel.StudentWritings)
                    {
                        if (model.Writing.IsSubmit)
                        {
                            studentid.Add(model.Student.Id);
                        }
                    }
                }
                wqModel.StudentIdList = studentid;
                WorkObservateModel.Instance.Add(wqModel);
            }
        }

        /// <summary>
        /// Sends the question count, index and receive state together with the rebuilt submission
        /// summary, then copies the same values into the class status recorder.
        /// </summary>
        public void NotifyMobileCommand(int _questionSum, int _currentQuesionIndex, bool _isReceiveStatus)
        {
            try
            {
                ConvertWorkDataModel();
                // construct send message
                TeacherNotifyCommandData commandData = new TeacherNotifyCommandData()
                {
                    Command = TeacherNotifyOperType.PushStudentWritingStatus,
                    CommandParams = new
                    {
                        questionSum = _questionSum,
                        currentQuestionIndex = _currentQuesionIndex,
                        isReceiveStatus = _isReceiveStatus,
                        stuWriting = WorkObservateModel.Instance // 学生答题信息
                    }
                };

                // The message only goes to the mobile controller when AppConfig.IsActive; the
                // recorder is updated regardless.
                if (AppConfig.IsActive)
                {
                    string crstaskjosn = JsonHelper.Serialize(commandData);
                    MobilePlatformController.Instance.NotifyRemoteController(Encoding.UTF8.GetBytes(crstaskjosn), true);
                }

                ClassStatusInfoRecorder.CurrentRecorder.QuestionSum = _questionSum;
                ClassStatusInfoRecorder.CurrentRecorder.CurrentQuestionIndex = _currentQuesionIndex;
                ClassStatusInfoRecorder.CurrentRecorder.CurrentQuestionReceiveStatus = _isReceiveStatus;
                ClassStatusInfoRecorder.CurrentRecorder.WorkObservateModel = WorkObservateModel.Instance;
            }
            catch (System.Exception ex)
            {
                Logger.Log.Error(ex.ToString());
            }
            
        }

        /// <summary>
        /// Copies a question's groups and students into the persistent class data, but only the
        /// first time that question id is saved; later calls leave an existing entry unchanged.
        /// </summary>
        private void SaveClassData(QuestionWritingModel model)
        {
            StudentWritingData sd = InteractClassData.Instance.StudentWritingData.FirstOrDefault(result => result.QuestionInfo.Id == model.QuestionId);
            if (sd == null)
            {
                sd = new StudentWritingData();
                sd.QuestionInfo = new Model.InteractClassData.QuestionInfo();
                sd.QuestionInfo.Id = model.QuestionId;
                sd.QuestionInfo.Title = model.QuestionTitle;
                sd.GroupWritingInfo = new List<GroupWritingInfo>();
                foreach (GroupStudentWritingModel g in model.ClassStudentsWriting)
                {
                    GroupWritingInfo gsModel = new GroupWritingInfo();
                    gsModel.GroupInfo = new Model.InteractClassData.GroupInfo();
                    gsModel.GroupInfo.GroupId = g.Group.Id;
                    gsModel.GroupInfo.GroupName = g.Group.Name;
                    gsModel.StudentWritings = new List<Model.InteractClassData.StudentWritings>();
                    foreach (StudentWritingModel writing in g.StudentWritings)
                    {
                        Model.InteractClassData.StudentWritings studentWriting = new Model.InteractClassData.StudentWritings();
                        studentWriting.StudentId = writing.Student.Id;
                        studentWriting.StudentName = writing.Student.Name;
                        // The stored path is relative: the student writing folder name plus the
                        // file's name, and only when the image file still exists; otherwise it is
                        // null.
                        if (!string.IsNullOrEmpty(writing.Writing.AnswerImagePath) && File.Exists(writing.Writing.AnswerImagePath))
                        {
                            string fileName = Path.GetFileName(writing.Writing.AnswerImagePath);
                            studentWriting.WritingImageFilePath = Path.Combine(GlobalConstant.FolderName_StudentWriting, fileName);
                        }
                        else
                        {
                            studentWriting.WritingImageFilePath = null;
                        }
                        gsModel.StudentWritings.Add(studentWriting);
                    }
                    sd.GroupWritingInfo.Add(gsModel);
                }

                InteractClassData.Instance.StudentWritingData.Add(sd);
            }
        }

        /// <summary>
        /// Counts students whose writing has an image for the given question id and pushes the
        /// total into SubmitCount; an unknown id gives 0.
        /// </summary>
        public void RefreshSubmitInfo(string currentQuestionIndex)
        {
            int recSum = 0;
            QuestionWritingModel qmodel = Model.WorkShow.WritingWatchDataModel.Instance.GetQuestionWritingModel(currentQuestionIndex);
            if (qmodel != null)
            {
                foreach (GroupStudentWritingModel gwm in qmodel.ClassStudentsWriting)
                {
                    foreach (StudentWritingModel wm in gwm.StudentWritings)
                    {
                        if (wm.Writing.AnswerImage != null)
                        {
                            recSum++;
                        }
                    }
                }
            }
            this.SubmitCount = recSum;
        }

        #region 发送作品图片操作
        /// <summary>
        /// 发送作品图片到对比区域
        /// </summary>
        public void SendCompareWork(ObservableCollection<StudentWritingModel> list)
        {
            List<DisplayImg> displayImgList = new List<DisplayImg>();
            // Writings without an image, or whose student or group is missing, are skipped; the
            // rest go to the board as one batch.
            foreach (StudentWritingModel model in list)
            {
                if (model.Writing.AnswerImage != null)
                {
                    if (model.Student != null && model.Student.BelongToGroup != null)
                    {
                        displayImgList.Add(
                        new DisplayImg()
                        {
                            Path = model.Writing.AnswerImagePath,
                            Name = model.Student.BelongToGroup.Name + " " + model.Student.Name,
                            BelongStuId = model.Student.Id,
                            StudentTerminalType = model.Writing.StudentTerminalType,
                            QuestionId = WorkControlViewModel.Instance.WorkDataModel.CurrentQuestionId,
                            PicturePath = model.Writing.AnswerImagePath
                        });
                    }
                }
            }

            App.BoardWindow.BoardView.ViewModel.InsertImageList(displayImgList, SourceCategory.StudentWork);
        }
        #endregion

        #region screenshot
        /// <summary>
        /// Encodes the rendered bitmap as JPEG in memory, then stores it under a new GUID file name
        /// in a per-day folder beneath Resources and returns the full path.
        /// </summary>
        public string SaveImgFile(RenderTargetBitmap rtb)
        {
            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(rtb));
            byte[] data;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                encoder.Save(memoryStream);
                data = memoryStream.ToArray();
            }

            //在程序根目录下创建Resources/作品对比目录
            string fileNameNew = GlobalConstant.ApplicationRootPath + "\\Resources\\" + @"作品对比\" + DateTime.Now.ToString("yyyyMMdd");
            // The folder is created on the first save of each day.
            if (!Directory.Exists(fileNameNew))
            {
                Directory.CreateDirectory(fileNameNew);
            }

            string path = fileNameNew + "\\" + Guid.NewGuid().ToString() + ".jpg";
            // The JPEG bytes are read back with System.Drawing and written to the target path.
            System.Drawing.Image.FromStream(new MemoryStream(data)).Save(path);
            return path;
        }
        #endregion

        /// <summary>
        /// 根据题目id和学生id查找作品
        /// </summary>
        public SubjectiveQuestionStudentAnswer FindWritingById(string questionId, string stuId)
        {
            SubjectiveQuestionStudentAnswer result = null;
            foreach(QuestionWritingModel qw in this.WorkDataModel)
            {
                if (qw.QuestionId == questionId)
                {
                    foreach (GroupStudentWritingModel gs in qw.ClassStudentsWriting)
                    {
                        foreach (StudentWritingModel ws in gs.StudentWritings)
                        {
                            if (ws.Student.Id == stuId)
                            {
                                result = ws.Writing;
                                return result;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Lists are created only when absent, and the timer is started only when none exists, so
        /// repeated calls while receiving keep a single timer.
        /// </summary>
        private void StartCollectorWorks()
        {
            if (studentDictionary == null)
            {
                studentDictionary = new Dictionary<string, List<string>>();
            }

            if (LastStuListSubmited == null)
            {
                LastStuListSubmited = new List<string>();
            }

            if (NewStuListSubmited == null)
            {
                NewStuListSubmited = new List<string>();
            }

            if (collectorWorksTimer == null)
            {
                collectorWorksTimer = new SingleThreadTimer();
                collectorWorksTimer.Interval = 1000;
                collectorWorksTimer.Elapsed += CompareWorks;
                collectorWorksTimer.Start();
            }
        }

        /// <summary>
        /// Everything is set to null so the next StartCollectorWorks begins with empty history and
        /// a new timer.
        /// </summary>
        private void StopCollectorWorks()
        {
            if (collectorWorksTimer != null)
            {
                collectorWorksTimer.Elapsed -= CompareWorks;
                collectorWorksTimer.Stop();
                collectorWorksTimer = null;
            }

            if (studentDictionary != null)
            {
                studentDictionary.Clear();
                studentDictionary = null;
            }

            if (LastStuListSubmited != null)
            {
                LastStuListSubmited.Clear();
                LastStuListSubmited = null;
            }

            if (NewStuListSubmited != null)
            {
                NewStuListSubmited.Clear();
                NewStuListSubmited = null;
            }
        }

        /// <summary>
        /// Timer callback: collects submitted student ids for the newest question and pushes those
        /// not seen in the previous pushed snapshot.
        /// </summary>
        private void CompareWorks()
        {
            QuestionWritingModel qmodel = Model.WorkShow.WritingWatchDataModel.Instance.GetQuestionWritingModel(QuestionNum.ToString());
            NewStuListSubmited.Clear();
            foreach (GroupStudentWritingModel gws in qmodel.ClassStudentsWriting)
            {
                foreach (StudentWritingModel sw in gws.StudentWritings)
                {
                    if (sw.Writing.IsSubmit)
                    {
                        NewStuListSubmited.Add(sw.Student.Id);
                    }
                }
            }

            // E.g. previous {a}, current {a, b}: only b is queued under the question id and sent.
            foreach (string stuId in NewStuListSubmited)
            {
                if (!LastStuListSubmited.Contains(stuId))
                {
                    if (!studentDictionary.Keys.Contains(qmodel.QuestionId))
                    {
                        studentDictionary.Add(qmodel.QuestionId, new List<string>());
                    }
                    studentDictionary[qmodel.QuestionId].Add(stuId);
                }
            }

            // Nothing is sent and the previous snapshot is kept when no new id was found.
            if (studentDictionary.Count != 0)
            {
                TeacherNotifyCommandData commandData = new TeacherNotifyCommandData()
                {
                    Command = TeacherNotifyOperType.PushStudentWritingSubscribe,
                    CommandParams = new
                    {
                        studnetSubmits = studentDictionary[qmodel.QuestionId]
                    }
                };


                string crstaskjosn = JsonHelper.Serialize(commandData);
                MobilePlatformController.Instance.NotifyRemoteController(Encoding.UTF8.GetBytes(crstaskjosn), true);
                // The current snapshot becomes the baseline for the next tick, and the pending
                // dictionary is emptied so ids are pushed once.
                LastStuListSubmited.Clear();
                LastStuListSubmited.AddRange(NewStuListSubmited);
                NewStuListSubmited.Clear();
                this.studentDictionary.Clear();
            }
        }

        /// <summary>
        /// Disposes the shared writing model and drops the reference; properties that read
        /// WorkDataModel afterwards get null.
        /// </summary>
        public void Dispose()
        {
            this._workDataModel.Dispose();
            this._workDataModel = null;
        }

     
    }
}
