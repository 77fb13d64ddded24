/*
 * Runs a marking session driven from a remote controller. Start opens an image channel on a fixed
 * TCP port and a touch receiver, attaches an IDataControler, starts a background sender thread,
 * sends the board list to the remote side and shows a MarkWindow; Stop undoes these steps and
 * closes the window. Touch input from the receiver goes to the window, and the window's own mouse
 * events are sent back to the last touch sender. Strokes are kept per board id and swapped on each
 * board change, and board images requested by index are queued and sent in chunks over the newest
 * image connection. Most other methods read DataControler and MarkWindow, so they expect Start to
 * have run first.
 */
using System;
using System.Threading;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Ink;
using System.Text;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using SocketProxy;
using MireRa.Modules.Tools.Mark;
using MireRa.CommonUtils;
using SocketProxy.ColaSocket.Client;

namespace MireRa.RemoteControl.Mark
{
    public class MarkControler
    {
        public readonly int Version;
        private TouchReceiver operationReceiverServer;
        private TcpReceiveServer imageReceiveServer;
        public SocketSession SocketSession { get; private set; }

        public MarkWindow MarkWindow;
        public IDataControler DataControler { get; private set; }

        /// <summary>
        /// Saved stroke collections keyed by BoardId. An entry is filled when leaving a board and
        /// read back when returning to it, and the whole dictionary is cleared on each start and
        /// stop.
        /// </summary>
        private Dictionary<string, StrokeCollection> StrokesDict = new Dictionary<string, StrokeCollection>();
        #region 发送板书图片
        /// <summary>
        /// Auto-reset, so each Set wakes the sender thread for one pass. The thread then drains the
        /// whole queue before waiting again.
        /// </summary>
        private readonly AutoResetEvent sendSignal = new AutoResetEvent(false);
        /// <summary>
        /// Pending image sends, with index 0 sent next. Every add and removal happens under
        /// lockObj.
        /// </summary>
        private List<BoardMarkItem> sendBoardQueue = new List<BoardMarkItem>();
        private Thread sendBoardThread;
        private object lockObj = new object();
        #endregion


        /// <summary>
        /// Set by StartImpl and cleared at the end of Stop. The sender thread loops only while it
        /// is true.
        /// </summary>
        public bool IsStart { get; private set; }

        /// <summary>
        /// 启动标注控制
        /// </summary>
        public void Start(IDataControler dataControler)
        {
            // Nothing is sent or shown while a session is already running, because StartImpl then
            // returns false. On any failure the remote side gets an error message with this
            // controller's mode, and the platform's mark client is asked to stop.
            try
            {
                if (StartImpl(dataControler))
                {
                    SendBoardMarkInfo();

                    ShowMarkWindow(null, true);
                }

            }
            catch (System.Exception ex)
            {
                Logger.Log.Error(ex);
                SendErrorMessage("启动失败!", dataControler.ControlerMode);
                MobilePlatformController.Instance.MarkControlerClient.Stop();
            }

        }

        private bool StartImpl(IDataControler dataControler)
        {
            if (!IsStart)
            {
                IsStart = true;

                StrokesDict.Clear();

                // Each server is created, hooked up and started only when its field is null;
                // otherwise the existing one is reused.
                if (imageReceiveServer == null)
                {

                    imageReceiveServer = new TcpReceiveServer();
                    imageReceiveServer.Connected += new Action<SocketSession>(AssistReceiveServer_Connected);
                    imageReceiveServer.Disconnected += new Action<SocketSession>(AssistReceiveServer_Disconnected);
                    imageReceiveServer.StartReceive(8884);
                }
                if (operationReceiverServer == null)
                {
                    operationReceiverServer = new TouchReceiver();
                    operationReceiverServer.MouseInfoEvent += TouchReceiver_MouseInfoEvent;
                    operationReceiverServer.Start();
                }
                this.DataControler = dataControler;
                this.DataControler.BoardChanged += DataControler_BoardChanged;
                StartSendWork();
                Logger.Log.Info("MarkControler.Start:" + dataControler.ControlerMode);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The data controller raises this from the course event. BeginInvoke moves the stroke swap
        /// onto the UI thread that owns MarkWindow, without blocking the caller.
        /// </summary>
        private void DataControler_BoardChanged(BoardMarkItem board1, BoardMarkItem board2)
        {
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                OnBoardChanged(board1, board2);
            }));
        }

