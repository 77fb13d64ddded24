/*
 * Shows the drawing board's images one at a time in a borderless, maximized, dimmed window built
 * in code, with previous, next, rotate, favorite and close controls. A view model in DataContext
 * drives the title line and the favorite toggle, and a RotateTransform holds the angle being
 * edited. Whenever the shown image changes or the window closes, LeaveItem first reports the
 * current item and its angle through OnSetImage. ShowItem then loads the next image, so the board
 * gets each image's angle before the preview moves on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MireRa.DrawingBoard.Core;
using MireRa.Model.Tools;

namespace MireRa.View
{
    /// <summary>
    /// 画板图片的预览窗口：浏览当前画板上的图片，旋转、收藏；离开一张图片（切换或关闭）时
    /// 以 OnSetImage 把它的旋转角度交回画板，关闭时触发 OnClosePreview
    /// </summary>
    public class ZoomOutNew : Window
    {
        public ZoomOutViewModel _viewModel = new ZoomOutViewModel();

        /// <summary>
        /// 正在预览的图片
        /// </summary>
        public DesignerItem currentItem;

        public event Action OnClosePreview;
        public event Action<DesignerItem, string, double> OnSetImage;
        public event Action<DesignerItem> OnGetImageFavStatus;

        private readonly List<DesignerItem> items;
        private readonly Image image = new Image();
        private readonly RotateTransform rotate = new RotateTransform();
        private bool isClosed;

        public ZoomOutNew(DesignerItem item, List<DesignerItem> listItem)
        {
            items = listItem ?? new List<DesignerItem>();
            WindowStyle = WindowStyle.None;
            WindowState = WindowState.Maximized;
            ShowInTaskbar = false;
            // Alpha 0xCC is 204 of 255, so about 80% opaque black over what lies behind.
            Background = new SolidColorBrush(Color.FromArgb(0xCC, 0, 0, 0));
            DataContext = _viewModel;

            image.RenderTransformOrigin = new Point(0.5, 0.5);
            image.RenderTransform = rotate;
            image.Stretch = Stretch.Uniform;
            image.Margin = new Thickness(40);

            StackPanel bar = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(10) };
            bar.Children.Add(CreateButton("上一张", (s, e) => Move(-1)));
            bar.Children.Add(CreateButton("下一张", (s, e) => Move(1)));
            // C# % keeps the sign: left turns from 0 give -90, -180, -270, then 0; right turns
            // give 90, 180, 270, then 0.
            bar.Children.Add(CreateButton("左转", (s, e) => rotate.Angle = (rotate.Angle - 90) % 360));
            bar.Children.Add(CreateButton("右转", (s, e) => rotate.Angle = (rotate.Angle + 90) % 360));
            ToggleButton favorite = new ToggleButton { Content = "收藏", Margin = new Thickness(5), Padding = new Thickness(10, 4, 10, 4) };
            favorite.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsFavorate") { Mode = BindingMode.TwoWay });
            bar.Children.Add(favorite);
            bar.Children.Add(CreateButton("关闭", btnClose_Click));

            TextBlock title = new TextBlock { Foreground = Brushes.White, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(10) };
            title.SetBinding(TextBlock.TextProperty, new MultiBinding
            {
                StringFormat = "{0}  ({1}/{2})",
                Bindings = { new Binding("Title"), new Binding("Index"), new Binding("ImageCount") }
            });

            DockPanel root = new DockPanel();
            DockPanel.SetDock(title, Dock.Top);
            DockPanel.SetDock(bar, Dock.Bottom);
            root.Children.Add(title);
            root.Children.Add(bar);
            root.Children.Add(image);
            Content = root;

            // Runs before any handler can subscribe, so OnGetImageFavStatus is not raised for the
            // first image.
            ShowItem(item);
        }

        private static Button CreateButton(string text, RoutedEventHandler click)
        {
            Button button = new Button { Content = text, Margin = new Thickness(5), Padding = new Thickness(10, 4, 10, 4) };
            button.Click += click;
            return button;
        }

        private void ShowItem(DesignerItem item)
        {
            currentItem = item;
            // An empty list still shows a count of 1, and an item not in the list gets Index 0,
            // e.g. "a.png  (0/1)".
            _viewModel.ImageCount = Math.Max(1, items.Count);
            _viewModel.Index = items.IndexOf(item) + 1;
            _viewModel.Title = Path.GetFileName(item.ImagePath ?? string.Empty);
            rotate.Angle = item.ItemArrangementModel.RotateAngle;
            // Cleared first so a missing or absent file shows nothing rather than the previous
            // image.
            image.Source = null;
            if (!string.IsNullOrEmpty(item.ImagePath) && File.Exists(item.ImagePath))
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad reads the whole image at EndInit, so the file is not held open
                // afterwards.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.UriSource = new Uri(item.ImagePath, UriKind.Absolute);
                bitmap.EndInit();
                image.Source = bitmap;
            }
            if (OnGetImageFavStatus != null)
            {
                OnGetImageFavStatus(item);
            }
        }

        /// <summary>
        /// 把正在预览的图片交回画板
        /// </summary>
        private void LeaveItem()
        {
            if (currentItem != null && OnSetImage != null)
            {
                // The string argument is always null here; only the item and the angle carry data.
                OnSetImage(currentItem, null, rotate.Angle);
            }
        }

        private void Move(int step)
        {
            // No wrapping: with 3 items and the last shown (index 2), next gives 3 and is ignored.
            // A current item missing from the list gives -1, so next shows the first image and
            // previous does nothing.
            int index = items.IndexOf(currentItem) + step;
            if (index >= 0 && index < items.Count)
            {
                LeaveItem();
                ShowItem(items[index]);
            }
        }

        /// <summary>
        /// 移动讲台要求预览另一张图片
        /// </summary>
        public void ZoomOutByMobile(DesignerItem item)
        {
            // Jumps straight to the given item, even when it is not in the list.
            LeaveItem();
            ShowItem(item);
        }

        public void btnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseZoomPreview();
        }

        /// <summary>
        /// 关闭预览（已关闭时不做任何事）
        /// </summary>
        public void CloseZoomPreview()
        {
            // WPF throws when Close is called on a window that has already closed, so the flag
            // guards against a second close.
            if (!isClosed)
            {
                Close();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Set before anything else, so a close request made by the handlers below does
            // nothing.
            isClosed = true;
            LeaveItem();
            base.OnClosed(e);
            if (OnClosePreview != null)
            {
                OnClosePreview();
            }
        }
    }
}
