/*
 * Builds the board-mark data sent to the remote side. It takes a snapshot of every course board
 * with its image path, MD5, pixel size and list position, and caches it for later lookups by index
 * or board id. GetBoardMarkDataModel fills the cache, either when called directly or lazily
 * through GetBoardMarkItems, and the other lookups read that cache without refreshing it. The
 * constructor subscribes to the course's current-board and board-list events, and Dispose removes
 * both subscriptions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

using MireRa.CommonUtils;
using MireRa.DrawingBoard.Core.PageManager;

namespace MireRa.RemoteControl.Mark
{
    /// <summary>
    /// 板书标注消息处理类
    /// </summary>
    public class DataControler : IDataControler
    {

        /// <summary>
        /// Last model built by GetBoardMarkDataModel. It is replaced only when that method
        /// succeeds, so every lookup sees board ids and indexes as they were at that call.
        /// </summary>
        private BoardMarkDataModel cacheBoardMarkDataModel;
        /// <summary>
        /// Raised with the cached items for the old and new board. Either argument is null when
        /// that board's id is not in the cache.
        /// </summary>
        public event Action<BoardMarkItem, BoardMarkItem> BoardChanged;

        /// <summary>
        /// Translates both boards into their cached mark items by page GUID and forwards them
        /// through BoardChanged.
        /// </summary>
        void Instance_CurrentBoardChanged(CourseBoard oldBoard, CourseBoard newBoard)
        {
            BoardMarkItem oldItem = cacheBoardMarkDataModel.DataList.FirstOrDefault(r => r.BoardId == oldBoard.PageGuid.ToString());
            BoardMarkItem newItem = cacheBoardMarkDataModel.DataList.FirstOrDefault(r => r.BoardId == newBoard.PageGuid.ToString());
            if (BoardChanged != null)
            {
                BoardChanged(oldItem, newItem);
            }
        }

        public TeacherNotifyOperType OperBoardMarkInfo
        {
            get { return  TeacherNotifyOperType.BoardMarkInfo; }
        }

        public TeacherNotifyOperType OperNotifyMarkInfo
        {
            get { return TeacherNotifyOperType.NotifyMarkInfo; }
        }

        public MarkControlerMode ControlerMode
        {
            get { return MarkControlerMode.Board; }
        }

        public DataControler()
        {
            Course.Instance.CurrentBoardChanged += new Action<CourseBoard, CourseBoard>(Instance_CurrentBoardChanged);
            // Changes to the board list only log a warning. The cache is not rebuilt, so indexes
            // and ids keep the values from the last snapshot.
            Course.Instance.BoardList.CollectionChanged += BoardList_CollectionChanged;
        }

        void BoardList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Logger.Log.Warning("当前处于板书标注模式，但板书状态被改变，可能会存在问题");
        }
        /// <summary>
        /// Builds the model on first use, then returns the cached items whose Index is in indexs,
        /// or an empty list when no model can be built. The result follows the cache's board order,
        /// not the order of indexs: with cached boards 0 to 4 and indexs [3, 1], the items for
        /// boards 1 and 3 come back in that order.
        /// </summary>
        public List<BoardMarkItem> GetBoardMarkItems(List<int> indexs)
        {
            if (cacheBoardMarkDataModel == null)
            {
                cacheBoardMarkDataModel = GetBoardMarkDataModel();
            }
            if (cacheBoardMarkDataModel == null)
            {
                return new List<BoardMarkItem>();
            }
            return cacheBoardMarkDataModel.DataList.Where(r => indexs.Contains(r.Index)).ToList();
        }
        /// <summary>
        /// 获取板书标注数据
        /// </summary>
        public BoardMarkDataModel GetBoardMarkDataModel()
        {
            // The model is returned only on success. A missing current board or any exception
            // returns null and leaves the cache unchanged.
            BoardMarkDataModel boardMarkDataModel = new BoardMarkDataModel();
            boardMarkDataModel.DataList = new List<BoardMarkItem>();
            try
            {
                CourseBoard board = Course.Instance.CurrentBoard;
                if (board == null)
                {
                    return null;
                }

                string currentImagePath = string.Empty;
                string currentMD5 = string.Empty;
                int defaultWidth = 0;
                int defaultHeight = 0;

                // Invoke runs synchronously on the UI thread, so the snapshot path, MD5 and size
                // are set before the loop below reads them. The board control is rendered to a new
                // temporary file, and its pixel size is read back from that file.
                App.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (App.BoardWindow != null && App.BoardWindow.BoardView != null)
                    {
                        currentImagePath = Path.GetTempFileName();
                        Utils.SaveBoard(App.BoardWindow.BoardView.EditControl, 60, currentImagePath);
                        currentMD5 = SerializableHelper.GetMD5HashFromFile(currentImagePath);
                        using (FileStream fs = new FileStream(currentImagePath, FileMode.Open, FileAccess.Read))
                        {
                            Image image = Image.FromStream(fs);
                            defaultWidth = image.Width;
                            defaultHeight = image.Height;
                        }
                    }
                }));

                string currentPageGuid = board.PageGuid.ToString();

                boardMarkDataModel.CurrentBoardId = board.PageGuid.ToString();
                boardMarkDataModel.CurrentBoardIndex = Course.Instance.BoardList.IndexOf(board);
                boardMarkDataModel.Guid = App.CurrentClass.Guid.ToString();

                // Each item's Index is its position in BoardList at this moment, matching
                // CurrentBoardIndex above.
                for (int i = 0; i < Course.Instance.BoardList.Count; i++)
                {
                    CourseBoard b = Course.Instance.BoardList[i];
                    string pageGuid = b.PageGuid.ToString();

                    BoardMarkItem item = new BoardMarkItem();
                    item.BoardId = pageGuid;
                    item.Index = i;
                    item.BoardImgPath = b.BoardImgPath;
                    item.BoardMD5 = b.BoardImgMD5;
                    item.BoardWidth = defaultWidth;
                    item.BoardHeight = defaultHeight;
                    // Only the current board takes the fresh snapshot and its MD5. The other
                    // boards keep their stored image path and MD5, but every item gets the
                    // snapshot's width and height.
                    if (pageGuid == currentPageGuid)
                    {
                        item.BoardImgPath = currentImagePath;
                        item.BoardMD5 = currentMD5;
                    }
                    // The size is read from the file on disk, so a missing image file throws and
                    // the whole call returns null through the catch below.
                    FileInfo fi = new FileInfo(item.BoardImgPath);
                    item.BoardImageSize = (int)fi.Length;
                    boardMarkDataModel.DataList.Add(item);
                }


                cacheBoardMarkDataModel = boardMarkDataModel;
                return boardMarkDataModel;
            }
            catch (Exception ex)
            {
                Logger.Log.Warning(ex.Message.ToString());
                return null;
            }
        }


        public BoardMarkItem GetCurrentBoardMark()
        {
            try
            {
                CourseBoard board = Course.Instance.CurrentBoard;
                if (board == null)
                {
                    return null;
                }
                // Looks up the current board in the cached model by page GUID; returns null if no
                // cached item matches.
                return cacheBoardMarkDataModel.DataList.FirstOrDefault(r => r.BoardId == board.PageGuid.ToString());
            }
            catch (Exception ex)
            {
                Logger.Log.Warning(ex.Message.ToString());
                return null;
            }
        }

        public void Dispose()
        {
            // A new delegate for the same method and target compares equal to the one added in the
            // constructor, so this removes that subscription.
            Course.Instance.CurrentBoardChanged -= new Action<CourseBoard, CourseBoard>(Instance_CurrentBoardChanged);
            Course.Instance.BoardList.CollectionChanged -= BoardList_CollectionChanged;
        }

        /// <summary>
        /// Returns the cached Index for the board id, or -1 when no cached item has that id.
        /// </summary>
        public int GetIndexByBoardId(string boardId)
        {
            BoardMarkItem item = cacheBoardMarkDataModel.DataList.FirstOrDefault(r => r.BoardId == boardId);
            if (item != null)
            {
                return item.Index;
            }
            return -1;
        }

        /// <summary>
        /// Renders the current board control to a new temporary file and returns its bytes. Returns
        /// null when there is no current board or when saving or reading fails.
        /// </summary>
        public byte[] GetCurrentBoardImage()
        {
            try
            {
                CourseBoard currentCoursePageIndex = Course.Instance.CurrentBoard;
                if (currentCoursePageIndex == null)
                {
                    return null;
                }
                string imageName = Path.GetTempFileName();
                CommonUtils.Utils.SaveBoard(App.BoardWindow.BoardView.EditControl, 60, imageName);
                return File.ReadAllBytes(imageName);

            }
            catch (Exception ex)
            {
                Logger.Log.Warning(ex.Message.ToString());
                return null;
            }
        }
    }
}
