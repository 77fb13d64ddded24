using System;
using MireRa.ClassManager.Model;
using MireRa.CommonUtils;
using MireRa.Device.AnswerCard;
using ClassUtils = MireRa.ClassManager.CommonUtils.Utils;

namespace MireRa.ClassManager.ViewModel
{
    /// <summary>
    /// Add/edit one student. A new student joins its class and group on Save; for an existing one
    /// the edits are kept on Save and put back on Dispose. Card numbers can come from the
    /// answer-card receiver (AutoFillCard) and pen numbers from the pen host.
    /// </summary>
    public class StudentDetailViewModel : ViewModelDetailBaseCore<StudentDetailViewModel, StudentModel>, IDisposable
    {
        public StudentDetailViewModel(StudentModel student)
        {
            Model = student;
            Model.EnableDataValidate = true;
            if (!Model.IsNew)
                BeginEdit();
        }

        public event EventHandler<NotificationEventArgs<string, bool>> RequestNotice;
        public event EventHandler<NotificationEventArgs<string, bool>> DeleteRequestNotice;

        #region Properties

        public bool IsNew
        {
            get { return Model.IsNew; }
        }

        /// <summary>
        /// 学号（遥控器编号）; a number another student of the class already has is refused.
        /// </summary>
        public long CardNumber
        {
            get { return Model.CardNumber; }
            set
            {
                if (Model.Class != null && Model.Class.ExistCardNumber(value, Model.Id))
                {
                    throw new Exception("编号已经存在，请修改！");
                }
                InnerCardNumber = value;
            }
        }

        /// <summary>
        /// Sets the card number without the duplicate check (numbers read from the receiver).
        /// </summary>
        public long InnerCardNumber
        {
            get { return Model.CardNumber; }
            set
            {
                Model.CardNumber = value;
                RaisePropertyChanged("CardNumber");
                RaisePropertyChanged("InnerCardNumber");
            }
        }

        /// <summary>
        /// 笔号; a pen number another student of the class already has is refused.
        /// </summary>
        public string PenNumber
        {
            get { return Model.PenNumber; }
            set
            {
                if (Model.Class != null && Model.Class.ExistPenNumber(value, Model.Id))
                {
                    throw new Exception("笔号已经存在，请修改！");
                }
                InnerPenNumber = value;
            }
        }

        protected string InnerPenNumber
        {
            get { return Model.PenNumber; }
            set
            {
                Model.PenNumber = value;
                RaisePropertyChanged("PenNumber");
            }
        }

        private bool autoFillCard = false;

        /// <summary>
        /// While on, a card pressed on the answer-card receiver becomes this student's number.
        /// </summary>
        public bool AutoFillCard
        {
            get { return autoFillCard; }
            set
            {
                if (autoFillCard != value)
                {
                    autoFillCard = value;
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
                        AnswerCardServer.GetInstance().ReceiveCardMsg -= StudentDetailViewModel_ReceiveCardMsg;
                    }
                    RaisePropertyChanged("AutoFillCard");
                }
            }
        }

        #endregion

