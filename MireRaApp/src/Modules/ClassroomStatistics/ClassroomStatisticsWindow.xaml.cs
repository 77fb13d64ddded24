/*
 * Builds a classroom statistics window that takes its vote and test data from a view model and
 * shows group scores read from the static list held by ScoreWindow. The constructor creates the
 * view model, makes it the DataContext and gives its two student lists to the two thumb controls.
 * On Loaded, the thumb controls are sized according to which of the vote and test data sets have
 * items, and then one score tile per group is added to a wrap panel. On close, the view model's
 * dispatcher timer is detached and stopped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MireRa.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using MireRa.Modules.Tools.GroupScore;
using MireRa.CommonUtils.Logger;
namespace MireRa.Modules.ClassroomStatistics
{
    /// <summary>
    /// ClassroomStatisticsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ClassroomStatisticsWindow : TWindow
    {
        ClassroomStatisticsWindowViewModel cswViewModel;
        public ClassroomStatisticsWindow()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ClassroomStatisticsWindow_Loaded);
            this.Unloaded += new RoutedEventHandler(ClassroomStatisticsWindow_Unloaded);
            // The view model gets a reference to this window, and it is created before the
            // DataContext and thumb controls use it.
            cswViewModel = new ClassroomStatisticsWindowViewModel(this);
            this.DataContext = cswViewModel;
            // The thumb controls get the view model's list objects themselves, so both refer to
            // the same lists.
            thumbControl.StudentDataList = cswViewModel.StudentVoteDataList;
            thumbControlTest.StudentDataList = cswViewModel.StudentTestDataList;
            
        }

        private void ClassroomStatisticsWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // When both data sets have items, each control gets room for at most two 170-wide
            // items: a count of 1 gives 170, and any larger count gives 340. If both sets are
            // empty, no branch runs and only the group scores are built.
            if (cswViewModel.StudentTestData.Count != 0 && cswViewModel.StudentVoteData.Count != 0)
            {
                int WidthVote = cswViewModel.StudentVoteData.Count > 1 ? 340 : 170 * cswViewModel.StudentVoteData.Count;
                thumbControl.canvasPageContent.Width = WidthVote;
                thumbControl.WrapWidth = WidthVote;
                int WidthTest =cswViewModel.StudentTestData.Count>1?340: 170 * cswViewModel.StudentTestData.Count;
                thumbControlTest.canvasPageContent.Width = WidthTest;
                thumbControlTest.WrapWidth = WidthTest;
                thumbControl.Margin = new Thickness(0, 32, 0, 0);
            }
            else if (cswViewModel.StudentTestData.Count == 0 && cswViewModel.StudentVoteData.Count != 0)
            {
                // With only vote data, the control uses the full 680 width with four items per
                // page: 2 items give 340, and 5 items are capped at 680.
                int WidthVote = cswViewModel.StudentVoteData.Count > 3 ? 680 : 170 * cswViewModel.StudentVoteData.Count;
                thumbControl.canvasPageContent.Width = WidthVote;
                thumbControl.WrapWidth = WidthVote;
                thumbControl.pageWidth = 680;
                thumbControl.Margin = new Thickness(0, 32, 15, 0);
                thumbControl.itemsPerPage = 4;
            }
            else if (cswViewModel.StudentTestData.Count != 0 && cswViewModel.StudentVoteData.Count == 0)
            {
                // With only test data, the same 680-wide, four-per-page layout is used, but the
                // margin is left unchanged.
                int WidthTest = cswViewModel.StudentTestData.Count > 3 ? 680 : 170 * cswViewModel.StudentTestData.Count;
                thumbControlTest.canvasPageContent.Width = WidthTest;
                thumbControlTest.WrapWidth = WidthTest;
                thumbControlTest.pageWidth = 680;
                thumbControlTest.itemsPerPage = 4;
            }
            GetGroupScoreItem();

        }

        public void GetGroupScoreItem()
        {
            int groupCount = 0;
            // A null or empty static list hides the group score area and leaves groupCount at 0,
            // so the loop below adds nothing.
            if (ScoreWindow.staticscoreControlList!=null && ScoreWindow.staticscoreControlList.Count>0)
            {
                groupCount = ScoreWindow.staticscoreControlList.Count;
            }
            else 
            {
                cswViewModel.GroupScoreDataVisisble = Visibility.Collapsed;
            }
            // Any exception while building tiles is logged and not rethrown, and tiles added
            // before the failure stay in the panel.
            try
            {
                for (int i = 0; i < groupCount; i++)
                {
                    // i+1 passes a 1-based group number, which the divider rules in
                    // CreateGroupScoreControl depend on.
                    groupscoreWrapPanel.Children.Add(CreateGroupScoreControl(ScoreWindow.staticscoreControlList[i], i+1, groupCount));
                }
            }
            catch (Exception e)
            {
                Log.Error("小组评分模块GetGroupScoreItem()：" + e);
            }
        }
        /// <summary>
        /// Builds a 136x134 tile with the "group N" caption, the group's score in large italic
        /// text, and divider borders chosen from the group number i and the total group count
        /// scorenum.
        /// </summary>
        private Grid CreateGroupScoreControl(ScoreControl scoreControl, int i,int scorenum)
        {
            Grid gp = new Grid();

            gp.Width = 136;
            gp.Height = 134;
            TextBlock tbAllScore = new TextBlock()
            {
                Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#727272")),
                FontSize = 18,
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Margin = new Thickness(0, 22, 0, 0),
                Text = "第"+i.ToString()+"小组"
            };
            gp.Children.Add(tbAllScore);

            TextBlock tbScore = new TextBlock();
            tbScore.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f6b23d"));
            tbScore.FontSize = 58;
            tbScore.VerticalAlignment = VerticalAlignment.Top;
            tbScore.HorizontalAlignment = HorizontalAlignment.Center;
            tbScore.FontFamily = new FontFamily("Myriad Pro");
            tbScore.FontWeight = FontWeights.Bold;
            tbScore.FontStyle = FontStyles.Italic;
            tbScore.Margin = new Thickness(0, 64, 0, 0);
            // The score is read from the control's Model at build time, so later score changes do
            // not update this tile.
            tbScore.Text = string.Format("{0}", scoreControl.Model.Score.ToString());
            gp.Children.Add(tbScore);

            Border borderRight = new Border()
            {
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e0e0e0")),
                Opacity = 0.5,
                BorderThickness = new Thickness(0, 0, 1, 0),
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            // Groups 7, 14, 21 and so on get no right divider, which closes off each run of seven
            // tiles.
            if(i % 7 !=0)
            {
                gp.Children.Add(borderRight);
            }

            Border borderBottom = new Border()
            {
                BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e0e0e0")),
                Opacity = 0.5,
                BorderThickness = new Thickness(0, 0, 0, 1),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Bottom
            };

            // With 8 to 14 groups, only groups 1–7 get a bottom divider. For example, with 10
            // groups, groups 1–7 have a bottom line and groups 8–10 do not.
            if(scorenum>7 && i<8 && scorenum<15)
            {
                gp.Children.Add(borderBottom);
            }

            // With 15 or more groups, groups 1–14 get a bottom divider, separating the first two
            // runs of seven from the rest.
            if(scorenum >14 && i<15)
            {
                gp.Children.Add(borderBottom);
            }
            


            return gp;
        }


        protected override void OnClosed(EventArgs e)
        {
            // After the base close, the Tick handler is removed and the timer is stopped, so the
            // view model's timer no longer runs its tick for this window.
            base.OnClosed(e);
            //停止定时器
            cswViewModel.dispatcherTimer.Tick -= new EventHandler(cswViewModel.DispatcherTimer_Tick);
            cswViewModel.dispatcherTimer.Stop();
        }



        private void ClassroomStatisticsWindow_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void scrollViewer_ManipulationBoundaryFeedback(object sender, System.Windows.Input.ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking boundary feedback as handled stops WPF from moving the window when a touch
            // pan goes past the scroll limit.
            e.Handled = true;
        }
        
    }
}
