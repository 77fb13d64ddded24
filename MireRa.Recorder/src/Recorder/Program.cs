/*
 * Entry point of the recorder process. It fills a RecorderTool from nine positional arguments and
 * then blocks in StartRecord until recording stops or is cancelled. Meanwhile, a one-second timer
 * ends the process once no MireRaApp or MireRaApp.vshost process is running.
 */
using System;
using System.Linq;
using System.Text;

namespace MireRa.Recorder
{
    class Program
    {
        static void Main(string[] args)
        {
            // Any other argument count ends the process silently without recording.
            if (args.Length != 9)
            {
                return;
            }

            System.Timers.Timer ExitTimer = new System.Timers.Timer() { Interval = 1000 };
            ExitTimer.Elapsed += (o, ev) => 
            {
                if (System.Diagnostics.Process.GetProcessesByName("MireRaApp").Count() == 0 && System.Diagnostics.Process.GetProcessesByName("MireRaApp.vshost").Count() == 0)
                {
                    Environment.Exit(0);
                }
            };
            ExitTimer.Start();

            // args[8] must be Base64 of UTF-8 text, and the numeric fields must parse as integers;
            // otherwise the conversion throws before any recording starts.
            RecorderTool recTool = new RecorderTool
            {
                VoiceType = int.Parse(args[0]),
                TempMp4Path = args[1],
                Fps = int.Parse(args[2]),
                Rate = int.Parse(args[3]),
                RecorderLeft = int.Parse(args[4]),
                RecorderTop = int.Parse(args[5]),
                RecorderWidth = int.Parse(args[6]),
                RecorderHeight = int.Parse(args[7]),
                VoiceCmd = Encoding.UTF8.GetString(Convert.FromBase64String(args[8])),
            };
            recTool.StartRecord();
        }
    }
}
