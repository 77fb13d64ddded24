/*
 * Packages a folder of lesson data for upload and then registers the uploaded lesson with the
 * server. A Create overload fills ClassroomTaskInfo. Prepare zips the folder into a temp file and
 * records its size. CreateTask hands the task to a ClassroomUploader. Completed builds an
 * UploadClassroomModel and posts it to UploadClassroomUrl, keeping the returned id in ClassRoomId.
 * UploadFileInfo2 is the state shared across these steps: Create seeds it with the user's
 * credentials, Prepare sets its fileSize, the uploader receives it, and Completed reads its fId as
 * the resource id. Completed dereferences User and SelectChapter, so Create must run before it.
 */
using MireRa.TaskService.ClassroomTask;
using MireRa.Transports;
using MireRa.CommonUtils;
using ICSharpCode.SharpZipLib.Zip;
using MireRa.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace MireRa.Core.Transports
{
    /// <summary>
    /// 准备输入数据
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BaseUploaderTaskInfo<T> :
        MireRa.Transports.UploaderInfo<T>
    {

        /// <summary>
        /// Chapter chosen for the lesson, stored by Create through Clone. Completed copies its
        /// chapter, subject and textbook ids and names into the model.
        /// </summary>
        public TeachingChapter SelectChapter { get; set; }

   


        /// <summary>
        /// User stored by Create through Clone. Completed and UploadClassroom read its id, real
        /// name, session id and platform codes from here, not from the caller's object.
        /// </summary>
        public User User { get; set; }
    }




    /// <summary>
    /// 上传课例的信息
    /// </summary>
    public class ClassroomTaskInfo
        : BaseUploaderTaskInfo<ClassroomTaskInfo>
    {

        /// <summary>
        /// 任务文件
        /// </summary>
        public ClassroomUploadFileInfo UploadFileInfo2 { get; set; }

        /// <summary>
        /// 上传课例数据模型
        /// </summary>
        public UploadClassroomModel Model { get; set; }


        /// <summary>
        /// Class id and name are taken from Create and sent in the registration body. ClassRoomId
        /// stays unset until Completed stores the id the server returns.
        /// </summary>
        public string ClassId { get; set; }
        public string ClassName { get; set; }
        public string ClassRoomId { get; set; }

        /// <summary>
        /// Set only after a successful zip, so repeat calls to Prepare do nothing and don't create
        /// a second zip.
        /// </summary>
        public bool HasPrepared { get; set; }

        /// <summary>
        /// Source folder as given to Create. Prepare zips it only when it exists as a directory.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Where Completed registers the lesson (the task service gets it with the settings).
        /// </summary>
        public string UploadClassroomUrl { get; set; }

        /// <summary>
        /// Fills the task and returns this for chaining. It calls base Create first and then sets
        /// UserKey, Title and Ext itself. Ext is always .zip because Prepare uploads a zip, not the
        /// folder. A null user or SelectChapter throws NullReferenceException, since both are
        /// dereferenced here.
        /// </summary>
        public ClassroomTaskInfo Create(string filePath, string id, string dispalyName, string classId, string className, User user, TeachingChapter SelectChapter)
        {

            base.Create(filePath, id, user.UserId, "", null);

            ClassId = classId;
            ClassName = className;

            this.UserKey = user.UserId;
            this.Title = dispalyName;
            this.Ext = ".zip";
            this.FilePath = filePath;

            // Taken when the task is created, not when the upload finishes. Completed sends it as
            // the class time in local time, formatted yyyy-MM-dd HH:mm:ss.
            this.CreatedDateTime = DateTime.Now;
            this.User = user.Clone();
            this.SelectChapter = SelectChapter.Clone();

            // Created here because Prepare writes fileSize into it and CreateTask passes it to the
            // uploader; both steps would fail on null without it.
            this.UploadFileInfo2 =  new ClassroomUploadFileInfo
                {
                    creatorId = user.UserId,
                    platformCode = user.PlatformCode,
                    userSessionId = user.USessionId,
                    loginPlatformCode = user.LoginPlatformCode,
                };
            return this;
        }

        /// <summary>
        /// The task service's form: the upload and lesson URLs come with the settings.
        /// </summary>
        public ClassroomTaskInfo Create(string filePath, string id, string dispalyName, string classId, string className, User user, TeachingChapter SelectChapter, ClassroomSettings setting)
        {
            // Runs the seven-argument overload first, so this form only adds Setting and the URL.
            // The seven-argument overload alone leaves UploadClassroomUrl unset unless the caller
            // assigns it.
            Create(filePath, id, dispalyName, classId, className, user, SelectChapter);
            // A null setting gets through this assignment but throws on the next line.
            this.Setting = setting;
            this.UploadClassroomUrl = setting.UploadClassroomUrl;
            return this;
        }

        public override INetTask CreateTask()
        {
            // The uploader receives this task and the shared file info; the fId in that object is
            // what Completed later sends as resourceId.
            return new ClassroomUploader(this, this.UploadFileInfo2);
        }

        /// <summary>
        /// 准备数据
        /// </summary>
        public override void Prepare()
        {
            // Once prepared, this returns at once. Otherwise it zips FilePath into a new zip file
            // and records the zip's path and size. A missing folder and a failed zip both end in
            // the same ApplicationException below.
            if (!HasPrepared)
            {
                Logger.Log.Debug("上传互动课堂-检查路径:" + FilePath);
                //检查路径
                if (Directory.Exists(FilePath))
                {
                    // The temp folder is Temp\classRoom next to the executing assembly, so the
                    // process needs write access to the application folder.
                    string savePath = Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Temp\\" + "classRoom");

                    if (!Directory.Exists(savePath))
                    {
                        Directory.CreateDirectory(savePath);
                    }

                    // A new GUID for each call keeps repeated or concurrent tasks from writing to
                    // the same zip file.
                    string tempZipFile = Path.Combine(savePath, Guid.NewGuid().ToString() + ".zip");

                    // The folder's JSON description is only logged when present; a folder without
                    // it is still zipped and uploaded.
                    if (File.Exists(Path.Combine(FilePath, "IntelligetClass.json")))
                    {
                        Logger.Log.Debug("上传互动课堂-JSON:\r\n" + File.ReadAllText(Path.Combine(FilePath, "IntelligetClass.json")));
                    }


                    // ZiplibHelper.ZipFileDictory does the zipping in the next step, not this
                    // class's ZipDir. A false return falls through to the exception.
                    Logger.Log.Debug("上传互动课堂-压缩中");

                    //压缩目标文件夹
                    if (ZiplibHelper.ZipFileDictory(FilePath, tempZipFile))
                    {

                        Logger.Log.Debug("上传互动课堂-压缩完成:" + FilePath);

                        var fileInfo = new FileInfo(tempZipFile);

                        // The shared file info and the base FileSize both take the zip's length.
                        // For example, a zip of 2,400,000 bytes sets both to 2400000.
                        UploadFileInfo2.fileSize = fileInfo.Length;

                        // From here on, FileName points at the zip while FilePath still holds the
                        // source folder.
                        this.FileName = tempZipFile;
                        this.FileSize = fileInfo.Length;

                        // The flag is set last, after every field is filled, so any failure before
                        // it leaves the task unprepared and a retry zips again.
                        this.HasPrepared = true;
                        return;
                    }

                }
                // Reached when FilePath is not a directory or zipping returned false; the message
                // carries the path.
                throw new ApplicationException("压缩失败!" + FilePath);
            }
        }

        /// <summary>
        /// Builds the registration model from state set by Create plus UploadFileInfo2.fId, which
        /// nothing in this class assigns. Context is always "1". The model is kept in Model even if
        /// the post fails.
        /// </summary>
        public override void Completed()
        {
            Model = new UploadClassroomModel()
            {
                ClassId = ClassId,
                ClassName = ClassName,
                ChapterId = SelectChapter.ChapterId,
                ChapterName = SelectChapter.ChapterName,
                Context = "1",
                ClassTime = CreatedDateTime,
                Creator = User.RealName,
                CreatorId = User.UserId,
                ResourceId = UploadFileInfo2.fId,
                SubjectId = SelectChapter.SubjectId,
                SubjectName = SelectChapter.SubjectName,
                TextbookId = SelectChapter.TextbookId,
                TextbookName = SelectChapter.TextbookName,
                Title = Title,
            };


            try
            {
                // ClassRoomId changes only when the post and the response parsing both succeed.
                this.ClassRoomId = UploadClassroom(Model, User);
            }
            catch (Exception ex)
            {
                // Logs the error and rethrows it, so the caller still sees the failure.
                Logger.Log.Error("上传互动课堂发生异常：", ex);

                throw ex;
            }
        }

        /// <summary>
        /// Registers the uploaded lesson at UploadClassroomUrl (the body the main program's
        /// ClassroomManager.UploadClassroom sends) and returns the server's id for it.
        /// </summary>
        private string UploadClassroom(UploadClassroomModel classroom, User user)
        {
            // Builds the body by hand rather than serializing the model, so the model's
            // JsonProperty names don't apply here. The class name goes out as classname, while the
            // model maps it to className. Creator fields come from the user argument, and the
            // model's Id and FileExt are not sent.
            JObject jsonObj = new JObject(
                 new JProperty("classId", classroom.ClassId),
                 new JProperty("classname", classroom.ClassName),
                 new JProperty("textbookId", classroom.TextbookId),
                 new JProperty("textbookName", classroom.TextbookName),
                 new JProperty("subjectId", classroom.SubjectId),
                 new JProperty("subjectName", classroom.SubjectName),
                 new JProperty("chapterId", classroom.ChapterId),
                 new JProperty("chapterName", classroom.ChapterName),
                 new JProperty("title", classroom.Title),
                 new JProperty("context", classroom.Context),
                 new JProperty("createUserid", user.UserId),
                 new JProperty("creator", user.RealName),
                 new JProperty("resourceId", classroom.ResourceId),
                 new JProperty("classTime", classroom.ClassTime.ToString("yyyy-MM-dd HH:mm:ss")),
                 new JProperty("userSessionId", user.USessionId),
                 new JProperty("loginPlatformCode", user.LoginPlatformCode),
                 new JProperty("platformCode", user.PlatformCode)
             );
            // Posts with a 10,000 ms timeout (10 * 1000) and a UTF-8 JSON content type.
            JsonResultAgent res = HttpHelperEx.HttpPostAgent(UploadClassroomUrl, jsonObj.ToString(), 10 * 1000, "application/json;charset=utf-8");
            // Expects a response shaped like {"data":{"cid":...}}. If data is missing, GetValue
            // returns null and calling Value on it throws. If cid is missing, the result is null.
            return res.JObject.GetValue("data").Value<string>("cid");
        }

        /// <summary>
        /// 压缩文件目录下的所有
        /// </summary>
        /// <param name="dir">文件夹路径</param>
        /// <param name="zipFilePath"></param>
        /// <returns></returns>
        private bool ZipDir(string dir, string zipFilePath)
        {
            // Zips the top-level files of dir under their bare names and each subfolder under its
            // own name through ZipFileDirectory. Any exception is logged and turned into a false
            // return.
            bool ret = true;
            try
            {
                using (ZipOutputStream s = new ZipOutputStream(File.Create(zipFilePath)))
                {
                    // Compression level 6 on SharpZipLib's 0 to 9 scale.
                    s.SetLevel(6);
                    // Subfolders are added before the top-level files, so folder entries come
                    // first in the archive.
                    string[] directs = Directory.GetDirectories(dir);
                    foreach (string direct in directs)
                    {
                        string parentFolderName = new DirectoryInfo(direct).Name;
                        ZipFileDirectory(direct, s, parentFolderName);
                    }

                    // One 4096-byte buffer is shared by all top-level files.
                    byte[] buffer = new byte[4096];
                    string[] filenames = Directory.GetFiles(dir);
                    foreach (string file in filenames)
                    {
                        ZipEntry entry = new ZipEntry(Path.GetFileName(file));
                        entry.DateTime = DateTime.Now;
                        s.PutNextEntry(entry);
                        using (FileStream fs = File.OpenRead(file))
                        {
                            int bytesRead;
                            // Copies in 4096-byte chunks until Read returns 0; the last pass
                            // writes zero bytes. A 10,000-byte file is read as 4096, 4096, 1808
                            // and then 0.
                            do
                            {
                                bytesRead = fs.Read(buffer, 0, buffer.Length);
                                s.Write(buffer, 0, bytesRead);
                            } while (bytesRead > 0);
                        }
                    }
                    // Finish writes the zip's central directory; without it the archive cannot be
                    // read.
                    s.Finish();
                    s.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
                ret = false;
            }
            finally
            {
                // Runs a full collection and then a generation-1 collection, whether zipping
                // succeeded or failed.
                GC.Collect();
                GC.Collect(1);
            }
            return ret;
        }

        /// <summary>
        /// Adds a folder's files first, then recurses into its subfolders, prefixing every entry
        /// name with parentFolderName so the archive keeps the folder tree. For example, a file at
        /// dir\a\b\x.txt zipped from dir gets the entry a\b\x.txt.
        /// </summary>
        private static void ZipFileDirectory(string folderToZip, ZipOutputStream s, string parentFolderName)
        {
            byte[] buffer = new byte[4096];

            foreach (var file in Directory.GetFiles(folderToZip))
            {
                // The entry's time is the moment of zipping, not the file's own modification time.
                ZipEntry entry = new ZipEntry(Path.Combine(parentFolderName, Path.GetFileName(file)));
                entry.DateTime = DateTime.Now;
                s.PutNextEntry(entry);
                using (FileStream fs = File.OpenRead(file))
                {
                    int bytesRead;
                    do
                    {
                        bytesRead = fs.Read(buffer, 0, buffer.Length);
                        s.Write(buffer, 0, bytesRead);
                    } while (bytesRead > 0);
                }
            }
            foreach (var directs in Directory.GetDirectories(folderToZip))
            {
                // Each level adds its folder name to the prefix, so the depth of the entry names
                // matches the depth of the folders.
                ZipFileDirectory(directs, s, Path.Combine(parentFolderName, Path.GetFileName(directs)));
            }
        }
    }

    /// <summary>
    /// 上传课例所需的数据
    /// </summary>
    public class UploadClassroomModel : MireRa.CommonUtils.NotifyBase
    {
        /// <summary>
        /// Backing fields for the change-notifying properties below. Each setter returns early on
        /// an equal value, so RaisePropertyChanged fires only on a real change.
        /// </summary>
        private string _classId;
        private string _className;
        private string _id;
        private string _textbookId;
        private string _textbookName;
        private string _subjectId;
        private string _subjectName;
        private string _chapterId;
        private string _chapterName;
        private string _title;
        private string _context;
        private string _creatorId;
        private string _creator;
        private string _resourceId;
        private string _fileExt;
        private DateTime _classTime;

        /// <summary>
        /// 班级ID
        /// </summary>
        [JsonProperty("classId")]
        public string ClassId
        {
            get { return _classId; }
            set
            {
                // String == compares ordinally, like the string.Equals calls in the other setters,
                // so every setter behaves the same way.
                if (_classId == value) return;
                _classId = value;
                this.RaisePropertyChanged("ClassId");
            }
        }

        /// <summary>
        /// 班级名称
        /// </summary>
        [JsonProperty("className")]
        public string ClassName
        {
            get { return _className; }
            set
            {
                if (string.Equals(_className, value)) return;
                _className = value;
                this.RaisePropertyChanged("ClassName");
            }
        }

        /// <summary>
        ///场地ID
        /// </summary>
        [JsonProperty("id")]
        public string Id
        {
            get { return _id; }
            set
            {
                if (string.Equals(_id, value)) return;
                _id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// 教材Id
        /// </summary>
        [JsonProperty("textbookId")]
        public string TextbookId
        {
            get { return _textbookId; }
            set
            {
                if (string.Equals(_textbookId, value)) return;
                _textbookId = value;
                this.RaisePropertyChanged("TextbookId");
            }
        }

        /// <summary>
        /// 教材名称
        /// </summary>
        [JsonProperty("textbookName")]
        public string TextbookName
        {
            get { return _textbookName; }
            set
            {
                if (string.Equals(_textbookName, value)) return;
                _textbookName = value;
                this.RaisePropertyChanged("TextbookName");
            }
        }

        /// <summary>
        /// 科目Id
        /// </summary>
        [JsonProperty("subjectId")]
        public string SubjectId
        {
            get { return _subjectId; }
            set
            {
                if (string.Equals(_subjectId, value)) return;
                _subjectId = value;
                this.RaisePropertyChanged("SubjectId");
            }
        }

        /// <summary>
        /// 科目
        /// </summary>
        [JsonProperty("subjectName")]
        public string SubjectName
        {
            get { return _subjectName; }
            set
            {
                if (string.Equals(_subjectName, value)) return;
                _subjectName = value;
                this.RaisePropertyChanged("SubjectName");
            }
        }

        /// <summary>
        /// 章节Id
        /// </summary>
        [JsonProperty("chapterId")]
        public string ChapterId
        {
            get { return _chapterId; }
            set
            {
                if (string.Equals(_chapterId, value)) return;
                _chapterId = value;
                this.RaisePropertyChanged("ChapterId");
            }
        }

        /// <summary>
        /// 章节名称
        /// </summary>
        [JsonProperty("chapterName")]
        public string ChapterName
        {
            get { return _chapterName; }
            set
            {
                if (string.Equals(_chapterName, value)) return;
                _chapterName = value;
                this.RaisePropertyChanged("ChapterName");
            }
        }

        /// <summary>
        /// 上课标题
        /// </summary>
        [JsonProperty("title")]
        public string Title
        {
            get { return _title; }
            set
            {
                if (string.Equals(_title, value)) return;
                _title = value;
                this.RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// 课堂简介
        /// </summary>
        [JsonProperty("context")]
        public string Context
        {
            get { return _context; }
            set
            {
                if (string.Equals(_context, value)) return;
                _context = value;
                this.RaisePropertyChanged("Context");
            }
        }

        /// <summary>
        /// 创建者Id
        /// </summary>
        [JsonProperty("createUserid")]
        public string CreatorId
        {
            get { return _creatorId; }
            set
            {
                if (string.Equals(_creatorId, value)) return;
                _creatorId = value;
                this.RaisePropertyChanged("CreatorId");
            }
        }

        /// <summary>
        /// 创建者名字
        /// </summary>
        [JsonProperty("creator")]
        public string Creator
        {
            get { return _creator; }
            set
            {
                if (string.Equals(_creator, value)) return;
                _creator = value;
                this.RaisePropertyChanged("Creator");
            }
        }

        /// <summary>
        /// 资源Id
        /// </summary>
        [JsonProperty("resourceId")]
        public string ResourceId
        {
            get { return _resourceId; }
            set
            {
                if (string.Equals(_resourceId, value)) return;
                _resourceId = value;
                this.RaisePropertyChanged("ResourceId");
            }
        }

        /// <summary>
        /// FileExt has no JsonProperty attribute, so Newtonsoft.Json uses the name FileExt.
        /// UploadClassroom does not send it.
        /// </summary>
        public string FileExt
        {
            get { return _fileExt; }
            set
            {
                if (string.Equals(_fileExt, value)) return;
                _fileExt = value;
                this.RaisePropertyChanged("FileExt");
            }
        }

        /// <summary>
        ///  上课的时间
        /// </summary>
        [JsonProperty("classTime")]
        public DateTime ClassTime
        {
            get { return _classTime; }
            set
            {
                // DateTime equality compares only ticks, so two times with the same ticks but a
                // different Kind count as equal and raise no event.
                if (EqualityComparer<DateTime>.Default.Equals(_classTime, value)) return;
                _classTime = value;
                this.RaisePropertyChanged("ClassTime");
            }
        }
    }


    /// <summary>
    /// 上传课例的文件信息。
    /// </summary>
    public class ClassroomUploadFileInfo
    {

        /// <summary>
        /// 新的文件编号
        /// </summary>
        [JsonProperty("fileid")]
        public string fId { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public long fileSize { get; set; }

        /// <summary>
        /// 文件md5指纹
        /// </summary>
        public string md5 { get; set; }

        /// <summary>
        /// 本地文件名
        /// </summary>
        public string fileNameLocal { get; set; }

        /// <summary>
        /// 文件传到的哪个位置。
        /// </summary>
        [JsonProperty("filePos")]
        public long FilePos { get; set; }

        /// <summary>
        /// 资源Id
        /// </summary>
        public string rId { get; set; }

        /// <summary>
        /// 任务Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 源文件路径
        /// </summary>
        public string sourcePath { get; set; }

        /// <summary>
        /// 当前的待上传的临时文件路径
        /// </summary>
        public string tempPath { get; set; }

        /// <summary>
        /// 新的文件路径。
        /// </summary>
        public string newFilePath { get; set; }

        /// <summary>
        /// 上课的用户
        /// </summary>
        public string creatorId { get; set; }

        /// <summary>
        /// 当前上传的平台
        /// </summary>
        public string platformCode { get; set; }

        /// <summary>
        /// 会话ID
        /// </summary>
        public string userSessionId { get; set; }

        /// <summary>
        /// 客户端登陆的平台
        /// </summary>
        public string loginPlatformCode { get; set; }
    }
}
