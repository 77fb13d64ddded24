/*
 * Keeps one registry of the floating classroom tool windows, keyed by their display names, and
 * opens each tool on demand: an already-registered window is shown again, otherwise a new one is
 * created, owned by the board or fallback window, and registered. The registry entry is removed
 * again when the window closes. The clock, score and record windows also raise minimize, restore
 * and maximize events. The handlers lay those windows out side by side in a minimized strip whose
 * entries and widths live in a shared dictionary, and they slide, fade and reset the windows with
 * WPF animations. The single instance is reached through the static Instance property.
 */
using MireRa.Controls;
using MireRa.Modules.Minimize;
using MireRa.Modules.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using MireRa.Modules.Tools.Clock;
using MireRa.Modules.Tools.ScreenRecorder;
using MireRa.Modules.Tools.GroupScore;
using MireRa.CommonUtils;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Threading;
using System.Linq.Expressions;
using MireRa.Interface;

namespace MireRa.Core
{
    /// <summary>
    /// 工具箱窗口业务
    /// </summary>
    public class ToolWinowManage
    {
        /// <summary>
        /// The current clock, score, record and dictionary windows; the event handlers below act on
        /// these fields, and the close handlers set the clock, score and dictionary fields back to
        /// null.
        /// </summary>
        NewCountDownWindow clockWindow;
        ScoreWindow scoreWindow;
        CounterWindow recordWindow;
        DictionaryTool dictTool;

        /// <summary>
        /// Each minimized window with the width it takes in the strip; the enumeration order of
        /// this map is what the handlers use as left-to-right placement.
        /// </summary>
        Dictionary<Window, double> dctMinimizeWidth = new Dictionary<Window, double>();//在最小化的窗口集合

        /// <summary>
        /// Snapshot of the strip taken at the start of a restore, so the strip can be rebuilt
        /// without the restored window and its old last entry can still be checked.
        /// </summary>
        Dictionary<Window, double> dctTemp = new Dictionary<Window, double>();//临时窗口集合，在最小化计时器时，先保存。

        //记录所有的右侧小工具的窗口
        public Dictionary<string, Window> DicToolWindow = new Dictionary<string, Window>();

        /// <summary>
        /// Created eagerly when the class is first used, so Instance is non-null until Dispose or a
        /// null assignment clears it.
        /// </summary>
        private static ToolWinowManage _instance = new ToolWinowManage();
        public static ToolWinowManage Instance
        {
            get
            {
                return ToolWinowManage._instance;
            }
            set
            {
                // Assigning the same reference again is a no-op.
                if (ToolWinowManage._instance != value)
                {
                    ToolWinowManage._instance = value;
                }
            }
        }

        #region CreateWindow
        public void Dispose()
        {
            // Only clears the static reference; open windows and their event handlers stay alive,
            // and Instance returns null afterwards until it is set again.
            ToolWinowManage._instance = null;
        }

        public void ClearValue()
        {
            // Empties the minimized strip and its snapshot but leaves the window registry and the
            // windows themselves untouched.
            dctMinimizeWidth.Clear();
            dctTemp.Clear();
        }
        #endregion

        #region Window Manage

        /// <summary>
        /// 根据窗口名称获取窗口
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <returns></returns>
        public T GetWindow<T>(string name) where T : TWindow
        {
            Window win = GetWindow(name);
            // Casts through object, so a missing name gives null and a registered window of
            // another type throws an invalid cast.
            return (T)(object)win;
        }


        /// <summary>
        /// 根据窗口名称获取窗口
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Window GetWindow(string name)
        {
            // Returns null when no window is registered under the name.
            if (DicToolWindow.Keys.Contains(name))
                return DicToolWindow[name];
            else
                return null;
        }

        /// <summary>
        /// 根据窗口名称移除窗口
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public void RemoveWindow(string name)
        {
            if (DicToolWindow.Keys.Contains(name))
                DicToolWindow.Remove(name);
        }

        /// <summary>
        /// 根据窗口名称添加窗口
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public void AddWindow(string name, Window win)
        {
            // A duplicate name is ignored, so the first registered window keeps the name until
            // RemoveWindow drops it.
            if (!DicToolWindow.Keys.Contains(name))
                DicToolWindow.Add(name, win);
        }

