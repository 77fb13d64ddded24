/*
 * Holds the full-screen state of a Flash display as bindable properties and exposes two commands
 * that switch it. The full-screen command toggles IsFullScreen. When entering full screen, it
 * records the displayer's current size and parent item, and puts the displayer's MediaSource in
 * that parent's Tag, so a listener can restore the normal layout later. Both commands announce the
 * change through FullScreenEvent, and handlers tell entering from leaving by reading IsFullScreen,
 * which is already updated when the event fires. Every setter returns early on an unchanged value,
 * so PropertyChanged is raised only on real changes.
 */
using MireRa.CommonUtils;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Model.FileControls;
using MireRa.Globalization;
using System;
using System.Windows;
using System.Windows.Input;

namespace MireRa.DrawingBoard.BasicElements.FileControls.ViewModel {
    /// <summary>
    /// The commands below set neither the X/Y location nor IsMaxScreenForNormal; those keep
    /// whatever values other code assigns.
    /// </summary>
    public class FlashDisplayerViewModel : ObservableObject {
        #region 私有变量

        #region 公共变量

        /// <summary>
        /// 是否全屏
        /// </summary>
        private bool _isFullScreen;

        /// <summary>
        /// 判断全屏状态
        /// </summary>
        private string _isFullScreenTip = R.Get("Video_Tip15");

        /// <summary>
        /// 全屏按钮是否可用
        /// </summary>
        private bool _isFullScreenVisible;

        /// <summary>
        /// 非全屏高度
        /// </summary>
        private double _normalScreenHeight;

        /// <summary>
        /// 非全屏宽度
        /// </summary>
        private double _normalScreenWidth;

        /// <summary>
        /// 非全屏X坐标
        /// </summary>
        private double _normalScreenLocationX;

        /// <summary>
        /// 非全屏Y坐标
        /// </summary>
        private double _normalScreenLocationY;

        /// <summary>
        /// 用于标识全屏时，是否是在最大化状态
        /// </summary>
        private bool _isMaxScreenForNormal;

        /// <summary>
        /// 模型
        /// </summary>
        private FileModel _fileModel;

        /// <summary>
        /// 非全屏的父节点
        /// </summary>
        private DesignerItem _normalScreenParent;

        #endregion 公共变量

        #region 命令

        /// <summary>
        /// 全屏播放
        /// </summary>
        private ICommand _fullScreenCommand;

        /// <summary>
        /// 退出播放
        /// </summary>
        private ICommand _exitFullScreenCommand;

        #endregion 命令

        #endregion 私有变量

        #region 属性

        #region 属性定义

        /// <summary>
        /// 是否全屏
        /// </summary>
        public bool IsFullScreen {
            get { return _isFullScreen; }
            set {
                // An equal value returns before the tip or any notification changes, so setting
                // the same state twice has no visible effect.
                if (_isFullScreen == value) {
                    return;
                }
                // The field is assigned inside the condition, so the tip is chosen from the new
                // value: true gives Video_Tip16 and false gives Video_Tip15, which matches the
                // initial tip while not in full screen.
                IsFullScreenTip = (_isFullScreen = value)
                ? R.Get("Video_Tip16")
                : R.Get("Video_Tip15");
                OnPropertyChanged("IsFullScreen");
                // The tip's own setter already raised its notification through PropertyNames, so
                // bindings on IsFullScreenTip are notified again here.
                OnPropertyChanged("IsFullScreenTip");
            }
        }

        /// <summary>
        /// 判断全屏状态
        /// </summary>
        public string IsFullScreenTip {
            get { return _isFullScreenTip; }
            // The setter is private, so the tip changes only through IsFullScreen.
            private set {
                // Ordinal comparison means only an exact character-by-character match counts as
                // unchanged.
                if (string.Equals(_isFullScreenTip, value, StringComparison.Ordinal)) {
                    return;
                }
                _isFullScreenTip = value;
                OnPropertyChanged(PropertyNames.IsFullScreenTip);
            }
        }

        /// <summary>
        /// 全屏按钮是否可用
        /// </summary>
        public bool IsFullScreenVisible {
            get { return _isFullScreenVisible; }
            set {
                if (_isFullScreenVisible == value) {
                    return;
                }
                _isFullScreenVisible = value;
                OnPropertyChanged("IsFullScreenVisible");
            }
        }

        /// <summary>
        /// 非全屏高度
        /// </summary>
        public double NormalScreenHeight {
            get { return _normalScreenHeight; }
            set {
                // Exact double equality means any difference, however small, is treated as a
                // change and notified.
                if (_normalScreenHeight == value) {
                    return;
                }
                _normalScreenHeight = value;
                OnPropertyChanged(PropertyNames.NormalScreenHeight);
            }
        }

        /// <summary>
        /// 非全屏宽度
        /// </summary>
        public double NormalScreenWidth {
            get { return _normalScreenWidth; }
            set {
                if (_normalScreenWidth == value) {
                    return;
                }
                _normalScreenWidth = value;
                OnPropertyChanged(PropertyNames.NormalScreenWidth);
            }
        }

        /// <summary>
        /// 非全屏X坐标
        /// </summary>
        public double NormalScreenLocationX {
            get { return _normalScreenLocationX; }
            set {
                if (_normalScreenLocationX == value) {
                    return;
                }
                _normalScreenLocationX = value;
                OnPropertyChanged(PropertyNames.NormalScreenLocationX);
            }
        }

