/*
 * A view model and a template selector for showing one board's test results. The view model holds
 * the current test model, a list of answer results and an x-axis label, and raises change
 * notifications when any of them is replaced. It computes an average finish time from the model's
 * submitted answers. The selector picks an item template for each answer result from its submit,
 * success and active flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using MireRa.CommonUtils;
using Winform = System.Windows.Forms;

namespace MireRa.Modules.FuncMenu.InnerResultView
{
    public class LinkTypeControlVM : ObservableObject
    {
        private SingleBoardTestModel currentSingleBoardTestModel;

        private XAxisText currentXAxisText;

        private string averageTimes;

        public SingleBoardTestModel CurrentSingleBoardTestModel
        {
            get { return currentSingleBoardTestModel; }
            set
            {
                // An equal value returns early, so no notifications are raised. A new model also
                // raises AverageTimes, because that text is computed from the model rather than
                // stored.
                if (Object.Equals(currentSingleBoardTestModel, value)) return;
                currentSingleBoardTestModel = value;
                this.OnPropertyChanged("AverageTimes");
                this.OnPropertyChanged("CurrentSingleBoardTestModel");
                Notify("CurrentSingleBoardTestModel");
            }
        }
        private List<TestAnswerResult> currentTestAnswerResult = new List<TestAnswerResult>();
        public List<TestAnswerResult> CurrentTestAnswerResult
        {
            get { return currentTestAnswerResult; }
            set
            {
                if (Object.Equals(currentTestAnswerResult, value))
                {
                    return;
                }
                currentTestAnswerResult = value;
                this.OnPropertyChanged("CurrentTestAnswerResult");
                Notify("CurrentTestAnswerResult");
            }
        }

        public XAxisText CurrentXAxisText
        {
            get { return currentXAxisText; }
            set
            {
                if (Object.Equals(currentXAxisText, value)) return;
                currentXAxisText = value;
                this.OnPropertyChanged("CurrentXAxisText");
                Notify("CurrentXAxisText");
            }
        }

        public string AverageTimes
        {
            get
            {
                // Only submitted results count toward the total, summed in fractional seconds.
                var allSeconds = CurrentSingleBoardTestModel.TestAnswerResult.Where(x => x.IsSubmit).Sum(x => x.Finishtime.TotalSeconds);
                if (CurrentSingleBoardTestModel.FinishedCount != 0)
                {
                    // The total is divided by FinishedCount, and the int cast drops any fractional
                    // second. For example, 150 seconds over 2 finished gives 75 seconds, shown as
                    // "1分15秒". Only the Minutes and Seconds parts are formatted, so whole hours do
                    // not appear.
                    var average = new TimeSpan(0, 0, (int)(allSeconds / CurrentSingleBoardTestModel.FinishedCount));
                    return string.Format("{0}分{1}秒", average.Minutes, average.Seconds);
                }
                // This placeholder is returned when nothing is finished, which also avoids
                // dividing by zero.
                return "---";
            }
            set
            {
                if (string.Equals(averageTimes, value, StringComparison.Ordinal)) return;
                averageTimes = value;
                OnPropertyChanged("AverageTimes");
                Notify("AverageTimes");
            }

        }
    }

    public class SelectIndexSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(Object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;

            if (element != null && item != null && item is TestAnswerResult)
            {
                TestAnswerResult student = item as TestAnswerResult;
                // The branches are checked in order: submitted and successful, then submitted and
                // failed, then unsubmitted but active.
                if (student.IsSuccess && student.IsSubmit)
                {
                    var resource = element.TryFindResource("WorkComplexTemplate0");
                    if (resource != null) return resource as DataTemplate;
                }
                else if (!student.IsSuccess && student.IsSubmit)
                {
                    var resource = element.TryFindResource("WorkComplexTemplate1");
                    if (resource != null) return resource as DataTemplate;
                }
                else if (!student.IsSubmit && student.IsActive)
                {
                    var resource = element.TryFindResource("WorkComplexTemplate2");
                    if (resource != null) return resource as DataTemplate;
                }
            }
            // Null is returned when the item is not a TestAnswerResult, no branch matches, or the
            // named resource is not found.
            return null;
        }
    }
}
