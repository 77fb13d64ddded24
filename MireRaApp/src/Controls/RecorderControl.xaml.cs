/*
 * Recorder panel bound to the shared RecordWrapper, with start, pause and save buttons. Each
 * button first hides the panel's host, either by collapsing a Canvas parent or by closing a Popup
 * parent. It then calls the matching RecordWrapper method, followed by
 * DesingerCanvas_OnCanvasClick on the board view. Start additionally requires MireRa.Recorder.exe
 * in the application base directory. If the file is missing, Start logs the full path and stops.
 */
using MireRa.Modules.Tools.ScreenRecorder;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
namespace MireRa.Controls
{
	public partial class RecorderControl : UserControl
	{
		public bool IsMinimized
		{
			get
			{
				return (bool)base.GetValue(RecorderControl.IsMinimizedProperty);
			}
			set
			{
				base.SetValue(RecorderControl.IsMinimizedProperty, value);
			}
		}
		public RecorderControl()
		{
			this.InitializeComponent();
			this.recordWrapper = RecordWrapper.GetInstance();
			base.DataContext = this.recordWrapper;
			this.btnStart.Click += delegate(object o, RoutedEventArgs e)
			{
				// This check returns before the host is hidden, so a missing recorder file leaves
				// the panel open and nothing starts.
				if (!File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MireRa.Recorder.exe")))
				{
					CommonUtils.Logger.Log.Error("录制程序文件不存在：" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MireRa.Recorder.exe"));
					return;
				}
				// Parents that are neither a Canvas nor a Popup are left as they are, but
				// recording still proceeds.
				if (base.Parent != null)
				{
					if (base.Parent is Canvas)
					{
						(base.Parent as Canvas).Visibility = Visibility.Collapsed;
					}
					else if (base.Parent is System.Windows.Controls.Primitives.Popup)
					{
						(base.Parent as System.Windows.Controls.Primitives.Popup).IsOpen = false;
					}
				}
				this.recordWrapper.Start();
				App.BoardWindow.BoardView.DesingerCanvas_OnCanvasClick();
			};
			this.btnPause.Click += delegate(object o, RoutedEventArgs e)
			{
				if (base.Parent != null)
				{
					if (base.Parent is Canvas)
					{
						(base.Parent as Canvas).Visibility = Visibility.Collapsed;
					}
					else if (base.Parent is System.Windows.Controls.Primitives.Popup)
					{
						(base.Parent as System.Windows.Controls.Primitives.Popup).IsOpen = false;
					}
				}
				this.recordWrapper.Pause();
				App.BoardWindow.BoardView.DesingerCanvas_OnCanvasClick();
			};
			this.btnSave.Click += delegate(object o, RoutedEventArgs e)
			{
				if (base.Parent != null)
				{
					if (base.Parent is Canvas)
					{
						(base.Parent as Canvas).Visibility = Visibility.Collapsed;
					}
					else if (base.Parent is System.Windows.Controls.Primitives.Popup)
					{
						(base.Parent as System.Windows.Controls.Primitives.Popup).IsOpen = false;
					}
				}
				this.recordWrapper.Save();
				App.BoardWindow.BoardView.DesingerCanvas_OnCanvasClick();
			};
		}
		private RecordWrapper recordWrapper;
		/// <summary>
		/// Dependency property behind IsMinimized, defaulting to false, so XAML can bind or style
		/// it.
		/// </summary>
		public static readonly DependencyProperty IsMinimizedProperty = DependencyProperty.Register("IsMinimized", typeof(bool), typeof(RecorderControl), new PropertyMetadata(false));
	}
}
