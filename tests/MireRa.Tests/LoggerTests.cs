/*
 * Checks two logging paths. An info line must reach Logs/info.log under the test's base directory.
 * An error line must appear in the logging form's text box, with the form run on its own STA
 * thread.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MireRa.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void LogInfoEndsUpInTheAppLogFile()
        {
            var line = "logger test " + Guid.NewGuid();
            // The format rebuilds line exactly: "logger" plus a space plus line.Substring(7),
            // which is "test <guid>", gives "logger test <guid>".
            MireRa.CommonUtils.Logger.Log.Info("{0} {1}", "logger", line.Substring(7));

            // Log.config's loginfo logger writes it.
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", "info.log");
            // FileShare.ReadWrite lets the file be opened while the logger may still hold it open
            // for writing.
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Assert.Contains("[INFO]" + line, reader.ReadToEnd());
            }
        }

        [Fact]
        public void LoggingFormShowsALoggedLine()
        {
            string shown = null;
            Exception error = null;
            // The form needs an STA thread; any exception is caught and handed out so the test
            // thread can assert on it.
            var ui = new Thread(() =>
            {
                try
                {
                    using (var form = new Quanevel.Common.Utility.Logger.LoggingForm())
                    {
                        form.Show();
                        MireRa.CommonUtils.Logger.Log.Error("pen host failed");
                        var box = (RichTextBox)form.Controls["rtbMsg"];
                        // Pumps messages for up to 100 × 50 ms = 5 seconds, until text appears.
                        for (int i = 0; i < 100 && box.Text.Length == 0; i++)
                        {
                            Application.DoEvents();
                            Thread.Sleep(50);
                        }
                        shown = box.Text;
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ui.Join();

            Assert.Null(error);
            Assert.Contains("[logerror]:pen host failed", shown);
        }
    }
}
