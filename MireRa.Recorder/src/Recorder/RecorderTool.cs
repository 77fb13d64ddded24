/*
 * Drives one screen recording in the recorder process through ffmpegwrapper.dll, steered by IPC
 * commands. StartRecord registers for IPC, initialises the native recorder, optionally starts an
 * audio command on a pool thread, then starts a timer that writes a frame per tick and blocks on
 * an event. A stop command finalises the temporary MP4 into the requested paths, a cancel command
 * deletes it, and either one releases the event. Pause and resume only toggle writing and the
 * timer. _isRecording and _captureTimer are shared between the IPC handler and the timer callback.
 */
using MireRa.CommonUtils;
using MireRa.Globalization;
using MireRa.Ipc;
using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Text;
using System.Threading;

namespace MireRa.Recorder
{
    public class RecorderTool : IIpcObserver
    {
        /// <summary>
        /// 声音类型
        /// </summary>
        public int VoiceType { get; set; }

        /// <summary>
        /// 临时视频文件
        /// </summary>
        public string TempMp4Path { get; set; }

        /// <summary>
        /// 录像帧率
        /// </summary>
        public int Fps { get; set; }

        /// <summary>
        /// 录像比特率
        /// </summary>
        public int Rate { get; set; }

        /// <summary>
        /// 录制区域起始 X 坐标
        /// </summary>
        public int RecorderLeft { get; set; }

        /// <summary>
        /// 录制区域起始 Y 坐标
        /// </summary>
        public int RecorderTop { get; set; }

        /// <summary>
        /// 录制区域宽度
        /// </summary>
        public int RecorderWidth { get; set; }

        /// <summary>
        /// 录制区域高度
        /// </summary>
        public int RecorderHeight { get; set; }

        /// <summary>
        /// 录制声音命令
        /// </summary>
        public string VoiceCmd { get; set; }

        public IpcModuleType IpcModuleType
        {
            get { return IpcModuleType.录课; }
        }

        /// <summary>
        /// Set by the stop and cancel commands; StartRecord waits on it to keep the process alive
        /// while recording.
        /// </summary>
        private AutoResetEvent _autoEvent = new AutoResetEvent(false);

        private System.Timers.Timer _captureTimer;

        private bool _isRecording;

        public void StartRecord()
        {
            // Registering first lets commands reach IpcNotify while StartRecord is blocked below.
            IpcChannelClient.Register(this);

            _isRecording = true;
            FFmpegTool.InitRecorder(VoiceType, TempMp4Path, Fps, Rate, RecorderLeft, RecorderTop, RecorderWidth, RecorderHeight);

            if (!string.IsNullOrEmpty(VoiceCmd))
            {
                ThreadPool.QueueUserWorkItem((state) =>
                {
                    try
                    {
                        // A result of -999 is treated as a failed audio start: the recording is
                        // cancelled, its temporary file deleted and an error notice sent.
                        // Exceptions are only logged because this runs on a pool thread.
                        if (FFmpegTool.ExecuteFFmpeg(VoiceCmd, 1) == -999)
                        {
                            CancelRecord();

                            IpcChannelClient.SendMessage(IpcCommandType.录课_录制出错, R.Get("CounterWindow_Tip6"));
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error("执行 FFmpegTool.ExecuteFFmpeg() 方法出错；参数 voiceCmd：{0}，异常信息：{1}", VoiceCmd, e.Message);
                    }
                });
            }

            _captureTimer = new System.Timers.Timer();
            _captureTimer.Elapsed += RecordScreen_Elapsed;
            // Integer division: Fps 15 gives 66 ms, about 15.2 ticks per second, and Fps 0 throws
            // DivideByZeroException.
            _captureTimer.Interval = 1000 / Fps;

            //开始录制
            _captureTimer.Start();
            FFmpegTool.StartWrite();
            IpcChannelClient.SendMessage(IpcCommandType.录课_开始录制通知);

            // Main returns right after this method, so the process ends only after a stop or
            // cancel command, or when the exit timer fires.
            _autoEvent.WaitOne();

            Thread.Sleep(1000);
        }

        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        private void RecordScreen_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // System.Timers can still raise Elapsed after Enabled is set to false, so both flags
            // are checked and ticks after pause, stop or cancel write nothing.
            if (_captureTimer.Enabled && _isRecording)
            {
                try
                {
                    //写入帧
                    if (FFmpegTool.WriteFrame() < 0)
                    {
                        Log.Error("录制时写入帧出错");
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message);
                }
            }
        }

        /// <summary>
        /// Used by the cancel command and by a failed audio start: it stops frames, closes the
        /// native recorder and discards the temporary file without producing output.
        /// </summary>
        private void CancelRecord()
        {
            _isRecording = false;
            _captureTimer.Enabled = false;
            //关闭录制器
            FFmpegTool.CloseRecorder();

            DeleteTempFile(TempMp4Path);
        }

        private void DeleteTempFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                Log.Info(ex.ToString());
            }
        }

        public void IpcNotify(IpcCommandType commandType, byte[] messageByte)
        {
            switch (commandType)
            {
                case IpcCommandType.录课_停止录制:
                    {
                        _isRecording = false;
                        // Ticks are stopped before the recorder is closed.
                        _captureTimer.Enabled = false;

                        FFmpegTool.CloseRecorder();

                        // The payload is "intermediate;final" separated by a semicolon; both parts
                        // must be present or paths[1] throws.
                        var paths = Encoding.UTF8.GetString(messageByte).Split(';');
                        //take because close the recorder ,so called function :qtfaststart in new file
                        FFmpegTool.ExecuteQtfaststart(string.Format("qt \"{0}\" \"{1}\"", TempMp4Path, paths[0]));

                        try
                        {
                            // Overwrites paths[1] if present; a failed copy is only logged, and
                            // the saved notice below is still sent.
                            File.Copy(paths[0], paths[1], true);
                        }
                        catch(Exception ex)
                        {
                            Log.Error(ex);
                        }

                        DeleteTempFile(TempMp4Path);

                        IpcChannelClient.SendMessage(IpcCommandType.录课_保存成功);

                        _autoEvent.Set();
                    }
                    break;
                case IpcCommandType.录课_取消录制:
                    {
                        CancelRecord();

                        _autoEvent.Set();
                    }
                    break;
                // Pause leaves _isRecording set and the recorder open, so resume keeps writing
                // into the same file.
                case IpcCommandType.录课_暂停录制:
                    {
                        FFmpegTool.StopWrite();
                        _captureTimer.Enabled = false;
                    }
                    break;
                case IpcCommandType.录课_继续录制:
                    {
                        FFmpegTool.StartWrite();
                        _captureTimer.Enabled = true;
                    }
                    break;
            }

            // Every command, including ones not handled above, is logged by its enum name after
            // processing.
            Log.Info(commandType.ToString());
        }
    }
}
