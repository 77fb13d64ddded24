using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MireRa.Core
{
    /// <summary>
    /// Records the microphone into a WAV file (the voiceprint login and enrolment) through the
    /// Windows multimedia command interface: Start opens and records, Stop saves the file and closes.
    /// </summary>
    public sealed class SoundRecorder
    {
        public static readonly SoundRecorder Instance = new SoundRecorder();

        [DllImport("winmm.dll", CharSet = CharSet.Unicode)]
        private static extern int mciSendString(string command, StringBuilder returnValue, int returnLength, IntPtr callback);

        private string fileName;

        private SoundRecorder()
        {
        }

        /// <summary>
        /// Starts recording 16 kHz 16-bit mono sound for the file; a recording under way is saved first.
        /// </summary>
        public void Start(string file)
        {
            Stop();
            fileName = file;
            Send("open new type waveaudio alias vprrec");
            Send("set vprrec bitspersample 16 samplespersec 16000 channels 1");
            Send("record vprrec");
        }

        /// <summary>
        /// Saves the recording into its file; does nothing when not recording.
        /// </summary>
        public void Stop()
        {
            if (fileName == null) return;
            Send("stop vprrec");
            Send("save vprrec \"" + fileName + "\"");
            Send("close vprrec");
            fileName = null;
        }

        private static void Send(string command)
        {
            int error = mciSendString(command, null, 0, IntPtr.Zero);
            if (error != 0)
            {
                Logger.Log.Error("录音命令失败({0})：{1}", error, command);
            }
        }
    }
}
