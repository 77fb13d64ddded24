/*
 * Draws a circular progress fill by animating a storyboard from the control's resources to an
 * angle derived from Percent. The animation restarts on Loaded and on every Percent change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MireRa.Modules.InterVote
{
    public partial class CircleProgressControl : UserControl
    {
        Storyboard story;
        DoubleAnimationUsingKeyFrames df;

        public static readonly DependencyProperty PercentProperty =
            DependencyProperty.Register("Percent", typeof(double), typeof(CircleProgressControl), new PropertyMetadata(0.0, new PropertyChangedCallback(OnPercentChanged)));


        /// <summary>
        /// Registered without metadata, so Index defaults to 0; nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty IndexProperty =
        DependencyProperty.Register("Index", typeof(int), typeof(CircleProgressControl));


        public CircleProgressControl()
        {
            InitializeComponent();

            // The resource must be a Storyboard whose first child is a
            // DoubleAnimationUsingKeyFrames with at least two key frames, or the casts and
            // indexing here and below throw.
            story = (Storyboard)Resources["FillStoryboard"];
            df = (DoubleAnimationUsingKeyFrames)story.Children[0];

            this.Loaded += new RoutedEventHandler(CircleProgressControl_Loaded);
        }

        private void CircleProgressControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Key frame 1 holds the end angle. Percent is a fraction of a full turn, so 0.25 gives
            // 90 and 1 gives 360.
            df.KeyFrames[1].Value = Percent * 360;
            story.Begin();
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
        }

        public double Percent
        {
            get
            {
                return (double)GetValue(PercentProperty);
            }
            set
            {
                SetValue(PercentProperty, value);
            }
        }

        public int Index
        {
            get
            {
                return (int)GetValue(IndexProperty);
            }
            set
            {
                SetValue(IndexProperty, value);
            }
        }

        static void OnPercentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CircleProgressControl).OnPercentChanged();
        }

        private void OnPercentChanged()
        {
            df.KeyFrames[1].Value = Percent * 360;
            story.Begin();
        }
    }
}
