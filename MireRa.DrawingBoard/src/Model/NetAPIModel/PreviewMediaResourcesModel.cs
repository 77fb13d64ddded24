/*
 * Holds the details shown when one multimedia resource is previewed: its id, names, image, author,
 * description, paths, size, update time, type and subtype, view and download counts, run time and
 * an image list. It is a plain data object with no change notification or validation, and each
 * property passes straight through to its own private field. The string fields start as null while
 * the image list starts empty, so only the list is non-null before anything is assigned.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.DrawingBoard.Model.NetAPIModel
{
    /// <summary>
    /// 功能：多媒体资料预览
    /// </summary>
    public class PreviewMediaResourcesModel
    {
        private string course_ware_id;
        /// <summary>
        /// 资源文件名
        /// </summary>
        private string file_name;
        /// <summary>
        /// 资源图片
        /// </summary>
        private string file_flmoat;
        /// <summary>
        /// 资源作者
        /// </summary>
        private string course_ware_author;
        /// <summary>
        /// 资源描述
        /// </summary>
        private string course_ware_describe;
        /// <summary>
        /// 资源路径
        /// </summary>
        private string file_save_path;
        /// <summary>
        /// 资源大小
        /// </summary>
        private string file_size;
        /// <summary>
        /// 更新时间
        /// </summary>
        private string update_time;
        private string course_ware_name;
        /// <summary>
        /// 资源类型
        /// </summary>
        private string resource_type;
        /// <summary>
        /// 资源类型子分类
        /// </summary>
        private string resource_type_son;
        /// <summary>
        /// 课件浏览次数
        /// </summary>
        private string view_number;
        /// <summary>
        /// 课件下载次数
        /// </summary>
        private string download_number;

        /// <summary>
        /// file_path backs File_Path, with a capital P, which is a different property from
        /// File_save_path.
        /// </summary>
        private string file_path;

        /// <summary>
        /// runTime backs RunTime and holds text, so a duration stays in whatever form it was
        /// assigned.
        /// </summary>
        private string runTime;
        public string Course_ware_id
        {
            get
            {
                return this.course_ware_id;
            }
            set
            {
                this.course_ware_id = value;
            }
        }
        /// <summary>
        /// 资源文件名
        /// </summary>
        public string File_name
        {
            get
            {
                return this.file_name;
            }
            set
            {
                this.file_name = value;
            }
        }
        /// <summary>
        /// 资源图片
        /// </summary>
        public string File_flmoat
        {
            // File_flmoat holds the image text as given; nothing links it to LstImg.
            get
            {
                return this.file_flmoat;
            }
            set
            {
                this.file_flmoat = value;
            }
        }
        /// <summary>
        /// 资源作者
        /// </summary>
        public string Course_ware_author
        {
            get
            {
                return this.course_ware_author;
            }
            set
            {
                this.course_ware_author = value;
            }
        }
        /// <summary>
        /// 资源描述
        /// </summary>
        public string Course_ware_describe
        {
            get
            {
                return this.course_ware_describe;
            }
            set
            {
                this.course_ware_describe = value;
            }
        }
        /// <summary>
        /// 资源路径
        /// </summary>
        public string File_save_path
        {
            get
            {
                return this.file_save_path;
            }
            set
            {
                this.file_save_path = value;
            }
        }
        /// <summary>
        /// 资源大小
        /// </summary>
        public string File_size
        {
            // File_size and Update_time are stored as text with no parsing, so any unit or date
            // format is kept as it was given.
            get
            {
                return this.file_size;
            }
            set
            {
                this.file_size = value;
            }
        }
        /// <summary>
        /// 更新时间
        /// </summary>
        public string Update_time
        {
            get
            {
                return this.update_time;
            }
            set
            {
                this.update_time = value;
            }
        }
        /// <summary>
        /// Course_ware_name and File_name are separate fields, and neither is filled from the
        /// other.
        /// </summary>
        public string Course_ware_name
        {
            get
            {
                return this.course_ware_name;
            }
            set
            {
                this.course_ware_name = value;
            }
        }
        /// <summary>
        /// 资源类型
        /// </summary>
        public string Resource_type
        {
            // Resource_type and Resource_type_son are free text; nothing here checks that the
            // subtype belongs to the type.
            get { return resource_type; }
            set { resource_type = value; }
        }
        /// <summary>
        /// 资源类型子分类
        /// </summary>
        public string Resource_type_son
        {
            get { return resource_type_son; }
            set { resource_type_son = value; }
        }
        /// <summary>
        /// 课件浏览次数
        /// </summary>
        public string View_number
        {
            // The view and download counts are strings; compared as text, "10" sorts before "9",
            // so numeric ordering needs a conversion first.
            get { return view_number; }
            set { view_number = value; }
        }
        /// <summary>
        /// 课件下载次数
        /// </summary>
        public string Download_number
        {
            get { return download_number; }
            set { download_number = value; }
        }

        /// <summary>
        /// The list field is created with the instance. Assigning null through LstImg replaces it,
        /// and after that reads return null.
        /// </summary>
        private List<string> _lstImg = new List<string>();
        public List<string> LstImg
        {
            get { return this._lstImg; }
            set { this._lstImg = value; }
        }

        /// <summary>
        /// File_Path differs from File_save_path in both name and field, and the class keeps the
        /// two independent.
        /// </summary>
        public string File_Path
        {
            get { return file_path; }
            set { file_path = value; }
        }

        public string RunTime
        {
            get
            {
                return runTime;
            }
            set
            {
                runTime = value;
            }
        }
    }
}
