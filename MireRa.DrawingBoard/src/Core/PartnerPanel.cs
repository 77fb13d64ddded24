/*
 * A Border that sizes and positions itself on a Canvas from a width, height and rotation angle
 * supplied through dependency properties. When loaded, it finds the enclosing DesignerItem and,
 * unless that item is a group, keeps the first CommonShape inside it. Each change of PartnerWidth,
 * PartnerHeight or PartnerAngle recomputes the bounds, either by rotating its own rectangle or by
 * asking that CommonShape. It then sets Width, Height, Canvas.Left and Canvas.Top and raises
 * PanelSizeChangedEvent. Setting IsEaseOut to true removes the enclosing item from its canvas's
 * selection, and PartnerAngleConverter negates an angle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MireRa.CommonUtils;
using MireRa.DrawingBoard.BasicElements.Shapes.View;

namespace MireRa.DrawingBoard.Core
{
	/// <summary>
	/// 伙伴容器
	/// </summary>
	public sealed class PartnerPanel : Border
	{
        /// <summary>
        /// Set at most once, in the Loaded handler; while it is null, Compute rotates the panel's
        /// own rectangle instead.
        /// </summary>
        private MireRa.DrawingBoard.BasicElements.Shapes.View.CommonShape commonShape;

        /// <summary>
        /// The three size properties share one callback, so each change recomputes using whatever
        /// the other two hold at that moment (0 until set, since no default is given).
        /// </summary>
        public static readonly DependencyProperty PartnerWidthProperty =
            DependencyProperty.Register("PartnerWidth", typeof(double), typeof(PartnerPanel), new PropertyMetadata(OnPropertyChangedCallback));
        public static readonly DependencyProperty PartnerHeightProperty =
            DependencyProperty.Register("PartnerHeight", typeof(double), typeof(PartnerPanel), new PropertyMetadata(OnPropertyChangedCallback));
        public static readonly DependencyProperty PartnerAngleProperty =
            DependencyProperty.Register("PartnerAngle", typeof(double), typeof(PartnerPanel), new PropertyMetadata(OnPropertyChangedCallback));
        /// <summary>
        /// Defaults to false; only a change to true has any effect.
        /// </summary>
        public static readonly DependencyProperty IsEaseOutProperty =
            DependencyProperty.Register("IsEaseOut", typeof(bool), typeof(PartnerPanel), new PropertyMetadata(false, OnIsEaseOutChanged));

        public double PartnerWidth
        {
            get { return (double)this.GetValue(PartnerWidthProperty); }
            set { this.SetValue(PartnerWidthProperty, value); }
        }
        public double PartnerHeight
        {
            get { return (double)this.GetValue(PartnerHeightProperty); }
            set { this.SetValue(PartnerHeightProperty, value); }
        }
        public double PartnerAngle
        {
            get { return (double)this.GetValue(PartnerAngleProperty); }
            set { this.SetValue(PartnerAngleProperty, value); }
        }
        public bool IsEaseOut
        {
            get { return (bool)this.GetValue(IsEaseOutProperty); }
            set { this.SetValue(IsEaseOutProperty, value); }
        }


        public PartnerPanel()
		{
            // The parent lookup needs the visual tree, so it waits for Loaded.
            this.Loaded += PartnerPanel_Loaded;
        }

        private void PartnerPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooked at once, so the lookup runs only on the first Loaded even if the panel is
            // loaded again.
            this.Loaded -= PartnerPanel_Loaded;

            DesignerItem shapeContainerOnBoard = VisualTreeHelperEx.FindParent<DesignerItem>(this);
            if (shapeContainerOnBoard != null)
            {
                // Inside a group item no shape is kept, and Compute keeps using its own rotation
                // math.
                if (shapeContainerOnBoard.ChildTypeExtend == Model.DesignerItemType.Group)
                    return;

                CommonShape sharedScreenShape = VisualTreeHelperEx.FindChild<CommonShape>(shapeContainerOnBoard);
                if (sharedScreenShape != null)
                    this.commonShape = sharedScreenShape;
            }
        }

        /// <summary>
        /// Applies a ready-made rectangle as size and canvas position directly, without raising
        /// PanelSizeChangedEvent.
        /// </summary>
        private void CommonShape_PartnerRectChanged(Rect rect)
        {
            this.Width = rect.Width;
            this.Height = rect.Height;

            Canvas.SetLeft(this, rect.Location.X);
            Canvas.SetTop(this, rect.Location.Y);

            this.UpdateLayout();
        }

        #region Compute

        /// <summary>
        /// Runs on every change of the three size properties and always ends by raising
        /// PanelSizeChangedEvent.
        /// </summary>
        private void Compute()
        {
            if (this.commonShape == null)
            {
                // Rotates about the rectangle's centre and keeps the axis-aligned bounds. Example:
                // width 100, height 50, angle 90 about (50, 25) gives bounds 50 by 100 at (25,
                // -25), so Left becomes 25 and Top becomes -25.
                var offsetVisual = new RotateTransform(this.PartnerAngle);
                offsetVisual.CenterX = this.PartnerWidth / 2.0;
                offsetVisual.CenterY = this.PartnerHeight / 2.0;

                Rect postionRect = new Rect(0, 0, this.PartnerWidth, this.PartnerHeight);
                postionRect = offsetVisual.TransformBounds(postionRect);

                this.Width = postionRect.Width;
                this.Height = postionRect.Height;

                Canvas.SetLeft(this, postionRect.Location.X);
                Canvas.SetTop(this, postionRect.Location.Y);
            }
            else
            {
                // The shape computes the rectangle itself, so its own position and rotation rules
                // apply here.
                Rect newRect = this.commonShape.ComputeRect(this.PartnerWidth, this.PartnerHeight, this.PartnerAngle);
                this.Width = newRect.Width;
                this.Height = newRect.Height;

                Canvas.SetLeft(this, newRect.Location.X);
                Canvas.SetTop(this, newRect.Location.Y);
            }

            // A synchronous layout pass, so handlers of PanelSizeChangedEvent see the new size.
            this.UpdateLayout();

            this.OnPanelSizeChangedEvent();
        }

        #endregion

        /// <summary> 
        /// PartnerPanel 发生变化（Width Height Left Top 发生变化） 
        /// </summary>
        public event Action PanelSizeChangedEvent;

        private void OnPanelSizeChangedEvent()
        {
            // Copying the delegate first keeps the call valid if the last handler unsubscribes
            // between the check and the call.
            var handler = PanelSizeChangedEvent;
            if (handler != null)
                handler();
        }

        #region PropertyChangedCallback

        private static void OnPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PartnerPanel panel = (PartnerPanel)d;
            panel.Compute();
        }

        private static void OnIsEaseOutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
             // Walks up from the panel to its DesignerItem and then to the DesignerCanvas, and
             // does nothing if either is not found; setting the property back to false does not
             // reselect the item.
             if ((bool)e.NewValue)
             {
                 DesignerItem designerItem = VisualTreeHelperEx.FindParent<DesignerItem>(d);
                 if (designerItem != null)
                 {
                     DesignerCanvas designterCanvas = VisualTreeHelperEx.FindParent<DesignerCanvas>(designerItem);
                     if (designterCanvas != null)
                     {
                         designterCanvas.SelectionService.RemoveFromSelection(designerItem);
                     }
                 }
             }
        }

        #endregion

    }

    #region PartnerAngleConverter

    public sealed class PartnerAngleConverter : System.Windows.Data.IValueConverter
    {
        public PartnerAngleConverter()
        { }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Convert.ToInt32 rounds fractional angles to the nearest integer, with ties going to
            // even, before negating, so 30.6 becomes -31; null gives 0.
            int angle = System.Convert.ToInt32(value);
            return -angle;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: binding back throws.
            throw new NotSupportedException();
        }
    }

    #endregion
}
