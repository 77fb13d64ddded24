/*
 * Collects students' writing for one subjective question over the network and hands each
 * submission on as an event. Start snapshots the interactive-id to student-id map, opens a
 * DataReceiver and broadcasts an ON command carrying that receiver's port. Each incoming packet is
 * decoded according to the configured protocol version, mapped to a student id and raised through
 * StudentWritingReceived. Stop broadcasts OFF and tears the receiver down. Start and Stop
 * serialize on syncRoot, but the receive handler reads the shared fields without locking.
 */
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.Core;
using MireRa.NetTask;
using System;
using System.Text;
using BelraTro.MireRa.Communication.Data;
using BelraTro.MireRa.Communication.Data.Command;
using BelraTro.MireRa.Communication.Data.Heartbeat;
using BelraTro.MireRa.Communication.Data.ModuleData;
using BelraTro.MireRa.Communication.Toolkit;
using BelraTro.MireRa.Communication.Toolkit.Extension;
using BelraTro.MireRa.Communication.Toolkit.Synchronization;
using BelraTro.MireRa.Communication.Toolkit.Serialize;


namespace MireRa.Net
{
    public class WritingCollector
    {
        #region 单例
        /// <summary>
        /// Backing field for the lazily created singleton; the getter creates it under
        /// instanceSyncRoot, so concurrent first calls still produce one instance.
        /// </summary>
        static WritingCollector _instance = null;
        static object instanceSyncRoot = new object();

        public static WritingCollector Instance
        {
            get
            {
                lock (instanceSyncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new WritingCollector();
                    }
                    return _instance;
                }
            }
        }
        #endregion

        public WritingCollector()
        {
        }

        /// <summary>
        /// Guards the started flag, the receiver and the session fields across Start and Stop; the
        /// receive handler does not take this lock.
        /// </summary>
        object syncRoot = new object();
        private bool isStarted = false;

        /// <summary>
        /// 是否已经开始
        /// </summary>
        public bool IsStarted
        {
            get { return isStarted; }
        }

        /// <summary>
        /// 管理端互动Id与学生Id字典
        /// </summary>
        private TwoOrientationDictionary<string, string> studentInteractiveIdDic;
        private DataReceiver dataReceiver;
        /// <summary>
        /// 主观题Id
        /// </summary>
        private string subjectiveQuestionId = string.Empty;

        /// <summary>
        /// 开始
        /// </summary>
        /// <param name="subjectiveQuestionId"></param>
        /// <param name="isUnlockScreen">是否解锁学生屏幕</param>
        public void Start(string subjectiveQuestionId, bool isUnlockScreen = true)
        {
            lock (syncRoot)
            {
                // A second Start while running is ignored entirely, so the question id and id map
                // stay those of the first call until Stop.
                if (isStarted) return;

                //解锁学生屏幕
                if (isUnlockScreen)
                {
                    RemoteController.RestoreScreen();
                }

                isStarted = true;

                // The receive handler resolves ids only against this dictionary, so it is
                // refreshed only when the next session starts.
                studentInteractiveIdDic = ClassManager.Instance.StudentInteractiveIdDic.Copy();
                this.subjectiveQuestionId = subjectiveQuestionId;

                //创建数据接收者
                dataReceiver = new DataReceiver(AppConfig.WritingCollectProtocolType, 102400, 8192, 200);
                dataReceiver.ReceiveData += dataReceiver_ReceiveData;

                //发送命令，打开书写信息收集
                StudentWritingCollectCommand writingCommand = new StudentWritingCollectCommand()
                {
                    ProtocolType = AppConfig.WritingCollectProtocolType,
                    SwitchStatus = InteractiveSwitch.ON,
                    CommandTargetType = CommandTargetType.TeacherTerminal | CommandTargetType.StudentTerminal | CommandTargetType.StudentPc,
                    ListenPort = (ushort)dataReceiver.LocalEndPoint.Port
                };
                // The command goes to teacher terminals, student terminals and student PCs alike,
                // combined as flags.
                UdpCommandSender.Instance.Send(writingCommand);
            }
        }

        /// <summary>
        /// 结束
        /// </summary>
        public void Stop()
        {
            lock (syncRoot)
            {
                if (!isStarted) return;
                // Cleared first so a repeated Stop returns early and sends no second OFF command.
                isStarted = false;

                //发送命令，关闭书写信息收集
                StudentWritingCollectCommand writingCommand = new StudentWritingCollectCommand()
                {
                    SwitchStatus = InteractiveSwitch.OFF,
                    CommandTargetType = CommandTargetType.TeacherTerminal | CommandTargetType.StudentTerminal | CommandTargetType.StudentPc
                };
                UdpCommandSender.Instance.Send(writingCommand);

                if (dataReceiver != null)
                {
                    // Unsubscribing before Dispose stops this instance from handling packets after
                    // the session ends.
                    dataReceiver.ReceiveData -= dataReceiver_ReceiveData;
                    dataReceiver.Dispose();
                    dataReceiver = null;
                }
            }
        }

