/*
 * Shows a bar chart of how many submitted answers to the current board's test fall into each of
 * six score bands, and lists the submitted results for the band selected on the chart. The
 * constructor loads the board's test data into the view model. On Loaded, InitData builds the
 * chart model: the per-band counts, a y-axis scale from GetMaxYAxis, and the bar heights. The
 * chart is then bound to that model and the band with the most answers is preselected. Selecting a
 * bar refilters the results, and the buttons close the view, push the exercise again, or preview
 * one student's answer.
 */
using MireRa.CommonUtils;
using MireRa.Controls;
using MireRa.Core;
using MireRa.DrawingBoard;
using MireRa.DrawingBoard.Core;
using PageManager = MireRa.DrawingBoard.Core.PageManager;
using MireRa.DrawingBoard.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MireRa.Modules.FuncMenu.InnerResultView
{
    /// <summary>
    /// TAuthorTypeControl.xaml 的交互逻辑
    /// </summary>
    public partial class TAuthorTypeControl : UserControl
    {
        /// <summary>
        /// Raised by the close button and after the exercise is pushed again, so the host can take
        /// this control down.
        /// </summary>
        public Action OnCloseNotify;
        private TAuthorTypeControlVM vm;
        public BarChartDataModel ChartDataSource;
        /// <summary>
        /// Number of rows the y axis is drawn with; GetMaxYAxis sets it to the number of labels it
        /// adds, and InitData divides the chart height by it.
        /// </summary>
        private int BackRow = 5;
        public TAuthorTypeControl()
        {
            InitializeComponent();
            vm = new TAuthorTypeControlVM();
            // The test data is looked up by the page guid of the board current at construction
            // time, so the control reflects that board only.
            var model = InterCoursewareManage.Instance.GetBoardTestData(PageManager.Course.Instance.CurrentBoard.PageGuid);
            vm.CurrentSingleBoardTestModel = model;
            this.DataContext = vm;
            this.Loaded += TAuthorTypeControl_Loaded;

        }

        /// <summary>
        /// InitData runs here rather than in the constructor because it reads the chart
        /// background's ActualHeight, which is only measured once the control is laid out.
        /// </summary>
        private void TAuthorTypeControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitData();
            BarChart1.myChartBackground1.DataContext = ChartDataSource;
            BarChart1.myDataChart1.DataContext = ChartDataSource;
            BarChart1.OnSelectItemNotify += BarChart1_OnSelectItemNotify;

            // DataList and xAxis both have six entries and each xAxis Value is copied from
            // DataList, so a match for the maximum always exists; on ties the lowest score band
            // wins, e.g. counts {2,5,5,0,1,0} pick "60-69".
            var FirstItemData = ChartDataSource.xAxis.FirstOrDefault(x => x.Value == ChartDataSource.series[0].DataList.Max());
            // A maximum of zero means no submitted answers at all, so nothing is selected and a
            // "---" placeholder with no result list is shown.
            if (FirstItemData.Value != 0)
            {
                BarChart1.myDataChart1.SelectedIndex = FirstItemData.Index;
                vm.CurrentXAxisText = FirstItemData;
                vm.CurrentTestAnswerResult = vm.CurrentSingleBoardTestModel.TestAnswerResult.Where(x => x.IsSubmit && x.Level == FirstItemData.Level).OrderByDescending(x => x.RightRate).ToList();
            }
            else
            {
                vm.CurrentXAxisText = new XAxisText() { Label = "---" };
                vm.CurrentTestAnswerResult = null;
            }
        }



        private void BarChart1_OnSelectItemNotify(XAxisText xAxisText)
        {
            if (xAxisText == null) return;
            vm.CurrentXAxisText = xAxisText;
            // Only submitted answers of the chosen level are listed, best right rate first.
            vm.CurrentTestAnswerResult = vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => x.Level == xAxisText.Level && x.IsSubmit).OrderByDescending(x => x.RightRate).ToList();
        }



        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            OnCloseNotify?.Invoke();
        }

        private void ExciseAgainBtn_Click(object sender, RoutedEventArgs e)
        {
            // Sends the same HTML item and path out again, then closes this result view.
            HtmlExerciseServer.Instance.PushInteractiveExam(vm.CurrentSingleBoardTestModel.HtmlItem,vm.CurrentSingleBoardTestModel.HtmlPath);
            OnCloseNotify?.Invoke();
        }


        private void btnDetailView_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries a student Id, which is matched against the results
            // currently listed, not the whole test.
            var Id = (sender as Button).Tag.ToString();
            var result = vm.CurrentTestAnswerResult.FirstOrDefault(x => x.StuInfo.Id == Id);
            if (result != null)
            {
                PreviewImage(result);
            }
        }



        private void PreviewImage(TestAnswerResult result)
        {
            // Any preview window already open is closed first, so at most one preview of this kind
            // is shown at a time.
            var preWindow = Application.Current.Windows.OfType<PreviewImageWindow>().FirstOrDefault();
            if (preWindow != null)
            {
                preWindow.Close();
            }
            InterCoursewareWindow authorWindow = VisualTreeHelperEx.FindParent<InterCoursewareWindow>(this);
            preWindow = new PreviewImageWindow(result, "TAuthor");
            // The preview is owned by the window that contains the enclosing
            // InterCoursewareWindow.
            preWindow.Owner = Window.GetWindow(authorWindow);
            preWindow.Show();
        }


        /// <summary>
        /// Rebuilds yAxis from the highest band count, with labels added from the top value down so
        /// yAxis[0] is the largest, and sets BackRow to the number of labels added.
        /// </summary>
        public void GetMaxYAxis(int max)
        {
            ChartDataSource.yAxis.Clear();

            // k selects the scale; the cases below map it to labels, e.g. k=2 gives 10..1 in steps
            // of 1, k=4 gives 20,18,...,2, and k=7 gives 35,30,...,5.
            int k = GlobalMethod.BinarySearch(max, InterCoursewareManage.DicYAxis) / 5;
            switch (k)
            {
                case 1:
                case 2:
                case 3:
                    for (int j = k * 5; j > 0; j--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText() { Value = j });
                        BackRow = k * 5;
                    }
                    break;
                // Ten labels stepping by two from 20, hence BackRow 10.
                case 4:
                    for (int j = k * 5; j > 0; j -= 2)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText() { Value = j });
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
                    // k labels that are multiples of five, from 5k down to 5.
                    for (int j = k; j > 0; j--)
                    {

                        ChartDataSource.yAxis.Add(new YAxisText() { Value = j * 5 });
                        BackRow = k;
                    }
                    break;
                // From here the scale steps by 10; for k 16 to 24 the top label is 80, 90, 100,
                // 110 or 120 with one row per label.
                case 16:
                    for (int j = 8; j > 0; j--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText() { Value = j * 10 });
                        BackRow = 8;
                    }
                    break;
                case 17:
                case 18:
                    for (int j = 9; j > 0; j--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText() { Value = j * 10 });
                        BackRow = 9;
                    }
                    break;
                case 19:
                case 20:
                    for (int j = 10; j > 0; j--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText() { Value = j * 10 });
                        BackRow = 10;
                    }
                    break;
                case 21:
                case 22:
                    for (int j = 11; j > 0; j--)
                    {

                        ChartDataSource.yAxis.Add(new YAxisText() { Value = j * 10 });
                        BackRow = 11;
                    }
                    break;
                case 23:
                case 24:
                    for (int j = 12; j > 0; j--)
                    {

                        ChartDataSource.yAxis.Add(new YAxisText() { Value = j * 10 });
                        BackRow = 12;
                    }
                    break;
                // Same rule as cases 5 to 15; when k is zero or less no label is added and BackRow
                // keeps its earlier value.
                default:
                    for (int j = k; j > 0; j--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText() { Value = j * 5 });
                        BackRow = k;
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds a new chart model each call; the series order F, E, D, C, B, A matches the x
        /// labels "0-59" through "100".
        /// </summary>
        public void InitData()
        {
            ChartDataSource = new BarChartDataModel();
            ChartDataSource.Title = "TAuthor制作课件数据";
            ChartDataSource.isShowAxisUnit = true;

            //比分数据源
            ChartDataSource.series = new List<Series>() {
                    new Series{ DataList =new List<double>(){ vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x=>x.Level == ScoreLevel.F && x.IsSubmit).Count(), vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x=>x.Level == ScoreLevel.E && x.IsSubmit).Count(), vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x=>x.Level == ScoreLevel.D && x.IsSubmit).Count(), vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x=>x.Level == ScoreLevel.C && x.IsSubmit).Count(), vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x=>x.Level == ScoreLevel.B && x.IsSubmit).Count(),vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x=>x.Level == ScoreLevel.A && x.IsSubmit).Count() } , MarkPoint= new MarkPoint{MaxValue =0,MinValue=0}}
                };
            // MaxValue is later cast to int to choose the y-axis scale.
            ChartDataSource.series[0].MarkPoint.MaxValue = ChartDataSource.series[0].DataList.Max();
            ChartDataSource.series[0].MarkPoint.MinValue = ChartDataSource.series[0].DataList.Min();
            ChartDataSource.yAxis = new List<YAxisText>();
            GetMaxYAxis((int)ChartDataSource.series[0].MarkPoint.MaxValue);

            for (int i = 0; i < ChartDataSource.yAxis.Count; i++)
            {
                ChartDataSource.yAxis[i].Index = i;
                // Each row gets an equal share of the measured chart height, e.g. 300 high with
                // BackRow 10 gives 30 per row.
                ChartDataSource.yAxis[i].EachHeight = BarChart1.myChartBackground1.ActualHeight / BackRow;
            }
            ChartDataSource.xAxis = new List<XAxisText>(){new XAxisText(){ Label="0-59"},new XAxisText(){ Label="60-69"},new XAxisText(){ Label="70-79"},new XAxisText(){ Label="80-89"},new XAxisText(){ Label="90-99"},new XAxisText(){ Label="100"}};
            double Value = 0;
            for (int i = 0; i < ChartDataSource.series[0].DataList.Count; i++)
            {
                // With six labels and six counts, i % 6 is just i.
                ChartDataSource.xAxis[i].Index = i % 6;
                Value = ChartDataSource.series[0].DataList[i];
                ChartDataSource.xAxis[i].Value = Value;
                if (Value != 0 && ChartDataSource.yAxis[0].Value != 0)
                {
                    // Bar height is scaled against the top y label, e.g. height 300, top label 10
                    // and count 4 give 120.
                    ChartDataSource.xAxis[i].RectHeight = BarChart1.myChartBackground1.ActualHeight * Value / ChartDataSource.yAxis[0].Value;
                }
                else
                {
                    // Bands with no answers, or a top label of zero, get a fixed height of 3
                    // instead of a computed one.
                    ChartDataSource.xAxis[i].RectHeight = 3;
                }
            }

        }


    }
}
