/*
 * Shows a QR code for the configured mobile download address, generated when the window loads; the
 * close button closes the window.
 */
using MireRa.CommonUtils.QRCode;
using MireRa.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MireRa.Modules.Login
{
    /// <summary>
    /// 让学生Pad机扫二维码下载。
    /// </summary>
    public partial class RTDownloadQRWindow : Controls.InnerWindow
    {
        public RTDownloadQRWindow()
        {
            this.InitializeComponent();
            btnClose.Click += new RoutedEventHandler(btnClose_Click);
            Loaded += new RoutedEventHandler(RTDownloadQRWindow_Loaded);
        }

        void RTDownloadQRWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The code image is sized from the image control's Width and Height, so both must be
            // set to fixed values; modules are black on a transparent background.
            imgQRDownload.Source = QRCodeHelper.GenerateQRCodeEx(AppConfig.QrCodeDownloadMobUrl, (uint)imgQRDownload.Width, (uint)imgQRDownload.Height, 0, System.Drawing.Color.Black, System.Drawing.Color.Transparent, "UTF-8");
        }

        public void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
