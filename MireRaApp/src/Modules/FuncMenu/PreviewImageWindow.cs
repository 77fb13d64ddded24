/*
 * Shows one student's answer image in a borderless dark 800 by 600 window with the student's name
 * above it, and a left click anywhere closes it. LoadImage supplies the picture: it prefers the
 * bytes held in the result and falls back to the saved file.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MireRa.Modules.FuncMenu
{
    /// <summary>
    /// Shows the answer image a student's tablet returned with an HTML exercise, with the
    /// student's name. A click anywhere closes it.
    /// </summary>
    public class PreviewImageWindow : Window
    {
        public PreviewImageWindow(TestAnswerResult result, string questionKind)
        {
            Title = questionKind;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            // Centers over Owner when the caller sets one; with WindowStyle.None the Title is
            // never drawn.
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Width = 800;
            Height = 600;
            Background = new SolidColorBrush(Color.FromRgb(0x28, 0x2C, 0x33));

            DockPanel panel = new DockPanel { Margin = new Thickness(10) };
            TextBlock name = new TextBlock
            {
                Text = result.StuInfo == null ? string.Empty : result.StuInfo.Name,
                Foreground = Brushes.White,
                FontSize = 18,
                Margin = new Thickness(0, 0, 0, 10)
            };
            // The name docks to the top, and the image, added last, fills the rest and scales
            // uniformly.
            DockPanel.SetDock(name, Dock.Top);
            panel.Children.Add(name);
            panel.Children.Add(new Image { Source = LoadImage(result), Stretch = Stretch.Uniform });
            Content = panel;
            MouseLeftButtonUp += OnMouseLeftButtonUp;
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private static ImageSource LoadImage(TestAnswerResult result)
        {
            try
            {
                byte[] data = result.AnswerImageData;
                // The file is read only when AnswerImageData is null or empty and the path exists;
                // with neither, null is returned and the Image stays empty.
                if ((data == null || data.Length == 0) && File.Exists(result.AnswerImagePath))
                {
                    data = File.ReadAllBytes(result.AnswerImagePath);
                }
                if (data == null || data.Length == 0)
                {
                    return null;
                }
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes the whole stream during EndInit, so the MemoryStream is not
                // needed afterwards, and Freeze lets the bitmap be used from other threads.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(data);
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception ex)
            {
                // Any read or decode failure is logged and the window still opens, showing just
                // the name.
                CommonUtils.Logger.Log.Warning("答题图片无法显示：" + ex);
                return null;
            }
        }
    }
}
