/*
 * Defines a ContentControl subclass that registers a Direct-routed ContentChanging event, exposed
 * through add/remove accessors, and points its default style key at its own type. OnContentChanged
 * forwards to the base class unchanged. The private helpers raise that event, and stop and clear
 * an optional DispatcherTimer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace MireRa.Controls
{
    public class TContentControl : System.Windows.Controls.ContentControl
    {
        public static readonly RoutedEvent ContentChangingEvent;
        private DispatcherTimer timer;
        public event RoutedEventHandler ContentChanging
        {
            add
            {
                base.AddHandler(TContentControl.ContentChangingEvent, value);
            }
            remove
            {
                base.RemoveHandler(TContentControl.ContentChangingEvent, value);
            }
        }
        static TContentControl()
        {
            // Direct routing means only handlers attached to this control itself receive
            // ContentChanging; the event neither bubbles nor tunnels.
            ContentChangingEvent = EventManager.RegisterRoutedEvent("ContentChanging", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(TContentControl));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TContentControl), new FrameworkPropertyMetadata(typeof(TContentControl)));
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
        }
        private void RaiseContentChangingEvent()
        {
            RoutedEventArgs e = new RoutedEventArgs(TContentControl.ContentChangingEvent);
            base.RaiseEvent(e);
        }

        private void StopTimer()
        {
            if (this.timer != null)
            {
                this.timer.Stop();
                // Clearing the field makes the null check above skip the timer on any later call.
                this.timer = null;
            }
        }
        public TContentControl()
        {
            
        }
      
    }
}
