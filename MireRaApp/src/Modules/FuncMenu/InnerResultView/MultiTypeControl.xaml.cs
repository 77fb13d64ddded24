/*
 * Shows statistics for a test on the current board page whose answers can hold several option
 * letters. It draws a bar chart with one bar for the full right answer and one bar per option
 * letter, and lists the students behind the selected bar. The constructor loads the board's test
 * data into the view model and works out the correct percentage. On Loaded, InitData builds the
 * chart model, GetMaxYAxis picks the y-axis scale, and the tallest bar is preselected. Choosing a
 * bar refilters the student list, where a detail button opens an image preview; the close and
 * re-exercise buttons both report through OnCloseNotify.
 */
using MireRa.Controls;
using MireRa.CommonUtils;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using MireRa.Core;

namespace MireRa.Modules.FuncMenu.InnerResultView
{
    /// <summary>
    /// MultiTypeControl.xaml 的交互逻辑
    /// </summary>
    public partial class MultiTypeControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Raised by both the close button and the re-exercise button; each handler checks for
        /// null, so leaving it unset just skips the notification.
        /// </summary>
        public Action OnCloseNotify;

        /// <summary>
        /// Becomes the DataContext in the constructor and holds the board's test model, the
        /// selected bar and the student list filtered for that bar.
        /// </summary>
        MultiTypeControlVM vm;
        /// <summary>
        /// Replaced by a new model on each InitData call, then handed to BarChart1 as its
        /// DataContext.
        /// </summary>
        public BarChartDataModel ChartDataSource;

        /// <summary>
        /// Number of rows the chart background is split into; GetMaxYAxis overwrites the starting 5
        /// whenever it adds a label, and InitData divides the background height by it.
        /// </summary>
        int BackRow = 5;

        public MultiTypeControl()
        {
            InitializeComponent();
            vm = new MultiTypeControlVM();

            // The data is looked up by the page GUID of the board that is current when the control
            // is constructed.
            var model = InterCoursewareManage.Instance.GetBoardTestData(MireRa.DrawingBoard.Core.PageManager.Course.Instance.CurrentBoard.PageGuid);

            // Empty results or zero online students give "0%", which also keeps the division below
            // from dividing by zero.
            if (model.TestAnswerResult.Count == 0 || model.OnLineCount == 0)
            {
                model.RightPercent = "0%";
            }
            else
            {
                // Only submitted answers that equal RightAnswer, ignoring case, count as correct. For
                // example, 7 of 30 online gives 0.2333, which rounds to 0.23 and shows as "23%".
                List<TestAnswerResult> tempResult = model.TestAnswerResult.Where(x => x.IsSubmit == true && x.Selected.ToUpper() == model.RightAnswer).OrderBy(x => x.Finishtime).ToList();
                // The divisor is the online count, not the number of submissions, so students who
                // never submitted lower the percentage.
                double precent = Math.Round((1.0 * tempResult.Count / model.OnLineCount), 2);
                model.RightPercent = (precent * 100) + "%";
            }

            vm.CurrentSingleBoardTestModel = model;
            this.DataContext = vm;
            // Chart building waits for Loaded because InitData reads the ActualHeight of the chart
            // background, which is 0 until layout has run.
            this.Loaded += MultiTypeControl_Loaded;

        }
        private void MultiTypeControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitData();
            BarChart1.DataContext = ChartDataSource;
            BarChart1.OnSelectItemNotify += new Action<XAxisText>(BarChart1_OnSelectItemNotify);

            // Takes the first bar whose count equals the highest count, so on a tie the leftmost
            // wins, with the full-answer bar at index 0 ahead of the letters.
            XAxisText xAxisText = ChartDataSource.xAxis.FirstOrDefault(x => x.Value == ChartDataSource.series[0].DataList.Max());

