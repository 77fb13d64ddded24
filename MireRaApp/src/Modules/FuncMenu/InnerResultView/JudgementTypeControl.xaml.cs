/*
 * Shows results for a true/false question on the current courseware board. The constructor loads
 * the board's test data, computes the correct rate and binds the view model. After the control is
 * loaded, it builds a two-bar chart and selects the taller bar: one bar counts submitted answers
 * "A", the other counts all other submitted answers. Choosing a bar fills the view model with that
 * side's submitted answers, ordered by finish time, and the detail button previews one of them.
 * The chart must be built after load because tick and bar heights come from the chart background's
 * ActualHeight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using MireRa.DrawingBoard.Core;
using PageManager = MireRa.DrawingBoard.Core.PageManager;
using MireRa.CommonUtils;
using MireRa.Core;
using MireRa.Controls;

namespace MireRa.Modules.FuncMenu.InnerResultView
{
    /// <summary>
    /// 判断题型UserControl
    /// </summary>
    public partial class JudgementTypeControl
    {
        public Action OnCloseNotify;
        private JudgementTypeControlVM vm;
        /// <summary>
        /// Number of background grid rows. GetMaxYAxis sets it and InitData divides the chart
        /// height by it; 5 holds only until GetMaxYAxis runs.
        /// </summary>
        private int BackRow = 5;  //白板行数

        public JudgementTypeControl()
        {
            InitializeComponent();
            vm = new JudgementTypeControlVM();
            //获取当前课件的判断题数据
            SingleBoardTestModel singleBoardTestModel = InterCoursewareManage.Instance.GetBoardTestData(PageManager.Course.Instance.CurrentBoard.PageGuid);

            // No results or zero online students gives "0%", which also keeps the division below
            // from dividing by OnLineCount = 0.
            if (singleBoardTestModel.TestAnswerResult.Count == 0 || singleBoardTestModel.OnLineCount == 0)
                singleBoardTestModel.RightPercent = string.Format("{0}%", 0);
            else//正确率=选择正确人数/在线学生人数
            {
                // Counts submitted answers equal to OriginalRightAnswer with a case-sensitive
                // comparison, unlike the chart, which uppercases and compares with "A"; the
                // ordering has no effect on the count.
                List<TestAnswerResult> testAnswerResult = singleBoardTestModel.TestAnswerResult.Where(x => x.IsSubmit && x.Ans == singleBoardTestModel.OriginalRightAnswer).OrderBy(x => x.Finishtime).ToList();

                // Rounded to two decimals before scaling, e.g. 7 right of 9 online gives 0.777…,
                // then 0.78, then "78%".
                double rightPercent = Math.Round((testAnswerResult.Count * 1.0) / singleBoardTestModel.OnLineCount, 2);

                singleBoardTestModel.RightPercent = string.Format(@"{0}%", (rightPercent * 100));
            }


            vm.CurrentSingleBoardTestModel = singleBoardTestModel;
            this.DataContext = vm;

            // Chart data is built on Loaded because ActualHeight is still 0 before the first
            // layout pass.
            Loaded += JudgementTypeControl_Loaded;
        }

        void JudgementTypeControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitData();
            BarChart1.DataContext = ChartDataSource;
            BarChart1.OnSelectItemNotify += BarChart1_OnSelectItemNotify;
            //选择答案分布最多的
            XAxisText xAxisText = ChartDataSource.xAxis.FirstOrDefault(x => x.Value == ChartDataSource.series[0].DataList.Max());
            // A value of 0 means neither bar has a submitted answer, so a "---" placeholder is
            // shown and the list is cleared.
            if (xAxisText.Value != 0)
            {
                BarChart1.myDataChart1.SelectedIndex = xAxisText.Index;
                vm.CurrentXAxisText = xAxisText;
                // "对" maps to answers equal to "A" ignoring case; the other bar takes every
                // submitted answer that is not "A", matching how InitData counts the bars.
                if (xAxisText.Label == "对")
                    vm.CurrentTestAnswerResult = vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => x.IsSubmit && x.Ans.ToUpper() == "A").OrderBy(x => x.Finishtime).ToList();
                else
                    vm.CurrentTestAnswerResult = vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => x.IsSubmit && x.Ans.ToUpper() != "A").OrderBy(x => x.Finishtime).ToList();
            }
            else
            {
                vm.CurrentXAxisText = new XAxisText() { Label = "---" };
                vm.CurrentTestAnswerResult = null;
            }
        }

        /// <summary>
        /// 分布图选项切换
        /// </summary>
        /// <param name="xAxisText"></param>
        void BarChart1_OnSelectItemNotify(XAxisText xAxisText)
        {
            // A null selection is ignored and the previous bar and list stay shown.
            if (xAxisText == null)
                return;
            vm.CurrentXAxisText = xAxisText;
            if (xAxisText.Label == "对")
                vm.CurrentTestAnswerResult = vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => x.IsSubmit && x.Ans.ToUpper() == "A").OrderBy(x => x.Finishtime).ToList();
            else
                vm.CurrentTestAnswerResult = vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => x.IsSubmit && x.Ans.ToUpper() != "A").OrderBy(x => x.Finishtime).ToList();
        }

        /// <summary>
        /// 关闭
        /// </summary>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (OnCloseNotify != null)
                OnCloseNotify();
        }

        /// <summary>
        /// 重新发布
        /// </summary>
        private void ExciseAgainBtn_Click(object sender, RoutedEventArgs e)
        {
            // Republishes with the stored HtmlItem and HtmlPath, then asks the owner to close this
            // view.
            HtmlExerciseServer.Instance.PushInteractiveExam(vm.CurrentSingleBoardTestModel.HtmlItem, vm.CurrentSingleBoardTestModel.HtmlPath);
            if (OnCloseNotify != null)
                OnCloseNotify();
        }

        /// <summary>
        /// 预览学生作答图
        /// </summary>
        private void btnDetailView_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the student Id. Only the list for the currently selected
            // bar is searched, so nothing opens when there is no match.
            var Id = (sender as Button).Tag.ToString();
            TestAnswerResult result = vm.CurrentTestAnswerResult.FirstOrDefault(x => x.StuInfo.Id == Id);
            if (result != null)
                PreviewImage(result);
        }

        /// <summary>
        /// 预览
        /// </summary>
        /// <param name="obj"></param>
        private void PreviewImage(TestAnswerResult obj)
        {
            // Any open preview window is closed first, so only one preview shows at a time.
            PreviewImageWindow preview = System.Windows.Application.Current.Windows.OfType<PreviewImageWindow>().FirstOrDefault();
            if (preview != null)
                preview.Close();

            // The new preview is owned by the window that contains the nearest
            // InterCoursewareWindow ancestor, and "Judgement" is passed as its type.
            InterCoursewareWindow courseDrawingBoardWindow = VisualTreeHelperEx.FindParent<InterCoursewareWindow>(this);
            preview = new PreviewImageWindow(obj, "Judgement");
            preview.Owner = Window.GetWindow(courseDrawingBoardWindow);
            preview.Show();
        }

        //柱状图数据
        public BarChartDataModel ChartDataSource;

        /// <summary>
        /// 计算Y坐标的最大刻度
        /// </summary>
        /// <param name="max"></param>
        public void GetMaxYAxis(int max)
        {
            // Ticks are added from the top value down, so yAxis[0] is the largest tick, which
            // InitData uses as the full-height scale.
            ChartDataSource.yAxis.Clear();
            int intmaxvalue = GlobalMethod.BinarySearch(max, InterCoursewareManage.DicYAxis);
            // The looked-up value divided by 5 selects the tick layout, e.g. 12 gives mode 2; any
            // value from 0 to 4 gives mode 0 and falls to default.
            int yAxismode = intmaxvalue / 5;
            switch (yAxismode)
            {
                case 1:
                case 2:
                case 3://计算Y轴的最大刻度值和轴单位刻度上的砝码个数.
                    // Modes 1–3 use ticks one apart from mode*5 down to 1, e.g. mode 2 gives
                    // 10,9,…,1 and BackRow 10.
                    for (int i = yAxismode * 5; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i });
                        BackRow = yAxismode * 5;
                    }
                    break;
                case 4://计算Y轴的最大刻度值和轴单位刻度上的砝码个数.
                    // Mode 4 uses ticks two apart, 20,18,…,2, which is ten ticks to match BackRow
                    // 10.
                    for (int i = yAxismode * 5; i > 0; i -= 2)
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
                case 15://计算Y轴的最大刻度值和轴单位刻度上的砝码个数.
                    // Modes 5–15 use ticks five apart up to mode*5, e.g. mode 7 gives 35,30,…,5
                    // and BackRow 7.
                    for (int i = yAxismode; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i * 5 });
                        BackRow = yAxismode;
                    }
                    break;
                case 16://计算Y轴的最大刻度值和轴单位刻度上的砝码个数.
                    // From mode 16 up, ticks are ten apart with fixed tops: 80 for mode 16, 90 for
                    // 17–18, 100 for 19–20, 110 for 21–22 and 120 for 23–24.
                    for (int i = 8; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i * 10 });
                        BackRow = 8;
                    }
                    break;
                case 17:
                case 18://计算Y轴的最大刻度值和轴单位刻度上的砝码个数.
                    for (int i = 9; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i * 10 });
                        BackRow = 9;
                    }
                    break;
                case 19:
                case 20://计算Y轴的最大刻度值和轴单位刻度上的砝码个数.
                    for (int i = 10; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i * 10 });
                        BackRow = 10;
                    }
                    break;
                case 21:
                case 22://计算Y轴的最大刻度值和轴单位刻度上的砝码个数.
                    for (int i = 11; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i * 10 });
                        BackRow = 11;
                    }
                    break;
                case 23:
                case 24://计算Y轴的最大刻度值和轴单位刻度上的砝码个数.
                    for (int i = 12; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i * 10 });
                        BackRow = 12;
                    }
                    break;
                default://计算Y轴的最大刻度值和轴单位刻度上的砝码个数.
                    // Default covers modes 0, negative values and modes above 24 with step-5
                    // ticks; for mode 0 or below the loop adds nothing and BackRow keeps its
                    // previous value.
                    for (int i = yAxismode; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i * 5 });
                        BackRow = yAxismode;
                    }
                    break;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void InitData()
        {
            ChartDataSource = new BarChartDataModel();
            ChartDataSource.Title = "判断题型统计数据";
            ChartDataSource.isShowAxisUnit = false;

            ChartDataSource.series = new List<Series>() { new Series() {  
                // Index 0 holds the count of submitted "A" answers and index 1 the count of
                // submitted non-"A" answers. This order must match the xAxis labels "对" and "错"
                // set below.
                DataList = new List<double>() { 
                    vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => x.Ans.ToUpper() == "A" && x.IsSubmit).Count(),
                    vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => x.Ans.ToUpper()!="A" && x.IsSubmit).Count()
                }, 
                MarkPoint = new MarkPoint { MaxValue = 0, MinValue = 0 } 
            }};
            // The largest count is also passed to GetMaxYAxis below to choose the axis scale.
            ChartDataSource.series[0].MarkPoint.MaxValue = ChartDataSource.series[0].DataList.Max();
            ChartDataSource.series[0].MarkPoint.MinValue = ChartDataSource.series[0].DataList.Min();

            ChartDataSource.yAxis = new List<YAxisText>();
            GetMaxYAxis((int)ChartDataSource.series[0].MarkPoint.MaxValue);
            for (int i = 0; i < ChartDataSource.yAxis.Count; i++)
            {
                ChartDataSource.yAxis[i].Index = i;
                // Each tick row gets an equal share of the background, e.g. 300 px over BackRow 10
                // gives 30 px per row.
                ChartDataSource.yAxis[i].EachHeight = BarChart1.myChartBackground1.ActualHeight / BackRow;
            }
            ChartDataSource.xAxis = new List<XAxisText>() { new XAxisText { Label = "对" }, new XAxisText { Label = "错" } };
            double intData = 0;
            for (int i = 0; i < ChartDataSource.series[0].DataList.Count; i++)
            {
                // With exactly two bars, i % 2 equals i; the Loaded handler uses this Index as the
                // chart's SelectedIndex.
                ChartDataSource.xAxis[i].Index = i % 2;
                intData = ChartDataSource.series[0].DataList[i];
                ChartDataSource.xAxis[i].Value = intData;
                // Bar height is proportional to the count over the top tick, e.g. a 300 px
                // background, count 6 and top tick 10 give 180 px. A zero count gets a fixed
                // height of 3.
                if (intData != 0 && ChartDataSource.yAxis[0].Value != 0)
                    ChartDataSource.xAxis[i].RectHeight = BarChart1.myChartBackground1.ActualHeight * intData / ChartDataSource.yAxis[0].Value;
                else
                    ChartDataSource.xAxis[i].RectHeight = 3;
                // Every bar records the total number of options, which is 2 here.
                ChartDataSource.xAxis[i].OptionCount = ChartDataSource.series[0].DataList.Count;
            }
        }
    }
}
