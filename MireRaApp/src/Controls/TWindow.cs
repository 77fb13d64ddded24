/*
 * Base window that resolves optional template parts: a title bar, minimize, maximize and close
 * buttons, a modal overlay, a busy indicator and an inner content slot. It keeps every visible
 * instance in the static AllOpenedWindow list, in the order they became visible. Each instance
 * binds IsBusy to the shared TWindowIndicator.Instance, pushes changes into its BusyIndicator and
 * raises IsBusyChanged. ShowDialog picks an owner, lays the overlay over an owning TWindow when
 * modal display is enabled, and hands off to DialogHelper; closing or hiding removes the overlay
 * again. A DataContext that implements IViewModel gets a reference back to the window.
 */
using MireRa.CommonUtils;
using MireRa.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using System.Windows.Threading;

namespace MireRa.Controls
{
    public class TWindow : Window, IWindow, IWindowBase, IBusyIndicator, IView
    {
        /// <summary>
        /// Template part named BusyIndicator. When the template has none it stays null, so IsBusy
        /// changes are not forwarded and IsBusyChanged is not raised.
        /// </summary>
        private TBusyIndicator BusyIndicator;
        public Border ModalPanel;
        private Button BtnMin, BtnMax, BtnClose;
        public ContentControl InnerContent;
        public ContentPresenter ContentPresenter;

        /// <summary>
        /// Raised after Closed, and only when this class's DialogResult property is true.
        /// </summary>
        public event Action ClosedSuccessEvent;
        public event Action<bool> IsBusyChanged;

        public static readonly DependencyProperty ToolbarContentProperty =
            DependencyProperty.Register("ToolbarContent", typeof(object), typeof(TWindow), null);

        public static readonly DependencyProperty HeaderVisibilityProperty =
            DependencyProperty.Register("HeaderVisibility", typeof(Visibility), typeof(TWindow),
            new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty BusyIndicatorOffsetProperty =
            DependencyProperty.Register("BusyIndicatorOffset", typeof(Thickness), typeof(TWindow),
                new PropertyMetadata(new Thickness(0)));

        public static readonly DependencyProperty BackgroundEffectProperty =
            DependencyProperty.Register("BackgroundEffect", typeof(Effect), typeof(TWindow), new PropertyMetadata(null));

        /// <summary>
        /// This single brush instance is the default header background for every window that does
        /// not set its own.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty =
            DependencyProperty.Register("HeaderBackground", typeof(Brush), typeof(TWindow),
            new PropertyMetadata(new SolidColorBrush(Color.FromRgb(61, 150, 210))));

        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(TWindow), new PropertyMetadata(false,
                (s, e) =>
                {
                    // A change reaches the indicator only when the template has a BusyIndicator
                    // and CanShowBusy is true. Turning busy off also resets BusyContent to the
                    // default loading text, so a message set for one operation does not carry over
                    // to the next.
                    if (e.NewValue != e.OldValue)
                    {
                        TWindow window = s as TWindow;
                        if (window.BusyIndicator != null && window.CanShowBusy)
                        {
                            window.BusyIndicator.IsBusy = window.IsBusy;
                            if (!window.IsBusy)
                            {
                                window.BusyContent = BusyContentProperty.DefaultMetadata.DefaultValue;
                            }
                            if (window.IsBusyChanged != null)
                            {
                                window.IsBusyChanged(window.IsBusy);
                            }
                        }
                    }
                }));
        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scale", typeof(double), typeof(TWindow), new PropertyMetadata(1.0));

        public static readonly DependencyProperty BusyContentProperty = DependencyProperty.Register("BusyContent", typeof(object), typeof(TWindow), new PropertyMetadata("正在加载，请稍后..."));

        /// <summary>
        /// Visible TWindow instances in the order they became visible. The last entry is the most
        /// recently shown one, which ShowDialog and TWindowIndicator treat as the current window.
        /// </summary>
        public static List<TWindow> AllOpenedWindow { get; private set; }

