/*
 * Sets up the pre-answer screen with its own BeforeAnswerViewModel and resets the question setup
 * each time it loads. Also holds the converter that maps a QuestionTypes value to a bool by the
 * number given as parameter.
 */
using MireRa.Common;
using MireRa.CommonUtils;
using MireRa.DrawingBoard.Core;
using Microsoft.Expression.Drawing.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelraTro.MireRa.Communication.Data.Command;

namespace MireRa.Modules.InterVote
{
    public partial class BeforeAnswerView : UserControl
    {

        private BeforeAnswerViewModel vm;

        public BeforeAnswerView()
        {
            InitializeComponent();

            vm = new BeforeAnswerViewModel();
            this.DataContext = vm;

            this.Loaded += new RoutedEventHandler(BeforeAnswerView_Loaded);
        }

        void BeforeAnswerView_Loaded(object sender, RoutedEventArgs e)
        {
            // Each Loaded resets the setup to lettered multiple choice with 4 options, and the
            // setters push these values to StudentAnswerManage.
            vm.CurrentQuesType = QuestionTypes.MultipleChoiceByLetter;
            vm.CurrentQuesOptionNum = 4;
        }
    }

    /// <summary>
    /// 把QuestionTypes 通过 tag 转换为 bool
    /// </summary>
    public class QuesTypeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter is parsed as the enum's int value, so "1" gives true only when the
            // value's int is 1; ConvertBack returns null for false.
            return ((int)((QuestionTypes)value) == int.Parse(parameter.ToString()));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(bool)value)
            {
                return null;
            }

            return (QuestionTypes)int.Parse(parameter.ToString());
        }
    }
}
