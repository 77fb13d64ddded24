/*
 * Converts a student's answers into a sorted set of distinct attachment type codes for bindings: 2
 * for images, 3 for audio, 4 for video and 0 for anything else. Convert flattens the attachments
 * of all non-null answers, classifies each Extension with GetTypeIndex after normalising it as
 * AttachmentViewerTemplateSelector does, and returns a deferred query that reads Answers each time
 * it is enumerated.
 */
using MireRa.Models.Homework;
using MireRa.Windows.Data;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MireRa.Modules.Homework.Converters
{
    /// <summary>
    /// 将 <see cref="IQuestionDetailStudent"/> 的待处理附件转换为附件统计的类型
    /// </summary>
    internal sealed class StudentInfoToAttachmentsOverviewConverterExtension : ValueConverterExtension
    {
        /// <summary>
        /// One shared empty result for students without answers, so the binding always receives a
        /// sequence and never null.
        /// </summary>
        private static readonly IEnumerable<int> empty = Enumerable.Empty<int>();

        /// <summary>
        /// 将 <see cref="IQuestionDetailStudent"/> 的待处理附件转换为附件统计的类型
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The hard cast throws for a value that is not an IQuestionDetailStudent; a null value
            // passes and is handled below.
            IQuestionDetailStudent student = (IQuestionDetailStudent)value;

            // 不显示未作答学生的附件信息
            if (student == null || student.Answers == null)
            {
                return empty;
            }

            // 获取学生需要处理的附件的累加统计计算
            return student.Answers.Where(answer => answer != null)
                // 获取所有附件
                .SelectMany(answer => answer.Attachments, (answer, attachment) => new { answer, attachment })
                // 移除无效附件
                .Where(a => a.attachment != null)
                // 获取附件的类型
                .Select(a => GetTypeIndex(a.attachment.Extension))
                .Distinct()
                .OrderBy(typeIndex => typeIndex);
        }

        /// <summary>
        /// Example: "jpg" becomes ".JPG" and gives 2, "mp3" gives 3, "mkv" gives 4; ".pdf" and a
        /// blank extension, which normalises to null, both fall to 0. The lists match those of
        /// AttachmentViewerTemplateSelector.GetResourceKey.
        /// </summary>
        private int GetTypeIndex(string extension)
        {
            switch (FormattedExtension(extension))
            {
                #region 支持解析的图片类型
                case ".BMP": case ".PNG": case ".GIF": case ".TIF":
                case ".TIFF": case ".JPG": case ".JPEG":
                    return 2;
                #endregion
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
                    return 3;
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
                    return 4;
                #endregion
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Takes a bare extension, not a file name: a missing leading dot is added and the result
        /// upper-cased, so "Png" and ".png" both give ".PNG".
        /// </summary>
        private string FormattedExtension(string extension)
        {
            if (string.IsNullOrWhiteSpace(extension))
            {
                return null;
            }

            if (!extension.StartsWith("."))
            {
                extension = extension.Insert(0, ".");
            }

            return extension.ToUpperInvariant();
        }
    }
}