        /// <summary>
        /// 打开聚光灯
        /// </summary>
        public void OpenSpotLight()
        {
            //埋点统计 小工具-聚光灯
            App.Statistics.Behavior(ICModuleEnum.Tool_SpotLight);
            Window win = GetWindow("聚光灯");
            if (win == null)
            {
                win = CreateWindow<SpotLightWin>(false);
                win.Topmost = true;
                AddWindow("聚光灯", win);
                // Switched off for as long as the spotlight exists and switched back on in the
                // close handler.
                KeyboardMonitor.Instance.SetCallNext(false);
                // Declared before the lambda is assigned so the lambda can refer to itself and
                // unsubscribe on close.
                EventHandler closed = null;
                closed = (s, e) =>
                {
                    // Detaching first keeps the handler from holding on to the closed window.
                    win.Closed -= closed;
                    RemoveWindow("聚光灯");
                    KeyboardMonitor.Instance.SetCallNext(true);
                };
                win.Closed += closed;
            }
            
            // Runs for both a new and a reused window, bringing an existing spotlight to the
            // front.
            win.Show();
            win.Activate();
        }

        /// <summary>
        /// 打开高拍仪
        /// </summary>
        public void OpenPhoto()
        {
            App.Statistics.Behavior(ICModuleEnum.高拍仪);
            Window win = GetWindow("高拍仪");
            if (win == null)
            {
                win = CreateWindow<PhotoWindow>(false);
                AddWindow("高拍仪", win);
                // Dropping the registry entry on close makes the next OpenPhoto create a fresh
                // window.
                win.Closed += (a, b) => RemoveWindow("高拍仪");
            }
            win.Show();
            win.Activate();
        }

        /// <summary>
        /// 打开计时器
        /// </summary>
        public void OpenClock()
        {
            //埋点统计 小工具-计时器
            App.Statistics.Behavior(ICModuleEnum.Tool_Clock);
            Window win = GetWindow("计时器");
            if (win == null)
            {
                clockWindow = CreateWindow<NewCountDownWindow>(true);
                // Set again after CreateWindow, so the owner is the board window only when that
                // window is visible and maximized at this moment.
                clockWindow.Owner = GetBoardOwner();
                clockWindow.OnMinmizeTrans += ClockWindow_OnMinmizeTrans;
                clockWindow.OnMaximizeTrans += ClockWindow_OnMaximizeTrans;
                clockWindow.OnRestoreTrans += ClockWindow_OnRestoreTrans;
                AddWindow("计时器", clockWindow);
                // Closing clears every trace of the clock: registry entry, strip slot, the three
                // handlers and the field, so the next call builds a new window.
                clockWindow.Closed += (a, b) =>
                {
                    RemoveWindow("计时器");
                    dctMinimizeWidth.Remove((Window)a);
                    clockWindow.OnMinmizeTrans -= ClockWindow_OnMinmizeTrans;
                    clockWindow.OnMaximizeTrans -= ClockWindow_OnMaximizeTrans;
                    clockWindow.OnRestoreTrans -= ClockWindow_OnRestoreTrans;
                    clockWindow = null;
                };
            }
            else
            {
                clockWindow = win as NewCountDownWindow;
                // A minimized clock is expanded again rather than shown as-is: the normal zone is
                // made opaque, the hide timer reset, the window maximized and moved back to its
                // last point.
                if (clockWindow.IsMinimize)
                {
                    clockWindow.NormalZone.Opacity = 1;
                    clockWindow.ResetHideMouseTimer();
                    clockWindow.DragWindow_Maximize();
                    clockWindow.tvViewModel.ReturnToLastPoint();
                }
            }
            clockWindow.Show();
            clockWindow.Activate();
        }

        /// <summary>
        /// 小工具最大化时将透明度设置为1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClockWindow_OnMaximizeTrans(object sender, EventArgs e)
        {
            // A non-zero last offset is restored with each axis clamped at 0, for example (-30,
            // 120) becomes (0, 120), and then cleared so a later maximize without a saved offset
            // falls back to the default.
            if (clockWindow.lastTranslate.X != 0 || clockWindow.lastTranslate.Y != 0)
            {
                clockWindow.myTranslate.X = Math.Max(0, clockWindow.lastTranslate.X);
                clockWindow.myTranslate.Y = Math.Max(0, clockWindow.lastTranslate.Y);
                
                clockWindow.lastTranslate.Y = 0;
                clockWindow.lastTranslate.X = 0;
            }
            else
            {
                // With no saved offset the window is placed 10 units in from the top-left.
                clockWindow.myTranslate.X = 10;
                clockWindow.myTranslate.Y = 10;
            }
            // A maximized window has no minimized neighbours to its left, so its margin goes back
            // to 0 before the fade-in.
            clockWindow._maxLeftMargin = 0;
            PlayOpacityAnimation(clockWindow);
            // The mouse-hide timer is stopped on minimize and restarted here; the null check
            // covers a window where it was never created.
            if (clockWindow._hideMouseTimer != null)
            {
                clockWindow._hideMouseTimer.Start();
            }
        }

