/*
 * Holds the view state for a test result view: the current single-board test model, its list of
 * answer results and the x-axis text. Each property raises OnPropertyChanged and Notify only when
 * it is assigned a value that Equals does not match with the current one.
 */
using MireRa.CommonUtils;
using MireRa.DrawingBoard;
using MireRa.Modules.FuncMenu.InnerResultView;
using MireRa.Transports;
using NamedPipeWrapper;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ELBEBEX.Device.Pen;

namespace MireRa.Modules.FuncMenu.InnerResultView
{
    public class TAuthorTypeControlVM : ObservableObject
    {
        private SingleBoardTestModel currentSingleBoardTestModel;
        /// <summary>
        /// Starts as an empty list.
        /// </summary>
        private List<TestAnswerResult> currentTestAnswerResult = new List<TestAnswerResult>();
        private XAxisText currentXAxisText;

        public SingleBoardTestModel CurrentSingleBoardTestModel
        {
            get => currentSingleBoardTestModel;
            set
            {
                // Equals uses the type's own equality, so assigning a value equal to the current
                // one raises nothing.
                if (Equals(currentSingleBoardTestModel, value))
                {
                    return;
                }

                currentSingleBoardTestModel = value;
                OnPropertyChanged("CurrentSingleBoardTestModel");
                Notify("CurrentSingleBoardTestModel");
            }
        }

        /// <summary>
        /// Notifications fire only when the whole list is replaced. Adding to or removing from the
        /// existing List raises nothing, since List&lt;T&gt; reports no changes of its own.
        /// Assigning null is accepted and notified like any other change.
        /// </summary>
        public List<TestAnswerResult> CurrentTestAnswerResult
        {
            get => currentTestAnswerResult;
            set
            {
                if (!Equals(currentTestAnswerResult, value))
                {
                    currentTestAnswerResult = value;
                    OnPropertyChanged("CurrentTestAnswerResult");
                    Notify("CurrentTestAnswerResult");
                }
            }
        }

        public XAxisText CurrentXAxisText
        {
            get => currentXAxisText;
            set
            {
                if (Equals(currentXAxisText, value))
                {
                    return;
                }

                currentXAxisText = value;
                OnPropertyChanged("CurrentXAxisText");
                Notify("CurrentXAxisText");
            }
        }
    }
}
