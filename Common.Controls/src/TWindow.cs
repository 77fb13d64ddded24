/*
 * Provides a chrome-styled window whose template parts (title bar, caption buttons, modal overlay,
 * busy indicator, prompt animation) are looked up in OnApplyTemplate, so each feature works only
 * if the applied style supplies that named part. Visible instances are kept in the shared
 * AllOpenedWindow list in the order they became visible. ShowDialog picks an owner from that list
 * and shows the owner's overlay through SetModal, which hiding or closing the dialog undoes.
 * IsBusy is bound to the TWindowIndicator singleton and drives the busy indicator, and a non-null
 * DataContext receives the window through its Window property.
 */
#region using
using MireRa.CommonUtils;
using MireRa.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
#endregion

namespace Common.Controls
{
    public class TWindow : Window, IWindow, IWindowBase, IBusyIndicator
    {
        private TBusyIndicator BusyIndicator;
        private Action closedSuccess;

        public Border ModalPanel;

        private Button BtnMin;
        private Button BtnMax;
        private Button BtnClose;
        System.Windows.Media.Animation.Storyboard PromptMessage;
        private TextBlock PromptText;
        private Grid rootGrid;
        private Grid promptGrid;
        private Action CallBackAction;
        /// <summary>
        /// Visible TWindow instances, appended as each becomes visible and removed when hidden, so
        /// the last item is the most recently shown window still open; ShowDialog and
        /// TWindowIndicator read it.
        /// </summary>
        public static List<TWindow> AllOpenedWindow { get; private set; }

