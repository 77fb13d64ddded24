/*
 * Adapts a caller-supplied SerialPort to the PenDevice.IPenDevice and IDisposable interfaces. The
 * constructor sets the line to 19200 baud, 8 data bits, no parity and no flow control, then
 * attaches OnDataReceived to the port's DataReceived event. SerialPort raises that event on a
 * secondary thread, not on the caller's thread. Each instance also gets a 192-byte receive buffer
 * tracked by separate read and write positions, a second 192-byte buffer, a queue of byte arrays
 * and two manual-reset events that start unsignaled. The constructor does not open the port.
 */
using System;

namespace SerialPen
{
    # pragma warning disable 0169
    # pragma warning disable 0649
    internal class PenSerialReader : PenDevice.IPenDevice, IDisposable
    {
        private bool notDisposed = true;
        /// <summary>
        /// Created unsignaled in the constructor, like responseEvent. A Set on a ManualResetEvent
        /// releases every waiter and stays signaled until Reset is called, so each wait cycle needs
        /// its own explicit Reset.
        /// </summary>
        private System.Threading.ManualResetEvent dataReceivedEvent;
        private bool isOpen;

        private int pollInterval;

        /// <summary>
        /// Set to 160 in the constructor, the same value as commandA0 and as the first byte of
        /// commandA0Frame.
        /// </summary>
        private int reportCode;

        /// <summary>
        /// The command values are mutable statics, so every instance shares them and one assignment
        /// changes them for all. The elements of single-byte arrays such as pingCommand, which is
        /// internal, can also be overwritten through the shared reference.
        /// </summary>
        private static byte commandB0 = 176;
        internal static byte[] pingCommand = new byte[] { 149 };
        /// <summary>
        /// readIndex and writeIndex both start at zero, which marks receiveBuffer as empty. If the
        /// DataReceived thread and a caller both move them, these plain ints become state shared
        /// across threads.
        /// </summary>
        private int readIndex;
        private System.Threading.ManualResetEvent responseEvent;
        private static byte[] commandB5 = new byte[] { 181 };
        private static byte commandB6 = 182;
        /// <summary>
        /// Set to 192 to match the lengths of receiveBuffer and frameBuffer. The field is internal
        /// and writable, but the arrays are not reallocated when it changes, so it must stay equal
        /// to their length.
        /// </summary>
        internal int bufferLength;
        private byte[] receiveBuffer;
        private int writeIndex;

        private System.IO.Ports.SerialPort serialPort;

        /// <summary>
        /// Starts empty. Queue&lt;T&gt; is not thread-safe, so the DataReceived thread and callers
        /// that touch it must share one lock.
        /// </summary>
        private System.Collections.Generic.Queue<byte[]> reportQueue;
        private FrameParser.ReceiveState receiveState;
        private byte[] frameBuffer;
        private static byte commandA0 = 160;
        /// <summary>
        /// Filled once by the static constructor with two bytes: the first is 160 and the second
        /// stays zero.
        /// </summary>
        private static byte[] commandA0Frame;
        private static byte commandB7 = 183;
        private static byte[] terminatorCommand = new byte[] { 255 };

        /// <summary>
        /// Runs once, before the first instance is created or any static member is used. The field
        /// initialisers above run before this body, so commandA0 is already 160 here. The body
        /// writes the literal 160 rather than reading commandA0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static PenSerialReader()
        {
            byte[] frame;
            // The chained assignment makes the local and the static field refer to the same array,
            // so writing frame[0] fills commandA0Frame. frame[1] keeps the zero that new byte[2]
            // gives it.
            commandA0Frame = frame = new byte[2];
            frame[0] = 160;
        }

        /// <summary>
        /// The port must not be null, because its properties are assigned straight away. A null
        /// port throws NullReferenceException at the BaudRate assignment.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PenSerialReader(System.IO.Ports.SerialPort port)
        {
            //
            // Initialize the attributes
            //

            receiveBuffer = new byte[192];
            frameBuffer = new byte[192];

            dataReceivedEvent = new System.Threading.ManualResetEvent(false);
            responseEvent = new System.Threading.ManualResetEvent(false);
            readIndex = 0;
            writeIndex = 0;
            bufferLength = 192;
            isOpen = false;
            reportQueue = new System.Collections.Generic.Queue<byte[]>();

            reportCode = 160;
            pollInterval = 100;

            //
            // Initialize the serial port
            //

            serialPort = port;

            // These settings must match the device. On a port that is already open they apply at
            // once; otherwise they take effect on Open. StopBits keeps whatever value the port
            // already has.
            serialPort.BaudRate = 19200;
            serialPort.DataBits = 8;
            serialPort.Parity = System.IO.Ports.Parity.None;
            // With Handshake.None neither RTS/CTS nor XON/XOFF is used, so nothing throttles
            // incoming data when buffers fill.
            serialPort.Handshake = System.IO.Ports.Handshake.None;
            // Read and Write calls on the port throw TimeoutException if they have not completed
            // after 1000 ms.
            serialPort.ReadTimeout = 1000;
            serialPort.WriteTimeout = 1000;

            // Once the port is open, the handler runs on a thread-pool thread whenever bytes
            // arrive. The port's invocation list keeps a reference to this instance for as long as
            // the subscription stays attached.
            serialPort.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(OnDataReceived);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string ToHexString(byte[] data)
        {
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool HasPendingData()
        {
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int FindFrameStart(byte[] data)
        {
            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Connect()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Disconnect()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Reset()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Dispose()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReleaseResources(bool disposing)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Calibrate()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsConnected()
        {
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public byte[] ReadReport()
        {
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetBatteryLevel()
        {
            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetPosition(ref int x, ref int y)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetDeviceId()
        {
            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetSampleRate()
        {
            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetSerialNumber()
        {
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int FindBlockIndex(byte[] data, int blockLength)
        {
            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private byte[] ExtractBlock(byte[] data)
        {
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ClearBuffer()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetLed(byte value)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WriteFrame(byte[] data, bool waitForResponse)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal byte[] BuildFrame(byte[] data, bool flag, int length)
        {
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool WaitForResponse()
        {
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private byte[] ReadBytes(int count)
        {
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReadPosition(ref int x, ref int y)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int ReadBlock(int blockLength)
        {
            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnDataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ApplyTransform(System.Drawing.Drawing2D.Matrix Mx)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ApplyTransform(System.Drawing.Point[] before, System.Drawing.Point[] after)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ApplyTransform(int x1, int y1, int x2, int y2, int x3, int y3)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool SetReporting(bool enabled)
        {
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Shutdown()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetPenMode(int mode)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool SetParameter(byte parameter, byte value)
        {
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool SelectBrush(byte red, byte green)
        {
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Drawing.Point GetCursorPosition(int x, int y)
        {
            return System.Drawing.Point.Empty;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ProcessReport(byte[] data)
        {
        }
    }
}