        /// <summary>
        /// Saves the window's strokes under the old board's id, resizes the window to the new
        /// board, then loads that board's saved strokes or an empty collection. Either argument may
        /// be null: ShowMarkWindow passes no old board, and Stop passes no new board, so then only
        /// a save and a clear take place.
        /// </summary>
        private void OnBoardChanged(BoardMarkItem board1, BoardMarkItem board2)
        {
            if (MarkWindow != null)
            {
                if (board1 != null)
                {
                    StrokesDict[board1.BoardId] = MarkWindow.SaveStorks();
                }
                if (board2 != null)
                {
                    MarkWindow.ChangeDefaultSize(board2.BoardWidth, board2.BoardHeight);
                }

                if (board2 != null && StrokesDict.ContainsKey(board2.BoardId))
                {
                    MarkWindow.LoadStorks(StrokesDict[board2.BoardId]);
                }
                else
                {
                    MarkWindow.LoadStorks(new StrokeCollection());
                }
            }
        }

        /// <summary>
        /// 关闭标注控制
        /// </summary>
        public void Stop()
        {
            try
            {

                // Calling Stop while not started only logs. Teardown runs in this order: sender
                // thread, both servers, data controller, then the window on the UI thread.
                if (IsStart)
                {
                    StopSendWork();
                    if (imageReceiveServer != null)
                    {
                        imageReceiveServer.Connected -= new Action<SocketSession>(AssistReceiveServer_Connected);
                        imageReceiveServer.Disconnected -= new Action<SocketSession>(AssistReceiveServer_Disconnected);
                        imageReceiveServer.StopReceive();
                        imageReceiveServer = null;
                    }
                    if (operationReceiverServer != null)
                    {
                        operationReceiverServer.MouseInfoEvent -= TouchReceiver_MouseInfoEvent;
                        operationReceiverServer.Stop();
                        operationReceiverServer = null;
                    }

                    BoardMarkItem board = null;
                    if (this.DataControler != null)
                    {
                        this.DataControler.BoardChanged -= DataControler_BoardChanged;
                        // The current board's item is read before Dispose so that its strokes can
                        // still be saved under its id when the window closes.
                        board = this.DataControler.GetCurrentBoardMark();
                        this.DataControler.Dispose();
                        this.DataControler = null;
                    }
                    // The window work is only queued to the UI thread, and IsStart is cleared
                    // right after queuing, not after the window has closed.
                    App.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (MarkWindow != null)
                        {
                            OnBoardChanged(board, null);
                            MarkWindow.MouseInfoEvent -= PushTouchInfo;
                            MarkWindow.Close();
                            MarkWindow = null;
                        }
                    }));
                    StrokesDict.Clear();
                    IsStart = false;
                }
                Logger.Log.Info("MarkControler.Stop");
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
            }
        }

        /// <summary>
        /// 发送错误信息
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="mode"></param>
        public void SendErrorMessage(string msg, MarkControlerMode mode = MarkControlerMode.None)
        {
            // With mode None, the mode is taken from the attached data controller. The message is
            // sent on a pool task so the caller does not wait.
            TeacherNotifyCommandData dataModel = new TeacherNotifyCommandData()
            {
                Command = TeacherNotifyOperType.NotifyMarkErrorInfo,
                CommandParams = new NotifyParams<string, string, int>("000002", msg, (int)(mode == MarkControlerMode.None ? this.DataControler.ControlerMode : mode))
            };
            string json = JsonHelper.Serialize<TeacherNotifyCommandData>(dataModel);

            Task.Factory.StartNew(() =>
            {
                MobilePlatformController.Instance.NotifyRemoteController(Encoding.UTF8.GetBytes(json), true);
            });
        }




        private void AssistReceiveServer_Disconnected(SocketSession session)
        {
            // Only the tracked session is closed and cleared; a disconnect from any other session
            // is just logged.
            if (this.SocketSession != null && this.SocketSession == session)
            {
                this.SocketSession.Close(SocketCloseReason.None, 0);
                this.SocketSession = null;
                Logger.Log.Info("{0}AssistSocket已断开", session.RemoteEndPoint.ToString());
            }
            else
            {
                Logger.Log.Warning("{0}AssistSocket非法连接已断开", session.RemoteEndPoint.ToString());
            }
        }

        private void AssistReceiveServer_Connected(SocketSession session)
        {
            // Only one image session is kept. A new connection closes the previous one and
            // replaces it, so image sends go to the latest client.
            if (this.SocketSession != null)
            {
                this.SocketSession.Close(SocketCloseReason.None, 0);
            }
            this.SocketSession = session;
            Logger.Log.Info("{0}AssistSocket已连接", session.RemoteEndPoint.ToString());
        }


        /// <summary>
        /// Called by the touch receiver. Input that arrives before the window exists or after it
        /// closes is dropped.
        /// </summary>
        private void TouchReceiver_MouseInfoEvent(MouseInfo mouseInfo)
        {
            if (MarkWindow != null)
            {
                MarkWindow.FireMouseInfo(mouseInfo);
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread. OnBoardChanged, called with no old board, sizes the
        /// window and loads strokes for the current board before it is shown. Exceptions are logged
        /// here and do not reach Start.
        /// </summary>
        private void ShowMarkWindow(Window owner, bool isTopMost = false)
        {
            App.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    MarkWindow = new MarkWindow();
                    MarkWindow.Topmost = isTopMost;
                    MarkWindow.Owner = owner;
                    MarkWindow.MouseInfoEvent += PushTouchInfo;

                    BoardMarkItem b = this.DataControler.GetCurrentBoardMark();
                    OnBoardChanged(null, b);
                    MarkWindow.Show();
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(ex);
                }
            }));
        }

        public void SetBoardState(int boardState, object setting)
        {
            if (IsStart)
            {
                // boardState is cast to BoardState, and setting is passed as dynamic so the
                // SetBoardState overload is chosen from its runtime type.
                Logger.Log.Info("SetBoardState:" + ((BoardState)boardState).ToString());
                App.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (MarkWindow != null)
                        {
                            MarkWindow.SetBoardState((BoardState)boardState, (dynamic)setting);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Error(ex);
                    }
                }));
            }

        }
        /// <summary>
        /// The undo is applied to the open window on the UI thread, with mode cast to
        /// BoardUndoMode.
        /// </summary>
        public void UndoMarkBoard(int mode, string boardId)
        {
            if (IsStart)
            {
                Logger.Log.Info("UndoMarkBoard:" + ((BoardUndoMode)mode).ToString() + " " + boardId);
                App.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (MarkWindow != null)
                        {
                            MarkWindow.Undo((BoardUndoMode)mode);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Error(ex);
                    }
                }));
            }
        }


        public void CloseMarkWindow()
        {
            Stop();
        }

        public void CheckAndSendCurrentMarkInfo()
        {
            SendCurrentMarkInfo();
        }

        /// <summary>
        /// Sends the current board's id and index under the data controller's notify command. Both
        /// servers must be running; otherwise an error is logged.
        /// </summary>
        public void SendCurrentMarkInfo()
        {
            try
            {
                if (operationReceiverServer != null && imageReceiveServer != null)
                {
                    BoardMarkItem b = this.DataControler.GetCurrentBoardMark();
                    TeacherNotifyCommandData dataModel = new TeacherNotifyCommandData()
                    {
                        Command = this.DataControler.OperNotifyMarkInfo,
                        CommandParams = new NotifyParams<string, int>(b.BoardId, b.Index)
                    };
                    string json = JsonHelper.Serialize<TeacherNotifyCommandData>(dataModel);
                    Task.Factory.StartNew(() =>
                    {
                        MobilePlatformController.Instance.NotifyRemoteController(Encoding.UTF8.GetBytes(json), true);
                        Logger.Log.Info("NotifyRemoteController:NotifyMarkInfo");
                    });

                }
                else
                {
                    Logger.Log.Error("服务未启动");
                }

            }
            catch (System.Exception ex)
            {
                Logger.Log.Error(ex);
            }
        }

        /// <summary>
        /// Sends the window's mouse event as JSON through the touch receiver's server to the last
        /// endpoint that server received from.
        /// </summary>
        public void PushTouchInfo(MouseInfo mi)
        {
            try
            {
                if (operationReceiverServer != null)
                {
                    IPEndPoint remoteEndPoint = new IPEndPoint(((IPEndPoint)MobilePlatformController.Instance.RemoteControlClient.Client.RemoteEndPoint).Address, operationReceiverServer.Server.LocalEndPoint.Port);

                    string json = JsonHelper.Serialize<MouseInfo>(mi);

                    operationReceiverServer.Server.SendMessage(json, operationReceiverServer.Server.LastRemoteEndPoint);
                }
                else
                {
                    Logger.Log.Error("服务未启动");
                }
            }
            catch (System.Exception ex)
            {
                Logger.Log.Error(ex);
            }
        }

        /// <summary>
        /// 发送板书标注信息
        /// </summary>
        private void SendBoardMarkInfo()
        {
            // The listening ports of both servers and Version are added to the model before it is
            // sent. The time to build and serialize it is logged with the JSON length.
            if (operationReceiverServer != null && imageReceiveServer != null)
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                BoardMarkDataModel boardMarkDataModel = this.DataControler.GetBoardMarkDataModel();
                boardMarkDataModel.ImageListenerPort = imageReceiveServer.LocalEndPoint.Port;
                boardMarkDataModel.OperationListenerPort = operationReceiverServer.Server.LocalEndPoint.Port;
                boardMarkDataModel.Version = this.Version;

                TeacherNotifyCommandData dataModel = new TeacherNotifyCommandData()
                {
                    Command = this.DataControler.OperBoardMarkInfo,
                    CommandParams = boardMarkDataModel
                };
                string json = JsonHelper.Serialize<TeacherNotifyCommandData>(dataModel);
                sw.Stop();
                Logger.Log.Info("准备发送板书信息,大小{0}耗时{1}", json.Length, sw.ElapsedMilliseconds);

                Task.Factory.StartNew(() =>
                {
                    MobilePlatformController.Instance.NotifyRemoteController(Encoding.UTF8.GetBytes(json), true);
                    Logger.Log.Info("NotifyRemoteController:BoardMarkInfo");
                });

            }
            else
            {
                Logger.Log.Error("服务未启动");
            }
        }


        /// <summary>
        /// Passes the data controller's current board image through the window's
        /// SaveTransformRectBoard with the value 60 and returns the result.
        /// </summary>
        public byte[] GetCurrentBoardImage()
        {
            using (MemoryStream ms = new MemoryStream(this.DataControler.GetCurrentBoardImage()))
            {
                return MarkWindow.SaveTransformRectBoard(ms, 60);
            }
        }


        /// <summary>
        /// Requests are dropped with a warning when no image client is connected. Requested items
        /// move to the front of the queue and replace queued copies with the same Index. Example:
        /// with queue [3, 5, 7] and request [5, 1], the items come back as [1, 5] in cache order,
        /// the queue shrinks to [3, 7], and it ends as [1, 5, 3, 7].
        /// </summary>
        public void SendMarkBoardImages(List<int> indexLists)
        {
            if (this.SocketSession == null)
            {
                Logger.Log.Warning("未连接到图片通道");
                return;
            }
            List<BoardMarkItem> items = this.DataControler.GetBoardMarkItems(indexLists);
            lock (lockObj)
            {
                for (int i = sendBoardQueue.Count - 1; i >= 0; i--)
                {
                    BoardMarkItem item = sendBoardQueue[i];
                    if (items.Any(r => r.Index == item.Index))
                    {
                        sendBoardQueue.RemoveAt(i);
                    }
                }
                sendBoardQueue.InsertRange(0, items);
            }
            // Wakes the sender thread after the lock is released.
            this.sendSignal.Set();
        }

        /// <summary>
        /// Splits the image file into chunks of 261120 bytes (255 KiB) and sends each with an
        /// 8-byte header: the item's Index, then the chunk's byte offset, each 4 bytes in the
        /// machine's byte order from BitConverter. Example: a 600000-byte file goes out as 261120
        /// bytes at offset 0, 261120 at 261120 and 77760 at 522240.
        /// </summary>
        private void SendBoardMarkItemImage(BoardMarkItem item)
        {
            int pagesize = 261120;
            byte[] buffer = new byte[pagesize];
            int count = 0;
            int offset = 0;
            FileInfo fi = new FileInfo(item.BoardImgPath);
            // A size different from the one recorded in the snapshot is only logged, and the file
            // is still sent at its current length.
            if (fi.Length != item.BoardImageSize)
            {
                Logger.Log.Error("标记图片大小不同");
            }

            using (FileStream fs = fi.OpenRead())
            {
                fs.Seek(0, SeekOrigin.Begin);
                while ((count = fs.Read(buffer, 0, pagesize)) > 0)
                {
                    byte[] sendData = new byte[count + 8];
                    Buffer.BlockCopy(BitConverter.GetBytes(item.Index), 0, sendData, 0, 4);
                    Buffer.BlockCopy(BitConverter.GetBytes(offset), 0, sendData, 4, 4);
                    Buffer.BlockCopy(buffer, 0, sendData, 8, count);
                    this.SocketSession.Send(2, sendData);
                    Logger.Log.Debug("标记发送fid[{0}]  {1}/{2} count:{3}", item.Index, offset, fi.Length, count);
                    offset += count;
                }
            }
            Logger.Log.Info("标记图片传输完成:" + item.Index);
        }

        private void StartSendWork()
        {
            sendBoardThread = new Thread(() =>
            {
                try
                {
                    Logger.Log.Info("标记发送线程启动");
                    while (IsStart)
                    {
                        sendSignal.WaitOne();
                        // Count is read outside the lock and checked again inside it, so an item
                        // is taken only if one is still queued.
                        while (sendBoardQueue.Count > 0 && IsStart)
                        {
                            try
                            {
                                BoardMarkItem item = null;
                                lock (lockObj)
                                {
                                    if (sendBoardQueue.Count > 0)
                                    {
                                        item = sendBoardQueue.FirstOrDefault();
                                        sendBoardQueue.RemoveAt(0);
                                    }
                                }
                                if (item != null)
                                {
                                    this.SendBoardMarkItemImage(item);
                                }
                            }
                            catch (ThreadAbortException)
                            {

                            }
                            catch (System.Exception ex)
                            {
                                Logger.Log.Error("标记图片传输错误", ex);
                            }
                        }

                    }
                    Logger.Log.Info("标记发送线程结束");
                }
                catch (ThreadAbortException)
                {
                    Logger.Log.Info("标记发送线程结束");
                    Thread.ResetAbort();
                }
                catch (System.Exception e)
                {
                    Logger.Log.Error("OnSendWork Error",e);
                    Logger.Log.Info("标记发送线程结束");
                }

            });
            sendBoardThread.Start();
        }

        private void StopSendWork()
        {
            // Set wakes a thread blocked in WaitOne before it is aborted.
            sendSignal.Set();
            if (sendBoardThread != null && sendBoardThread.IsAlive)
            {
                sendBoardThread.Abort();
                sendBoardThread = null;
            }
        }

    }


}
