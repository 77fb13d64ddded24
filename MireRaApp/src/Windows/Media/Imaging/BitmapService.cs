/*
 * Lets an int choose which frame of a multi-frame bitmap an Image shows, by swapping the Image's
 * Source for that frame of the same decoder.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace MireRa.Windows.Media.Imaging
{
    /// <summary>
    /// 多帧位图（如图标条）的帧选择：SelectedFrame 设置 Image 显示其位图的第几帧
    /// </summary>
    public static class BitmapService
    {
        public static readonly DependencyProperty SelectedFrameProperty = DependencyProperty.RegisterAttached("SelectedFrame", typeof(int), typeof(BitmapService), new PropertyMetadata(0, OnSelectedFrameChanged));

        public static int GetSelectedFrame(DependencyObject obj)
        {
            return (int)obj.GetValue(SelectedFrameProperty);
        }

        public static void SetSelectedFrame(DependencyObject obj, int value)
        {
            obj.SetValue(SelectedFrameProperty, value);
        }

        private static void OnSelectedFrameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Image image = d as Image;
            BitmapFrame frame = image == null ? null : image.Source as BitmapFrame;
            // Acts only when the value changes, so setting Source later, or setting 0 while the
            // value is still the default, switches nothing.
            if (frame == null || frame.Decoder == null)
            {
                return;
            }
            int index = (int)e.NewValue;
            // With 4 frames, 2 shows the third frame and 4 is ignored. The new frame shares the
            // decoder, so later changes still work.
            if (index >= 0 && index < frame.Decoder.Frames.Count)
            {
                image.Source = frame.Decoder.Frames[index];
            }
        }
    }
}
