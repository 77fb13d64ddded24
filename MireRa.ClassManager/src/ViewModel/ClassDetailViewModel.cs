/*
 * Drives the dialog that adds or edits a class: it wraps a ClassModel, lets the user pre-create
 * extra students, and takes card numbers from the shared AnswerCardServer reader. For an existing
 * class the constructor calls BeginEdit, which pairs with EndEdit in ConfirmSave and CancelEdit in
 * CancelSaveCommand. Extra students are created and saved into the original class as soon as
 * NewStudentsCount grows. Shrinking the count or calling Dispose takes them out again, unless
 * ConfirmSave has already committed and cleared them. Incoming card messages fill the teacher
 * card, the starting card number or the selected new student's card, and duplicates are settled
 * through a RequestNotice question whose answer comes back in a callback.
 */
using System;
using MireRa.CommonUtils;
using MireRa.ClassManager.CommonUtils;
using Utils = MireRa.ClassManager.CommonUtils.Utils;
using MireRa.ClassManager.Locators;
using MireRa.ClassManager.Model;
using MireRa.Device.AnswerCard;
using System.Collections.ObjectModel;

namespace MireRa.ClassManager.ViewModel
{
    public class ClassDetailViewModel : ViewModelDetailBaseCore<ClassDetailViewModel, ClassModel>, IDisposable
    {
        /// <summary>
        /// The instance passed to the constructor, which is also assigned to Model; new students
        /// are created in and removed from this class.
        /// </summary>
        ClassModel orgClass;
        public ClassDetailViewModel(ClassModel classItem)
        {
            orgClass = classItem;

            Model = classItem;
            Model.EnableDataValidate = true;
            // A class without an Id is treated as new, and ConfirmSave gives it an Id.
            IsNew = string.IsNullOrEmpty(Model.Id);
            WindowTitle = IsNew ? "添加班级信息" : "修改班级信息";

            if (!IsNew)
                BeginEdit();

            // Offers 1 up to the remaining room as choices. With a limit of 60 and 45 students
            // that is 1 to 15, and a full class gets an empty list.
            for (int i = 1; i <= ClassModel.MAX_STUDENTS_COUNT - OrgClass.Students.Count; i++)
            {
                NewStudentsCounts.Add(i);
            }
        }

        public void Dispose()
        {
            // The reader is stopped and its handlers detached only if auto-fill is still on when
            // the dialog goes away.
            if (AutoFillCard)
            {
                AnswerCardServer.GetInstance().Stop();
                AnswerCardServer.GetInstance().DeviceArrived -= StudentDetailViewModel_DeviceArrived;
                AnswerCardServer.GetInstance().ReceiveCardMsg -= StudentDetailViewModel_ReceiveCardMsg;
            }

            // Anything still cached was never confirmed, so it is taken back out of the original
            // class before its view model is disposed.
            foreach (var item in newStudents)
            {
                OrgClass.Students.RemoveById(item.Model.Id);
                item.Dispose();
            }
        }

        protected override ClassModel CloneModel(ClassModel source)
        {
            ClassModel clone = new ClassModel();
            CopyModelValue(source, clone);
            return clone;
        }

        /// <summary>
        /// Copies only Id, Name, the two card settings and the flags; students and groups are not
        /// part of the copy. Validation is turned off first so the assignments run without it, and
        /// then it is set back to the source's setting.
        /// </summary>
        protected override void CopyModelValue(ClassModel source, ClassModel copy)
        {

            copy.EnableDataValidate = false;

            copy.Id = source.Id;
            copy.Name = source.Name;
            copy.TeacherCardNumber = source.TeacherCardNumber;
            copy.CardNumberStart = source.CardNumberStart;
            copy.EnableDataValidate = source.EnableDataValidate;
            copy.HasChanged = source.HasChanged;
        }

