/*
 * Wraps two classroom sessions with the student terminals as lazily created singletons, both
 * driven by commands sent through UdpCommandSender. MessageClient opens a UDP DataReceiver and
 * announces its port to every terminal with an ON message command. It raises each JSON barrage
 * message the terminals send as MsgArrived, and Stop sends OFF and releases the receiver.
 * PickStudentClient sends begin, picked-student and end notices, turning a student id into its
 * interactive id. Each class's static Dispose stops the current instance and drops it, so the next
 * Instance read builds a new one.
 */
using System;
using System.Text;
using BelraTro.MireRa.Communication.Data.Command;
using BelraTro.MireRa.Communication.Data.TerminalData;
using MireRa.CommonUtils;
using MireRa.Core;
using MireRa.NetTask;

namespace MireRa.Net
{
    /// <summary>
    /// 弹幕消息
    /// </summary>
    public class MsgDataEventArgs : EventArgs
    {
        public MsgDataEventArgs(BarrageMessageData msg)
        {
            Msg = msg;
        }

        public BarrageMessageData Msg { get; private set; }
    }

    /// <summary>
    /// 弹幕消息客户端：打开时告诉终端接收端口，终端发来的 JSON 弹幕消息由 MsgArrived 抛出。
    /// </summary>
    public class MessageClient
    {
        /// <summary>
        /// Created on the first Instance read and cleared by Dispose; instanceSyncRoot guards both.
        /// </summary>
        private static MessageClient instance;
        private static readonly object instanceSyncRoot = new object();
        /// <summary>
        /// Serializes Start and Stop so at most one receiver exists at a time.
        /// </summary>
        private readonly object syncRoot = new object();
        /// <summary>
        /// Null while stopped; whether it is null is what makes a repeated Start or Stop do
        /// nothing.
        /// </summary>
        private DataReceiver dataReceiver;

        public static MessageClient Instance
        {
            get
            {
                lock (instanceSyncRoot)
                {
                    if (instance == null)
                        instance = new MessageClient();
                    return instance;
                }
            }
        }

        public event EventHandler<MsgDataEventArgs> MsgArrived;

        /// <summary>
        /// Calling this again while running does nothing, and the screen restore is skipped as
        /// well. With isUnlockScreen true, all terminal screens are restored first through
        /// RemoteController.
        /// </summary>
        public void Start(bool isUnlockScreen = true)
        {
            lock (syncRoot)
            {
                if (dataReceiver != null)
                    return;
                if (isUnlockScreen)
                    RemoteController.RestoreScreen();
                // The receiver has to exist before the ON command goes out, because the command
                // carries its bound local port, cast to ushort, as ReceivePort.
                dataReceiver = new DataReceiver(CommandProtocolType.UDP);
                dataReceiver.ReceiveData += DataReceiver_ReceiveData;
                UdpCommandSender.Instance.Send(new MessageCommand
                {
                    CommandTargetType = CommandTargetType.All,
                    SwitchStatus = InteractiveSwitch.ON,
                    CommandContent = new MessageCommandParams { ReceivePort = (ushort)dataReceiver.LocalEndPoint.Port }
                });
            }
        }

        public void Stop()
        {
            lock (syncRoot)
            {
                if (dataReceiver == null)
                    return;
                // Terminals are told OFF before the receiver is released; the OFF command carries
                // no port.
                UdpCommandSender.Instance.Send(new MessageCommand
                {
                    CommandTargetType = CommandTargetType.All,
                    SwitchStatus = InteractiveSwitch.OFF
                });
                // Unhooked, disposed and then cleared, so a later Start builds a fresh receiver.
                dataReceiver.ReceiveData -= DataReceiver_ReceiveData;
                dataReceiver.Dispose();
                dataReceiver = null;
            }
        }

        private void DataReceiver_ReceiveData(object sender, DataReceiveEventArgs e)
        {
            // Null or empty payloads are ignored.
            if (e.Data == null || e.Data.Length == 0)
                return;
            BarrageMessageData msg = null;
            try
            {
                // The payload is read as UTF-8 JSON. If parsing fails, the error is logged and msg
                // stays null, so nothing is raised.
                msg = JsonHelper.DeSerialize<BarrageMessageData>(Encoding.UTF8.GetString(e.Data));
            }
            catch (Exception ex)
            {
                Logger.Log.Error("MessageClient 消息解析失败", ex);
            }
            // The handler is copied first, so an unsubscription on another thread between the
            // check and the call cannot leave it null.
            var handler = MsgArrived;
            if (msg != null && handler != null)
                handler(this, new MsgDataEventArgs(msg));
        }

        /// <summary>
        /// Works when no instance exists. Otherwise it stops the session, which sends OFF, and the
        /// next Instance read creates a fresh, stopped client.
        /// </summary>
        public static void Dispose()
        {
            lock (instanceSyncRoot)
            {
                if (instance != null)
                    instance.Stop();
                instance = null;
            }
        }
    }

    /// <summary>
    /// 抽人答题：开始、告诉终端抽中的学生（学生ID转为交互号）、结束。
    /// </summary>
    public class PickStudentClient
    {
        private static PickStudentClient instance;
        private static readonly object instanceSyncRoot = new object();
        /// <summary>
        /// Records whether Begin was sent. Unlike MessageClient's receiver, no lock guards it.
        /// </summary>
        private bool isStarted;

        public static PickStudentClient Instance
        {
            get
            {
                lock (instanceSyncRoot)
                {
                    if (instance == null)
                        instance = new PickStudentClient();
                    return instance;
                }
            }
        }

        /// <summary>
        /// Sends Begin once; repeated calls do nothing until Stop.
        /// </summary>
        public void Start()
        {
            if (isStarted)
                return;
            isStarted = true;
            UdpCommandSender.Instance.Send(new PickStudentCommand
            {
                CommandTargetType = CommandTargetType.All,
                PickStudentSubCommand = PickStudentSubCommand.Begin
            });
        }

        /// <summary>
        /// 告诉终端抽中的学生
        /// </summary>
        public void Pick(string studentId, bool isUnlockScreen)
        {
            // Pick does not check isStarted, so it sends its notice whether or not Begin went out.
            if (isUnlockScreen)
                RemoteController.RestoreScreen();
            string interactiveId;
            // The dictionary's keys are interactive ids and its values are student ids, so the
            // lookup is by value. An unknown student id is sent unchanged, whereas
            // RemoteController drops unknown ids.
            if (!ClassManager.Instance.StudentInteractiveIdDic.TryGetKey(studentId, out interactiveId))
                interactiveId = studentId;
            // PickTime is the local time written as year-month-day hour:minute:second on a 24-hour
            // clock.
            UdpCommandSender.Instance.Send(new PickStudentCommand
            {
                CommandTargetType = CommandTargetType.All,
                PickStudentSubCommand = PickStudentSubCommand.PickedStudentNotify,
                PickStudentId = interactiveId,
                PickTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            });
        }

        /// <summary>
        /// Sends End only if Begin was sent, which also lets a new Start send Begin again.
        /// </summary>
        public void Stop()
        {
            if (!isStarted)
                return;
            isStarted = false;
            UdpCommandSender.Instance.Send(new PickStudentCommand
            {
                CommandTargetType = CommandTargetType.All,
                PickStudentSubCommand = PickStudentSubCommand.End
            });
        }

        public static void Dispose()
        {
            lock (instanceSyncRoot)
            {
                if (instance != null)
                    instance.Stop();
                instance = null;
            }
        }
    }
}
