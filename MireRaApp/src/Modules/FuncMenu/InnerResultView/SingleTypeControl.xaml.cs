/*
 * Shows a bar chart of how many submitted students chose each option of a single-choice question,
 * next to the students who picked the selected option. The constructor writes the question's
 * right-answer percentage onto the board's test model and binds that model through a view model.
 * The Loaded handler then builds the chart with InitData, one bar per option letter, derives
 * y-axis ticks through GetMaxYAxis and sizes bars against the chart background's laid-out height.
 * The most-chosen option is preselected and bar clicks later swap the student list. The close and
 * retry buttons return control to the host through OnCloseNotify.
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
    /// SingleTypeControl.xaml 的交互逻辑
    /// </summary>
    public partial class SingleTypeControl : UserControl
    {
        /// <summary>
        /// 关闭页面提示
        /// </summary>
        public Action OnCloseNotify;

        /// <summary>
        /// View model bound as DataContext; it carries the test model, the chosen option's label
        /// and the students who chose it.
        /// </summary>
        private SingleTypeControlVM vm;
        public SingleTypeControl()
        {
            InitializeComponent();

            //初始化vm
            vm = new SingleTypeControlVM();
            //获取当前批注课件的数据
            SingleBoardTestModel singleBoardTest = InterCoursewareManage.Instance.GetBoardTestData(Course.Instance.CurrentBoard.PageGuid);
            // With no results or nobody online the text is set to "0%" directly, so the division
            // below never uses a zero OnLineCount.
            if (singleBoardTest.TestAnswerResult.Count == 0 || singleBoardTest.OnLineCount == 0)
            {
                singleBoardTest.RightPercent = "0%";
            }
            else
            {
                //过滤出结束作答且答案正确的集合
                List<TestAnswerResult> rights = singleBoardTest.TestAnswerResult.Where(x => x.IsSubmit && x.Selected.ToUpper() == singleBoardTest.RightAnswer).OrderBy(x => x.Finishtime).ToList();
                //正确率
                double rightPercent = Math.Round(1.0 * rights.Count / singleBoardTest.OnLineCount, 2);
                // A choice is right when its upper-cased Selected equals RightAnswer as stored.
                // The ratio is rounded to two decimals before scaling, giving a whole percent.
                // Math.Round rounds halves to even: 7 of 30 gives 0.23 and "23%", while 1 of 8
                // gives 0.125, rounded to 0.12, and "12%". Only the count of rights matters, so
                // their Finishtime order has no effect here.
                singleBoardTest.RightPercent = Math.Round(rightPercent * 100) + "%";
            }
            //赋值ViewModel数据
            vm.CurrentSingleBoardTestModel = singleBoardTest;

            //绑定dataContext
            this.DataContext = vm;
            // Chart work waits for Loaded because InitData reads the chart background's
            // ActualHeight, which is only set once layout has run.
            this.Loaded += SingleTypeControl_Loaded;
        }

        //界面加载
        void SingleTypeControl_Loaded(object sender, RoutedEventArgs e)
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
            // On a tie the first option wins: counts [3,5,5,1] select B. A largest count of 0
            // means nobody has submitted, so a placeholder label and no list are shown.
            if (xAxisText.Value != 0)
            {
                // Selects the bar by its Index, which InitData sets equal to the option's
                // position.
                BarChart1.myDataChart1.SelectedIndex = xAxisText.Index;
                //分数最高范围
                vm.CurrentXAxisText = xAxisText;
                // This lists submitted students whose upper-cased Selected equals the bar's letter,
                // earliest Finishtime first. A bar click applies the same filter.
                vm.CurrentTestAnswerResult = vm.CurrentSingleBoardTestModel.TestAnswerResult.Where(x => x.IsSubmit && x.Selected.ToUpper() == xAxisText.Label).OrderBy(x => x.Finishtime).ToList();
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
        void BarChart1_OnSelectItemNotify(XAxisText xAxisText)
        {
            // A null selection leaves the current option and list as they are.
            if (xAxisText == null) return;
            //选择的区间数据
            vm.CurrentXAxisText = xAxisText;
            // Matching on Label works because bar labels come from the same DicLetters entries
            // that InitData counted against.
            vm.CurrentTestAnswerResult = vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => x.IsSubmit && x.Selected.ToUpper() == xAxisText.Label).OrderBy(x => x.Finishtime).ToList();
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
            // list currently shown, so only students of the selected option can be previewed.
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
            previewWindow = new PreviewImageWindow(result, "Single");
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
                //5/10/15   正常增长 每次+5 最高扩展到15
                case 1:
                case 2:
                // Example: area 3 gives ticks 15, 14, ..., 1 and 15 rows.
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
                // Areas 5 to 15 give ticks every 5 up to area*5; for example, area 6 gives 30, 25,
                // ..., 5 and 6 rows.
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
        /// Rebuilds ChartDataSource on each call, with one bar per option in DicLetters order, so
        /// bar i, label i and letter i always line up.
        /// </summary>
        public void InitData()
        {
            //数据来源
            ChartDataSource = new BarChartDataModel();
            //标题
            ChartDataSource.Title = "单选题型统计数据";
            //显示Y坐标
            ChartDataSource.isShowAxisUnit = false;
            //静态数据集合
            ChartDataSource.series = new List<Series>()
            {
                new Series
                {
                    //数据集
                    DataList = new List<double>(),
                    //数据源中的值分类最大值
                    MarkPoint = new MarkPoint { MaxValue =0, MinValue = 0 }
                }
            };

            for (int i = 0; i < vm.CurrentSingleBoardTestModel.OptionCount; i++)
            {
                // Counts submitted results whose upper-cased Selected equals the option's letter;
                // choices that match no letter within OptionCount are not counted in any bar.
                int count = vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => x.Selected.ToUpper() == InterCoursewareManage.DicLetters[i] && x.IsSubmit).Count();
                ChartDataSource.series[0].DataList.Add(count);
            }

            // MaxValue sets the y-axis scale below.
            ChartDataSource.series[0].MarkPoint.MaxValue = ChartDataSource.series[0].DataList.Max();
            ChartDataSource.series[0].MarkPoint.MinValue = ChartDataSource.series[0].DataList.Min();

            ChartDataSource.yAxis = new List<YAxisText>();
            GetMaxYAxis((int)ChartDataSource.series[0].MarkPoint.MaxValue);
            for (int i = 0; i < ChartDataSource.yAxis.Count; i++)
            {
                // Rows share the background's height evenly; for example, 300 over 6 rows gives 50
                // per row.
                ChartDataSource.yAxis[i].Index = i;
                //这里的高度应该是设定的高度  不能给实际高度或宽度
                ChartDataSource.yAxis[i].EachHeight = BarChart1.myChartBackground1.ActualHeight / BackRow;
            }

            //横评标签
            ChartDataSource.xAxis = new List<XAxisText>();
            // Labels use the same DicLetters entries as the counts, so a bar click can filter
            // students by Label.
            for (int i = 0; i < vm.CurrentSingleBoardTestModel.OptionCount; i++)
            {
                string xLabel = InterCoursewareManage.DicLetters[i].ToString();
                ChartDataSource.xAxis.Add(new XAxisText { Label = xLabel });
            }

            double value = 0;
            // DataList and xAxis both hold OptionCount entries, so they are indexed in step and i
            // % OptionCount equals i.
            for (int i = 0; i < ChartDataSource.series[0].DataList.Count; i++)
            {
                //用偏移量Index属性记录数据 
                ChartDataSource.xAxis[i].Index = i % vm.CurrentSingleBoardTestModel.OptionCount;

                //坐标数据源
                value = ChartDataSource.series[0].DataList[i];
                // Value keeps the count so the Loaded handler can find the most-chosen option.
                ChartDataSource.xAxis[i].Value = value;

                // Bars are scaled against the top tick yAxis[0]: a count of 3 with a top tick of 5
                // on a 300-high background gives 180. Empty bars, or a top tick of 0, get a fixed
                // height of 3.
                if (value != 0 && ChartDataSource.yAxis[0].Value != 0)
                {
                    ChartDataSource.xAxis[i].RectHeight = BarChart1.myChartBackground1.ActualHeight * value / ChartDataSource.yAxis[0].Value;
                }
                else
                {
                    ChartDataSource.xAxis[i].RectHeight = 3;
                }

                // Every label records the number of options, which is also the bar count.
                ChartDataSource.xAxis[i].OptionCount = vm.CurrentSingleBoardTestModel.OptionCount;
            }
        }
    }
}
