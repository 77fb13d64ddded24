/*
 * Drives one shared screen-recording session through a RecordTool. Start creates the tool and its
 * output file, or resumes the session if a tool already exists. Pause and Continue suspend and
 * resume it, and Save, SaveSync, Cancel and SaveNotify end it by stopping or cancelling the tool
 * and dropping it. The single instance holds the tool reference and two flags that raise change
 * notifications for bindings. A null tool marks that no session is open, so Start after an ending
 * call begins a new file.
 */
using MireRa.Common;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.Core;
using MireRa.Framework;
using MireRa.Interface;
using MireRa.Model;
using System;
using System.IO;
using System.Threading.Tasks;

namespace MireRa.Modules.Tools.ScreenRecorder
{
    public class RecordWrapper : NotifyBase
    {
        /// <summary>
        /// SaveSync resets this to false and sets it to true only when no session had been started;
        /// a stop that runs leaves it false.
        /// </summary>
        public bool IsSaved = false;
        /// <summary>
        /// Null means no open session; Start relies on this to choose between creating a new
        /// recording and resuming the current one.
        /// </summary>
        private RecordTool rt;
        private bool _isRecording;
        private bool _isStarted; // 是否已经开始录课
        /// <summary>
        /// True while capturing and false while paused, whereas IsStarted stays true across pauses
        /// until the session is saved or cancelled.
        /// </summary>
        public bool IsRecording
        {
            get { return _isRecording; }
            set
            {
                if (_isRecording != value)
                {
                    _isRecording = value;
                    this.RaisePropertyChanged("IsRecording");
                }
            }
        }
        public bool IsStarted
        {
            get { return _isStarted; }
            set
            {
                if (_isStarted != value)
                {
                    _isStarted = value;
                    this.RaisePropertyChanged("IsStarted");
                }
            }
        }
        /// <summary>
        /// Created eagerly when the class is first used; the private constructor means GetInstance
        /// is the only way to get an instance.
        /// </summary>
        private static RecordWrapper _instance = new RecordWrapper();
        
        public static RecordWrapper GetInstance()
        {
            return _instance;
        }