        /// <summary>
        /// 接收到学生书写
        /// </summary>
        public event Action<string, string, StudentTerminalType, byte[], byte[], int, int, string> StudentWritingReceived;
        void OnStudentWritingReceived(string subjectiveQuestionId, string studentId, StudentTerminalType studentTerminalType, byte[] writingJpegData, byte[] handwritingData, int handwritingWdith, int handwritingHeight, string writingUrl)
        {
            // Copying the delegate to a local keeps it from turning null between the check and the
            // call if a subscriber detaches concurrently.
            var handler = StudentWritingReceived;
            if (handler != null)
            {
                handler(subjectiveQuestionId, studentId, studentTerminalType, writingJpegData, handwritingData, handwritingWdith, handwritingHeight, writingUrl);
            }
        }

        /// <summary>
        /// Decodes one packet into the submission fields; any packet that fails to decode, lacks an
        /// id or image, or names an unknown student is dropped silently.
        /// </summary>
        void dataReceiver_ReceiveData(object sender, DataReceiveEventArgs e)
        {
            byte[] data = e.Data;
            if (data == null || data.Length == 0) return;

            string studentInteractiveId = string.Empty;
            // Default terminal type, kept whenever the packet reports a type of zero or less.
            StudentTerminalType terminalType = StudentTerminalType.FullTouchPad;
            byte[] writingJpegData = null;
            byte[] handwritingData = null;
            int handwritingWdith = 0;
            int handwritingHeight = 0;
            string writingUrl = string.Empty;

            // V1 packets are UTF-8 text: a JSON object when the first character is '{', otherwise
            // "interactiveId$$base64Jpeg".
            if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.V1)
            {
                string json = Encoding.UTF8.GetString(data);
                if (string.IsNullOrWhiteSpace(json)) return;
                if (json[0] == '{')
                {
                    // JSON errors are swallowed; the fields keep their defaults, so the empty-id
                    // check below discards the packet.
                    try
                    {
                        var writingData = JsonHelper.DeSerialize<TerminalWritingData>(json);
                        if (writingData != null)
                        {
                            studentInteractiveId = writingData.TerminalInteractiveId;
                            if (writingData.TerminalType > 0)
                            {
                                terminalType = writingData.TerminalType;
                            }
                            else
                            {
                                terminalType = StudentTerminalType.FullTouchPad;
                            }
                            writingJpegData = writingData.WritingJpegData;
                            handwritingData = writingData.HandwritingData;
                            handwritingWdith = writingData.HandwritingWdith;
                            handwritingHeight = writingData.HandwritingHeight;
                            writingUrl = writingData.WritingSubscribeUrl;
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // At most two parts, with empty ones removed: "s1$$QUJD" gives ["s1","QUJD"],
                    // while "$$QUJD" or "s1$$" gives one part and is rejected.
                    string[] idDataParts = json.Split(new string[] { "$$" }, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (idDataParts == null || idDataParts.Length != 2) return;
                    studentInteractiveId = idDataParts[0];
                    string base64Data = idDataParts[1];
                    try
                    {
                        // The plain-text form carries only the JPEG, so handwriting data stays
                        // null and its size stays 0 by 0.
                        writingJpegData = Convert.FromBase64String(base64Data);
                    }
                    catch (Exception ex)
                    {
                        // Invalid base64 is logged and the packet dropped.
                        Log.Info("Base64转换失败," + ex.ToString());
                        return;
                    }
                }
            }
            else if (AppConfig.CommunicationProtocolVersion == CommunicationProtocolVersion.V2)
            {
                // V2 packets are GZip-compressed protobuf; decompression or parse failures are
                // swallowed and end in the null check.
                TerminalWritingData writingData = null;
                try
                {
                    byte[] unzipData = data.GZipDeCompress2M();
                    if (unzipData != null)
                    {
                        writingData = ProtobufSerializer.Deserialize<TerminalWritingData>(unzipData);
                    }
                }
                catch
                {
                }
                if (writingData == null) return;

                studentInteractiveId = writingData.TerminalInteractiveId;
                // No else branch is needed here because terminalType already holds the
                // FullTouchPad default.
                if (writingData.TerminalType > 0)
                {
                    terminalType = writingData.TerminalType;
                }
                writingJpegData = writingData.WritingJpegData;
                handwritingData = writingData.HandwritingData;
                handwritingWdith = writingData.HandwritingWdith;
                handwritingHeight = writingData.HandwritingHeight;
                writingUrl = writingData.WritingSubscribeUrl;
            }

            // For any other protocol version nothing is filled in, so this check drops the packet.
            // Handwriting data is optional, but a non-empty JPEG and an id are required.
            if (string.IsNullOrWhiteSpace(studentInteractiveId) || writingJpegData == null || writingJpegData.Length == 0) return;

            string _studentId = studentInteractiveId;
            string studentId = string.Empty;
            // Ids missing from the session map are discarded rather than reported.
            if (!studentInteractiveIdDic.TryGetValue(_studentId, out studentId)) return;

            // The question id passed on is the one captured when the session started.
            OnStudentWritingReceived(subjectiveQuestionId, studentId, terminalType, writingJpegData, handwritingData, handwritingWdith, handwritingHeight, writingUrl);
        }


        /// <summary>
        /// Stops the current instance if one exists and clears it, so the next Instance access
        /// builds a fresh collector.
        /// </summary>
        public static void Dispose()
        {
            lock (instanceSyncRoot)
            {
                if (_instance != null)
                {
                    _instance.Stop();
                }
                _instance = null;
            }
        }
    }
}
