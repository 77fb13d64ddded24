/*
 * Holds the test results a view currently shows: a single-board test model, a list of answer
 * results used when grouping, and x-axis text. Each setter ignores a value that Object.Equals
 * finds equal to the stored one; otherwise it stores the value and calls OnPropertyChanged and
 * then Notify with the property's name.
 */
using MireRa.CommonUtils;
using System;
using System.Collections.Generic;

namespace MireRa.Modules.FuncMenu.InnerResultView
{
    /// <summary>
    /// 多种类型的控件 视图模型
    /// </summary>
    public class MultiTypeControlVM : ObservableObject
    {
        private SingleBoardTestModel currentSingleBoardTestModel;
        /// <summary>
        /// Starts as an empty list, not null, so readers can enumerate it before any set; the other
        /// two fields start null.
        /// </summary>
        private List<TestAnswerResult> currentTestAnswerResult = new List<TestAnswerResult>();
        private XAxisText currentXAxisText;

        /// <summary>
        /// 当前的测试结果
        /// </summary>
        public SingleBoardTestModel CurrentSingleBoardTestModel
        {
            get { return currentSingleBoardTestModel; }
            set
            {
                if (Object.Equals(currentSingleBoardTestModel, value))
                {
                    return;
                }
                this.currentSingleBoardTestModel = value;
                OnPropertyChanged("CurrentSingleBoardTestModel");
                Notify("CurrentSingleBoardTestModel");
            }
        }

        /// <summary>
        /// 当前的测试结果
        /// 分组时使用
        /// </summary>
        public List<TestAnswerResult> CurrentTestAnswerResult
        {
            get { return currentTestAnswerResult; }
            set
            {
                // List<T> does not override Equals, so this compares references: changing items in
                // the same list and assigning it back raises no notification.
                if (!Object.Equals(this.currentTestAnswerResult, value))
                {
                    this.currentTestAnswerResult = value;
                    OnPropertyChanged("CurrentTestAnswerResult");
                    Notify("CurrentTestAnswerResult");
                }
            }
        }

        /// <summary>
        /// X轴名称列表
        /// </summary>
        public XAxisText CurrentXAxisText
        {
            get { return currentXAxisText; }
            set
            {
                if (Object.Equals(currentXAxisText, value))
                {
                    return;
                }
                this.currentXAxisText = value;
                OnPropertyChanged("CurrentXAxisText");
                Notify("CurrentXAxisText");
            }
        }
    }
}
