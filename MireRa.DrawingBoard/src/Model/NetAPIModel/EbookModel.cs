/*
 * Carries one electronic textbook entry as plain auto-properties with no change notification: the
 * ids and names for grade, version and subject, the file size as text, the save path, the
 * first-page URL and the update time. UpdateTime defaults to DateTime.MinValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace MireRa.DrawingBoard.Model.NetAPIModel
{
    /// <summary>
    /// 功能：电子课本
    /// </summary>
    public class EbookModel
    {

        public string GradeName { get; set; }

        public string FileSize { get; set; }

        public DateTime UpdateTime { get; set; }

        public string GradeId { get; set; }

        public string VersionName { get; set; }

        public string FileSavePath { get; set; }

        public string CourseWareName { get; set; }

        public string VersionId { get; set; }

        public string CourseWareId { get; set; }

        public string FirstPageUrl { get; set; }

        public string Subjectid { get; set; }

    }
}
