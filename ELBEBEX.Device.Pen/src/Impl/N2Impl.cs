/*
 * Adapts the native PenCOMMCPP driver to the IPen interface. The constructor registers managed
 * callbacks with the driver and then starts its stream. The driver calls back for connection,
 * disconnection, password requests, pen-down, pen-up and each new coordinate. Coordinates are
 * matched to a PenConfig by note id, turned into PenPointModel values with pressure divided by the
 * pen model's maximum, and raised through NewPenPoint; pen-up raises an end-of-stroke marker the
 * same way. Connection state, the pen id list and the pending password callback are shared between
 * these callbacks and VerifyPassword.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using ELBEBEX.Device.Pen.Common;
using ELBEBEX.Device.Pen.DAL;


namespace ELBEBEX.Device.Pen.Impl
{
    /// <summary>
    /// Capture Pen实现
    /// </summary>
    public class N2Impl : IPen
    {
        #region 变量

        /// <summary>
        /// 密码处理回调
        /// </summary>
        private Action<bool> _passwordResultFun = null;

        /// <summary>
        /// 笔是否已连接
        /// </summary>
        private bool _isConnected;

        /// <summary>
        /// 手写笔配置列表
        /// </summary>
        List<PenConfig> _configList;

        /// <summary>
        /// 笔Id列表
        /// </summary>
        List<string> _penIdList;

        /// <summary>
        /// 当前的配置
        /// </summary>
        PenConfig _currentConfig;

        /// <summary>
        /// The model code reported by the driver on connection: 0 selects the F110 pressure scale,
        /// and any other value selects the F120 scale.
        /// </summary>
        int _n2Type;

        /// <summary>
        /// F110笔的最大压力值
        /// </summary>
        private int _f110MaxForce = 255;

        /// <summary>
        /// F120笔的最大压力值
        /// </summary>
        private int _f120MaxForce = 999;
        #endregion


        #region 属性
        /// <summary>
        /// 笔是否已连接
        /// </summary>
        public bool IsConnceted
        {
            get
            {
                return _isConnected;
            }
        }

        /// <summary>
        /// 手写笔配置列表
        /// </summary>
        public List<PenConfig> ConfigList
        {
            get
            {
                return _configList;
            }
        }

        /// <summary>
        /// 当前的配置
        /// </summary>
        public PenConfig CurrentConfig
        {
            get
            {
                // Null until the first coordinate with a configured note id arrives; PenManager
                // reads it from its point thread.
                return _currentConfig;
            }
        }

        /// <summary>
        /// 笔Id列表
        /// </summary>
        public List<string> PenIdList
        {
            get
            {
                // The live list is returned, and the driver callbacks add ids to it and remove ids
                // from it.
                return _penIdList;
            }
        }
        #endregion


        #region 事件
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
        public event Action<PenPointModel> NewPenPoint;

        /// <summary>
        /// 出现命令时触发
        /// </summary>
        public event Action<ECommandType> NewCommand;
        #endregion


        #region 变量声明（用于将当前类的方法注册到PenCOMMCPP（C++）的回调方法中）
        /// <summary>
        /// Managed signatures for the driver's callbacks. Their parameter order and types must
        /// match what the native library passes, or the arguments arrive in the wrong slots.
        /// </summary>
        public delegate void tagOnNewCoordinate(UInt64 nPenAddress, int type, UInt64 time, UInt64 nPageAddress, uint sectionId, uint ownerId, uint noteId, uint pageId, Int32 x, Int32 y, byte imgSeqNbr, UInt16 force);
        public delegate void tagOnNewPage(UInt64 strAddress, int ntype, int time, int page);
        public delegate void tagOnNewStroke(UInt64 penSerial, int ntype, UInt64 time, UInt64 page, int sx, int sy, int ex, int ey);
        public delegate void tagOnPenConnected(UInt64 nPenAddress, int nType, UInt64 time, UInt16 nPid);
        public delegate void tagOnPenDisconnected(UInt64 nPenAddress, int nType, UInt64 time);
        public delegate void tagOnPenDown(UInt64 nPenAddress, int type, UInt64 time, byte penDownSeqNbr, bool isStreamGenerated);
        public delegate void tagOnPenRequestPassword(int tryCount);
        public delegate void tagOnPenUp(UInt64 nPenSerial, int type, UInt64 time, byte penDownSeqNbr, bool isStreamGenerated);
        #endregion


        #region N2（kipp）方法
        /// <summary>
        /// Each entry point is bound on its first call; if the DLL cannot be found, that first call
        /// throws DllNotFoundException.
        /// </summary>
        [DllImport("PenCOMMCPP.dll")]
        public static extern void StartPenCOMMStream();

        [DllImport("PenCOMMCPP.dll")]
        public static extern void SetOnPenConnected(tagOnPenConnected call);

        [DllImport("PenCOMMCPP.dll")]
        public static extern void SetOnPenRequestPassword(tagOnPenRequestPassword call);

        /// <summary>
        /// VerifyPassword treats a return value of 1 as accepted and any other value as failure.
        /// </summary>
        [DllImport("PenCOMMCPP.dll")]
        public static extern int SetPenPassword(UInt32 password);

        [DllImport("PenCOMMCPP.dll")]
        public static extern void SetOnPenDisconnected(tagOnPenDisconnected call);

        [DllImport("PenCOMMCPP.dll")]
        public static extern void SetOnNewCoordinate(tagOnNewCoordinate call);

        [DllImport("PenCOMMCPP.dll")]
        public static extern void SetOnPenDown(tagOnPenDown call);

        [DllImport("PenCOMMCPP.dll")]
        public static extern void SetOnPenUp(tagOnPenUp call);

        [DllImport("PenCOMMCPP.dll")]
        public static extern void SetOnNewStroke(tagOnNewStroke call);

        [DllImport("PenCOMMCPP.dll")]
        public static extern void SetOnNewPage(tagOnNewPage call);

        [DllImport("PenCOMMCPP.dll")]
        public static extern int SetPenHoverMode(int mode);
        #endregion


        #region 变量声明（用于将当前类的方法注册到PenCOMMCPP（C++）的回调方法中）
        /// <summary>
        /// The delegates are kept in instance fields so the garbage collector does not reclaim them
        /// while the native library still holds function pointers to them.
        /// </summary>
        tagOnPenRequestPassword ptagOnPenRequestPassword;
        tagOnPenConnected ptagOnPenConnected;
        tagOnPenDisconnected ptagOnPenDisconnected;
        tagOnNewCoordinate ptagOnNewCoordinate;
        tagOnPenDown ptagOnPenDown;
        tagOnPenUp ptagOnPenUp;
        #endregion

        #region 构造方法
        public N2Impl()
        {
            // The delegates are created first, and all callbacks are registered before
            // StartPenCOMMStream, so each handler is in place when the stream starts.
            ptagOnPenConnected = new tagOnPenConnected(OnPenConnected);
            ptagOnPenRequestPassword = new tagOnPenRequestPassword(OnPenRequestPwd);
            ptagOnPenDisconnected = new tagOnPenDisconnected(OnPenDisonnected);
            ptagOnNewCoordinate = new tagOnNewCoordinate(OnNewCoordinate);
            ptagOnPenDown = new tagOnPenDown(OnPenDown);
            ptagOnPenUp = new tagOnPenUp(OnPenUp);

            // Configs are loaded before the stream starts because OnNewCoordinate searches this
            // list.
            _configList = N2Config.GetConfigList();
            _penIdList = new List<string>();

            try
            {
                SetOnPenConnected(ptagOnPenConnected);
                SetOnPenRequestPassword(ptagOnPenRequestPassword);
                SetOnPenDisconnected(ptagOnPenDisconnected);
                SetOnNewCoordinate(ptagOnNewCoordinate);
                SetOnPenDown(ptagOnPenDown);
                SetOnPenUp(ptagOnPenUp);

                StartPenCOMMStream();
            }
            catch (DllNotFoundException ex)
            {
                // Without the pen driver no pen ever connects.
                Log.Error(ex.ToString());
            }
        }

        #endregion


        #region 方法
        /// <summary>
        /// 手写笔连接时
        /// </summary>
        /// <param name="nPenAddress"></param>
        /// <param name="nType"></param>
        /// <param name="time"></param>
        /// <param name="nPid"></param>
        private void OnPenConnected(UInt64 nPenAddress, int nType, UInt64 time, UInt16 nPid)
        {
            // Hover mode is set to 0 on every connection, before the id is recorded and Connected
            // is raised.
            SetPenHoverMode(0);

            // The address is formatted as uppercase hexadecimal with at least eight digits, so
            // 0x1A2B gives 00001A2B, and longer addresses keep all their digits. Disconnect and
            // every point use the same format, so the ids match.
            string penId = string.Format("{0,8:X8}", nPenAddress);
            // Ids are not deduplicated. A second connect for the same address without a disconnect
            // adds it twice, and Remove later takes out only one copy.
            _penIdList.Add(penId);

            // The most recently connected pen's model decides the pressure scale for all later
            // points.
            _n2Type = nType;
            _isConnected = true;
            if (Connected != null)
            {
                Connected();
            }

            // A password callback still pending from VerifyPassword receives true here and is then
            // cleared, so this path calls it at most once.
            if (_passwordResultFun!=null)
            {
                _passwordResultFun(true);//为笔设置密码（具体以笔实际的返回结果为准）
                _passwordResultFun = null;//注：该方法为一次性的
            }
        }

        /// <summary>
        /// 需要密码（也就是有新的笔/手写笔连接了计算机）
        /// </summary>
        /// <param name="tryCount"></param>
        private void OnPenRequestPwd(int tryCount)
        {
            // The pending callback receives false but stays set, so a later connection still calls
            // it once more with true.
            if (_passwordResultFun != null)
            {
                _passwordResultFun(false);//未设置密码，所以设置密码结果为false(注：具体以笔实际的返回结果为准）
            }

            if (PasswordRequired != null)
            {
                PasswordRequired();
            }
        }

        /// <summary>
        /// 手写笔断开连接时
        /// </summary>
        /// <param name="nPenAddress"></param>
        /// <param name="nType"></param>
        /// <param name="time"></param>
        private void OnPenDisonnected(UInt64 nPenAddress, int nType, UInt64 time)
        {
            string penId = string.Format("{0,8:X8}", nPenAddress);

            // The connection state drops to false even if other pen ids remain in the list.
            _isConnected = false;
            _penIdList.Remove(penId);

            if (Disconnected != null)
            {
                Disconnected();
            }
        }

        /// <summary>
        /// 新的坐标到达时触发（划线、点按均会触发）
        /// </summary>
        /// <param name="penAddress"></param>
        /// <param name="type"></param>
        /// <param name="time"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="force"></param>
        /// <param name="pageId"></param>
        private void OnNewCoordinate(UInt64 penAddress, int type, UInt64 time, UInt64 pageId, uint sectionId, uint ownerId, uint noteId, uint newPageId, Int32 x, Int32 y, byte imgSeqNbr, UInt16 force)
        {
            // Uses the same id format as OnPenConnected.
            string penId = string.Format("{0,8:X8}", penAddress);

            // The config is searched again only when the reported note differs from the current
            // config's id. Note 551 is compared before it becomes 552, so while a pen writes on
            // note 551 the search repeats for every point, because the current config's id is 552.
            if (_currentConfig == null || _currentConfig.NoteId != noteId)
            {
                // Note 551 is folded into the home config (552), whose button list holds the
                // Archive area for page 13544789265; the point itself then also carries note id
                // 552.
                if (noteId == 551)
                {
                    noteId += 1;
                }

                _currentConfig = _configList.FirstOrDefault(penConfig => penConfig.NoteId == noteId);
            }

            // An unknown note leaves _currentConfig null, and the point is logged and dropped, so
            // no coordinate point reaches PenManager without a config.
            if (_currentConfig == null)
            {
                Log.Info("未配置的noteId:" + noteId);
                return;
            }

            if (NewPenPoint != null)
            {
                // Force example: a raw force of 128 gives 128 / 255 ≈ 0.50 on an F110 (type 0) and
                // 128 / 999 ≈ 0.13 otherwise. The 64-bit page value passed fourth becomes PageId,
                // which is the value compared with the config page ranges.
                PenPointModel penPoint = new PenPointModel()
                {
                    NoteId = noteId,
                    PenId = penId,
                    PageId = pageId,
                    X = x,
                    Y = y,
                    Force = _n2Type == 0 ? (double)force / _f110MaxForce : (double)force / _f120MaxForce,
                    IsEnd = false
                };

                NewPenPoint(penPoint);
            }
        }

        /// <summary>
        /// 画笔按下事件（后来没用到）
        /// </summary>
        /// <param name="nPenAddress"></param>
        /// <param name="type"></param>
        /// <param name="time"></param>
        /// <param name="penDownSeqNbr"></param>
        /// <param name="isStreamGenerated"></param>
        private void OnPenDown(UInt64 nPenAddress, int type, UInt64 time, byte penDownSeqNbr, bool isStreamGenerated)
        {
        }

        /// <summary>
        /// 画笔抬起事件（触发收笔标志，这里往集合对象外输出一个特殊坐标（-1，-1））
        /// </summary>
        /// <param name="nPenSerial"></param>
        /// <param name="type"></param>
        /// <param name="time"></param>
        /// <param name="penDownSeqNbr"></param>
        /// <param name="isStreamGenerated"></param>
        private void OnPenUp(UInt64 nPenSerial, int type, UInt64 time, byte penDownSeqNbr, bool isStreamGenerated)
        {
            // The marker carries no pen, page or note id, so PageId stays 0. PenManager recognises
            // it by IsEnd and accepts it whatever the current config is.
            if (NewPenPoint != null)
            {
                PenPointModel penPoint = new PenPointModel()
                {
                    X = -1,
                    Y = -1,
                    Force = -1,
                    IsEnd = true
                };

                NewPenPoint(penPoint);
            }
        }
        #endregion


        #region 密码相关
        /// <summary>
        /// 验证密码
        /// </summary>
        /// <param name="pwd"></param>
        /// <param name="resultFun">参数1：是否设置成功</param>
        public void VerifyPassword(string pwd, Action<bool> resultFun)
        {
            // Only four-character input is accepted; a null pwd throws here instead of reporting
            // false.
            if (pwd.Length != 4)
            {
                if (resultFun != null)
                {
                    resultFun(false);
                }
                return;
            }

            byte[] passwordBytes = new byte[4];
            try
            {
                // The digits go in reverse order, one byte each. On a little-endian machine,
                // "1234" gives bytes 4, 3, 2, 1, and BitConverter.ToUInt32 reads byte 0 as the
                // lowest, which yields 0x01020304. Any character that byte.Parse rejects fails the
                // whole check.
                passwordBytes[0] = byte.Parse(pwd.Substring(3, 1));
                passwordBytes[1] = byte.Parse(pwd.Substring(2, 1));
                passwordBytes[2] = byte.Parse(pwd.Substring(1, 1));
                passwordBytes[3] = byte.Parse(pwd.Substring(0, 1));
            }
            catch
            {
                if (resultFun != null)
                {
                    resultFun(false);
                }
                return;
            }

            // Stored before the driver call so that a later OnPenConnected or OnPenRequestPwd can
            // report the outcome to it.
            _passwordResultFun = resultFun;

            int result = SetPenPassword(BitConverter.ToUInt32(passwordBytes, 0));
            
            // When the result is 1, the method returns without calling resultFun, and the answer
            // comes only through those callbacks. On failure, resultFun is called with false while
            // _passwordResultFun still holds it, so a later callback can call it again.
            if (result != 1)
            {
                if (resultFun != null)
                {
                    resultFun(false);
                }
                return;
            }
        }
        #endregion
    }
}
