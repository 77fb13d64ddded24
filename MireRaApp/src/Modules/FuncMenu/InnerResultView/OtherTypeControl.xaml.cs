/*
 * Shows a score-band bar chart for the current board's test results, next to the list of students
 * in whichever band is selected. The constructor loads the board's test model into a view model.
 * The Loaded handler then builds the chart with InitData, which counts submitted results per score
 * level, derives y-axis ticks through GetMaxYAxis and sizes each bar against the chart
 * background's laid-out height. The band with the most students is preselected, and later bar
 * clicks replace the list through the chart's selection callback. The close and retry buttons hand
 * control back to the host through OnCloseNotify.
 */
using MireRa.CommonUtils;
using MireRa.Controls;
using MireRa.Core;
using MireRa.DrawingBoard.Core.PageManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Modules.FuncMenu.InnerResultView
{
    /// <summary>
    /// OtherTypeControl.xaml 的交互逻辑
    /// </summary>
    public partial class OtherTypeControl : UserControl
    {
        /// <summary>
        /// 关闭页面提示
        /// </summary>
        public Action OnCloseNotify;

        /// <summary>
        /// View model bound as DataContext; it carries the test model, the selected band and the
        /// student list shown for that band.
        /// </summary>
        private OtherTypeControlVM vm;
        public OtherTypeControl()
        {
            InitializeComponent();

            //初始化vm
            vm = new OtherTypeControlVM();
            //赋值ViewModel数据
            SingleBoardTestModel singleBoardTest = InterCoursewareManage.Instance.GetBoardTestData(Course.Instance.CurrentBoard.PageGuid);
            // The model is looked up by the current board's PageGuid, so the control reflects
            // whichever board is current when it is constructed.
            vm.CurrentSingleBoardTestModel = singleBoardTest;

            //绑定dataContext
            this.DataContext = vm;

            // Chart work waits for Loaded because InitData reads the chart background's
            // ActualHeight, which is only set once layout has run.
            this.Loaded += OtherTypeControl_Loaded;
        }

        //界面加载
        private void OtherTypeControl_Loaded(object sender, RoutedEventArgs e)
        {
            //加载图表数据
            InitData();
            //绑定数据来源
            BarChart1.DataContext = ChartDataSource;
            //绑定委托 
            BarChart1.OnSelectItemNotify += BarChart1_OnSelectItemNotify;

            //初始化页面时  默认选中得分最高的偏移量进行填充并设置样式选中仅设置一次
            //正反序同时存在时候根据level值判断
            XAxisText xAxisText = ChartDataSource.xAxis.FirstOrDefault(x => x.Value == ChartDataSource.series[0].DataList.Max());
            // xAxisText is found whenever there are bars, since every bar's Value copies a
            // DataList entry. On a tie the first, lower score band wins: counts [2,5,5,0,0,0]
            // select index 1, the 60-69 band. A largest count of 0 means nobody has submitted, so
            // a placeholder label and no list are shown.
            if (xAxisText.Value != 0)
            {
                // Selects the bar by its Index, which InitData sets equal to the bar's position.
                BarChart1.myDataChart1.SelectedIndex = xAxisText.Index;
                //分数最高范围s
                vm.CurrentXAxisText = xAxisText;
                // The band's students are the submitted results with the band's Level, best
                // RightPercent first; the bar-click handler applies the same filter.
                vm.CurrentTestAnswerResult = vm.CurrentSingleBoardTestModel.TestAnswerResult.Where(x => x.IsSubmit && x.Level == xAxisText.Level).OrderByDescending(x => x.RightPercent).ToList();
            }
            else
            {
                vm.CurrentXAxisText = new XAxisText { Label = "---" };
                vm.CurrentTestAnswerResult = null;
            }
        }

        /// <summary>
        /// 详情数据
        /// </summary>
        /// <param name="xAxisText">选中范围</param>
        private void BarChart1_OnSelectItemNotify(XAxisText xAxisText)
        {
            // A null selection leaves the current band and list as they are.
            if (xAxisText == null) return;
            //选择的区间数据
            vm.CurrentXAxisText = xAxisText;
            vm.CurrentTestAnswerResult = vm.CurrentSingleBoardTestModel.TestAnswerResult.
            FindAll(x => x.Level == xAxisText.Level && x.IsSubmit).OrderByDescending(x => x.RightPercent).ToList();
        }

        /// <summary>
        /// 关闭按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closing is left to whoever set OnCloseNotify; with none set the click does nothing.
            if (OnCloseNotify != null)
            {
                OnCloseNotify();
            }
        }

        /// <summary>
        /// 再练一次
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExciseAgainBtn_Click(object sender, RoutedEventArgs e)
        {
            // Sends the same exercise out again from the test model's HtmlItem and HtmlPath, then
            // closes this result view the same way as the close button.
            HtmlExerciseServer.Instance.PushInteractiveExam(vm.CurrentSingleBoardTestModel.HtmlItem, vm.CurrentSingleBoardTestModel.HtmlPath);

            if (OnCloseNotify != null)
            {
                OnCloseNotify();
            }
        }

        /// <summary>
        /// 详情点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDetailView_Click(object sender, RoutedEventArgs e)
        {
            // Each detail button carries the student's id in its Tag. The id is looked up in the
            // list currently shown, so only students of the selected band can be previewed.
            var stuInfoId = (sender as Button).Tag.ToString();
            var testAnswerResult = this.vm.CurrentTestAnswerResult.FirstOrDefault(x => x.StuInfo.Id == stuInfoId);
            if (testAnswerResult != null)
            {
                PreviewImage(testAnswerResult);
            }
        }

        /// <summary>
        /// 预览结果界面
        /// </summary>
        /// <param name="result"></param>
        private void PreviewImage(TestAnswerResult result)
        {
            // A preview window that is already open is closed first, so the new preview replaces
            // it instead of stacking.
            var previewWindow = Application.Current.Windows.OfType<PreviewImageWindow>().FirstOrDefault();
            if (previewWindow != null) previewWindow.Close();

            var interCoursewareWindow = this.FindParent<InterCoursewareWindow>();
            previewWindow = new PreviewImageWindow(result, "Other");
            // The preview is owned by the window holding the InterCoursewareWindow ancestor, so it
            // stays above that window.
            previewWindow.Owner = Window.GetWindow(interCoursewareWindow);
            previewWindow.Show();
        }

        /// <summary>
        /// 获取Y轴坐标
        /// </summary>
        /// <param name="max"></param>
        public void GetMaxYAxis(int max)
        {
            ChartDataSource.yAxis.Clear();
            // area is the BinarySearch result over DicYAxis, integer-divided by 5, and it selects
            // a tick layout. Ticks are added from the top down, so yAxis[0] is the largest tick,
            // and BackRow ends up equal to the tick count, that is, the number of grid rows.
            int area = GlobalMethod.BinarySearch(max, InterCoursewareManage.DicYAxis) / 5;
            switch (area)
            {
                case 1:
                case 2:
                // Example: area 2 gives ticks 10, 9, ..., 1 and 10 rows.
                case 3: for (int i = area * 5; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i });
                        BackRow = area * 5;
                    }
                    break;
                // Area 4 counts down by 2 from 20, giving 20, 18, ..., 2: ten ticks and ten rows.
                case 4: for (int i = area * 5; i > 0; i = i - 2)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i });
                        BackRow = 10;
                    }
                    break;
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                // Areas 5 to 15 give ticks every 5 up to area*5; for example, area 7 gives 35, 30,
                // ..., 5 and 7 rows.
                case 15: for (int i = area; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i * 5 });
                        BackRow = area;
                    }
                    break;
                // From area 16 the step becomes 10, with a top tick of 80, 90, 100, 110 or 120 for
                // areas 16, 17-18, 19-20, 21-22 and 23-24.
                case 16: for (int i = 8; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i * 10 });
                        BackRow = 8;
                    }
                    break;
                case 17:
                case 18:
                    for (int i = 9; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i * 10 });
                        BackRow = 9;
                    }
                    break;
                case 19:
                case 20:
                    for (int i = 10; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i * 10 });
                        BackRow = 10;
                    }
                    break;
                case 21:
                case 22:
                    for (int i = 11; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i * 10 });
                        BackRow = 11;
                    }
                    break;
                case 23:
                case 24:
                    for (int i = 12; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i * 10 });
                        BackRow = 12;
                    }
                    break;
                // Any other area uses steps of 5 up to area*5; an area of 0 or less adds no tick
                // and leaves BackRow as it was.
                default: for (int i = area; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i * 5 });
                        BackRow = area;
                    }
                    break;
            }
        }

        /// <summary>
        /// 静态数据
        /// </summary>
        public BarChartDataModel ChartDataSource;

        /// <summary>
        /// Number of rows the y-axis is divided into; GetMaxYAxis overwrites it to match the tick
        /// count.
        /// </summary>
        private int BackRow = 5;
        /// <summary>
        /// Rebuilds ChartDataSource on each call: six bars of submitted-result counts for levels F
        /// to A in that order, matching the labels 0-59 up to 100.
        /// </summary>
        public void InitData()
        {
            //数据来源
            ChartDataSource = new BarChartDataModel();
            //标题
            ChartDataSource.Title = "测试图标数据";
            //显示Y坐标
            ChartDataSource.isShowAxisUnit = true;
            //静态数据集合
            ChartDataSource.series = new List<Series>()
            {
                new Series
                {
                    //数据集
                    DataList = new List<double>() 
                    {
                        vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x=>  x.Level==ScoreLevel.F && x.IsSubmit).Count(),  //0-59
                        vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x=>  x.Level==ScoreLevel.E && x.IsSubmit).Count(),  //60-69
                        vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x=>  x.Level==ScoreLevel.D && x.IsSubmit).Count(),  //70-79
                        vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x=>  x.Level==ScoreLevel.C && x.IsSubmit).Count(),  //80-89
                        vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x=>  x.Level==ScoreLevel.B && x.IsSubmit).Count(),  //90-99
                        vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x=>  x.Level==ScoreLevel.A && x.IsSubmit).Count()   //100
                    },
                    //数据源中的值分类最大值
                    MarkPoint = new MarkPoint { MaxValue =0, MinValue = 0 }
                }
            };

            // MaxValue sets the y-axis scale below.
            ChartDataSource.series[0].MarkPoint.MaxValue = ChartDataSource.series[0].DataList.Max();
            ChartDataSource.series[0].MarkPoint.MinValue = ChartDataSource.series[0].DataList.Min();

            ChartDataSource.yAxis = new List<YAxisText>();
            GetMaxYAxis((int)ChartDataSource.series[0].MarkPoint.MaxValue);
            for (int i = 0; i < ChartDataSource.yAxis.Count; i++)
            {
                // Rows share the background's height evenly; for example, 300 over 10 rows gives
                // 30 per row.
                ChartDataSource.yAxis[i].Index = i;
                //这里的高度应该是设定的高度  不能给实际高度或宽度
                ChartDataSource.yAxis[i].EachHeight = BarChart1.myChartBackground1.ActualHeight / BackRow;
            }

            //横评标签
            ChartDataSource.xAxis = new List<XAxisText>()
            { 
                new XAxisText {Label="0-59"},
                new XAxisText {Label="60-69"},
                new XAxisText {Label="70-79"},
                new XAxisText {Label="80-89"},
                new XAxisText {Label="90-99"},
                new XAxisText {Label="100"}
            };

            double value = 0;
            // xAxis has one entry per DataList entry, six in all, so both lists are indexed in
            // step and i % 6 equals i.
            for (int i = 0; i < ChartDataSource.series[0].DataList.Count; i++)
            {
                //用偏移量Index属性记录数据 
                ChartDataSource.xAxis[i].Index = i % 6;

                //坐标数据源
                value = ChartDataSource.series[0].DataList[i];
                // Value keeps the count so the Loaded handler can find the tallest bar among the
                // labels.
                ChartDataSource.xAxis[i].Value = value;

                // Bars are scaled against the top tick yAxis[0]: a count of 4 with a top tick of
                // 10 on a 300-high background gives 120. Empty bars, or a top tick of 0, get a
                // fixed height of 3.
                if (value != 0 && ChartDataSource.yAxis[0].Value != 0)
                {
                    ChartDataSource.xAxis[i].RectHeight = BarChart1.myChartBackground1.ActualHeight * value / ChartDataSource.yAxis[0].Value;
                }
                else
                {
                    ChartDataSource.xAxis[i].RectHeight = 3;
                }
                // Every label records the total bar count, six here.
                ChartDataSource.xAxis[i].OptionCount = ChartDataSource.series[0].DataList.Count;
            }
        }
    }
}
