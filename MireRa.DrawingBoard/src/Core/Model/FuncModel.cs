using System;
using System.Windows.Input;

namespace MireRa.DrawingBoard.Core.Model
{
    /// <summary>
    /// One button of an item's function menu. Kind picks the template family (0 normal, 1 copy
    /// toggle, 2 with a sub menu in SubContent), Flag the position variant and Tag the HTML-menu
    /// layout (FuncMenuTemplateSelector, FuncHtmlMenuTemplateSelector).
    /// </summary>
    public class FuncModel : ObservableObject
    {
        private bool _isChecked;

        public int Kind { get; set; }

        public int Flag { get; set; }

        public int Tag { get; set; }

        public string Title { get; set; }

        public string ImagePath { get; set; }

        public ICommand FuncCommand { get; set; }

        /// <summary>
        /// Sub menu shown for Kind 2 (stroke or fill menu).
        /// </summary>
        public object SubContent { get; set; }

        /// <summary>
        /// Pressed state of a toggle button (copy).
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked == value) return;
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
    }

    /// <summary>
    /// One entry of a sub menu; SubFlag gives its position (0 middle, 1 first, 2 last, 3 only).
    /// </summary>
    public class SubModel : ObservableObject
    {
        public int SubFlag { get; set; }
    }

    /// <summary>
    /// One entry of the course overview (Course.NodeList).
    /// </summary>
    public class Node : ObservableObject
    {
    }
}
