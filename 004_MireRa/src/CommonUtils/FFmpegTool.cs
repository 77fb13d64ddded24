using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using MireRa.CommonUtils;

namespace MireRa.CommonUtils
{
    public class FFmpegTool
    {
        /// <summary>
        /// The native wrapper DLL must sit beside the executable or on the search path; every entry
        /// uses the default calling convention and marshaling unless marked otherwise.
        /// </summary>
        [DllImport("ffmpegwrapper.dll")]
        public static extern int IsInVoiceOk();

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
        [DllImport("ffmpegwrapper.dll")]
        public static extern int GetDurationLastImg(string filename, ref long duration, byte[] lastbmpdata, ref int bmpsize, ref int bmpWidth, ref int bmpHeight);

        [DllImport("ffmpegwrapper.dll")]
        public static extern int GetImg(string filename, int second, byte[] lastbmpdata, ref int bmpsize, ref int bmpWidth, ref int bmpHeight);
        
        [DllImport("ffmpegwrapper.dll")]
        public static extern int GetDuration(string filename);
        
        [DllImport("ffmpegwrapper.dll")]
        public static extern int GetRotate(string filename);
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
                // With no handler the redirected output is still drained by the Begin*ReadLine
                // calls and discarded.
                if (output != null)
                {
                    p.OutputDataReceived += output;
                    p.ErrorDataReceived += output;
                }
                #endregion

                p.Start();
                // The read calls must follow Start; calling them earlier throws
                // InvalidOperationException.
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                p.WaitForExit();
            }
        }

    }
}
