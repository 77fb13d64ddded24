using MireRa.Transports;
using System;

namespace MireRa.Core.Transports
{
    /// <summary>
    /// Uploads a lesson package like any file (the resumable upload of Uploader) and keeps the
    /// server's file id in the task's ClassroomUploadFileInfo, which Completed sends as the
    /// lesson's resource id.
    /// </summary>
    public class ClassroomUploader : Uploader
    {
        private readonly ClassroomUploadFileInfo classroomFileInfo;

        public ClassroomUploader(ClassroomTaskInfo info, ClassroomUploadFileInfo classroomFileInfo)
            : base(info)
        {
            this.classroomFileInfo = classroomFileInfo;
        }

        /// <summary>
        /// The lesson folder is zipped (Prepare) first: the base upload looks for the file to send
        /// before it prepares. A failed zip ends the task in Error.
        /// </summary>
        protected override void Upload(bool isRetry = false)
        {
            try
            {
                InnerInfo.Prepare();
            }
            catch (Exception ex)
            {
                Logger.Log.Warning("上传失败!" + ex.ToString());
                State = TaskState.Error;
                return;
            }
            base.Upload(isRetry);
        }

        public override bool HttpResumeUpload()
        {
            bool ret = base.HttpResumeUpload();
            classroomFileInfo.fId = UploadFileInfo.FId;
            classroomFileInfo.FilePos = UploadFileInfo.FilePos;
            return ret;
        }
    }
}
