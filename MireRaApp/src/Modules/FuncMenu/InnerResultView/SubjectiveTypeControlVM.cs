/*
 * A view model that holds the selected single-board test model, its answer results and X-axis text
 * for binding, and derives an average finish time from the model. Each setter returns early when
 * Object.Equals finds the new value equal to the old one; otherwise it stores the value and raises
 * both OnPropertyChanged and base.Notify with the property name.
 */
using System;
using MireRa.CommonUtils;
using System.Collections.Generic;
using System.Linq;
using System.Windows;


namespace MireRa.Modules.FuncMenu.InnerResultView
{
    public class SubjectiveTypeControlVM : ObservableObject
    {
        private SingleBoardTestModel currentSingleBoardTestModel;
        public SingleBoardTestModel CurrentSingleBoardTestModel
        {
            get { return currentSingleBoardTestModel; }
            set
            {
                // Object.Equals accepts null on either side, so clearing the model or setting null
                // twice does not throw.
                if(Object.Equals(currentSingleBoardTestModel,value))
                {
                    return;
                }
                currentSingleBoardTestModel = value;
                // AverageTimes is computed from this model, so bindings to it must refresh
                // whenever the model changes.
                OnPropertyChanged("AverageTimes");
                OnPropertyChanged("CurrentSingleBoardTestModel");
                base.Notify("CurrentSingleBoardTestModel");
            }
        }

        private List<TestAnswerResult> currentTestAnswerResult = new List<TestAnswerResult>();
        public List<TestAnswerResult> CurrentTestAnswerResult
        {
            get { return currentTestAnswerResult; }
            set
            {
                // List equality is by reference, so a new list with the same items still notifies.
                // A null value is accepted and compared safely.
                if (!Object.Equals(currentTestAnswerResult, value))
                {
                    currentTestAnswerResult = value;
                    OnPropertyChanged("CurrentTestAnswerResult");
                    base.Notify("CurrentTestAnswerResult");
                }
            }
        }

        private XAxisText currentXAxisText;
        public XAxisText CurrentXAxisText
        {
            get { return currentXAxisText; }
            set
            {
                if(Object.Equals(currentXAxisText,value))
                {
                    return;
                }
                currentXAxisText = value;
                OnPropertyChanged("CurrentXAxisText");
                base.Notify("CurrentXAxisText");
            }
        }

        private string averageTimes;
        public string AverageTimes
        {
            get
            {
                // Only submitted results contribute seconds to the total.
                var sumTime=CurrentSingleBoardTestModel
                        .TestAnswerResult
                        .Where(x=>x.IsSubmit)
                        .Sum(x=>x.Finishtime.TotalSeconds);
                // With no finished entries the division is skipped and the placeholder "---" is
                // shown instead.
                if (CurrentSingleBoardTestModel.FinishedCount != 0)
                {
                    // The average is cut to whole seconds by the int cast; for example, submitted
                    // times of 90 s and 151 s with FinishedCount 2 give 120 s, shown as "2分0秒".
                    var ts=new TimeSpan(0, 0, (int)(sumTime / CurrentSingleBoardTestModel.FinishedCount));
                    return string.Format("{0}分{1}秒", ts.Minutes,ts.Seconds);
                }
                else
                {
                    return "---";
                }
         
            }
            set
            {
                if(string.Equals(averageTimes,value))
                {
                    return;
                }
                averageTimes=value;
                OnPropertyChanged("AverageTimes");
                base.Notify("AverageTimes");
            }
        }
    }
}
