/*
 * Static helpers for the app shell. They close pop-up windows, guard the whiteboard page limit,
 * and handle a fatal unhandled exception by showing a dialog, uploading an error report and
 * shutting down through Exit. They also build the per-teacher workspace folders and send commands
 * to the built-in whiteboard over a named pipe. Smaller helpers cover locking student screens,
 * unique file paths, visual-tree searches, media extension checks and a sorted-list lookup. Exit
 * clears the random-index history that GetDifferentNum keeps between calls, so the two share
 * state.
 */
using System;
using System.IO;
using System.Windows;
using MireRa.CommonUtils;
using MireRa.CommonUtils.PopWindow;
using MireRa.Modules.More;
using MireRa.NetTask;
using MireRa.Plugins.Pipe;
using MireRa.RemoteControl;
using MireRa.Core.Pipe;
using NamedPipeWrapper;
using System.Windows.Media;
using System.Collections.Generic;
using System.Text;
using MireRa.Model;
using MireRa.Plugins;
using MireRa.View;

namespace MireRa.Core
{
    /// <summary>
    /// Holds only static members, and the shared state lives in public or private static fields, so
    /// every caller sees the same values.
    /// </summary>
    public static class GlobalMethod
    {
        public static void CloseWindows()
        {
            foreach (Window item in App.Current.Windows)
            {
                // The type test is exact, so a subclass of ConfirmPopWindow is left open unless it
                // implements ITopmostWindow.
                if (item is ITopmostWindow || item.GetType() == typeof(ConfirmPopWindow))
                {
                    item.Close();
                }
            }
        }

        /// <summary>
        /// 白板最大数不能超过MaxImageNum发送
        /// </summary>
        public static bool CheckMaxBoardNum(int value)
        {
            try
            {
                bool canvasChanged = App.BoardWindow.BoardView.IsCanvasChanged(); //白板是否改变
                // Because && binds tighter than ||, there are two separate tests. Take a limit of
                // 20, 20 boards and value 1: if the canvas has changed, 21 > 20 and the request is
                // blocked; if it has not, 20 > 20 is false and it is allowed. An unchanged canvas
                // therefore gets one extra slot.
                if ((MireRa.DrawingBoard.Core.PageManager.Course.Instance.BoardList.Count + value) > GlobalConstant.MaxBoardNum && canvasChanged ||
                    !canvasChanged && MireRa.DrawingBoard.Core.PageManager.Course.Instance.BoardList.Count + value - 1 > GlobalConstant.MaxBoardNum)
                {
                    // The caller gets true only after this dialog has been closed, because
                    // ShowDialog blocks until then.
                    MessageWindowAutoHide tipWindow = new MessageWindowAutoHide(GlobalConstant.BoardNumMsg, EMessageType.Success);
                    tipWindow.ShowDialog();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
                // A failure counts as over the limit, so callers stop rather than add boards.
                return true;
            }
        }

        /// <summary>
        /// 判断当前是否和传入的数据相等.
        /// </summary>
        public static bool IsSamePage(byte[] preBoardImageData)
        {
            try
            {
                byte[] currentBorad = App.BoardWindow.BoardView.ViewModel.GetCurrentBorad();
                // Returns true for equal images. An exception below also returns true, so an error
                // counts as "no change".
                if (Utils.CompareImageBytes(preBoardImageData, currentBorad))
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
                return true;
            }
        }
        
        /// <summary>
        /// Registered on AppDomain.CurrentDomain.UnhandledException and removed again by Exit.
        /// Whatever happens inside the try, the finally block still calls Exit.
        /// </summary>
        internal static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // The modal dialog runs first, so the upload and the cleanup of course files wait
                // until the user closes it.
                ConfirmPopWindow window = new ConfirmPopWindow(ConfirmMessageType.Ok, "应用程序遇到问题需要关闭,请尝试重启该应用程序!", "关  闭");
                window.ShowDialog();
                // If the thrown object is not an Exception, no report is uploaded, but the course
                // cleanup still runs.
                if (e != null && e.ExceptionObject is Exception)
                {
                    UploadErrorInfo(e.ExceptionObject as Exception);
                }
                MireRa.DrawingBoard.Core.PageManager.Course.Instance.DeleteFile();
                MireRa.DrawingBoard.Core.PageManager.Course.Instance.Clear();
            }
            catch
            {
                // Returning here still runs the finally block, so Exit is called even when the
                // dialog, upload or cleanup throws.
                return;
            }
            finally
            {
                GlobalMethod.Exit();

            }
        }