        /// <summary>
        /// The record window is created elsewhere and only handed in here, so it never enters the
        /// name registry; the manager just joins it to the minimized strip and removes its strip
        /// entry when it closes.
        /// </summary>
        internal void AddRecordWindow(CounterWindow recordWindow)
        {
            this.recordWindow = recordWindow;
            this.recordWindow.OnMinmizeTrans += RecordWindow_OnMinmizeTrans;
            this.recordWindow.OnRestoreTrans += RecordWindow_OnRestoreTrans;
            this.recordWindow.OnMaximizeTrans += RecordWindow_OnMaximizeTrans;
            this.recordWindow.Closed += (a, b) => dctMinimizeWidth.Remove((Window)a);
        }

        /// <summary>
        /// 小工具最大化时将透明度设置为1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RecordWindow_OnMaximizeTrans(object sender, EventArgs e)
        {
            // Unlike the clock and score handlers, the saved offset is used only when both X and Y
            // are non-zero, without clamping and without a default position.
            if (recordWindow.lastTranslate.X != 0 && recordWindow.lastTranslate.Y != 0)
            {
                recordWindow.myTranslate.X = recordWindow.lastTranslate.X;
                recordWindow.myTranslate.Y = recordWindow.lastTranslate.Y;
                recordWindow.lastTranslate.Y = 0;
                recordWindow.lastTranslate.X = 0;
            }
            recordWindow._maxLeftMargin = 0;
            PlayOpacityAnimation(recordWindow);
        }

        private void RecordWindow_OnRestoreTrans(object sender, EventArgs e)
        {
            // The strip is copied, cleared and refilled without any record window, which keeps the
            // other entries in their previous order.
            dctTemp = new Dictionary<Window, double>(dctMinimizeWidth);
            dctMinimizeWidth.Clear();
            foreach (var item in dctTemp)
            {
                if (!(item.Key is CounterWindow))
                {
                    dctMinimizeWidth.Add(item.Key, item.Value);
                }
            }
            double xPosition = 0;
            // If the restored window was the last strip entry, only it is animated to x = 0 and
            // the others stay put; on an empty strip the default pair has a null key, so this test
            // fails and the loop below does nothing.
            if (dctTemp.LastOrDefault().Key is CounterWindow)
            {
                PlayXPropertyAnimation(recordWindow, xPosition);
                return;
            }
            // Each remaining window slides to the width of the entry before it, not a running sum:
            // with [clock 200, score 232] left, the clock goes to 0 and the score to 200.
            foreach (var item in dctMinimizeWidth)
            {
                PlayXPropertyAnimation(item.Key as DragWindow, xPosition);
                xPosition = item.Value;
            }
        }

        private void ClockWindow_OnRestoreTrans(object sender, EventArgs e)
        {
            // Same rebuild and slide as the record restore, with clock windows taken out of the
            // strip.
            dctTemp = new Dictionary<Window, double>(dctMinimizeWidth);
            dctMinimizeWidth.Clear();
            foreach (var item in dctTemp)
            {
                if (!(item.Key is NewCountDownWindow))
                {
                    dctMinimizeWidth.Add(item.Key, item.Value);
                }
            }
            double xPosition = 0;
            if (dctTemp.LastOrDefault().Key is NewCountDownWindow)
            {
                PlayXPropertyAnimation(clockWindow, xPosition);
                return;
            }
            foreach (var item in dctMinimizeWidth)
            {
                PlayXPropertyAnimation(item.Key as DragWindow, xPosition);
                xPosition = item.Value;
            }
        }

        private void ScoreWindow_OnRestoreTrans(object sender, EventArgs e)
        {
            // Same rebuild and slide as the record restore, with score windows taken out of the
            // strip.
            dctTemp = new Dictionary<Window, double>(dctMinimizeWidth);
            dctMinimizeWidth.Clear();
            foreach (var item in dctTemp)
            {
                if (!(item.Key is ScoreWindow))
                {
                    dctMinimizeWidth.Add(item.Key, item.Value);
                }
            }
            double xPosition = 0;
            if (dctTemp.LastOrDefault().Key is ScoreWindow)
            {
                PlayXPropertyAnimation(scoreWindow, xPosition);
                return;
            }
            foreach (var item in dctMinimizeWidth)
            {
                PlayXPropertyAnimation(item.Key as DragWindow, xPosition);
                xPosition = item.Value;
            }
        }

