/*
 * Implements a window-like content control that is shown inside a TWindow host rather than as its
 * own top-level window. Show picks the host by name, falling back to the last opened TWindow. It
 * then passes itself to ShowInnerContent with a callback that raises Showed. Close raises a
 * cancellable Closing, asks the hosting TWindow to remove its inner content and raises Closed; it
 * raises ClosedSuccessEvent only when DialogResult is true. When the DataContext is an IViewModel
 * with no View, this control registers itself as that view.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using MireRa.CommonUtils;
using System.Windows.Threading;
using System.ComponentModel;
using System.Security;
using Create = MireRa.Controls;

namespace MireRa.Controls
{
    [DefaultProperty("TitleContent"), ContentProperty("Content"), Localizability(LocalizationCategory.Ignore)]
    public class InnerWindow : ContentControl, IWindow, IView
    {
        #region Dependency Property

        public static readonly DependencyProperty TitleContentProperty;
        public static readonly DependencyProperty TitleProperty;

        #endregion
        public event EventHandler Showed;

        private Button BtnClose;

        public InnerWindow()
        {
            //清除焦点样式
            this.FocusVisualStyle = null;
            this.DataContextChanged += TUserControl_DataContextChanged;

        }

        static InnerWindow()
        {
            TitleContentProperty = DependencyProperty.Register("TitleContent", typeof(object), typeof(InnerWindow)
               , new UIPropertyMetadata(null));

            TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(InnerWindow), new UIPropertyMetadata(string.Empty));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(InnerWindow), new FrameworkPropertyMetadata(typeof(InnerWindow)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template part is optional; a template without a Button named PART_BtnClose
            // simply gets no close-button wiring.
            BtnClose = this.GetTemplateChild("PART_BtnClose") as Button;
            if (BtnClose != null)
            {
                BtnClose.Click += BtnClose_Click;
            }

        }

        /// <summary>
        /// Derived windows can override this handler; by default it goes through Close, including
        /// its cancellable Closing step.
        /// </summary>
        protected virtual void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void TUserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is IViewModel)
            {
                // An existing View is never replaced, so the first control to receive a given view
                // model stays its view.
                if (((IViewModel)this.DataContext).View == null)
                {
                    ((IViewModel)this.DataContext).View = this;
                }
            }
        }

        public object TitleContent
        {
            get { return this.GetValue(TitleContentProperty) as object; }
            set { this.SetValue(TitleContentProperty, value); }
        }

        public string Title
        {
            get { return this.GetValue(TitleProperty) as string; }
            set { this.SetValue(TitleProperty, value); }
        }
        #region IWindow Members

        public event Action ClosedSuccessEvent;

        public event CancelEventHandler Closing;

        /// <summary>
        /// Set by the caller before Close; only the value true raises ClosedSuccessEvent.
        /// </summary>
        public bool? DialogResult { get; set; }

        public event EventHandler Closed;

        public void BringToFront()
        {

        }

        public DependencyObject SelfDependencyObject
        {
            get
            {
                return this;
            }
        }

        public ImageSource Icon { get; set; }

        public void Activate()
        {

        }

        public void Close()
        {
            if (this.Closing != null)
            {
                // Any Closing handler that sets Cancel stops the whole close, so the host keeps
                // the content and no Closed event fires.
                var args = new CancelEventArgs();
                this.Closing(this, args);
                if (args.Cancel)
                {
                    return;
                }
            }

            // The host removes the content only when the containing window is a TWindow; the
            // events below still fire otherwise.
            var win = Window.GetWindow(this) as Create.TWindow;
            if (win != null)
            {
                win.CloseInnerContent();
            }
            
            if (this.Closed != null)
            {
                // Closed is raised with null event args.
                this.Closed(this, null);
            }

            if (this.DialogResult == true)
            {
                if (ClosedSuccessEvent != null)
                {
                    ClosedSuccessEvent();
                }
            }
        }

        public void Show()
        {
            this.Show("");
        }

        public void Show(string name)
        {
            // With the empty name from Show(), this matches the most recent window whose Name is
            // empty. If nothing matches, the result is null, and Show(IWindow) replaces it with
            // the last opened window.
            var win = Create.TWindow.AllOpenedWindow.LastOrDefault(r => r.Name == name) as IWindow;
            this.Show(win);
        }

        public void Show(IWindow window)
        {
            if (window == null)
            {
                window = Create.TWindow.AllOpenedWindow.LastOrDefault() as IWindow;
            }

            // The host is cast to TWindow, and Showed fires from the callback passed to
            // ShowInnerContent, not immediately.
            if (window != null)
            {
                (window as Create.TWindow).ShowInnerContent(this, delegate
                {
                    if (this.Showed != null)
                    {
                        this.Showed(this, new EventArgs());
                    }
                });
            }
            else
            {
                // Reached when no host window was passed in and no window is open to host it.
                throw new System.ApplicationException("调用InnerWindow出错！参数错误！");
            }
        }

        public void ShowDialog()
        {
            // Behaves exactly like Show().
            this.Show("");
        }

        #endregion

        /// <summary>
        /// Empty hook that derived windows can override.
        /// </summary>
        public virtual void InitData()
        {
        }

        #region IWindow Members


        Dispatcher IWindow.Dispatcher
        {
            get { return this.Dispatcher; }
        }

        #endregion
    }
}
