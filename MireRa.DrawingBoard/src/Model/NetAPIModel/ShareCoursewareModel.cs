/*
 * Holds one shared courseware entry with the same fields as DemoCoursewareModel, but as a plain
 * object: it has no base class, no equality checks and no change notification, so every setter
 * just stores the value. Paging counters sit on each entry, UpdateDate defaults to
 * DateTime.MinValue, and all text fields default to null.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.DrawingBoard.Model.NetAPIModel
{
    /// <summary>
    /// 功能：共享课件
    /// </summary>
    public class ShareCoursewareModel
    {
        private int count;
        private int currentpage;
        private int pagesize;
        private string coursewareid;
        private string coursewarename;
        /// <summary>
        /// srcSource教材来源
        /// </summary>
        private string src_source;
        private DateTime updatedate;

        /// <summary>
        /// 演示课件文件大小尺寸
        /// </summary>
        private string file_size;

        /// <summary>
        /// 演示课件文件大小
        /// </summary>
        private double file_sizevalue;

        /// <summary>
        /// 演示课件描述
        /// </summary>
        private string coursewaredescribe;
        /// <summary>
        /// 课件浏览次数
        /// </summary>
        private string viewnumber;
        /// <summary>
        /// 课件下载次数
        /// </summary>
        private string downloadnumber;
        /// <summary>
        /// 课件作者
        /// </summary>
        private string course_ware_author;
        /// <summary>
        /// 演示课件路径
        /// </summary>
        private string src_file_path;
        /// <summary>
        /// 演示课件路径
        /// </summary>
        private string firstpageurl;

        /// <summary>
        /// Count, Currentpage and PageSize are stored per entry; setting them on one entry leaves
        /// every other entry as it was.
        /// </summary>
        public int Count
        {
            get { return count; }
            set
            {
                count = value;
            }
        }

        public int Currentpage
        {
            get { return currentpage; }
            set
            {
                currentpage = value;
            }
        }

        public int PageSize
        {
            get { return pagesize; }
            set
            {
                pagesize = value;
            }
        }

        public string CoursewareId
        {
            get { return coursewareid; }
            set
            {
                coursewareid = value;
            }
        }

        public string CoursewareName
        {
            get { return coursewarename; }
            set
            {
                coursewarename = value;
            }
        }

        public string SrcSource
        {
            get { return src_source; }
            set
            {
                src_source = value;
            }
        }

        /// <summary>
        /// Nothing compares the old and new values, so assigning the same DateTime again cannot be
        /// told apart from a change, and no event is raised either way.
        /// </summary>
        public DateTime UpdateDate
        {
            get { return updatedate; }
            set
            {
                updatedate = value;
            }
        }

        /// <summary>
        /// FileSize (text) and FileSizeValue (number) are independent fields. Setting one leaves
        /// the other unchanged, so a caller has to set both for them to agree.
        /// </summary>
        public string FileSize
        {
            get { return file_size; }
            set
            {
                file_size = value;
            }
        }

        public double FileSizeValue
        {
            get { return file_sizevalue; }
            set
            {
                file_sizevalue = value;
            }
        }

        public string CoursewareDescribe
        {
            get { return coursewaredescribe; }
            set
            {
                coursewaredescribe = value;
            }
        }
        /// <summary>
        /// 课件浏览次数
        /// </summary>
        public string ViewNumber
        {
            // The view and download counts are strings, so "10" sorts before "9" when they are
            // compared as text.
            get { return viewnumber; }
            set
            {
                viewnumber = value;
            }
        }
        /// <summary>
        /// 课件下载次数
        /// </summary>
        public string DownloadNumber
        {
            get { return downloadnumber; }
            set
            {
                downloadnumber = value;
            }
        }
        /// <summary>
        /// 课件作者
        /// </summary>
        public string AuthorName
        {
            // AuthorName reads and writes course_ware_author, so the property name does not follow
            // the field name.
            get { return course_ware_author; }
            set
            {
                course_ware_author = value;
            }
        }
        /// <summary>
        /// SrcFilePath and FirstPageUrl are separate strings even though their fields share one
        /// summary; neither is derived from the other.
        /// </summary>
        public string SrcFilePath
        {
            get { return src_file_path; }
            set
            {
                src_file_path = value;
            }
        }
        public string FirstPageUrl
        {
            get { return firstpageurl; }
            set
            {
                firstpageurl = value;
            }
        }

        /// <summary>
        /// GradeVersionChapter is an auto-property with no backing field declared above, unlike the
        /// other members, and it starts as null.
        /// </summary>
        public string GradeVersionChapter { get; set; }
    }
}