        private void RecordWindow_OnMinmizeTrans(object sender, EventArgs e)
        {
            // A second minimize while a record window is already in the strip returns at once;
            // otherwise it takes a fixed 166-unit slot at the end.
            if (!dctMinimizeWidth.Keys.Any(o => o is CounterWindow))
                dctMinimizeWidth.Add(recordWindow, 166);
            else
                return;
            double moveMargin = 0;
            // The new window is placed after every other strip entry, so with a clock of 200 and a
            // score of 232 already there it slides to x = 432.
            foreach (var item in dctMinimizeWidth)
            {
                if (!(item.Key is CounterWindow))
                {
                    moveMargin += item.Value;
                }
            }
            PlayOpacityAnimation(recordWindow);
            PlayXPropertyAnimation(sender as DragWindow, moveMargin);
            SetMaxLeftMargin();
        }

        /// <summary>
        /// 设置小工具最大化时距离左侧的宽度
        /// </summary>
        private void SetMaxLeftMargin()
        {
            // Each strip entry gets the summed widths of the entries before it, so widths [200,
            // 166, 232] give margins 0, 200 and 366; every key must be a DragWindow.
            double width = 0;
            foreach (var item in dctMinimizeWidth)
            {
                (item.Key as DragWindow)._maxLeftMargin = width;
                width += item.Value;
            }
        }

        /// <summary>
        /// 小组评分窗口最小化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScoreWindow_OnMinmizeTrans(object sender, EventArgs e)
        {
            // The score strip width grows with the number of score controls, 50 each plus 32, so 4
            // controls take 232 units.
            if (!dctMinimizeWidth.Keys.Any(o => o is ScoreWindow))
                dctMinimizeWidth.Add(scoreWindow, ((sender as ScoreWindow).scoreControlList.Count * 50) + 32);//计算分数条的宽度
            else
                return;
            double moveMargin = 0;
            foreach (var item in dctMinimizeWidth)
            {
                if (!(item.Key is ScoreWindow))
                {
                    moveMargin += item.Value;
                }
            }
            PlayOpacityAnimation(scoreWindow);
            PlayXPropertyAnimation(sender as DragWindow, moveMargin);
            SetMaxLeftMargin();
        }

        private void PlayXPropertyAnimation(DragWindow win, double leftMargin)
        {
            // Slides the named MiniTrans transform from 64% of the view box width to the target
            // over 500 ms; HoldEnd keeps the final X after the animation ends. The window must
            // contain an element named MiniTrans.
            DoubleAnimation xAnimation = new DoubleAnimation
            {
                From = GlobalConstantCU.ViewboxWidth * 0.64,
                To = leftMargin,
                Duration = new Duration(new TimeSpan(0, 0, 0, 0, 500)),
                BeginTime = new TimeSpan(0, 0, 0, 0, 0),
                FillBehavior = FillBehavior.HoldEnd,
                AutoReverse = false
            };
            (win.FindName("MiniTrans") as TranslateTransform).BeginAnimation(TranslateTransform.XProperty, xAnimation);
            // The vertical offset is reset together with every horizontal slide.
            PlayYPropertyAnimation(win);
        }

        private void PlayYPropertyAnimation(DragWindow win)
        {
            // A zero duration jumps from the window's DefaultY straight to 0 and holds there.
            DoubleAnimation yAnimation = new DoubleAnimation
            {
                From = win.DefaultY,
                To = 0,
                Duration = new Duration(new TimeSpan(0, 0, 0, 0, 0)),
                BeginTime = new TimeSpan(0, 0, 0, 0, 0),
                FillBehavior = FillBehavior.HoldEnd,
                AutoReverse = false
            };
            (win.FindName("MiniTrans") as TranslateTransform).BeginAnimation(TranslateTransform.YProperty, yAnimation);
        }

        private void PlayOpacityAnimation(Window win)
        {
            // A 500 ms fade from fully transparent to opaque, used on both minimize and maximize.
            DoubleAnimation opacityAnimation = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = new Duration(new TimeSpan(0, 0, 0, 0, 500)),
                BeginTime = new TimeSpan(0, 0, 0, 0, 0)
            };
            win.BeginAnimation(Window.OpacityProperty, opacityAnimation);
        }

