using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.DrawingBoard.Model.NetAPIModel
{
    /// <summary>
    /// 学科工具多媒体资料
    /// </summary>
    public class PreviewSubjectToolMediaModel
    {
        /// <summary>
        /// 学科工具名称 
        /// </summary>
        private string course_ware_name;

        public string Course_ware_name
        {
            get { return course_ware_name; }
            set { course_ware_name = value; }
        }
        /// <summary>
        /// 资源类型 
        /// </summary>
        private string resource_type;

        public string Resource_type
        {
            get { return resource_type; }
            set { resource_type = value; }
        }
        /// <summary>
        /// 教材来源
        /// </summary>
        private string src_source;

        public string Src_source
        {
            get { return src_source; }
            set { src_source = value; }
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        private string update_time;

        public string Update_time
        {
            get { return update_time; }
            set { update_time = value; }
        }
        /// <summary>
        /// 多媒体描述 
        /// </summary>
        private string course_ware_describe;

        public string Course_ware_describe
        {
            get { return course_ware_describe; }
            set { course_ware_describe = value; }
        }
        /// <summary>
        /// 存储路径 
        /// </summary>
        private string file_flmoat;

        /// <summary>
        /// File_flmoat's field is summarized as a storage path, while File_save_path holds another
        /// path; both are stored as given and never compared.
        /// </summary>
        public string File_flmoat
        {
            get { return file_flmoat; }
            set { file_flmoat = value; }
        }
        /// <summary>
        /// 版权所有者 
        /// </summary>
        private string copyright_owner;

        public string Copyright_owner
        {
            get { return copyright_owner; }
            set { copyright_owner = value; }
        }
        /// <summary>
        /// 文件保存路径 
        /// </summary>
        private string file_save_path;

        public string File_save_path
        {
            get { return file_save_path; }
            set { file_save_path = value; }
        }
        /// <summary>
        /// 多媒体预览图 
        /// </summary>
        private string preview_images;

        /// <summary>
        /// Preview_images is one string and ImageUrl is a list; nothing here converts between them,
        /// so each has to be filled on its own.
        /// </summary>
        public string Preview_images
        {
            get { return preview_images; }
            set { preview_images = value; }
        }

        private List<string> imagerul;

        public List<string> ImageUrl
        {
            get
            {
                // The getter creates an empty list on the first read when none is set, so ImageUrl
                // never returns null: even after the setter stores null, the next read makes and
                // keeps a new empty list.
                if (imagerul == null)
                {
                    imagerul = new List<string>();
                }
                return imagerul;
            }
            set { imagerul = value; }
        }

        /// <summary>
        /// 文件大小 
        /// </summary>
        private string file_size;

        /// <summary>
        /// File_size is text, stored with whatever unit it came with.
        /// </summary>
        public string File_size
        {
            get { return file_size; }
            set { file_size = value; }
        }
    }
}