        #region 
        public event EventHandler Committed;
        public event EventHandler<NotificationEventArgs<string, bool>> RequestNotice;
        #region ConfirmSaveCommand
        public DelegateCommand ConfirmSaveCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    this.ConfirmSave();
                });
            }
        }

        /// <summary>
        /// A new class gets an Id, StudentCount generated students, GroupCount groups and a place
        /// in the teacher's class list. An existing class just ends its edit. In both cases the
        /// cached new students are saved, disposed and cleared, so a later Dispose no longer
        /// removes them.
        /// </summary>
        public void ConfirmSave()
        {
            if (IsNew)
            {
                Model.Id = Utils.GenerateId();

                var groupVM = new GroupsViewModel(Model);
                // Students are created before the groups are saved because GroupsViewModel.Save
                // deals out whatever students the class holds at that moment.
                for (int i = 0; i < Model.StudentCount; i++)
                {
                    var stmodel = Model.CreateNewStudent();
                    // Numbering starts at 0 and is padded to two digits, so a class of 3 gets
                    // 学生00, 学生01 and 学生02.
                    stmodel.Name = string.Format("学生{0:D2}", i);
                    using (var vm = new StudentDetailViewModel(stmodel))
                    {
                        vm.Save();
                    }
                }

                // The GroupsViewModel constructor already made one group, and this resizes it to
                // GroupCount before Save spreads the students across the groups.
                groupVM.CreateGroups(Model.GroupCount);
                groupVM.Save();

                StudentMangerViewModel.Instance.Teacher.Classs.Add(Model);
            }
            else
            {
                EndEdit();
            }


            foreach (var item in newStudents)
            {
                item.Save();
                item.Dispose();
            }

            newStudents.Clear();
            OnCommitted(EventArgs.Empty);
            Model.EnableDataValidate = false;
        }
        #endregion

        #region ResetTelecontrollerCommand
        public DelegateCommand ResetTelecontrollerCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (IsNew)
                        throw new NotImplementedException();

                    // Commits the pending edit first, so the renumbering starts from the
                    // CardNumberStart value now in the model.
                    EndEdit();
                    long cardStart = Model.CardNumberStart;
                    // Gives every student the next consecutive number in list order, with no
                    // duplicate check. A start of 100 with three students gives 100, 101 and 102.
                    foreach (var item in Model.Students)
                    {
                        item.CardNumber = cardStart++;
                    }
                    OnCommitted(EventArgs.Empty);
                });
            }
        }
        #endregion

        #region CancelSaveCommand

        public DelegateCommand CancelSaveCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Only an existing class has an edit to cancel. Setting the count to 0 also
                    // removes every cached student from the original class.
                    if (!IsNew)
                    {
                        CancelEdit();
                        NewStudentsCount = 0;
                    }
                });
            }
        }
        #endregion

        #region SelectNewStudent
        public DelegateCommand<StudentDetailViewModel> SelectNewStudent
        {
            get
            {
                return new DelegateCommand<StudentDetailViewModel>((mv) =>
                    {
                        SelectedNewStudent = mv;
                    });
            }
        }
        #endregion
        #endregion

        #region NewStudent

        #region Properties

        public bool IsNew { get; private set; }

        private string _windowTitle;
        /// <summary>
        /// 标题
        /// </summary>
        public string WindowTitle
        {
            get
            {
                return _windowTitle;
            }
            set
            {
                _windowTitle = value;
                RaisePropertyChanged("WindowTitle");
            }
        }

        /// <summary>
        /// Not a stored value: reading returns the cache size, and writing grows or shrinks the
        /// cache to the given size through CreateCacheStudents.
        /// </summary>
        public int NewStudentsCount
        {
            get
            {
                return NewStudents.Count;
            }
            set
            {
                CreateCacheStudents(value);
                RaisePropertyChanged("NewStudentsCount");
            }
        }

        private ObservableCollection<int> newStudentsCounts = new ObservableCollection<int>();
        public ObservableCollection<int> NewStudentsCounts
        {
            get { return newStudentsCounts; }
            set
            {
                newStudentsCounts = value;
                RaisePropertyChanged("NewStudentsCounts");
            }
        }

        private ObservableCollection<StudentDetailViewModel> newStudents = new ObservableCollection<StudentDetailViewModel>();

        /// <summary>
        /// 当班级不存在时，需要先创建学生，缓存学生，再保存班级
        /// </summary>
        public ObservableCollection<StudentDetailViewModel> NewStudents
        {
            get { return newStudents; }
        }

        private StudentDetailViewModel selectedNewStudent;
        public StudentDetailViewModel SelectedNewStudent
        {
            get { return selectedNewStudent; }
            set
            {
                if (selectedNewStudent != value)
                {
                    selectedNewStudent = value;
                    RaisePropertyChanged("SelectedNewStudent");
                }
            }
        }

        private bool autoFillCard = false;

        public bool AutoFillCard
        {
            get { return autoFillCard; }
            set
            {
                if (autoFillCard != value)
                {
                    autoFillCard = value;
                    // The handler is removed before it is added, so this path never attaches it
                    // twice; the reader is started and DeviceArrived hooked only when it is not
                    // already running.
                    if (autoFillCard)
                    {
                        AnswerCardServer.GetInstance().ReceiveCardMsg -= StudentDetailViewModel_ReceiveCardMsg;
                        AnswerCardServer.GetInstance().ReceiveCardMsg += StudentDetailViewModel_ReceiveCardMsg;

                        if (!AnswerCardServer.GetInstance().IsRunning)
                        {
                            AnswerCardServer.GetInstance().DeviceArrived += StudentDetailViewModel_DeviceArrived;

                            AnswerCardServer.GetInstance().Start();
                            AnswerCardServer.GetInstance().EnableMatch(true);
                        }
                    }
                    else
                    {
                        // Turning auto-fill off only detaches the message handler and leaves the
                        // reader running.
                        AnswerCardServer.GetInstance().ReceiveCardMsg -= StudentDetailViewModel_ReceiveCardMsg;
                    }
                }
            }
        }

        private bool autoFillCardNumberStart = false;

        public bool AutoFillCardNumberStart
        {
            get { return autoFillCardNumberStart; }
            set
            {
                if (autoFillCardNumberStart != value)
                {
                    autoFillCardNumberStart = value;
                    // Each auto-fill mode switches reader subscription on or off through
                    // AutoFillCard together with its own flag.
                    AutoFillCard = value;
                }
            }
        }

        private bool autoFillTeacherCardNumber = false;

        public bool AutoFillTeacherCardNumber
        {
            get { return autoFillTeacherCardNumber; }
            set
            {
                if (autoFillTeacherCardNumber != value)
                {
                    autoFillTeacherCardNumber = value;
                    AutoFillCard = value;
                }
            }
        }

        private ClassModel OrgClass
        {
            get
            {
                return this.orgClass;
            }
        }

        #endregion

        #region Command
        #endregion

        #region Methods
        /// <summary>
        /// Growing creates each student from the original class and saves it at once. Shrinking
        /// walks backwards from the end so that RemoveAt indexes stay valid, removing each student
        /// from the class and from the cache; going from 5 to 2 removes indexes 4, 3 and 2. A count
        /// equal to the current size enters the shrink branch, and its loop does not run.
        /// </summary>
        private void CreateCacheStudents(int count)
        {
            if (count > NewStudentsCount)
            {
                for (int i = NewStudentsCount; i < count; i++)
                {
                    StudentModel st = OrgClass.CreateNewStudent();
                    var stDetail = ViewModelLocator.GetInstance().CreateStudentDetailViewModel(st);
                    // The student's own reader handling stays off, because this dialog writes
                    // incoming card numbers into it directly.
                    stDetail.AutoFillCard = false;
                    stDetail.Save();
                    NewStudents.Add(stDetail);
                }
            }
            else
            {
                for (int i = NewStudentsCount-1; i >= count; i--)
                {
                    var vm = NewStudents[i];
                    OrgClass.Students.RemoveById(vm.Model.Id);
                    vm.Dispose();
                    NewStudents.RemoveAt(i);
                }
            }
        }

        bool processingAutoCard=false;
        void StudentDetailViewModel_DeviceArrived(object sender, CardReceiverEventArgs e)
        {
            AnswerCardServer.GetInstance().TurnOffAccept();
        }
        /// <summary>
        /// Sends a scanned card to one target in priority order: the teacher card, then the
        /// starting number, then the selected new student. While processingAutoCard is set, further
        /// messages are dropped; during a duplicate question it stays set until the Completed
        /// callback clears it.
        /// </summary>
        void StudentDetailViewModel_ReceiveCardMsg(object sender, CardEventArgs e)
        {
            lock (this)
            {
                if (!AutoFillCard) return;
                if (processingAutoCard) return;
                if (AutoFillTeacherCardNumber)
                {
                    processingAutoCard = true;
                    Model.TeacherCardNumber = e.CardNumber;
                    processingAutoCard = false;
                    return;
                }

                if (AutoFillCardNumberStart)
                {

                    processingAutoCard = true;

                    Model.CardNumberStart = e.CardNumber;
                    processingAutoCard = false;
                    return;
                }

                StudentDetailViewModel vm = SelectedNewStudent;
                if (vm == null)
                    return;
                // Scanning the card the student already holds changes nothing.
                if (e.CardNumber == vm.CardNumber)
                    return;
                processingAutoCard = true;
                // The previous number is kept so that declining the prompt can restore it.
                var srcCardNumber = vm.InnerCardNumber;
                vm.InnerCardNumber = e.CardNumber;
                // The new number is already assigned at this point; the check covers the class's
                // students and the cache, excluding this student.
                if (ExistCardNumber(e.CardNumber,vm.Model.Id))
                {

                    String message = string.Format("编号\"{0}\" 已经存在，是否将其他学生编号重置？", e.CardNumber);

                    // A yes sets the other holders of the number to -1 and a no puts back the old
                    // number. Either answer releases processingAutoCard.
                    Notify<string, bool>(RequestNotice, new NotificationEventArgs<string, bool>(String.Empty, message, (result) =>
                    {
                        if (result)
                        {
                            RestOtherEmpty(e.CardNumber, vm.Model.Id);
                        }
                        else
                        {
                            vm.InnerCardNumber = srcCardNumber;
                        }
                        processingAutoCard = false;
                    }));

                    return;
                }
                processingAutoCard = false;
            }
        }

        /// <summary>
        /// Every other student holding cardNumber gets -1, first in the class and then in the
        /// cache; the student with studentId keeps it.
        /// </summary>
        private void RestOtherEmpty(long cardNumber, string studentId)
        {
            foreach (var student in OrgClass.Students)
            {
                if (student.CardNumber == cardNumber && student.Id != studentId)
                    student.CardNumber = -1;
            }

            foreach (var student in NewStudents)
            {
                if (student.CardNumber == cardNumber && student.Model.Id != studentId)
                    student.InnerCardNumber = -1;
            }
        }

        /// <summary>
        /// The class is asked first, and the cache is scanned only when the class reports no match;
        /// the student with exceptId is ignored in both.
        /// </summary>
        private bool ExistCardNumber(long cardNumber,string exceptId)
        {
            bool exists = OrgClass.ExistCardNumber(cardNumber, exceptId);
            if (!exists)
            {
                foreach (var student in NewStudents)
                {
                    if (student.CardNumber == cardNumber && student.Model.Id != exceptId)
                    {
                        exists = true;
                        break;
                    }
                }
            }
            return exists;
        }
        #endregion
        #endregion

        #region OnCommiteted
        protected virtual void OnCommitted(EventArgs e)
        {
            // Copies the delegate to a local before the null check and call.
            EventHandler handler = this.Committed;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion


    }

    /// <summary>
    /// Pairs a value with a display name. The setters are private, so the parameterless constructor
    /// leaves both at their defaults.
    /// </summary>
    public class EnumItem<TValue>
    {
        public EnumItem()
        {
        }

        public EnumItem(TValue value, string name)
        {
            Value = value;
            Name = name;
        }

        public TValue Value { get; private set; }
        public string Name { get; private set; }
    }
}
