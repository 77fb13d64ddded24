using System;

namespace TELVIRO.Library
{
    /// <summary>
    /// Contains pen mode for mode change event handler:
    /// </summary>
    public class PenModeEventArgs : EventArgs
    {
        private PenMode m_Mode;

        /// <summary>
        /// Prints only the mode name, which keeps log and debug output short.
        /// </summary>
        public override string ToString()
        {
            return Mode.ToString();
        }

        /// <summary>
        /// Get the Pen Mode
        /// </summary>
        public PenMode Mode
        {
            get { return m_Mode; }
            // Only the library assigns the mode; subscribers can read it but not change it.
            internal set { m_Mode = value; }
        }
    }
}
