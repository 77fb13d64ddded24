/*
 * Runs a screen recording session from the UI side. StartRecord checks the prerequisites and audio
 * devices, builds an ffmpeg audio command and launches MireRa.Recorder.exe with the video
 * parameters, while a counter window shows the elapsed time. Pause, continue, stop and cancel are
 * sent to that process over the IPC channel through PipeSendCmd, guarded by the string field
 * status. The process's replies arrive through IpcNotify or the registered plugin function and end
 * in ReceiveMessage, which reports the result, deletes the temporary files and marks RecordWrapper
 * as saved. A looping MediaPlayer track is opened only when FFmpegTool.IsWin8Above() is true, and
 * it plays from a passed audio check until stop, cancel or time-out.
 */
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.CommonUtils.PopWindow;
using MireRa.Controls;
using MireRa.Core;
using MireRa.Core.Config;
using MireRa.Core.Pipe;
using MireRa.Framework;
using MireRa.Framework.Events;
using MireRa.Interface;
using MireRa.Ipc;
using MireRa.Model;
using MireRa.Plugins;
using MireRa.Plugins.Pipe;
using NamedPipeWrapper;
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Client = MireRa.Plugins.Pipe.PipeClient;
using AppContext = MireRa.Framework.AppContext;

namespace MireRa.Modules.Tools.ScreenRecorder
{
    public class RecordTool : IIpcObserver
    {
        /// <summary>
        /// Video file that the recorder process is told to write. The success branch of
        /// ReceiveMessage and CancelRecord delete it, and each launch passes the same path again.
        /// </summary>
        private string tempMP4 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp1.mp4");
        private string filePath;                    //保存录制视频的路径
        private MediaPlayer mediaPlayer;            //播放音乐的对象
        private string voiceCmd;                    //语音命令       
        private int voiceType;                      //语音类型，麦克风、扬声器、全部
        private CounterWindow counterWindow;        //计时器窗口
        /// <summary>
        /// Every public action checks this guard first. Empty means idle, StartRecord sets Start,
        /// PauseRecord moves Start to Pause, and ContinueRecord moves Pause back to Start.
        /// StopRecord, StopNotify and CancelRecord end in Save or Cancel, after which all of these
        /// methods return early.
        /// </summary>
        private string status; //Start, Pause, Save, Cancel
        /// <summary>
        /// Assigned only by PipeSendCmd, and only for a Stop command. IpcNotify invokes it when the
        /// recorder process reports a successful save.
        /// </summary>
        private Action<PipeMessage> stopCallback;   //录制程序保存成功后回调

