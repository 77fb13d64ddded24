/*
 * Lists DirectShow audio devices, gives the primary screen size and a bitrate derived from it, and
 * exposes entry points of ffmpegwrapper.dll for recording, frame writing, pausing, audio commands
 * and file post-processing. Device lookups run ffmpeg.exe again on every call, parse its output
 * lines and block until it exits. The static fields FPS, RATE, TEMPAUDIO and HASINITVOICE are
 * shared process-wide. SetVideoOption reads FPS, so FPS must be set before it is called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using MireRa.CommonUtils;

namespace MireRa.CommonUtils
{
    public class FFmpegTool
    {
        /// <summary>录像帧率</summary>
        public static int FPS = 15;

        /// <summary>录像比特率，由 SetVideoOption 按屏幕大小设置</summary>
        public static int RATE = 2000000;

        /// <summary>声音命令（ffmpeg.exe dshow 录音）写入的临时音频文件</summary>
        public static string TEMPAUDIO = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp1.aac");

        /// <summary>音频设备检测完成后为 true，之前不能开始录制</summary>
        public static bool HASINITVOICE;

        /// <summary>
        /// Resolved once from the application base directory, so ffmpeg.exe must sit beside the
        /// program rather than be found on PATH.
        /// </summary>
        private static readonly string FFmpegExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe");

        /// <summary>
        /// 检测音频设备（程序启动时调用一次）；出错只记日志，不影响后续服务启动
        /// </summary>
        public static void Init()
        {
            try
            {
                GetAudioDevices();
            }
            catch (Exception ex)
            {
                Logger.Log.Error("FFmpegTool.Init：" + ex.Message);
            }
            finally
            {
                // Set in finally so recording is unblocked even when device detection throws; the
                // device list found here is discarded.
                HASINITVOICE = true;
            }
        }

        /// <summary>麦克风设备名，无则为空</summary>
        public static string GetInVoiceName()
        {
            // Picks the first listed device other than the loopback name, so ["Mic A",
            // "virtual-audio-capturer"] gives "Mic A", and a list holding only
            // "virtual-audio-capturer" gives an empty string.
            return GetAudioDevices().Find(name => name != "virtual-audio-capturer") ?? "";
        }

        /// <summary>系统声音设备名（需注册 virtual-audio-capturer），无则为空</summary>
        public static string GetSysVoiceName()
        {
            return GetAudioDevices().Contains("virtual-audio-capturer") ? "virtual-audio-capturer" : "";
        }

        /// <summary>
        /// 用 ffmpeg.exe 列出 DirectShow 音频设备（旧版按 "DirectShow audio devices" 分段，新版行尾为 "(audio)"）
        /// </summary>
        private static List<string> GetAudioDevices()
        {
            var names = new List<string>();
            // Without ffmpeg.exe beside the program no device is found, as with no microphone.
            if (!File.Exists(FFmpegExe)) return names;
            // Marks whether the current line falls inside the audio section of the sectioned
            // listing; it flips as section headers pass, so it depends on lines arriving in order.
            bool isAudio = false;
            ExcuteProcess(FFmpegExe, "-hide_banner -list_devices true -f dshow -i dummy", (s, e) =>
            {
                if (e.Data == null) return;
                // Output and error lines are raised on separate reader threads, so the list and
                // the section flag are only touched under this lock.
                lock (names)
                {
                    if (e.Data.Contains("DirectShow audio devices")) isAudio = true;
                    else if (e.Data.Contains("DirectShow video devices")) isAudio = false;
                    else if (!e.Data.Contains("Alternative name") && (isAudio || e.Data.EndsWith("(audio)")))
                    {
                        // Takes the first quoted text, matched lazily, so a line ending "Mic A"
                        // (audio) yields Mic A; lines without quotes add nothing.
                        var m = Regex.Match(e.Data, "\"(.+?)\"");
                        if (m.Success) names.Add(m.Groups[1].Value);
                    }
                }
            });
            return names;
        }

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int nIndex);

        /// <summary>主屏幕大小（像素）</summary>
        public static Point GetScreenSize()
        {
            // Indexes 0 and 1 are SM_CXSCREEN and SM_CYSCREEN, the width and height of the primary
            // screen in pixels.
            return new Point(GetSystemMetrics(0), GetSystemMetrics(1));
        }

        /// <summary>Windows 8 (6.2) 及以上</summary>
        public static bool IsWin8Above()
        {
            return Environment.OSVersion.Version >= new Version(6, 2);
        }

        /// <summary>按屏幕大小设置录像比特率（每像素每帧约 0.1 位）</summary>
        public static void SetVideoOption()
        {
            Point p = GetScreenSize();
            // Example: 1920×1080 at FPS 15 gives 1920*1080*15/10 = 3,110,400 bits per second. The
            // product is a double because Point coordinates are doubles, and the cast truncates
            // it.
            RATE = (int)(p.X * p.Y * FPS / 10);
        }

        [DllImport("ffmpegwrapper.dll")]
        public static extern int IsInVoiceOk();

        /// <summary>
        /// RecorderTool passes its process arguments straight through; the last four values are the
        /// captured screen rectangle in pixels.
        /// </summary>
        [DllImport("ffmpegwrapper.dll")]
        public static extern int InitRecorder(int isRecordVoice, string fileName, int fps, int bitrate, int xLeft, int yTop, int width, int height);
        [DllImport("ffmpegwrapper.dll")]
        public static extern void SetMouseOffset(int left, int top);
        [DllImport("ffmpegwrapper.dll")]
        public static extern int WriteFrame();
        [DllImport("ffmpegwrapper.dll")]
        public static extern int WriteFrame1(byte[] imageData);
        [DllImport("ffmpegwrapper.dll")]
        public static extern void CloseRecorder();
        /// <summary>
        /// The caller allocates lastbmpdata, and the ref arguments carry values back from the
        /// native side.
        /// </summary>
        [DllImport("ffmpegwrapper.dll")]
        public static extern int GetDurationLastImg(string filename, ref long duration, byte[] lastbmpdata, ref int bmpsize, ref int bmpWidth, ref int bmpHeight);

        [DllImport("ffmpegwrapper.dll")]
        public static extern int GetImg(string filename, int second, byte[] lastbmpdata, ref int bmpsize, ref int bmpWidth, ref int bmpHeight);
        
        [DllImport("ffmpegwrapper.dll")]
        public static extern int GetDuration(string filename);
        
        [DllImport("ffmpegwrapper.dll")]
        public static extern int GetRotate(string filename);
        /// <summary>
        /// RecorderTool calls StartWrite at start and on resume and StopWrite on pause, while
        /// WriteFrame stays driven by its timer.
        /// </summary>
        [DllImport("ffmpegwrapper.dll")]
        public static extern void StartWrite();
        [DllImport("ffmpegwrapper.dll")]
        public static extern void StopWrite();

        //声卡录音
        [DllImport("ffmpegwrapper.dll", CharSet = CharSet.Ansi)]
        public static extern int ExecuteFFmpeg([MarshalAs(UnmanagedType.LPWStr)] string cmd, int isRecordAudio);

        //执行 qtfaststart 进程
        [DllImport("ffmpegwrapper.dll", CharSet = CharSet.Ansi)]
        public static extern int ExecuteQtfaststart([MarshalAs(UnmanagedType.LPWStr)] string cmd);

        #region initialize the mac OS
        [DllImport("ffmpegwrapper.dll")]
        public static extern int InitMac();
        #endregion

        #region 视频裁剪

        [DllImport("ffmpegwrapper.dll")]
        public static extern int VideoCut(string dstFile, string srcFile, int start, int limit);

        [DllImport("gdi32.dll", EntryPoint = "DeleteObject", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        #endregion

        /// <summary>
        /// 执行外部exe(主要是ffmpeg.exe)
        /// </summary>
        /// <param name="exe"></param>
        /// <param name="arg"></param>
        [HandleProcessCorruptedStateExceptions]
        public static void ExcuteProcess(string exe, string arg, DataReceivedEventHandler output)
        {
            using (Process p = new Process())
            {
                p.StartInfo.FileName = exe;
                p.StartInfo.Arguments = arg;
                p.StartInfo.UseShellExecute = false;                              //是否指定操作系统外壳进程启动程序
                p.StartInfo.CreateNoWindow = true;                                //不显示程序窗口
                p.StartInfo.RedirectStandardError = true;                         //重定向标准错误输出
                p.StartInfo.RedirectStandardOutput = true;                        //重定向标准输出

                #region 进程输出ffmpeg输出的信息
                // One handler takes both streams, because ffmpeg prints its log, including the
                // device list, on standard error; with a null handler the lines are read and
                // dropped.
                if (output != null)
                {
                    p.OutputDataReceived += output;
                    p.ErrorDataReceived += output;
                }
                #endregion

                p.Start();
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                // Parameterless WaitForExit also waits until the asynchronous readers reach end of
                // stream, so every line has been handled when this returns; it has no timeout.
                p.WaitForExit();
            }
        }

    }
}