        static TWindow()
        {
            // Points the default style key at TWindow so the style for this type supplies a
            // template with the part names read in OnApplyTemplate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TWindow),new FrameworkPropertyMetadata(typeof(TWindow)));
            AllOpenedWindow = new List<TWindow>();
        }
        /// <summary>
        /// 构造
        /// </summary>
        public TWindow()
        {
            // Fixed size by default, which also disables the title-bar double-click maximize
            // unless a subclass sets a resizable mode.
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.DataContextChanged += TWindow_DataContextChanged;
            this.IsVisibleChanged += Window_IsVisibleChanged;
            this.Closing += TWindow_Closing;
            //绑定繁忙状态
            this.SetBinding(IsBusyProperty, new Binding
            {
                Source = TWindowIndicator.Instance,
                Path = new PropertyPath("IsBusy")
            });

            this.Closed += TWindow_Closed;

            // Both flags are switched off here although their fields start true, so a subclass
            // must turn IsSupportModalShow back on to get the owner overlay.
            this.IsSupportModalShow = false;

            this.AllowBodyDragMove = false;
        }

        private void TWindow_Closed(object sender, EventArgs e)
        {
            this.SetModal(false);
            // Reads the DialogResult declared in this class, which hides Window.DialogResult, so
            // only code that assigns this property can make it true.
            if (this.DialogResult == true)
            {
                if (ClosedSuccessEvent != null)
                {
                    ClosedSuccessEvent();
                }
            }

        }

        private void TWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Gives focus back to the owner before this window goes away.
            if (Owner != null)
                Owner.Focus();
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Border titleBorder = this.GetTemplateChild("titleBorder") as Border;
            if (titleBorder != null)
                titleBorder.MouseLeftButtonDown += titleBorder_MouseLeftButtonDown;

            this.BtnMin = this.GetTemplateChild("PART_BtnMin") as Button;
            this.BtnMax = this.GetTemplateChild("PART_BtnMax") as Button;
            this.BtnClose = this.GetTemplateChild("PART_BtnClose") as Button;
            if (BtnMin != null)
                this.BtnMin.Click += BtnMin_Click;
            if (this.BtnMax != null)
                this.BtnMax.Click += BtnMax_Click;
            if (this.BtnClose != null)
                this.BtnClose.Click += BtnClose_Click;

            this.ModalPanel = this.GetTemplateChild("PART_ModalPanel") as Border;

            this.BusyIndicator = this.GetTemplateChild("BusyIndicator") as TBusyIndicator;

            if (BusyIndicator != null)
            {
                // The binding is two-way, so a change made on the indicator itself also reaches
                // IsBusy.
                BusyIndicator.SetBinding(Xceed.Wpf.Toolkit.BusyIndicator.IsBusyProperty,
                new Binding() { Mode = BindingMode.TwoWay, Source = this, Path = new PropertyPath("IsBusy") });
            }
            this.InnerContent = this.GetTemplateChild("PART_InnerContent") as ContentControl;
            this.ContentPresenter = this.GetTemplateChild("PART_Content") as ContentPresenter;

            var border = this.GetTemplateChild("border") as Border;
            Popup popup = this.GetTemplateChild("popup") as Popup;
            // The popup is placed on the border part, follows its size through bindings, and is
            // open while the busy indicator is busy.
            if (popup != null)
            {
                if (popup != null)
                {
                    popup.PlacementTarget = border;
                    popup.SetBinding(Popup.WidthProperty, new Binding { Source = border, Path = new PropertyPath("ActualWidth") });
                    popup.SetBinding(Popup.HeightProperty, new Binding { Source = border, Path = new PropertyPath("ActualHeight") });
                    popup.SetBinding(Popup.IsOpenProperty, new Binding { Source = BusyIndicator, Path = new PropertyPath("IsBusy") });
                }
            }
        }

