/*
 * Holds the current single-board test model, its list of answer results and the x-axis text as
 * bindable state; each setter ignores an equal value, otherwise stores it and raises
 * OnPropertyChanged and then the base Notify with the property's name.
 */
using MireRa.CommonUtils;
using System;
using System.Collections.Generic;

namespace MireRa.Modules.FuncMenu.InnerResultView
{
    public class JudgementTypeControlVM : ObservableObject
    {
        private SingleBoardTestModel currentSingleBoardTestModel;

        public SingleBoardTestModel CurrentSingleBoardTestModel
        {
            get
            {
                return currentSingleBoardTestModel;
            }
            set
            {
                // Object.Equals also handles null on either side, so assigning null twice in a row
                // raises nothing the second time.
                if (Object.Equals(currentSingleBoardTestModel, value)) { return; }
                currentSingleBoardTestModel = value;
                OnPropertyChanged("CurrentSingleBoardTestModel");
                base.Notify("CurrentSingleBoardTestModel");
            }
        }

        /// <summary>
        /// Starts as an empty list rather than null, so it can be enumerated before any result is
        /// assigned.
        /// </summary>
        private List<TestAnswerResult> currentTestAnswerResult = new List<TestAnswerResult>();
        public List<TestAnswerResult> CurrentTestAnswerResult
        {
            get
            {
                return currentTestAnswerResult;
            }
            set
            {
                // List does not override Equals, so this compares references: a new list with the
                // same items still notifies, while editing the held list in place notifies
                // nothing.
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
            get
            {
                return currentXAxisText;
            }
            set
            {
                if (Object.Equals(currentXAxisText, value)) { return; }
                currentXAxisText = value;
                OnPropertyChanged("CurrentXAxisText");
                base.Notify("CurrentXAxisText");
            }
        }
    }
}
