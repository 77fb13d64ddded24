/*
 * Shows a three-page guide in which one image element cross-fades to the picture for the current
 * page. Setting Index to a new value starts a 200 ms fade-out, and its completion handler swaps
 * Source, toggles the finish and skip controls and fades back in over 600 ms. Page changes come
 * from the dot bar's pageClicked callback, stylus swipes, the mouse wheel and the skip image, and
 * every source except the dot bar also moves the bar's highlight through SelectPage. The window is
 * its own DataContext and records ShowGuidePages as false when closed.
 */
using MireRa.Controls;
using MireRa.Core;
using MireRa.Windows;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MireRa.Modules.GuidePages
{
    /// <summary>
    /// NewGuideWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NewGuideWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {



        /// <summary>
        /// Shotstory runs before _index is stored, but its completion handler reads Index only
        /// after the fade-out ends, by which time the new value is in place. PropertyChanged fires
        /// twice on a real change (OnPropertyChanged, then Changed) and once even when the value is
        /// unchanged.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                if (this._index != value)
                {
                    Shotstory();
                   
                    this._index = value;
                    this.OnPropertyChanged("Index");
                }
                Changed("Index");
            }
        }
        public string Source
        {
            get { return source; }
            set
            {
                // An identical string returns with no notification; a new one is announced twice,
                // through OnPropertyChanged and Changed.
                if (string.Equals(source, value, StringComparison.Ordinal))
                    return;
                source = value;
                this.OnPropertyChanged("Source");
                Changed("Source");
            }
        }
        string source = "";

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        void Changed(string PropertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(PropertyName));
            }
        }
        /// <summary>
        /// These fade-out and fade-in storyboards are reused, and their children are rebuilt on
        /// each page change.
        /// </summary>
        Storyboard shotstory = new Storyboard();
        Storyboard shotstory2 = new Storyboard();

        /// <summary>
        /// 页码切换动画
        /// </summary>
        void Shotstory()
        {
            image.Visibility = Visibility.Visible;
            // Clearing both storyboards first keeps earlier page changes from piling up extra
            // Opacity animations in them.
            shotstory.Children.Clear();
            shotstory2.Children.Clear();
            // A fresh TranslateTransform puts the image back at zero offset before it fades.
            this.image.RenderTransform = new System.Windows.Media.TranslateTransform();

            #region 和动画
            DoubleAnimation tindex_NumDobuleAnimation = new DoubleAnimation();
            tindex_NumDobuleAnimation.From = 1;
            tindex_NumDobuleAnimation.To = 0.4;
            tindex_NumDobuleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(200));
            Storyboard.SetTarget(tindex_NumDobuleAnimation, this.image);
            Storyboard.SetTargetProperty(tindex_NumDobuleAnimation, new PropertyPath("Opacity"));
            shotstory.Children.Add(tindex_NumDobuleAnimation);
            #endregion
            // Removing before adding keeps exactly one Completed handler, however many times the
            // page changes.
            shotstory.Completed -= this.shotstorystory_Completed;
            shotstory.Completed += this.shotstorystory_Completed;
            shotstory.Begin();
        }

        private void shotstorystory_Completed(object sender, EventArgs e)
        {
            // numcount is the last page, so only there does the finish button replace the skip
            // image: Index 3 shows finish_btn, and Index 1 or 2 shows jump_img.
            if (Index == numcount)
            {
                finish_btn.Visibility = Visibility.Visible;
                jump_img.Visibility = Visibility.Collapsed;

            }
            else
            {
                finish_btn.Visibility = Visibility.Collapsed;
                jump_img.Visibility = Visibility.Visible;
            }
            // Index 2 gives /MireRaApp;component/Images/GuidePages/New/2.png.
            Source = string.Format("/MireRaApp;component/Images/GuidePages/New/{0}.png", Index);

                #region 和动画
            DoubleAnimation tindex_NumDobuleAnimation2 = new DoubleAnimation();
            tindex_NumDobuleAnimation2.From = 0.4;
            tindex_NumDobuleAnimation2.To = 1;
            tindex_NumDobuleAnimation2.Duration = new Duration(TimeSpan.FromMilliseconds(600));
            Storyboard.SetTarget(tindex_NumDobuleAnimation2, this.image);
            Storyboard.SetTargetProperty(tindex_NumDobuleAnimation2, new PropertyPath("Opacity"));
            shotstory2.Children.Add(tindex_NumDobuleAnimation2);
            #endregion
            shotstory2.Begin();
        }
        /// <summary>
        /// Page count: pages run from 1 to numcount, and it also sets how many dots the bar draws.
        /// </summary>
        int numcount = 3;
        public bool movefar = true;


        #region 构造函数
        public NewGuideWindow()
        {
            InitializeComponent();
            this.DataContext = this;
            // _index starts at 0, so this counts as a change and runs the first fade, which loads
            // page 1's picture. It has to come after InitializeComponent because Shotstory uses
            // image.
            Index = 1;
            pageBar1.CreatePageEllipse(numcount);
            pageBar1.SelectPage(1);
            pageBar1.pageClicked += OnPageClicked;
        }

        private void OnPageClicked(int pageNumber)
        {
            Index = pageNumber;
            

        }
        #endregion

        #region 重写事件
        /// <summary>
        /// 拖动窗体
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();

        }
        private void Image_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Jumps straight to the last page, updating the bar before Index so both end on
            // numcount.
            this.pageBar1.SelectPage(numcount); this.Index = numcount;

        }
        private void Image_PreviewMouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
        #endregion
        /// <summary>
        /// 左右切换动画的执行
        /// </summary>
        /// <param name="bl">是否向左移动</param>
        public void LeftSplit(bool bl)
        {

            // true steps back and false steps forward, each clamped to 1..numcount; at Index 3,
            // LeftSplit(false) changes nothing. isDown is cleared either way.
            if (bl)
            {
                if (Index > 1)
                {
                    Index -= 1;
                    pageBar1.SelectPage(Index);
                }
            }
            else
            {
                if (Index < numcount)
                {
                    Index += 1;
                    pageBar1.SelectPage(Index);
                }
            }
            isDown = false;
        }
        #region 图片内管理
        #region 手势拖动
        bool finish = false;
        bool bl = false;
        double down_pX;
        double down_pY;
        bool isDown = false;
        bool isMoveSure = false;
        double oldX;
        bool ismouseleftBtndown = false;

        private void image_StylusDown(object sender, StylusDownEventArgs e)
        {
            finish = false;
            Point ss = e.GetPosition(image);
            down_pX = ss.X;
        }

        private void image_StylusLeave(object sender, StylusEventArgs e)
        {

        }

        private void image_StylusMove(object sender, StylusEventArgs e)
        {
            Point ss = e.GetPosition(image);
            oldX = ss.X;
            // Travel of more than 50 units arms one page change. Going left, for example from a
            // touch-down at 200 to 130 (a gap of 70), sets isMoveSure false, which StylusUp turns
            // into LeftSplit(false), the next page. Going right selects the previous page. Travel
            // of 50 or less leaves finish false.
            if (down_pX - ss.X > 50)
            {
                isMoveSure = false;
                movefar = true;
                isDown = true;
                finish = true;
            }
            if (ss.X - down_pX > 50)
            {
                isMoveSure = true;
                movefar = true;
                isDown = true;
                finish = true;
            }
        }
        #endregion
        /// <summary>
        /// 拖动窗体
        /// </summary>
        private void Window_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();

        }

        private void Window_Closed(object sender, EventArgs e)
        {
            AppConfig.Set("ShowGuidePages", "false");
        }
        private void image_StylusUp(object sender, StylusEventArgs e)
        {
            // The swipe is applied once when the stylus lifts, then disarmed so the next touch
            // starts clean.
            if (finish)
            {
                LeftSplit(isMoveSure);
                finish = false;
            }
        }
        private void Window_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            int i = e.Delta;
            // Only deltas beyond ±100 count. One standard wheel notch reports 120, so each notch
            // turns one page, and turning the wheel away from the user goes back.
            if (i > 100)
            {
                LeftSplit(true);
            }
            if (i < -100)
            {
                LeftSplit(false);
            }
        }
        #endregion

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local keeps the handler from turning null between the check and the
            // call.
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        private int _index;
    }


}
