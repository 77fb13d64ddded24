/*
 * Holds whichever user control is shown as the current answering stage, and raises change notices
 * only when a different control instance is set.
 */
using System;
using MireRa.CommonUtils;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Modules.InterVote
{
    public class StudentAnswerViewModel : ObservableObject
    {
        private UserControl _answerContent;

        public UserControl AnswerContent
        {
            get { return _answerContent; }
            set
            {
                if (value != _answerContent)
                {
                    _answerContent = value;
                    this.OnPropertyChanged("AnswerContent");
                    this.Notify("AnswerContent");
                }
            }
        }
    }
}
