/*
 * Persists ink strokes to disk with one file per pen and page, at RootFolder/penId/pageId, where
 * the page id is written in decimal with no extension. Each file holds the string form of a
 * StrokeCollection produced by StrokeCollectionConverter. Add reads the file back, appends to it
 * and rewrites the whole file; Get reads it; DeleteByCurrentConfig removes the pages that fall in
 * the current pen's configured page range.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Ink;

namespace ELBEBEX.Device.Pen.DAL
{
    /// <summary>
    /// 笔迹存取类
    /// </summary>
    public class PenDAL
    {
        /// <summary>
        /// Public and static, so callers can point storage elsewhere before the first read or
        /// write.
        /// </summary>
        public static string RootFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PenData");

        /// <summary>
        /// 添加笔迹
        /// </summary>
        /// <param name="penId"></param>
        /// <param name="pageId"></param>
        /// <param name="strokeList"></param>
        public static void Add(string penId, ulong pageId, List<Stroke> strokeList)
        {
            StrokeCollection strokeCollection = null;
            var strokeCollectionConverter = new StrokeCollectionConverter();

            string penFolder = Path.Combine(RootFolder, penId);
            if (!Directory.Exists(penFolder))
            {
                Directory.CreateDirectory(penFolder);
            }

            // For example, penId 00001A2B and pageId 846549536 give PenData\00001A2B\846549536
            // under the base directory.
            string pagePath = Path.Combine(penFolder, pageId.ToString());

            // A missing file starts an empty collection. An existing file is parsed, so new
            // strokes are appended to the ink already stored for that page.
            if (!File.Exists(pagePath))
            {
                strokeCollection = new StrokeCollection();
            }
            else
            {
                string currentStr = File.ReadAllText(pagePath);
                strokeCollection = strokeCollectionConverter.ConvertFromString(currentStr) as StrokeCollection;
            }


            foreach (var stroke in strokeList)
            {
                // A stroke the collection refuses, such as one already in it, is skipped, and the
                // remaining strokes are still added.
                try
                {
                    strokeCollection.Add(stroke);
                }
                catch
                { }
            }
            string updatedStr = strokeCollectionConverter.ConvertToString(strokeCollection);

            // The whole page is rewritten on each call, so the cost grows with the amount of ink
            // already saved on that page.
            File.WriteAllText(pagePath, updatedStr);
        }

        /// <summary>
        /// 获取某一页的笔迹
        /// </summary>
        /// <param name="penId"></param>
        /// <param name="pageId"></param>
        public static StrokeCollection Get(string penId, ulong pageId)
        {
            StrokeCollection strokeCollection = null;
            var strokeCollectionConverter = new StrokeCollectionConverter();

            // Returns null, not an empty collection, when the page has never been saved.
            string pagePath = Path.Combine(RootFolder, penId, pageId.ToString());
            if (File.Exists(pagePath))
            {
                string currentStr = File.ReadAllText(pagePath);
                strokeCollection = strokeCollectionConverter.ConvertFromString(currentStr) as StrokeCollection;
            }

            return strokeCollection;
        }

        /// <summary>
        /// 删除笔迹
        /// </summary>
        public static void DeleteByCurrentConfig()
        {
            // Requires a connected pen, because both values come from
            // PenManager.Instance.CurrentPen.
            string penId = PenManager.Instance.CurrentPenId;
            var penConfig = PenManager.Instance.CurrentPen.CurrentConfig;

            string penFolder = Path.Combine(RootFolder, penId);
            if (!Directory.Exists(penFolder))
            {
                return;
            }

            var pageFiles = Directory.GetFiles(penFolder, "*");
            foreach (var pageFile in pageFiles)
            {
                // Every file in the pen folder must have a numeric name. A name that
                // Convert.ToUInt64 cannot parse throws and stops the loop, leaving the later files
                // in place.
                var pageId = Convert.ToUInt64(Path.GetFileNameWithoutExtension(pageFile));

                // The range is inclusive at both ends, matching the page check in
                // PenManager.HandlePenPoint.
                if (pageId >= penConfig.StartPageId && pageId <= penConfig.EndPageId)
                {
                    File.Delete(pageFile);
                }
            }
        }
    }
}
