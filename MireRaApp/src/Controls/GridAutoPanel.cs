/*
 * Lays out visible children in pages of eight, four across the top half and four across the bottom
 * half of a PageWidth by PageHeight page, with pages placed side by side. Measure computes and
 * reports the page count and total width; arrange places each child and returns the same width.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Controls
{
    public class GridAutoPanel : Panel
    {
        public int PageWidth { get; set; }

        public int PageHeight { get; set; }

        public int PageCount { get; private set; }

        public event Action<int> PageCountChanged;

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // Each slot is a quarter of the page wide and half its height; integer division drops
            // remainders, so 1000 by 601 gives 250 by 300.
            int itemWidth = PageWidth / 4;
            int itemHeight = PageHeight / 2;

            int basePageWdith = PageWidth;
            int count = InternalChildren.OfType<UIElement>().Count(r => r.Visibility != Visibility.Collapsed);

            // Rounds up to whole pages: 9 visible children give (7 + 9) / 8 = 2 pages; none give
            // 0.
            int countPageWidth = basePageWdith * ((7 + count) / 8);

            Rect rect1 = new Rect(0, 0, itemWidth, itemHeight);
            Rect rect2 = new Rect(0, PageHeight / 2, itemWidth, itemHeight);

            double w1 = rect1.Width;
            double w2 = rect2.Width;
            int index = 0;
            foreach (UIElement item in InternalChildren)
            {
                if (item.Visibility != Visibility.Collapsed)
                {
                    if (index % 8 < 4)
                    {
                        // Both row rectangles keep moving right across pages, so child 8 lands at
                        // x = 4 slot widths, the first top slot of page two.
                        item.Arrange(rect1);

                        rect1.X += w1;
                    }
                    else
                    {
                        item.Arrange(rect2);

                        rect2.X += w2;
                    }

                    index++;
                }
            }

            return new Size(countPageWidth, PageHeight);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (PageWidth == 0 || PageHeight == 0)
            {
                throw new ArgumentException("未设置PageWidth或PageHeight");
            }

            int basePageWdith = PageWidth;
            int count = InternalChildren.OfType<UIElement>().Count(r => r.Visibility != Visibility.Collapsed);

            PageCount = (7 + count) / 8;

            // Raised on every measure pass, even when the count has not changed.
            if (PageCountChanged != null)
            {
                PageCountChanged(PageCount);
            }

            return new Size(basePageWdith * (PageCount), PageHeight);
        }
    }
}
