/*
 * Chooses a viewing DataTemplate for an Attachment by looking up a resource key, derived from the
 * extension of its LocalFileName, in the container's resources. SelectTemplate normalises the
 * extension with GetFormattedExtension and maps it through GetResourceKey to AudioFile, VideoFile,
 * ImageFile or NotSupported; a blank file name gives Unselected, and a non-Attachment item gets a
 * null template.
 */
using MireRa.Models.Homework;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Modules.Homework.Controls
{
    /// <summary>
    /// 根据不同的附件类型提供不同的（本地）查看模板
    /// </summary>
    internal sealed class AttachmentViewerTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// 根据不同的附件类型提供不同的（本地）查看模板
        /// </summary>
        public AttachmentViewerTemplateSelector()
        {
        }

        /// <summary>
        /// 根据不同的附件类型提供不同的（本地）查看模板
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            Attachment attachment = item as Attachment;

            if (attachment == null)
                return null;

            string ext = GetFormattedExtension(attachment.LocalFileName);
            string resourceKey = ext == null ? "Unselected" : GetResourceKey(ext);

            // FindResource throws when the key is not in the container's resource scope, so all
            // five keys must be defined wherever this selector is used.
            return (DataTemplate)((FrameworkElement)container).FindResource(resourceKey);
        }

        private string GetFormattedExtension(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return null;
            }

            // For a name without an extension this is an empty string, so "readme" ends up as "."
            // and falls to NotSupported.
            string ext = Path.GetExtension(fileName);

            if (ext == null)
            {
                return string.Empty;
            }

            if (!ext.StartsWith("."))
            {
                ext = ext.Insert(0, ".");
            }

            // Upper-casing makes "photo.jpg" and "PHOTO.Jpg" both give ".JPG", matching the
            // upper-case case labels.
            return ext.ToUpperInvariant();
        }

        private string GetResourceKey(string extension)
        {
            // These lists match those in
            // StudentInfoToAttachmentsOverviewConverterExtension.GetTypeIndex; changing one alone
            // makes the viewer and the overview disagree. Example: ".MP4" gives "VideoFile",
            // ".GIF" gives "ImageFile" but ".GIFV" gives "VideoFile", and ".PDF" gives
            // "NotSupported".
            switch (extension)
            {
                #region 支持解析的音频类型
                case ".AA": case ".AAC": case ".AAX": case ".ACT":
                case ".AIFF": case ".AMR": case ".APE": case ".AU":
                case ".AWB": case ".DCT": case ".DSS": case ".DVF":
                case ".FLAC": case ".GSM": case ".IKLAX": case ".IVS":
                case ".M4A": case ".M4B": case ".M4P": case ".MMF":
                case ".MP3": case ".MPC": case ".MSV": case ".OGG":
                case ".OGA": case ".MOGG": case ".OPUS": case ".RA":
                case ".RAW": case ".SLN": case ".TTA": case ".VOX":
                case ".WAV": case ".WMA": case ".WV":
                    return "AudioFile";
                #endregion
                #region 支持解析的视频类型
                case ".3GP": case ".MKV": case ".VOB": case ".OGV":
                case ".DRC": case ".GIFV": case ".MNG": case ".AVI":
                case ".MOV": case ".QT": case ".WMV": case ".YUV":
                case ".RM": case ".RMVB": case ".ASF": case ".AMV":
                case ".MP4": case ".M4V": case ".MPG": case ".MP2":
                case ".MPEG": case ".MPE": case ".MPV": case ".M2V":
                case ".SVI": case ".3G2": case ".MXF": case ".ROQ":
                case ".NSV":
                    return "VideoFile";
                #endregion
                #region 支持解析的图片类型
                case ".BMP": case ".PNG": case ".GIF": case ".TIF":
                case ".TIFF": case ".JPG": case ".JPEG":
                    return "ImageFile";
                #endregion
                default:
                    return "NotSupported";
            }
        }
    }
}
