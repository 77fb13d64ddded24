/*
 * Draws a rectangular bar that grows to RectHeight through a storyboard from its resources, and
 * forwards a mouse press on the bar to ViewDetailCmd. The grow animation runs only on Loaded:
 * RectHeight has no change callback, so later changes do not restart it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MireRa.Modules.InterVote
{
    public partial class RectProgressControl : UserControl
    {
        Storyboard story;
        DoubleAnimationUsingKeyFrames df;

        public static readonly DependencyProperty RectBackgroundProperty =
        DependencyProperty.Register("RectBackground", typeof(Brush), typeof(RectProgressControl));

        public static readonly DependencyProperty RectHeightProperty =
        DependencyProperty.Register("RectHeight", typeof(double), typeof(RectProgressControl));

        public static readonly DependencyProperty ViewDetailCmdProperty =
        DependencyProperty.Register("ViewDetailCmd", typeof(ICommand), typeof(RectProgressControl));

        public RectProgressControl()
        {
            InitializeComponent();

            this.Loaded +=new RoutedEventHandler(RecItem_Loaded);

            // Same resource rule as the circle control: a Storyboard whose first child is a
            // key-frame double animation, with a second key frame to receive the target height.
            story = (Storyboard)Resources["FillStoryboard"];
            df = (DoubleAnimationUsingKeyFrames)story.Children[0];
        }

        private void RecItem_Loaded(object sender, RoutedEventArgs e)
        {
            // RectHeight is used directly as the end value of key frame 1; if it is left unset it
            // is 0, so the bar animates to zero.
            df.KeyFrames[1].Value = RectHeight;
            story.Begin();
        }

        public Brush RectBackground
        {
            get
            {
                return (Brush)GetValue(RectBackgroundProperty);
            }
            set
            {
                SetValue(RectBackgroundProperty, value);
            }
        }

        public double RectHeight
        {
            get
            {
                return (double)GetValue(RectHeightProperty);
            }
            set
            {
                SetValue(RectHeightProperty, value);
            }
        }

        public ICommand ViewDetailCmd
        {
            get
            {
                return (ICommand)GetValue(ViewDetailCmdProperty);
            }
            set
            {
                SetValue(ViewDetailCmdProperty, value);
            }
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
           
        }

        private void PART_Indicator_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ViewDetailCmd != null)
            {
                // The command gets this control's DataContext as its parameter, so the bound item
                // is passed back without a lookup; CanExecute is not checked first.
                var o = this.DataContext;
                ViewDetailCmd.Execute(o);
            }
        }
    }
}
