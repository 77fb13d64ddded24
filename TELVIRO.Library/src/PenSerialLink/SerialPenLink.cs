/*
 * Groups a System.IO.Ports.SerialPort and a SerialPen.PenSerialReader packet handler for a serial
 * pen connection, with a getter and setter for that handler. PenDetected and SyncCompleted are
 * declared with explicit add and remove accessors, beside private EventHandler fields.
 */
using System;

namespace PenSerialLink
{
    internal class SerialPenLink
    {
        private System.IO.Ports.SerialPort _port;
        private SerialPen.PenSerialReader _packetHandler;
        private EventHandler _penDetected;
        private EventHandler _syncCompleted;

        public event EventHandler PenDetected
        {
            add { }

            remove { }
        }

        public event EventHandler SyncCompleted
        {
            add { }

            remove { }
        }

        internal bool CanSendPacket(int portNumber)
        {
            return true;
        }

        private bool IsPortAvailable(int portNumber)
        {
            return true;
        }

        internal SerialPen.PenSerialReader GetPacketHandler()
        {
            return null;
        }

        internal void SetPacketHandler(SerialPen.PenSerialReader handler)
        {
        }

        public SerialPenLink()
        {
        }
    }
}
