/*
 * Extends the Xceed toolkit's WatermarkTextBox with a string dependency property and three
 * handlers wired in the constructor. Text changes and left-button releases both call
 * TextBoxUtils.SetControlScale with GlobalConstantCU.Scale, while stylus presses start an external
 * program from a pool thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MireRa.CommonUtils;
using Xceed.Wpf.Toolkit;
using TextBox = System.Windows.Controls.TextBox;

namespace MireRa.Controls
{
    public class TWatermarkTextBox : WatermarkTextBox
    {
        /// <summary>
        /// Defaults to an empty string; this class only stores the value.
        /// </summary>
        public static readonly DependencyProperty CommentMessageQueueTextProperty =
            DependencyProperty.Register("CommentMessageQueueText", typeof(string), typeof(TWatermarkTextBox),
                                        new PropertyMetadata(string.Empty));

        public TWatermarkTextBox()
        {
            TextChanged += TWatermarkTextBox_TextChanged;
            PreviewMouseLeftButtonUp += TWatermarkTextBox_PreviewMouseLeftButtonUp;
            StylusDown += TWatermarkTextBox_StylusDown;
        }

        void TWatermarkTextBox_StylusDown(object sender, StylusDownEventArgs e)
        {
            // Keeps process start-up off the UI thread; each stylus press starts it again, and
            // errors are logged.
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(o=> { 
                try
                {
                    // With a system folder of "C:\Windows\system32", the first three characters
                    // "C:\" are the drive root joined to the Common Files path.
                    System.Diagnostics.Process.Start(System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.System).Substring(0, 3), @"Program Files\Common Files\Microsoft Shared\ink\tabtip.exe"));
                }
                catch (System.Exception ex)
                {
                    Logger.Log.Error(ex); 
                }
            }));
        }

        void TWatermarkTextBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TextBoxUtils.SetControlScale(this, GlobalConstantCU.Scale);
        }

        public string CommentMessageQueueText
        {
            get { return (string)GetValue(CommentMessageQueueTextProperty); }
            set { SetValue(CommentMessageQueueTextProperty, value); }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            // Only defers to the base behavior.
            base.OnGotFocus(e);
        }

        void TWatermarkTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Fires on every text change, programmatic ones included.
            TextBoxUtils.SetControlScale(this, GlobalConstantCU.Scale);
        }       
    }
}
