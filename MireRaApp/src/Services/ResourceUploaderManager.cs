/*
 * Tracks file uploads keyed by the MD5 hash of the file's contents, so a file that is already
 * registered is not uploaded again. Upload asks the event facade for an uploader task through
 * "Func_UploadResource", hooks its completed and canceled events, and stores an entry under the
 * hash holding the task id. On completion the entry is marked uploaded and gets a course id from
 * the task info, while cancellation removes it, and both handlers find the entry by scanning for
 * the task id. Cancel asks "Func_RemoveResource" to remove the resource using the stored course
 * and task ids, then drops the entry.
 */
using MireRa.CommonUtils;
using MireRa.Framework;
using AppContext = MireRa.Framework.AppContext;
using MireRa.Framework.Events;
using MireRa.Model;
using MireRa.Transports;
using System;
using System.Collections.Generic;

namespace MireRa.Services
{
    public class ResourceUploaderManager
    {
        private static object LockObj = new object();
        private static Dictionary<string, InnerResourceUploader> resourceDict = new Dictionary<string, InnerResourceUploader>();

        /// <summary>
        /// Returns true without starting anything when the hash is already tracked, whether it is
        /// still uploading or done. Returns false only after logging an exception from hashing, the
        /// request or the bookkeeping.
        /// </summary>
        public static bool Upload(string filePath)
        {
            try
            {
                // Keying by content means two paths with identical bytes share one entry.
                string md5 = SerializableHelper.GetMD5HashFromFile(filePath);
                if (resourceDict.ContainsKey(md5))
                {
                    //已存在
                    return true;
                }


                // The chapter and book ids are taken from the current class at the moment of the
                // call.
                var args = new
                {
                    FilePath = filePath,
                    ResType = "jl06",
                    ChapterId = ClassModel.CurrentClass.ChapterId,
                    BookId = ClassModel.CurrentClass.BookId
                };

                var uploadTask = AppContext.EventFacade.Func<Uploader>("Func_UploadResource", args.ToDynamic());
                uploadTask.Canceled += Up_Canceled;
                uploadTask.Completed += Up_Completed;
                lock (LockObj)
                {
                    // The entry starts as not uploaded, so GetResourceState reports Uploading
                    // until Up_Completed sets the flag.
                    resourceDict[md5] = new InnerResourceUploader()
                    {
                        Md5 = md5,
                        FilePath = filePath,
                        IsUploaded = false,
                        TaskId = uploadTask.Id
                    };
                }

                return (uploadTask != null);
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Does nothing for a file whose hash is not tracked. CourseId is still null here if the
        /// upload has not completed.
        /// </summary>
        public static void Cancel(string filePath)
        {
            try
            {
                string md5 = SerializableHelper.GetMD5HashFromFile(filePath);
                if (resourceDict.ContainsKey(md5))
                {
                    InnerResourceUploader IResUploader = resourceDict[md5];
                    var info = new
                    {
                        CourseId = IResUploader.CourseId,
                        TaskId = IResUploader.TaskId
                    };
                    try
                    {
                        // A failure of the remove request is only logged, and the local entry is
                        // dropped anyway.
                        AppContext.EventFacade.Action("Func_RemoveResource", info.ToDynamic());
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Error(ex);
                    }

                    lock (LockObj)
                    {
                        if (resourceDict.ContainsKey(md5)) resourceDict.Remove(md5);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
            }
        }

        public static ResourceUploaderState GetResourceState(string filePath)
        {
            try
            {
                // An empty or missing path yields None without hashing anything.
                if (!string.IsNullOrEmpty(filePath) && System.IO.File.Exists(filePath))
                {
                    string md5 = SerializableHelper.GetMD5HashFromFile(filePath);
                    if (resourceDict.ContainsKey(md5))
                    {
                        return resourceDict[md5].IsUploaded ? ResourceUploaderState.Uploaded : ResourceUploaderState.Uploading;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
            }

            return ResourceUploaderState.None;
        }

        private static void Up_Completed(INetTask task)
        {
            // The handler detaches itself so it runs at most once per task.
            task.Completed -= Up_Completed;
            Uploader uploader = task as Uploader;
            try
            {
                dynamic taskInfo = uploader.TaskInfo;
                // The task id is the only link from the event back to the hash-keyed entry.
                string md5 = FindMd5ByTaskId(uploader.Id);
                resourceDict[md5].IsUploaded = true;
                // IsUploaded is already set before this dynamic read, so if Res or CourseId is
                // absent the state stays Uploaded and the error is logged.
                resourceDict[md5].CourseId = (string)taskInfo.Res.CourseId;
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
            }
        }

        private static void Up_Canceled(INetTask task)
        {
            // Detaches itself as Up_Completed does.
            task.Canceled -= Up_Canceled;
            Uploader uploader = task as Uploader;
            try
            {
                lock (LockObj)
                {
                    string md5 = FindMd5ByTaskId(uploader.Id);
                    if (resourceDict.ContainsKey(md5)) resourceDict.Remove(md5);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
            }
        }

        /// <summary>
        /// Does a linear scan of all entries and returns an empty string when no entry carries the
        /// task id.
        /// </summary>
        private static string FindMd5ByTaskId(string taskId)
        {
            string md5 = String.Empty;
            foreach (var item in resourceDict)
            {
                if (item.Value.TaskId == taskId)
                {
                    md5 = item.Key;
                    break;
                }
            }
            return md5;
        }


        /// <summary>
        /// None means the file is not tracked, or it could not be checked.
        /// </summary>
        public enum ResourceUploaderState
        {
            None,
            Uploading,
            Uploaded
        }

        /// <summary>
        /// Holds one record per tracked content hash.
        /// </summary>
        private class InnerResourceUploader
        {
            public string FilePath { get; set; }

            public string Md5 { get; set; }

            public bool IsUploaded { get; set; }

            public string TaskId { get; set; }

            public string CourseId { get; set; }
        }
    }
}
