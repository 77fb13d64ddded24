using System;
using MireRa.ClassManager.Model;
using MireRa.Device.AnswerCard;

namespace MireRa.ClassManager.ViewModel
{
    /// <summary>
    /// 一键配对: pairs one student after another with a clicker card (DeviceIdentification 0) or a
    /// pen (1). The first card or pen no other student has becomes this student's and
    /// SwitchStudentNotice (Data "1": the class changed) moves the view to the next student; one
    /// another student has is refused with a message.
    /// </summary>
    public class OneKeyPairStudentViewModel : StudentDetailViewModel
    {
        public OneKeyPairStudentViewModel(StudentModel student)
            : base(student)
        {
        }

        public event EventHandler<NotificationEventArgs<string, bool>> SwitchStudentNotice;

        /// <summary>
        /// Raised with true when pairing goes to pens and false when it goes to cards.
        /// </summary>
        public event Action<bool> EventStartPenService;

        /// <summary>
        /// 0: answer card, 1: pen.
        /// </summary>
        public int DeviceIdentification { get; private set; }

        /// <summary>
        /// This student got a card or pen.
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// Null until a card or pen arrives; true when it belonged to another student.
        /// </summary>
        public bool? IsExistRepeated { get; set; }

        public void CardInitializtion()
        {
            DeviceIdentification = 0;
            if (EventStartPenService != null)
                EventStartPenService(false);
        }

        public void PenInitializtion()
        {
            DeviceIdentification = 1;
            if (EventStartPenService != null)
                EventStartPenService(true);
        }

        protected override void StudentDetailViewModel_ReceiveCardMsg(object sender, CardEventArgs e)
        {
            lock (this)
            {
                if (!AutoFillCard || DeviceIdentification != 0 || IsSuccess) return;
                Paired(Model.Class != null && Model.Class.ExistCardNumber(e.CardNumber, Model.Id),
                    string.Format("编号\"{0}\" 已经配对给其他学生！", e.CardNumber),
                    () => InnerCardNumber = e.CardNumber);
            }
        }

        public override void StudentDetailViewModel_ReceivePenMsg(string number)
        {
            lock (this)
            {
                if (DeviceIdentification != 1 || IsSuccess) return;
                Paired(Model.Class != null && Model.Class.ExistPenNumber(number, Model.Id),
                    string.Format("笔号\"{0}\" 已经配对给其他学生！", number),
                    () => InnerPenNumber = number);
            }
        }

        private void Paired(bool exists, string message, Action take)
        {
            IsExistRepeated = exists;
            if (exists)
            {
                Request(message, (result) => { });
                return;
            }
            take();
            Save();
            IsSuccess = true;
            Notify<string, bool>(SwitchStudentNotice, new NotificationEventArgs<string, bool>(String.Empty, "1", (result) => { }));
        }
    }
}
