/*
 * Attaches mouse-driven drag-and-drop and click handling to any FrameworkElement. A left press
 * records the start point. Once the pointer moves past the system drag distance with the button
 * held, StartDragWindow locks the whiteboard's drawing flags, shows an adorner over the host
 * window and runs a blocking DragDrop.DoDragDrop with DragData, or with the element itself when
 * DragData is null. During the drag, each GiveFeedback event re-centres the adorner on the cursor.
 * Afterwards the adorner is removed and the saved flags are restored, and a left release runs
 * ClickCommand with DragData and raises Click.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Documents;
using MireRa.CommonUtils.Logger;

namespace MireRa.Components
{
    /// <summary>
    /// 拖放支持扩展行为
    /// </summary>
    public class DragDropBehaviors : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Command run on each left-button release over the element, with DragData passed as its
        /// parameter.
        /// </summary>
        public static readonly DependencyProperty ClickCommandProperty = DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(DragDropBehaviors), null);
        /// <summary>
        /// Payload handed to DoDragDrop; when it is null, the associated element itself is dragged
        /// instead.
        /// </summary>
        public static readonly DependencyProperty DragDataProperty = DependencyProperty.Register("DragData", typeof(object), typeof(DragDropBehaviors), null);

        /// <summary>
        /// Cursor built lazily from an application resource on the first GiveFeedback event, then
        /// kept for the behavior's lifetime.
        /// </summary>
        private Cursor _allOpsCursor;
        /// <summary>
        /// Set just before DoDragDrop and cleared after it, so mouse moves seen while a drag is
        /// running cannot start a second one.
        /// </summary>
        private bool IsDragging = false; //正在拖拽
        /// <summary>
        /// Left-press position relative to the window root, used as the origin for the drag
        /// threshold test.
        /// </summary>
        private Point _startPoint = new Point();
        /// <summary>
        /// Created for each drag and removed when it ends; UpdateWindowLocation does nothing while
        /// it is null.
        /// </summary>
        private DefaultAdorner DragAdorner;

        /// <summary>
        /// Decided once in OnAttached; when false, mouse moves never start a drag.
        /// </summary>
        private bool canDrag = true;
        
        
        public event MouseButtonEventHandler Click;

        public ICommand ClickCommand
        {
            get
            {
                return GetValue(ClickCommandProperty) as ICommand;
            }
            set
            {
                SetValue(ClickCommandProperty, value);
            }
        }

        public object DragData
        {
            get
            {
                return GetValue(DragDataProperty);
            }
            set
            {
                SetValue(DragDataProperty, value);
            }
        }

        protected override void OnAttached()
        {
            // Evaluated before the handlers are hooked, so it depends on whichever window is last
            // in the application's window list at attach time.
            this.canDrag = this.CheckIfCanDrag();
            base.OnAttached();
            AssociatedObject.PreviewMouseLeftButtonUp += OnMouseLeftButtonUpClick;
            AssociatedObject.PreviewMouseMove += OnPreviewMouseMove;
            AssociatedObject.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            AssociatedObject.PreviewTouchDown += AssociatedObject_PreviewTouchDown;
            AssociatedObject.PreviewStylusDown += AssociatedObject_StylusDown;
        }

        private bool CheckIfCanDrag()
        {
            // Takes the most recently added window; if that window's type name contains
            // LauncherWindow when the behavior attaches, dragging is disabled for this instance.
            var window = App.Current.Windows[App.Current.Windows.Count - 1];
            if(window.GetType().ToString().Contains("LauncherWindow"))
            {
                this.canDrag = false;
            }
            return this.canDrag;
        }

        void AssociatedObject_StylusDown(object sender, StylusDownEventArgs e)
        {
            // Captures the stylus to the element, logs whether the capture succeeded, and marks
            // the event handled so routing stops here.
            Log.Info("AssociatedObject_StylusDown:" + e.StylusDevice.Capture(AssociatedObject).ToString());
            e.Handled = true;
        }

        void AssociatedObject_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            // Same handling as the stylus handler, but for touch input.
            Log.Info("AssociatedObject_PreviewTouchDown:" + e.TouchDevice.Capture(AssociatedObject).ToString());
            e.Handled = true;
        }

        protected override void OnDetaching()
        {
            // Unhooks the same five handlers that OnAttached added, so a detached element no
            // longer calls into this behavior.
            AssociatedObject.PreviewMouseLeftButtonUp -= OnMouseLeftButtonUpClick;
            AssociatedObject.PreviewMouseMove -= OnPreviewMouseMove;
            AssociatedObject.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
            AssociatedObject.PreviewTouchDown -= AssociatedObject_PreviewTouchDown;
            AssociatedObject.PreviewStylusDown -= AssociatedObject_StylusDown;

            base.OnDetaching();
        }

        /// <summary>
        /// 拖动
        /// </summary>
        protected void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts only while the left button is held, no drag is already active and
            // dragging is allowed.
            if (e.LeftButton == MouseButtonState.Pressed
                && !IsDragging && this.canDrag)
            {
                Point position = e.GetPosition(null);

                // Either axis alone can trigger the drag: with a horizontal threshold of 4, a
                // press at (10,10) followed by a move to (15,11) starts dragging because 5 > 4.
                if (Math.Abs(position.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(position.Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    StartDragWindow(e);
                }
            }
        }

        protected virtual void OnMouseLeftButtonUpClick(object sender, MouseButtonEventArgs e)
        {
            // The command receives DragData, which may be null.
            if (ClickCommand != null)
            {
                ClickCommand.Execute(this.DragData);
            }

            if (Click != null)
            {
                Click(sender, e);
            }
        }

        void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled stops it from reaching later handlers on its route, so the
            // element's own left-press handling does not run.
            _startPoint = e.GetPosition(null);
            e.Handled = true;
        }

        void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (_allOpsCursor == null)
            {
                var ss = Application.GetResourceStream(new Uri("pack://application:,,,/MireRaApp;component/Images/Cur2.cur", UriKind.RelativeOrAbsolute));
                _allOpsCursor = new Cursor(ss.Stream);
            }

            // When the target's effects exclude Copy, a Move effect shows the arrow and anything
            // else shows the no-entry cursor; when Copy is set, the cursor is left unchanged here.
            if ((e.Effects & DragDropEffects.Copy) != DragDropEffects.Copy)
            {
                if ((e.Effects & DragDropEffects.Move) == DragDropEffects.Move)
                {
                    Mouse.SetCursor(Cursors.Arrow);
                }
                else
                {
                    Mouse.SetCursor(Cursors.No);
                }
            }
            
            // GiveFeedback fires repeatedly while dragging, so this call keeps the adorner
            // following the pointer.
            this.UpdateWindowLocation();
            e.Handled = true;
        }

        /// <summary>
        /// 拖动显示跟随窗口
        /// </summary>
        /// <param name="e"></param>
        private void StartDragWindow(MouseEventArgs e)
        {
            GiveFeedbackEventHandler drag_GiveHandler = new GiveFeedbackEventHandler(DragSource_GiveFeedback);
            // Saved so the whiteboard flags can be put back after the drop.
            bool isDrawing = DrawingBoard.Core.PageManager.Course.Instance.IsDrawing;

            //开始拖动把白板变成不可拖动
            DrawingBoard.Core.PageManager.Course.Instance.IsDrawing = true;
            DrawingBoard.Core.PageManager.Course.Instance.IsHitTest = true;

            // The feedback handler is attached only for the duration of this drag and removed at
            // the end.
            AssociatedObject.GiveFeedback += drag_GiveHandler;

            IsDragging = true;
            AdornerLayer layer = CreateDragDropWindow(e);

            if (DragData != null)
            {
                // DoDragDrop blocks until the drop completes or is cancelled, so everything after
                // it is teardown; only Move is offered to drop targets.
                DragDrop.DoDragDrop(AssociatedObject, this.DragData, DragDropEffects.Move);
            }
            else
            {
                DragDrop.DoDragDrop(AssociatedObject, this.AssociatedObject, DragDropEffects.Move);
            }

            DestroyDragDropWindow(layer);
            IsDragging = false;

            //解开 白板拖动锁定
            DrawingBoard.Core.PageManager.Course.Instance.IsDrawing = isDrawing;
            // Both flags are restored from the saved IsDrawing value.
            DrawingBoard.Core.PageManager.Course.Instance.IsHitTest = isDrawing;

            AssociatedObject.GiveFeedback -= drag_GiveHandler;
        }

        private void DestroyDragDropWindow(AdornerLayer layer)
        {
            layer.Remove(this.DragAdorner);
        }

        private AdornerLayer CreateDragDropWindow(MouseEventArgs e)
        {
            // Screen position of the window content's top-left corner, passed to the adorner along
            // with the content and the dragged element.
            Point p = ((UIElement)Window.GetWindow(AssociatedObject).Content).PointToScreen(new Point(0, 0));

            DragAdorner = new DefaultAdorner((UIElement)Window.GetWindow(AssociatedObject).Content, AssociatedObject, p);

            // The adorner goes into the layer above the whole window content, so it can be drawn
            // anywhere in the window and not only over the element.
            AdornerLayer layer2 = AdornerLayer.GetAdornerLayer(Window.GetWindow(AssociatedObject).Content as Visual);
            layer2.Add(this.DragAdorner);

            // An initial window-relative pointer position is set here, then UpdateWindowLocation
            // sets it again, centred using the element's size.
            Point ppp = e.MouseDevice.GetPosition(Window.GetWindow(AssociatedObject));
            this.DragAdorner.SetMousePosition(ppp);
            this.UpdateWindowLocation();

            return layer2;
        }

        /// <summary>
        /// 更新 窗口位置
        /// </summary>
        private void UpdateWindowLocation()
        {
            if (DragAdorner != null)
            {
                // Screen coordinates of the cursor, read directly because GiveFeedback carries no
                // pointer position.
                Point p = Win32.GetCursorPos();

                if (Window.GetWindow(AssociatedObject) == null)
                {
                    return;
                }

                p = Window.GetWindow(AssociatedObject).PointFromScreen(p);
                // Offsets by half the element's size to centre the adorner under the cursor: a
                // 100x40 element with the cursor at (300,200) in the window gives (250,180).
                this.DragAdorner.SetMousePosition(new Point(p.X - AssociatedObject.ActualWidth / 2, p.Y - AssociatedObject.ActualHeight / 2));
            }
        }
    }
}
