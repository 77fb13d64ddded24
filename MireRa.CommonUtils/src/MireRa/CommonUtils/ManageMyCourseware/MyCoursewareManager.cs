/*
 * Keeps a per-user record of downloaded courseware in a SQLite table and checks each record
 * against the disk. Queries are built as SQL strings, with every value passed through Escape.
 * OrmSys.Serialize maps the result table into MyCoursewareEx objects, and writes go through
 * OrmSys.Add, Update and Delete. CheckRes gates the single-courseware update and fetch methods: it
 * returns the stored file path or the sentinel "0", and it removes a row whose file has gone. A
 * second table holds each user's base storage folder, which GetResPath reads or creates and
 * SaveRes builds file paths from.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using MireRa.CommonUtils.Logger;
using MireRa.CommonUtils.LocalDbManage;

namespace MireRa.CommonUtils.ManageMyCourseware
{
    public class MyCoursewareManager
    {
        /// <summary>
        /// 查询是否存在其课件
        /// </summary>
        /// <param name="Id">课件ID</param>
        /// <param name="UserId">用户ID</param>
        /// <returns>返回课件路径</returns>
        public static string CheckRes(string Id, string UserId)
        {
            // Any exception from the query, the mapping or the delete is swallowed and reported as
            // "0", the same value as a missing record, so callers cannot tell a database error
            // from an absent file.
            try
            {
                MyCoursewareEx myResourceExist = OrmSys.Serialize<MyCoursewareEx>(
                     SqlLiteHelper.ExecuteDataTable(String.Format("SElECT * FROM MyCourseware WHERE  Id='{0}' AND UserId='{1}'"
                    , Escape(Id), Escape(UserId)))).FirstOrDefault();
                //存在
                if (myResourceExist != null)
                {
                    string path = myResourceExist.ResFullPath;
                    //文件确实存在
                    if (path != "0" && File.Exists(path))
                    {
                        return path;
                    }
                    else
                    {
                        // The stale row is removed as a side effect, so a later CheckRes for the
                        // same Id and user finds no row at all.
                        OrmSys.Delete<MyCoursewareEx>(myResourceExist);
                        return "0";
                    }
                }
                return "0";
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// 获取当前章节用户的缓存课件
        /// </summary>
        /// <param name="UserId">用户ID</param>
        /// <param name="ChapterId">当前章节</param>
        /// <param name="PlatformCode">登录平台</param>
        public static List<MyCoursewareEx> GetOfflineCourseware(string UserId, string ChapterId, string PlatformCode)
        {
            var list = OrmSys.Serialize<MyCoursewareEx>(
                     SqlLiteHelper.ExecuteDataTable(
                     String.Format("PRAGMA case_sensitive_like=ON; SElECT * FROM MyCourseware WHERE ChapterId='{0}' AND UserId='{1}'  AND LoginPlantFormCode='{2}'", Escape(ChapterId), Escape(UserId), Escape(PlatformCode))));
            List<MyCoursewareEx> chapterResources = new List<MyCoursewareEx>();

            // Keeps only rows whose file is on disk; unlike CheckRes, rows with a missing file are
            // skipped but left in the table. An empty list means no matching row or no file still
            // present.
            list.ForEach(x =>
            {
                string path = x.ResFullPath;
                if (path != "0" && File.Exists(path))
                {
                    chapterResources.Add(x);
                }
            });
            return chapterResources;
        }

        /// <summary>
        /// 获取资源存储的文件夹目录
        /// </summary>
        /// <param name="UserId">用户ID</param>
        /// <param name="UesrName">用户名称</param>
        public static string GetResPath(string UserId, string UesrName)
        {
            MyCoursewarePathEx myCoursewarePath = OrmSys.Serialize<MyCoursewarePathEx>(
                     SqlLiteHelper.ExecuteDataTable(String.Format("SElECT * FROM MyCoursewarePath WHERE UserId='{0}'", Escape(UserId))))
                                                              .FirstOrDefault();
            // A row with a null or empty ResPath is treated like no row and falls through to the
            // default.
            if (myCoursewarePath != null && !string.IsNullOrEmpty(myCoursewarePath.ResPath))
            {
                return myCoursewarePath.ResPath;
            }
            // The default is a Users folder beside the running assembly: an assembly in C:\App
            // gives C:\App\Users. A row is inserted so later calls read this value from the table.
            var resPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Users";
            OrmSys.Add(Convert(new MyCoursewarePathEx { UserId = UserId, UserName = UesrName, ResPath = resPath }));
            return resPath;
        }

        /// <summary>
        /// 存储课件
        /// </summary>
        /// <param name="mr">课件信息</param>
        public static string SaveRes(MyCoursewareEx mr, bool IsAutoDownloaded = false)
        {
            var basePath = GetResPath(mr.UserId, mr.UserName) + "\\" + mr.UserId;
            string storePath = basePath + "\\" + mr.Id + "\\" + mr.Title;
            mr.ResFullPath = basePath + "\\" + mr.Id + "\\" + mr.Title;

            // Only the row is written and no folder or file is created. The file has to be placed
            // at the returned path before CheckRes will report it; until then CheckRes returns "0"
            // and deletes this row.
            OrmSys.Add(Convert(mr));

            return storePath;
        }


        /// <summary>
        /// 删除课件
        /// </summary>
        /// <param name="Id">课件编号</param>
        public static bool DeleteResByCourseIdAndUserId(string Id, string UserId)
        {
            MyCoursewareEx mr = OrmSys.Serialize<MyCoursewareEx>(
                                     SqlLiteHelper.ExecuteDataTable(String.Format("SElECT * FROM MyCourseware WHERE Id='{0}'AND UserId='{1}'", Escape(Id), Escape(UserId)))).FirstOrDefault();
            if (mr != null)
            {
                // The row is removed before the file. If File.Delete throws, for example on a null
                // or invalid ResFullPath, the exception escapes with the row already gone; an
                // already absent file does not throw.
                OrmSys.Delete<MyCoursewareEx>(mr);
                File.Delete(mr.ResFullPath);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 删除某用户课件
        /// </summary>
        /// <param name="UserId">用户编号</param>
        public static bool DeleteResByUserId(string UserId)
        {
            List<MyCoursewareEx> mrList = OrmSys.Serialize<MyCoursewareEx>(
                                     SqlLiteHelper.ExecuteDataTable(String.Format("SElECT * FROM MyCourseware WHERE UserId='{0}'", Escape(UserId))));
            // Returns false when the user has no rows. Only table rows are deleted; the downloaded
            // files stay on disk.
            if (mrList.Count == 0) return false;
            foreach (MyCoursewareEx MyRsource in mrList)
            {
                OrmSys.Delete<MyCoursewareEx>(MyRsource);
            }
            return true;
        }

        /// <summary>
        /// 更新课件最近访问时间
        /// </summary>
        /// <param name="Id">课件编号</param>
        /// <param name="CurrentUsedTime">最近访问时间</param>
        public static bool UpdateResCurrentUsedTime(string Id, string UserId, DateTime CurrentUsedTime)
        {
            // CheckRes also deletes the row when its file is missing, so false here can mean the
            // record was just removed.
            if (CheckRes(Id, UserId) == "0")
            {
                return false;
            }

            // The row is read again because CheckRes returns only the path; it was found with a
            // file on disk a moment earlier.
            var coursewareEx = OrmSys.Serialize<MyCoursewareEx>(
                                     SqlLiteHelper.ExecuteDataTable(String.Format("SElECT * FROM MyCourseware WHERE Id='{0}'AND UserId='{1}'", Escape(Id), Escape(UserId)))).FirstOrDefault();
            coursewareEx.CurrentUsedTime = CurrentUsedTime;
            OrmSys.Update(
                Convert(coursewareEx));
            return true;
        }

        /// <summary>
        /// 更新课件章节ID
        /// </summary>
        public static bool UpdateChapterId(string Id, string UserId, string ChapterId)
        {
            if (CheckRes(Id, UserId) == "0")
            {
                return false;
            }
            var coursewareEx = OrmSys.Serialize<MyCoursewareEx>(
                                     SqlLiteHelper.ExecuteDataTable(String.Format("SElECT * FROM MyCourseware WHERE Id='{0}'AND UserId='{1}'", Escape(Id), Escape(UserId)))).FirstOrDefault();
            coursewareEx.ChapterId = ChapterId;
            OrmSys.Update(
                Convert(coursewareEx));
            return true;
        }

        /// <summary>
        /// 更新课件全路径
        /// </summary>
        /// <param name="Id">课件编号</param>
        /// <param name="newPath">新路径</param>
        public static bool UpdateResFileFullPath(string Id, string UserId, string newPath)
        {
            if (CheckRes(Id, UserId) == "0")
            {
                return false;
            }

            // Only ResFullPath changes, and the new path is not checked, so a path with no file
            // behind it makes the next CheckRes delete this row.
            MyCoursewareEx res = OrmSys.Serialize<MyCoursewareEx>(
                                     SqlLiteHelper.ExecuteDataTable(String.Format("SElECT * FROM MyCourseware WHERE Id='{0}'AND UserId='{1}'", Escape(Id), Escape(UserId)))).FirstOrDefault();
            res.ResFullPath = newPath;
            OrmSys.Update(
                Convert(res));
            return true;
        }

        /// <summary>
        /// 获取课件全路径
        /// </summary>
        /// <param name="Id">课件编号</param>
        /// <returns>课件全路径</returns>
        public static MyCoursewareEx GetFullRes(string Id, string UserId)
        {
            // Returns null both when no row exists and when the file is missing; in the second
            // case the row is deleted first.
            if (CheckRes(Id, UserId) == "0")
            {
                return null;
            }
            return OrmSys.Serialize<MyCoursewareEx>(
                                     SqlLiteHelper.ExecuteDataTable(String.Format("SElECT * FROM MyCourseware WHERE Id='{0}'AND UserId='{1}'", Escape(Id), Escape(UserId)))).FirstOrDefault();
        }

        /// <summary>
        /// 更新课件
        /// </summary>
        /// <param name="MRE">课件信息</param>
        public static bool UpdateRes(MyCoursewareEx MRE)
        {
            string Id = MRE.Id, userId = MRE.UserId;
            // The check uses MRE's Id and UserId, so MRE is passed whole to OrmSys.Update only
            // when the stored record for that pair still has its file on disk.
            if (CheckRes(Id, userId) == "0")
            {
                return false;
            }
            OrmSys.Update(
                Convert(MRE));
            return true;
        }

        /// <summary>
        /// 更新资源路径
        /// </summary>
        /// <param name="UserId">用户编号</param>
        /// <param name="Path">新路径</param>
        public static bool UpdateResPath(string UserId, string UserName, string Path)
        {
            // Called for its side effect: when the user has no path row, it inserts a default one,
            // so the following update has a row with this UserId to change.
            GetResPath(UserId, UserName);
            OrmSys.Update(
                Convert(new MyCoursewarePathEx { UserId = UserId, UserName = UserName, ResPath = Path }));
            return true;
        }

        private static string Escape(string value)
        {
            // Doubles each single quote so the value stays inside the quoted SQL literal, e.g. a'b
            // becomes a''b. Null is returned as is, and String.Format then writes it as an empty
            // string.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the same instance unchanged; both overloads only pass the object through to
        /// OrmSys.
        /// </summary>
        private static MyCoursewareEx Convert(MyCoursewareEx m)
        {
            return m;
        }

        private static MyCoursewarePathEx Convert(MyCoursewarePathEx m)
        {
            return m;
        }
    }

    #region MyResourceEx

    /// <summary>
    ///     我的资源数据表映射
    /// </summary>
    [TableOrm("MyCourseware")]
    public class MyCoursewareEx
    {
        /// <summary>
        /// Runs once, before the first use of the type, and calls OrmSys.OrmSynchronize for it. Any
        /// failure is replaced by a DataException without the original exception; because this is a
        /// static constructor, the runtime wraps that in TypeInitializationException and the type
        /// stays unusable for the rest of the process.
        /// </summary>
        static MyCoursewareEx()
        {
            try
            {
                OrmSys.OrmSynchronize<MyCoursewareEx>();
            }
            catch
            {
                throw new DataException("错误");
            }
        }

        /// <summary>
        ///     资源标识
        /// </summary>
        [FileOrm(ColumnType.VarChar, Lenght = 128, IsEntityKey = true, IsNullable = false)]
        public string Id { get; set; }

        /// <summary>
        ///     课件名称
        /// </summary>
        [FileOrm(ColumnType.VarChar, Lenght = 100)]
        public string Title { get; set; }

        /// <summary>
        ///     课件类型
        /// </summary>
        [FileOrm(ColumnType.VarChar, Lenght = 10)]
        public string FileType { get; set; }

        /// <summary>
        ///     MD5
        /// </summary>
        [FileOrm(ColumnType.VarChar, Lenght = 100)]
        public string MD5 { get; set; }

        /// <summary>
        ///     文件存储路径
        /// </summary>
        [FileOrm(ColumnType.VarChar, Lenght = 100)]
        public string FilePath { get; set; }

        /// <summary>
        ///     资源上传时间
        /// </summary>
        [FileOrm(ColumnType.VarChar, Lenght = 100)]
        public string UploadTime { get; set; }

        /// <summary>
        ///     资源章节ID
        /// </summary>
        [FileOrm(ColumnType.VarChar, Lenght = 100)]
        public string ChapterId { get; set; }

        /// <summary>
        /// Stored like the other text columns, but none of the manager's queries filter on it.
        /// </summary>
        [FileOrm(ColumnType.VarChar, Lenght = 100)]
        public string TextbookId { get; set; }

        /// <summary>
        ///     用户ID
        /// </summary>
        [FileOrm(ColumnType.VarChar, Lenght = 100)]
        public string UserId { get; set; }

        /// <summary>
        ///     用户姓名
        /// </summary>
        [FileOrm(ColumnType.VarChar, Lenght = 100)]
        public string UserName { get; set; }

        /// <summary>
        ///     是否正在上传
        /// </summary>
        [FileOrm(ColumnType.VarChar, Lenght = 100)]
        public string IsUploading { get; set; }

        /// <summary>
        ///     图片路径
        /// </summary>
        [FileOrm(ColumnType.VarChar, Lenght = 200)]
        public string ThumbnailPath { get; set; }

        /// <summary>
        ///     登录平台
        /// </summary>
        [FileOrm(ColumnType.VarChar, Lenght = 100)]
        public string LoginPlantFormCode { get; set; }

        /// <summary>
        ///     课件下载后的文件存储路径
        /// </summary>
        [FileOrm(ColumnType.VarChar, Lenght = 256)]
        public string ResFullPath { get; set; }

        /// <summary>
        ///     最近访问时间
        /// </summary>
        [FileOrm(ColumnType.DateTime)]
        public DateTime? CurrentUsedTime { get; set; }
    }

    /// <summary>
    ///     资源存储的基础路径映射
    /// </summary>
    [TableOrm("MyCoursewarePath")]
    public class MyCoursewarePathEx
    {
        /// <summary>
        /// Same one-time synchronization and failure behaviour as MyCoursewareEx. UserId is the key
        /// column, and GetResPath uses only the first row found for a user.
        /// </summary>
        static MyCoursewarePathEx()
        {
            try
            {
                OrmSys.OrmSynchronize<MyCoursewarePathEx>();
            }
            catch
            {
                throw new DataException("错误");
            }
        }

        /// <summary>
        ///     用户标识
        /// </summary>
        [FileOrm(ColumnType.Char, Lenght = 128, IsEntityKey = true)]
        public string UserId { get; set; }

        /// <summary>
        ///     资源路径
        /// </summary>
        [FileOrm(ColumnType.Char, Lenght = 256)]
        public string ResPath { get; set; }

        /// <summary>
        ///     用户姓名
        /// </summary>
        [FileOrm(ColumnType.Char, Lenght = 50)]
        public string UserName { get; set; }
    }

    #endregion
}
