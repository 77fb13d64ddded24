/*
 * Holds the details shown when one demo courseware is previewed: its ids, names, chapter data,
 * source, author, counts, size, paths, preview images, and grade, version and subject ids. It is a
 * plain data object with no change notification, and each property maps straight onto its private
 * field. Every string field starts as "" rather than null and the image list starts empty, so a
 * newly built object can be read and bound without null checks.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.DrawingBoard.Model.NetAPIModel
{
    /// <summary>
    /// 功能：演示课件预览
    /// </summary>
    public class PreviewCoursewareModel
    {
        string coursewareId = "";
        string coursewarename = "";
        string chapter = "";
        string src_source = "";
        string updatedate = "";
        string file_size = "";
        string coursewaredescribe = "";
        string viewnumber = "";
        string downloadnumber = "";
        string authorname = "";
        /// <summary>
        /// 访问路径
        /// </summary>
        string displayurl = "";
        /// <summary>
        /// 磁盘路径
        /// </summary>
        string file_save_path = "";
        
        /// <summary>
        /// 图片之间用分号隔开
        /// </summary>
        string preview_images = "";

        /// <summary>
        /// The list is created once per instance. The ImageUrl setter can swap it for another list
        /// or for null, and after that readers get whatever was assigned.
        /// </summary>
        List<string> image = new List<string>();

        string completechaptername = "";
        string schoolstage = "";
        string difficultynumber = "";
        string learntime = "";
        string copyrightowner = "";

        string file_format = "";
        string file_path = "";


        string gradeId = "";
        string versionId = "";
        string subjectId = "";
        /// <summary>
        /// 课件ID
        /// </summary>
        public string CoursewareId
        {
            get { return coursewareId; }
            set { coursewareId = value; }
        }
        /// <summary>
        /// 课件名称
        /// </summary>
        public string CoursewareName
        {
            get { return coursewarename; }
            set { coursewarename = value; }
        }
        /// <summary>
        /// 章节
        /// </summary>
        public string Chapter
        {
            get { return chapter; }
            set { chapter = value; }
        }
        /// <summary>
        /// 教材来源
        /// </summary>
        public string SrcSource
        {
            get { return src_source; }
            set { src_source = value; }
        }
        /// <summary>
        /// 创建时间 
        /// </summary>
        public string UpdateDate
        {
            // UpdateDate is text here, unlike the DateTime in DemoCoursewareModel, so no date
            // parsing or comparison happens on this class.
            get { return updatedate; }
            set { updatedate = value; }
        }
        /// <summary>
        /// 文件大小 
        /// </summary>
        public string Size
        {
            // Size reads and writes the field file_size, so the property name does not match the
            // field name.
            get { return file_size; }
            set { file_size = value; }
        }
        /// <summary>
        /// 课件描述
        /// </summary>
        public string CoursewareDescribe
        {
            get { return coursewaredescribe; }
            set { coursewaredescribe = value; }
        }
        /// <summary>
        /// 浏览次数
        /// </summary>
        public string ViewNumber
        {
            get { return viewnumber; }
            set { viewnumber = value; }
        }
        /// <summary>
        /// 下载次数
        /// </summary>
        public string DownloadNumber
        {
            get { return downloadnumber; }
            set { downloadnumber = value; }
        }
        /// <summary>
        /// 作者
        /// </summary>
        public string AuthorName
        {
            get { return authorname; }
            set { authorname = value; }
        }
        /// <summary>
        /// 访问路径
        /// </summary>
        public string DisplayUrl
        {
            // DisplayUrl and File_save_path are independent strings; setting one leaves the other
            // unchanged.
            get { return displayurl; }
            set { displayurl = value; }
        }
        /// <summary>
        /// 磁盘路径
        /// </summary>
        public string File_save_path
        {
            get { return file_save_path; }
            set { file_save_path = value; }
        }
        /// <summary>
        /// 预览图片
        /// </summary>
        public string PreviewImages
        {
            // PreviewImages is kept as one string and ImageUrl as a list. This class does not
            // split the one into the other, so code that fills the object has to keep both in
            // step.
            get { return preview_images; }
            set { preview_images = value; }
        }

        public List<string> ImageUrl
        {
            get { return image; }
            set { image = value; }
        }

        /// <summary>
        /// 章节名称
        /// </summary>
        public string CompletechapterName
        {
            get { return completechaptername; }
            set { completechaptername = value; }
        }
        /// <summary>
        /// 学段
        /// </summary>
        public string SchoolstAge
        {
            // SchoolstAge keeps its unusual capitalization, and bindings must use it exactly as it
            // is written.
            get { return schoolstage; }
            set { schoolstage = value; }
        }
        /// <summary>
        /// 难度
        /// </summary>
        public string DifficultyNumber
        {
            // DifficultyNumber and LearnTime are strings, so a value such as "3" or "45" stays
            // text until a caller converts it.
            get { return difficultynumber; }
            set { difficultynumber = value; }
        }
        /// <summary>
        /// 时长
        /// </summary>
        public string LearnTime
        {
            get { return learntime; }
            set { learntime = value; }
        }
        /// <summary>
        /// 版权拥有者
        /// </summary>
        public string CopyrightOwner
        {
            get { return copyrightowner; }
            set { copyrightowner = value; }
        }
        /// <summary>
        /// 视频格式
        /// </summary>
        public string File_format
        {
            get { return file_format; }
            set { file_format = value; }
        }
        /// <summary>
        /// File_path is separate from File_save_path; the class stores both independently and never
        /// derives one from the other.
        /// </summary>
        public string File_path
        {
            get { return file_path; }
            set { file_path = value; }
        }
        /// <summary>
        /// GradeId, VersionId and SubjectId default to "" and are stored as text, so a missing id
        /// reads as empty rather than null.
        /// </summary>
        public string GradeId
        {
            get { return gradeId; }
            set { gradeId = value; }
        }
        public string VersionId
        {
            get { return versionId; }
            set { versionId = value; }
        }
        public string SubjectId
        {
            get { return subjectId; }
            set { subjectId = value; }
        }
    }
}
