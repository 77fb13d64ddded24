/*
 * Shows log messages in a rich text box as they arrive, colored by logger name. The constructor
 * creates the handle up front and subscribes to the LogManager relay. Each event is queued onto
 * the UI thread, where it shows the form if hidden, drops debug messages unless the Debug box is
 * checked, and appends a timestamped line with any exception text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Quanevel.Common.Utility.Logger
{
    public partial class LoggingForm : Form
    {
        object lockObj = new object();
        public LoggingForm()
        {
            InitializeComponent();
            // BeginInvoke needs a window handle, so creating it here lets messages arrive before
            // the form is first shown.
            CreateHandle();

            LogManager.Instance.AttachLoggingMessage();
            LogManager.Instance.LoggingMessageEvent += Instance_LoggingMessageEvent;
            this.FormClosing += new FormClosingEventHandler(LoggingForm_FormClosing);
            this.Text = Application.ProductName;
        }

        void LoggingForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing by the user only hides the form, so it stays subscribed and a later message shows it
            // again.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void Instance_LoggingMessageEvent(log4net.Core.LoggingEvent loggingEvent)
        {
            // Events can be raised on any logging thread; BeginInvoke queues the update on the UI
            // thread without making the logger wait.
            BeginInvoke(new Action(() =>
            {
                // The form is shown even for a debug message that the next check then drops.
                if (!this.Visible)
                {
                    this.Show();
                }
                // Names are lowered before comparing, so a logger named LogDebug is also filtered
                // while the Debug box is unchecked.
                if (loggingEvent.LoggerName.ToLower() == "logdebug" && !HasDebug)
                {
                    return;
                }
                if (loggingEvent.LoggerName.ToLower() == "logwarning")
                {
                    // Setting the selection color before AppendText makes the appended text take
                    // that color.
                    rtbMsg.SelectionColor = Color.Olive;
                }
                else if (loggingEvent.LoggerName.ToLower() == "logerror")
                {
                    rtbMsg.SelectionColor = Color.Red;
                }
                else
                    rtbMsg.SelectionColor = Color.Black;

                string exceptionString = loggingEvent.GetExceptionString();

                // The timestamp is taken when the UI thread handles the event, not when it was
                // logged.
                string msg = string.Format("[{0}][{1}]:{2}", DateTime.Now.ToShortTimeString(), loggingEvent.LoggerName, loggingEvent.MessageObject);
 
                rtbMsg.AppendText(msg);
                if (!string.IsNullOrEmpty(exceptionString))
                {
                    rtbMsg.AppendText("\r\n" + exceptionString);
                }
                rtbMsg.AppendText("\r\n");
                rtbMsg.ScrollToCaret();
            }));
        }

        private void button1_Click(object sender, EventArgs e)
        {
            rtbMsg.Clear();
        }

        private void btbGC_Click(object sender, EventArgs e)
        {
            // A second collection after waiting for finalizers also reclaims objects whose
            // finalizers have just run.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }
        public bool HasDebug
        {
            get { return cbDebug.Checked; }
            set { cbDebug.Checked = value; }
        }
    }
}
