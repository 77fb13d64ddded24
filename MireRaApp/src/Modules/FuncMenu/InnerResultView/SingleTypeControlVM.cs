using System;
using System.Collections.Generic;
using System.Windows;
namespace MireRa.Modules.FuncMenu.InnerResultView
{
    /// <summary>
    /// 类说明：单选题型右侧界面视图模型
    /// </summary>
    public class SingleTypeControlVM : System.ObservableObject
    {
        #region << 成员变量 >>

        /// <summary>
        /// 课堂练习页面当前选中的题目的Model
        /// </summary>
        private SingleBoardTestModel currentSingleBoardTestModel;
        /// <summary>
        /// 当前选中的X坐标题目
        /// </summary>
        private XAxisText currentXAxisText;

        #endregion

        #region << 属性 >>

        /// <summary>
        /// 课堂练习页面当前选中的题目的Model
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
                currentSingleBoardTestModel = value;
                OnPropertyChanged("CurrentSingleBoardTestModel");
                Notify("CurrentSingleBoardTestModel");
            }
        }
        /// <summary>
        /// 课堂练习页当前选中的题目的具体答案
        /// </summary>
        private List<TestAnswerResult> currentTestAnswerResult = new List<TestAnswerResult>();
        /// <summary>
        /// 课堂练习页当前选中的题目的具体答案
        /// </summary>
        public List<TestAnswerResult> CurrentTestAnswerResult
        {
            get
            {
                return currentTestAnswerResult;
            }
            set
            {
                // The field starts as an empty list, and the static comparison also accepts null.
                // Only a new list instance counts as a change; edits to the held list
                // raise no notification.
                if (!Object.Equals(currentTestAnswerResult, value))
                {
                    currentTestAnswerResult = value;
                    OnPropertyChanged("CurrentTestAnswerResult");
                    Notify("CurrentTestAnswerResult");
                }
            }
        }

        /// <summary>
        /// 当前选中的X坐标题目
        /// </summary>
        public XAxisText CurrentXAxisText
        {
            get { return currentXAxisText; }
            set 
            {
                // Reselecting the same X axis category, or null while none is selected, returns
                // early, so bound views are not refreshed needlessly.
                if (Object.Equals(currentXAxisText, value))
                {
                    return;
                }
                // Assignment comes before both notifications so handlers see the new category.
                currentXAxisText = value;
                OnPropertyChanged("CurrentXAxisText");
                Notify("CurrentXAxisText");
            }
        }
        #endregion

        #region << 构造方法 >>

        public SingleTypeControlVM()
        {

        }

        #endregion
    }
}