        #region Commands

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
        /// Asks the view; on yes the student leaves its class.
        /// </summary>
        public DelegateCommand DeleteCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    Notify<string, bool>(DeleteRequestNotice, new NotificationEventArgs<string, bool>(string.Empty, "确定删除学生?", (result) =>
                    {
                        if (result && Model.Class != null)
                        {
                            EndEdit();
                            Model.Class.Students.Remove(Model);
                        }
                    }));
                });
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A new student gets an id and joins its class and group; an existing one keeps its edits
        /// and is moved to the group now chosen.
        /// </summary>
        public void Save()
        {
            if (Model.IsNew)
            {
                Model.Id = ClassUtils.GenerateId();
                if (Model.Class != null)
                    Model.Class.Students.Add(Model);
            }
            else
            {
                EndEdit();
                if (Model.Class != null)
                {
                    foreach (GroupModel group in Model.Class.Groups)
                    {
                        group.Students.Remove(Model);
                    }
                }
            }
            if (Model.Group != null)
            {
                Model.GroupId = Model.Group.Id;
                Model.Group.Students.Add(Model);
            }
        }

        /// <summary>
        /// Puts back unsaved edits of an existing student and lets the card receiver go.
        /// </summary>
        public virtual void Dispose()
        {
            if (AutoFillCard)
            {
                AnswerCardServer.GetInstance().Stop();
                AnswerCardServer.GetInstance().DeviceArrived -= StudentDetailViewModel_DeviceArrived;
                AnswerCardServer.GetInstance().ReceiveCardMsg -= StudentDetailViewModel_ReceiveCardMsg;
            }
            CancelEdit();
            Model.EnableDataValidate = false;
        }

        protected override StudentModel CloneModel(StudentModel source)
        {
            StudentModel clone = new StudentModel();
            CopyModelValue(source, clone);
            return clone;
        }

        /// <summary>
        /// Validation is off while copying and then taken from the source.
        /// </summary>
        protected override void CopyModelValue(StudentModel source, StudentModel copy)
        {
            copy.EnableDataValidate = false;

            copy.Id = source.Id;
            copy.Name = source.Name;
            copy.SexType = source.SexType;
            copy.CardNumber = source.CardNumber;
            copy.PenNumber = source.PenNumber;
            copy.Class = source.Class;
            copy.Group = source.Group;
            copy.GroupId = source.GroupId;
            copy.EnableDataValidate = source.EnableDataValidate;
        }

        void StudentDetailViewModel_DeviceArrived(object sender, CardReceiverEventArgs e)
        {
            AnswerCardServer.GetInstance().TurnOffAccept();
        }

        bool processingAutoCard = false;

        /// <summary>
        /// A card number another student has already is only taken when the user agrees to clear
        /// it on the other student (-1); otherwise the old number comes back.
        /// </summary>
        protected virtual void StudentDetailViewModel_ReceiveCardMsg(object sender, CardEventArgs e)
        {
            lock (this)
            {
                if (!AutoFillCard) return;
                if (processingAutoCard) return;
                if (e.CardNumber == CardNumber) return;
                processingAutoCard = true;
                var srcCardNumber = InnerCardNumber;
                InnerCardNumber = e.CardNumber;
                if (Model.Class != null && Model.Class.ExistCardNumber(e.CardNumber, Model.Id))
                {
                    String message = string.Format("编号\"{0}\" 已经存在，是否将其他学生编号重置？", e.CardNumber);
                    Notify<string, bool>(RequestNotice, new NotificationEventArgs<string, bool>(String.Empty, message, (result) =>
                    {
                        if (result)
                        {
                            foreach (var student in Model.Class.Students)
                            {
                                if (student.CardNumber == e.CardNumber && student.Id != Model.Id)
                                    student.CardNumber = -1;
                            }
                        }
                        else
                        {
                            InnerCardNumber = srcCardNumber;
                        }
                        processingAutoCard = false;
                    }));
                    return;
                }
                processingAutoCard = false;
            }
        }

        /// <summary>
        /// A pen number read from the pen host; one another student has already is only taken
        /// when the user agrees to clear it on the other student.
        /// </summary>
        public virtual void StudentDetailViewModel_ReceivePenMsg(string number)
        {
            lock (this)
            {
                if (number == PenNumber) return;
                var srcPenNumber = InnerPenNumber;
                InnerPenNumber = number;
                if (Model.Class != null && Model.Class.ExistPenNumber(number, Model.Id))
                {
                    String message = string.Format("笔号\"{0}\" 已经存在，是否将其他学生笔号重置？", number);
                    Notify<string, bool>(RequestNotice, new NotificationEventArgs<string, bool>(String.Empty, message, (result) =>
                    {
                        if (result)
                        {
                            foreach (var student in Model.Class.Students)
                            {
                                if (student.PenNumber == number && student.Id != Model.Id)
                                    student.PenNumber = string.Empty;
                            }
                        }
                        else
                        {
                            InnerPenNumber = srcPenNumber;
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Asks the view through RequestNotice; the answer goes to completed.
        /// </summary>
        protected void Request(string message, Action<bool> completed)
        {
            Notify<string, bool>(RequestNotice, new NotificationEventArgs<string, bool>(String.Empty, message, completed));
        }

        #endregion
    }
}
