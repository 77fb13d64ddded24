/*
 * Describes one chapter from the network API as a tree node: title, ids, parent id, display code,
 * start/end and display start/end numbers, and its nested child chapters in Chapters.
 */
using System.Collections.Generic;

namespace MireRa.DrawingBoard.Model.NetAPIModel
{
    public class ChapterModel
    {
        /// <summary>
        /// Starts as an empty list, so a fresh node reports no children rather than null; the
        /// setter accepts any list, including null.
        /// </summary>
        private List<ChapterModel> chapters = new List<ChapterModel>();
        public string Title { get; set; }
        public string IsParent { get; set; }
        public string Id { get; set; }
        public int ShowEnd { get; set; }
        public int ShowStart { get; set; }
        public int End { get; set; }
        public int Start { get; set; }
        public string ParentId { get; set; }
        public string ShowCode { get; set; }

        public List<ChapterModel> Chapters
        {
            get { return chapters; }
            set { chapters = value; }
        }

    }
}
