/*
 * Holds one demo courseware entry for a bindable list: its id, name, source, author, description,
 * size, view and download counts, paths, update time, grade/version/chapter text and paging
 * numbers. The class derives from ObservableObject, and every setter stores a value only when it
 * differs from the current one and then raises a change notification, so a list bound to these
 * objects refreshes field by field. No property depends on another, and values go in and come out
 * unchanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.DrawingBoard.Model.NetAPIModel
{
    /// <summary>
    /// 功能：演示课件
    /// </summary>
    public class DemoCoursewareModel : ObservableObject
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        private bool _IsSelected;

        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                // IsSelected announces itself with a literal name rather than one taken from
                // PropertyNames, so renaming the property means editing this string as well.
                if (_IsSelected == value)
                {
                    return;
                }

                _IsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Paging data (count, current page, page size) is stored on each item alongside the item's
        /// own fields, and it starts at 0.
        /// </summary>
        private int count;
        private int currentpage;
        private int pagesize;
        private string coursewareid;
        private string coursewarename;
        /// <summary>
        /// srcSource教材来源
        /// </summary>
        private string src_source;
        /// <summary>
        /// updatedate defaults to DateTime.MinValue until it is set, so a new item shows that value
        /// rather than an empty date.
        /// </summary>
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
        /// The field gradeVersionChapter backs the GradeVersionChapter property; change notification uses the name
        /// from PropertyNames, not the field name.
        /// </summary>
        private string gradeVersionChapter;
        /// <summary>
        /// Each setter returns early on an equal value and raises OnPropertyChanged with a name
        /// taken from PropertyNames. That name must match the property name, or bindings will not refresh.
        /// </summary>
        public int Count
        {
            get { return count; }
            set
            {
                if (count == value)
                    return;
                count = value;
                OnPropertyChanged(PropertyNames.Count);
            }
        }

        /// <summary>
        /// Currentpage uses a lowercase p while PageSize does not; bindings must use the names
        /// exactly as they are declared.
        /// </summary>
        public int Currentpage
        {
            get { return currentpage; }
            set
            {
                if (currentpage == value)
                    return;
                currentpage = value;
                OnPropertyChanged(PropertyNames.Currentpage);
            }
        }

        public int PageSize
        {
            get { return pagesize; }
            set
            {
                if (pagesize == value)
                    return;
                pagesize = value;
                OnPropertyChanged(PropertyNames.PageSize);
            }
        }

        public string CoursewareId
        {
            get { return coursewareid; }
            set
            {
                // string.Equals with Ordinal treats null and "" as different and takes case into
                // account, so "A1" replacing "a1" counts as a change.
                if (string.Equals(coursewareid, value, StringComparison.Ordinal))
                    return;
                coursewareid = value;
                OnPropertyChanged(PropertyNames.CoursewareId);
            }
        }

        public string CoursewareName
        {
            get { return coursewarename; }
            set
            {
                if (string.Equals(coursewarename, value, StringComparison.Ordinal))
                    return;
                coursewarename = value;
                OnPropertyChanged(PropertyNames.CoursewareName);
            }
        }

        public string SrcSource
        {
            get { return src_source; }
            set
            {
                if (string.Equals(src_source, value, StringComparison.Ordinal))
                    return;
                src_source = value;
                OnPropertyChanged(PropertyNames.SrcSource);
            }
        }

        public DateTime UpdateDate
        {
            get { return updatedate; }
            set
            {
                // DateTime.Equals compares ticks only and ignores Kind, so replacing a local time
                // with a UTC time that has the same ticks counts as no change and raises nothing.
                if (DateTime.Equals(updatedate, value))
                    return;
                updatedate = value;
                OnPropertyChanged(PropertyNames.UpdateDate);
            }
        }

        /// <summary>
        /// FileSize is text and FileSizeValue is a separate double. Setting one does not update the
        /// other, so code that fills the item has to set both to keep them consistent.
        /// </summary>
        public string FileSize
        {
            get { return file_size; }
            set
            {
                if (string.Equals(file_size, value, StringComparison.Ordinal))
                    return;
                file_size = value;
                OnPropertyChanged(PropertyNames.FileSize);
            }
        }

        public double FileSizeValue
        {
            get { return file_sizevalue; }
            set
            {
                // The double is compared with ==, and NaN never equals itself, so assigning NaN
                // again stores it and raises a notification each time.
                if (file_sizevalue == value)
                    return;
                file_sizevalue = value;
                OnPropertyChanged(PropertyNames.FileSizeValue);
            }
        }

        public string CoursewareDescribe
        {
            get { return coursewaredescribe; }
            set
            {
                if (string.Equals(coursewaredescribe, value, StringComparison.Ordinal))
                    return;
                coursewaredescribe = value;
                OnPropertyChanged(PropertyNames.CoursewareDescribe);
            }
        }
        /// <summary>
        /// 课件浏览次数
        /// </summary>
        public string ViewNumber
        {
            // View and download counts are kept as strings, so they are shown as received; when
            // compared as text, "10" sorts before "9".
            get { return viewnumber; }
            set
            {
                if (string.Equals(viewnumber,value, StringComparison.Ordinal))
                    return;
                viewnumber = value;
                OnPropertyChanged(PropertyNames.ViewNumber);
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
                if (string.Equals(downloadnumber,value, StringComparison.Ordinal))
                    return;
                downloadnumber = value;
                OnPropertyChanged(PropertyNames.DownloadNumber);
            }
        }
        /// <summary>
        /// 课件作者
        /// </summary>
        public string AuthorName
        {
            // AuthorName reads and writes the field course_ware_author, so the property name and
            // the field name differ.
            get { return course_ware_author; }
            set
            {
                if (string.Equals(course_ware_author,value, StringComparison.Ordinal))
                    return;
                course_ware_author = value;
                OnPropertyChanged(PropertyNames.AuthorName);
            }
        }
        /// <summary>
        /// SrcFilePath and FirstPageUrl store separate strings even though their fields carry the
        /// same summary; this class never derives one from the other.
        /// </summary>
        public string SrcFilePath
        {
            get { return src_file_path; }
            set
            {
                if (string.Equals(src_file_path,value, StringComparison.Ordinal))
                    return;
                src_file_path = value;
                OnPropertyChanged(PropertyNames.SrcFilePath);
            }
        }
        public string FirstPageUrl
        {
            get { return firstpageurl; }
            set
            {
                if (string.Equals(firstpageurl,value, StringComparison.Ordinal))
                    return;
                firstpageurl = value;
                OnPropertyChanged(PropertyNames.FirstPageUrl);
            }
        }

        /// <summary>
        /// GradeVersionChapter is one combined string; nothing here splits it into grade, version
        /// and chapter parts.
        /// </summary>
        public string GradeVersionChapter
        {
            get { return gradeVersionChapter; }
            set
            {
                if (string.Equals(gradeVersionChapter, value, StringComparison.Ordinal))
                    return;
                gradeVersionChapter = value;
                OnPropertyChanged(PropertyNames.GradeVersionChapter);
            }
        }
    }
}
