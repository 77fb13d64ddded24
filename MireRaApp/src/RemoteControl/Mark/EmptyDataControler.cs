/*
 * Gives fixed answers for mark modes that have no board data: an empty model, null item lists and
 * image, a 1400 by 900 current mark and index 0. Dispose does nothing, and BoardChanged is never
 * raised.
 */
using System;
using System.Collections.Generic;

namespace MireRa.RemoteControl.Mark
{
    public abstract class EmptyDataControler : IDataControler
    {
        /// <summary>
        /// Virtual so that subclasses can report their own mode while reusing the fixed answers.
        /// </summary>
        public virtual MarkControlerMode ControlerMode
        {
            get { return MarkControlerMode.Board; }
        }

        public TeacherNotifyOperType OperBoardMarkInfo
        {
            get { return TeacherNotifyOperType.BoardMarkInfo; }
        }

        public TeacherNotifyOperType OperNotifyMarkInfo
        {
            get { return TeacherNotifyOperType.NotifyMarkInfo; }
        }

        public event Action<BoardMarkItem, BoardMarkItem> BoardChanged;

        public void Dispose()
        {
        }

        public BoardMarkDataModel GetBoardMarkDataModel()
        {
            return new BoardMarkDataModel();
        }

        public List<BoardMarkItem> GetBoardMarkItems(List<int> indexs)
        {
            return null;
        }

        public byte[] GetCurrentBoardImage()
        {
            return null;
        }

        public BoardMarkItem GetCurrentBoardMark()
        {
            return new BoardMarkItem() { BoardWidth = 1400, BoardHeight = 900 };
        }

        public int GetIndexByBoardId(string boardId)
        {
            return 0; 
        }
    }
}
