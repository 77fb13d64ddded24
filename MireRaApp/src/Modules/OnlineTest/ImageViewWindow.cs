/*
 * Chromeless 900 by 640 window, centred on its owner, that displays one image from a URL on a dark
 * backdrop and closes on any left click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MireRa.CommonUtils.Logger;

namespace MireRa.Modules.OnlineTest
{
    /// <summary>
    /// Shows a picture of an exercise (an image the page links to) over its owner. A click
    /// anywhere closes it.
    /// </summary>
    public class ImageViewWindow : Window
    {
        public ImageViewWindow(string url)
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Width = 900;
            Height = 640;
            Background = new SolidColorBrush(Color.FromArgb(0xE6, 0x20, 0x20, 0x20));
            // Uniform keeps the picture's aspect ratio inside the 10-pixel margin.
            Image image = new Image { Stretch = Stretch.Uniform, Margin = new Thickness(10) };
            try
            {
                // A null or empty url leaves the window blank instead of failing.
                if (!string.IsNullOrEmpty(url))
                {
                    image.Source = new BitmapImage(new Uri(url, UriKind.RelativeOrAbsolute));
                }
            }
            catch (Exception ex)
            {
                // An unusable url, such as a malformed URI, is only logged; the window still
                // opens, showing nothing.
                Log.Warning("图片无法显示：" + url + " " + ex);
            }
            Content = image;
            MouseLeftButtonUp += OnMouseLeftButtonUp;
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
