/*
 * Single entry point the application uses for the pen. Init starts a point-handling thread and,
 * optionally, a stroke-saving thread, then creates N2Impl and subscribes to its events. Points
 * raised by the driver callbacks are queued in _pointQueue. HandlePenPoint drains them in small
 * batches, turns taps on button areas into NewCommand, filters the rest by the current config's
 * page range and valid area, tracks page changes and raises NewPenPoints. Strokes passed to
 * SaveStroke go through _saveQueue to SavePenPoint, which writes them with PenDAL; connection
 * bookkeeping lives in _connectedList and a named mutex.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Ink;
using System.Windows.Media;
using ELBEBEX.Device.Pen.Common;
using ELBEBEX.Device.Pen.DAL;
using ELBEBEX.Device.Pen.Impl;

namespace ELBEBEX.Device.Pen
{
    /// <summary>
    /// 手写笔管理类（调用入口）
    /// </summary>
    public class PenManager
    {
        /// <summary>
        /// Created when the class is first used; other classes such as PenDAL reach the pen through
        /// this instance.
        /// </summary>
        public static PenManager Instance = new PenManager();

        #region 事件定义
        /// <summary>
        /// 需要验证密码时触发
        /// </summary>
        public event Action PasswordRequired;

        /// <summary>
        /// 手写笔连接时触发
        /// </summary>
        public event Action Connected;

        /// <summary>
        /// 手写笔断开连接时触发
        /// </summary>
        public event Action Disconnected;

        /// <summary>
        /// 新的点到达时触发
        /// </summary>
        public event Action<List<PenPointModel>> NewPenPoints;

        /// <summary>
        /// 出现命令时触发
        /// </summary>
        public event Action<ECommandType> NewCommand;

        /// <summary>
        /// 页面切换时触发
        /// </summary>
        public event Action<string, ulong> PageSwitched;
        #endregion


        #region 属性
        /// <summary>
        /// 当前手写笔
        /// </summary>
        public IPen CurrentPen
        {
            get
            {
                // Requires a recorded connection: _connectedList is null before the first
                // Pen_Connected, and indexing an empty list throws. Only the first entry decides
                // the pen, and an unknown class name gives null.
                string className = _connectedList[0];

                switch (className)
                {
                    case "N2Impl":
                        return _N2Pen;

                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// 手写笔是否已连接
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // Reflects _connectedList only, which Pen_Connected and Pen_Disconnected maintain.
                return _connectedList != null && _connectedList.Count > 0;
            }
        }

        /// <summary>
        /// 多终端链接标志
        /// </summary>
        public bool IsMultiConnected { get; set; }

        /// <summary>
        /// 手写笔Id
        /// </summary>
        public string CurrentPenId
        {
            get
            {
                // Needs a recorded connection, like CurrentPen, and returns null when the current
                // pen has no ids.
                var penIdList = CurrentPen.PenIdList;
                if (penIdList == null || penIdList.Count == 0)
                {
                    return null;
                }
                return penIdList[0];
            }
        }
        #endregion


        #region 变量
        /// <summary>
        /// 手写笔坐标（轨迹）线程
        /// </summary>
        private Thread _penPointThread;

        /// <summary>
        /// 保存离线笔迹线程
        /// </summary>
        private Thread _pointSaveThread;

        /// <summary>
        /// 是否运行中
        /// </summary>
        private bool _isRunning;

        /// <summary>
        /// 点队列（线程安全）
        /// </summary>
        private ConcurrentQueue<PenPointModel> _pointQueue;

        /// <summary>
        /// 笔迹队列（线程安全）
        /// </summary>
        private ConcurrentQueue<Stroke> _saveQueue;

        /// <summary>
        /// 是否保存离线笔迹
        /// </summary>
        private bool _saveOfflinePoint = false;

        /// <summary>
        /// 上一个手写点
        /// </summary>
        private PenPointModel _previousPenPoint;

        /// <summary>
        /// N2手写笔实现
        /// </summary>
        private IPen _N2Pen;

        /// <summary>
        /// 已连接的手写笔类名集合
        /// </summary>
        private List<string> _connectedList;

        /// <summary>
        /// 互斥锁对象
        /// </summary>
        private Mutex _mutex;

        #endregion


        #region 方法
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="saveOfflinePoint">是否保存离线点</param>
        public void Init(bool saveOfflinePoint = false)
        {
            // _isRunning is set before either thread starts, because both loops exit once they see
            // it false.
            _isRunning = true;
            _saveOfflinePoint = saveOfflinePoint;

            if (_saveOfflinePoint)
            {
                // SaveStroke needs this queue, so it works only after Init(true).
                _saveQueue = new ConcurrentQueue<Stroke>();
                _pointSaveThread = new Thread(SavePenPoint);
                _pointSaveThread.Start();
            }

            // The queue and its thread are ready before the pen is created and subscribed, because
            // N2Impl starts the driver stream in its constructor.
            _pointQueue = new ConcurrentQueue<PenPointModel>();
            _penPointThread = new Thread(HandlePenPoint);
            _penPointThread.Start();


            // Each call creates another N2Impl and another set of worker threads.
            _N2Pen = new Impl.N2Impl();
            _N2Pen.Connected += Pen_Connected;
            _N2Pen.Disconnected += Pen_Disconnected;
            _N2Pen.PasswordRequired += Pen_PasswordRequired;
            _N2Pen.NewPenPoint += _N2Pen_NewPenPoints;
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public void Close()
        {
            // Only clears the flag. Each worker ends after finishing its current pass and sleep,
            // and the pen driver is not stopped.
            _isRunning = false;
        }

        /// <summary>
        /// 重置笔迹页码
        /// </summary>
        public void ResetPage()
        {
            // The next accepted point is then treated as a page switch, so PageSwitched fires, and
            // SavePenPoint holds strokes until such a point arrives.
            _previousPenPoint = null;
        }


        /// <summary>
        /// 保存笔迹
        /// </summary>
        /// <param name="stroke"></param>
        public void SaveStroke(Stroke stroke)
        {
            // Throws if Init ran without saveOfflinePoint, because the queue is then null.
            _saveQueue.Enqueue(stroke);
        }

        /// <summary>
        /// 获取当前笔的笔迹
        /// </summary>
        /// <param name="pageId"></param>
        /// <returns></returns>
        public StrokeCollection GetStrokes(string penId, ulong pageId)
        {
            // Returns null when nothing has been saved for that page.
            return PenDAL.Get(penId, pageId);
        }

        /// <summary>
        /// 清除当前本子的笔迹
        /// </summary>
        public void ClearCurrentBookStrokes()
        {
            // Needs a connected pen; the page range comes from the current config.
            PenDAL.DeleteByCurrentConfig();
        }
        #endregion


        #region 内部方法
        /// <summary>
        /// Milliseconds: HandlePenPoint drops a command that comes 500 ms or less after the
        /// previous raised command.
        /// </summary>
        private int _commandInterval = 500;//命令最小间隔

        /// <summary>
        /// 保存笔迹
        /// </summary>
        private void SavePenPoint()
        {
            List<Stroke> strokeList = new List<Stroke>();

            while (_isRunning)
            {
                // Each pass takes at most 10 strokes and sleeps 50 ms after each attempt, so
                // together with the sleep below a pass lasts about 0.6 s.
                for (int i = 0; i < 10; i++)
                {
                    if (_saveQueue.Count > 0)
                    {
                        Stroke stroke;
                        _saveQueue.TryDequeue(out stroke);

                        if (stroke != null)
                        {
                            strokeList.Add(stroke);
                        }
                    }

                    Thread.Sleep(50);
                }

                // Strokes are filed under the page of the latest writing point, not the page they
                // were drawn on; while no point has arrived or no pen is connected they stay in the
                // list and are written later.
                if (strokeList.Count > 0 && _previousPenPoint != null && IsConnected)
                {
                    PenDAL.Add(CurrentPenId, _previousPenPoint.PageId, strokeList);
                    strokeList.Clear();
                }

                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// 处理新的笔迹
        /// </summary>
        private void HandlePenPoint()
        {
            Log.Info("开始监听手写笔事件...");
            List<PenPointModel> penPoints = new List<PenPointModel>();

            var lastTicks = DateTime.Now.Ticks;

            while (_isRunning)
            {
                // Takes at most 10 points per pass. A pass ends early on an empty queue or after
                // an end-of-stroke marker, and then the thread sleeps 10 ms.
                int count = 10;
                try
                {
                    for (; _pointQueue.Count > 0 && count > 0; count--)
                    {
                        PenPointModel penPoint;
                        _pointQueue.TryDequeue(out penPoint);

                        if (penPoint == null)
                        {
                            break;
                        }

                        // Read once per point because OnNewCoordinate may switch the current
                        // config between points.
                        var currentConfig = CurrentPen.CurrentConfig;

                        ECommandType commandType = ECommandType.None;
                        // End markers never become commands. Real points are tested against button
                        // areas before the ink filter, so a tap inside a button never becomes ink.
                        if (!penPoint.IsEnd)
                        {
                            commandType = this.GetIfIsCommand(penPoint, CurrentPen.CurrentConfig);
                        }

                        if (commandType != ECommandType.None)
                        {
                            if (NewCommand != null)
                            {
                                // Ticks are 100 ns, so dividing by 10 000 gives milliseconds. For
                                // example, with taps 300 ms apart only the first command is
                                // raised, while at 600 ms apart both are raised. A dropped tap
                                // does not reset lastTicks.
                                if ((DateTime.Now.Ticks - lastTicks) / 10000 > _commandInterval)
                                {
                                    lastTicks = DateTime.Now.Ticks;

                                    // The handler runs on a thread-pool task, so command handling
                                    // does not hold up points, and handlers cannot rely on running
                                    // on the point thread or in order.
                                    Task.Factory.StartNew(() =>
                                    {
                                        NewCommand(commandType);
                                    });
                                }
                            }
                        }
                        else if ((penPoint.IsEnd
                               || (penPoint.PageId >= currentConfig.StartPageId
                               && penPoint.PageId <= currentConfig.EndPageId
                               && penPoint.X > currentConfig.ValidX
                               && penPoint.X < currentConfig.ValidX + currentConfig.ValidWidth
                               && penPoint.Y > currentConfig.ValidY
                               && penPoint.Y < currentConfig.ValidY + currentConfig.ValidHeight)))
                        {

                            // A point reaching here is either an end marker, which passes whatever
                            // its page, or a real point inside the config's inclusive page range
                            // and strictly inside the valid rectangle. On the home layout, for
                            // example, y must be greater than 747 and less than 5660.
                            if (!penPoint.IsEnd)
                            {
                                // _previousPenPoint changes only on the first point of a new page
                                // or after ResetPage, so PageSwitched fires once per page change,
                                // and SavePenPoint files strokes under that page.
                                if (_previousPenPoint == null || _previousPenPoint.PageId != penPoint.PageId)
                                {
                                    _previousPenPoint = penPoint;

                                    if (PageSwitched != null)
                                    {
                                        PageSwitched(penPoint.PenId, penPoint.PageId);
                                    }

                                    penPoints.Add(penPoint);
                                    // continue skips the end-marker check below, which cannot
                                    // apply to a real point.
                                    continue;
                                }
                            }

                            penPoints.Add(penPoint);

                            if (penPoint.IsEnd)
                            {
                                // Breaking here sends the batch as soon as a stroke ends, so a
                                // marker is always the last point of its batch.
                                break;
                            }
                        }
                    }

                    if (NewPenPoints != null && penPoints.Count > 0)
                    {
                        // The same list instance is passed and then cleared, so handlers must copy
                        // any points they keep after the call.
                        NewPenPoints(penPoints);
                        penPoints.Clear();
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and the loop continues. If one comes from a
                    // NewPenPoints handler, the batch is not cleared, and its points go out again
                    // with the next batch.
                    Log.Error(ex.ToString());
                }

                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// 获取按下的是不是按键
        /// </summary>
        /// <param name="penPoint"></param>
        /// <param name="currentConfig"></param>
        /// <returns></returns>
        private ECommandType GetIfIsCommand(PenPointModel penPoint, PenConfig currentConfig)
        {
            ECommandType resultCommand = ECommandType.None;
            if (currentConfig.ButtonAreaList == null)
            {
                return resultCommand;
            }

            // Area edges are exclusive and page bounds inclusive. The area's own NoteId is not
            // compared, and the first area in list order wins where areas overlap. Example: on the
            // home layout, a point at x 700, y 400 on page 846549536 falls inside Start (x 675 to
            // 922, y 362 to 609).
            ButtonAreaModel match = currentConfig.ButtonAreaList.FirstOrDefault(area =>
            {
                return penPoint.X > area.X
                 && penPoint.X < area.X + area.Width
                 && penPoint.Y > area.Y
                 && penPoint.Y < area.Y + area.Height
                 && penPoint.PageId >= area.StartPageId
                 && penPoint.PageId <= area.EndPageId;
            });

            if (match != null)
            {
                resultCommand = match.CommandType;
            }

            return resultCommand;
        }

        /// <summary>
        /// 新的点事件
        /// </summary>
        /// <param name="penPoint"></param>
        private void _N2Pen_NewPenPoints(PenPointModel penPoint)
        {
            // Called from N2Impl's driver callbacks and only enqueues, so all filtering and event
            // raising happens on the point thread.
            _pointQueue.Enqueue(penPoint);
        }
        #endregion


        #region 密码相关
        /// <summary>
        /// 验证密码
        /// </summary>
        /// <param name="pwd"></param>
        /// <param name="resultFun">参数1：是否设置成功</param>
        public void VerifyPassword(string pwd, Action<bool> resultFun = null)
        {
            // The result reaches resultFun either at once or later from a driver callback,
            // depending on N2Impl.VerifyPassword.
            _N2Pen.VerifyPassword(pwd, resultFun);
        }

        /// <summary>
        /// 需要密码（也就是有新的笔/手写笔连接了计算机）
        /// </summary>
        private void Pen_PasswordRequired()
        {
            if (PasswordRequired != null)
            {
                PasswordRequired();
            }
        }
        #endregion


        #region 连接事件
        /// <summary>
        /// 连接成功
        /// </summary>
        private void Pen_Connected()
        {
            if (_connectedList == null)
            {
                _connectedList = new List<string>();
            }

            // The class name is added once, and only while the pen reports itself connected.
            if (_N2Pen.IsConnceted
                && !_connectedList.Contains(typeof(N2Impl).Name))
            {
                _connectedList.Add(typeof(N2Impl).Name);
            }

            bool createdNew = true;
            // createdNew is false when a mutex with this name already exists. The new handle stays
            // in _mutex until Pen_Disconnected disposes it.
            _mutex = new Mutex(true, "54509B79-D91B-45B9-A226-01248C502BFF", out createdNew);//用于判断是否有已经打开的应用程序实例，有，则createdNew为false

            if (!createdNew)
            {
                this.IsMultiConnected = true;
            }

            if (Connected != null)
            {
                Connected();
            }
        }

        /// <summary>
        /// 连接断开
        /// </summary>
        private void Pen_Disconnected()
        {
            // The entry stays while N2Impl still reports a connection, so IsConnected and
            // CurrentPen keep working.
            if (_connectedList != null
                && !_N2Pen.IsConnceted
                && _connectedList.Contains(typeof(N2Impl).Name))
            {
                _connectedList.Remove(typeof(N2Impl).Name);
            }

            if (_mutex != null)
            {
                // Disposed on every disconnect; the next connection creates a new handle.
                _mutex.Dispose();
            }

            if (this.IsMultiConnected)
            {
                this.IsMultiConnected = false;
            }

            // Disconnected is raised after the bookkeeping, so handlers already see the updated
            // IsConnected.
            if (Disconnected != null)
            {
                Disconnected();
            }
        }

        #endregion
    }
}
