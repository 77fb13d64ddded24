using System.Linq;
using System.Windows;
using System.Windows.Input;
using MireRa.CommonUtils;
using MireRa.Core;
using MireRa.Modules.InterVote;
using MireRa.Modules.WorkShow;

namespace MireRa.Modules.Main
{
    /// <summary>
    /// Commands of the board's function panel. While an interactive function that excludes the
    /// others runs (an exercise, the screen broadcast) the panel is disabled (RightPanleStateChanged).
    /// </summary>
    public class RightFuncControlVM : ViewModelBase
    {
        private bool isPanelEnabled = true;

        /// <summary>
        /// The window the side board (inner board) is opened over when an online test asks for it:
        /// the board window.
        /// </summary>
        public Window onlineTestWindow
        {
            get { return App.BoardWindow as Window; }
        }

        public RightFuncControlVM()
        {
            StuAnswerCommand = new DelegateCommand(() => SetStuAnswer(false));
            WorkShowCommand = new DelegateCommand(() => SetWorkShow(false));
            ClockCommand = new DelegateCommand(() => ToolWinowManage.Instance.OpenClock());
            GroupScoreCommand = new DelegateCommand(() => ToolWinowManage.Instance.OpenGroupScore());
            SelectStudentCommand = new DelegateCommand(() => ToolWinowManage.Instance.OpenSelectStudent());
            GroupSelectCommand = new DelegateCommand(() => ToolWinowManage.Instance.OpenGroupSelect());
        }

        public ICommand StuAnswerCommand { get; private set; }

        public ICommand WorkShowCommand { get; private set; }

        public ICommand ClockCommand { get; private set; }

        public ICommand GroupScoreCommand { get; private set; }

        public ICommand SelectStudentCommand { get; private set; }

        public ICommand GroupSelectCommand { get; private set; }

        public bool IsPanelEnabled
        {
            get { return isPanelEnabled; }
            private set
            {
                if (isPanelEnabled == value) return;
                isPanelEnabled = value;
                RaisePropertyChanged("IsPanelEnabled");
            }
        }

        /// <summary>
        /// Enables (true) or disables (false) the panel.
        /// </summary>
        public void RightPanleStateChanged(bool isEnabled)
        {
            IsPanelEnabled = isEnabled;
        }

        /// <summary>
        /// Opens the class answer (vote) window, or brings it forward. isMin: opened while the board
        /// is minimized (the phone remote), so closing it minimizes the board again.
        /// </summary>
        public void SetStuAnswer(bool isMin)
        {
            var window = Application.Current.Windows.OfType<StudentAnswerWindow>().FirstOrDefault();
            if (window == null)
            {
                window = new StudentAnswerWindow { Owner = App.BoardWindow as Window };
                window.IsOpenFromMininze = isMin;
                window.Show();
            }
            window.Activate();
        }

        /// <summary>
        /// Opens the class work window, or brings it forward; isMin as for SetStuAnswer.
        /// </summary>
        public void SetWorkShow(bool isMin)
        {
            var window = Application.Current.Windows.OfType<WorkWindow>().FirstOrDefault();
            if (window == null)
            {
                window = new WorkWindow { Owner = App.BoardWindow as Window };
                window.IsOpenFromMininze = isMin;
                window.Show();
            }
            window.Activate();
        }
    }
}
