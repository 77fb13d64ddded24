/*
 * Wraps a WPF PasswordBox template part in a custom control so the password can be read and bound
 * through the Text dependency property, with a watermark border shown while the box is empty and
 * unfocused. OnApplyTemplate looks up PART_Password and EmptyContentPresenter, hooks their events
 * and copies any Text set earlier into the box. Text flows both ways: PasswordChanged writes
 * Password into Text, and the Text callback writes Text back only when it differs, so one round
 * trip ends the exchange. Focus, text and template changes all lead to UpdateVisualState, which
 * decides the watermark's visibility.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MireRa.CommonUtils;
using TextBox = System.Windows.Controls.TextBox;

namespace MireRa.Controls
{
    public class TPasswordBox : System.Windows.Controls.Control
    {
        #region Private Members

        /// <summary>
        /// Null until OnApplyTemplate finds PART_Password, so handlers that can run earlier check
        /// it first.
        /// </summary>
        private PasswordBox passwordBox;
        /// <summary>
        /// Border used as the watermark; UpdateVisualState toggles its Visibility.
        /// </summary>
        private Border emptyContentPresenter;

        #endregion Private Members

        #region Public Properties

        /// <summary>
        /// With the default null, this class never shows the watermark border.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register("Watermark", typeof(Object), typeof(TPasswordBox), new PropertyMetadata(null));

        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        /// <summary>
        /// Stored only; this class reads neither PasswordStyle nor PasswordChar itself.
        /// </summary>
        public static readonly DependencyProperty PasswordStyleProperty =
            DependencyProperty.Register("PasswordStyle", typeof(Style), typeof(TPasswordBox));

        public Style PasswordStyle
        {
            get { return GetValue(PasswordStyleProperty) as Style; }
            set { SetValue(PasswordStyleProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so the default is default(char), '\0'.
        /// </summary>
        public static readonly DependencyProperty PasswordCharProperty =
            DependencyProperty.Register("PasswordChar", typeof(char), typeof(TPasswordBox));

        public char PasswordChar
        {
            get { return (char)GetValue(PasswordCharProperty); }
            set { SetValue(PasswordCharProperty, value); }
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(TPasswordBox),
            new PropertyMetadata(string.Empty, new PropertyChangedCallback((s, e) =>
            {
                // A null Text becomes an empty string before comparison.
                string newValue = e.NewValue != null ? e.NewValue.ToString() : string.Empty;
                var passwordBox = s as TPasswordBox;
                // Before the template is applied the inner box is null and the value is skipped
                // here; OnApplyTemplate copies it in later.
                if (passwordBox != null && passwordBox.passwordBox != null)
                {
                    // Assigning only on a difference stops the Password-to-Text-to-Password
                    // exchange after one pass.
                    if (passwordBox.passwordBox.Password != newValue)
                    {
                        passwordBox.passwordBox.Password = newValue;
                    }
                    passwordBox.UpdateVisualState();
                }
            })));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        #endregion Public Properties

        static TPasswordBox()
        {
            // Makes WPF look up the default style keyed by this type, which must supply the named
            // template parts.
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TPasswordBox),
                                                                     new FrameworkPropertyMetadata(
                                                                         typeof(TPasswordBox)));
        }

        public TPasswordBox()
        {
            // Focus landing on the outer control is forwarded into the inner PasswordBox.
            this.GotFocus += TPasswordBox_GotFocus;
        }

        void TPasswordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            this.Focus2();
        }

        public void Focus2()
        {
            // Does nothing before the template has been applied.
            if (passwordBox != null)
            {
                passwordBox.Focus();
            }
        }

        public override void OnApplyTemplate()
        {
            try
            {
                base.OnApplyTemplate();

                passwordBox = GetTemplateChild("PART_Password") as PasswordBox;
                emptyContentPresenter = GetTemplateChild("EmptyContentPresenter") as Border;

                if (passwordBox != null)
                {
                    passwordBox.PasswordChanged += PasswordBox_PasswordChanged;
                    passwordBox.PreviewMouseUp += passwordBox_PreviewMouseUp;
                    passwordBox.StylusDown += PasswordBox_StylusDown;
                    if (emptyContentPresenter != null)
                    {
                        emptyContentPresenter.MouseLeftButtonDown += emptyContentPresenter_MouseLeftButtonDown;
                    }
                    passwordBox.GotFocus += PasswordBox_GotFocus;
                    passwordBox.LostFocus += PasswordBox_LostFocus;

                    // Setting Password here raises PasswordChanged, which writes the same value
                    // back to Text and is then ignored by the Text callback.
                    if (!string.IsNullOrEmpty(Text))
                    {
                        passwordBox.Password = Text;
                    }
                }
                if (Watermark != null)
                {
                    // Only shows the watermark at start; hiding is left to UpdateVisualState.
                    if (passwordBox != null && string.IsNullOrEmpty(passwordBox.Password) && emptyContentPresenter != null)
                    {
                        emptyContentPresenter.Visibility = Visibility.Visible;
                    }


                }
                // Limits typed input to 50 characters.
                passwordBox.MaxLength = 50;
            }
            catch (System.Exception ex)
            {
                // Any failure during template setup is logged and swallowed, leaving later
                // handlers without the event wiring.
                Logger.Log.Error(ex);
            }
        }

        void PasswordBox_StylusDown(object sender, StylusDownEventArgs e)
        {
            // Runs on a pool thread so process start-up doesn't block the UI; each stylus press
            // starts the program again.
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(o =>
            {
                try
                {
                    // For a system folder of "C:\Windows\system32", Substring(0, 3) gives "C:\",
                    // so the path becomes "C:\Program Files\Common Files\Microsoft
                    // Shared\ink\tabtip.exe".
                    System.Diagnostics.Process.Start(System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.System).Substring(0, 3), @"Program Files\Common Files\Microsoft Shared\ink\tabtip.exe"));
                }
                catch (System.Exception ex)
                {
                    Logger.Log.Error(ex);
                }
            }));
        }

        void passwordBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            TextBoxUtils.SetControlScale(passwordBox, GlobalConstantCU.Scale);
        }

        void PasswordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdateVisualState();
        }

        void PasswordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            UpdateVisualState();
            // Waits 200 ms off the UI thread, then uses Dispatcher.Invoke because passwordBox may
            // only be touched on its owning thread.
            ThreadPool.QueueUserWorkItem(s =>
            {
                Thread.Sleep(200);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    TextBoxUtils.SetControlScale(passwordBox, GlobalConstantCU.Scale);
                }));
            });
        }

        void emptyContentPresenter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the watermark moves focus into the box, whose GotFocus handler then hides
            // the watermark.
            passwordBox.Focus();
        }

        void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            TextBoxUtils.SetControlScale(passwordBox, GlobalConstantCU.Scale);
            // Pushes the typed password into Text; the Text callback finds the values equal and
            // only refreshes the watermark.
            this.Text = passwordBox.Password;
        }

        /// <summary>
        /// Hidden keeps the border's layout space; it is Visible only when a watermark is set, the
        /// password is empty and the inner box lacks focus.
        /// </summary>
        public void UpdateVisualState()
        {
            if (Watermark != null && emptyContentPresenter != null)
            {
                if (string.IsNullOrEmpty(passwordBox.Password) && !passwordBox.IsFocused)
                    emptyContentPresenter.Visibility = Visibility.Visible;
                else
                    emptyContentPresenter.Visibility = Visibility.Hidden;
            }
        }
    }
}