            // A zero maximum means every bar is empty; then no bar is selected and the list is
            // cleared under a "---" label.
            if (xAxisText.Value != 0)
            {
                BarChart1.myDataChart1.SelectedIndex = xAxisText.Index;
                vm.CurrentXAxisText = xAxisText;
                // Bar 0 is labelled with the right answer itself, so it needs an exact match; the
                // other bars are single letters, so any answer containing the letter counts, e.g.
                // "ABD" shows under A, B and D.
                if (xAxisText.Index == 0)
                {
                    vm.CurrentTestAnswerResult = (from T in vm.CurrentSingleBoardTestModel.TestAnswerResult
                                                  where T.IsSubmit == true && T.Selected.ToUpper() == xAxisText.Label
                                                  orderby T.Finishtime
                                                  select T).ToList();
                }
                else
                {
                    vm.CurrentTestAnswerResult = (from T in vm.CurrentSingleBoardTestModel.TestAnswerResult
                                                  where T.IsSubmit == true && T.Selected.ToUpper().Contains(xAxisText.Label)
                                                  orderby T.Finishtime
                                                  select T).ToList();
                }
            }
            else
            {
                vm.CurrentXAxisText = new XAxisText { Label = "---" };
                vm.CurrentTestAnswerResult = null;
            }
        }

        private void BarChart1_OnSelectItemNotify(XAxisText xAxisText)
        {
            // A null selection leaves the current bar and list unchanged.
            if (xAxisText == null)
            {
                return;
            }
            // Same filtering as in the Loaded handler, with students ordered by finish time.
            vm.CurrentXAxisText = xAxisText;
            if (xAxisText.Index == 0)
            {
                vm.CurrentTestAnswerResult = (from T in vm.CurrentSingleBoardTestModel.TestAnswerResult
                                              where T.IsSubmit == true && T.Selected.ToUpper() == xAxisText.Label
                                              orderby T.Finishtime
                                              select T).ToList();
            }
            else
            {
                vm.CurrentTestAnswerResult = (from T in vm.CurrentSingleBoardTestModel.TestAnswerResult
                                              where T.IsSubmit == true && T.Selected.ToUpper().Contains(xAxisText.Label)
                                              orderby T.Finishtime
                                              select T).ToList();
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
            // Pushes the same exercise item and path again, then closes this statistics view
            // through OnCloseNotify.
            HtmlExerciseServer.Instance.PushInteractiveExam(vm.CurrentSingleBoardTestModel.HtmlItem, vm.CurrentSingleBoardTestModel.HtmlPath);
            if (OnCloseNotify != null)
            {
                OnCloseNotify();   //关闭效果统计
            }

        }

        private void btnDetailView_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the student Id; only the list for the selected bar is
            // searched, so an Id outside it opens nothing.
            string Id = (sender as Button).Tag.ToString();
            var result = vm.CurrentTestAnswerResult.FirstOrDefault(x => x.StuInfo.Id == Id);
            if (result != null)
            {
                PreviewImage(result);
            }
        }

        private void PreviewImage(TestAnswerResult result)
        {
            // Any preview window already open in the application is closed first, so only one of
            // this type stays open.
            PreviewImageWindow exist = System.Windows.Application.Current.Windows.OfType<PreviewImageWindow>().FirstOrDefault();
            if (exist != null)
            {
                exist.Close();
            }
            InterCoursewareWindow sIntelligentCoursewareWindow = VisualTreeHelperEx.FindParent<InterCoursewareWindow>(this);

            PreviewImageWindow previewImageWindow = new PreviewImageWindow(result, "Multi");
            // The owner is the window containing the InterCoursewareWindow ancestor found above.
            previewImageWindow.Owner = System.Windows.Window.GetWindow(sIntelligentCoursewareWindow);
            previewImageWindow.Show();
        }

        /// <summary>
        /// 根据最多人数获取Y轴数据
        /// </summary>
        /// <param name="max"></param>
        public void GetMaxYAxis(int max)
        {
            ChartDataSource.yAxis.Clear();
            // The key from BinarySearch over DicYAxis is divided by 5 to choose a layout; every
            // branch adds labels from the top down, so yAxis[0] is the highest value, and sets
            // BackRow to the number of labels it added.
            int key = GlobalMethod.BinarySearch(max, InterCoursewareManage.DicYAxis);

            int rowKey = key / 5;

            switch (rowKey)
            {
                case 1:
                case 2:
                case 3:
                    // Steps of 1: a key of 10 gives rowKey 2, labels 10 down to 1, and 10 rows.
                    for (int i = rowKey * 5; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i });
                        BackRow = rowKey * 5;
                    }
                    break;
                case 4:
                    // rowKey 4 gives 20, 18, ..., 2, which is ten labels in steps of 2, so BackRow
                    // is 10.
                    for (int i = rowKey * 5; i > 0; i -= 2)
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
                case 15:
                    // Steps of 5 with one row per label: rowKey 8 gives 40, 35, ..., 5 in 8 rows.
                    for (int i = rowKey; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i * 5 });
                        BackRow = rowKey;
                    }
                    break;
                case 16:
                    // From 16 up the step is 10 and the top label rises by 10 for every two rowKey
                    // values, e.g. 17 or 18 gives 90 down to 10 in 9 rows.
                    for (int i = 8; i > 0; i--)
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
                default:
                    // Covers rowKey values outside the listed cases the same way as 5 to 15; a
                    // rowKey of 0 or less adds no label and leaves BackRow as it was.
                    for (int i = rowKey; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i * 5 });
                        BackRow = rowKey;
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
            ChartDataSource.Title = "多选题型统计数据";
            ChartDataSource.isShowAxisUnit = false;

            ChartDataSource.series = new List<Series>
            {
                new Series{ DataList = new List<double>(), MarkPoint = new MarkPoint{ MaxValue = 0, MinValue = 0 } }
            };

            // Bar 0 counts submitted answers that, upper-cased, equal RightAnswer as a whole.
            int AnwserCount = vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => x.Selected.ToUpper() == vm.CurrentSingleBoardTestModel.RightAnswer && x.IsSubmit == true).Count();
            ChartDataSource.series[0].DataList.Add(AnwserCount);
            // One count per option letter from DicLetters follows, using Contains so one answer
            // can add to several bars; DataList ends with OptionCount + 1 values.
            for (int i = 0; i < vm.CurrentSingleBoardTestModel.OptionCount; i++)
            {
                AnwserCount = vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => x.IsSubmit == true && x.Selected.ToUpper().Contains(InterCoursewareManage.DicLetters[i])).Count();
                ChartDataSource.series[0].DataList.Add(AnwserCount);
            }

            // MaxValue then sets the y scale through GetMaxYAxis below.
            ChartDataSource.series[0].MarkPoint.MaxValue = ChartDataSource.series[0].DataList.Max();
            ChartDataSource.series[0].MarkPoint.MinValue = ChartDataSource.series[0].DataList.Min();

            //Y轴数据
            ChartDataSource.yAxis = new List<YAxisText>();
            GetMaxYAxis((int)ChartDataSource.series[0].MarkPoint.MaxValue);
            // Every row label gets the same height, the background height split into BackRow
            // parts.
            for (int i = 0; i < ChartDataSource.yAxis.Count; i++)
            {
                ChartDataSource.yAxis[i].Index = i;
                ChartDataSource.yAxis[i].EachHeight = BarChart1.myChartBackground1.ActualHeight / BackRow;
            }

            //X轴数据
            ChartDataSource.xAxis = new List<XAxisText>();
            // The x labels follow DataList order, right answer first and then the letters, so
            // xAxis[i] pairs with DataList[i].
            ChartDataSource.xAxis.Add(new XAxisText { Label = vm.CurrentSingleBoardTestModel.RightAnswer });
            for (int i = 0; i < vm.CurrentSingleBoardTestModel.OptionCount; i++)
            {
                ChartDataSource.xAxis.Add(new XAxisText { Label = InterCoursewareManage.DicLetters[i].ToString() });
            }

            double Data = 0;
            for (int i = 0; i < ChartDataSource.series[0].DataList.Count; i++)
            {
                // i is always below Count here, so Index equals i.
                ChartDataSource.xAxis[i].Index = i % ChartDataSource.series[0].DataList.Count;
                Data = ChartDataSource.series[0].DataList[i];
                ChartDataSource.xAxis[i].Value = Data;

                if (Data != 0 && ChartDataSource.yAxis[0].Value != 0)
                {
                    // Heights are scaled so a count equal to the top y label fills the background,
                    // e.g. background 300, top label 10, count 7 gives 210.
                    ChartDataSource.xAxis[i].RectHeight = BarChart1.myChartBackground1.ActualHeight * Data / ChartDataSource.yAxis[0].Value;
                }
                else
                {
                    // A zero count or zero top label gets a 3-unit stub, so the bar stays visible
                    // and no division by zero happens.
                    ChartDataSource.xAxis[i].RectHeight = 3;
                }
                // Each label carries the total number of bars, OptionCount + 1.
                ChartDataSource.xAxis[i].OptionCount = ChartDataSource.series[0].DataList.Count;

            }
        }


    }
}
