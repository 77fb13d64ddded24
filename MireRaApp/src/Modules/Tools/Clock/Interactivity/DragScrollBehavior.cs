/*
 * Attaches to a ScrollViewer and scrolls it by mouse drag. A left press arms the drag, the first
 * move starts a 16 ms timer, and each tick moves the offsets against the pointer motion sampled
 * over the last two ticks. On release or leave the last velocity becomes momentum that decays each
 * tick; below a threshold the offsets snap to multiples of the scroll units. When touch leaves the
 * viewer, a second timer watches the offsets and forces the same coast and snap once they settle.
 * The inherited Site must be set on an ancestor before attaching or loading; a static
 * site-to-behavior map and the IsCorrecting flag on the site link the parts.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Threading;

namespace MireRa.Modules.Tools.Clock.Interactivity
{
	/// <summary>
	/// 拖动滚动视图的行为。
	/// </summary>
	public sealed class DragScrollBehavior : Behavior<ScrollViewer>
	{
		#region 依赖属性

		/// <summary>提供视图的最高视图级可视对象。</summary>
		public static readonly DependencyProperty SiteProperty = DependencyProperty.RegisterAttached
		(
			"Site",
			typeof(DependencyObject),
			typeof(DragScrollBehavior),
			new FrameworkPropertyMetadata
			(
				default(DependencyObject),
				FrameworkPropertyMetadataOptions.Inherits
			)
		);

		/// <summary>获取一个值，该值指示当前是否正在作出修正。</summary>
		public static readonly DependencyProperty IsCorrectingProperty = DependencyProperty.RegisterAttached
		(
			"IsCorrecting",
			typeof(bool),
			typeof(DragScrollBehavior),
			new FrameworkPropertyMetadata
			(
				false,
				FrameworkPropertyMetadataOptions.Inherits,
				OnIsCorrectingChanged
			)
		);

		/// <summary>当将视图添加到可视化树时会添加映射。</summary>
		/// <remarks>可视化树中只可能存在一个视图实例。</remarks>
		private static readonly Dictionary<DependencyObject, DragScrollBehavior> siteMap = new Dictionary<DependencyObject, DragScrollBehavior>();

		#endregion

		#region 常量

		/// <summary>默认使用的摩擦系数。</summary>
		private const double DEFAULT_FRICTION = 16.0 / 100.0;

		/// <summary>拖动滚动计时器的间隔。</summary>
		private const double DRAG_POLLING_INTERVAL = 16.0;

		/// <summary>定义值 0。</summary>
		private static readonly Point ZERO_POINT = default(Point);

		/// <summary>定义值 0。</summary>
		private static readonly Vector ZERO_VECTOR = default(Vector);

		#endregion

		#region 字段

		/// <summary>计时器。</summary>
		private readonly DispatcherTimer dragScrollTimer = new DispatcherTimer();

		/// <summary>计时器。</summary>
		private readonly DispatcherTimer manipulationMonitorTimer = new DispatcherTimer();

		/// <summary>摩擦系数。</summary>
		private double m_friction = DEFAULT_FRICTION;

		/// <summary>关联的滚动视图。</summary>
		private ScrollViewer scrollViewer;

		/// <summary>上上一个坐标。</summary>
		private Point previousPreviousPoint;

		/// <summary>上一个坐标。</summary>
		private Point previousPoint;

		/// <summary>当前坐标。</summary>
		private Point currentPoint;

		/// <summary>是否已按下。</summary>
		private bool isMouseDown;

		/// <summary>是否正在拖动。</summary>
		private bool isDragging;

		/// <summary>惯性滚动的速度。</summary>
		private Vector momentum;

		/// <summary>终止惯性滚动的速度阈值。</summary>
		private double correctThreshold;

		#endregion

		#region 公共属性

		/// <summary>获取或设置滚动过程中使用的摩擦系数。</summary>
		public double Friction
		{
			get { return m_friction; }

			// Clamped to 0–1, so the per-tick momentum factor 1 - Friction / 4 stays between 1 and
			// 0.75.
			set { m_friction = Math.Min(Math.Max(value, 0.0), 1.0); }
		}

		/// <summary>水平方向的滚动单位。</summary>
		public double HorizontalScrollUnit
		{
			// Snap unit for horizontal offsets; at its default 0 horizontal snapping is skipped
			// and the touch monitor never fires on this axis.
			get;
			set;
		}

		/// <summary>垂直方向的滚动单位。</summary>
		public double VerticalScrollUnit
		{
			// Same role as HorizontalScrollUnit for vertical offsets.
			get;
			set;
		}

		#endregion

		#region 私有属性

		/// <summary>获取上一个速度。</summary>
		private Vector PreviousVelocity => new Vector(previousPoint.X - previousPreviousPoint.X, previousPoint.Y - previousPreviousPoint.Y);

		/// <summary>获取当前速度。</summary>
		private Vector Velocity => new Vector(currentPoint.X - previousPoint.X, currentPoint.Y - previousPoint.Y);

		#endregion

		#region 构造函数

		public DragScrollBehavior()
		{
			dragScrollTimer.Tick += DragScrollTimer_Tick;
			dragScrollTimer.Interval = TimeSpan.FromMilliseconds(DRAG_POLLING_INTERVAL);

			manipulationMonitorTimer.Tick += ManipulationMonitorTimer_Tick;
			manipulationMonitorTimer.Interval = TimeSpan.FromMilliseconds(DRAG_POLLING_INTERVAL);
		}

		#endregion

		#region 重写函数

		/// <summary>Called after the behavior is attached to an AssociatedObject.</summary>
		/// <remarks>
		/// Override this to hook up functionality to the AssociatedObject.
		/// </remarks>
		protected override void OnAttached()
		{
			base.OnAttached();

			scrollViewer = AssociatedObject;

			// Registration reads the inherited Site, so an unloaded viewer is registered from its
			// Loaded handler; either path throws if Site is unset.
			if (!scrollViewer.IsLoaded)
			{
				scrollViewer.Loaded += ScrollViewer_Loaded;
			}
			else
			{
				siteMap[GetSiteCore()] = this;
			}

			// TouchLeave is the only touch event observed; it starts the offset monitor.
			scrollViewer.TouchLeave += ScrollViewer_TouchLeave;
			scrollViewer.ManipulationBoundaryFeedback += ScrollViewer_ManipulationBoundaryFeedback;

			//这里自己实现模拟触摸效果
			scrollViewer.PreviewMouseLeftButtonDown += ScrollViewer_PreviewMouseLeftButtonDown;
			scrollViewer.PreviewMouseMove += ScrollViewer_PreviewMouseMove;
			scrollViewer.PreviewMouseUp += ScrollViewer_PreviewMouseUp;
			scrollViewer.MouseLeave += ScrollViewer_MouseLeave;
		}

		/// <summary>Called when the behavior is being detached from its AssociatedObject, but before it has actually occurred.</summary>
		/// <remarks>
		/// Override this to unhook functionality from the AssociatedObject.
		/// </remarks>
		protected override void OnDetaching()
		{
			base.OnDetaching();

			// Removes whatever entry is held for this site.
			siteMap.Remove(GetSiteCore());

			scrollViewer.TouchLeave -= ScrollViewer_TouchLeave;
			scrollViewer.ManipulationBoundaryFeedback -= ScrollViewer_ManipulationBoundaryFeedback;

			scrollViewer.PreviewMouseLeftButtonDown -= ScrollViewer_PreviewMouseLeftButtonDown;
			scrollViewer.PreviewMouseMove -= ScrollViewer_PreviewMouseMove;
			scrollViewer.PreviewMouseUp -= ScrollViewer_PreviewMouseUp;
			scrollViewer.MouseLeave -= ScrollViewer_MouseLeave;

			dragScrollTimer.Stop();
			manipulationMonitorTimer.Stop();
		}

		#endregion

		#region 事件

		/// <summary>视图装载后将其登记到映射中。</summary>
		private void ScrollViewer_Loaded(object sender, RoutedEventArgs e)
		{
			scrollViewer.Loaded -= ScrollViewer_Loaded;
			// Indexer assignment, so a second behavior on the same site replaces the first instead
			// of throwing.
			siteMap[GetSiteCore()] = this;
		}

		/// <summary>滚动达到边界时禁止任何操作。</summary>
		private void ScrollViewer_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
		{
			// Marking it handled stops WPF from passing the overscroll on to the window.
			e.Handled = true;
		}

		#region #region 鼠标事件处理封装的触控效果

		/// <summary>按下鼠标时开始拖动滚动。</summary>
		private void ScrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Handled in the tunnelling phase, so elements inside the viewer do not receive the
			// left-button press.
			e.Handled = true;
			// All three samples start at the press point, so both velocities stay zero until the
			// pointer moves.
			previousPreviousPoint = previousPoint = currentPoint = e.GetPosition(scrollViewer);
			momentum = ZERO_VECTOR;

			BeginDrag();
		}

		/// <summary>移动鼠标时执行拖动滚动。</summary>
		private void ScrollViewer_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			e.Handled = true;
			currentPoint = e.GetPosition(scrollViewer);

			//仅当已确定拖动方向且不在惯性阶段时持续执行滚动操作
			if (isMouseDown && !isDragging)
			{
				// Only the first move after a press starts the timer; later moves just update
				// currentPoint for the timer to sample.
				DragScroll();
			}
		}

		/// <summary>松开鼠标时取消拖动滚动。</summary>
		private void ScrollViewer_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			e.Handled = true;
			// PreviousVelocity is the motion over the last completed tick; if no drag started,
			// CancelDrag only clears the flags.
			CancelDrag(PreviousVelocity);
		}

		/// <summary>离开视图时取消拖动滚动。</summary>
		private void ScrollViewer_MouseLeave(object sender, MouseEventArgs e)
		{
			e.Handled = true;
			CancelDrag(PreviousVelocity);
		}

		#endregion

		#region #region 触摸事件处理封装的触控效果

		/// <summary>按下手指时开始拖动滚动。</summary>
		private void ScrollViewer_PreviewTouchDown(object sender, TouchEventArgs e)
		{
			e.Handled = true;
			previousPreviousPoint = previousPoint = currentPoint = e.GetTouchPoint(scrollViewer).Position;
			momentum = ZERO_VECTOR;

			BeginDrag();
		}

		/// <summary>移动手指时执行拖动滚动。</summary>
		private void ScrollViewer_PreviewTouchMove(object sender, TouchEventArgs e)
		{
			e.Handled = true;
			currentPoint = e.GetTouchPoint(scrollViewer).Position;

			//仅当已确定拖动方向且不在惯性阶段时持续执行滚动操作
			if (isMouseDown && !isDragging)
			{
				DragScroll();
			}
		}

		/// <summary>松开手指时取消拖动滚动。</summary>
		private void ScrollViewer_PreviewTouchUp(object sender, TouchEventArgs e)
		{
			e.Handled = true;
			CancelDrag(PreviousVelocity);
		}

		#endregion

		/// <summary>离开视图时执行操纵监测。</summary>
		private void ScrollViewer_TouchLeave(object sender, TouchEventArgs e)
		{
			//手动操纵的情况下只能监测触控的离开而不能监测其他任何事情
			manipulationMonitorTimer.Start();
		}

		/// <summary>向拖动方向滚动。</summary>
		/// <remarks>
		/// 若手指仍停留在视图上则立即滚动。
		/// 若手指已离开视图且未按下鼠标，说明已抬起手指，
		/// 需要视图在剩余步数内都减速到 0，即产生惯性滚动。
		/// 此时摩擦系数是在整体移动距离上作用的，
		/// 换算到每个滚动步骤上就是一个等比数列了。
		/// 手动操纵的情况下鼠标事件和触控事件的优先级相等，
		/// 如果鼠标是按下状态则优先让其产生拖动效果；否则产生惯性滚动。
		/// </remarks>
		private void DragScrollTimer_Tick(object sender, EventArgs e)
		{
			if (isDragging)
			{
				//寻找相对于视图的可视化树
				Point atRoot = scrollViewer.TransformToVisual(scrollViewer).Transform(new Point());
				// The viewer's transform to itself is the identity, so this is its own bounds from
				// (0,0), the space currentPoint is measured in.
				Rect atScrollViewer = new Rect(atRoot, scrollViewer.RenderSize);

				if (atScrollViewer.Contains(currentPoint))
				{
					// Content follows the pointer: a pointer moving from x 90 to 100 takes a
					// horizontal offset of 250 to 240.
					PerformScroll(PreviousVelocity);
				}

				if (!isMouseDown)
				{
					// Reached when the drag began without a press, as from the touch monitor; the
					// current velocity then becomes momentum.
					CancelDrag(Velocity);
				}

				previousPreviousPoint = previousPoint;
				previousPoint = currentPoint;
			}
			else if (momentum.Length > 0.0)
			{
				// Momentum shrinks geometrically: with the default friction 0.16 the factor is
				// 0.96, so 10 becomes 9.6, then 9.216.
				PerformScroll(momentum *= (1.0 - m_friction / 4.0));
			}
			else
			{
				dragScrollTimer.Stop();
				// Clearing IsCorrecting can trigger the site's reset scroll in
				// OnIsCorrectingChanged.
				SetIsCorrectingOnSite(false);
			}
		}

		/// <summary>监测手指的离开。</summary>
		/// <remarks>
		/// 因为手动操纵刻板的依赖规则以及当前触控库中平台差异促使的设计矛盾，
		/// 由此而生的问题似乎无法从外部绕过，只能从源头上修正。
		/// 目前相同的方案只能用于滚动控件，其他地方也没有具像化，
		/// 因此最好用命名空间和类名区分使用该方案的地方。
		/// </remarks>
		private void ManipulationMonitorTimer_Tick(object sender, EventArgs e)
		{
			//不断刷新当前坐标 - 滚动偏移值
			previousPoint = currentPoint;
			// From here the scroll offsets, not the pointer, serve as the sampled point.
			currentPoint = new Point(scrollViewer.HorizontalOffset, scrollViewer.VerticalOffset);

			//如果滚动偏移值越界说明已经到达边缘
			//如果滚动偏移值小于 1.0 滚动单位说明已经离开视图
			//当两个条件存在其一时说明达到判定条件开始强制滚动
			double de_h = Math.Abs(previousPoint.X - currentPoint.X);
			double de_v = Math.Abs(previousPoint.Y - currentPoint.Y);

			// A non-zero offset that moved less than one unit since the last poll counts as
			// settled.
			bool horizontal = currentPoint.X != 0.0 && de_h < HorizontalScrollUnit;
			bool vertical = currentPoint.Y != 0.0 && de_v < VerticalScrollUnit;

			if (horizontal || vertical)
			{
				manipulationMonitorTimer.Stop();
				// Starts a drag with isMouseDown false, holds the UI thread for 16 ms, then queues
				// CancelDrag with a zero vector, so the coasting speed comes from how far the
				// offsets sit from a unit multiple.
				DragScroll();

				//模拟延时一段时间后释放
				SpinWait.SpinUntil(() => false, TimeSpan.FromMilliseconds(DRAG_POLLING_INTERVAL));

				//必须等待拖动滚动动作结束后再进行惯性滚动
				Dispatcher.BeginInvoke
				(
					new Action(() => CancelDrag(ZERO_VECTOR))
				);

				//归零坐标重置判定
				previousPoint = currentPoint = ZERO_POINT;
			}
		}

		#endregion

		#region 私有函数

		/// <summary>开始拖动滚动。</summary>
		/// <remarks>
		/// 此时只确定了拖动开始方向，而且在此之前的拖动仍可能随意。
		/// </remarks>
		private void BeginDrag()
		{
			// Only arms the drag; scrolling starts at the first move, in DragScroll.
			isMouseDown = true;
		}

		/// <summary>拖动滚动。</summary>
		/// <remarks>
		/// 通过计时器匀速撤销位移达到拖动滚动的效果。
		/// </remarks>
		private void DragScroll()
		{
			isDragging = true;

			// Set on the site before the timer starts, so IsCorrecting reads true from the first
			// tick.
			SetIsCorrectingOnSite(true);
			dragScrollTimer.Start();
		}

		/// <summary>取消拖动滚动。</summary>
		private void CancelDrag(Vector velocityToUse)
		{
			//在拖动方向上哪个方向的滚动偏移量不为滚动单位的整数倍，哪个方向就有惯性滚动
			//取出余数作为最后一次位移量的一部分，再乘以一个值以产生惯性滚动的效果
			if (velocityToUse.Length == 0.0)
			{
				// Zero velocity: derive one from the offset's position within its unit; unit 50
				// and offset 130 give 30 / 50 = 0.6, times 0.48 = 0.288.
				double x = scrollViewer.HorizontalOffset % HorizontalScrollUnit / HorizontalScrollUnit;
				double y = scrollViewer.VerticalOffset % VerticalScrollUnit / VerticalScrollUnit;

				// A unit of 0 makes the remainder NaN, treated as no motion on that axis.
				if (double.IsNaN(x) || double.IsInfinity(x)) { x = 0.0; }
				if (double.IsNaN(y) || double.IsInfinity(y)) { y = 0.0; }

				//有没有惯性滚动不是问题；怎样的惯性滚动才是问题～
				const double FACTOR = 0.48;

				velocityToUse = new Vector(x * FACTOR, y * FACTOR);
			}

			//开启惯性滚动并给初速度
			if (isDragging)
			{
				momentum = velocityToUse;
				// Coasting ends when speed falls to 0.16 / 2 = 8% of its start; at 0.96 per tick
				// that takes 62 ticks (0.96^62 ≈ 0.08), about one second. Friction does not change
				// this threshold.
				correctThreshold = velocityToUse.Length * DEFAULT_FRICTION / 2.0;
				//必须满足惯性滚动的最小距离阈值才能确保视图对齐了行或列
				//排队的动作大多由最后一次拖动产生，当速度总和越大时其产生的惯性滚动就越持久，可能会错过到达目的地的时机
				//所以下面的代码要确保排队动作的步数不条件满足阈值阻断停止并准备接下来的操作
			}

			isDragging = false;
			isMouseDown = false;
		}

		/// <summary>在指定方向上执行滚动。</summary>
		private void PerformScroll(Vector displacement)
		{
			double x = scrollViewer.HorizontalOffset - displacement.X;
			double y = scrollViewer.VerticalOffset - displacement.Y;

			//仅在惯性滚动的情况下才可能进入最低优先级状态
			if (!isDragging)
			{
				// Snapping is only considered while coasting; a zero displacement never ends it.
				double length = displacement.Length;

				//若速度缩减到阈值以下，便终止惯性滚动过程
				if (length != 0.0 && length <= correctThreshold)
				{
					dragScrollTimer.Stop();
					// Clearing IsCorrecting can re-enter this method through OnIsCorrectingChanged
					// before this call applies its own x and y.
					SetIsCorrectingOnSite(false);

					//让滚动的结果满足于滚动的单位
					if (HorizontalScrollUnit != 0.0) { x = CorrectScrollOffset(displacement.X, x, HorizontalScrollUnit); }
					if (VerticalScrollUnit != 0.0) { y = CorrectScrollOffset(displacement.Y, y, VerticalScrollUnit); }
				}
			}

			// Offsets are kept non-negative.
			scrollViewer.ScrollToHorizontalOffset(Math.Max(0.0, x));
			scrollViewer.ScrollToVerticalOffset(Math.Max(0.0, y));
		}

		/// <summary>修正滚动偏移以作贴齐。</summary>
		private double CorrectScrollOffset(double displacement, double scrollOffset, double scrollUnit)
		{
			double remain = scrollOffset % scrollUnit;

			if (double.IsNaN(remain) || double.IsInfinity(remain)) { remain = 0.0; }

			// Positive displacement, where the offset was decreasing, rounds down to a unit
			// multiple, and otherwise rounds up: unit 50 and offset 130 give 100 or 50 - 30 + 130
			// = 150.
			double factor = displacement > 0.0 ? 0.0 : scrollUnit;
			return factor - remain + scrollOffset;
		}

		/// <summary>设置是否处于动画状态。</summary>
		private void SetIsCorrectingOnSite(bool value)
		{
			SetIsCorrecting(GetSiteCore(), value);
		}

		/// <summary>获取通过可视化树检索到的最高视图级可视对象。</summary>
		/// <exception cref="System.InvalidOperationException">尚未设置<see cref="SiteProperty"/>的值。</exception>
		private DependencyObject GetSiteCore()
		{
			DependencyObject site = GetSite(scrollViewer);

			// Registration, removal and every IsCorrecting update go through here, so a missing
			// Site surfaces as this exception.
			if (site == null)
			{
				throw new InvalidOperationException("尚未设置附加依赖属性 Site 的值。");
			}

			return site;
		}

		#endregion

		#region 公共函数

		/// <summary>获取附加属性的值。</summary>
		public static DependencyObject GetSite(DependencyObject obj)
		{
			return (DependencyObject)obj.GetValue(SiteProperty);
		}

		/// <summary>设置附加属性的值。</summary>
		public static void SetSite(DependencyObject obj, DependencyObject value)
		{
			obj.SetValue(SiteProperty, value);
		}

		/// <summary>获取一个值，该值指示当前是否正在作出修正。</summary>
		public static bool GetIsCorrecting(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsCorrectingProperty);
		}

		/// <summary>设置一个值，该值指示当前是否正在作出修正。</summary>
		public static void SetIsCorrecting(DependencyObject obj, bool value)
		{
			obj.SetValue(IsCorrectingProperty, value);
		}

		/// <summary>对<see cref="IsCorrectingProperty"/>相关联动。</summary>
		private static void OnIsCorrectingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			//复位必须发生在真值到伪值的变化过程中
			bool value = (bool)e.NewValue;

			DragScrollBehavior behavior;

			// Only a true-to-false change on an object held in siteMap acts; the property
			// inherits, so descendants of the site run this too but act only if they are keys.
			if (!value && siteMap.TryGetValue(d, out behavior))
			{
				//"复位"由一次以极小速度执行的滚动实现
				//这个速度关系到局部滚动响应的畅度

				behavior.dragScrollTimer.Stop();
				// Stops coasting, then runs one near-zero scroll, which snaps both offsets when
				// its length is within correctThreshold.
				behavior.PerformScroll(new Vector(8e-8, 8e-8));
			}
		}

		#endregion
	}
}
