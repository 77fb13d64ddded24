/*
 * Builds a snapshot of the course boards' JPEG data, keyed by page id, while holding the shared
 * board lock. Create first refreshes the current board's stored image from the editing control
 * when the course is not scaled. It then walks the course board list in order and attaches image
 * bytes only where needed: the current board's in-memory bytes, or a file read for boards flagged
 * as changed. Every failure path returns null rather than a partial model.
 */
using MireRa.Common;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.DrawingBoard.BasicElements.FileControls.View;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Core.Model;
using MireRa.DrawingBoard.Core.PageManager;
using PageManager = MireRa.DrawingBoard.Core.PageManager;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Ink;

namespace MireRa.Model
{
    public class BoardDataModel
    {
        private int _currentBoardIndex;

        /// <summary>
        /// Zero-based position of the current board, derived in Create from the course's board
        /// index minus one.
        /// </summary>
        public int CurrentBoardIndex
        {
            get => _currentBoardIndex;
            set => _currentBoardIndex = value;
        }
        public string CurrentBoardId { get; set; }

        /// <summary>
        /// Keyed by page id string, so a board whose id repeats an earlier one replaces that entry.
        /// </summary>
        private Dictionary<String, BoardUpdateItem> boardDataDic = new Dictionary<string, BoardUpdateItem>();


        public Dictionary<String, BoardUpdateItem> BoardDataDic
        {
            get => boardDataDic;
            set => boardDataDic = value;
        }

        /// <summary>
        /// Returns null when there is no course, no current board, or no MainWindow as board
        /// window, or when any exception is thrown inside the lock; that exception's message is
        /// logged as a warning. Passing isInit as true skips re-rendering the current board's
        /// image.
        /// </summary>
        public static BoardDataModel Create(bool isInit = false)
        {
            lock (InterOpSynHelper.BoardOpSynLock)
            {
                if (PageManager.Course.Instance == null) return null;

                try
                {
                    CourseBoard currentBoard = PageManager.Course.Instance.CurrentBoard;
                    if (currentBoard == null) return null;

                    if (!(App.BoardWindow is MainWindow mainWindow)) return null;

                    BoardDataModel boardDataModel = new BoardDataModel();

                    // boardImageManager is not save, save now
                    if (!PageManager.Course.Instance.IsScale && !isInit)
                        currentBoard.ByteBoard = MireRa.CommonUtils.Utils.GetJpgImagenew(mainWindow.boardMain.EditControl, 60);

                    string currentPageGuid = currentBoard.PageGuid.ToString();
                    // When scaled, in-memory bytes are not used, so the current board falls
                    // through to the file-read path below with isCurrentBoard set. The same
                    // happens when not scaled but ByteBoard is null, for example on an init call
                    // before any image was stored.
                    byte[] currentByteBoard = PageManager.Course.Instance.IsScale
                        ? null
                        : currentBoard.ByteBoard;

                    for (int i = 0; i < PageManager.Course.Instance.BoardList.Count; i++)
                    {
                        CourseBoard courseBoard = PageManager.Course.Instance.BoardList[i];
                        string pId = courseBoard.PageGuid.ToString();
                        if (string.IsNullOrWhiteSpace(pId))
                        {
                            continue;
                        }
                        bool isCurrentBoard = false;
                        if (string.Equals(pId, currentPageGuid))
                        {
                            if (currentByteBoard != null)
                            {
                                boardDataModel.BoardDataDic[pId] = new BoardUpdateItem(currentPageGuid, currentByteBoard, true)
                                {
                                    Index = i
                                };
                                continue;
                            }
                            else
                            {
                                isCurrentBoard = true;
                            }
                        }
                        string path = courseBoard.BoardImgPath;
                        byte[] jpegData = null;

                        // Boards that are neither changed nor current still get an entry with null
                        // bytes, so the dictionary lists every board with a non-blank id. The
                        // changed flag is cleared only after a successful read, so a failed read
                        // is attempted again on the next call.
                        if (File.Exists(path) && (courseBoard.IsBoardImgChanged || isCurrentBoard))
                        {
                            try
                            {
                                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                                {
                                    jpegData = new byte[fs.Length];
                                    fs.Read(jpegData, 0, jpegData.Length);
                                }
                                courseBoard.IsBoardImgChanged = false;
                            }
                            catch
                            {
                                jpegData = null;
                            }
                        }
                        boardDataModel.BoardDataDic[pId] = new BoardUpdateItem(pId, jpegData)
                        {
                            Index = i
                        };
                    }
                    // For example, a course BoardIndex of 3 gives CurrentBoardIndex 2.
                    boardDataModel.CurrentBoardIndex = PageManager.Course.Instance.BoardIndex - 1;
                    boardDataModel.CurrentBoardId = PageManager.Course.Instance.CurrentBoard.PageGuid.ToString();
                    return boardDataModel;
                }
                catch (Exception e)
                {
                    Log.Warning(e.Message.ToString());
                    return null;
                }
            }
        }
    }
}