        /// <summary>
        /// The dependency properties are registered here, and the readonly fields declared further
        /// down are assigned only in this constructor.
        /// </summary>
        static TWindow()
        {
            ToolbarContentProperty = DependencyProperty.Register("ToolbarContent", typeof(object), typeof(TWindow));
            HeaderVisibilityProperty = DependencyProperty.Register("HeaderVisibility", typeof(Visibility), typeof(TWindow)
                , new PropertyMetadata(Visibility.Visible));
            BusyIndicatorOffsetProperty = DependencyProperty.Register("BusyIndicatorOffset", typeof(Thickness), typeof(TWindow)
                , new PropertyMetadata(new Thickness(0)));
            BackgroundEffectProperty = DependencyProperty.Register("BackgroundEffect", typeof(System.Windows.Media.Effects.Effect), typeof(TWindow)
                , new PropertyMetadata(null));
            HeaderBackgroundProperty = DependencyProperty.Register("HeaderBackground", typeof(System.Windows.Media.Brush), typeof(TWindow)
                , new PropertyMetadata(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(61, 150, 210))));
            WindowViewProperty = DependencyProperty.Register("WindowView", typeof(IWindow), typeof(TWindow)
                , new PropertyMetadata(null));
            IsBusyProperty = DependencyProperty.Register("IsBusy", typeof(bool), typeof(TWindow)
                , new PropertyMetadata(false, (s, e) =>
                {
                    if (e.NewValue != e.OldValue)
                    {
                        var win = (s as TWindow);
                        // When busy turns off, BusyContent is reset to its registered default, so
                        // a message set for one busy period does not carry over to the next.
                        // Nothing happens before the template supplies BusyIndicator.
                        if (win.BusyIndicator != null)
                        {
                            win.BusyIndicator.IsBusy = win.IsBusy;
                            if (!win.IsBusy)
                                win.BusyContent = BusyContentProperty.DefaultMetadata.DefaultValue;
                        }
                    }
                }));
            BusyContentProperty = DependencyProperty.Register("BusyContent", typeof(object), typeof(TWindow), new PropertyMetadata("正在加载"));
            AllOpenedWindow = new List<TWindow>();
            // Makes WPF use the theme style keyed by TWindow, which supplies the named template
            // parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TWindow),
                new FrameworkPropertyMetadata(typeof(TWindow)));
        }
        bool _AllowBodyDragMove = true;
        bool _IsSupportModalShow = true;
        #region Constructor
        public TWindow()
        {
            new WindowBehaviorHelper(this).RepairBehavior();
            // Windows start non-resizable, so double-clicking the title does nothing until
            // ResizeMode becomes CanResize or CanResizeWithGrip; the maximize button ignores this
            // setting.
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(TWindow_DataContextChanged);
            this.MouseLeftButtonDown += TWindow_MouseLeftButtonDown;
            this.IsVisibleChanged += Window_IsVisibleChanged;
            this.Closing += TWindow_Closing;
            // IsBusy follows the shared TWindowIndicator.Instance flag, so setting that flag marks
            // every TWindow busy at once. The binding is one-way, so assigning IsBusy directly on
            // a window, as TWindowIndicator.SetBusy does, replaces it for that window.
            this.SetBinding(TWindow.IsBusyProperty, new System.Windows.Data.Binding()
            {
                Source = TWindowIndicator.Instance,
                Path = new PropertyPath("IsBusy")
            });
            this.Closed += TWindow_Closed;
        }

        private void TWindow_Closed(object sender, EventArgs e)
        {
            this.SetModal(false);
            // The success handlers run only for a true DialogResult, which exists only for windows
            // shown with ShowDialog; windows opened with Show leave it null and never fire them.
            if (this.DialogResult == true && closedSuccess != null) closedSuccess();
        }

        public event Action ClosedSuccessEvent
        {
            add => closedSuccess += value;
            remove => closedSuccess -= value;
        }

        private void TWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (Owner != null)
                Owner.Focus();
        }
        #endregion

        #region 生成模板控件对象
        /// <summary>
        /// Every part lookup uses an as-cast, so a style lacking a part leaves that feature
        /// inactive instead of throwing.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Border titleBorder = this.GetTemplateChild("titleBorder") as Border;
            rootGrid = this.GetTemplateChild("PART_MainGrid") as Grid;


            //窗体
            if (rootGrid != null)
            {
                //提示信息动画
                PromptMessage = (System.Windows.Media.Animation.Storyboard)rootGrid.Resources["PromptMessage"];
            }
            if (titleBorder != null)
            {
                titleBorder.MouseLeftButtonDown += new MouseButtonEventHandler(titleBorder_MouseLeftButtonDown);
            }
            BtnMin = this.GetTemplateChild("PART_BtnMin") as Button;
            BtnMax = this.GetTemplateChild("PART_BtnMax") as Button;
            BtnClose = this.GetTemplateChild("PART_BtnClose") as Button;
            // The caption buttons are wired only if all three parts exist; if one is missing, none
            // of them responds.
            if (BtnMin != null && BtnMax != null && BtnClose != null)
            {
                BtnMin.Click += new RoutedEventHandler(BtnMin_Click);
                BtnMax.Click += new RoutedEventHandler(BtnMax_Click);
                BtnClose.Click += new RoutedEventHandler(BtnClose_Click);
            }
            ModalPanel = this.GetTemplateChild("PART_ModalPanel") as Border;
            BusyIndicator = this.GetTemplateChild("BusyIndicator") as TBusyIndicator;
            // The TwoWay binding keeps the control's IsBusy and this window's IsBusy in step in
            // both directions, alongside the change callback registered in the static constructor.
            if (BusyIndicator != null)
            {
                BusyIndicator.SetBinding(Xceed.Wpf.Toolkit.BusyIndicator.IsBusyProperty, new System.Windows.Data.Binding()
                {
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                    Source = this,
                    Path = new PropertyPath("IsBusy"),
                });
            }
            //Debug信息
            Border debugBorder = this.GetTemplateChild("border") as Border;
            Popup debugPopup = this.GetTemplateChild("popup") as Popup;
            if (debugPopup != null && debugPopup != null)
            {
                // The debug popup is anchored to the border part, takes its rendered size and is
                // open while the busy indicator is busy.
                debugPopup.PlacementTarget = debugBorder;
                debugPopup.SetBinding(Popup.WidthProperty, new System.Windows.Data.Binding()
                {
                    Source = debugBorder,
                    Path = new PropertyPath("ActualWidth"),
                });
                debugPopup.SetBinding(Popup.HeightProperty, new System.Windows.Data.Binding()
                {
                    Source = debugBorder,
                    Path = new PropertyPath("ActualHeight"),
                });
                debugPopup.SetBinding(Popup.IsOpenProperty, new System.Windows.Data.Binding()
                {
                    Source = BusyIndicator,
                    Path = new PropertyPath("IsBusy"),
                });

            }
            PromptText = this.GetTemplateChild("PART_PromptText") as TextBlock;
            promptGrid = this.GetTemplateChild("promptGrid") as Grid;
        }
        #endregion

        #region 显示操作完成的提示信息
        void PromptMessage_Completed(object sender, EventArgs e)
        {
            if (CallBackAction != null)
                CallBackAction();
        }

        /// <summary>
        /// 播放提示性信息
        /// </summary> 
        public void StartPromptMessage(string message, Action callBackAction = null)
        {
            // Sets the text, then restarts the template's PromptMessage storyboard. Removing the
            // handler before adding it keeps it attached at most once, and a call without a
            // callback stops an earlier callback from running. Exceptions from the animation are
            // swallowed, and nothing plays before the template is applied.
            if (PromptText != null)
                PromptText.Text = message;
            if(PromptMessage != null)
            {
                try
                {
                    this.CallBackAction = callBackAction;
                    PromptMessage.Completed -= PromptMessage_Completed;
                    if(callBackAction != null)
                    {
                        PromptMessage.Completed += PromptMessage_Completed;
                    } 
                    PromptMessage.Begin();
                }
                catch (System.Exception)
                {
                     
                }
            }
        }
        /// <summary>
        /// 播放提示性信息
        /// </summary> 
        public void StartPromptMessage(string message,double left,Action callBackAction = null)
        {
            // The margin stays in place for later calls of the overload without a left value,
            // because that overload does not reset it. For example, left 120 gives
            // Thickness(120,0,0,0) and moves the prompt 120 units right.
            if (PromptText != null)
                PromptText.Text = message;
            if (PromptMessage != null)
            {
                try
                {
                    this.CallBackAction = callBackAction;
                    if (promptGrid != null)
                    {
                        promptGrid.Margin = new Thickness(left, 0, 0, 0);
                    }
                    PromptMessage.Completed -= PromptMessage_Completed;
                    if (callBackAction != null)
                    {
                        PromptMessage.Completed += PromptMessage_Completed;
                    }
                    PromptMessage.Begin();
                }
                catch (System.Exception)
                {

                }
            }
        }
        #endregion
        #region BtnClick

        void titleBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                // Only resizable windows toggle on a title double-click.
                if (this.ResizeMode == ResizeMode.CanResize || this.ResizeMode == ResizeMode.CanResizeWithGrip)
                {
                    this.BtnMax_Click(null, null);//双击可以最大化                  
                }
            }
        }
        void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void BtnMax_Click(object sender, RoutedEventArgs e)
        {
            if (this.WindowState == WindowState.Normal)
                this.WindowState = WindowState.Maximized;
            else if (this.WindowState == WindowState.Maximized)
                this.WindowState = WindowState.Normal;
        }

        void BtnMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        #endregion



        /// <summary>
        /// An Owner already set wins. Otherwise a supplied owner's window is used if it is visible,
        /// and if it is not, the window stays ownerless instead of falling back. Without a supplied
        /// owner, the most recently shown TWindow is used, then the application's visible main
        /// window if that is not this window. With an owner, its overlay is shown before the modal
        /// loop starts.
        /// </summary>
        public bool? ShowDialog(DependencyObject owner = null)
        {
            if (Owner == null)
            {
                if (owner == null)
                {
                    var win = AllOpenedWindow.LastOrDefault();
                    if (win != null)
                        this.Owner = win;
                    else if (this != System.Windows.Application.Current.MainWindow &&
                        System.Windows.Application.Current.MainWindow != null &&
                        System.Windows.Application.Current.MainWindow.IsVisible)
                        this.Owner = System.Windows.Application.Current.MainWindow;
                }
                else
                {
                    var win = Window.GetWindow(owner);
                    if (win != null && win.IsVisible)
                        this.Owner = win;
                }
            }
            if (Owner != null)
            {
                SetModal(true);
            }
            return base.ShowDialog();
        }

        private void TWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (AllowBodyDragMove)
            {
                // The drag starts after 100 ms only if the left button is still held, so a quick
                // click on content does not drag, and DragMove, which requires a pressed button,
                // is not called otherwise. BeginInvoke brings the call back to the window's
                // thread.
                ThreadPool.QueueUserWorkItem((_) =>
                {
                    System.Threading.Thread.Sleep(100);
                    this.Dispatcher.BeginInvoke(new Action(delegate ()
                    {
                        if (Mouse.LeftButton == MouseButtonState.Pressed)
                        {
                            DragMove();
                        }
                    }));
                });
            }
        }

        public void BringToFront()
        {
            // Setting and clearing Topmost raises the window above others without leaving it
            // pinned on top.
            Topmost = true;
            Topmost = false;
        }

        /// <summary>
        /// Acts on the owner, not this window: it shows or hides the owner's ModalPanel, and does
        /// nothing when this window's IsSupportModalShow is false or the owner is not a TWindow.
        /// </summary>
        public void SetModal(bool isModal)
        {
            if (IsSupportModalShow)
            {
                if (Owner != null && Owner is TWindow)
                {
                    ((TWindow)Owner).IsModalShow = isModal;
                }
            }
        }

        public bool IsModalShow
        {
            get
            {
                // Reads false, and writes are ignored, until the template supplies ModalPanel.
                return ModalPanel != null && ModalPanel.Visibility == Visibility.Visible;
            }
            set
            {
                if (ModalPanel != null)
                {
                    ModalPanel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }


        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                // The Contains checks keep each window listed once. Hiding also clears the owner's
                // overlay, so a dialog that is hidden rather than closed releases its owner.
                if (!AllOpenedWindow.Contains(this))
                {
                    AllOpenedWindow.Add(this);
                }
            }
            else
            {
                if (AllOpenedWindow.Contains(this))
                {
                    AllOpenedWindow.Remove(this);
                }
                this.SetModal(false);
            }
        }

        private void TWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Binds WindowView as OneWayToSource into the new context's Window property, then
            // assigns this window to push it across. A null DataContext leaves the previous
            // binding and its old source in place.
            if (e.NewValue != null)
            {
                SetBinding(WindowViewProperty, new System.Windows.Data.Binding()
                {
                    Path = new PropertyPath("Window"),
                    Mode = System.Windows.Data.BindingMode.OneWayToSource,
                    Source = e.NewValue,
                });
                WindowView = this;
            }
        }

        /// <summary>
        /// name is a resource key applied as a dynamic reference, so the style follows later
        /// resource changes; null restores the default style. There is no effect before the
        /// template is applied.
        /// </summary>
        public void SetBusyIndicatorStyle(object name = null)
        {
            if (BusyIndicator != null)
            {
                if (name != null)
                    BusyIndicator.SetResourceReference(FrameworkElement.StyleProperty, name);
                else
                    BusyIndicator.ClearValue(FrameworkElement.StyleProperty);
            }
        }


        #region 自定义触发事件、属性和劫持


        public new void Activate()
        {
            base.Activate();
        }
        #endregion

        #region object Icon

        public object ToolbarContent
        {
            get { return GetValue(ToolbarContentProperty); }
            set { SetValue(ToolbarContentProperty, value); }
        }

        public Visibility HeaderVisibility
        {
            get { return (Visibility)GetValue(HeaderVisibilityProperty); }
            set { SetValue(HeaderVisibilityProperty, value); }
        }

        public Thickness BusyIndicatorOffset
        {
            get { return (Thickness)GetValue(BusyIndicatorOffsetProperty); }
            set { SetValue(BusyIndicatorOffsetProperty, value); }
        }

        public System.Windows.Media.Effects.Effect BackgroundEffect
        {
            get { return (System.Windows.Media.Effects.Effect)GetValue(BackgroundEffectProperty); }
            set { SetValue(BackgroundEffectProperty, value); }
        }

        public System.Windows.Media.Brush HeaderBackground
        {
            get { return (System.Windows.Media.Brush)GetValue(HeaderBackgroundProperty); }
            set { SetValue(HeaderBackgroundProperty, value); }
        }
        public IWindow WindowView
        {
            get { return GetValue(WindowViewProperty) as IWindow; }
            set { SetValue(WindowViewProperty, value); }
        }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public object BusyContent
        {
            get { return GetValue(BusyContentProperty); }
            set { SetValue(BusyContentProperty, value); }
        }

        public static readonly DependencyProperty ToolbarContentProperty;
        public static readonly DependencyProperty HeaderVisibilityProperty;
        public static readonly DependencyProperty BusyIndicatorOffsetProperty;
        public static readonly DependencyProperty BackgroundEffectProperty;
        public static readonly DependencyProperty HeaderBackgroundProperty;
        public static readonly DependencyProperty WindowViewProperty;
        public static readonly DependencyProperty IsBusyProperty;
        public static readonly DependencyProperty BusyContentProperty;
        #endregion

        #region IWindow Members

        public bool AllowBodyDragMove { get => _AllowBodyDragMove; set => _AllowBodyDragMove = value; }

        public DependencyObject SelfDependencyObject => this;
        /// <summary>
        /// Checked on the child by SetModal: false keeps the owner's overlay hidden while this
        /// window is shown as a dialog.
        /// </summary>
        public bool IsSupportModalShow { get => _IsSupportModalShow; set => _IsSupportModalShow = value; }

        bool? IWindow.DialogResult { get => this.DialogResult; set => this.DialogResult = value; }
        void IWindowBase.Close() => Close();

        void IWindowBase.Show() => Show();

        System.Windows.Threading.Dispatcher IWindow.Dispatcher => this.Dispatcher;

        event EventHandler IWindow.Closed
        {
            add => this.Closed += value;

            remove => this.Closed -= value;
        }

        System.Windows.Media.ImageSource IWindowBase.Icon { get => Icon; set => Icon = value; }
        #endregion
    }

}
