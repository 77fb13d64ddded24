/*
 * Coordinates digital pen discovery, connection and notebook download through one static class
 * whose fields hold state shared by every caller in the process. The static constructor sets that
 * state to its starting values and creates two background workers, a serial link, a USB HID
 * watcher and a stroke buffer. It then wires their events to private handlers. Scanning and
 * downloading each run on their own BackgroundWorker, with IsScanning and IsDownloading as public
 * flags beside them. DoWork handlers run on thread-pool threads, so any field they touch is shared
 * with whichever thread started the work.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Ink;
using PenDevice;
using PenSerialLink;
using UsbHid;
using TELVIRO.Components;
using TELVIRO.Library;
using TELVIRO.Library.Data;

namespace PenNotebookSync
{
    internal static class NotebookSyncManager
    {
        private static string _defaultText;
        private static BatteryStatus _batteryStatus;
        private static List<DigitalPen> _pens;
        private static BackgroundWorker _scanWorker;
        private static DigitalPen _currentPen;
        public static bool IsScanning;
        private static BackgroundWorker _downloadWorker;
        public static bool IsDownloading;
        private static DigitalPen _downloadPen;
        /// <summary>
        /// Created unsignalled, so any thread that waits on it blocks until Set is called.
        /// </summary>
        private static ManualResetEvent _downloadEvent;
        private static string _currentText;
        internal static bool IsWaiting;
        private static bool _isRecording;
        private static bool _autoReconnect;
        internal static Notebook CurrentNotebook;
        private static string _lastText;
        internal static bool HasChanges;
        public static IPenDevice CurrentSession;
        /// <summary>
        /// Starts at -1, which lies outside every valid list index, so it refers to no entry of
        /// _pens until assigned.
        /// </summary>
        private static int _selectedIndex;
        /// <summary>
        /// The static constructor does not set this field, so it stays null until assigned.
        /// </summary>
        private static Matrix _penTransform;
        internal static uint LastSequence;
        public static bool IsEnabled;
        private static SerialPenLink _serialLink;
        private static SyncState _syncState;
        private static UsbHidWatcher _usbWatcher;
        private static StrokeBuffer _strokeBuffer;

        /// <summary>
        /// Win32 OutputDebugString sends the string to an attached debugger or debug viewer; with
        /// none attached the call has no visible effect.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "OutputDebugString")]
        public static extern void OutputDebugString(string message);

        /// <summary>
        /// Runs once, before the first access to any static member, so every field below has its
        /// starting value by the time any method runs. Handlers are attached only after all objects
        /// exist, because subscribing through a null field would throw NullReferenceException.
        /// </summary>
        static NotebookSyncManager()
        {
            // _defaultText, _currentText and _lastText all start from the same Bootstrapper lookup
            // with key 440.
            _defaultText = Bootstrap.Bootstrapper.GetString(440);
            _batteryStatus = BatteryStatus.Normal;
            _pens = new List<DigitalPen>();
            _scanWorker = new BackgroundWorker();
            _currentPen = null;
            IsScanning = false;
            _downloadWorker = new BackgroundWorker();
            IsDownloading = false;
            _downloadPen = null;
            _downloadEvent = new ManualResetEvent(false);
            _currentText = Bootstrap.Bootstrapper.GetString(440);
            IsWaiting = false;
            _isRecording = false;
            // _autoReconnect is the only boolean that starts true; every other flag here starts
            // false.
            _autoReconnect = true;
            _lastText = Bootstrap.Bootstrapper.GetString(440);
            HasChanges = false;
            CurrentSession = null;
            _selectedIndex = -1;
            IsEnabled = false;
            _serialLink = new SerialPenLink();
            // default(SyncState) gives the type's zero value: every field zeroed if it is a
            // struct, null if it is a class.
            _syncState = default(SyncState);
            _usbWatcher = new UsbHidWatcher();
            _strokeBuffer = new StrokeBuffer();
            // Arrival and removal of the watched USB HID device are routed to OnDeviceArrived and
            // OnDeviceRemoved.
            _usbWatcher.SpecifiedDeviceArrived += new EventHandler(OnDeviceArrived);
            _usbWatcher.SpecifiedDeviceRemoved += new EventHandler(OnDeviceRemoved);
            _serialLink.PenDetected += new EventHandler(OnPenDetected);
            // SyncCompleted shares OnDeviceRemoved with USB removal, so the end of a serial sync
            // and the unplugging of the USB device are handled by one method.
            _serialLink.SyncCompleted += new EventHandler(OnDeviceRemoved);
            // With both set to false, BackgroundWorker throws InvalidOperationException on
            // ReportProgress or CancelAsync, so a running scan can only end by finishing its
            // DoWork handler.
            _scanWorker.WorkerReportsProgress = false;
            _scanWorker.WorkerSupportsCancellation = false;
            // RunWorkerCompleted is raised through the synchronization context captured by
            // RunWorkerAsync, so it arrives on the UI thread when the scan is started from a
            // Windows Forms thread.
            _scanWorker.DoWork += new DoWorkEventHandler(OnScanDoWork);
            _scanWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnScanCompleted);
            // The download worker allows both progress reports and cancellation, so its DoWork
            // handler may call ReportProgress and check CancellationPending.
            _downloadWorker.WorkerReportsProgress = true;
            _downloadWorker.WorkerSupportsCancellation = true;
            _downloadWorker.DoWork += new DoWorkEventHandler(OnDownloadDoWork);
            _downloadWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnDownloadCompleted);
        }

        internal static void HandleStrokeData(PenPacket packet, int offsetX, int offsetY) { }
        public static string ReadDeviceName(byte[] data) { return null; }
        internal static int ReadPacketLength(byte[] data) { return 0; }
        private static void ProcessPacket(PenPacket packet, int offsetX, int offsetY) { }
        internal static void ResetConnection() { }
        internal static Strokes GetStrokes(Ink ink, Note note) { return null; }
        private static void OnScanDoWork(object sender, DoWorkEventArgs e) { }
        private static void OnScanCompleted(object sender, RunWorkerCompletedEventArgs e) { }
        internal static void StartScan() { }
        internal static void OnBatteryChanged(BatteryStatus status) { }
        internal static void StopScan() { }
        internal static void ReportConnectionResult(bool connected, Exception error) { }
        internal static void BeginDownload() { }
        internal static void CancelDownload() { }
        internal static void OnNotebookDownloaded(Notebook notebook, Exception error, bool cancelled) { }
        internal static void SetProgress(int percent) { }
        internal static void ClearPens() { }
        internal static void RefreshPenList() { }
        internal static void ApplyOffset(int x, int y) { }
        internal static void SetScale(int x, int y) { }
        internal static void SetBounds(int width, int height) { }
        internal static void SetDpi(int x, int y) { }
        internal static void SetPenMode(PenMode mode) { }
        internal static void SetPressureRange(int minimum, int maximum) { }
        internal static void SetColorIndex(int index, int color) { }
        internal static void SendRawData(byte[] data) { }
        internal static void OnDownloadCompleted(object sender, RunWorkerCompletedEventArgs e) { }
        private static void OnDownloadDoWork(object sender, DoWorkEventArgs e) { }
        internal static bool IsPenPresent() { return true; }
        internal static Notebook DownloadNotebook(DigitalPen pen) { return null; }
        internal static Notebook LoadNotebook(DigitalPen pen) { return null; }
        private static void ResetDownloadState() { }
        internal static bool HasPendingData() { return true; }
        internal static BatteryStatus GetBatteryStatus() { return default(BatteryStatus); }
        internal static uint GetPenVersion() { return 0; }
        internal static uint GetPenId() { return 0; }
        internal static byte[] GetPenKey() { return null; }
        internal static int GetPageCount() { return 0; }
        internal static uint GetTimestamp() { return 0; }
        internal static DevicePosition GetDevicePosition() { return default(DevicePosition); }
        internal static string GetPenName() { return null; }
        internal static uint GetMemorySize() { return 0; }
        internal static int GetFirmwareLevel() { return 0; }
        internal static uint GetFreeSpace() { return 0; }
        internal static RawStrokes GetRawStrokes(Note note) { return null; }

        /// <summary>
        /// The Obsolete attribute with error set to true makes any call to this method a
        /// compile-time error.
        /// </summary>
        [Obsolete("This Methodis obsolete, and no longer implemented.", true)]
        internal static uint GetLegacyCount() { return 0; }

        internal static bool IsConnectedToHost() { return true; }
        private static void OnDeviceRemoved(object sender, EventArgs e) { }
        internal static void ExportInk(Ink ink, ref string text) { }
        internal static byte[] ReadPageData(int page) { return null; }
        internal static bool IsStrokeAvailable() { return true; }
        private static bool IsValidChar(char value) { return true; }
        internal static bool IsStorageReady() { return true; }
        public static bool IsInitialized() { return true; }
        internal static void SendCommand(byte[] command) { }
        internal static void ReceiveData(byte[] data) { }
        private static void OnPenDownloadCompleted(object sender, PenDownloadCompletedEventArgs e) { }
        /// <summary>
        /// The Windows Forms Message is passed by ref, so changes to its fields are seen by the
        /// caller.
        /// </summary>
        internal static void HandleWindowMessage(ref Message message) { }
        public static void ConnectPen(DigitalPen pen) { }
        private static void UpdatePenState() { }
        internal static void SetLedState(byte state) { }
        private static void OnPenDetected(object sender, EventArgs e) { }
        internal static void SetTimeout(uint timeout) { }
        internal static void SetRetryCount(int count) { }
        internal static void SetBaudRate(uint baudRate) { }
        internal static void SetDevicePosition(DevicePosition position) { }
        internal static void SetSampleRate(uint rate) { }
        internal static void SetOperatingMode(PenMode mode) { }

        /// <summary>
        /// As with GetLegacyCount, any call to this setter fails to compile.
        /// </summary>
        [Obsolete("This Methodis obsolete, and no longer implemented.", true)]
        internal static void SetLegacyValue(uint value) { }

        internal static void SetRecording(bool recording) { }
        internal static void SetPenActive(DigitalPen pen, bool active, int index) { }
        internal static void ReleasePen(DigitalPen pen) { }
        internal static void ResetPenState() { }
        /// <summary>
        /// C# requires the out parameter to be assigned on every return path, so number is set
        /// before returning.
        /// </summary>
        private static bool TryParseNumber(string text, out int number) { number = 0; return true; }
        public static void RemovePen(DigitalPen pen) { }
        private static void OnDeviceArrived(object sender, EventArgs e) { }
        private static void UpdateDeviceList() { }
        internal static bool GetSyncActive() { return true; }
        internal static void SetSyncActive(bool active) { }
        internal static Matrix GetPenTransform() { return null; }
    }
}