        private void titleBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click on the title toggles maximize, but only for resizable windows.
            if (e.ClickCount == 2)
            {
                if (this.ResizeMode == ResizeMode.CanResize || this.ResizeMode == ResizeMode.CanResizeWithGrip)
                {
                    BtnMax_Click(null, null);
                }
            }
        }
        /// <summary>
        /// 关闭按钮点击事件 (如果没做处理=>关闭窗口)
        /// </summary>
        protected virtual void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// 最大最小化
        /// </summary>
        private void BtnMax_Click(object sender, RoutedEventArgs e)
        {
            // A minimized window is left alone; only Normal and Maximized are swapped.
            if (this.WindowState == System.Windows.WindowState.Normal)
            {
                this.WindowState = System.Windows.WindowState.Maximized;
            }
            else if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
        }

        private void BtnMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// 黑色透明遮罩层
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="isNeedOwner"></param>
        public void ShowDialog(DependencyObject owner = null, bool isNeedOwner = true)
        {
            // The owner lookup runs only when an owner is wanted and none is set yet. With no
            // element given, it takes the most recently shown TWindow that can show busy state, or
            // else the visible main window if that is not this window. With an element given, it
            // takes the visible window that contains it. If nothing fits, the dialog is shown with
            // no owner.
            if (isNeedOwner && Owner == null)
            {
                if (owner == null)
                {
                    TWindow window = AllOpenedWindow.LastOrDefault(r => r.CanShowBusy);
                    if (window != null)
                    {
                        this.Owner = window;
                    }
                    else if (this != Application.Current.MainWindow && Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
                    {
                        this.Owner = Application.Current.MainWindow;
                    }
                }
                else
                {
                    Window parent = Window.GetWindow(owner);
                    if (parent != null && parent.IsVisible)
                    {
                        Owner = parent;
                    }
                }
            }

            // The overlay goes on before DialogHelper shows the dialog, and SetModal(false)
            // removes it on close or hide.
            if (Owner != null)
            {
                SetModal(true);
            }
            DialogHelper.ShowDialog(Owner, this);
        }

        /// <summary>
        /// An auto-property separate from Window.DialogResult, so assigning it through a TWindow
        /// reference does not close the window.
        /// </summary>
        public bool? DialogResult { set; get; }
        public bool? BaseShowDialog()
        {
            // Runs WPF's own modal loop, then returns this class's DialogResult rather than the
            // value Window.ShowDialog reports.
            base.ShowDialog();
            return DialogResult;
        }

        /// <summary>
        /// Sets the normal content to Hidden, so it keeps its layout space, and shows innerControl
        /// in its place. completed is called right away, and only if both parts exist.
        /// </summary>
        public void ShowInnerContent(FrameworkElement innerControl, Action completed = null)
        {
            if (InnerContent != null && ContentPresenter != null)
            {
                InnerContent.Content = innerControl;
                ContentPresenter.Visibility = Visibility.Hidden;
                if (completed != null)
                {
                    completed();
                }
            }
        }

        /// <summary>
        /// Undoes ShowInnerContent, and does nothing if either part is missing.
        /// </summary>
        public void CloseInnerContent()
        {
            if (InnerContent != null && ContentPresenter != null)
            {
                InnerContent.Content = null;
                ContentPresenter.Visibility = Visibility.Visible;
            }
        }

        public void BringToFront()
        {
            // Switching Topmost on and off lifts the window above others without leaving it pinned
            // on top.
            this.Topmost = true;
            this.Topmost = false;
        }

        /// <summary>
        /// 设置窗口的父级窗口
        /// </summary>
        /// <param name="window"></param>
        /// <exception cref="ArgumentException">窗口的父级窗口本身是另一个父级窗口的子窗口。</exception>
        /// <exception cref="InvalidOperationException">此窗口和其所有者属于不同的线程。</exception>
        /// <exception cref="InvalidOperationException">窗口在 Show 之后调用该方法。 </exception>
        public void SetOwner(IWindow window)
        {

            // Owner becomes the Window that contains the other window's SelfDependencyObject.
            Owner = Window.GetWindow(window.SelfDependencyObject);
        }

        public void SetModal(bool isModal)
        {
            // The overlay is shown only on an owner that is itself a TWindow, and only when this
            // window has IsSupportModalShow, which the constructor turns off.
            if (IsSupportModalShow && this.Owner != null && this.Owner is TWindow)
            {
                (this.Owner as TWindow).IsModalShow = isModal;
            }
        }

        public bool IsModalShow
        {
            get
            {
                // True only when the template has PART_ModalPanel and it is visible. Hiding
                // collapses the panel so it takes no space.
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

        private void Window_IsVisibleChanged(Object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible == true)
            {
                // The Contains check keeps an instance from being listed twice when it is shown
                // again.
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
                // Hiding also takes the overlay off the owner, the same as closing does.
                SetModal(false);
            }
        }

        private void TWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Gives the window to a view model as its View each time a DataContext implementing
            // IViewModel is set.
            if (this.DataContext is IViewModel)
            {
                (this.DataContext as IViewModel).View = this;
            }
        }

        /// <summary>
        /// 设置指示器的样式。
        /// </summary>
        /// <param name="name">resource key</param>
        public void SetBusyIndicatorStyle(object name = null)
        {
            // A non-null key is looked up as a dynamic resource, so the style follows changes to
            // that resource. Null clears the local style so the default style applies again.
            if (BusyIndicator != null)
                if (name != null)
                {
                    BusyIndicator.SetResourceReference(FrameworkElement.StyleProperty, name);
                }
                else
                {
                    BusyIndicator.ClearValue(FrameworkElement.StyleProperty);
                }
        }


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

        public Effect BackgroundEffect
        {
            get { return (Effect)GetValue(BackgroundEffectProperty); }
            set { SetValue(BackgroundEffectProperty, value); }
        }

        public Brush HeaderBackground
        {
            get { return (Brush)this.GetValue(HeaderBackgroundProperty); }
            set { this.SetValue(HeaderBackgroundProperty, value); }
        }
        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }


        public bool IsBusy
        {
            get { return (bool)this.GetValue(IsBusyProperty); }
            set { this.SetValue(IsBusyProperty, value); }
        }

        public object BusyContent
        {
            get { return this.GetValue(BusyContentProperty); }
            set { this.SetValue(BusyContentProperty, value); }
        }

        /// <summary>
        /// 激活窗口置于前台
        /// </summary>
        public new void Activate()
        {
            // This hides Window.Activate, so it runs only through a TWindow reference. When
            // HwndCreatedButNotShown returns true, the window is shown before it is activated.
            if (this.HwndCreatedButNotShown())
            {
                this.Show();
            }
            base.Activate();
        }


        public DependencyObject SelfDependencyObject
        {
            get { return this; }
        }

        private bool _AllowBodyDragMove = true;
        public bool AllowBodyDragMove
        {
            get { return _AllowBodyDragMove; }
            set { _AllowBodyDragMove = value; }
        }
        private bool _IsSupportModalShow = true;
        public bool IsSupportModalShow
        {
            get { return _IsSupportModalShow; }
            set { _IsSupportModalShow = value; }
        }

        /// <summary>
        /// A null agent leaves the offset unchanged.
        /// </summary>
        public void SetMarginOffset(ThicknessAgent tAgent)
        {
            if (tAgent != null)
            {
                BusyIndicatorOffset = tAgent.Thinkness;
            }
        }

        /// <summary>
        /// Windows that override this to return false are skipped by ShowDialog's owner lookup, by
        /// IsBusy forwarding and by the TWindowIndicator helpers.
        /// </summary>
        public virtual bool CanShowBusy
        {
            get
            {
                // 默认所有窗口都可以显示繁忙状态
                return true;
            }
        }
        /// <summary>
        /// These explicit interface members forward to the Window members of the same name.
        /// </summary>
        event EventHandler IWindow.Closed
        {
            add { this.Closed += value; }
            remove { this.Closed -= value; }
        }

        Dispatcher IWindow.Dispatcher
        {
            get { return this.Dispatcher; }
        }


        ImageSource IWindowBase.Icon
        {
            set
            {
                this.Icon = value;
            }
            get
            {
                return this.Icon;
            }
        }

        void IWindowBase.Close()
        {
            this.Close();
        }

        void IWindowBase.Show()
        {
            this.Show();
        }


    }

    /// <summary>
    /// Wraps a Thickness so SetMarginOffset can receive it as a reference and test it for null.
    /// </summary>
    public class ThicknessAgent
    {
        public Thickness Thinkness { get; private set; }
        public ThicknessAgent(Thickness thinkness)
        {
            this.Thinkness = thinkness;
        }
    }
}