        /// <summary>
        /// The error is written to the local log before the upload, so it is recorded even if the
        /// post fails. Teacher and school fields stay empty strings when no class is current.
        /// </summary>
        private static void UploadErrorInfo(Object ErrorInfo)
        {
            Logger.Log.Error(ErrorInfo.ToString());
            string teacherId = string.Empty;
            string teacherName = string.Empty;
            string schoolName = string.Empty;
            string schoolId = string.Empty;

            if (ClassModel.CurrentClass != null)
            {
                teacherId = ClassModel.CurrentClass.Teacher.Id;
                teacherName = ClassModel.CurrentClass.Teacher.Name;
                // The school is read only when a class is current, so SchoolModel.CurrentSchool is
                // touched only on that path.
                schoolId = SchoolModel.CurrentSchool.SchoolId;
                schoolName = SchoolModel.CurrentSchool.SchoolName;
            }
            // The OS version string and the runtime version, joined with ";", are sent in the
            // devicesNo field.
            string platformInfo = Environment.OSVersion.VersionString + ";" + Environment.Version.ToString();
            var data = new
            {
                platformType = "1",
                log = ErrorInfo,
                devicesNo = platformInfo,
                clientType = GlobalConstant.SoftwareVersionCode + "版本",
                teacherId = teacherId,
                teacherName = teacherName,
                schoolId = schoolId,
                schoolName = schoolName
            };
            string json = JsonHelper.Serialize(data);
            // The callback is null, so nothing here sees the server's response.
            HttpHelper.HttpPostAsy(GlobalConstant.WebApiHost + "ebook/out/receiveErrorLog", json, null);
        }

        /// <summary>
        /// E-book退出.
        /// </summary>
        public static void Exit()
        {
            // The steps run in order. If one throws, the remaining steps in the try are skipped
            // and the exception is swallowed.
            try
            {
                WithInnerBoardHelper.Exit();
                //stop mobile remote control and release it
                RandomNum.Clear();
                MobilePlatformController.Dispose();
                MireRa.Net.ClassManager.Dispose();

                //B2-313-出错后再次上课提示：请在学生端删除该班级再进行开课
                ClassStatusInfoRecorder.CurrentRecorder.Reset();

                // Unsubscribing keeps the handler from being attached twice if startup registers
                // it again later.
                AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
            }
            catch
            {
            }
            // These two resets sit outside the try, so they run even when a teardown step above
            // fails.
            GlobalNetworkParameter.HostIpInUse = string.Empty;
            GlobalConstant.IsStartup = false;
        }

