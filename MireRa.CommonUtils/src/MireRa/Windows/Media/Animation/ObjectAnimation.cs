/*
 * Gives WPF an animation that can set a property of any type: every tick returns Value, whatever
 * the clock's progress or the origin and destination values passed in.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace MireRa.Windows.Media.Animation
{
    /// <summary>
    /// Animation that holds one value for its whole time, so HoldEnd keeps the property at it.
    /// </summary>
    public class ObjectAnimation : ObjectAnimationBase
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(ObjectAnimation));

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public ObjectAnimation()
        {
        }

        public ObjectAnimation(object value)
        {
            Value = value;
            // A zero Duration makes the clock finish at once, so the value is applied immediately
            // instead of after a delay.
            Duration = new Duration(System.TimeSpan.Zero);
        }

        protected override object GetCurrentValueCore(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {
            return Value;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new ObjectAnimation();
        }
    }
}
