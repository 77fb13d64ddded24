using System.Collections.Generic;
using System.Windows.Ink;

namespace MireRa.Ink
{
    /// <summary>
    /// Undo and redo units and the strokes of each page, kept per page name. GetPage makes a page the current one;
    /// Append(unit), Pop and Append() work on the current page's lists.
    /// </summary>
    public class StrokeManager
    {
        /// <summary>
        /// One page: its strokes as last stored, and its undo and redo units (the newest last).
        /// </summary>
        public class PageUnit
        {
            public StrokeCollection CurrentStrokes { get; } = new StrokeCollection();

            public List<StrokeUnit> UndoList { get; } = new List<StrokeUnit>();

            public List<StrokeUnit> DoList { get; } = new List<StrokeUnit>();
        }

        public static StrokeManager Instance { get; private set; } = new StrokeManager();

        private readonly Dictionary<string, PageUnit> pages = new Dictionary<string, PageUnit>();

        /// <summary>
        /// The page the undo lists belong to; a nameless page until the first GetPage.
        /// </summary>
        public PageUnit CurrentPageUint { get; private set; } = new PageUnit();

        /// <summary>
        /// Records a finished gesture: it becomes the newest undo unit and the redo list is emptied. A null unit (no
        /// gesture was open) or one that changed nothing is not recorded.
        /// </summary>
        public void Append(StrokeUnit unit)
        {
            if (unit == null || (unit.Added.Count == 0 && unit.Removed.Count == 0))
            {
                return;
            }
            CurrentPageUint.UndoList.Add(unit);
            CurrentPageUint.DoList.Clear();
        }

        /// <summary>
        /// Redo: takes the newest redo unit, moves it back onto the undo list and returns it to be re-applied.
        /// </summary>
        public StrokeUnit Append()
        {
            var unit = Take(CurrentPageUint.DoList);
            CurrentPageUint.UndoList.Add(unit);
            return unit;
        }

        /// <summary>
        /// Undo: takes the newest undo unit, moves it onto the redo list and returns it to be reversed.
        /// </summary>
        public StrokeUnit Pop()
        {
            var unit = Take(CurrentPageUint.UndoList);
            CurrentPageUint.DoList.Add(unit);
            return unit;
        }

        /// <summary>
        /// Stores the strokes shown on a page (the same stroke objects, so its undo units still fit them).
        /// </summary>
        public void SetPage(string name, StrokeCollection strokes)
        {
            var page = Find(name);
            page.CurrentStrokes.Clear();
            page.CurrentStrokes.Add(strokes);
        }

        /// <summary>
        /// Makes the named page current (a new empty one the first time) and returns it.
        /// </summary>
        public PageUnit GetPage(string name)
        {
            CurrentPageUint = Find(name);
            return CurrentPageUint;
        }

        /// <summary>
        /// Forgets every page and unit.
        /// </summary>
        public static void Dispose()
        {
            Instance = new StrokeManager();
        }

        private PageUnit Find(string name)
        {
            name = name ?? string.Empty;
            if (!pages.TryGetValue(name, out var page))
            {
                page = new PageUnit();
                pages.Add(name, page);
            }
            return page;
        }

        private static StrokeUnit Take(List<StrokeUnit> list)
        {
            var unit = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            return unit;
        }
    }
}
