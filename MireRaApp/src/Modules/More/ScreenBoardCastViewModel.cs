/*
 * Coordinates the screen-broadcast panel of the board window by tracking a BoardCastStatus and
 * playing 200 ms slide and fade animations on the right-hand function control as broadcasting
 * opens and closes. SetOpenAnimation moves the state to Opening, slides the broadcast control in
 * and slides the function buttons out. SetCastingStatus then moves the state to BoardCasting.
 * CloseCommand runs CloseExecute only in that state, which reverses the slides, stops
 * TeacherShower and clears the broadcast flags in MutualFuncHelper. The three converters at the
 * end map the state to Visibility, so a view can show a different element for each phase.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using MireRa.CommonUtils;
using MireRa.Modules.More;
using MireRa.Modules.Main;
using MireRa.Core;
using MireRa.Net;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using MireRa.Windows;

namespace MireRa.Modules.More
{
    /// <summary>
    /// 屏幕广播窗口 BoardCastWindow 的 ViewModel
    /// </summary>
    public class ScreenBoardCastViewModel : ObservableObject
    {
        public event Action OnCastingStatus;
        BoardCastStatus _currentStatus;

        private readonly ScreenBoardCastControl screenBoardCastControl;
        /// <summary>
        /// Keeps the control whose sbOutter storyboard SetCastingStatus stops, and builds
        /// CloseCommand with CanCloseExecute as its guard, so closing is only allowed while the
        /// state is BoardCasting.
        /// </summary>
        public ScreenBoardCastViewModel(ScreenBoardCastControl ctl)
        {
            this.screenBoardCastControl = ctl;
        
            this.CloseCommand = new DelegateCommand(CloseExecute, CanCloseExecute);
        }

        /// <summary>
        /// 设置屏幕广播窗口的打开动画
        /// </summary>
        public void SetOpenAnimation()
        {
            var closeDuration = new Duration(TimeSpan.FromMilliseconds(200));
            // The panel is looked up through App.BoardWindow on each call, so BoardWindow and its
            // BoardView must already exist when this runs.
            var rfWin = App.BoardWindow.BoardView.rightFuncControl;
            var rfwAniLeft = new DoubleAnimation(0, 100, closeDuration).Frozen();
            var rfwAniRight = new DoubleAnimation(100, 0, closeDuration).Frozen();
            // The state changes before the animations start, so anything bound through
            // OpenningBoardStatusConverter becomes visible for the whole opening phase.
            this.CurrentStatus = BoardCastStatus.Opening;
            rfWin.ctlBoardCast.Visibility = Visibility.Visible;
            // The function buttons get the closing slide and the broadcast control gets the
            // opening one. With OnRight true the buttons move from 0 to 100 while the broadcast
            // control moves from 100 to 0, so one takes the other's place.
            rfWin.rightFuncTrans.BeginAnimation(TranslateTransform.XProperty, GetOffsetXAnimation(rfWin.OnRight, false));
            rfWin.boardCastTrans.BeginAnimation(TranslateTransform.XProperty, GetOffsetXAnimation(rfWin.OnRight, true));
            // The main zone fades from full to zero opacity over the same 200 ms as the slides.
            rfWin.MainZone.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(1, 0, closeDuration).Frozen());
        }


        public void SetCastingStatus()
        {
            // Entering BoardCasting enables CloseCommand through the requery in the CurrentStatus
            // setter, and the outer storyboard on the control is stopped.
            this.CurrentStatus = BoardCastStatus.BoardCasting;
            this.screenBoardCastControl.sbOutter.Stop();
        }
        /// <summary>
        /// 获取当前状态
        /// </summary>
        public BoardCastStatus CurrentStatus
        {
            get { return _currentStatus; }
            // Assigning the current value does nothing. A real change raises both notification
            // paths and then asks WPF to requery commands, which re-evaluates CanCloseExecute for
            // the close button.
            set
            {
                if (_currentStatus != value)
                {
                    _currentStatus = value;
                    OnPropertyChanged("CurrentStatus");
                    Notify("CurrentStatus");
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }
        private DelegateCommand closeCommand;
        public DelegateCommand CloseCommand
        {
            get
            {
                return closeCommand;
            }
            private set
            {
                if (object.Equals(closeCommand, value))
                    return;
                closeCommand = value;
                OnPropertyChanged("CloseCommand");
            }
        }

        /// <summary>
        /// Close is only possible in BoardCasting. During Opening or Closing the command stays
        /// disabled, so a second close cannot start while the panel is closing.
        /// </summary>
        private bool CanCloseExecute()
        {
            if (this.CurrentStatus != BoardCastStatus.BoardCasting)
            {
                return false;
            }
            return true;
        }

        public void CloseExecute()
        {
            var closeDuration = new Duration(TimeSpan.FromMilliseconds(200));
            var rfWin = App.BoardWindow.BoardView.rightFuncControl;

            var rfwAniRight = new DoubleAnimation(0, 100, closeDuration).Frozen();
            var rfwAniLeft = new DoubleAnimation(100, 0, closeDuration).Frozen();
            // Closing is entered first, which disables CloseCommand at once and shows elements
            // bound through ClosingBoardStatusConverter.
            this.CurrentStatus = BoardCastStatus.Closing;

            // These are the reverse of SetOpenAnimation: the function buttons slide back to 0, the
            // broadcast control slides out to plus or minus 100, and the main zone fades back to
            // full opacity.
            rfWin.rightFuncTrans.BeginAnimation(TranslateTransform.XProperty, GetOffsetXAnimation(rfWin.OnRight, true));
            rfWin.boardCastTrans.BeginAnimation(TranslateTransform.XProperty, GetOffsetXAnimation(rfWin.OnRight, false));
            rfWin.MainZone.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, 1, closeDuration).Frozen());
            // The broadcast control is collapsed in the same step that starts the 200 ms
            // animations.
            rfWin.ctlBoardCast.Visibility = Visibility.Collapsed;

            // After the visual changes, the teacher screen sharing is stopped and the
            // ScreenBroadcast module is marked off in both its window state and its network state.
            TeacherShower.Instance.Stop();
            MutualFuncHelper.Instance.UpdateModulWinState(MutualFuncModule.ScreenBroadcast, false);
            MutualFuncHelper.Instance.UpdateModulNetState(MutualFuncModule.ScreenBroadcast, false);
        }

        /// <summary>
        /// 获取左右侧按钮的移动偏移量Animation
        /// </summary>
        /// <param name="onRight">是否为偏右侧</param>
        /// <param name="isOpen">是否为打开</param>
        /// <returns></returns>
        private DoubleAnimation GetOffsetXAnimation(bool onRight, bool isOpen)
        {
            // The X offset is 100 when the panel is on the right and -100 when it is on the left.
            // Opening runs from that offset to 0 and closing runs from 0 to it; for example,
            // onRight false with isOpen true gives -100 to 0.
            var duration = new Duration(TimeSpan.FromMilliseconds(200));
            if (onRight)
            {
                return (isOpen ? new DoubleAnimation(100, 0, duration) : new DoubleAnimation(0, 100, duration)).Frozen();
            }
            else
            {
                return (isOpen ? new DoubleAnimation(-100, 0, duration) : new DoubleAnimation(0, -100, duration)).Frozen();
            }
        }
    }

    /// <summary>
    /// 将展开中的状态转换为Visibility
    /// </summary>
    public class OpenningBoardStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed straight to BoardCastStatus, so binding null or any other type
            // throws. Only Opening maps to Visible, and every other state maps to Collapsed.
            return (BoardCastStatus)value == BoardCastStatus.Opening ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings are supported; converting back always throws.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 将收回中的状态转换为Visibility
    /// </summary>
    public class ClosingBoardStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Closing maps to Visible; the value must be a boxed BoardCastStatus or the cast
            // throws.
            return (BoardCastStatus)value == BoardCastStatus.Closing ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// 将广播中的状态转换为Visibility
    /// </summary>
    public class BoardCastingStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only BoardCasting maps to Visible; the value must be a boxed BoardCastStatus or the
            // cast throws.
            return (BoardCastStatus)value == BoardCastStatus.BoardCasting ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
