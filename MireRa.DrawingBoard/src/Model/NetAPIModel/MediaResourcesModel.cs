/*
 * Carries one multimedia resource entry as a plain data object: paging counters, the resource id,
 * name, file name, image, author, description, save path, size and update time. Each property only
 * reads and writes its own private field, so there is no change notification and no validation,
 * and a binding sees a value only as it stands when the binding reads it.
 */
using System.Windows;
using System.Windows.Controls;

namespace MireRa.DrawingBoard.Model.NetAPIModel
{
    /// <summary>
    /// 功能：多媒体资料
    /// </summary>
    public class MediaResourcesModel
    {
        /// <summary>
        /// The three int fields default to 0 and the string fields to null until they are assigned,
        /// so readers have to handle null text on a new object.
        /// </summary>
        private int count;
        private int currentpage;
        private int pagesize;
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
        /// Count, CurrentPage and PageSize hold paging numbers on each entry; setting them on one
        /// entry leaves every other entry unchanged.
        /// </summary>
        public int Count
        {
            get { return count; }
            set
            {
                count = value;
            }
        }

        public int CurrentPage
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
        /// <summary>
        /// Course_ware_id is stored exactly as given; nothing checks it for null or for duplicates.
        /// </summary>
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
            // File_flmoat is summarized as the resource image, while File_save_path holds a
            // separate path. The two are not linked, so changing one leaves the other as it was.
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
            // File_size and Update_time are both plain text, stored exactly as given with no
            // parsing or formatting.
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
        /// Course_ware_name is separate from File_name; the class keeps both and never copies one
        /// into the other.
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
    }
}