        /// <summary>
        ///  计时器窗口最小化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClockWindow_OnMinmizeTrans(object sender, EventArgs e)
        {
            // The first clock minimize stops its mouse-hide timer and uses the width of its
            // minimized zone as its strip slot; repeats return at once.
            if (!dctMinimizeWidth.Keys.Any(o => o is NewCountDownWindow))
            {
                (sender as NewCountDownWindow)._hideMouseTimer.Stop();
                dctMinimizeWidth.Add(clockWindow, (sender as NewCountDownWindow).MinimizZone.Width);
            }
            else
                return;
            double moveMargin = 0;
            foreach (var item in dctMinimizeWidth)
            {
                if(!(item.Key is NewCountDownWindow))
                {
                    moveMargin += item.Value;
                }
            }
            PlayOpacityAnimation(clockWindow);
            PlayXPropertyAnimation(sender as DragWindow, moveMargin);
            SetMaxLeftMargin();
        }

        /// <summary>
        /// 打开小组评分
        /// </summary>
        public void OpenGroupScore()
        {
            App.Statistics.Behavior(ICModuleEnum.Tool_Score);
            Window win = GetWindow("小组评分");
            if (win == null)
            {
                scoreWindow = CreateWindow<ScoreWindow>(true);
                scoreWindow.OnMinmizeTrans += ScoreWindow_OnMinmizeTrans;
                scoreWindow.OnRestoreTrans += ScoreWindow_OnRestoreTrans;
                scoreWindow.OnMaximizeTrans += ScoreWindow_OnMaximizeTrans;
                AddWindow("小组评分", scoreWindow);
                scoreWindow.Closed += (a, b) =>
                {
                    RemoveWindow("小组评分");
                    dctMinimizeWidth.Remove((Window)a);
                    scoreWindow.OnMinmizeTrans -= ScoreWindow_OnMinmizeTrans;
                    scoreWindow.OnRestoreTrans -= ScoreWindow_OnRestoreTrans;
                    scoreWindow.OnMaximizeTrans -= ScoreWindow_OnMaximizeTrans;
                    scoreWindow = null;
                };
            }
            // Only a visible, minimized score window is expanded; a new or hidden one is just
            // shown. This relies on the scoreWindow field still pointing to the registered window.
            if (scoreWindow.Visibility == Visibility.Visible)
            {
                if (scoreWindow.IsMinimize)
                    scoreWindow.DragWindow_Maximize();
            }

            scoreWindow.Show();
            scoreWindow.Activate();

        }

        /// <summary>
        /// 小组评分窗口最大化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScoreWindow_OnMaximizeTrans(object sender, EventArgs e)
        {
            if (scoreWindow.lastTranslate.X != 0 || scoreWindow.lastTranslate.Y != 0)
            {
                scoreWindow.myTranslate.X = Math.Max(0, scoreWindow.lastTranslate.X);
                scoreWindow.myTranslate.Y = Math.Max(0, scoreWindow.lastTranslate.Y);
                scoreWindow.lastTranslate.Y = 0;
                scoreWindow.lastTranslate.X = 0;
                
            }
            else
            {
                scoreWindow.myTranslate.X = 10;
                scoreWindow.myTranslate.Y = 10;
            }
            scoreWindow._maxLeftMargin = 0;
            PlayOpacityAnimation(scoreWindow);
        }

        /// <summary>
        /// 打开随机挑人
        /// </summary>
        public void OpenSelectStudent(int online = 0)
        {
            App.Statistics.Behavior(ICModuleEnum.Tool_SelectStudent);
            Window win = GetWindow("随机挑人");
            RandomSelectStudent selectStuWindow;
            if (win == null)
            {
                selectStuWindow = new RandomSelectStudent();
                selectStuWindow.Owner = GetBoardOwner();
                // Zero selects from all students, any other value from online students only, and
                // the matching toggle button is checked to show it.
                selectStuWindow.selectsonline = online==0?false:true;
                if (selectStuWindow.selectsonline)
                {
                    selectStuWindow.btnOnline.IsChecked = true;
                }
                else
                {
                    selectStuWindow.btnALL.IsChecked = true;
                }
                // The student list is loaded once at creation; a reused window is shown without
                // refreshing it.
                selectStuWindow.RefreshStudents();
                AddWindow("随机挑人", selectStuWindow);
                selectStuWindow.Closed += (a, b) =>
                {
                    RemoveWindow("随机挑人");
                    selectStuWindow = null;
                };
            }
            else
            {
                selectStuWindow = win as RandomSelectStudent;
            }
            selectStuWindow.Show();
        }

