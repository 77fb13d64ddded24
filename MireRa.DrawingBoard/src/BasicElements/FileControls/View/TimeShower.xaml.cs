/*
 * Shows a current time and a total time, each given in seconds as a double, as hours, minutes and
 * seconds. Change callbacks on CurrentTime and TotalTime split the value into the private
 * dependency properties Ch/Cm/Cs and Th/Tm/Ts. Because these are dependency properties, XAML can
 * bind to them. The public properties set font size, text color, whether the total is shown, and a
 * compact mode that restacks and resizes the named text elements.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MireRa.DrawingBoard.BasicElements.FileControls.View
{
    /// <summary>
    /// TimeShower.xaml 的交互逻辑
    /// </summary>
    public partial class TimeShower : UserControl
    {
        public TimeShower()
        {
            InitializeComponent();
            // After each resize, the new size is written back as an explicit Height and Width, so
            // later layout starts from that fixed size.
            this.SizeChanged += TimeShower_SizeChanged;
            // Gives all six parts a local value of zero before any time is assigned.
            this.Ch = 0;
            this.Cm = 0;
            this.Cs = 0;
            this.Th = 0;
            this.Tm = 0;
            this.Ts = 0;

        }
        public int MyProperty { get; set; }

        private void TimeShower_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Height = e.NewSize.Height;
            this.Width = e.NewSize.Width;
        }

        //定义字体大小属性
        public static readonly DependencyProperty TimerFontSizeProperty =
            DependencyProperty.Register("TimerFontSize", typeof(int), typeof(TimeShower), new PropertyMetadata(14));

        //定义字体大小属性
        public int TimerFontSize
        {
            get { return (int)GetValue(TimerFontSizeProperty); }
            set { SetValue(TimerFontSizeProperty, value); }
        }









        /// <summary>
        /// Ch/Cm/Cs hold the current time's parts and Th/Tm/Ts hold the total's. Outside the
        /// constructor, only the change callbacks write them.
        /// </summary>
        private static readonly DependencyProperty ChProperty =
            DependencyProperty.Register("Ch", typeof(int), typeof(TimeShower));
        private int Ch
        {
            get { return (int)GetValue(ChProperty); }
            set { SetValue(ChProperty, value); }
        }




        private static readonly DependencyProperty CmProperty =
            DependencyProperty.Register("Cm", typeof(int), typeof(TimeShower));
        private int Cm
        {
            get { return (int)GetValue(CmProperty); }
            set { SetValue(CmProperty, value); }
        }




        private static readonly DependencyProperty CsProperty =
            DependencyProperty.Register("Cs", typeof(int), typeof(TimeShower));
        private int Cs
        {
            get { return (int)GetValue(CsProperty); }
            set { SetValue(CsProperty, value); }
        }






        private static readonly DependencyProperty ThProperty =
            DependencyProperty.Register("Th", typeof(int), typeof(TimeShower));
        private int Th
        {
            get { return (int)GetValue(ThProperty); }
            set { SetValue(ThProperty, value); }
        }



        private static readonly DependencyProperty TmProperty =
            DependencyProperty.Register("Tm", typeof(int), typeof(TimeShower));
        private int Tm
        {
            get { return (int)GetValue(TmProperty); }
            set { SetValue(TmProperty, value); }
        }




        private static readonly DependencyProperty TsProperty =
            DependencyProperty.Register("Ts", typeof(int), typeof(TimeShower));
        private int Ts
        {
            get { return (int)GetValue(TsProperty); }
            set { SetValue(TsProperty, value); }
        }





        // 属性值
        public static readonly DependencyProperty IsShowTotalTimeProperty =
            DependencyProperty.Register("IsShowTotalTime", typeof(bool), typeof(TimeShower), new PropertyMetadata(true, IsShowTotalTimePropertyCallback));
        /// <summary>
        /// 回调事件
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void IsShowTotalTimePropertyCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        /// <summary>
        /// Defaults to true. Its change callback does nothing, so the value matters only where it
        /// is read or bound.
        /// </summary>
        public bool IsShowTotalTime
        {
            get { return (bool)GetValue(IsShowTotalTimeProperty); }
            set { SetValue(IsShowTotalTimeProperty, value); }
        }





        //属性值



        public static readonly DependencyProperty CurrentTimeProperty =
            DependencyProperty.Register("CurrentTime", typeof(double), typeof(TimeShower), new PropertyMetadata(0.0, CurrentTimePropertyChangedCallback));



        /// <summary>
        /// 回调事件
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void CurrentTimePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var body = d as TimeShower;
            // The cast truncates CurrentTime before the division. Cm counts all minutes, including
            // those already in hours. For example, 3725.9 becomes 3725, giving Ch = 1, Cm = 125/60
            // + 1*60 = 62, and Cs = 125 % 60 = 5.
            body.Ch = (int)body.CurrentTime / 3600;
            body.Cm = ((int)body.CurrentTime % 3600) / 60 + ((int)body.CurrentTime / 3600) * 60;
            // C# remainders keep the sign of the dividend, so a negative time such as -5 gives Cs
            // = -5 and Cm = 0.
            body.Cs = ((int)body.CurrentTime % 3600) % 60;
        }

        /// <summary>
        /// 当前时间
        /// </summary>
        public double CurrentTime
        {
            get { return (double)GetValue(CurrentTimeProperty); }
            set { SetValue(CurrentTimeProperty, value); }
        }






        //属性值
        public static readonly DependencyProperty TotalTimeProperty =
            DependencyProperty.Register("TotalTime", typeof(double), typeof(TimeShower), new PropertyMetadata(0.0, TotalTimePropertyChangedCallback));



        /// <summary>
        /// 回调事件
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void TotalTimePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var body = d as TimeShower;

            // Uses the same split as CurrentTime: a total of 7384 seconds gives Th = 2, Tm =
            // 184/60 + 120 = 123, and Ts = 184 % 60 = 4.
            body.Th = (int)body.TotalTime / 3600;
            body.Tm = ((int)body.TotalTime % 3600) / 60 + ((int)body.TotalTime / 3600) * 60;
            body.Ts = ((int)body.TotalTime % 3600) % 60;
        }

        /// <summary>
        /// 总时间
        /// </summary>
        public double TotalTime
        {
            get { return (double)GetValue(TotalTimeProperty); }
            set { SetValue(TotalTimeProperty, value); }
        }






        //属性值
        public static readonly DependencyProperty ForeColorProperty =
            DependencyProperty.Register("ForeColor", typeof(string), typeof(TimeShower), new PropertyMetadata("#ffffff", null));

        /// <summary>
        /// 前景色
        /// </summary>
        public string ForeColor
        {
            // Stored as a color string, not a Brush, with "#ffffff" as the default.
            get { return (string)GetValue(ForeColorProperty); }
            set { SetValue(ForeColorProperty, value); }
        }












        //属性值
        public static readonly DependencyProperty MiniShowProperty =
            DependencyProperty.Register("MiniShow", typeof(bool), typeof(TimeShower), new PropertyMetadata(false, MiniShowPropertyChangedCallback));



        /// <summary>
        /// 回调事件
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void MiniShowPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to true has an effect. The panel becomes vertical, xie is collapsed,
            // the current-time text (cm, cs, cdian) is enlarged to 20, and the total-time text
            // (tm, ts, tdian) shrinks to 12. Setting the value back to false leaves the layout as
            // it is.
            var body = (TimeShower)d;
            //最小模式
            if ((bool)e.NewValue)
            {
                body.stackpanel.Orientation = Orientation.Vertical;
                body.xie.Visibility = Visibility.Collapsed;

                // These fixed sizes replace whatever font sizes the elements had, including any
                // that came from TimerFontSize.
                body.cm.FontSize = 20.0;
                body.cs.FontSize = 20.0;
                body.cdian.FontSize = 20.0;

                body.ts.FontSize = 12.0;
                body.tm.FontSize = 12.0;
                body.tdian.FontSize = 12.0;


            }
        }

        /// <summary>
        /// 最小模式
        /// </summary>
        public bool MiniShow
        {
            get { return (bool)GetValue(MiniShowProperty); }
            set { SetValue(MiniShowProperty, value); }
        }



    }
}
