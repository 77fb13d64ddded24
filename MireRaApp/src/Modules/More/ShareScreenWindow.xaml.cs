/*
 * Shows a decoded remote screen stream full-screen over the primary display. The constructor
 * starts ShareScreen, hooks UpdateImage to its decoded-frame event, and starts a background thread
 * that closes the window once the remote connection drops. UpdateImage moves each frame onto the
 * UI thread, rebuilds a Bgr32 WriteableBitmap when the frame size changes, copies the pixels into
 * it, and shows it while hiding the busy indicator. Closing stops sharing and unhooks the handler.
 * Closed then removes the image control, so any frame still queued is dropped.
 */
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.CommonUtils.PopWindow;
using MireRa.Net;
using MireRa.RemoteControl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Threading;
using System.ComponentModel;
using System.Runtime.InteropServices;
namespace MireRa.Modules.More
{
	public partial class ShareScreenWindow : Window, INotifyPropertyChanged
	{

		#region Fields

		private DemonstrateViewModel _viewModel;
		/// <summary>
		/// Size of the current bitmap; a frame of a different size forces a new bitmap.
		/// </summary>
		private int _currentBmpWidth;
		private int _currentBmpHeight;
		private WriteableBitmap _imageSource;
		private Int32Rect _imageSourceRect;
		/// <summary>
		/// True when Source must be pointed at a newly created bitmap on the next frame.
		/// </summary>
		private bool _isFirstUpdate;

		#endregion // Fields

		#region Properties

		#region SourceProperty

		/// <summary>
		/// SourceProperty
		/// </summary>
		public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(BitmapSource), typeof(ShareScreenWindow), new PropertyMetadata());
		public BitmapSource Source
		{
			get
			{
				return (BitmapSource)GetValue(SourceProperty);
			}
			set
			{
				SetValue(SourceProperty, value);
			}
		}
		#endregion

		#region ViewModel

		/// <summary>
		/// ViewModel
		/// </summary>
		public DemonstrateViewModel ViewModel
		{
			get
			{
				return _viewModel;
			}
			set
			{
				if (object.Equals(_viewModel, value))
				{
					return;
				}
				_viewModel = value;
				OnPropertyChanged("ViewModel");
			}
		}
		#endregion

		#endregion

		#region Constructors

		public ShareScreenWindow()
		{
			this.InitializeComponent();
			Closing += ShareScreenWindow_Closing;
			Closed += ShareScreenWindow_Closed;
			btnClose.Click += this.btnClose_Click;

			// Sharing starts before the polling thread, so a failed start shows its popup during
			// construction.
			StartShareScreen();
			new System.Threading.Thread(() =>
			{
				CheckStatus();
			}) { IsBackground = true }.Start();
		}



		void ShareScreenWindow_Closed(object sender, EventArgs e)
		{
			Closed -= ShareScreenWindow_Closed;
			// With image null, UpdateImage callbacks that are still queued return at once.
			this.imgGrid.Children.Remove(this.image);
			image = null;
		}

		#endregion // Constructors

		#region Public Methods

		public static void OpenShareScreenWindow()
		{
			// Reuses an open instance, so at most one window of this type is found and shown;
			// otherwise it is built through its parameterless constructor.
			var window = ShareScreenWindow.FindOrCreateWindow<ShareScreenWindow>();
			window.Show();
			window.Activate();
		}


		public static void CloseShareScreenWindow()
		{
			var window = ShareScreenWindow.FindOrCreateWindow<ShareScreenWindow>();
			window.Close();
		}

		private static TWindow FindOrCreateWindow<TWindow>() where TWindow : Window
		{
			var window = App.Current.Windows.OfType<TWindow>().FirstOrDefault();
			if (window == null)
				window = System.Linq.Expressions.Expression.Lambda<Func<TWindow>>(System.Linq.Expressions.Expression.New(typeof(TWindow))).Compile()();
			// Owned by the board window, borderless and sized to the primary screen at the origin,
			// so it covers that screen.
			window.Owner = App.BoardWindow as Window;
			window.ShowInTaskbar = false;
			window.WindowStyle = WindowStyle.None;
			window.ResizeMode = ResizeMode.NoResize;
			window.WindowStartupLocation = WindowStartupLocation.Manual;
			window.Height = SystemParameters.PrimaryScreenHeight;
			window.Width = SystemParameters.PrimaryScreenWidth;
			window.Left = 0;
			window.Top = 0;
			return window;
		}

