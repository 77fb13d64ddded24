/*
 * Keeps the same kind of local index for general downloaded resources: a MyResource table of
 * per-user records found by CourseId and UserId, and a MyResourcePath table holding each user's
 * root folder. Queries are formatted SQL with EscapeSql-quoted values read through SqlLiteHelper
 * and Serialize, and writes go through OrmSys after Convert quotes the record's text fields in
 * place. CheckRes decides whether a resource counts as present and deletes rows whose file is
 * missing, and every update and lookup method calls it first. SaveRes works out the on-disk path,
 * a numeric FileType code from the extension and the last-used time before inserting. GetResPath
 * supplies the user's root folder and creates the row when needed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using MireRa.CommonUtils.ManageFileFolder;
using MireRa.CommonUtils.Logger;
using System.IO;

namespace MireRa.CommonUtils.LocalDbManage
{
    public class MyResourceManager
    {
        #region 资源静态属性
        //png，jpg，jpeg，bmp，gif
        //doc，docx，ppt，pptx，xls，xlsx，pdf,txt
        //mp4，wmv，asf，avi，flv
        //mp3，wav，wma，m4a
        //tir，tir1
        //swf
        private static string[] Exts_Image = { "JPG", "JPEG", "BMP", "PNG", "GIF" };
        /// <summary>
        /// Upper-case extension lists that Convert(string) checks in order to pick the FileType
        /// code; an extension listed twice would get the code of the earlier list.
        /// </summary>
        private static string[] Exts_Doc = { "DOC", "DOCX", "XLS", "XLSX", "PPT", "PPTX", "TXT", "PDF" };
        /// <summary>
        /// Public, unlike the other lists, so code outside the class can read the video and audio
        /// extensions.
        /// </summary>
        public static string[] Exts_Video = { "FLV", "AVI", "WMV", "MP4", "ASF" };
        public static string[] Exts_Audio = { "MP3", "WMA", "WAV", "M4A" };
        private static string[] Exts_SWF = { "SWF" };
        private static string[] Exts_H5 = { "TIR", "TIR1" };
        #endregion
        /// <summary>
        /// 返回本地资源的全路径：如果资源存在，则返回资源资源的全路径；其他情况下都返回"0"（如文件不存在）
        /// </summary>
        /// <param name="CourseId">资源文件的CourseId</param>
        /// <param name="UserId">用户的UserId</param>
        /// <returns></returns>
        public static string CheckRes(string CourseId, string UserId)
        {
            // Rows are matched on CourseId, not ResId. Unlike other lookups here, nothing is
            // caught, so errors from the query or the delete reach the caller.
            DataTable dt = SqlLiteHelper.ExecuteDataTable(string.Format("SElECT * FROM MyResource WHERE CourseId='{0}' AND UserId='{1}'", EscapeSql(CourseId), EscapeSql(UserId)));
            List<MyResourceEx> list = dt.Serialize<MyResourceEx>();
            MyResourceEx m = list.FirstOrDefault();
            if (m != null)
            {
                string path = m.ResFullPath;
                // A path of "0" or a file missing from disk deletes the row, so later calls for
                // the same CourseId return "0" without checking the disk.
                if (path != "0" && File.Exists(path))
                {
                    return path;
                }
                else
                {
                    OrmSys.Delete<MyResourceEx>(m);
                    return "0";
                }
            }
            else
            {
                return "0";
            }
        }
        /// <summary>
        /// The optional filters default to empty strings. FileType and ClassfiitonId match by
        /// suffix ('%value') and Title by substring ('%value%'); with an empty value, '%' matches
        /// any non-null column, so rows where that column is NULL are still left out. PlatformCode
        /// is compared with =, so a null code matches only rows with an empty PlatformCode.
        /// </summary>
        public static List<MyResourceEx> GetOfflineResource(string UserId, string ChapterId, string PlatformCode, string FileType = null, string ClassfitonId = null, string Keyword = null) {
            // case_sensitive_like=ON makes SQLite's LIKE case-sensitive for ASCII letters, so
            // Keyword math does not match a Title of Math 1.
            string SQLstr = string.Format("PRAGMA case_sensitive_like=ON; SElECT * FROM MyResource WHERE ChapterId='{0}' AND UserId='{1}' AND FileType LIKE '%{2}' AND ClassfiitonId LIKE '%{3}' AND Title LIKE '%{4}%' AND PlatformCode='{5}'",
                EscapeSql(ChapterId), EscapeSql(UserId), EscapeSql(FileType == null ? "" : FileType), EscapeSql(ClassfitonId == null ? "" : ClassfitonId),
                EscapeSql(Keyword == null ? "" : Keyword), EscapeSql(PlatformCode == null ? "" : PlatformCode));
            List<MyResourceEx> mres = SqlLiteHelper.ExecuteDataTable(SQLstr).Serialize<MyResourceEx>();
            List<MyResourceEx> result = new List<MyResourceEx>();
            // Only rows whose file exists are returned; stale rows are skipped but not deleted
            // here.
            foreach (MyResourceEx f in mres) {
                string path = f.ResFullPath;
                if (path != "0" && File.Exists(path)) {
                    result.Add(f);
                }
            }
            return result;
        }
        /// <summary>
        /// 查询本地资源访问路径，查询得到为NULL时，写入默认路径
        /// </summary>
        /// <param name="UserId">用户的UserId</param>
        /// <returns></returns>
        public static string GetResPath(string UserId, string UesrName)
        {
            DataTable dt = SqlLiteHelper.ExecuteDataTable(string.Format("SElECT * FROM MyResourcePath WHERE UserId='{0}'", EscapeSql(UserId)));
            List<MyResourcePathEx> list = dt.Serialize<MyResourcePathEx>();
            MyResourcePathEx m = list.FirstOrDefault();
            // A row with an empty ResPath counts as no row and leads to the insert below.
            if (m != null && !string.IsNullOrEmpty(m.ResPath))
            {
                return m.ResPath;
            }
            else
            {
                // The default root is ApplicationRootPath joined with USERRESOURCE.
                string path = Path.Combine(ConfigAppPath.ApplicationRootPath, ConfigAppPath.USERRESOURCE);
                MyResourcePathEx mrp = new MyResourcePathEx() { UserId = UserId, UserName = UesrName, ResPath = path };
                //说明可能存在数据库已经有该数据的情况
                try
                {
                    // If Add throws an SQLiteException, the row for this UserId is read again and
                    // its path is used when it is non-empty.
                    OrmSys.Add<MyResourcePathEx>(Convert(mrp));
                }
                catch (System.Data.SQLite.SQLiteException ex)
                {
                    MyResourcePathEx mr2 = OrmSys.Serialize<MyResourcePathEx>(SqlLiteHelper.
                                                     ExecuteDataTable(string.Format("SElECT * FROM MyResourcePath WHERE UserId='{0}'", EscapeSql(UserId)))).
                                        FirstOrDefault();
                    if (mr2 != null && !string.IsNullOrEmpty(mr2.ResPath))
                    {
                        return mr2.ResPath;
                    }
                    // If the re-read finds no usable path, the exception is logged and the default
                    // path is returned even though it was not stored; other exception types are
                    // not caught.
                    Log.Error(ex);
                }
                return path;
            }
        }
        /// <summary>
        /// 保存课件资源，该资源化压缩包解压文件(如果是直接下载的资源文件，请采用SaveSoloRes方法去保存)
        /// </summary>
        /// <param name="mr"></param>
        /// <returns></returns>
        public static string SaveRes(MyResourceEx mr, bool IsAutoDownloaded = false)
        {
            string rootPath = GetResPath(mr.UserId, mr.UserName) + "\\" + mr.UserId + "\\" + ConfigAppPath.FolderName_ClassResource;
            string subPath = rootPath + "\\" + mr.CourseId + "\\" + mr.Title;
            mr.ResFullPath = rootPath + "\\" + mr.CourseId + "\\" + mr.Title;
            // FileType comes from FileExt, e.g. mp4 becomes MP4 and maps to "3"; an unknown or
            // null extension gives "0".
            mr.FileType = Convert(mr.FileExt);
            // CurrentUsedTime is set to the local time of saving, and IsAutoDownloaded stores the
            // caller's flag.
            mr.CurrentUsedTime = DateTime.Now;
            mr.IsAutoDownloaded = IsAutoDownloaded;
            // Convert quotes mr in place, so after the call the caller's Title and ResFullPath
            // hold doubled quotes while the returned subPath keeps the original text.
            OrmSys.Add<MyResourceEx>(Convert(mr));
            return subPath;
        }
        /// <summary>
        /// 根据资源的id和用户的id去删除对应的资源文件，如果操作成功返回true
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public static bool DeleteResByCourseIdAndUserId(string CourseId, string UserId)
        {
            string SQLstr = string.Format("SElECT * FROM MyResource WHERE CourseId='{0}'AND UserId='{1}'", EscapeSql(CourseId), EscapeSql(UserId));
            DataTable dt = SqlLiteHelper.ExecuteDataTable(SQLstr);
            List<MyResourceEx> list = dt.Serialize<MyResourceEx>();
            MyResourceEx mre = list.FirstOrDefault();
            if (mre != null)
            {
                // The row is removed before the file; File.Delete raises no error for a file that
                // is already gone, so a missing file still returns true.
                OrmSys.Delete<MyResourceEx>(mre);
                File.Delete(mre.ResFullPath);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 根据用户的id去删除对应的资源记录，如果批量操作成功返回true
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public static bool DeleteResByUserId(string UserId)
        {
            string SQLstr = string.Format("SElECT * FROM MyResource WHERE UserId='{0}'", EscapeSql(UserId));
            DataTable dt = SqlLiteHelper.ExecuteDataTable(SQLstr);
            List<MyResourceEx> list = dt.Serialize<MyResourceEx>();
            // Returns false only when the user has no rows; only records are deleted, the files
            // stay on disk.
            if (list.Count == 0)
            {
                return false;
            }
            foreach (MyResourceEx mre in list)
            {
                OrmSys.Delete<MyResourceEx>(mre);
            }
            return true;
        }
        /// <summary>
        /// 删除（全部本地）资源记录，如果成功则返回true
        /// </summary>
        /// <returns></returns>
        public static bool DeleteRes()
        {
            // Removes the records of all users one Delete at a time; files stay on disk, and an
            // empty table returns false.
            string SQLstr = string.Format("SElECT * FROM MyResource");
            DataTable dt = SqlLiteHelper.ExecuteDataTable(SQLstr);
            List<MyResourceEx> list = dt.Serialize<MyResourceEx>();
            if (list.Count == 0)
            {
                return false;
            }
            foreach (MyResourceEx mre in list)
            {
                OrmSys.Delete<MyResourceEx>(mre);
            }
            return true;
        }

        public static bool UpdateResCurrentUsedTime(string CourseId, string UserId, DateTime CurrentUsedTime)
        {
            // CheckRes returns "0" for a missing row or file, deleting a stale row as it goes, so
            // the update only runs for resources still on disk.
            if (CheckRes(CourseId, UserId) == "0")
            {
                return false;
            }
            string SQLstr = string.Format("SElECT * FROM MyResource WHERE CourseId='{0}'AND UserId='{1}'", EscapeSql(CourseId), EscapeSql(UserId));
            DataTable dt = SqlLiteHelper.ExecuteDataTable(SQLstr);
            List<MyResourceEx> list = dt.Serialize<MyResourceEx>();
            // CheckRes found this row just above, so FirstOrDefault is expected to find it again.
            MyResourceEx mre = list.FirstOrDefault();
            mre.CurrentUsedTime = CurrentUsedTime;
            // Convert quotes the record's text fields in place before Update writes the whole
            // record back.
            OrmSys.Update<MyResourceEx>(Convert(mre));
            return true;
        }

        public static bool UpdateChapterId(string CourseId, string UserId, string ChapterId)
        {
            // Same guard and re-read as UpdateResCurrentUsedTime; only ChapterId changes.
            if (CheckRes(CourseId, UserId) == "0")
            {
                return false;
            }
            string SQLstr = string.Format("SElECT * FROM MyResource WHERE CourseId='{0}'AND UserId='{1}'", EscapeSql(CourseId), EscapeSql(UserId));
            DataTable dt = SqlLiteHelper.ExecuteDataTable(SQLstr);
            List<MyResourceEx> list = dt.Serialize<MyResourceEx>();
            MyResourceEx mre = list.FirstOrDefault();
            mre.ChapterId = ChapterId;
            OrmSys.Update<MyResourceEx>(Convert(mre));
            return true;
        }

        public static bool UpdateResFileFullPath(string CourseId, string UserId, string newPath)
        {
            // The guard checks the file at the current path; the new path is stored without any
            // check that it exists.
            if (CheckRes(CourseId, UserId) == "0")
            {
                return false;
            }
            string SQLstr = string.Format("SElECT * FROM MyResource WHERE CourseId='{0}'AND UserId='{1}'", EscapeSql(CourseId), EscapeSql(UserId));
            DataTable dt = SqlLiteHelper.ExecuteDataTable(SQLstr);
            List<MyResourceEx> list = dt.Serialize<MyResourceEx>();
            MyResourceEx mre = list.FirstOrDefault();
            mre.ResFullPath = newPath;
            OrmSys.Update<MyResourceEx>(Convert(mre));
            return true;
        }
        /// <summary>
        /// 如果资源存在，则返回资源记录；其他情况下都返回null（如文件不存在）
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public static MyResourceEx GetFullRes(string CourseId, string UserId)
        {
            // Null means CheckRes found no usable file, and its stale row has already been
            // deleted; otherwise the freshly read row is returned.
            if (CheckRes(CourseId, UserId) == "0")
            {
                return null;
            }
            string SQLstr = string.Format("SElECT * FROM MyResource WHERE CourseId='{0}'AND UserId='{1}'", EscapeSql(CourseId), EscapeSql(UserId));
            DataTable dt = SqlLiteHelper.ExecuteDataTable(SQLstr);
            List<MyResourceEx> list = dt.Serialize<MyResourceEx>();
            return list.FirstOrDefault<MyResourceEx>();
        }
        /// <summary>
        /// 如果修改成功，则返回true
        /// </summary>
        /// <param name="MRE"></param>
        /// <returns></returns> 
        public static bool UpdateRes(MyResourceEx MRE)
        {
            // The local named ResId holds CourseId, the key the guard looks up.
            string ResId = MRE.CourseId;
            string UserId = MRE.UserId;
            //资源从网络下载到本地才执行修改
            if (CheckRes(ResId, UserId) == "0")
            {
                return false;
            }
            // Convert mutates MRE in place, so afterwards the caller's text fields hold doubled
            // quotes.
            OrmSys.Update<MyResourceEx>(Convert(MRE));
            return true;
        }

        public static bool UpdateResPath(string UserId, string UserName, string Path)
        {
            // GetResPath runs first so that a MyResourcePath row exists for the user, with the
            // default path inserted when there is none; its result is discarded and the method
            // returns true unless something throws.
            GetResPath(UserId, UserName);
            OrmSys.Update<MyResourcePathEx>(new MyResourcePathEx() { UserId = UserId, UserName = UserName, ResPath = Path });
            return true;
        }

        static string EscapeSql(string value)
        {
            // Doubles every single quote for use inside a quoted SQL literal; null is returned as
            // null.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Maps an extension without its dot to a FileType code: images "1", documents "2", video
        /// "3", audio "4", SWF "5", TIR and TIR1 "7", anything else "0". No branch returns "6". A
        /// value with a leading dot, such as .pdf, matches nothing and gives "0".
        /// </summary>
        static string Convert(string fileExt)
        {
            // Upper-casing makes the match case-insensitive; a null extension stays null, is found
            // in no list and gives "0".
            fileExt = fileExt == null ? fileExt : fileExt.ToUpper();
            if (Exts_Image.Contains(fileExt))
            {
                return "1";
            }
            else if (Exts_Doc.Contains(fileExt))
            {
                return "2";
            }
            else if (Exts_Video.Contains(fileExt))
            {
                return "3";
            }
            else if (Exts_Audio.Contains(fileExt))
            {
                return "4";
            }
            else if (Exts_SWF.Contains(fileExt))
            {
                return "5";
            }
            else if (Exts_H5.Contains(fileExt))
            {
                return "7";
            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// Quotes eight text fields in place and returns the same instance; fields such as UserId,
        /// ChapterId, Fid and Option1 to Option10 are written as given. Each call doubles again, so
        /// a'b becomes a''b after one call and a''''b after two.
        /// </summary>
        static MyResourceEx Convert(MyResourceEx m)
        {
            if (m == null)
                return m;
            m.Title = m.Title == null ? m.Title : m.Title.Replace("'", "''");
            m.ResFullPath = m.ResFullPath == null ? m.ResFullPath : m.ResFullPath.Replace("'", "''");
            m.Intro = m.Intro == null ? m.Intro : m.Intro.Replace("'", "''");
            m.CreatorName = m.CreatorName == null ? m.CreatorName : m.CreatorName.Replace("'", "''");
            m.ThumbnailUrl = m.ThumbnailUrl == null ? m.ThumbnailUrl : m.ThumbnailUrl.Replace("'", "''");
            m.DownUrl = m.DownUrl == null ? m.DownUrl : m.DownUrl.Replace("'", "''");
            m.PreviewUrl = m.PreviewUrl == null ? m.PreviewUrl : m.PreviewUrl.Replace("'", "''");
            m.UserName = m.UserName == null ? m.UserName : m.UserName.Replace("'", "''");
            return m;
        }

        /// <summary>
        /// Same in-place quoting for the root folder row, UserId included.
        /// </summary>
        static MyResourcePathEx Convert(MyResourcePathEx m)
        {
            if (m == null)
                return m;
            m.ResPath = m.ResPath == null ? m.ResPath : m.ResPath.Replace("'", "''");
            m.UserId = m.UserId == null ? m.UserId : m.UserId.Replace("'", "''");
            m.UserName = m.UserName == null ? m.UserName : m.UserName.Replace("'", "''");
            return m;
        }
    }
    /// <summary>
    /// Maps MyResource, keyed by CourseId, the column that CheckRes and the update methods look up
    /// together with UserId.
    /// </summary>
    [TableOrmAttribute("MyResource")]
    public class MyResourceEx
    {
        /// <summary>
        /// The first use of the type synchronizes the table schema through OrmSys; a failure is
        /// rethrown as a DataException without the original exception, and because it escapes a
        /// type initializer the runtime wraps it in TypeInitializationException and the type cannot
        /// be used again in the process.
        /// </summary>
        static MyResourceEx()
        {
            try
            {
                OrmSys.OrmSynchronize<MyResourceEx>();
            }
            catch
            {
                throw new DataException("错误");
            }
        }




        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 128)]
        public string UserId { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 64)]
        public string PlatformCode { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 128)]
        public string UserName { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 128)]
        public string ChapterId { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 128, IsEntityKey = true, IsNullable = false)]
        public string CourseId { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 128)]
        public string ResId { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 256)]
        public string ResFullPath { get; set; }

        /// <override />
        [FileOrm(ColumnType.Bool)]
        public bool IsAutoDownloaded { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 128)]
        public string Title { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 128)]
        public string Intro { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 128)]
        public string FileSize { get; set; }

        /// <override />
        [FileOrm(ColumnType.Int)]
        public int ViewCount { get; set; }

        /// <override />
        [FileOrm(ColumnType.Int)]
        public int CollectedCount { get; set; }

        /// <override />
        [FileOrm(ColumnType.Int)]
        public int DownCount { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 128)]
        public string CreatorId { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 32)]
        public string CreatorName { get; set; }

        /// <override />
        [FileOrm(ColumnType.DateTime)]
        public DateTime? CreateTime { get; set; }

        /// <override />
        [FileOrm(ColumnType.DateTime)]
        public DateTime? ModifyTime { get; set; }

        /// <override />
        [FileOrm(ColumnType.DateTime)]
        public DateTime? CurrentUsedTime { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 128)]
        public string Fid { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 10)]
        public string FileExt { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 10)]
        public string FileType { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 128)]
        public string ThumbnailUrl { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 10)]
        public string ClassfiitonId { get; set; }

        /// <override />
        [FileOrm(ColumnType.Integer)]
        public double Score { get; set; }

        /// <override />
        [FileOrm(ColumnType.Int)]
        public int CommentCount { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 128)]
        public string DownUrl { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 128)]
        public string PreviewUrl { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 128)]
        public string Md5 { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 10)]
        public string Source { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 10)]
        public string ShareType { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 10)]
        public string Share { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 256)]
        public string ShShowSpaceUrlare { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 256)]
        public string Option1 { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 256)]
        public string Option2 { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 256)]
        public string Option3 { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 256)]
        public string Option4 { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 256)]
        public string Option5 { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 256)]
        public string Option6 { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 256)]
        public string Option7 { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 256)]
        public string Option8 { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 256)]
        public string Option9 { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 256)]
        public string Option10 { get; set; }
    }

    /// <summary>
    /// Maps MyResourcePath, one root folder per UserId, synchronized on first use in the same way
    /// as MyResourceEx.
    /// </summary>
    [TableOrmAttribute("MyResourcePath")]
    public class MyResourcePathEx
    {
        static MyResourcePathEx()
        {
            try
            {
                OrmSys.OrmSynchronize<MyResourcePathEx>();
            }
            catch
            {
                throw new DataException("错误");
            }
        }

        /// <summary>
        /// Entity key; GetResPath and its re-read after a failed Add find the row by this value.
        /// </summary>
        [FileOrm(ColumnType.Char, Lenght = 128, IsEntityKey = true)]
        public string UserId { get; set; }

        /// <summary>
        /// Root folder returned by GetResPath; an empty value is treated there as unset.
        /// </summary>
        [FileOrm(ColumnType.Char, Lenght = 256)]
        public string ResPath { get; set; }

        [FileOrm(ColumnType.Char, Lenght = 50)]
        public string UserName { get; set; }
    }
}