        /// <summary>
        /// 打开分组挑人
        /// </summary>
        public void OpenGroupSelect()
        {
            App.Statistics.Behavior(ICModuleEnum.Tool_GroupSelect);
            Window win = GetWindow("分组挑人");
            GroupSelectWindow selectStuWindow;
            if (win == null)
            {
                // Without groups in the current class no window is created or registered; an error
                // notice is shown instead.
                if (ClassModel.CurrentClass.Groups == null
                    || ClassModel.CurrentClass.Groups.Count == 0)
                {
                    MessageNotifier.Show("班级分组信息异常，请重新分组！", NotifyType.Error);
                    return;
                }

                selectStuWindow = new GroupSelectWindow();
                selectStuWindow.Owner = GetBoardOwner();
                AddWindow("分组挑人", selectStuWindow);
                selectStuWindow.Closed += (a, b) =>
                {
                    RemoveWindow("分组挑人");
                    selectStuWindow = null;
                };
            }
            else
            {
                selectStuWindow = win as GroupSelectWindow;
            }
            selectStuWindow.Show();
        }

        /// <summary>
        /// 打开英语词典
        /// </summary>
        public void OpenEnglistDict()
        {
            Window win = GetWindow("英语词典");
            if (win == null)
            {
                dictTool = CreateWindow<DictionaryTool>(false);
                dictTool.Owner = GetBoardOwner();
                AddWindow("英语词典", dictTool);
                dictTool.Closed += (a, b) =>
                {
                    RemoveWindow("英语词典");
                    dictTool = null;
                };
            }
            else
            {
                dictTool = win as DictionaryTool;
            }
            dictTool.Show();
            dictTool.Activate();
        }

        #endregion

        /// <summary>
        /// 设置所有小工具的透明度为0
        /// </summary>
        public void SetToolWindowOpacity()
        {
            // Hides only the windows currently in the minimized strip; open, non-minimized tools
            // keep their visibility.
            foreach (var item in dctMinimizeWidth)
            {
                item.Key.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 设置所有小工具的透明度为1
        /// </summary>
        public void ResetToolWindowOpacity()
        {
            foreach (var item in dctMinimizeWidth)
            {
                // Each window is guarded on its own, so one failing window does not stop the
                // others from being shown again.
                try
                {
                    item.Key.Visibility = Visibility.Visible;
                }
                catch (Exception)
                {
                }
            }
        }

        #region Help Method

        /// <summary>
        /// 根据类型反射创建窗口
        /// </summary>
        /// <typeparam name="TWindow"></typeparam>
        /// <param name="fullScreen"></param>
        /// <returns></returns>
        private TWindow CreateWindow<TWindow>(bool fullScreen) where TWindow : Window
        {
            // Builds and compiles a `new TWindow()` expression on every call, so TWindow needs a
            // public parameterless constructor.
            TWindow win0 = System.Linq.Expressions.Expression
                .Lambda<Func<TWindow>>(System.Linq.Expressions.Expression.New(typeof(TWindow)))
                .Compile().Invoke();
            win0.Owner = GetBoardOwner();
            // Full-screen tools cover the primary screen from its top-left corner; others keep
            // their own size and position.
            if (fullScreen)
            {
                win0.Height = SystemParameters.PrimaryScreenHeight;
                win0.Width = SystemParameters.PrimaryScreenWidth;
                win0.Left = 0;
                win0.Top = 0;
            }

            return win0;
        }

        /// <summary>
        /// 获取白板窗口
        /// </summary>
        /// <returns></returns>
        private Window GetBoardOwner()
        {
            var boardWin = App.BoardWindow as Window;
            // Without a board window the fallback window owns the tools.
            if (boardWin == null) return MinWindow.Default;

            WindowInteropHelper helper = new WindowInteropHelper(boardWin);
            // The board window's handle is created even while it is hidden; it becomes the owner
            // only when it is visible and maximized, otherwise the fallback window is used.
            helper.EnsureHandle();
            //在没有激活没有最大化白板是激活主窗口
            if (!boardWin.IsVisible || boardWin.WindowState != WindowState.Maximized)
                return MinWindow.Default;
            else
                return boardWin;
        }

        #endregion
    }
}