        public RecordTool(string filePath)
        {
            // Registering lets the IPC channel call IpcNotify with replies from the recorder
            // process. The plugin function added next feeds pipe messages into ReceiveMessage as
            // well.
            IpcChannelServer.Register(this);
#pragma warning disable CS0612 // “IFuncAggregator”已过时:“”
            (AppContext.EventFacade as IFuncAggregator).AddFunc<string>(PluginFuncName.PluginFunc, ReceiveMessage); //参数为string，但是实际传的可以是一个PipeMessage对象
#pragma warning restore CS0612 // “IFuncAggregator”已过时:“”
            this.filePath = filePath;
            // When this check fails, mediaPlayer stays null and every later playback call is
            // skipped by its null check.
            if (FFmpegTool.IsWin8Above())
            {
                mediaPlayer = new MediaPlayer();
                try
                {
                    // A failure to open the file is only logged; the player and its MediaEnded
                    // handler are kept anyway.
                    mediaPlayer.Open(new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "extra.mp3"), UriKind.Absolute));
                }
                catch (Exception ex1)
                {
                    Log.Info("mediaPlayer.Open异常：" + ex1.Message);
                }
                mediaPlayer.MediaEnded += mediaPlayer_MediaEnded;
            }
            FFmpegTool.SetVideoOption();
            // Value 0 selects the combined microphone and system-sound branch in CheckAudioDevice.
            voiceType = 0;
        }

        /// <summary>
        /// Expects a PipeMessage and ignores messages whose Id is not the Record plugin. For Record
        /// messages, IsSaved is set after either branch, including Error. Because Dispatcher.Invoke
        /// is synchronous, this happens only after the dialog or notification work has finished.
        /// </summary>
        private string ReceiveMessage(object msg)
        {
            var pm = msg as PipeMessage;
            if (pm.Id.Equals(PluginName.Record))
            {
                // Uses the counter window's dispatcher while that window exists, otherwise the
                // application's. The dialog blocks until dismissed; then StopRecord asks the
                // recorder to save, which does nothing if status is already Save or Cancel.
                if (pm.Command.Equals("Error"))
                {
                    (counterWindow != null ? counterWindow.Dispatcher : App.Current.Dispatcher).Invoke(new Action(() =>
                    {
                        Window win = new MessageWindowAutoHide(pm.Message, EMessageType.Warning);
                        win.ShowDialog();
                        StopRecord(false);
                    }));
                }
                else if (pm.Command.Equals("Success"))
                {
                    App.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            MessageNotifier.Show("录课视频保存成功！", NotifyType.Success);
                            if (File.Exists(tempMP4)) { File.Delete(tempMP4); }
                        }
                        catch (Exception e) { Log.Info(e.ToString()); }

                        // The deletion runs on a pool thread after a 512 ms wait, so the UI thread
                        // is not held. SpinUntil with a condition that is never true simply
                        // returns at the timeout, and any delete failure is swallowed.
                        if (File.Exists(FFmpegTool.TEMPAUDIO))
                        {
                            //需要获取文件操作权限
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                try
                                {
                                    // 延时512ms 后执行
                                    SpinWait.SpinUntil(() => false, 512);
                                    File.Delete((string)o);
                                }
                                catch { }
                            }, FFmpegTool.TEMPAUDIO);
                        }
                    }));
                }
                RecordWrapper.GetInstance().IsSaved = true;
            }
            return "";
        }

        /// <summary>
        /// Restarting the track when it ends makes it loop until a stop, cancel or time-out calls
        /// Stop.
        /// </summary>
        private void mediaPlayer_MediaEnded(object sender, EventArgs e)
        {
            if (mediaPlayer != null)
            {
                mediaPlayer.Stop();
                mediaPlayer.Play();
            }
        }


        /// <summary>
        /// 关闭计时器窗口
        /// </summary>
        private void CloseCounterWindow()
        {
            // Close has to run on the window's own thread, so calls from other threads are
            // marshalled with a blocking Invoke. Setting IsExternalClose to false first keeps
            // CounterWindow_Closed from starting another save. Only that handler clears the field,
            // so after this close counterWindow still refers to the closed window.
            if (counterWindow != null)
            {
                if (Thread.CurrentThread != counterWindow.Dispatcher.Thread)
                {
                    counterWindow.Dispatcher.Invoke(new Action(() =>
                    {
                        if (counterWindow != null)
                        {
                            counterWindow.IsExternalClose = false;
                            counterWindow.Close();
                        }
                    }));
                }
                else
                {
                    counterWindow.IsExternalClose = false;
                    counterWindow.Close();
                }
            }
        }

        /// <summary>
        /// 开始录制
        /// </summary>
        /// <returns>是否需要开始倒计时</returns>
        public bool StartRecord()
        {
            // Returns false with a message while audio devices are still initializing, so the
            // caller starts no countdown.
            if (!FFmpegTool.HASINITVOICE)
            {
                new MsgWindow().ShowInfo("音频设备正在初始化，请稍候...");
                return false;
            }
            // A non-null counterWindow refuses a new start, as does a missing audio_sniffer.dll
            // reported by CanLaunch.
            if (!CanLaunch() || counterWindow != null)
            {
                return false;
            }
            Log.Info("record:start status," + status);
            // Only an empty status runs the device check and a fresh launch. Any other status
            // returns true without launching a second recorder.
            if (string.IsNullOrEmpty(status))
            {
                //音频设备提示中选择不继续时，不开始录制
                if (!CheckAudioDevice())
                {
                    return false;
                }
                status = "Start";
            }
            else
            {
                return true;
            }
            counterWindow = new CounterWindow { Owner = App.BoardWindow as Window };
            counterWindow.Show();
            // The counter window reports an overrun to RecordWrapper. A close from outside
            // triggers a save through CounterWindow_Closed.
            counterWindow.OverTimeNotify += RecordWrapper.GetInstance().SaveNotify;
            counterWindow.Closed += CounterWindow_Closed;
            // Audio mode for the recorder. It is 0 with no audio command, 2 when the command
            // captures system sound (alone or mixed with the microphone), and 1 for microphone
            // only.
            int b = string.IsNullOrEmpty(voiceCmd) ? 0 : (voiceCmd.Contains("virtual-audio-capturer") ? 2 : 1);
            Point p = FFmpegTool.GetScreenSize();
            // The arguments in order are audio mode, output path, FFmpegTool.FPS, FFmpegTool.RATE,
            // capture origin 0 0, screen width and height, and the audio command as Base64 of its
            // UTF-8 bytes, so its quotes and spaces stay one argument. For a 1920x1080 screen with
            // no audio, the arguments end in 0 0 1920 1080 "" because an empty command encodes to
            // an empty string.
            string argsFormat = $"{b} \"{tempMP4}\" {FFmpegTool.FPS} {FFmpegTool.RATE} 0 0 {(int)p.X} {(int)p.Y} \"{Convert.ToBase64String(Encoding.UTF8.GetBytes(voiceCmd))}\"";
            ThreadPool.QueueUserWorkItem(o =>
            {
                // The process starts on a pool thread so this method returns at once; the counter
                // starts without waiting for it.
                FFmpegTool.ExcuteProcess(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MireRa.Recorder.exe"), argsFormat, null);
            });
            counterWindow.Start();
            Log.Info("record:started");
            return true;
        }

        /// <summary>
        /// 计时器窗口被外部关闭时保存录制
        /// </summary>
        private void CounterWindow_Closed(object sender, EventArgs e)
        {
            // Only a close not made by CloseCounterWindow arrives here with IsExternalClose set.
            // The field is cleared before the save is requested.
            if (counterWindow.IsExternalClose)
            {
                counterWindow = null;
                RecordWrapper.GetInstance().Save();
            }
        }

        /// <summary>
        /// 录制时间已满，停止并保存
        /// </summary>
        public void StopNotify()
        {
            // Uses the same guard as StopRecord. Unlike StopRecord, it stops the music
            // synchronously, closes the counter window before sending Stop, and its callback calls
            // ReceiveMessage directly on whatever thread runs IpcNotify.
            if (string.IsNullOrEmpty(status)
                || "Save".Equals(status)
                || "Cancel".Equals(status))
            {
                return;
            }
            status = "Save";
            MessageNotifier.Show("录制时间已满，正在保存...", NotifyType.Information);
            try
            {
                if (mediaPlayer != null)
                {
                    mediaPlayer.Dispatcher.Invoke(new Action(() =>
                    {
                        mediaPlayer.Stop();
                    }));
                }
                CloseCounterWindow();
                // The Stop message is filePath and the same file name under LastVideoPath, joined
                // by a semicolon. For example, C:\rec\a.mp4 with LastVideoPath D:\videos gives
                // "C:\rec\a.mp4;D:\videos\a.mp4".
                PipeSendCmd("Stop", $"{filePath};{Path.Combine(CustomConfiguration.LastVideoPath, Path.GetFileName(filePath))}", (msg) =>
                {
                    RecordWrapper.GetInstance().IsSaved = true;
                    ReceiveMessage(new PipeMessage()
                    {
                        Id = PluginName.Record,
                        Command = "Success"
                    });
                });
            }
            catch (Exception ex)
            {
                Log.Error("保存视频出错：" + ex.ToString());
            }
        }

        /// <summary>
        /// 暂停录制
        /// </summary>
        public void PauseRecord()
        {
            Log.Info("record:pause status," + status);
            // Only a running (Start) session can pause. counterWindow is checked because an
            // external close leaves it null while status stays Start.
            if ("Save".Equals(status)
                || "Cancel".Equals(status)
                || string.IsNullOrEmpty(status)
                || "Pause".Equals(status))
            {
                return;
            }
            status = "Pause";
            PipeSendCmd("Pause");
            if (counterWindow != null)
            {
                counterWindow.Pause();
            }
            Log.Info("record:paused");
        }

        /// <summary>
        /// 继续录制
        /// </summary>
        public void ContinueRecord()
        {
            Log.Info("record:continue status," + status);
            // Only a paused session resumes. The recorder process is told first, then the counter.
            if ("Start".Equals(status)
                || "Save".Equals(status)
                || "Cancel".Equals(status)
                || string.IsNullOrEmpty(status))
            {
                return;
            }

            status = "Start";
            PipeSendCmd("Continue");
            if (counterWindow != null)
            {
                counterWindow.Continue();
            }
            Log.Info("record:continued");
        }


        /// <summary>
        /// 停止录制
        /// </summary>
        public void StopRecord(bool hasLayering = false)
        {
            Log.Info("record:stop status," + status);
            if (string.IsNullOrEmpty(status)
                || "Save".Equals(status)
                || "Cancel".Equals(status))
            {
                return;
            }
            // Status changes before any work, so a second stop, a StopNotify or a cancel arriving
            // during the save returns early.
            status = "Save";

            LoadBusyWindow lw = null;
            // DoEvents pumps the dispatcher so the busy window renders before the stop work
            // begins. Failures here are only logged, and the stop still proceeds.
            if (hasLayering)
            {
                try
                {
                    lw = new LoadBusyWindow() { Owner = App.BoardWindow as Window };
                    lw.Show();
                    lw.indicater.IsBusyIndicatorShowing = true;
                    WpfApplication.DoEvents();
                }
                catch (Exception e) { Log.Error(e); }
            }

            try
            {
                if (mediaPlayer != null)
                {
                    // BeginInvoke does not wait for the music to stop, unlike StopNotify and
                    // CancelRecord.
                    mediaPlayer.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        mediaPlayer.Stop();
                    }));
                }
                // The callback runs when the recorder process reports the save. It marshals to a
                // UI dispatcher, closes the counter window and reuses the Success branch of
                // ReceiveMessage.
                PipeSendCmd("Stop", $"{filePath};{Path.Combine(CustomConfiguration.LastVideoPath, Path.GetFileName(filePath))}", (msg) =>
                {
                    (counterWindow != null ? counterWindow.Dispatcher : App.Current.Dispatcher).BeginInvoke(new Action(() =>
                    {
                        RecordWrapper.GetInstance().IsSaved = true;
                        CloseCounterWindow();
                        ReceiveMessage(new PipeMessage()
                        {
                            Id = PluginName.Record,
                            Command = "Success"
                        });
                    }));
                });
            }
            catch (Exception ex)
            {
                // Covers exceptions while sending. Errors from the recorder process itself come
                // back through IpcNotify instead.
                Log.Error("保存视频出错：" + ex.ToString());
                MessageNotifier.Show("录课视频保存失败！", NotifyType.Error);
            }
            finally
            {
                try
                {
                    // PipeSendCmd only sends, so the busy window closes right after the Stop
                    // command goes out, before the save is confirmed.
                    if (lw != null) { lw.Close(); }
                }
                catch (Exception e) { Log.Error(e); }
                Log.Info("record:stoped");
            }
        }

        /// <summary>
        /// 取消录制
        /// </summary>
        public void CancelRecord()
        {
            Log.Info("record:cancel status," + status);
            // Allowed from Start or Pause. The music is stopped and Cancel is sent before the
            // temporary files are removed.
            if ("Save".Equals(status)
                || "Cancel".Equals(status)
                || string.IsNullOrEmpty(status))
            {
                return;
            }
            status = "Cancel";
            if (mediaPlayer != null)
            {
                mediaPlayer.Dispatcher.Invoke(new Action(() =>
                {
                    mediaPlayer.Stop();
                }));
            }
            PipeSendCmd("Cancel");
            // The audio file is deleted on a pool thread after 512 ms, with failures ignored. The
            // video file is deleted at once, with failures only logged.
            if (File.Exists(FFmpegTool.TEMPAUDIO))
            {
                //需要获取文件操作权限
                ThreadPool.QueueUserWorkItem(o =>
                {
                    try
                    {
                        Thread.Sleep(512);
                        File.Delete((string)o);
                    }
                    catch { }
                }, FFmpegTool.TEMPAUDIO);
            }
            try
            {
                if (File.Exists(tempMP4)) { File.Delete(tempMP4); }
            }
            catch (Exception e) { Log.Info(e.ToString()); }
            CloseCounterWindow();
            Log.Info("record:canceled");
        }


        /// <summary>
        /// 检查音频设备
        /// </summary>
        /// <returns>true：可开始倒计时</returns>
        private bool CheckAudioDevice()
        {
            // canStart becomes false only when the user declines the warning or when the
            // microphone name differs between two queries.
            bool canStart = true;
            voiceCmd = "";

            string sys = "";
            var mic = FFmpegTool.GetInVoiceName();
            // The system-sound device is queried only on OS major version 6 or higher; below that,
            // sys stays empty.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                sys = FFmpegTool.GetSysVoiceName();
            }
            string warningInfo = "";
            // Each warning is prepended to the text. With a single voiceType value, at most one of
            // the two can apply.
            if (voiceType == 1 && string.IsNullOrEmpty(mic))
            {
                warningInfo = "检测不到麦克风设备，无法录制麦克风\n" + warningInfo;
            }
            if (voiceType == 2 && string.IsNullOrEmpty(sys))
            {
                warningInfo = "检测不到音频设备，无法录制系统声音\n" + warningInfo;
            }
            if (!string.IsNullOrEmpty(warningInfo))
            {
                canStart = new MsgWindow().ShowConfirm(warningInfo + "是否继续录制？");
            }
            // The microphone is queried a second time and compared, to catch a device that changed
            // between the two reads. A mismatch shows a message and returns before any command is
            // built.
            if (canStart && !string.IsNullOrEmpty(mic))
            {
                canStart = mic.Equals(FFmpegTool.GetInVoiceName());
                if (!canStart)
                {
                    new MsgWindow().ShowInfo("请检查麦克风设备连接是否正常");
                    return canStart;
                }
            }
            // All commands write 44100 Hz stereo to FFmpegTool.TEMPAUDIO, overwriting it because
            // of -y. System sound comes from virtual-audio-capturer at volume 2 and the microphone
            // at volume 1. If the chosen device is missing and the user continued, the command
            // stays empty and StartRecord passes audio mode 0.
            if (voiceType == 1)
            {
                voiceCmd = string.IsNullOrEmpty(mic) ? "" : $"ffmpeg -y -f dshow -i audio=\"{mic}\" -filter_complex volume=1 -ar 44100 -ac 2 \"{FFmpegTool.TEMPAUDIO}\"";
            }
            else if (voiceType == 2)
            {
                voiceCmd = string.IsNullOrEmpty(sys) ? "" : $"ffmpeg -y -f dshow -i audio=\"virtual-audio-capturer\" -filter_complex volume=2 -ar 44100 -ac 2 \"{FFmpegTool.TEMPAUDIO}\"";
            }
            else if (voiceType == 0)
            {
                if (string.IsNullOrEmpty(mic) && string.IsNullOrEmpty(sys))
                {
                    voiceCmd = "";
                }
                else if (!string.IsNullOrEmpty(mic) && !string.IsNullOrEmpty(sys))
                {
                    // With both sources present, two dshow inputs are mixed into one track by
                    // amix.
                    voiceCmd = $"ffmpeg -y -f dshow -i audio=\"virtual-audio-capturer\" -f dshow -i audio=\"{mic}\" -filter_complex volume=2,amix=inputs=2 -ar 44100 -ac 2 \"{FFmpegTool.TEMPAUDIO}\"";
                }
                else
                {
                    // Exactly one source is present here, so only one input part is added. A lone
                    // microphone gives ffmpeg -y -f dshow -i audio="<mic>" -filter_complex
                    // volume=1 -ar 44100 -ac 2 followed by the quoted TEMPAUDIO path.
                    voiceCmd = "ffmpeg -y" +
                        (string.IsNullOrEmpty(sys) ? "" : " -f dshow -i audio=\"virtual-audio-capturer\" -filter_complex volume=2") +
                        (string.IsNullOrEmpty(mic) ? "" : $" -f dshow -i audio=\"{mic}\" -filter_complex volume=1") +
                        $" -ar 44100 -ac 2 \"{FFmpegTool.TEMPAUDIO}\"";
                }
            }
            // The looping track restarts from the beginning whenever the check passes.
            if (canStart && mediaPlayer != null)
            {
                mediaPlayer.Dispatcher.BeginInvoke(new Action(() =>
                {
                    mediaPlayer.Stop();
                    mediaPlayer.Play();
                }));
            }
            Log.Info("voiceCmd:{0}", voiceCmd);
            return canStart;
        }

        /// <summary>
        /// 检测权限
        /// </summary>
        /// <returns></returns>
        private bool CanLaunch()
        {
            //Vista及以上系统
            if (Environment.OSVersion.Version.Major >= 6)
            {
                //获取系统盘名称
                string sysDriver = Environment.GetEnvironmentVariable("systemDrive");

                // On major version 6 or higher, the dll must exist in SysWOW64 or System32 under
                // the system drive, otherwise a message is shown and false is returned. Older
                // systems always pass.
                string tempDll = $"{sysDriver}{"\\Windows\\SysWOW64\\"}{"audio_sniffer.dll"}";//audio_sniffer.dll
                string tempDll2 = $"{sysDriver}{"\\Windows\\System32\\"}{"audio_sniffer.dll"}";//audio_sniffer.dll
                bool can = File.Exists(tempDll) || File.Exists(tempDll2);
                if (can)
                {
                    return true;
                }
                else
                {
                    new MsgWindow().ShowInfo("无法启动程序：未注册“audio_sniffer.dll”。");
                    return false;
                }
            }
            else
            {

                return true;
            }
        }

        /// <summary>
        /// 发送命令
        /// </summary>
        /// <param name="command"></param>
        /// <param name="msg"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public string PipeSendCmd(string command, string msg = "", Action<PipeMessage> callback = null)
        {
            // A later Stop overwrites an earlier callback; other commands leave it untouched.
            if (command == "Stop") stopCallback = callback;
            // Any command other than Stop, Pause or Continue is sent as the cancel type, with msg
            // as the message body.
            IpcChannelServer.SendMessage(command == "Stop" ? IpcCommandType.录课_停止录制 : command == "Pause" ? IpcCommandType.录课_暂停录制 : command == "Continue" ? IpcCommandType.录课_继续录制 : IpcCommandType.录课_取消录制, msg);
            return string.Empty;
        }

        /// <summary>
        /// Module type that this observer reports to the IPC channel.
        /// </summary>
        public IpcModuleType IpcModuleType => IpcModuleType.录课;

        /// <summary>
        /// 录制程序经 IPC 回报：保存成功时执行停止回调，出错时按插件消息提示
        /// </summary>
        public void IpcNotify(IpcCommandType commandType, byte[] messageByte)
        {
            if (commandType == IpcCommandType.录课_保存成功)
            {
                // Nothing happens if no Stop was sent yet. The null argument is harmless because
                // both stop callbacks ignore their parameter.
                stopCallback?.Invoke(null);
            }
            else if (commandType == IpcCommandType.录课_录制出错)
            {
                // The bytes are decoded as UTF-8 and shown through the Error branch of
                // ReceiveMessage, which then requests a stop.
                ReceiveMessage(new PipeMessage { Id = PluginName.Record, Command = "Error", Message = Encoding.UTF8.GetString(messageByte) });
            }
        }
    }
}
