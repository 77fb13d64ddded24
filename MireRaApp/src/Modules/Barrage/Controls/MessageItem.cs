/*
 * Displays one scrolling message as a text block with a random font size, colour and small
 * vertical offset. When loaded, it builds an animation clock that moves a TranslateTransform from
 * the owner's width to beyond the left edge. It then binds its IsPaused one way to the owner, and
 * each change of IsPaused pauses or resumes that clock. When the clock completes, the item removes
 * its own data item from the owner's ItemsSource, which removes the item from the display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using MireRa.Core;

namespace MireRa.Modules.Barrage.Controls
{
    public class MessageItem : TextBlock
    {
        /// <summary>
        /// All items draw their sizes, colours and offsets from this one shared Random.
        /// </summary>
        private static readonly System.Random random;

        public static readonly DependencyProperty IsPausedProperty;

        /// <summary>
        /// The starting X position, taken from the owner's ActualWidth at construction time. It is
        /// 0 if the container has not been laid out yet.
        /// </summary>
        public readonly double offsetX;

        private readonly MessageContainer owner;

        public bool IsPaused
        {
            get
            {
                return (bool)GetValue(IsPausedProperty);
            }
            set
            {
                SetValue(IsPausedProperty, value);
            }
        }

        public bool Completed
        {
            get;
            private set;
        }

        public AnimationClock AnimationClock
        {
            get;
            private set;
        }

        static MessageItem()
        {
            MessageItem.random = new Random();

            MessageItem.IsPausedProperty = DependencyProperty.Register("IsPaused",
                                                                        typeof(bool),
                                                                        typeof(MessageItem),
                                                                        new PropertyMetadata(false, OnIsPausedChanged));

            MessageItem.DefaultStyleKeyProperty.OverrideMetadata(typeof(MessageItem),
                                                              new FrameworkPropertyMetadata(typeof(MessageItem)));
        }

        public MessageItem(MessageContainer owner)
        {
            this.owner = owner;

            this.offsetX = owner.ActualWidth;

            // Next(50, 70) excludes the upper bound, so sizes run from 50 to 69.
            this.FontSize = random.Next(50, 70);
            this.Foreground = GenerateRandomForeground();
            this.FontWeight = FontWeights.Bold;

            this.Loaded += MessageItem_Loaded;
        }

        /// <summary>
        /// Lays the text out with the given font and size in the invariant culture, and returns its
        /// width including trailing spaces.
        /// </summary>
        double MeasureTextWidth(string text, double fontSize, string fontFamily)
        {
            FormattedText formattedText = new FormattedText(
                  text,
              System.Globalization.CultureInfo.InvariantCulture,
              FlowDirection.LeftToRight,
              new Typeface(fontFamily.ToString()),
              fontSize,
              Brushes.Black);

            return formattedText.WidthIncludingTrailingWhitespace;
        }

        void MessageItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Random vertical offset from 0 to 9 pixels.
            int y=random.Next(0, 10);
            var textWidth = MeasureTextWidth(Text, FontSize, FontFamily.Source);
            // Runs from the start position to past the left edge. With an 800-wide owner and
            // 300-wide text, X goes from 800 to -400 over GlobalConstant.BarrageSpeed seconds.
            var animate = new DoubleAnimation(offsetX,
                                              -(this.ActualWidth+100),
                                              new Duration(TimeSpan.FromSeconds(GlobalConstant.BarrageSpeed)));

            // The clock is created before the binding is set, so if the owner is already paused,
            // the first IsPaused change finds a clock and pauses it.
            this.AnimationClock = animate.CreateClock();
            this.AnimationClock.Completed += this.AnimationClock_Completed;

            BindingOperations.SetBinding(this,
                                         IsPausedProperty,
                                         new Binding()
                                         {
                                             Path = new PropertyPath(MessageContainer.IsPausedProperty), 
                                             Mode = BindingMode.OneWay,
                                             Source = this.owner
                                         });

            // Unsubscribing means a later Loaded event, for example after the item is re-parented,
            // does not start a second animation.
            this.Loaded -= MessageItem_Loaded;

            // The transform starts at the start position, so the text does not appear at X 0
            // before the first animation tick.
            this.RenderTransform = new TranslateTransform(offsetX, y);
            this.RenderTransform.ApplyAnimationClock(TranslateTransform.XProperty, this.AnimationClock);
        }

        void AnimationClock_Completed(object sender, EventArgs e)
        {
            // Clearing the clock makes later IsPaused changes no-ops for this finished item.
            this.AnimationClock.Completed -= this.AnimationClock_Completed;
            this.AnimationClock = null;
             
            this.Completed = true;
            (this.owner.ItemsSource as IList).Remove(this.DataContext);
        }

        private SolidColorBrush GenerateRandomForeground()
        {
            // Next(0, 255) gives each channel a value from 0 to 254, with full opacity.
            return new SolidColorBrush(Color.FromArgb(255, (byte)random.Next(0, 255), (byte)random.Next(0, 255),
                (byte)random.Next(0, 255)));
        }

        /// <summary>
        /// Before Loaded, and after completion, the clock is null and the change is ignored.
        /// Otherwise the clock's controller pauses or resumes it in place.
        /// </summary>
        private static void OnIsPausedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MessageItem danmakuItem = d as MessageItem;
            AnimationClock clock = danmakuItem.AnimationClock;
            if (clock == null)
                return;

            if ((bool)e.NewValue)
            {
                clock.Controller.Pause();
            }
            else
            {
                clock.Controller.Resume();
            }
        }
    }
}
