/*
 * Picks the Answered or Unanswered DataTemplate from the container's resources according to the
 * IQuestionDetailStudent item's IsAnswered flag.
 */
using MireRa.Models.Homework;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Modules.Homework.Controls
{
    /// <summary>
    /// 学生托盘的模板选择器
    /// </summary>
    internal sealed class StudentTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// 学生托盘的模板选择器
        /// </summary>
        public StudentTemplateSelector()
        {
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // TryFindResource returns null for a missing key, so no template is applied instead of
            // throwing; the cast throws for an item that is not an IQuestionDetailStudent.
            return (DataTemplate)((FrameworkElement)container).TryFindResource(((IQuestionDetailStudent)item).IsAnswered ? "Answered" : "Unanswered");
        }
    }
}
