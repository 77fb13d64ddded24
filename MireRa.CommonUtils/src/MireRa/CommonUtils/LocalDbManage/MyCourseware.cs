/*
 * Keeps a local SQLite index of downloaded courseware and of each user's root folder for it, and
 * keeps that index in line with what is on disk. Lookups build SELECT text with string.Format and
 * EscapeSql-quoted values, read rows through SqlLiteHelper.ExecuteDataTable and Serialize, and
 * write through OrmSys Add, Update and Delete. CheckRes decides whether a record counts as
 * present: it returns the path only when the row exists and its file is on disk, and deletes the
 * row otherwise. The update and lookup methods call CheckRes first, so calling them can remove
 * stale rows. SaveRes gets its folder from GetResPath, which inserts a default root row the first
 * time a user has none.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MireRa.CommonUtils.ManageFileFolder;

namespace MireRa.CommonUtils.LocalDbManage {
    /// <summary>
    /// Every member is static and each call issues its own queries; nothing is cached between
    /// calls.
    /// </summary>
    public class MyCoursewareManager {
        /// <summary>
        /// 返回本地资源的全路径：如果资源存在，则返回资源资源的全路径；其他情况下都返回"0"（如文件不存在）
        /// </summary>
        /// <param name="Id">资源文件的ResId</param>
        /// <param name="UserId">用户的UserId</param>
        /// <returns></returns>
        public static string CheckRes(string Id, string UserId) {
            // Any exception, whether from the query, the row mapping or the delete, is caught and
            // reported as "0", the same value used for a missing row or file.
            try {
                // EscapeSql doubles single quotes so each value stays inside its literal, e.g. Id
                // a'b becomes 'a''b'; a null argument is formatted as an empty string, so it
                // matches only rows whose column is empty.
                string SQLstr = string.Format("SElECT * FROM MyCourseware WHERE  Id='{0}' AND UserId='{1}'", EscapeSql(Id), EscapeSql(UserId));
                DataTable dt = SqlLiteHelper.ExecuteDataTable(SQLstr);
                List<MyCoursewareEx> list = dt.Serialize<MyCoursewareEx>();
                MyCoursewareEx mre = list.FirstOrDefault();
                if (mre != null) {
                    string path = mre.ResFullPath;
                    // A stored path of "0" is treated the same as a file missing from disk.
                    if (path != "0" && File.Exists(path)) {
                        return path;
                    } else {
                        // The row is deleted when its file is gone, so CheckRes both checks and
                        // prunes; a later call for the same Id and UserId finds no row and returns
                        // "0" without touching the disk.
                        OrmSys.Delete<MyCoursewareEx>(mre);
                        return "0";
                    }
                } else {
                    return "0";
                }
            } catch {
                return "0";
            }
        }
        /// <summary>
        /// Returns one user's courseware for a chapter and login platform code, keeping only rows
        /// whose file still exists; stale rows are skipped here but not deleted as CheckRes does.
        /// </summary>
        public static List<MyCoursewareEx> GetOfflineCourseware(string UserId, string ChapterId, string PlatformCode) {
            string SQLstr = string.Format("PRAGMA case_sensitive_like=ON; SElECT * FROM MyCourseware WHERE ChapterId='{0}' AND UserId='{1}'  AND LoginPlantFormCode='{2}'", EscapeSql(ChapterId), EscapeSql(UserId), EscapeSql(PlatformCode));
            List<MyCoursewareEx> mres = SqlLiteHelper.ExecuteDataTable(SQLstr).Serialize<MyCoursewareEx>();
            List<MyCoursewareEx> result = new List<MyCoursewareEx>();
            foreach (MyCoursewareEx mre in mres) {
                string path = mre.ResFullPath;
                if (path != "0" && File.Exists(path)) {
                    result.Add(mre);
                }
            }
            return result;
        }
        /// <summary>
        /// 查询本地资源访问路径，查询得到为NULL时，写入默认路径
        /// </summary>
        /// <param name="UserId">用户的UserId</param>
        /// <returns></returns>
        public static string GetResPath(string UserId, string UesrName) {
            string SQLstr = string.Format("SElECT * FROM MyCoursewarePath WHERE UserId='{0}'", EscapeSql(UserId));
            DataTable dt = SqlLiteHelper.ExecuteDataTable(SQLstr);
            List<MyCoursewarePathEx> list = dt.Serialize<MyCoursewarePathEx>();
            MyCoursewarePathEx m = list.FirstOrDefault();
            // A row whose ResPath is empty counts as no row, which leads to the default path being
            // built and added.
            if (m != null && !string.IsNullOrEmpty(m.ResPath)) {
                return m.ResPath;
            } else {
                string path = Path.Combine(ConfigAppPath.ApplicationRootPath, ConfigAppPath.USERRESOURCE);
                // Convert doubles quotes in ResPath, UserId and UserName of the new row before
                // Add; the path returned to the caller is the unquoted value.
                OrmSys.Add<MyCoursewarePathEx>(Convert(new MyCoursewarePathEx() { UserId = UserId, UserName = UesrName, ResPath = path }));
                return path;
            }
        }
        /// <summary>
        /// 保存课件资源，该资源化压缩包解压文件(如果是直接下载的资源文件，请采用SaveSoloRes方法去保存)
        /// </summary>
        /// <param name="mr"></param>
        /// <returns></returns>
        public static string SaveRes(MyCoursewareEx mr, bool IsAutoDownloaded = false) {
            string rootPath = GetResPath(mr.UserId, mr.UserName) + "\\" + mr.UserId + "\\" + ConfigAppPath.FolderName_ClassResource;
            string subPath = rootPath + "\\" + mr.Id + "\\" + mr.Title;
            // The record stores the same path, but Convert then quotes mr in place, so after a
            // Title of it's.ppt the caller's mr.Title and mr.ResFullPath hold it''s while the
            // returned subPath keeps the single quote.
            mr.ResFullPath = rootPath + "\\" + mr.Id + "\\" + mr.Title;
            OrmSys.Add<MyCoursewareEx>(Convert(mr));
            return subPath;
        }
        /// <summary>
        /// 根据资源的id和用户的id去删除对应的资源文件，如果操作成功返回true
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public static bool DeleteResByCourseIdAndUserId(string Id, string UserId) {
            string SQLstr = string.Format("SElECT * FROM MyCourseware WHERE Id='{0}'AND UserId='{1}'", EscapeSql(Id), EscapeSql(UserId));
            DataTable dt = SqlLiteHelper.ExecuteDataTable(SQLstr);
            List<MyCoursewareEx> list = dt.Serialize<MyCoursewareEx>();
            MyCoursewareEx mre = list.FirstOrDefault();
            if (mre != null) {
                // The row is removed before the file; File.Delete raises no error for a file that
                // is already gone, so a row whose file is missing still returns true.
                OrmSys.Delete<MyCoursewareEx>(mre);
                File.Delete(mre.ResFullPath);
                return true;
            }
            return false;
        }
        /// <summary>
        /// 根据用户的id删除对应的资源记录，如果操作成功返回true
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public static bool DeleteResByUserId(string UserId) {
            string SQLstr = string.Format("SElECT * FROM MyCourseware WHERE UserId='{0}'", EscapeSql(UserId));
            DataTable dt = SqlLiteHelper.ExecuteDataTable(SQLstr);
            List<MyCoursewareEx> list = dt.Serialize<MyCoursewareEx>();
            // Returns false only when the user has no rows; only records are deleted, the files
            // stay on disk.
            if (list.Count == 0) {
                return false;
            }
            foreach (MyCoursewareEx mre in list) {
                OrmSys.Delete<MyCoursewareEx>(mre);
            }
            return true;
        }
        /// <summary>
        /// 删除（全部本地）资源记录，如果成功则返回true
        /// </summary>
        /// <returns></returns>
        public static bool DeleteRes() {
            // Removes the records of all users one Delete at a time; files stay on disk, and an
            // empty table returns false.
            string SQLstr = string.Format("SElECT * FROM MyCourseware");
            DataTable dt = SqlLiteHelper.ExecuteDataTable(SQLstr);
            List<MyCoursewareEx> list = dt.Serialize<MyCoursewareEx>();
            if (list.Count == 0) {
                return false;
            }
            foreach (MyCoursewareEx mre in list) {
                OrmSys.Delete<MyCoursewareEx>(mre);
            }
            return true;
        }

        public static bool UpdateResCurrentUsedTime(string Id, string UserId, DateTime CurrentUsedTime) {
            // CheckRes returns "0" for a missing row or a missing file, deleting a stale row as it
            // goes, so the update only runs for courseware still on disk.
            if (CheckRes(Id, UserId) == "0") {
                return false;
            }
            string SQLstr = string.Format("SElECT * FROM MyCourseware WHERE Id='{0}'AND UserId='{1}'", EscapeSql(Id), EscapeSql(UserId));
            DataTable dt = SqlLiteHelper.ExecuteDataTable(SQLstr);
            List<MyCoursewareEx> list = dt.Serialize<MyCoursewareEx>();
            // CheckRes found this row just above, so FirstOrDefault is expected to find it again.
            MyCoursewareEx mre = list.FirstOrDefault();
            mre.CurrentUsedTime = CurrentUsedTime;
            // Convert quotes the record's text fields in place before Update writes the whole
            // record back.
            OrmSys.Update<MyCoursewareEx>(Convert(mre));
            return true;
        }

        public static bool UpdateChapterId(string Id, string UserId, string ChapterId) {
            // Same guard and re-read as UpdateResCurrentUsedTime; only ChapterId changes.
            if (CheckRes(Id, UserId) == "0") {
                return false;
            }
            string SQLstr = string.Format("SElECT * FROM MyCourseware WHERE Id='{0}'AND UserId='{1}'", EscapeSql(Id), EscapeSql(UserId));
            DataTable dt = SqlLiteHelper.ExecuteDataTable(SQLstr);
            List<MyCoursewareEx> list = dt.Serialize<MyCoursewareEx>();
            MyCoursewareEx mre = list.FirstOrDefault();
            mre.ChapterId = ChapterId;
            OrmSys.Update<MyCoursewareEx>(Convert(mre));
            return true;
        }

        public static bool UpdateResFileFullPath(string Id, string UserId, string newPath) {
            // The guard checks the file at the current path; the new path is stored without any
            // check that it exists.
            if (CheckRes(Id, UserId) == "0") {
                return false;
            }
            string SQLstr = string.Format("SElECT * FROM MyCourseware WHERE Id='{0}'AND UserId='{1}'", EscapeSql(Id), EscapeSql(UserId));
            DataTable dt = SqlLiteHelper.ExecuteDataTable(SQLstr);
            List<MyCoursewareEx> list = dt.Serialize<MyCoursewareEx>();
            MyCoursewareEx mre = list.FirstOrDefault();
            mre.ResFullPath = newPath;
            OrmSys.Update<MyCoursewareEx>(Convert(mre));
            return true;
        }
        /// <summary>
        /// 如果资源存在，则返回资源记录；其他情况下都返回null（如文件不存在）
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public static MyCoursewareEx GetFullRes(string Id, string UserId) {
            // Null means CheckRes found no usable file, and its stale row has already been
            // deleted; otherwise the freshly read row is returned.
            if (CheckRes(Id, UserId) == "0") {
                return null;
            }
            string SQLstr = string.Format("SElECT * FROM MyCourseware WHERE Id='{0}'AND UserId='{1}'", EscapeSql(Id), EscapeSql(UserId));
            DataTable dt = SqlLiteHelper.ExecuteDataTable(SQLstr);
            List<MyCoursewareEx> list = dt.Serialize<MyCoursewareEx>();
            MyCoursewareEx m = list.FirstOrDefault<MyCoursewareEx>();
            return m;
        }
        /// <summary>
        /// 如果修改成功，则返回true
        /// </summary>
        /// <param name="MRE"></param>
        /// <returns></returns> 
        public static bool UpdateRes(MyCoursewareEx MRE) {
            string ResId = MRE.Id;
            string UserId = MRE.UserId;
            //资源从网络下载到本地才执行修改
            if (CheckRes(ResId, UserId) == "0") {
                return false;
            }
            // Convert mutates MRE in place, so afterwards the caller's object holds doubled quotes
            // in Title, ResFullPath, FilePath and UserName.
            OrmSys.Update<MyCoursewareEx>(Convert(MRE));
            return true;
        }

        public static bool UpdateResPath(string UserId, string UserName, string Path) {
            GetResPath(UserId, UserName);
            OrmSys.Update<MyResourcePathEx>(new MyResourcePathEx() { UserId = UserId, UserName = UserName, ResPath = Path });
            // Returns true whenever no exception is thrown.
            return true;
        }

        /// <summary>
        /// Doubles every single quote for use inside a quoted SQL literal; null is returned as
        /// null.
        /// </summary>
        static string EscapeSql(string value) {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Quotes Title, ResFullPath, FilePath and UserName in place and returns the same instance;
        /// each call doubles again, so a'b becomes a''b after one call and a''''b after two.
        /// </summary>
        static MyCoursewareEx Convert(MyCoursewareEx m) {
            if (m == null)
                return m;
            m.ResFullPath = m.ResFullPath == null ? m.ResFullPath : m.ResFullPath.Replace("'", "''");
            m.Title = m.Title == null ? m.Title : m.Title.Replace("'", "''");
            m.FilePath = m.FilePath == null ? m.FilePath : m.FilePath.Replace("'", "''");
            m.UserName = m.UserName == null ? m.UserName : m.UserName.Replace("'", "''");
            return m;
        }

        /// <summary>
        /// Same in-place quoting for the root folder row, UserId included.
        /// </summary>
        static MyCoursewarePathEx Convert(MyCoursewarePathEx m) {
            if (m == null)
                return m;
            m.ResPath = m.ResPath == null ? m.ResPath : m.ResPath.Replace("'", "''");
            m.UserId = m.UserId == null ? m.UserId : m.UserId.Replace("'", "''");
            m.UserName = m.UserName == null ? m.UserName : m.UserName.Replace("'", "''");
            return m;
        }
    }

    /// <summary>
    /// Maps the MyCourseware table, keyed by Id.
    /// </summary>
    [TableOrmAttribute("MyCourseware")]
    public class MyCoursewareEx {

        /// <summary>
        /// The first use of the type synchronizes the table schema through OrmSys; a failure is
        /// rethrown as a DataException and the original exception is dropped, and because it
        /// escapes a type initializer the runtime wraps it in TypeInitializationException and the
        /// type cannot be used again in the process.
        /// </summary>
        static MyCoursewareEx() {
            try {
                OrmSys.OrmSynchronize<MyCoursewareEx>();
            } catch {
                throw new DataException("错误");
            }
        }

        #region 上传课件信息

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 128, IsEntityKey = true, IsNullable = false)]
        public string Id { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 100)]
        public string Title { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 10)]
        public string FileType { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 100)]
        public string MD5 { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 100)]
        public string FilePath { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 100)]
        public string UploadTime { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 100)]
        public string ChapterId { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 100)]
        public string TextbookId { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 100)]
        public string UserId { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 100)]
        public string UserName { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 100)]
        public string IsUploading { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 200)]
        public string ThumbnailPath { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 100)]
        public string LoginPlantFormCode { get; set; }

        /// <override />
        [FileOrm(ColumnType.VarChar, Lenght = 256)]
        public string ResFullPath { get; set; }

        /// <override />
        [FileOrm(ColumnType.DateTime)]
        public DateTime? CurrentUsedTime { get; set; }

        #endregion
    }
    /// <summary>
    /// Maps MyCoursewarePath, one root folder per UserId, synchronized on first use in the same way
    /// as MyCoursewareEx.
    /// </summary>
    [TableOrmAttribute("MyCoursewarePath")]
    public class MyCoursewarePathEx {

        static MyCoursewarePathEx() {
            try {
                OrmSys.OrmSynchronize<MyCoursewarePathEx>();
            } catch {
                throw new DataException("错误");
            }
        }

        /// <summary>
        /// Entity key; GetResPath finds the row by this value.
        /// </summary>
        [FileOrm(ColumnType.Char, Lenght = 128, IsEntityKey = true)]
        public string UserId { get; set; }

        [FileOrm(ColumnType.Char, Lenght = 256)]
        public string ResPath { get; set; }

        [FileOrm(ColumnType.Char, Lenght = 50)]
        public string UserName { get; set; }
    }
}
