using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MireRa.Modules.GuidePages
{
    /// <summary>
    /// Pager of the guide window: the elements added are shown a page at a time, and ChangePage turns
    /// one page forward or back (no further than the first or last page).
    /// </summary>
    public class TPageControl : ContentControl
    {
        private readonly List<UIElement> pages = new List<UIElement>();
        private int index;

        /// <summary>
        /// Adds the elements as pages, perPage of them side by side on each page.
        /// </summary>
        public void AddPage<T>(IList<T> elements, int perPage) where T : UIElement
        {
            for (int i = 0; i < elements.Count; i += perPage)
            {
                var page = new UniformGrid { Rows = 1 };
                foreach (var element in elements.Skip(i).Take(perPage))
                {
                    page.Children.Add(element);
                }
                pages.Add(page);
            }
        }

        public void ShowFirst()
        {
            ShowPage(0);
        }

        /// <summary>
        /// Turns to the next page (true) or the previous one (false).
        /// </summary>
        public void ChangePage(bool next)
        {
            ShowPage(next ? index + 1 : index - 1);
        }

        private void ShowPage(int i)
        {
            if (i < 0 || i >= pages.Count) return;
            index = i;
            Content = pages[i];
        }
    }
}
