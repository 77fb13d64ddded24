/*
 * Shows a bar chart of a subjective question's answers for the current board page, with one bar
 * for submitted answers and one for active students who have not submitted, plus a list of the
 * students in the selected bar. The constructor loads the page's test data into the view model.
 * The Loaded handler builds the chart model through InitData, which calls GetMaxYAxis to size the
 * y axis, and then preselects the taller bar. Bar selection, detail buttons and the two action
 * buttons then read and replace the view model's current student list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MireRa.Core;
using MireRa.CommonUtils.Logger;
using MireRa.DrawingBoard.Core;
using PageManager = MireRa.DrawingBoard.Core.PageManager;

namespace MireRa.Modules.FuncMenu.InnerResultView
{
    /// <summary>
    /// SubjectiveTypeControl.xaml 的交互逻辑
    /// </summary>
    public partial class SubjectiveTypeControl : UserControl
    {
        /// <summary>
        /// Invoked by the close and exercise-again buttons, and only when something has subscribed.
        /// </summary>
        public Action OnCloseNotify;
        SubjectiveTypeControlVM vm;
        public BarChartDataModel ChartDataSource;
        /// <summary>
        /// Row count of the y axis, written by GetMaxYAxis and used to split the chart height into
        /// rows. Starts at 5 and keeps its last value when GetMaxYAxis adds no rows.
        /// </summary>
        int BackRow = 5;
        public SubjectiveTypeControl()
        {
            InitializeComponent();
            vm = new SubjectiveTypeControlVM();
            // Test data is looked up by the PageGuid of the board current at construction time, so
            // the control reflects that page only.
            var chartdata = InterCoursewareManage.Instance.GetBoardTestData(PageManager.Course.Instance.CurrentBoard.PageGuid);
            vm.CurrentSingleBoardTestModel = chartdata;
            this.DataContext = vm;
            this.Loaded += LinkTypeControl_Loaded;
        }



        /// <summary>
        /// Builds the chart here rather than in the constructor because the chart background's
        /// ActualHeight is only measured once layout has run. In the constructor it would still be
        /// 0 and every height would come out as 0.
        /// </summary>
        void LinkTypeControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitData();
            BarChart1.DataContext = ChartDataSource;
            BarChart1.OnSelectItemNotify += barChart1_OnSelectItemNotify;
            // Picks the bar whose count equals the larger of the two counts, and the first one on
            // a tie. For example, 7 submitted and 3 pending selects index 0, "已完成".
            var item = ChartDataSource.xAxis.FirstOrDefault(x => x.Value == ChartDataSource.series[0].DataList.Max());

            if (item.Value != 0)
            {
                BarChart1.myDataChart1.SelectedIndex = item.Index;
                vm.CurrentXAxisText = item;
                {
                    if (item.Label == "已完成")
                        vm.CurrentTestAnswerResult = vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => x.IsSubmit).OrderBy(x => x.Finishtime).ToList();
                    else
                        vm.CurrentTestAnswerResult = vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => !x.IsSubmit && x.IsActive).OrderBy(x => x.IsActive).ToList();
                }
            }
            else
            {
                // Both counts are zero, so nothing is selected and a "---" placeholder replaces
                // the label.
                vm.CurrentXAxisText = new XAxisText { Label = "---" };
                vm.CurrentTestAnswerResult = null;
            }
        }

        void barChart1_OnSelectItemNotify(XAxisText xAxisText)
        {
            if (xAxisText == null)
                return;
            vm.CurrentXAxisText = xAxisText;
            // "已完成" lists submitted answers ordered by finish time. Any other label lists students
            // who are active but have not submitted.
            if (xAxisText.Label == "已完成")
                vm.CurrentTestAnswerResult = vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => x.IsSubmit).OrderBy(x => x.Finishtime).ToList();
            else
                vm.CurrentTestAnswerResult = vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x => !x.IsSubmit && x.IsActive).OrderBy(x => x.IsActive).ToList();

        }

        void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (OnCloseNotify != null)
                OnCloseNotify();
        }

        void ExciseAgainBtn_Click(object sender, RoutedEventArgs e)
        {
            // Sends the current test's HtmlItem and HtmlPath to HtmlExerciseServer to run the
            // exercise again, then asks the owner to close this control.
            HtmlExerciseServer.Instance.PushInteractiveExam(vm.CurrentSingleBoardTestModel.HtmlItem, vm.CurrentSingleBoardTestModel.HtmlPath);
            if (OnCloseNotify != null)
                OnCloseNotify();
        }

        private void btnDetailView_Click(object sender, RoutedEventArgs e)
        {
            // Each detail button carries the student's Id in its Tag. It is matched only against
            // the students in the currently shown list, and nothing happens if there is no match.
            var Id = (sender as Button).Tag.ToString();
            var currentdata = vm.CurrentTestAnswerResult.FirstOrDefault(x => x.StuInfo.Id == Id);
            if (currentdata != null)
            {
                PreviewImage(currentdata);
            }
        }
        private void PreviewImage(TestAnswerResult result)
        {
            // Closes any PreviewImageWindow already open in the application, so this method leaves
            // only one preview open.
            var dataTransferWindow = Application.Current.Windows.OfType<PreviewImageWindow>().FirstOrDefault();
            if (dataTransferWindow != null)
            {
                dataTransferWindow.Close();
            }
            var window = MireRa.CommonUtils.VisualTreeHelperEx.FindParent<InterCoursewareWindow>(this);
            dataTransferWindow = new PreviewImageWindow(result,"Subjective");
            // The owner is the window hosting the nearest InterCoursewareWindow ancestor, which
            // ties the preview to that window.
            dataTransferWindow.Owner = Window.GetWindow(window);
            dataTransferWindow.Show();
        }

        public void GetMaxYAxis(int max)
        {
            ChartDataSource.yAxis.Clear();
            int result;
            // The step is the value GlobalMethod.BinarySearch returns for max over
            // InterCoursewareManage.DicYAxis, integer-divided by 5. Each case lists y values from
            // the top down, and BackRow ends equal to the number of rows added.
            result = GlobalMethod.BinarySearch(max, InterCoursewareManage.DicYAxis) / 5;

            switch (result)
            {
                case 1:
                case 2:
                case 3:
                    // Steps of 1. For example, a lookup of 15 gives a result of 3, so the values
                    // run 15 down to 1 and BackRow is 15.
                    for (int i = result * 5; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i });
                        BackRow = result * 5;
                    }
                    break;
                case 4:
                    // A lookup of 20 gives 20, 18, …, 2, which is 10 rows, matching BackRow 10.
                    for (int i = result * 5; i > 0; i -= 2)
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
                    // Steps of 5. For example, a result of 10 gives 50, 45, …, 5 and BackRow 10.
                    for (int i = result; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i * 5 });
                        BackRow = result;
                    }

                    break;
                // From here on the axis switches to steps of 10, which caps the rows at 8 to 12.
                // For example, 16 gives 80 down to 10.
                case 16:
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
                    // Steps of 5 for results above 24. For a result of 0 or less the loop adds
                    // nothing.
                    for (int i = result; i > 0; i--)
                    {
                        ChartDataSource.yAxis.Add(new YAxisText { Value = i * 5 });
                        BackRow = result;
                    }
                    break;
            }
        }

        public void InitData()
        {
            this.ChartDataSource = new BarChartDataModel();
            this.ChartDataSource.Title = "主观题型统计数据";
            ChartDataSource.isShowAxisUnit = false;
            this.ChartDataSource.series = new List<Series>(){  new Series{   
                 // DataList holds two counts: index 0 is submitted answers, and index 1 is active
                 // students who have not submitted. Their order matches the two xAxis labels built
                 // below.
                 DataList= new  List<double>{vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x=> x.IsSubmit).Count, vm.CurrentSingleBoardTestModel.TestAnswerResult.FindAll(x=>!x.IsSubmit && x.IsActive).Count}, 
                 MarkPoint=new MarkPoint{ MaxValue=0, MinValue=0 }  
            } };

            ChartDataSource.series[0].MarkPoint.MaxValue = ChartDataSource.series[0].DataList.Max();
            ChartDataSource.series[0].MarkPoint.MinValue = ChartDataSource.series[0].DataList.Min();
            // GetMaxYAxis clears this list, so it has to exist before that call.
            ChartDataSource.yAxis = new List<YAxisText>();

            GetMaxYAxis((int)ChartDataSource.series[0].MarkPoint.MaxValue);

            for (int i = 0; i < ChartDataSource.yAxis.Count; i++)
            {
                ChartDataSource.yAxis[i].Index = i;
                // Every row gets an equal share of the chart height. For example, 300 pixels over
                // BackRow 15 gives 20 pixels per row.
                ChartDataSource.yAxis[i].EachHeight = BarChart1.myChartBackground1.ActualHeight / BackRow;
            }

            ChartDataSource.xAxis = new List<XAxisText> { new XAxisText { Label = "已完成" }, new XAxisText { Label = "未提交" } };
            double height = 0;
            for (int i = 0; i < ChartDataSource.series[0].DataList.Count; i++)
            {
                ChartDataSource.xAxis[i].Index = i % ChartDataSource.series[0].DataList.Count;
                height = ChartDataSource.series[0].DataList[i];
                ChartDataSource.xAxis[i].Value = height;
                // Bars are scaled against yAxis[0], the top value, because the axis is filled in
                // descending order. For example, a count of 6 with a top value of 15 on a
                // 300-pixel chart gives 120. A zero count or a zero top value falls back to a
                // 3-pixel bar.
                if (height != 0 && ChartDataSource.yAxis[0].Value != 0)
                    ChartDataSource.xAxis[i].RectHeight = BarChart1.myChartBackground1.ActualHeight * height / ChartDataSource.yAxis[0].Value;
                else
                    ChartDataSource.xAxis[i].RectHeight = 3;
                ChartDataSource.xAxis[i].OptionCount = ChartDataSource.series[0].DataList.Count;
            }
        }
    }
}
