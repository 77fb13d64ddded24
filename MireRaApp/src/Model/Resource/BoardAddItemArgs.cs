/*
 * Carries the data for a resource dropped onto a board.
 */
using MireRa.DrawingBoard.Core.PageManager;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;

namespace MireRa.Model.Resource
{
    public class BoardAddItemArgs
    {
        public string ResId { get; set; }
        public string Ext { get; set; }
        public string FileName { get; set; }
        public Point DropPoint { get; set; }

        public CourseBoard DropBoard 
        {
            get 
            {
                // Evaluated on each read: compares each board's PageGuid text with BoardId and
                // falls back to the current board when none matches.
                var board = Course.Instance.BoardList.FirstOrDefault(b => b.PageGuid.ToString() == BoardId);
                if (board != null)
                    return board;
                else
                return Course.Instance.CurrentBoard; 
            }
        }

        public string BoardId { get; set; }
    }
}
