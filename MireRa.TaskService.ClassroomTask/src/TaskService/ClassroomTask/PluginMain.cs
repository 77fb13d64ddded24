/*
 * Receives plugin messages, turns a matching JSON payload into an upload task and hands that task
 * to the shared upload manager. Only the id "Uploader_ClassroomTask" is acted on. Every other id,
 * and any exception while building the task, ends with false.
 */
using MireRa.CommonUtils;
using MireRa.Logger;
using MireRa.Core.Transports;
using MireRa.TaskService.Plugins;
using MireRa.Transports;
using Newtonsoft.Json;
using System;

namespace MireRa.TaskService.ClassroomTask
{
    public class PluginMain : IPluginModule
    {
        public void Initialize()
        {
            Log.Info("MireRa.TaskService.ClassroomTask 已加载");
        }
        public bool MessageHander(string id, string content)
        {
            try
            {
                if (id == "Uploader_ClassroomTask")
                {
                    Log.Info("处理MessageHander");
                    // A payload of JSON null gives a null args, and a missing chapter gives a null
                    // Chapter. Either one makes the reads below throw, and the catch turns that
                    // into false.
                    ClassroomTaskArgs args = JsonConvert.DeserializeObject<ClassroomTaskArgs>(content);
                    TeachingChapter chapter = args.Chapter;
                    string fileName = args.FilePath;
                    string classId = args.ClassId;
                    string className = args.ClassName;
                    string name = chapter.ChapterName;
                    User user = args.User;
                    ClassroomSettings setting = args.Setting;
                    ClassroomTaskInfo info = new ClassroomTaskInfo();
                    // A fresh GUID is made on each call, so the same message delivered twice
                    // yields two separate tasks. The chapter name is passed as the name argument.
                    UploaderInfo minfo = (UploaderInfo)info.Create(fileName, Guid.NewGuid().ToString(), name, classId, className, user, chapter, setting);
                    Uploader task = minfo.CreateTask() as Uploader;
                    UploadManager.Instance.Add(task, true);
                    Log.Info("添加到上传管理模块准备上传");
                    return true;
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            return false;
        }
    }
}