        /// <summary>
        /// 非全屏Y坐标
        /// </summary>
        public double NormalScreenLocationY {
            get { return _normalScreenLocationY; }
            set {
                if (_normalScreenLocationY == value) {
                    return;
                }
                _normalScreenLocationY = value;
                OnPropertyChanged(PropertyNames.NormalScreenLocationY);
            }
        }

        /// <summary>
        /// 模型
        /// </summary>
        public FileModel FileModel {
            get { return _fileModel; }
            set {
                // Object.Equals handles null on either side, so assigning null when the field is
                // already null raises nothing.
                if (Equals(_fileModel, value)) {
                    return;
                }
                _fileModel = value;
                OnPropertyChanged(PropertyNames.FileModel);
            }
        }

        /// <summary>
        /// 非全屏的父节点
        /// </summary>
        public DesignerItem NormalScreenParent {
            get { return _normalScreenParent; }
            set {
                if (Equals(_normalScreenParent, value)) {
                    return;
                }
                _normalScreenParent = value;
                OnPropertyChanged(PropertyNames.NormalScreenParent);
            }
        }

        /// <summary>
        /// 用于标识全屏时，是否是在最大化状态
        /// </summary>
        public bool IsMaxScreenForNormal {
            get { return _isMaxScreenForNormal; }
            set {
                if (_isMaxScreenForNormal == value) {
                    return;
                }
                _isMaxScreenForNormal = value;
                OnPropertyChanged(PropertyNames.IsMaxScreenForNormal);
            }
        }

        /// <summary>
        /// 全屏事件
        /// </summary>
        public event EventHandler<EventArgs> FullScreenEvent;

        /// <summary>
        /// 退出全屏事件
        /// </summary>
        public event EventHandler<EventArgs> ExitFullScreenEvent;

        #endregion 属性定义

        #region 命令

        /// <summary>
        /// 全屏播放
        /// </summary>
        public ICommand FullScreenCommand {
            get { return _fullScreenCommand; }
            set {
                if (Equals(_fullScreenCommand, value)) {
                    return;
                }
                _fullScreenCommand = value;
                OnPropertyChanged(PropertyNames.FullScreenCommand);
            }
        }

        /// <summary>
        /// 退出播放
        /// </summary>
        public ICommand ExitFullScreenCommand {
            get { return _exitFullScreenCommand; }
            set {
                if (Equals(_exitFullScreenCommand, value)) {
                    return;
                }
                _exitFullScreenCommand = value;
                OnPropertyChanged(PropertyNames.ExitFullScreenCommand);
            }
        }

        #endregion 命令

        #endregion 属性

        #region 构造

        /// <summary>
        /// 构造
        /// </summary>
        public FlashDisplayerViewModel() {
            //初始化变量
            InitField();

            //初始化命令
            InitCommand();
        }

        #endregion 构造

        #region 方法

        #region 私有方法

        /// <summary>
        /// 初始化变量
        /// </summary>
        private void InitField() {
            // Backing fields are written directly, so construction raises no PropertyChanged for
            // these; the buttons start usable and the player starts out of full screen.
            _isFullScreenVisible = true; // 右上角的全屏和关闭按钮是否可用
            _isFullScreen = false; // 是否全屏状态
        }

        /// <summary>
        /// 初始化命令
        /// </summary>
        private void InitCommand() {
            // The commands are created once here, but both setters are public, so the bound
            // commands can be replaced later and bindings are notified.
            FullScreenCommand = new DelegateCommand<object>(FullScreenCommandExecute);
            ExitFullScreenCommand = new DelegateCommand<object>(ExitFullScreenCommandExecute);
        }

        #endregion 私有方法

        /// <summary>
        /// 全屏播放命令执行
        /// </summary>
        public void FullScreenCommandExecute(object obj) {
            // The command parameter is expected to be the FlashDisplayer itself; its Height,
            // Width, Parent and MediaSource are read only when entering full screen.
            var flashDisplayer = obj as FlashDisplayer;
            if (IsFullScreen == false) {
                // 把播放面板转换成全屏模式
                IsFullScreen = true;
                // Size and parent are captured before any listener reacts to the event below, so
                // they describe the normal layout.
                NormalScreenHeight = flashDisplayer.Height;
                NormalScreenWidth = flashDisplayer.Width;
                NormalScreenParent = flashDisplayer.Parent as DesignerItem;
                // The parent's Tag keeps the MediaSource of the normal view, replacing whatever
                // the Tag held before.
                NormalScreenParent.Tag = flashDisplayer.MediaSource; //设置正常状态下的MediaSource
            }
            else {
                // Leaving full screen here does not touch the saved size or parent; they stay as
                // recorded at the last entry.
                IsFullScreen = false;
            }
            // The event is raised in both directions, and by now IsFullScreen already holds the
            // new state; the null check skips the call when nobody has subscribed.
            if (FullScreenEvent != null) {
                FullScreenEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// 退出播放命令执行
        /// </summary>
        private void ExitFullScreenCommandExecute(object obj) {
            // Both flags are required, so this command does nothing while the buttons are disabled
            // or in normal view, and it can never enter full screen.
            if (IsFullScreenVisible && IsFullScreen) {
                //如果已经按钮不可用或者非全屏状态，则什么都不执行
                IsFullScreen = false;
                // The same FullScreenEvent used by the toggle is raised here, with IsFullScreen
                // false, so one handler serves both ways of leaving full screen.
                if (FullScreenEvent != null) {
                    FullScreenEvent(this, new EventArgs());
                }
            }
        }

        #endregion 方法
    }
}
