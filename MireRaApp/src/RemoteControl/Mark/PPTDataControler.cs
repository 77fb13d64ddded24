/*
 * Supplies board-mark data for PPT mode. Each slide of the current presentation is rendered to an
 * image file and described by a BoardMarkItem: a generated board id, a zero-based index, the image
 * path, the MD5 of the image file, its byte size and its pixel dimensions. A static cache keyed by
 * the MD5 of the presentation file is rebuilt only when that hash changes, so board ids stay
 * stable while the file is unchanged. The instance keeps a BoardMarkDataModel built from that
 * cache. OnBoardIndexChanged, GetCurrentBoardMark and GetIndexByBoardId read this model directly,
 * so GetBoardMarkItems or GetBoardMarkDataModel has to run first.
 */
using MireRa.CommonUtils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace MireRa.RemoteControl.Mark
{
    public class PPTDataControler : IDataControler, IDisposable
    {
        public event Action<BoardMarkItem, BoardMarkItem> BoardChanged;

        /// <summary>
        /// PPT教案片段互相转换的缓存数据
        /// </summary>
        private BoardMarkDataModel cacheBoardMarkDataModel;

        /// <summary>
        /// 缓存PPT画板的MD5
        /// </summary>
        private static string CachePPTMD5;

        private static List<BoardMarkItem> CachePPTBoard = new List<BoardMarkItem>();

        #region IDataControler成员

        public TeacherNotifyOperType OperBoardMarkInfo
        {
            get
            {
                return TeacherNotifyOperType.BoardMarkInfo;
            }
        }

        public TeacherNotifyOperType OperNotifyMarkInfo
        {
            get
            {
                return TeacherNotifyOperType.NotifyMarkInfo;
            }
        }

        public MarkControlerMode ControlerMode
        {
            get
            {
                return MarkControlerMode.PPT;
            }
        }

        /// <summary>
        /// Equal indexes raise nothing; an index with no matching item passes null for that side of
        /// the event.
        /// </summary>
        public void OnBoardIndexChanged(int preIndex, int nextIndex)
        {
            if (preIndex == nextIndex)
            {
                return;
            }

            var preMarkItem = cacheBoardMarkDataModel.DataList.FirstOrDefault(r => r.Index == preIndex);
            var nextMarkItem = cacheBoardMarkDataModel.DataList.FirstOrDefault(r => r.Index == nextIndex);

            if (BoardChanged != null)
            {
                BoardChanged(preMarkItem, nextMarkItem);
            }
        }

        /// <summary>
        /// Builds the instance cache on first use and returns an empty list if the build fails;
        /// indexs are matched against the zero-based Index.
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

        public BoardMarkDataModel GetBoardMarkDataModel()
        {
            BoardMarkDataModel boardMarData = new BoardMarkDataModel();

            boardMarData.DataList = new List<BoardMarkItem>();

            try
            {
                List<BoardMarkItem> models = GetCachePPTBoard().ToList();

                // The page number is one-based; a value outside 1..slide count falls back to the
                // first slide. With 5 slides, 0 or 7 selects models[0], and 3 selects models[2]
                // with CurrentBoardIndex 2.
                int currentIndex = PPTController.Instance.GetCurrentPageNum();//get page index

                if (currentIndex <= 0 || currentIndex > models.Count)
                {
                    currentIndex = 1;
                }

                // With no slides, models[0] throws; the catch logs a warning, returns null and
                // leaves the previous instance cache in place.
                boardMarData.CurrentBoardId = models[currentIndex - 1].BoardId;

                boardMarData.CurrentBoardIndex = currentIndex - 1;
                boardMarData.Guid = App.CurrentClass.Guid.ToString();
                boardMarData.DataList.AddRange(models);
                // Each successful call replaces the instance cache that the other lookups read.
                cacheBoardMarkDataModel = boardMarData;
                return boardMarData;
            }
            catch (Exception ex)
            {
                MireRa.CommonUtils.Logger.Log.Warning(ex.Message);
                return null;
            }
        }

        public BoardMarkItem GetCurrentBoardMark()
        {
            try
            {
                int page = PPTController.Instance.GetCurrentPageNumSpinWait();
                // The one-based page is shifted down by one to match the zero-based Index.
                return cacheBoardMarkDataModel.DataList.FirstOrDefault(r => r.Index == page - 1);
            }
            catch (Exception ex)
            {
                Logger.Log.Warning(ex.Message.ToString());
                return null;
            }
        }

        public void Dispose()
        {

        }

        /// <summary>
        /// Returns -1 when no cached item has the given board id.
        /// </summary>
        public int GetIndexByBoardId(string boardId)
        {
             BoardMarkItem  markItem= cacheBoardMarkDataModel.DataList.FirstOrDefault(r => r.BoardId == boardId);

             if (markItem != null)
             {
                 return markItem.Index;
             }

             return -1;
        }

        public static List<BoardMarkItem> GetCachePPTBoard()
        {
            // The hash covers the whole presentation file, so an unchanged file reuses the cached
            // boards and their ids, while any change regenerates every id.
            string pptMD5 = MireRa.CommonUtils.SerializableHelper.GetMD5HashFromFile(PPTController.Instance.GetCurrentPPTFullName());

            if (pptMD5 != CachePPTMD5)
            {
                List<BoardMarkItem> models = new List<BoardMarkItem>();

                List<string> images = PPTController.Instance.GetCurrentPPTPresentation().GetPPTPicture(1280);

                for (int i = 0; i < images.Count; i++)
                {
                    string image = images[i];

                    string boardId = Guid.NewGuid().ToString();

                    BoardMarkItem markItem = new BoardMarkItem();

                    markItem.BoardId = boardId;

                    markItem.Index = i;

                    markItem.BoardImgPath = image;

                    using (FileStream stream = new FileStream(image, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        System.Drawing.Image img = System.Drawing.Image.FromStream(stream);
                        // Decoding the image moves the stream position, so it is rewound to let
                        // the hash cover the whole file from its first byte.
                        stream.Seek(0, SeekOrigin.Begin);
                        System.Security.Cryptography.MD5CryptoServiceProvider md5CryptoService = new System.Security.Cryptography.MD5CryptoServiceProvider();

                        byte[] hash = md5CryptoService.ComputeHash(stream);

                        System.Text.StringBuilder sb = new System.Text.StringBuilder();

                        for (int j = 0; j < hash.Length; j++)
                        {
                            // "x2" writes two lowercase hex digits per byte, giving a 32-character
                            // string for the 16-byte MD5.
                            sb.Append(hash[j].ToString("x2"));
                        }

                        markItem.BoardMD5 = sb.ToString();

                        markItem.BoardImageSize = (int)stream.Length;

                        markItem.BoardWidth = img.Width;

                        markItem.BoardHeight = img.Height;

                    }

                    models.Add(markItem);
                }

                // The hash and list are replaced together after the loop, so an exception partway
                // through keeps the previous cache intact.
                CachePPTMD5 = pptMD5;

                CachePPTBoard = models;
            }

            return CachePPTBoard;

        }

        #endregion


        /// <summary>
        /// Returns null when there is no current mark or its image file no longer exists.
        /// </summary>
        public byte[] GetCurrentBoardImage()
        {
            BoardMarkItem markItem = GetCurrentBoardMark();

            if (markItem != null && File.Exists(markItem.BoardImgPath))
            {
                return File.ReadAllBytes(markItem.BoardImgPath);
            }

            return null;
        }
    }
}
