/*
 * Holds three selected values for the right-hand panel of other question types: the chosen
 * question model, its answer list and the chosen X-axis item. Each setter returns early on an
 * equal value. Otherwise it stores the new value and then raises both OnPropertyChanged and Notify
 * with the property name, so listeners on either mechanism read the updated field.
 */
using MireRa.CommonUtils;
using System;
using System.Collections.Generic;


namespace MireRa.Modules.FuncMenu.InnerResultView
{
    /// <summary>
    /// 类说明：其他题型右侧界面视图模型
    /// </summary>
    public class OtherTypeControlVM : ObservableObject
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
                // Static Object.Equals treats two nulls as equal and otherwise uses the model's
                // own Equals, so an equal but distinct model raises no notification.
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
                // List<T> compares by reference, so reassigning the same list after editing its
                // items is ignored; assign a different list to refresh bindings.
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
                if (Object.Equals(currentXAxisText, value))
                {
                    return;
                }
                // The field is stored before notifying because handlers read the new value through
                // the getter.
                currentXAxisText = value;
                OnPropertyChanged("CurrentXAxisText");
                Notify("CurrentXAxisText");
            }
        }

        #endregion

        #region << 构造方法 >>

        /// <summary>
        /// Both model fields start null, while the answer list starts empty.
        /// </summary>
        public OtherTypeControlVM()
        {

        }

        #endregion
    }
}