		private bool StartShareScreen()
		{
			try
			{
				// Clearing the binding and value leaves Source empty until the first frame assigns
				// the bitmap.
				BindingOperations.ClearBinding(this, SourceProperty);
				SetCurrentValue(SourceProperty, null);
				ShareScreen.Instance.Start();
				// UpdateImage marshals itself to the UI thread, so the event may be raised from
				// another thread.
				ShareScreen.Instance.ShareScreenDecoded += this.UpdateImage;
				_isFirstUpdate = true;

				return true;
			}
			catch (System.OutOfMemoryException ex)
			{
				new ConfirmPopWindow(ConfirmMessageType.OK, "系统没有足够的内存继续执行屏幕分享！请稍候重试...", "关  闭").ShowDialog();
				MireRa.CommonUtils.Logger.Log.Error(ex.ToString());
				return false;
			}
			catch (Exception ex)
			{
				new ConfirmPopWindow(ConfirmMessageType.OK, string.Format("开启屏幕分享时发生意外错误！请稍候重试...\r\n{0}", ex.Message), "关  闭").ShowDialog();
				MireRa.CommonUtils.Logger.Log.Error(ex.ToString());
				return false;
			}
		}

		public void UpdateImage(byte[] rawData, int start, int length, int width, int height)
		{
			if (rawData == null)
			{
				return;
			}

			// A Bgr32 frame needs width*height*4 bytes, e.g. 1920x1080 needs 8,294,400. The long
			// cast keeps that product from overflowing int.
			if (width <= 0 || height <= 0 || (long)width * height * 4 > rawData.LongLength)
			{
				return;
			}

			// Invoke is synchronous, so the pixel copy finishes before the caller regains control
			// of rawData.
			Dispatcher.Invoke(new Action(() =>
			{
				if (this.image == null)
				{
					return;
				}

				// A first frame or a size change replaces the bitmap and re-arms the Source
				// assignment.
				if (this._imageSource == null || this._currentBmpWidth != width || this._currentBmpHeight != height)
				{
					this._currentBmpWidth = width;
					this._currentBmpHeight = height;
					// create a new WriteableBitmap
					this._imageSource = new WriteableBitmap(this._currentBmpWidth, this._currentBmpHeight, 96, 96, PixelFormats.Bgr32, null);
					this._imageSourceRect = new Int32Rect(0, 0, this._currentBmpWidth, this._currentBmpHeight);

					BindingOperations.ClearBinding(this, SourceProperty);
					this._isFirstUpdate = true;
				}

				if (this._isFirstUpdate)
				{
					SetCurrentValue(SourceProperty, this._imageSource);
					_isFirstUpdate = false;
				}

				BitmapSource source = GetValue(SourceProperty) as BitmapSource;
				// The back buffer is locked and rawData pinned so neither moves during the native
				// copy.
				this._imageSource.Lock();
				GCHandle handle = GCHandle.Alloc(rawData, GCHandleType.Pinned);
				IntPtr rawDatapPointer = handle.AddrOfPinnedObject();
				Memcpy(this._imageSource.BackBuffer, rawDatapPointer, width * height * 4);

				if (handle.IsAllocated)
				{
					handle.Free();
				}

				// Marking the whole frame dirty and unlocking makes WPF redraw the new pixels.
				this._imageSource.AddDirtyRect(this._imageSourceRect);
				this._imageSource.Unlock();

				// Once a frame is in place, the spinner is hidden and the image control shows the
				// bitmap.
				if (this.Source != null)
				{
					this.Busying.IsEnabled = false;
					this.Busying.Visibility = System.Windows.Visibility.Collapsed;
					this.image.Source = this.Source;
				}
			}));
		}

		#endregion // Public Methods

		#region Private Methods

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
			// Close runs Closing first, which stops sharing, before the remote side is notified.
			MobilePlatformController.Instance.NotifyStopShareScreen();
		}

		private void ShareScreenWindow_Closing(object sender, CancelEventArgs e)
		{
			ShareScreen.Instance.Stop();
			ShareScreen.Instance.ShareScreenDecoded -= this.UpdateImage;
		}

		void CheckStatus()
		{
			// Polls once a second and leaves only when the remote connection is gone. The close is
			// posted to the UI thread because this runs on a background thread.
			while (true)
			{
				if (!MobilePlatformController.Instance.IsRemoteConnected)
				{
					break;
				}
				System.Threading.Thread.Sleep(1000);
			}
			Application.Current.Dispatcher.BeginInvoke(new Action(() => { this.Close(); }));
		}

		/// <summary>
		/// Native memcpy from ntdll with cdecl calling convention, copying length bytes.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ntdll.dll", EntryPoint = "memcpy", SetLastError = false, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern IntPtr Memcpy(IntPtr dest, IntPtr source, int length);

		#endregion // Private Methods
		
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises PropertyChanged for ViewModel bindings.
		/// </summary>
		public virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
