/*
 * Shows the per-class results of one guidance, homework or exam item, either as a list of students
 * or, for exercise content, as a set of examples rendered as HTML. The constructor builds fixed
 * query parameters from the question type and starts an async load. GetDetailAsync fills Students
 * and then CreateView chooses which collection the bound View shows and how it is grouped. For
 * picture homework, a compare mode lets the teacher pick up to six answer attachments from several
 * students and send them to the drawing board. The selection state is kept in three places that
 * must stay in step: each attachment's IsSelected flag, the SelectedAnswerAttachments list and
 * each student's IsSelected flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using MireRa.Collections.Generic;
using MireRa.CommonUtils;
using MireRa.ComponentModel;
using MireRa.Controls;
using MireRa.DrawingBoard.Core.Model;
using MireRa.Models.Homework;
using MireRa.Modules.Homework.Data;
using MireRa.Modules.Main;
using MireRa.Modules.OnlineTest;
using MireRa.Services;
using MireRa.Threading.Tasks;
using MireRa.Windows.Controls;

namespace MireRa.Modules.Homework
{
    /// <summary>
    /// HomeworkDetailPageView.xaml 的交互逻辑
    /// </summary>
    internal sealed partial class HomeworkDetailPageView : PageBase
    {
        /// <summary>
        /// Built once in the constructor from the question type, so every Refresh sends the same
        /// query.
        /// </summary>
        private readonly QueryParameters queryParameters;

        /// <summary>
        /// Created only on the exercise branch of CreateView; it calls OnSelectedExampleChanged
        /// whenever SelectedExample changes.
        /// </summary>
        private PropertyObserver<HomeworkDetailPageView> propertyObserver;
        /// <summary>
        /// Receives messages from the example HTML page and raises DataChanged; it is created only
        /// for exercise content.
        /// </summary>
        private CefXHRAgent cefXHRAgent;

        #region Properties
        private IQuestion currentQuestion;
        public IQuestion CurrentQuestion
        {
            get { return currentQuestion; }
            private set
            {
                if (Equals(currentQuestion, value))
                    return;
                currentQuestion = value;
                OnPropertyChanged("CurrentQuestion");
            }
        }

        private ClassInfo currentClass;
        public ClassInfo CurrentClass
        {
            get { return currentClass; }
            private set
            {
                if (Equals(currentClass, value))
                    return;
                currentClass = value;
                OnPropertyChanged("CurrentClass");
            }
        }

        private ICollectionView view;
        public ICollectionView View
        {
            get { return view; }
            private set
            {
                if (Equals(view, value))
                    return;
                view = value;
                OnPropertyChanged("View");
            }
        }

        private ObservableCollection<IQuestionDetailStudent> students;
        public ObservableCollection<IQuestionDetailStudent> Students
        {
            get { return students; }
            private set
            {
                if (Equals(students, value))
                    return;
                students = value;
                OnPropertyChanged("Students");
            }
        }

        private ObservableCollection<Attachment> selectedAnswerAttachments;
        public ObservableCollection<Attachment> SelectedAnswerAttachments
        {
            get { return selectedAnswerAttachments; }
            private set
            {
                if (Equals(selectedAnswerAttachments, value))
                    return;
                selectedAnswerAttachments = value;
                OnPropertyChanged("SelectedAnswerAttachments");
            }
        }

        /// <summary>
        /// Turning compare mode on or off also raises a change for Filter. The predicate delegate
        /// stays the same, but its result depends on this flag, so the bound view needs the
        /// notification to filter again.
        /// </summary>
        private bool isComparing;
        public bool IsComparing
        {
            get { return isComparing; }
            private set
            {
                if (isComparing == value)
                    return;
                isComparing = value;
                OnPropertyChanged("Filter");
                OnPropertyChanged("IsComparing");
            }
        }

        /// <summary>
        /// Set once in the constructor to OnFilter.
        /// </summary>
        private Predicate<object> filter;
        public Predicate<object> Filter
        {
            get { return filter; }
            private set
            {
                if (Equals(filter, value))
                    return;
                filter = value;
                OnPropertyChanged("Filter");
            }
        }

        private IQuestionDetailStudent currentStudent;
        public IQuestionDetailStudent CurrentStudent
        {
            get { return currentStudent; }
            private set
            {
                if (Equals(currentStudent, value))
                    return;
                currentStudent = value;
                OnPropertyChanged("CurrentStudent");
            }
        }

        private Example selectedExample;
        public Example SelectedExample
        {
            get { return selectedExample; }
            set
            {
                if (Equals(selectedExample, value))
                    return;
                selectedExample = value;
                OnPropertyChanged("SelectedExample");
            }
        }

        /// <summary>
        /// The HTML built from the selected example, refreshed by OnSelectedExampleChanged.
        /// </summary>
        private string address;
        public string Address
        {
            get { return address; }
            private set
            {
                if (String.Equals(address, value, StringComparison.Ordinal))
                    return;
                address = value;
                OnPropertyChanged("Address");
            }
        }

        public ICommand Refresh { get; private set; }

        public ICommand SwitchSort { get; private set; }

        public ICommand OpenHomeworkAttachment { get; private set; }

        public ICommand SelectStudent { get; private set; }

        public ICommand SelectAnswerAttachment { get; private set; }

        public ICommand Compare { get; private set; }

        public ICommand IntoBoard { get; private set; }

        public ICommand ClosePopup { get; private set; }

        public ICommand Remove { get; private set; }

        public ICommand Cancel { get; private set; }

        public ICommand Shutdown { get; private set; }
        #endregion

        /// <summary>
        /// The order matters here. The question must be set before GetQueryParameters reads its
        /// type, and the collections and commands must exist before the load fills them.
        /// GetDetailAsync is async void, so the constructor returns while the request is still
        /// running.
        /// </summary>
        internal HomeworkDetailPageView(IQuestion currentQuestion, ClassInfo currentClass)
        {
            InitializeComponent();

            CurrentClass = currentClass;
            CurrentQuestion = currentQuestion;
            queryParameters = GetQueryParameters(currentQuestion, currentClass);

            Students = new ObservableCollection<IQuestionDetailStudent>();
            SelectedAnswerAttachments = new ObservableCollection<Attachment>();
            Filter = OnFilter;

            Refresh = new DelegateCommand(OnRefresh);
            SwitchSort = new DelegateCommand<bool>(OnSwitchSort);
            OpenHomeworkAttachment = new DelegateCommand<Attachment>(OnOpenHomeworkAttachment);
            SelectStudent = new DelegateCommand<IQuestionDetailStudent>(OnSelectStudent);
            SelectAnswerAttachment = new DelegateCommand<Attachment>(OnSelectAnswerAttachment);
            Compare = new DelegateCommand(OnCompare, CanCompare);
            IntoBoard = new DelegateCommand(OnIntoBoard, CanIntoBoard);
            ClosePopup = new DelegateCommand(OnClosePopup, CanClosePopup);
            Remove = new DelegateCommand<Attachment>(OnRemove);
            Cancel = new DelegateCommand(OnCancel);
            Shutdown = new DelegateCommand(Close);

            GetDetailAsync();

            DataContext = this;
        }

        private bool OnFilter(object item)
        {
            // Outside compare mode every item passes. In compare mode only students who have
            // answered pass, and any other kind of item is hidden.
            return !IsComparing || (item is IQuestionDetailStudent && ((IQuestionDetailStudent)item).IsAnswered);
        }

        private void OnSelectedExampleChanged(HomeworkDetailPageView page)
        {
            // Runs through the property observer registered in CreateView, so the address follows
            // each change of the selected example.
            Address = SelectedExample.BuildHtml();
        }

        private void OnRefresh()
        {
            GetDetailAsync();
        }

        /// <summary>
        /// A true value removes all grouping from the exercise view. A false value adds
        /// correct-rate grouping back. The command does nothing for other content types.
        /// </summary>
        private void OnSwitchSort(bool value)
        {
            if (CurrentQuestion.ContentType == ContentType.检测习题)
            {
                if (value)
                {
                    View.GroupDescriptions.Clear();
                }
                else
                {
                    View.GroupDescriptions.Add(new CorrectRateGroupDescription());
                }
            }
        }

        private void OnOpenHomeworkAttachment(Attachment attachment)
        {
            // Attachments with the TIR extension open in the interactive viewer and skip the
            // download logic.
            if (String.Equals(attachment.Extension, "TIR", StringComparison.InvariantCultureIgnoreCase))
            {
                InteractiveResourceViewerWindow.ShowDialog(this, attachment);
            }
            else
            {
                // A click during a download is ignored, so the same download is not started twice.
                if (attachment.FileState == FileState.Downloading)
                {
                    return;
                }

                if (attachment.IsDownloaded())
                {
                    // A file that is already local is opened with its associated program on a
                    // background task, and its state is reset to Normal. Otherwise the download is
                    // started without being awaited, and a later click opens the file.
                    Task.Factory.StartNew(Process.Start, attachment.LocalFileName);
                    attachment.FileState = FileState.Normal;
                }
                else
                {
                    attachment.DownloadAsync();
                }
            }
        }

        private void OnSelectStudent(IQuestionDetailStudent student)
        {
            if (student == null)
                throw new InvalidOperationException();

            // In compare mode, picking a student only sets CurrentStudent, which also enables
            // ClosePopup. Outside compare mode, the page navigates to that student's answer page.
            if (IsComparing)
            {
                CurrentStudent = student;
            }
            else
            {
                NavigationService.Navigate(new HomeworkAnswerPageView(student));
            }
        }

        private void OnSelectAnswerAttachment(Attachment answerAttachment)
        {
            // Clicking toggles the attachment. The name of the current student is stamped on it
            // when it is added, so the board can label it.
            if (answerAttachment.IsSelected)
            {
                answerAttachment.IsSelected = false;
                SelectedAnswerAttachments.Remove(answerAttachment);
            }
            else
            {
                // The cap is six. For example, with six already selected, a seventh click shows
                // the notice and returns before MarkStudentSelected, so nothing changes.
                if (SelectedAnswerAttachments.Count < 6)
                {
                    answerAttachment.IsSelected = true;
                    answerAttachment.StudentName = CurrentStudent.Name;
                    SelectedAnswerAttachments.Add(answerAttachment);
                }
                else
                {
                    MessageNotifier.Show("最多只能选中 6 个作业！", NotifyType.Information);
                    return;
                }
            }

            // Recomputes whether the owning student has every attachment selected.
            MarkStudentSelected(answerAttachment);
        }

        private void OnCompare()
        {
            IsComparing = true;
        }

        private bool CanCompare()
        {
            // Comparing is only offered after a completed load and only for picture homework.
            return Status == PageStatus.Completed && CurrentQuestion != null && CurrentQuestion.ContentType == ContentType.图片作业;
        }

        private void OnIntoBoard()
        {
            BoardMainViewModel boardMainViewModel = App.BoardViewModel;
            if (boardMainViewModel == null)
            {
                MessageNotifier.Show(@"内部错误，请尝试重启互动课堂后重试...".PadRight(16), NotifyType.Warning);
                return;
            }

            // A true result means the board limit check failed, and nothing is inserted.
            if (Core.GlobalMethod.CheckMaxBoardNum(1))
            {
                return;
            }

            // Attachments that are still downloading block the whole insert, so the board never
            // receives a partial set.
            if (SelectedAnswerAttachments.Count(predicate => predicate.FileState == FileState.Downloading) > 0)
            {
                MessageNotifier.Show("温馨提示：正在下载所选的作业，请稍候重试...", NotifyType.Warning);
                return;
            }

            // Null entries are skipped. Each remaining attachment is converted to a board image
            // tagged as homework, and then the page closes.
            boardMainViewModel.InsertImageList(SelectedAnswerAttachments.Where(attachment => attachment != null).Select(attachment => attachment.ToDisplayImg()).ToList(), SourceCategory.Homework);

            Close();
        }

        private bool CanIntoBoard()
        {
            return SelectedAnswerAttachments.Count > 0;
        }

        private void OnClosePopup()
        {
            // Clearing CurrentStudent closes the student popup. The downloads of all selected
            // attachments are then started. Parallel.ForEach returns once each async lambda
            // reaches its first await, so the downloads go on after this method returns.
            CurrentStudent = null;

            if (SelectedAnswerAttachments.Count > 0)
            {
                Parallel.ForEach(SelectedAnswerAttachments, async (attachment) => { await attachment.DownloadAsync(); });
            }
        }

        private bool CanClosePopup()
        {
            return CurrentStudent != null;
        }

        /// <summary>
        /// Marks the attachment as cancelled and clears its selection before the owning student's
        /// flag is recomputed, so that student is no longer shown as fully selected.
        /// </summary>
        private void OnRemove(Attachment attachment)
        {
            if (attachment != null)
            {
                attachment.IsSelected = false;
                attachment.FileState = FileState.Cancelled;
                MarkStudentSelected(attachment);
                SelectedAnswerAttachments.Remove(attachment);
            }
        }

        private void OnCancel()
        {
            IsComparing = false;
            CurrentStudent = null;

            // The loop runs from the end because each pass removes an item from the same list.
            for (int i = SelectedAnswerAttachments.Count - 1; i >= 0; i--)
            {
                Attachment attachment = SelectedAnswerAttachments[i];

                attachment.IsSelected = false;
                attachment.FileState = FileState.Cancelled;
                SelectedAnswerAttachments.Remove(attachment);
            }

            // Every student flag is cleared as well, because MarkStudentSelected is not called
            // here.
            foreach (IQuestionDetailStudent student in Students)
            {
                student.IsSelected = false;
            }
        }

        /// <summary>
        /// Only homework queries include the class ID. Guidance and exam queries use just the user
        /// and question ID. An unknown type throws.
        /// </summary>
        private QueryParameters GetQueryParameters(IQuestion currentQuestion, ClassInfo currentClass)
        {
            switch (currentQuestion.Type)
            {
                case QuestionType.未知:
                    throw new InvalidOperationException();
                case QuestionType.导学:
                    return new QueryGuidanceDetailParameters(App.User, currentQuestion.ID);
                case QuestionType.作业:
                    return new QueryHomeworkDetailParameters(App.User, currentQuestion.ID, currentClass.ID);
                case QuestionType.检测:
                    return new QueryExamDetailParameters(App.User, currentQuestion.ID);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private async void GetDetailAsync()
        {
            // The load indicator is disposed when this block ends, on every path, including the
            // early return.
            using (LoadIndicator(true))
            {
                IRequestResult<IQuestionDetail> result = await HomeworkService.GetDetailAsync(queryParameters);

                // Students is cleared even when the request fails, so stale rows never remain
                // after a refresh.
                Students.Clear();

                if (result.Success)
                {
                    IQuestionDetail data = result.Data;
                    if (data == null || data.Students == null || data.Question == null)
                    {
                        Status = PageStatus.Error;
                        return;
                    }

                    // Download state and per-student attachment indexes are filled in on a
                    // separate task, while the list is shown.
                    Task.Factory.StartNew(MarkAttachments, data);

                    CurrentQuestion = data.Question;

                    Students.AddRange(data.Students);

                    // CreateView runs only after Students is filled, because its non-exercise
                    // branch needs a non-empty list.
                    CreateView();
                }
                else
                {
                    string code = result.Result;
                    // Result code "000003" maps to Error, and every other failure code maps to
                    // Failed.
                    if (code == "000003")
                    {
                        Status = PageStatus.Error;
                    }
                    else
                    {
                        Status = PageStatus.Failed;
                    }
                }
            }

            // Called after Status and the data have changed, so commands such as Compare, which
            // depend on Status, are checked again.
            CommandManager.InvalidateRequerySuggested();
        }

        private void CreateView()
        {
            // Exercise content binds the view to the question's examples, sorted by Index and
            // grouped by correct rate. Other content binds it to Students, grouped by the class's
            // student groups.
            if (CurrentQuestion.ContentType == ContentType.检测习题)
            {
                ReadOnlyCollection<Example> examples = CurrentQuestion.Examples;
                if (examples == null || examples.Count == 0)
                {
                    Status = PageStatus.Error;
                    return;
                }

                View = CollectionViewSource.GetDefaultView(examples);
                View.SortDescriptions.Add(new SortDescription("Index", ListSortDirection.Ascending));
                View.GroupDescriptions.Add(new CorrectRateGroupDescription());

                cefXHRAgent = new CefXHRAgent("3000");
                cefXHRAgent.OnDataChanged += DataChanged;

                // The observer is registered before SelectedExample is assigned. That assignment
                // then triggers OnSelectedExampleChanged, which sets Address for the first
                // example.
                propertyObserver = PropertyObserver.Create(this).RegisterHandler(observer => observer.SelectedExample, OnSelectedExampleChanged);

                SelectedExample = CurrentQuestion.Examples.FirstOrDefault();
            }
            else
            {
                ObservableCollection<IQuestionDetailStudent> students = Students;
                if (students == null || students.Count == 0)
                {
                    Status = PageStatus.Error;
                    return;
                }

                View = CollectionViewSource.GetDefaultView(students);
                View.GroupDescriptions.Clear();
                View.GroupDescriptions.Add(new StudentGroupNameDescription(CreateGroupMapping()));
            }
        }

        private void DataChanged()
        {
            // Each message from the HTML page carries an op parameter that selects the action. Op
            // "1" is ignored, and any unknown op is only logged.
            string op = CefBrowserHelper.GetParameter(cefXHRAgent.Data, "op");
            switch (op)
            {
                case "2":// 查看容器中选项编辑器的数据
                    string optionName = CefBrowserHelper.GetParameter(cefXHRAgent.Data, "ot");
                    // Finds the first option whose name matches ot, ignoring case. If no option
                    // matches, nothing is shown.
                    foreach (ExampleOption option in SelectedExample.Options)
                    {
                        if (String.Equals(option.Name, optionName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            ExampleOptionDetailWindow.ShowDialog(this, option);
                            break;
                        }
                    }
                    break;
                case "12":// 打开查看备课时编写的例题 弹窗
                    ExampleDetailWindow.ShowDialog(this, SelectedExample);
                    break;
                case "13":// 打开查看备课时从图片库中选择的图片的弹窗

                    // The image window is opened through the application dispatcher, with the
                    // imgUrl value passed as the argument. Any ImageViewWindow that is already
                    // open is closed first, so at most one is shown at a time.
                    Application.Current.Dispatcher.BeginInvoke(new Action<string>(url =>
                    {
                        ImageViewWindow imageViewWindow = Application.Current.Windows.OfType<ImageViewWindow>().FirstOrDefault();
                        if (imageViewWindow != null)
                        {
                            imageViewWindow.Close();
                        }

                        imageViewWindow = new ImageViewWindow(url)
                        {
                            Owner = Window.GetWindow(this)
                        };

                        imageViewWindow.Show();
                    }), CefBrowserHelper.GetParameter(cefXHRAgent.Data, "imgUrl"));
                    break;
                case "20":// 查看备课时例题中编辑的附件
                    string id = CefBrowserHelper.GetParameter(cefXHRAgent.Data, "id");
                    // Finds the example attachment with the matching id and opens it in the video
                    // viewer. If no attachment matches, nothing opens.
                    foreach (ExampleAttachment attachment in SelectedExample.Attachments)
                    {
                        if (attachment.ID == id)
                        {
                            VideoViewerWindow.ShowDialog(this, attachment);
                            break;
                        }
                    }
                    break;
                case "1":
                    break;
                default:
                    Logger.Log.Info("【检测习题】未知动作：{0}", cefXHRAgent.Data);
                    break;
            }
        }

        private IEnumerable<IGrouping<string, IEnumerable<string>>> CreateGroupMapping()
        {
            // Takes the teacher's class whose Id equals the current class ID and flattens its
            // non-null groups. It then groups them by group name. Each key maps to the non-null
            // students' ID sequences, so groups that share a name end up under one key.
            var groups = MireRa.ClassManager.ViewModel.StudentMangerViewModel.Instance.Teacher.Classs
                                         .Where(@class => @class != null && @class.Id == CurrentClass.ID)
                                         .SelectMany(@class => @class.Groups, (@class, group) => new { class2 = @class, group })
                                         .Where(a => a.group != null)
                                         .GroupBy(a => a.group.Name, a => a.group.Students.Where(student => student != null).Select(student => student.Id));

            return groups;
        }

        private void MarkAttachments(IQuestionDetail detail)
        {
            // IsDownloaded is called on every question attachment and every answer attachment, and
            // its return value is not used here.
            foreach (Attachment attachment in CurrentQuestion.Attachments)
            {
                attachment.IsDownloaded();
            }

            foreach (IQuestionDetailStudent student in detail.Students)
            {
                if (student.Answers != null)
                {
                    // The index restarts at 1 for each student and runs across all of that
                    // student's answers. For example, two answers with 2 and 3 attachments get
                    // indexes 1 to 5.
                    int index = 1;
                    foreach (var answer in student.Answers)
                    {
                        foreach (Attachment answerAttachment in answer.Attachments)
                        {
                            answerAttachment.IsDownloaded();
                            answerAttachment.Index = index++;
                        }
                    }
                }
            }
        }

        private void MarkStudentSelected(Attachment currentAttachment)
        {
            if (currentAttachment == null)
            {
                return;
            }

            // Groups every non-null answer attachment by the student who owns it. It then keeps
            // only the groups that contain currentAttachment, which is usually the single student
            // who owns it.
            foreach (var item in Students.Where(student => student != null).SelectMany(student => student.Answers, (student, answer) => new { student, answer }).Where(a => a.answer != null).SelectMany(a => a.answer.Attachments, (a, answerAttachment) => new { a, answerAttachment }).Where(a => a.answerAttachment != null).GroupBy(a => a.a.student, a => a.answerAttachment).SelectMany(studentAnswerAttachments => studentAnswerAttachments, (studentAnswerAttachments, studentAnswerAttachment) => new { studentAnswerAttachments, studentAnswerAttachment }).Where(a => a.studentAnswerAttachment == currentAttachment).Select(a => a.studentAnswerAttachments))
            {
                // The student counts as selected only when none of their attachments is
                // unselected. For example, with 2 of 3 selected the flag is false, and with 3 of 3
                // it is true.
                item.Key.IsSelected = item.Count(attachment => attachment.IsSelected == false) == 0;
            }
        }
    }
}