        private RecordWrapper()
        {
            Log.Info("RecordWrapper创建");
        }
        /// <summary>
        /// 开始录制
        /// </summary>
        public void Start()
        {
            try
            {
                Log.Info("record:start click");
                if (rt == null)
                {
                    // The time has no zero padding, so 9:05:07 gives "9时5分7秒", and the name
                    // carries no date.
                    string date = DateTime.Now.Hour + "时" + DateTime.Now.Minute + "分" + DateTime.Now.Second + "秒";
                    string fileName = null;
                    if (ClassModel.CurrentClass == null)
                    {
                        fileName = GlobalConstant.CourseVideo + "_" + date + ".mp4";
                    }
                    else
                    {
                        // With a current class, its chapter name is put in front, for example
                        // chapter name + course-video constant + "_9时5分7秒.mp4".
                        fileName = ClassModel.CurrentClass.ChapterName + GlobalConstant.CourseVideo + "_" + date + ".mp4";
                    }
                    string newPath = Path.Combine(GlobalConstant.ClassData_Videos, Utility.CheckStringFormat(fileName));
                    rt = new RecordTool(newPath);
                    Log.Info("record:RecordTool.StartRecord()");
                    // On a failed start the tool is dropped, so the flags stay false and the next
                    // Start tries to create a new recording again.
                    if (rt.StartRecord())
                    {
                        IsStarted = IsRecording = true;
                    }
                    else
                    {
                        rt = null;
                    }
                    // The usage statistics are recorded whether or not StartRecord succeeded.
                    GlobalConstantCU.clsassenumerator.Add(ClassroomStatisticsICModuleEnum.录课);
                    App.Statistics.Behavior(ICModuleEnum.Record);
                }
                else
                {
                    // Calling Start while a tool exists resumes the paused recording instead of
                    // opening a second file.
                    Continue();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
        /// <summary>
        /// 暂停录制
        /// </summary>
        public void Pause()
        {
            Log.Info("record:pause click");
            if (rt != null)
            {
                Log.Info("record:RecordTool.PauseRecord()");
                rt.PauseRecord();
            }
            // The flag is cleared even when no tool exists, so the UI always shows a paused state
            // after this call.
            IsRecording = false;
        }

        /// <summary>
        /// 继续录制
        /// </summary>
        public void Continue()
        {
            Log.Info("record:continue click");
            if (rt != null)
            {
                Log.Info("record:RecordTool.ContinueRecord()");
                rt.ContinueRecord();
            }
            IsRecording = true;
        }

        /// <summary>
        /// 保存录制视频
        /// </summary>
        public void Save()
        {
            // The tool is taken and rt is cleared before the background stop begins. A Start
            // issued while the stop is still running therefore creates a new recording instead of
            // resuming the one being finished.
            RecordTool saving = rt;
            rt = null;
            Task.Factory.StartNew(() =>
            {
                Log.Info("record:save click");
                try
                {
                    // This check runs on the worker thread, so it sees IsStarted as it is when the
                    // task runs, not as it was when Save was called.
                    if (!IsStarted)
                    {
                        return;
                    }
                    if (saving != null)
                    {
                        Log.Info("record:RecordTool.StopRecord()");
                        saving.StopRecord(false);
                        // The board window is restored only if it exists and is not minimized, and
                        // only after the recording has stopped.
                        App.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (App.BoardWindow != null && (App.BoardWindow as MainWindow).WindowState != System.Windows.WindowState.Minimized)
                            {
                                App.BoardWindow.Restore();
                            }
                        }));
                        saving = null;
                    }
                    App.Default.Dispatcher.Invoke(new Action(() =>
                    {
                        // The flags are cleared only if no new recording was started during the
                        // stop; otherwise they belong to the new session and are kept.
                        if (rt == null)
                        {
                            IsStarted = IsRecording = false;
                        }
                    }));
                }
                catch (Exception ex)
                {
                    Log.Error("SaveRecordVideo:", ex);
                }
                finally
                {
                    saving = null;
                }
            });
        }

        /// <summary>
        /// 保存录制视频，阻塞执行，等待ffmpeg完成
        /// </summary>
        public void SaveSync()
        {
            IsSaved = false;
            // Unlike Save, the stop runs on the calling thread, which is blocked until StopRecord
            // returns.
            try
            {
                if (!IsStarted)
                {
                    IsSaved = true;
                    return;
                }
                if (rt != null)
                {
                    Log.Info("record:RecordTool.StopRecord()");
                    rt.StopRecord(false);
                    rt = null;
                }
                IsStarted = IsRecording = false;
            }
            catch (Exception ex)
            {
                Log.Error("SaveRecordVideo:", ex);
            }
            finally
            {
                rt = null;
            }
        }

        /// <summary>
        /// 取消录制
        /// </summary>
        public void Cancel()
        {
            Log.Info("record:cancel click");

            // Cancel with no started session returns early and leaves rt untouched.
            if (!IsStarted)
            {
                return;
            }
            if (rt != null)
            {
                Log.Info("RecordTool.CancelRecord()");
                rt.CancelRecord();
            }
            rt = null;
            IsStarted = IsRecording = false;
        }

        /// <summary>
        /// 计时器超时的消息提示
        /// </summary>
        public void SaveNotify()
        {
            try
            {
                if (!IsStarted)
                {
                    return;
                }
                if (rt != null)
                {
                    // StopNotify is called here instead of StopRecord. When no tool exists, the
                    // method returns without touching the flags, even if IsStarted is true.
                    rt.StopNotify();
                    rt = null;
                }
                else
                {
                    return;
                }
                IsStarted = IsRecording = false;
            }
            catch (Exception ex)
            {
                Log.Error("SaveRecordVideo:", ex);
            }
            finally
            {
                rt = null;
            }
        }
    }
}
