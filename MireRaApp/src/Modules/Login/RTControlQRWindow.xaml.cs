using System;
using System.Windows;
using MireRa.CommonUtils.QRCode;
using MireRa.Controls;
using MireRa.NetTask;
using MireRa.RemoteControl;

namespace MireRa.Modules.Login
{
    /// <summary>
    /// Connects the teacher's phone as the remote control: starts the phone-remote server and shows
    /// this computer's classroom address as a QR code; once a phone connects, the window closes with
    /// DialogResult true (the lesson then starts).
    /// </summary>
    public partial class RTControlQRWindow : TWindow
    {
        public RTControlQRWindow()
        {
            InitializeComponent();
            Loaded += RTControlQRWindow_Loaded;
            Closed += (s, e) => MobilePlatformController.Instance.RemotingPhoneInfoUpdated -= OnPhoneConnected;
        }

        private void RTControlQRWindow_Loaded(object sender, RoutedEventArgs e)
        {
            MobilePlatformController.Instance.RemotingPhoneInfoUpdated += OnPhoneConnected;
            MobilePlatformController.Instance.Start();
            imgQRControl.Source = QRCodeHelper.GenerateQRCodeEx(GlobalNetworkParameter.HostIpInUse, (uint)imgQRControl.Width, (uint)imgQRControl.Height, 0, System.Drawing.Color.Black, System.Drawing.Color.Transparent, "UTF-8");
        }

        private void OnPhoneConnected(MobilePhoneInfo phone)
        {
            if (phone == null) return;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!IsLoaded) return;
                DialogResult = true;
                Close();
            }));
        }
    }
}
