using System;
using System.Collections.Generic;
using System.Linq;
using MireRa.CommonUtils;
using MireRa.DrawingBoard.Core;

namespace MireRa.Modules.FuncMenu
{
    /// <summary>
    /// State of an HTML exercise on a board page.
    /// </summary>
    public enum TestState
    {
        /// <summary>
        /// Not sent (or sent and cancelled).
        /// </summary>
        None,
        /// <summary>
        /// Sent; students are answering.
        /// </summary>
        Testing,
        /// <summary>
        /// Ended; results can be viewed.
        /// </summary>
        EndTest
    }

    /// <summary>
    /// The HTML exercise sent from one board page and the answers of the class.
    /// </summary>
    public class SingleBoardTestModel : NotifyBase
    {
        private TestState currentTestState;
        private string consummTimes;
        private string rightPercent;

        public SingleBoardTestModel()
        {
            TestAnswerResult = new List<TestAnswerResult>();
            GuidForSave = Guid.NewGuid();
        }

        /// <summary>
        /// Id of the board page the exercise belongs to.
        /// </summary>
        public string Id { get; set; }

        public Guid PageGuid { get; set; }

        /// <summary>
        /// Folder name under which the answers of this sending are saved.
        /// </summary>
        public Guid GuidForSave { get; set; }

        public TestState CurrentTestState
        {
            get { return currentTestState; }
            set
            {
                if (currentTestState == value)
                {
                    return;
                }
                currentTestState = value;
                RaisePropertyChanged("CurrentTestState");
            }
        }

        public DesignerItem HtmlItem { get; set; }

        /// <summary>
        /// Index page of the exercise package.
        /// </summary>
        public string HtmlPath { get; set; }

        /// <summary>
        /// Zip of the package as sent to the tablets.
        /// </summary>
        public string HtmlZipPath { get; set; }

        public bool IsMakeByTAuthor { get; set; }

        /// <summary>
        /// Question type (the Tir name of the exercise package).
        /// </summary>
        public string QuestionType { get; set; }

        /// <summary>
        /// Right answer as the package states it.
        /// </summary>
        public string OriginalRightAnswer { get; set; }

        /// <summary>
        /// Right answer as option letters, e.g. "AC".
        /// </summary>
        public string RightAnswer { get; set; }

        public int OptionCount { get; set; }

        public List<TestAnswerResult> TestAnswerResult { get; private set; }

        /// <summary>
        /// Students online when the exercise was sent.
        /// </summary>
        public int OnLineCount { get; set; }

        /// <summary>
        /// Students who have handed in an answer.
        /// </summary>
        public int FinishedCount
        {
            get { return TestAnswerResult.Count(x => x.IsSubmit); }
        }

        public string RightPercent
        {
            get { return rightPercent; }
            set
            {
                if (rightPercent == value)
                {
                    return;
                }
                rightPercent = value;
                RaisePropertyChanged("RightPercent");
            }
        }

        /// <summary>
        /// Time since sending, as "m分s秒".
        /// </summary>
        public string ConsummTimes
        {
            get { return consummTimes; }
            set
            {
                if (consummTimes == value)
                {
                    return;
                }
                consummTimes = value;
                RaisePropertyChanged("ConsummTimes");
            }
        }

        /// <summary>
        /// Tells the views that the answers changed.
        /// </summary>
        public void RaisePropertyChanged()
        {
            RaisePropertyChanged(string.Empty);
        }
    }
}
