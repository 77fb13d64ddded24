/*
 * Saves whiteboard visuals as images and shrinks image files into thumbnails. One overload of
 * CreateThumbnailAndBigImages writes an element to a path the caller gives. The other writes the
 * current board to page_<PageGuid>.jpg, then stores the path, MD5, a thumbnail image and an
 * ImageBrush on that board; the MD5 and thumbnail are read from the saved file. MakeThumbnail is a
 * separate System.Drawing helper that resizes or crops a file and saves it as JPEG or PNG.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using MireRa.CommonUtils;
using MireRa.DrawingBoard.Core.PageManager;
using PageManager = MireRa.DrawingBoard.Core.PageManager;
using MireRa.Common;

namespace MireRa.Core
{
    class ThumbnailImageManage:ObservableObject
    {
        /// <summary>
        /// Built once when the type is initialized from Course.Instance, so later changes to
        /// RootPath or WorkingPath do not show up here.
        /// </summary>
        public static string path = PageManager.Course.Instance.RootPath + "\\" + PageManager.Course.Instance.WorkingPath + "\\Thumbnails";
        static string boardImageName = string.Empty;
        /// <summary>
        /// 生成缩略图和大图
        /// </summary>
        /// <param name="targetElement"></param>
        /// <param name="quality"></param>
        public static void CreateThumbnailAndBigImages(UIElement targetElement, string boardImagePath, int quality = 60, double scale = 1.0)
        {

            // Only saves the image; unlike the other overload it leaves board state unchanged.
            Utils.SaveBoard(targetElement, quality, boardImagePath);
        }

        public static void CreateThumbnailAndBigImages(UIElement targetElement, int quality = 60, double scale = 1.0)
        {
            // Saving must come first, because the MD5 and thumbnail below both read this file.
            // This local path hides the static field of the same name.
            var path = Path.Combine(GlobalConstant.ClassData_BoardWritings, string.Format("page_{0}{1}",PageManager.Course.Instance.CurrentBoard.PageGuid,".jpg"));

            Utils.SaveBoard(targetElement, quality, path);
            PageManager.Course.Instance.CurrentBoard.IsBoardImgChanged = true;
            PageManager.Course.Instance.CurrentBoard.HasSave = true;
            PageManager.Course.Instance.CurrentBoard.BoardImgPath = path;
            PageManager.Course.Instance.CurrentBoard.BoardImgMD5 = SerializableHelper.GetMD5HashFromFile(path);

            PageManager.Course.Instance.CurrentBoard.ThumbnailImage
                    = Utils.GetThumbnailImage(path, (int)ThumbnailImage.ThumbnailImageWidth,
                       (int)ThumbnailImage.ThumbnailImageHeight);
            PageManager.Course.Instance.CurrentBoard.ThumbnailBrush = new ImageBrush(PageManager.Course.Instance.CurrentBoard.ThumbnailImage);
        }

        #region 生成压缩图片方法
        /// <summary>
        /// 压缩图片 
        /// </summary>
        /// <param name="originalImagePath">原始文件地址</param>
        /// <param name="thumbnailPath">生成文件地址</param>
        /// <param name="width">压缩文件宽度</param>
        /// <param name="height">压缩文件高度</param>
        /// <param name="mode">压缩方式 HW:指定高宽缩放  W:指定宽度缩放 H:指定高缩放  Cut:指定高宽裁减</param>
        public static void MakeThumbnail(string originalImagePath, string thumbnailPath, int width, int height, string mode, string type)
        {
            // The source file stays locked until originalImage is disposed in finally.
            Image originalImage = Image.FromFile(originalImagePath);

            int towidth = width;
            int toheight = height;

            int x = 0;
            int y = 0;
            int ow = originalImage.Width;
            int oh = originalImage.Height;

            // Modes on an 800x600 source: W with width 200 gives height 600*200/800 = 150, and H
            // with height 150 gives width 200. HW and unknown modes stretch the whole image to
            // width x height. Integer math truncates the results.
            switch (mode)
            {
                case "W"://指定宽度缩放
                    toheight = originalImage.Height * width / originalImage.Width;
                    break;
                case "H"://指定高度缩放
                    towidth = originalImage.Width * height / originalImage.Height;
                    break;
                case "Cut"://指定高宽裁减
                    // Cut crops the source to the target aspect, centred. For 800x600 into
                    // 100x100, 800/600 > 1, so the crop is 600x600 at x = (800-600)/2 = 100; a
                    // taller source crops its height instead.
                    if ((double)originalImage.Width / (double)originalImage.Height > (double)towidth / (double)toheight)
                    {
                        oh = originalImage.Height;
                        ow = originalImage.Height * towidth / toheight;
                        y = 0;
                        x = (originalImage.Width - ow) / 2;
                    }
                    else
                    {
                        ow = originalImage.Width;
                        oh = originalImage.Width * height / towidth;
                        x = 0;
                        y = (originalImage.Height - oh) / 2;
                    }
                    break;
                case "HW"://指定高宽缩放（可能变形）                
                default:
                    break;
            }

            //新建一个bmp图片
            Image bitmap = new Bitmap(towidth, toheight);

            //新建一个画板
            Graphics graphics = Graphics.FromImage(bitmap);

            //设置高质量插值法
            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;

            //设置高质量,低速度呈现平滑程度
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            //清空画布并以透明背景色填充
            graphics.Clear(System.Drawing.Color.Transparent);

            //在指定位置并且按指定大小绘制原图片的指定部分
            graphics.DrawImage(originalImage, new Rectangle(0, 0, towidth, toheight),
                new Rectangle(x, y, ow, oh),
                GraphicsUnit.Pixel);

            // The output is PNG only when type is "png"; any other value saves JPEG.
            try
            {
                //生成缩略图
                //以jpg格式保存缩略图
                System.Drawing.Imaging.ImageFormat format = System.Drawing.Imaging.ImageFormat.Jpeg;

                if (type == "png")//以png格式保存缩略图
                {
                    format = System.Drawing.Imaging.ImageFormat.Png;
                }
                if (type == "jpg")//以jpg格式保存缩略图
                {
                    format = System.Drawing.Imaging.ImageFormat.Jpeg;
                }

                bitmap.Save(thumbnailPath, format);
            }
            catch (System.Exception exp)
            {
                throw (exp);
            }
            finally
            {
                // All three GDI+ objects are disposed even when saving fails, and the exception
                // still propagates.
                originalImage.Dispose();
                bitmap.Dispose();
                graphics.Dispose();
            }
        }
        #endregion
    }
}