        /// <summary>
        /// 判断当前是否已授权.
        /// </summary>
        public static bool IsAuthorized()
        {
            // Reports AppConfig.IsActive as it stands and has no other check.
            if (!AppConfig.IsActive)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 通过命名管道发送数据到内置白板.
        /// </summary>
        /// <param name="command">命令.</param>
        /// <param name="msg">消息体.</param>
        /// <param name="callback">回调操作.</param>
        /// <returns>返回的数据.</returns>
        public static string PipeSendCmdForWithInnerBoard(string command, string msg = "", Action<PipeMessage> callback = null)
        {
            // Nothing ever assigns this, so the method always returns an empty string. Any reply
            // reaches the caller only through callback.
            string receive = string.Empty;
            // When the pipe cannot be connected, nothing is sent, and the callback is not passed
            // on to any client.
            if(NamedPipeClientHelper.CanConnectPipe(PluginName.WithInnerBoard))
            {
                PipeMessage pm = new PipeMessage();
                pm.Id = PluginName.WithInnerBoard;
                pm.Message = msg; //具体数据
                pm.Command = command;

                PipeClient client = new PipeClient(PluginName.WithInnerBoard);
                client.PushMessage(pm, callback);
            }
            return receive;
        }

        /// <summary>
        /// 根据教师ID，创建工作空间目录结构.
        /// </summary>
        /// <param name="teacherUserId">教师ID.</param>
        public static void InitCreatDirFolder(string teacherUserId)
        {
            // Sets the GlobalConstant path fields for a session. The ClassData_* folders are
            // combined from ClassDataPath, so ClassDataPath must be set first.
            GlobalConstant.ApplicationUserRootPath = System.IO.Path.Combine(GlobalConstant.ApplicationUserResourceRootPath, teacherUserId);
            if (!System.IO.Directory.Exists(GlobalConstant.ApplicationUserRootPath))
            {
                System.IO.Directory.CreateDirectory(GlobalConstant.ApplicationUserRootPath);
            }

            // A fresh folder is made on each call, named "Temp" plus the time to the second, so
            // two calls within the same second share a folder. CreateDirectory does nothing if the
            // folder already exists, which is why no Exists check is needed here.
            GlobalConstant.TempPath = System.IO.Path.Combine(GlobalConstant.ApplicationUserRootPath, "Temp" + DateTime.Now.ToString("yyyyMMddHHmmss"));
            System.IO.Directory.CreateDirectory(GlobalConstant.TempPath);
            // A new GUID is added on every call, so the class data folder is always new even when
            // the temp folder is shared.
            GlobalConstant.ClassDataPath = System.IO.Path.Combine(GlobalConstant.TempPath, "ClassData_" + Guid.NewGuid().ToString());
            if (!System.IO.Directory.Exists(GlobalConstant.ClassDataPath))
            {
                System.IO.Directory.CreateDirectory(GlobalConstant.ClassDataPath);
            }
            GlobalConstant.OtherDataPath = System.IO.Path.Combine(GlobalConstant.TempPath, "OtherData");
            if (!System.IO.Directory.Exists(GlobalConstant.OtherDataPath))
            {
                System.IO.Directory.CreateDirectory(GlobalConstant.OtherDataPath);
            }
            GlobalConstant.MyResourcePath = System.IO.Path.Combine(GlobalConstant.TempPath, "MyResource");
            if (!System.IO.Directory.Exists(GlobalConstant.MyResourcePath))
            {
                System.IO.Directory.CreateDirectory(GlobalConstant.MyResourcePath);
            }
            GlobalConstant.MyCouserwarePath = System.IO.Path.Combine(GlobalConstant.TempPath, "MyCouserware");
            if (!System.IO.Directory.Exists(GlobalConstant.MyCouserwarePath))
            {
                System.IO.Directory.CreateDirectory(GlobalConstant.MyCouserwarePath);
            }
            // Homework sits under the user root in .Cache, not under the timestamped temp folder,
            // so it keeps the same path from session to session.
            GlobalConstant.Homework = Path.Combine(GlobalConstant.ApplicationUserRootPath, ".Cache", "Homework");
            if (!System.IO.Directory.Exists(GlobalConstant.Homework))
            {
                System.IO.Directory.CreateDirectory(GlobalConstant.Homework);
            }
            GlobalConstant.TempPicturePath = System.IO.Path.Combine(GlobalConstant.TempPath, "TempPicture");
            if (!System.IO.Directory.Exists(GlobalConstant.TempPicturePath))
            {
                System.IO.Directory.CreateDirectory(GlobalConstant.TempPicturePath);
            }
            // The subfolder names come from GlobalConstant.FolderName_* fields.
            GlobalConstant.ClassData_Videos = System.IO.Path.Combine(GlobalConstant.ClassDataPath, GlobalConstant.FolderName_RecordVideo);
            if (!System.IO.Directory.Exists(GlobalConstant.ClassData_Videos))
            {
                System.IO.Directory.CreateDirectory(GlobalConstant.ClassData_Videos);
            }
            GlobalConstant.ClassData_BoardWritings = System.IO.Path.Combine(GlobalConstant.ClassDataPath, GlobalConstant.FolderName_BoardImages);
            if (!System.IO.Directory.Exists(GlobalConstant.ClassData_BoardWritings))
            {
                System.IO.Directory.CreateDirectory(GlobalConstant.ClassData_BoardWritings);
            }
            GlobalConstant.ClassData_Pictures = System.IO.Path.Combine(GlobalConstant.ClassDataPath, GlobalConstant.FolderName_Pictures);
            if (!System.IO.Directory.Exists(GlobalConstant.ClassData_Pictures))
            {
                System.IO.Directory.CreateDirectory(GlobalConstant.ClassData_Pictures);
            }
            GlobalConstant.ClassData_StudentWritingData = System.IO.Path.Combine(GlobalConstant.ClassDataPath, GlobalConstant.FolderName_StudentWriting);
            if (!System.IO.Directory.Exists(GlobalConstant.ClassData_StudentWritingData))
            {
                System.IO.Directory.CreateDirectory(GlobalConstant.ClassData_StudentWritingData);
            }
            GlobalConstant.ClassData_StudentVoteData = System.IO.Path.Combine(GlobalConstant.ClassDataPath, GlobalConstant.FolderName_StudentVote);
            if (!System.IO.Directory.Exists(GlobalConstant.ClassData_StudentVoteData))
            {
                System.IO.Directory.CreateDirectory(GlobalConstant.ClassData_StudentVoteData);
            }
            GlobalConstant.ClassData_HtmlExerciseData = System.IO.Path.Combine(GlobalConstant.ClassDataPath, GlobalConstant.FolderName_HtmlExercise);
            if (!System.IO.Directory.Exists(GlobalConstant.ClassData_HtmlExerciseData))
            {
                System.IO.Directory.CreateDirectory(GlobalConstant.ClassData_HtmlExerciseData);
            }
        }

        /// <summary>
        /// 删除指定目录下的所有以及子目录下的所有文件后，再删除指定目录.
        /// </summary>
        /// <param name="tempdir">目录.</param>
        public static void DeleteTempFolder(string tempdir)
        {
            // A missing directory is ignored without error.
            if (Directory.Exists(tempdir))
            {
                // GetFiles returns only the top-level files, so only these have their ReadOnly
                // flag cleared before deletion.
                string[] files = System.IO.Directory.GetFiles(tempdir);
                foreach (string strfile in files)
                {
                    try
                    {
                        if (File.Exists(strfile))
                        {
                            FileInfo fileInfo = new FileInfo(strfile);
                            // Checks the attribute's text form for "ReadOnly" and then resets all
                            // attributes to Normal.
                            if (fileInfo.Attributes.ToString().IndexOf("ReadOnly") != -1)
                            {
                                fileInfo.Attributes = FileAttributes.Normal;
                            }

                            File.Delete(strfile);
                        }
                    }
                    catch
                    {
                    }
                    continue;
                }

                try
                {
                    // The recursive delete removes subfolders and any remaining files. Any failure
                    // is swallowed, so the folder may survive without the caller knowing.
                    System.IO.Directory.Delete(tempdir, true);
                }
                catch
                {

                }
            }
        }

        public static byte[] preBoardImageData = null; //用来比较判断白板是否变化。因为白板截图发到服务器的时间 会有延迟.
        /// <summary>
        /// Starts as true. LockScreen sends a lock request only while this is true.
        /// </summary>
        public static bool IsLockScreenState = true;

        /// <summary>
        /// Extension method that writes each byte as two uppercase hex digits, so {0x0A, 0xFF}
        /// becomes "0AFF". The builder starts at one character per byte and grows as needed.
        /// </summary>
        public static string ToHexString(this byte[] buffer)
        {
            StringBuilder sb = new StringBuilder(buffer.Length);
            foreach (var t in buffer)
            {
                sb.AppendFormat("{0:X2}", t);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Recent results of GetDifferentNum, oldest first. Exit clears it.
        /// </summary>
        private static List<int> RandomNum = new List<int>();

        /// <summary>
        /// 随机Index
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public static int GetDifferentNum(int count)
        {
            // Returns a value in [0, count) that differs from the last two returned. With count 2
            // it differs from the last one only, and with count 1 it is always 0. The history is
            // static and cleared only by Exit. A history left by a call with a larger count is first
            // cut to this count's size, so a value below count is always free.
            var index = 0;
            // With count 0 this gives -1, and the Math.Max below clears the history. Next(0) then
            // returns 0, so the method returns 0.
            int historySize = count > 2 ? 2 : count-1;
            while (RandomNum.Count > Math.Max(historySize, 0))
                RandomNum.RemoveAt(0);
            // Retries until the value is not in the history. Example: count 5 and history [3,1]
            // allow only 0, 2 or 4; returning 4 leaves the history as [1,4].
            Random _random = new Random();
            do
            {
               index  = _random.Next(count);
                
            }while (RandomNum.Contains(index));
            RandomNum.Add(index);
            if (RandomNum.Count > historySize)
                RandomNum.RemoveAt(0);
            return index;
        }

        #region  用于ZoomOut
        /// <summary>
        /// Every open ZoomOutNew window is closed through its close-button handler rather than
        /// Close, and the handler gets a null sender and null arguments.
        /// </summary>
        public static void CloseZoomOutNew()
        {
            foreach (Window item in App.Current.Windows)
            {
                if (item.GetType() == typeof(ZoomOutNew))
                {
                    (item as ZoomOutNew).btnClose_Click(null,null);
                }
            }
        }
        #endregion

        public static void UnLockScreen()
        {
            // Unlike LockScreen, this does not check IsLockScreenState and does not switch to the
            // UI thread.
            MoreMenu.Request(Modules.More.Features.StudentLockScreen, false, null);
        }

        public static void LockScreen()
        {
            if (App.Current != null && App.Current.Dispatcher != null)
            {
                // Off the UI thread, the call is run again on the dispatcher. Invoke is
                // synchronous, so the caller waits until the lock request has been made.
                if (App.Current.Dispatcher.CheckAccess())
                {

                    if (IsLockScreenState)
                        MoreMenu.Request(Modules.More.Features.StudentLockScreen, true, null);
                }
                else
                    App.Current.Dispatcher.Invoke(new Action(LockScreen));

            }
        }

        /// <summary>
        /// 获取不与指定Path相同的Path
        /// </summary>
        /// <param name="path">指定的Path</param>
        /// <returns>新Path</returns>
        public static string GetNewPathForDupes(string path)
        {
            // The counter is added to the original base name each time: if "a.txt" and "a(1).txt"
            // both exist, the result is "a(2).txt". A path that does not exist is returned as it
            // is. No file is created.
            string directory = Path.GetDirectoryName(path);
            string fileNameWithoutExt = Path.GetFileNameWithoutExtension(path);
            string ext = Path.GetExtension(path);
            int fileSubffix = 1;

            string newName = path;
            string subfixFileName = string.Empty;

            while (File.Exists(newName))
            {
                subfixFileName = $"{fileNameWithoutExt}({fileSubffix}){ext}";
                newName = Path.Combine(directory, subfixFileName);
                fileSubffix++;
            }
            return newName;
        }

        /// <summary>
        /// Searches depth first: each child and its whole subtree are checked before the next
        /// sibling. An empty or null name matches the first T found. A T whose name does not match
        /// is still searched below. Returns null if nothing matches.
        /// </summary>
        public static T GetChildObject<T>(System.Windows.DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            T grandChild = null;

            for (int i = 0; i <= System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = System.Windows.Media.VisualTreeHelper.GetChild(obj, i);
                // The non-short-circuit | evaluates both sides, and the result is the same as with
                // ||.
                if (child is T && (((T)child).Name == name | string.IsNullOrEmpty(name)))
                {
                    return (T)child;
                }
                else
                {
                    grandChild = GetChildObject<T>(child, name);
                    if (grandChild != null)
                        return grandChild;
                }
            }
            return null;
        }

        public static T GetParentObject<T>(DependencyObject obj) where T : FrameworkElement
        {
            // The search starts at the parent, so obj itself is never returned, even if it is a T.
            DependencyObject parent = VisualTreeHelper.GetParent(obj);

            while (parent != null)
            {
                if (parent is T)
                {
                    return (T)parent;
                }

                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }

        public static bool IsImageOrMedia(string ext)
        {
            // Leading and trailing dots are trimmed and the text is lowercased, so ".MP4" and
            // "mp4" both match. A null ext throws.
            string _ext = ext.Trim(new char[] { '.' }).ToLower();

            switch (_ext)
            {
                case "avi":
                case "asf":
                case "wmv":
                case "mpg":
                case "mpeg":
                case "f4v":
                case "webm":
                case "mov":
                case "flv":
                case "mp4":
                case "mp3":
                case "wav":
                case "mid":
                case "flac":
                case "m4a":
                case "voc":
                case "jpg":
                case "jpeg":
                case "bmp":
                case "png":
                case "ico":
                case "gif":
                case "swf":
                case "tir":
                    // Every extension that IsVideo or IsAudio accepts is also accepted here,
                    // together with the image types, swf and tir.
                    return true;
                default:
                    return false;
            }
        }
        public static bool IsAudio(string ext)
        {
            string _ext = ext.Trim(new char[] { '.' }).ToLower();
            if (_ext == "mp3" || _ext ==  "wav" || _ext ==  "mid" || _ext ==  "flac" || _ext ==  "m4a" || _ext ==  "voc")
                return true;
            return false;
        }
        public static bool IsVideo(string ext)
        {
            string _ext = ext.Trim(new char[] { '.' }).ToLower();
            switch (_ext)
            {
                case "avi":
                case "asf":
                case "wmv":
                case "mpg":
                case "mpeg":
                case "f4v":
                case "webm":
                case "mov":
                case "flv":
                case "mp4":
                    return true;
                default:
                    return false;

            }
        }

        /// <summary>
        /// Returns the first value that is at least searchKey. The list must be sorted in ascending
        /// order. With [2,5,8], key 5 returns 5 and key 6 returns 8.
        /// </summary>
        public static int BinarySearch(int searchKey, List<int> list)
        {
            int low = 0;
            int high = list.Count - 1;
            while (low <= high)
            {
                int middle = (low + high) / 2;
                if (list[middle] >= searchKey)
                {
                    high = middle - 1;
                }
                else if (list[middle] < searchKey)
                {
                    low = middle + 1;
                }
            }
            // If searchKey is larger than every value, or the list is empty, low equals Count and
            // this indexer throws ArgumentOutOfRangeException.
            return list[low];
        }
    }
}
