/*
 * Runs a guide window that keeps itself topmost once loaded, can be dragged by its grid, and turns
 * button clicks and mouse-wheel turns into page changes on tPageControl1. When ShowDW2_OnCompleted
 * is raised, it builds seven page images from pack URIs and hands them to tPageControl1. However
 * the window closes, it writes the ShowGuidePages setting as false.
 */
using System;
using System.Windows;
using MireRa.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Timers;
using System.Windows.Threading;
using MireRa.Core;
using System.Collections.Generic;
using MireRa.Controls;
using System.Windows.Controls;

namespace MireRa.Modules.GuidePages
{
    /// <summary>
    /// GuideWindow.xaml 的交互逻辑
    /// </summary>
    public partial class GuideWindow : Window
    {

        Random random = new Random();
        /// <summary>
        /// Base pack path for the guide images, placed after the pack authority in each image URI.
        /// </summary>
        public string ConStr = "/MireRaApp;component/Images/GuidePages";

        public GuideWindow()
        {
            InitializeComponent();
            Icon = new BitmapImage(new Uri("pack://application:,,,/MireRaApp;component/Images/Icon.ico"));
        }

        private Color GetRandomColor()
        {
            return Color.FromRgb((byte)random.Next(0, 255), (byte)random.Next(0, 255), (byte)random.Next(0, 255));
        }




        #region 私有函数

        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            this.SetTopmost(true, 512);
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            
                tPageControl1.ChangePage(true);    
        }
        private void NormalGrid_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException when the left button is no longer
                // pressed; the empty catch swallows that and any other failure, so the window just
                // stays put.
                this.DragMove();
            }
            catch
            {
            }
        }

        private void BtnClose_OnClick(object sender, RoutedEventArgs e)
        {

            this.Close();
        }


        private void GuideWindow_OnClosed(object sender, EventArgs e)
        {
            // Closed is raised on every close path, including BtnClose, so the guide is marked as
            // seen however the window goes away.
            AppConfig.Set("ShowGuidePages", "false");
        }

        private void GuideWindow_OnMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            int i = e.Delta;

            // A positive Delta (wheel turned away from the user) goes back a page and a negative
            // one goes forward; zero changes nothing.
            if (i > 0)
            {
                tPageControl1.ChangePage(false);
            }
            if (i < 0)
            {
                tPageControl1.ChangePage(true);
            }
        }



        private void ShowDW2_OnCompleted(object sender, EventArgs e)
        {

            List<Image> listimg = new List<Image>();
            for (int i = 0; i < 7; i++)
            {
                Image img = new Image();
                img.Source = new BitmapImage(new Uri(string.Format("pack://application:,,,{1}/{0}p/{0}.png", i + 1, ConStr)));
                listimg.Add(img);
            }
            tPageControl1.AddPage(listimg, 1);
            tPageControl1.ShowFirst();
        }

       
        #endregion


    }
}
