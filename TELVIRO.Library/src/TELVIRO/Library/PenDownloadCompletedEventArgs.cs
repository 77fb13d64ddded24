using System;
using TELVIRO.Library.Data;

namespace TELVIRO.Library
{
    /// <summary>
    /// Contains the result of a completed pen download.
    /// </summary>
    public class PenDownloadCompletedEventArgs : EventArgs
    {
        private Notebook m_Notebook;

        public Notebook Notebook
        {
            get { return m_Notebook; }
            internal set { m_Notebook = value; }
        }

        /// <summary>
        /// Cancelled and Error are public writable fields, so any handler can modify them before
        /// later handlers run.
        /// </summary>
        public bool Cancelled;
        public Exception Error;
    }

}
