/*
 * Turns a horizontal swipe made with two fingers on the attached element into a bubbling
 * TouchSlide routed event. OnAttached enables manipulation and hooks the starting, delta and
 * completed handlers. ManipulationStarting resets the state and limits the gesture to translation.
 * ManipulationDelta cancels single-contact input. Once two contacts have moved more than 100 units
 * horizontally in total, it completes the manipulation and queues the event on the dispatcher.
 * ManipulationCompleted cancels any manipulation that ended without reaching that point, and
 * IsCompleteManipulation is the flag these handlers share to tell the two endings apart.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace MireRa.DrawingBoard.Core
{
    /// <summary>
    /// 多指滑动（设定必须大于等于两个手指才会有效果）
    /// </summary>
    public class MutiTouchSlideBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Registered as bubbling, so ancestors of the attached element also receive it; the
        /// arguments are TouchSlideRoutedEventArgs, whose Left gives the direction.
        /// </summary>
        public static readonly RoutedEvent TouchSlideRoutedEvent = EventManager.RegisterRoutedEvent("TouchSlide", RoutingStrategy.Bubble, typeof(EventHandler<TouchSlideRoutedEventArgs>), typeof(FrameworkElement));

        /// <summary>
        /// The two lock objects guard the IsEventing flag while the dispatcher callback raises the
        /// event.
        /// </summary>
        private object lockObj = new object();
        private object lockObj2 = new object();
        /// <summary>
        /// True only while RaiseEvent runs; a callback that finds it set skips raising.
        /// </summary>
        private bool IsEventing = false;
        /// <summary>
        /// Set when the current manipulation has produced a slide; reset by ManipulationStarting
        /// and ManipulationCompleted.
        /// </summary>
        private bool IsCompleteManipulation = false;

        public class TouchSlideRoutedEventArgs : RoutedEventArgs
        {
            public TouchSlideRoutedEventArgs(RoutedEvent routedEvent, object source)
                : base(routedEvent, source)
            { }

            /// <summary>
            /// True when the cumulative horizontal translation is negative: X = -150 gives true, X
            /// = 150 gives false.
            /// </summary>
            public bool Left { get; set; }
        }

        /// <summary>
        /// Forwards handlers to the associated element, so it needs the behavior to be attached
        /// first.
        /// </summary>
        public event RoutedEventHandler TouchSlide
        {
            add { AssociatedObject.AddHandler(TouchSlideRoutedEvent, value); }
            remove { AssociatedObject.RemoveHandler(TouchSlideRoutedEvent, value); }
        }


        protected override void OnAttached()
        {
            base.OnAttached();

            // Manipulation events are raised only for elements with IsManipulationEnabled set.
            this.AssociatedObject.IsManipulationEnabled = true;
            this.AssociatedObject.ManipulationStarting += this.AssociatedObject_ManipulationStarting;
            this.AssociatedObject.ManipulationDelta += AssociatedObject_ManipulationDelta;
            this.AssociatedObject.ManipulationCompleted += AssociatedObject_ManipulationCompleted;
        }

        private void AssociatedObject_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // A manipulation that ends without having produced a slide is cancelled, which lets
            // WPF promote the touch input to mouse events.
            if(!this.IsCompleteManipulation)
                e.Cancel();
            this.IsCompleteManipulation = false;
            e.Handled = true;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.AssociatedObject.ManipulationStarting -= this.AssociatedObject_ManipulationStarting;
            this.AssociatedObject.ManipulationDelta -= this.AssociatedObject_ManipulationDelta;
            this.AssociatedObject.ManipulationCompleted -= this.AssociatedObject_ManipulationCompleted;
        }

        private void AssociatedObject_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Copying Manipulators into a List only counts the active contacts; with one contact
            // or none the manipulation is cancelled.
            if (new System.Collections.Generic.List<IManipulator>(e.Manipulators).Count <= 1)
            {
                e.Cancel();
            }
            else
            {
                // Fires only for exactly two contacts, not three or more, and once per
                // manipulation. Example: Translation.X of -120 passes the 100 threshold and gives
                // Left = true, while 80 does nothing yet.
                if (System.Math.Abs(e.CumulativeManipulation.Translation.X) > 100
                    && new System.Collections.Generic.List<IManipulator>(e.Manipulators).Count == 2 
                    && !this.IsCompleteManipulation)
                {
                    // Completing ends the manipulation; the flag set next makes
                    // ManipulationCompleted keep it rather than cancel it.
                    e.Complete();

                    this.IsCompleteManipulation = true;

                    TouchSlideRoutedEventArgs newEventArgs = new TouchSlideRoutedEventArgs(TouchSlideRoutedEvent, this);
                    newEventArgs.Left = e.CumulativeManipulation.Translation.X < 0;

                    // The event is raised later on the dispatcher, with manipulation switched off
                    // on the element while handlers run and switched back on afterwards.
                    this.AssociatedObject.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        this.AssociatedObject.IsManipulationEnabled = false;

                        lock (this.lockObj)
                        {
                            if (!IsEventing)
                            {
                                lock (this.lockObj2)
                                {
                                    IsEventing = true;
                                    this.AssociatedObject.RaiseEvent(newEventArgs);
                                    IsEventing = false;
                                }
                            }
                        }

                        this.AssociatedObject.IsManipulationEnabled = true;
                    }));
                }
            }
            e.Handled = true;
        }

        private void AssociatedObject_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            this.IsCompleteManipulation = false;

            // Only translation is tracked, measured in the attached element's coordinates.
            e.Mode = ManipulationModes.Translate;
            e.ManipulationContainer = this.AssociatedObject;
            e.Handled = true;
        }
    }
}
