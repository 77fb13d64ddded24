/*
 * Scrollable horizontal picker that maps its integer Minimum–Maximum range linearly onto the
 * horizontal scroll range of a templated ScrollViewer holding a TickBar. After the template is
 * applied, two private properties are bound one way to the viewer's ScrollableWidth and
 * HorizontalOffset, so the viewer's own changes reach the control through property callbacks.
 * Setting Value scrolls the viewer. Scrolling the viewer writes Value back. A new scrollable width
 * re-scrolls so the current Value stays in place.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;

namespace MireRa.Modules.Tools.Clock.Controls
{
	/// <summary>
	/// 定制的滑块控件。
	/// </summary>
	[TemplatePart(Name = PART_SCROLL_VIEWER, Type = typeof(ScrollViewer))]
	[TemplatePart(Name = PART_TICK_BAR, Type = typeof(TickBar))]
	internal sealed class Slider : Control
	{
		#region 常量

		private const string PART_SCROLL_VIEWER = "PART_ScrollViewer";

		private const string PART_TICK_BAR = "PART_TickBar";

		#endregion

		#region 静态字段

		/// <summary>
		/// Private mirror of the viewer's ScrollableWidth, filled only by the binding made in
		/// OnApplyTemplate; its callback re-positions the viewer when the scroll range changes.
		/// </summary>
		private static readonly DependencyProperty ScrollableWidthCoreProperty =
		   DependencyProperty.Register("ScrollableWidthCore", typeof(double), typeof(Slider),
		   new PropertyMetadata(default(double), OnScrollableWidthCoreChanged));

		/// <summary>
		/// Private mirror of the viewer's HorizontalOffset; its callback turns user scrolling into
		/// a new Value.
		/// </summary>
		private static readonly DependencyProperty HorizontalOffsetCoreProperty =
		   DependencyProperty.Register("HorizontalOffsetCore", typeof(double), typeof(Slider),
		   new PropertyMetadata(default(double), OnHorizontalOffsetCoreChanged));

		public static readonly DependencyProperty MinimumProperty =
		   DependencyProperty.Register("Minimum", typeof(Int32), typeof(Slider),
		   new PropertyMetadata(default(Int32), OnMinimumChanged));

		/// <summary>
		/// Defaults to 45 while Minimum defaults to 0.
		/// </summary>
		public static readonly DependencyProperty MaximumProperty =
		   DependencyProperty.Register("Maximum", typeof(Int32), typeof(Slider),
		   new PropertyMetadata(45, OnMaximumChanged));

		public static readonly DependencyProperty ValueProperty =
		   DependencyProperty.Register("Value", typeof(Double), typeof(Slider),
		   new PropertyMetadata(default(Double), OnValueChanged));

		#endregion

		#region 字段

		private ScrollViewer scrollViewer;

		private TickBar tickBar;

		#endregion

		#region 公共属性

		[System.ComponentModel.Category("Behavior")]
		[System.ComponentModel.Bindable(true)]
		public Int32 Minimum
		{
			get { return (Int32)GetValue(MinimumProperty); }
			set { SetValue(MinimumProperty, value); }
		}

		[System.ComponentModel.Category("Behavior")]
		[System.ComponentModel.Bindable(true)]
		public Int32 Maximum
		{
			get { return (Int32)GetValue(MaximumProperty); }
			set { SetValue(MaximumProperty, value); }
		}

		[System.ComponentModel.Category("Behavior")]
		[System.ComponentModel.Bindable(true)]
		public Double Value
		{
			get { return (Double)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		#endregion

		#region 构造函数

		/// <summary>
		/// The type-based default style key makes the theme style for Slider supply the template
		/// with both named parts; focus is turned off and the default font size becomes 16.
		/// </summary>
		static Slider()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata
			(
			   typeof(Slider),
			   new FrameworkPropertyMetadata(typeof(Slider))
			);
			UIElement.FocusableProperty.OverrideMetadata
			(
			   typeof(Slider),
			   new FrameworkPropertyMetadata(false)
			);
			Control.FontSizeProperty.OverrideMetadata
			(
			   typeof(Slider),
			   new FrameworkPropertyMetadata(16.0)
			);
		}

		public Slider()
		{
		}

		#endregion

		#region 重写函数

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			scrollViewer = GetTemplateChild(PART_SCROLL_VIEWER) as ScrollViewer;
			tickBar = GetTemplateChild(PART_TICK_BAR) as TickBar;

			// Both parts are required; the bindings below, and so the callbacks that use the
			// scrollViewer field, only exist once this check passes.
			if (scrollViewer == null || tickBar == null)
			{
				throw new InvalidOperationException("控件模板已被损坏。");
			}

			BindingOperations.SetBinding(this, ScrollableWidthCoreProperty, new Binding
			{
				Path = new PropertyPath(ScrollViewer.ScrollableWidthProperty),
				Mode = BindingMode.OneWay,
				Source = scrollViewer
			});

			BindingOperations.SetBinding(this, HorizontalOffsetCoreProperty, new Binding
			{
				Path = new PropertyPath(ScrollViewer.HorizontalOffsetProperty),
				Mode = BindingMode.OneWay,
				Source = scrollViewer
			});
		}

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);

			//动态地修改边距以保证滑动块在其两端可拖动
			Double half = ActualWidth / 2.0;
			// Example: an actual width of 400 gives a margin of 200 on each side of the tick bar.
			tickBar.Margin = new Thickness(half, 0, half, 0);
		}

		#endregion

		#region 事件处理函数

		/// <summary>当可滚动宽度改变时，按当前值同步滚动位置。</summary>
		private static void OnScrollableWidthCoreChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Slider slider = (Slider)d;
			// Keeps the position proportional when the range width changes: with Minimum 0,
			// Maximum 45, Value 15 and a new scrollable width of 900, the offset becomes 15 / 45 *
			// 900 = 300.
			Double offset = (slider.Value - slider.Minimum) / (slider.Maximum - slider.Minimum) * (Double)e.NewValue;
			slider.scrollViewer.ScrollToHorizontalOffset(offset);
		}

		/// <summary>当滚动位置改变时。</summary>
		private static void OnHorizontalOffsetCoreChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Int32 minimum = (Int32)d.GetValue(MinimumProperty);
			Int32 maximum = (Int32)d.GetValue(MaximumProperty);
			Double scrollableWidth = (Double)d.GetValue(ScrollableWidthCoreProperty);

			//将滚动位置转换到视图为值
			Double value = (Double)e.NewValue / scrollableWidth * (maximum - minimum) + minimum;
			// Inverse of the mapping in OnValueChanged: offset 300 of 900 with range 0–45 gives
			// 300 / 900 * 45 + 0 = 15. SetCurrentValue keeps any binding on Value in place.
			d.SetCurrentValue(ValueProperty, value);
		}

		/// <summary>当最小值改变时。</summary>
		private static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Int32 newMinimum = (Int32)e.NewValue;
			Int32 maximum = (Int32)d.GetValue(MaximumProperty);
			if (newMinimum < 0 || newMinimum > maximum)
			{
				// Accepts 0 through Maximum inclusive; after an accepted change Value is moved to
				// the new minimum, which scrolls the viewer to offset 0.
				throw new ArgumentOutOfRangeException("Minimum", "属性 Minimum 必须大于或等于零、小于 Maximum。");
			}
			//同时重置到最小值
			d.SetCurrentValue(ValueProperty, newMinimum * 1.0);
		}

		/// <summary>当最大值改变时。</summary>
		private static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Maximum may equal Minimum but not fall below it.
			if ((Int32)e.NewValue < (Int32)d.GetValue(MinimumProperty))
			{
				throw new ArgumentOutOfRangeException("Maximum", "属性 Maximum 必须大于或等于 Minimum。");
			}
		}

		/// <summary>当滚动条的当前值改变时。</summary>
		private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Int32 minimum = (Int32)d.GetValue(MinimumProperty);
			Int32 maximum = (Int32)d.GetValue(MaximumProperty);
			Double value = (Double)e.NewValue;
			Double scrollableWidth = (Double)d.GetValue(ScrollableWidthCoreProperty);

			//将视图的值转换到滚动位置
			Double offset = (value - minimum) / (maximum - minimum) * scrollableWidth;
			// Example: Value 30 in range 0–45 with scrollable width 900 scrolls to 30 / 45 * 900 =
			// 600.
			ScrollViewer viewer = ((Slider)d).scrollViewer;
			// The viewer is null until the template is applied, so values set earlier are
			// scrolled to once the scrollable width is known.
			if (viewer != null)
			{
				viewer.ScrollToHorizontalOffset(offset);
			}
		}

		#endregion
	}
}
