/*
 * One shared instance writes image bytes as a new .jpg file in the class pictures folder. It
 * creates the folder if needed and gets the name from Utils.GetTickFilePath with the high-speed
 * photo prefix.
 */
using System.IO;
using MireRa.CommonUtils;
using MireRa.Core;

namespace MireRa.Common
{
    /// <summary>
    /// 保存高拍仪等拍下的图片到课堂图片目录
    /// </summary>
    public class ImageTool
    {
        private static readonly ImageTool instance = new ImageTool();

        public static ImageTool GetInstanse()
        {
            return instance;
        }

        /// <summary>
        /// 把 jpg 数据存成课堂图片目录下的新文件，返回文件路径
        /// </summary>
        public string SaveImgFile(byte[] data)
        {
            // Directory.CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(GlobalConstant.ClassData_Pictures))
            {
                Directory.CreateDirectory(GlobalConstant.ClassData_Pictures);
            }
            var path = Utils.GetTickFilePath(GlobalConstant.ClassData_Pictures, GlobalConstant.Prefix_HighspeedPhoto, ".jpg");
            // The bytes are written as given, not re-encoded, and a file of the same name is
            // overwritten.
            File.WriteAllBytes(path, data);
            return path;
        }
    }
}
