using MireRa.Transports;
using System;

namespace MireRa.TaskService.ClassroomTask
{
    /// <summary>
    /// The JSON of a "Uploader_ClassroomTask" pipe message: the recorded lesson folder and whom and
    /// what it belongs to.
    /// </summary>
    [Serializable]
    public class ClassroomTaskArgs
    {
        public TeachingChapter Chapter { get; set; }

        /// <summary>
        /// The lesson's folder (zipped before the upload).
        /// </summary>
        public string FilePath { get; set; }

        public string ClassId { get; set; }

        public string ClassName { get; set; }

        public User User { get; set; }

        public ClassroomSettings Setting { get; set; }
    }

    /// <summary>
    /// The main program's Classroom_* settings: the upload URLs (CreateFidUrl, FileResumeUrl,
    /// UncompletedFilesUrl and their Edge_ forms) and where the finished lesson is registered.
    /// </summary>
    [Serializable]
    public class ClassroomSettings : ServerSetting
    {
        public string UploadClassroomUrl { get; set; }
    }
}
