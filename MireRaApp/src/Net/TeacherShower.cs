/*
 * Shares this machine's primary screen with receivers. Start initialises the screen shower's
 * encoder at the primary screen size and starts it sending to the play and fix group addresses. It
 * then sends a UDP command with those addresses, the fix receive ports, the encoded size, fps and
 * decode params so receivers can decode. Stop halts the shower and sends a disabled command; both
 * run under one lock on a singleton that Dispose clears.
 */
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.NetTask;
using System;
using System.Collections.Generic;
using BelraTro.MireRa.Communication.Data;
using System.Windows;
using System.Net.Sockets;
using MireRa.Device;
using BelraTro.MireRa.Communication.Toolkit.Extension;
using System.Drawing.Imaging;
using System.Windows.Forms;
using BelraTro.MireRa.Communication.Data.Command;
using BelraTro.MireRa.Communication.Data.ModuleData;
using BelraTro.MireRa.Communication.Toolkit.Serialize;

namespace MireRa.Net
{
    /// <summary>
    /// 终端机演示
    /// </summary>
    public class TeacherShower
    {
        #region 单例

        private static TeacherShower _instance = null;
        private static readonly object instanceSyncRoot = new object();

        /// <summary>
        /// Created on first access under the lock; after Dispose the next access builds a new
        /// instance.
        /// </summary>
        public static TeacherShower Instance
        {
            get
            {
                lock (instanceSyncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new TeacherShower();
                    }

                    return _instance;
                }
            }
        }

        #endregion

        #region

        /// <summary>
        /// Set only after the enable command is sent, so an Init failure leaves it false and a
        /// later Start tries again.
        /// </summary>
        private bool isStarted = false;
        public bool Running { get { return isStarted; } }

        #endregion

        private object syncRoot = new object();

        /// <summary>
        /// Passed to Init and to the shower's Start; fps is also sent to receivers.
        /// </summary>
        private int fps = 10;
        private int bitRate = 400000;

        TeacherScreenShower netTeacherScreenShower;

        private BelraTro.MireRa.Communication.Data.Command.MutexInteractiveCommand teacherCommand = new BelraTro.MireRa.Communication.Data.Command.MutexInteractiveCommand()
        {
            CommandHeader = MutexInteractiveStatus.Teaching,
            CommandTargetType = CommandTargetType.Standard
        };

        /// <summary>
        /// 构造函数
        /// TeacherShower.Instance
        /// </summary>
        private TeacherShower() 
        {
            netTeacherScreenShower = new TeacherScreenShower();
        }

        /// <summary>
        /// Returns early if already running, or if Init fails or returns no decode params; in that
        /// case no command is sent.
        /// </summary>
        public void Start(bool isUnlockScreen = true)
        {
            lock (syncRoot)
            {
                if (isStarted)
                {
                    return;
                }

                int imageWidth = 0;
                int imageHeight = 0;

                #region 启动TeacherShow
                int lengthOfDecodeParams;
                byte[] decodeParams = null;

                // Receivers are told the width and height Init returns, not the screen size passed
                // in here.
                if (!netTeacherScreenShower.Init(fps, bitRate, (int)SystemParameters.PrimaryScreenWidth, (int)SystemParameters.PrimaryScreenHeight,//图片将自动转换后向指定的编码中发送数据
                        out lengthOfDecodeParams, out decodeParams, out imageWidth, out imageHeight)
                    || decodeParams == null)//老师视频播放器未开启
                {
                    return;
                }
                // A failure to start the shower is only logged; the enable command is still sent
                // and isStarted is still set.
                try
                {
                    netTeacherScreenShower.Start(NetAddress.APlayFrameGroupIp, NetAddress.APlayFrameGroupPort, NetAddress.AFixFrameGroupIp, NetAddress.AFixFrameGroupPort, fps);
                }
                catch (OutOfMemoryException exp)
                {
                    Logger.Log.Error(exp.ToString());
                }
                catch (Exception ex)
                {
                    Logger.Log.Error(ex.ToString());
                }
                #endregion

                #region 终端屏幕共享数据协议2014-03-18
                // Read after the shower has started, so the ports it opened are included in the
                // command.
                List<ushort> receiveFixPorts = new List<ushort>(netTeacherScreenShower.FixRecvPorts);
                #endregion

                if (isUnlockScreen)
                {
                    RemoteController.RestoreScreen();
                }

                teacherCommand.CommandContent = new TeacherShowCommandData()
                {
                    SwitchStatus = InteractiveSwitch.Enabled,
                    CommandTargetType = CommandTargetType.Standard,
                    NormalGroupIp = NetAddress.APlayFrameGroupIp,
                    NormalGroupPort = NetAddress.APlayFrameGroupPort,
                    FixGroupIp = NetAddress.AFixFrameGroupIp,
                    FixGroupPort = NetAddress.AFixFrameGroupPort,
                    ReceiveFixPortList = receiveFixPorts,
                    DecodeWith = imageWidth,
                    DecodeHeight = imageHeight,
                    Fps = fps,
                    DecodeParams = decodeParams,
                };
                UdpCommandSender.Instance.Send(teacherCommand);

                isStarted = true;
            }
        }

        /// <summary>
        /// Acts only while running. It stops sending first and then tells receivers to disable.
        /// </summary>
        public void Stop()
        {
            lock (syncRoot)
            {
                if (!isStarted)
                {
                    return;
                }

                netTeacherScreenShower.Stop();

                #region 终端屏幕共享数据协议2014-03-18
                teacherCommand.CommandContent = new TeacherShowCommandData()
                {
                    SwitchStatus = InteractiveSwitch.Disabled,
                    CommandTargetType = CommandTargetType.Standard
                };
                UdpCommandSender.Instance.Send(teacherCommand);
                #endregion

                isStarted = false;
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public static void Dispose()
        {
            // Stops the instance and drops it, so the next Instance access builds a fresh object
            // with a new screen shower.
            lock (instanceSyncRoot)
            {
                if (_instance != null)
                {
                    _instance.Stop();
                    _instance.netTeacherScreenShower = null;
                }
                _instance = null;
            }
        }
    }
}
