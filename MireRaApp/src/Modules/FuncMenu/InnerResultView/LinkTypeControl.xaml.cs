/*
 * Shows a bar chart of answer results for one matching-type board test and lists the students
 * behind whichever bar is selected. The constructor loads the test data for the current board page
 * into the view model. Building the chart is deferred to the Loaded handler, because bar and row
 * heights are computed from the chart background's ActualHeight, which WPF only sets after layout.
 * InitData builds three counts, GetMaxYAxis turns the largest count into y-axis ticks and a row
 * count in BackRow, and InitData then sizes each row and bar from that. Selecting a bar, by the
 * Loaded handler or by the user, replaces the view model's student list with the matching filtered
 * results.
 */
using MireRa.CommonUtils;
using MireRa.Core;
using MireRa.DrawingBoard.Core.PageManager;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Modules.FuncMenu.InnerResultView
{
    /// <summary>
    /// 连连看题型类
    /// </summary>
    public partial class LinkTypeControl : UserControl
    {
        /// <summary>
        /// Raised by both the close button and the practise-again button, so the host can remove
        /// this control.
        /// </summary>
        public Action OnCloseNotify;
        /// <summary>
        /// Number of rows the chart background is divided into; GetMaxYAxis sets it, and InitData
        /// divides ActualHeight by it to get each row's height, so it must run before that
        /// division.
        /// </summary>
        private int BackRow = 5;

        private LinkTypeControlVM vm;

        /// <summary>
        /// 柱状图数据
        /// </summary>
        public BarChartDataModel ChartDataSource;

        public LinkTypeControl()
        {
            InitializeComponent();
            vm = new LinkTypeControlVM();
            // Looked up by the current board's page guid, so the control always reflects the page
            // that is current when it is constructed.
            SingleBoardTestModel model =
                    InterCoursewareManage.Instance.GetBoardTestData(Course.Instance.CurrentBoard.PageGuid);
            vm.CurrentSingleBoardTestModel = model;
            // 绑定数据上下文
            this.DataContext = vm;
            // 初始化数据及事件关联
            this.Loaded += LinkTypeControl_Loaded;
        }


        private void LinkTypeControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitData();
            this.BarChart1.DataContext = ChartDataSource;
            this.BarChart1.OnSelectItemNotify += BarChart1_OnSelectItemNotify;
            // Picks the bar with the largest count; on ties FirstOrDefault takes the first in
            // x-axis order, so with counts 4, 4, 1 the "已完成" bar is selected.
            XAxisText maxXText = ChartDataSource.xAxis.FirstOrDefault(x => x.Value == ChartDataSource.series[0].DataList.Max());
            // When the largest count is 0 every bar is empty, so nothing is preselected, the label
            // shows "---" and the list is cleared.
            if (maxXText.Value != 0)
            {
                this.BarChart1.myDataChart1.SelectedIndex = maxXText.Index;
                vm.CurrentXAxisText = maxXText;
                if (maxXText.Label == "已完成")
                {
                    // These three filters repeat those in BarChart1_OnSelectItemNotify and the
                    // counts in InitData; they must stay in step, or a bar's height won't match
                    // its list.
                    vm.CurrentTestAnswerResult = vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => x.IsSubmit && x.IsSuccess).OrderBy(x => x.Finishtime).ToList<TestAnswerResult>();
                }
                else if (maxXText.Label == "未完成")
                {
                    vm.CurrentTestAnswerResult = vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => x.IsSubmit && !x.IsSuccess).OrderBy(x => x.Finishtime).ToList<TestAnswerResult>();
                }
                else
                {
                    // Every kept item has IsActive true, so ordering by it keeps the list's
                    // original order, since OrderBy is stable.
                    vm.CurrentTestAnswerResult = vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => !x.IsSubmit && x.IsActive).OrderBy(x => x.IsActive).ToList<TestAnswerResult>();
                }
            }
            else
            {
                vm.CurrentXAxisText = new XAxisText()
                {
                    Label = "---"
                };
                vm.CurrentTestAnswerResult = null;
            }
        }

        private void BarChart1_OnSelectItemNotify(XAxisText xAxisText)
        {
            // A null selection is ignored, leaving the previous label and list shown.
            if (xAxisText == null)
            {
                return;
            }
            vm.CurrentXAxisText = xAxisText;
            if (xAxisText.Label == "已完成")
            {
                vm.CurrentTestAnswerResult = vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => x.IsSubmit && x.IsSuccess).OrderBy(x => x.Finishtime).ToList<TestAnswerResult>();
            }
            else if (xAxisText.Label == "未完成")
            {
                vm.CurrentTestAnswerResult = vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => x.IsSubmit && !x.IsSuccess).OrderBy(x => x.Finishtime).ToList<TestAnswerResult>();
            }
            else
            {
                vm.CurrentTestAnswerResult = vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => !x.IsSubmit && x.IsActive).OrderBy(x => x.IsActive).ToList<TestAnswerResult>();
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (OnCloseNotify != null)
            {
                OnCloseNotify();
            }
        }

        private void ExciseAgainBtn_Click(object sender, RoutedEventArgs e)
        {
            // The test's HTML item and path are pushed again before the control asks its host to
            // close.
            HtmlExerciseServer.Instance.PushInteractiveExam(vm.CurrentSingleBoardTestModel.HtmlItem, vm.CurrentSingleBoardTestModel.HtmlPath);
            if (OnCloseNotify != null)
            {
                OnCloseNotify();
            }
        }

        private void btnDetailView_Click(object sender, RoutedEventArgs e)
        {
            // Each detail button's Tag holds a student Id, which is matched against the list
            // currently shown, not against all results.
            var Id = (sender as Button).Tag.ToString();
            TestAnswerResult model = vm.CurrentTestAnswerResult.FirstOrDefault(x => x.StuInfo.Id == Id);
            if (model != null)
            {
                PreviewImage(model);
            }
        }

        /// <summary>
        /// 预览图片
        /// </summary>
        /// <param name="result"></param>
        void PreviewImage(TestAnswerResult result)
        {
            // Any open preview window is closed first, so the new preview replaces it rather than
            // stacking.
            var win = Application.Current.Windows.OfType<PreviewImageWindow>().FirstOrDefault();
            if (win != null)
            {
                win.Close();
            }
            var curWindow = CommonUtils.VisualTreeHelperEx.FindParent<InterCoursewareWindow>(this);
            win = new PreviewImageWindow(result, "Link");
            // Owned by the window holding the InterCoursewareWindow ancestor, so the preview stays
            // tied to that window.
            win.Owner = Window.GetWindow(curWindow);
            win.Show();
        }

        public void GetMaxYAxis(int max)
        {
            ChartDataSource.yAxis.Clear();
            // The lookup result is integer-divided by 5 to choose a tick layout; for example a
            // lookup value of 37 gives maxValue 7.
            int maxValue = GlobalMethod.BinarySearch(max, InterCoursewareManage.DicYAxis) / 5;
            switch (maxValue)
            {
                // For 1 to 3 every integer gets a tick; maxValue 3 gives 15 ticks from 15 down to
                // 1 and BackRow 15.
                case 1:
                case 2:
                case 3:
                    for (int i = maxValue * 5; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText() { Value = i });
                        BackRow = maxValue * 5;
                    }
                    break;
                // A lookup value of 20 to 24 gives maxValue 4 and steps of 2: ticks 20, 18, down
                // to 2, which is ten ticks, matching BackRow 10.
                case 4:
                    for (int i = maxValue * 5; i > 0; i -= 2)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText() { Value = i });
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
                case 15:
                    // One tick per 5; maxValue 7 gives 35, 30, down to 5, and BackRow 7.
                    for (int i = maxValue; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText() { Value = i * 5 });
                        BackRow = maxValue;
                    }
                    break;
                // From 16 upwards the step becomes 10 and the tick count is capped per band; case
                // 16 gives 80 down to 10, and BackRow 8.
                case 16:
                    for (int i = 8; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText() { Value = i * 10 });
                        BackRow = 8;
                    }
                    break;
                case 17:
                case 18:
                    for (int i = 9; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText() { Value = i * 10 });
                        BackRow = 9;
                    }
                    break;
                case 19:
                case 20:
                    for (int i = 10; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText() { Value = i * 10 });
                        BackRow = 10;
                    }
                    break;
                case 21:
                case 22:
                    for (int i = 11; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText() { Value = i * 10 });
                        BackRow = 11;
                    }
                    break;
                case 23:
                case 24:
                    for (int i = 12; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText() { Value = i * 10 });
                        BackRow = 12;
                    }
                    break;
                // Covers 0, negatives and anything above 24; for 0 or less the loop adds nothing
                // and BackRow keeps its earlier value.
                default:
                    for (int i = maxValue; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText() { Value = i * 5 });
                        BackRow = maxValue;
                    }
                    break;
            }
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitData()
        {
            ChartDataSource = new BarChartDataModel();
            ChartDataSource.Title = "连连看题型统计数据";
            ChartDataSource.isShowAxisUnit = false;
            ChartDataSource.series = new List<Series>()
            {
                new Series()
                {
                    // The order of these three counts (completed, not completed, not submitted)
                    // must match the three x-axis labels built below, because bars are paired with
                    // labels by index.
                    DataList = new List<double>()
                        {
                        vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => x.IsSuccess && x.IsSubmit).Count,
                        vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => !x.IsSuccess && x.IsSubmit).Count,
                        vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => !x.IsSubmit && x.IsActive).Count
                        },
                        MarkPoint=new MarkPoint()
                        {
                            MaxValue=0,
                            MinValue = 0
                        }
                }
            };
            ChartDataSource.series[0].MarkPoint.MaxValue = ChartDataSource.series[0].DataList.Max();
            ChartDataSource.series[0].MarkPoint.MinValue = ChartDataSource.series[0].DataList.Min();
            ChartDataSource.yAxis = new List<YAxisText>();
            // Must run before the loop below, which reads the BackRow that this call sets.
            GetMaxYAxis((int)ChartDataSource.series[0].MarkPoint.MaxValue);
            for (int i = 0; i < ChartDataSource.yAxis.Count; ++i)
            {
                ChartDataSource.yAxis[i].Index = i;
                // With ActualHeight 300 and BackRow 10, each row is 30 high.
                ChartDataSource.yAxis[i].EachHeight = BarChart1.myChartBackground1.ActualHeight / BackRow;
            }
            ChartDataSource.xAxis = new List<XAxisText>()
            {
                new XAxisText()
                {
                    Label = "已完成"
                },
                new XAxisText()
                {
                    Label = "未完成"
                },
                new XAxisText()
                {
                    Label = "未提交"
                }
            };
            double tmpMaxY = 0;
            for (int i = 0; i < ChartDataSource.series[0].DataList.Count; ++i)
            {
                // Because i is always below the count, the modulo leaves the index equal to i.
                ChartDataSource.xAxis[i].Index = i % ChartDataSource.series[0].DataList.Count;
                tmpMaxY = ChartDataSource.series[0].DataList[i];
                ChartDataSource.xAxis[i].Value = tmpMaxY;
                // yAxis[0] is the top tick, because every branch of GetMaxYAxis adds ticks in
                // descending order.
                if (tmpMaxY != 0 && ChartDataSource.yAxis[0].Value != 0)
                {
                    // Height is scaled against the top tick: a count of 6 with top tick 10 on a
                    // 300-high background gives 180.
                    ChartDataSource.xAxis[i].RectHeight = BarChart1.myChartBackground1.ActualHeight * tmpMaxY / ChartDataSource.yAxis[0].Value;
                }
                else
                {
                    // Zero counts still get a 3-unit bar, so each column stays visible and
                    // selectable.
                    ChartDataSource.xAxis[i].RectHeight = 3;
                }
                ChartDataSource.xAxis[i].OptionCount = ChartDataSource.series[0].DataList.Count;
            }
        }
    }
}
