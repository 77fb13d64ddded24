/*
 * Lets the user page through the course's boards and send the image of the board on screen to the
 * students of chosen groups. The window is its own data context. Its paging, send and cancel
 * commands read the shared IsSending flag, the board list from Course.Instance and the group
 * selection handed in through SelectedGroupsChanged. A send reads the saved page image, collects
 * student IDs from the selected groups and posts them on a background task. While the send runs,
 * paging, cancelling and closing are blocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using MireRa.Controls;
using MireRa.Core;
using MireRa.DrawingBoard.Core.PageManager;
using MireRa.Model;
using MireRa.Net;
using MireRa.NetTask.Protocol;
using MireRa.CommonUtils;

namespace MireRa.Modules.Main
{
    /// <summary>
    /// GroupingSendBoardWindow.xaml 的交互逻辑
    /// </summary>
    internal sealed partial class GroupingSendBoardWindow : TWindow, INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Holds the list returned by Course.Instance.BoardList. Paging and PageNumber find
        /// CurrentBoard by its position in this list.
        /// </summary>
        private readonly ObservableCollection<CourseBoard> boardCollection;
        /// <summary>
        /// The view supplies this selection list through SelectedGroupsChanged. It is null until
        /// the first change, and CanSend treats null as nothing selected.
        /// </summary>
        private IList selectedGroups;
        #endregion

        #region Commands
        public ICommand PgUp { get; private set; }

        public ICommand PgDn { get; private set; }

        public ICommand Send { get; private set; }

        public ICommand Cancel { get; private set; }

        public ICommand SelectedGroupsChanged { get; private set; }
        #endregion

        #region Properties
        private bool isSending;
        /// <summary>
        /// 正在发送
        /// </summary>
        public bool IsSending
        {
            get
            {
                return this.isSending;
            }
            private set
            {
                GroupingSendBoardWindow teachingSendBoardWindow = this;
                if (this.isSending != value)
                {
                    this.isSending = value;
                    teachingSendBoardWindow.OnPropertyChanged("IsSending");
                }
            }
        }

        private CourseBoard currentBoard;
        /// <summary>
        /// 当前板书
        /// </summary>
        public CourseBoard CurrentBoard
        {
            get
            {
                return this.currentBoard;
            }
            private set
            {
                GroupingSendBoardWindow teachingSendBoardWindow = this;
                if (!object.Equals(this.currentBoard, value))
                {
                    this.currentBoard = value;
                    // PageNumber is derived from CurrentBoard, so its change is raised here too
                    // and bindings to it refresh.
                    teachingSendBoardWindow.OnPropertyChanged("PageNumber");
                    teachingSendBoardWindow.OnPropertyChanged("CurrentBoard");
                }
            }
        }

        /// <summary>
        /// 页码
        /// </summary>
        public int PageNumber
        {
            get
            {
                int index;
                if (this.boardCollection != null)
                {
                    // The page number is one-based, so a board at index 2 shows page 3. A board
                    // missing from the list gives IndexOf -1, which shows page 0.
                    index = this.boardCollection.IndexOf(this.CurrentBoard) + 1;
                }
                else
                {
                    index = 1;
                }
                return index;
            }
        }
        #endregion

        internal GroupingSendBoardWindow()
        {
            InitializeComponent();
            // Builds thumbnail and large images from the main board's edit control before the
            // board list is read.
            this.CreateThumbnail();
            this.boardCollection = Course.Instance.BoardList;
            this.PgUp = new DelegateCommand(new Action(this.OnPgUp), new Func<bool>(this.CanPgUp));
            this.PgDn = new DelegateCommand(new Action(this.OnPgDn), new Func<bool>(this.CanPgDn));
            this.Send = new DelegateCommand(new Action(this.OnSendAsync), new Func<bool>(this.CanSend));
            this.Cancel = new DelegateCommand(new Action(this.OnCancel), new Func<bool>(this.CanCancel));
            this.SelectedGroupsChanged = new DelegateCommand<IList>(new Action<IList>(this.OnSelectedGroupsChanged));
            this.CurrentBoard = Course.Instance.CurrentBoard;
            // Bindings read the commands and CurrentBoard when the data context is set, so it is
            // assigned only after they exist.
            this.DataContext = this;
            this.Unloaded += new RoutedEventHandler(this.GroupingSendBoardWindow_Unloaded);
            this.Deactivated += new EventHandler(this.GroupingSendBoardWindow_Deactivated);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void GroupingSendBoardWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches both handlers so the window stops reclaiming focus once it is unloaded.
            this.Unloaded -= new RoutedEventHandler(this.GroupingSendBoardWindow_Unloaded);
            this.Deactivated -= new EventHandler(this.GroupingSendBoardWindow_Deactivated);
        }

        private void GroupingSendBoardWindow_Deactivated(object sender, EventArgs e)
        {
            // Reactivating on every deactivation keeps this window in front until it is unloaded.
            this.Activate();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Refuses to close while a send is in progress and allows it otherwise.
            e.Cancel = this.IsSending;
        }

        /// <summary>
        /// 板书：上一页
        /// </summary>
        private void OnPgUp()
        {
            this.SwitchBoard(true);
        }

        /// <summary>
        /// 板书：上一页
        /// </summary>
        private bool CanPgUp()
        {
            return !this.IsSending && this.boardCollection.IndexOf(this.CurrentBoard) > 0;
        }

        /// <summary>
        /// 板书：下一页
        /// </summary>
        private void OnPgDn()
        {
            this.SwitchBoard(false);
        }

        private bool CanPgDn()
        {
            // With five boards, index 4 gives 4 < 4, so the next-page command is disabled on the
            // last page.
            return !this.IsSending && this.boardCollection.IndexOf(this.CurrentBoard) < this.boardCollection.Count - 1;
        }

        /// <summary>
        /// 选中组改变
        /// </summary>
        private void OnSelectedGroupsChanged(IList selectedItems)
        {
            this.selectedGroups = selectedItems;
        }

        private async void OnSendAsync()
        {
            // Setting IsSending first makes the paging, send and cancel checks return false, so
            // the same send cannot be started twice.
            this.IsSending = true;
            try
            {
                // Both arguments are built inside the try, so a missing page image or a failed
                // post ends up in the catch below.
                await this.SendCore(this.GetSelectedBoardData(), this.GetSelectedStudentIDs());
            }
            catch (Exception)
            {
                // A failed send unlocks the window and keeps the selection so it can be sent again.
                this.IsSending = false;
                CommandManager.InvalidateRequerySuggested();
                return;
            }
            this.IsSending = false;
            // Empties the selection list received from the view, so CanSend stays false until
            // groups are chosen again.
            this.selectedGroups.Clear();
            // Asks WPF to re-run the commands' Can checks now that IsSending and the selection
            // have changed.
            CommandManager.InvalidateRequerySuggested();
            MessageNotifier.Show("板书发送成功！", NotifyType.Success);
        }

        /// <summary>
        /// 发送
        /// </summary>
        private bool CanSend()
        {
            return !this.IsSending && this.selectedGroups != null && this.selectedGroups.Count != 0;
        }

        private void OnCancel()
        {
            this.Close();
        }

        /// <summary>
        /// 取消
        /// </summary>
        private bool CanCancel()
        {
            return !this.IsSending;
        }

        #region PrivateMethods
        private void CreateThumbnail()
        {
            // Thumbnails are made only when the main board window, its view and its edit control
            // all exist; otherwise nothing happens.
            if (App.BoardWindow != null && App.BoardWindow.BoardView != null && App.BoardWindow.BoardView.EditControl != null)
            {
                ThumbnailImageManage.CreateThumbnailAndBigImages(App.BoardWindow.BoardView.EditControl, 60, 1.0);
            }
        }

        private void SwitchBoard(bool pgUp)
        {
            // Going up from index 0 gives -1, which the range check below ignores, so CurrentBoard
            // stays unchanged.
            int index = this.boardCollection.IndexOf(this.CurrentBoard) + (pgUp ? -1 : 1);
            if (index >= 0 && index < this.boardCollection.Count)
            {
                this.CurrentBoard = this.boardCollection[index];
            }
        }

        /// <summary>
        /// 获取选中的板书数据
        /// </summary>
        private List<BoardBusinessData> GetSelectedBoardData()
        {
            // Only the current board is sent, as a one-item list holding the saved
            // page_{PageGuid}.jpg from the board writings folder and that board's background
            // colour. File.ReadAllBytes throws if the image does not exist.
            return new List<BoardBusinessData>(){ new BoardBusinessData() {
          BoardData = File.ReadAllBytes(Path.Combine(GlobalConstant.ClassData_BoardWritings, string.Format("page_{0}.jpg", this.CurrentBoard.PageGuid))), 
          BackgroundColor = BoardService.GetCurrentBoardBackgroundColor(this.CurrentBoard) } };
        }

        /// <summary>
        /// 获取学生ID集合
        /// </summary>
        private List<string> GetSelectedStudentIDs()
        {
            // Selected items that are not GroupModel are skipped. A student in two selected groups
            // appears twice, because SelectMany keeps duplicates.
            return ((IEnumerable<GroupModel>  )selectedGroups.OfType<GroupModel>()).SelectMany<GroupModel, StudentModel>((Func<GroupModel, IEnumerable<StudentModel>>)(group => group.Students)).Select<StudentModel, string>((Func<StudentModel, string>)(student => student.Id)).ToList<string>();
        }

        /// <summary>
        /// 发送板书
        /// </summary>
        private Task SendCore(List<BoardBusinessData> boardData, List<string> studentIDs)
        {
            return Task.Factory.StartNew((Action)(() =>
            {
                // The condition is never true, so this only waits about 1024 milliseconds on the
                // worker thread before posting.
                SpinWait.SpinUntil((Func<bool>)(() => false), 1024);
                // This runs on the task's thread. An exception here faults the returned task and
                // is rethrown at the await in OnSendAsync.
                BoardSender.Instance.PostData(boardData, studentIDs, BoardType.Background, false);
            }));
        }
        #endregion
    }
}
