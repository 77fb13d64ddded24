/*
 * Holds one subject-tool shared courseware entry as a plain data object with no change
 * notification. Paging counters default to 0 and every string field starts as "", so a new
 * instance reads empty text rather than null.
 */
using System.Windows;
using System.Windows.Controls;

namespace MireRa.DrawingBoard.Model.NetAPIModel
{
    /// <summary>
    /// 学科工具共享课件
    /// </summary>
    public class SubjectToolsModel
    {
        private int count;
        private int currentPage;
        private int pageSize;
        /// <summary>
        /// Count, CurrentPage and PageSize are kept per entry; changing them on one object leaves
        /// the others unchanged.
        /// </summary>
        public int Count { get { return count; } set { count = value; } }

        public int CurrentPage { get { return currentPage; } set { currentPage = value; } }

        public int PageSize { get { return pageSize; } set { pageSize = value; } }
        /// <summary>
        /// 课件Id
        /// </summary>
        private string coursewareId = "";

        public string CoursewareId
        {
            get { return coursewareId; }
            set { coursewareId = value; }
        }

        /// <summary>
        /// 课件名称
        /// </summary>
        private string coursewareName = "";

        public string CoursewareName
        {
            get { return coursewareName; }
            set { coursewareName = value; }
        }

        /// <summary>
        /// 学科知识来源
        /// </summary>
        private string src_source = "";

        public string SrcSource
        {
            get { return src_source; }
            set { src_source = value; }
        }

        /// <summary>
        /// 文件保存路径
        /// </summary>
        private string file_save_path = "";

        /// <summary>
        /// FileSavePath and FirstPageUrl are independent strings, and setting one does not touch
        /// the other.
        /// </summary>
        public string FileSavePath
        {
            get { return file_save_path; }
            set { file_save_path = value; }
        }

        /// <summary>
        /// 课件作者
        /// </summary>
        private string course_ware_author = "";

        public string CoursewareAuthor
        {
            get { return course_ware_author; }
            set { course_ware_author = value; }
        }
        /// <summary>
        /// 更新时间
        /// </summary>
        private string birth_die_day = "";

        /// <summary>
        /// Birth_die_day keeps its name as declared. Its field is summarized as an update time and
        /// stored as text, with no date parsing.
        /// </summary>
        public string Birth_die_day
        {
            get { return birth_die_day; }
            set { birth_die_day = value; }
        }
        /// <summary>
        /// 演示课件文件夹地址
        /// </summary>
        private string firstpageurl = "";

        public string FirstPageUrl
        {
            get { return firstpageurl; }
            set { firstpageurl = value; }
        }
        /// <summary>
        /// courseDescrip backs Course_ware_describe; because the field and property names differ, a
        /// search by one name will not find the other.
        /// </summary>
        private string courseDescrip = "";

        public string Course_ware_describe
        {
            get { return courseDescrip; }
            set { courseDescrip = value; }
        }

    }
}
