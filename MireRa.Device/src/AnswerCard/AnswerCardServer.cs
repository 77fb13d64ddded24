/*
 * Drives two kinds of answer-card receiver from one shared instance and turns their reports into
 * events. Start opens the TB side and subscribes OnReceiverReport, which raises the vote, request
 * and matching events. That handler also ends the waits of SendCommand, which writes one command
 * and blocks until its acknowledgement arrives or the timeout passes. StartCKServer opens the CK
 * side; StartAnswerCardAnswer then frames the questions through WriteCK, and OnCKReport checks and
 * parses answer frames only while a session is open. Commands reach no device until Start or
 * StartCKServer has found a receiver.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MireRa.Device.CKAnswerCard;

namespace MireRa.Device.AnswerCard
{
    /// <summary>
    /// 答题器服务：两种接收器。
    /// TB 接收器（Start/Stop）：每个报告为 [命令][数据]。投票 [0x20][卡号 uint32 LE][VoteType]，
    /// 请求 [0x22][卡号 uint32 LE]，回执 [0xF3 成功 | 0xF5 失败][所答命令]；
    /// 发出 [0x70|0x71][卡号]、[0x72]、[0x73]、[0x74]（绑定名单：添加、移除、重置、打开、关闭）。
    /// CK 接收器（StartCKServer/StopCKServer）：每个报告为 [头][命令][长度][数据][校验=命令+长度+数据之和][0xCA]。
    /// 发给接收器（头 0x5C）：TransmitStart [题数][题号,题型,范围]*，TransmitStop；
    /// 收到答题卡作答（头 0x5A，SingleAnswer/MultiAnswer/InterVote）：[卡号 uint32 LE][题数][题号,题型,所选]*。
    /// </summary>
    public class AnswerCardServer
    {
        /// <summary>
        /// Milliseconds SendCommand waits for an acknowledgement; a missing one counts as failure.
        /// </summary>
        private const int AckTimeout = 1000;
        private static readonly object instanceLock = new object();
        private static AnswerCardServer instance;

        private readonly object syncRoot = new object();
        /// <summary>
        /// Signalled by OnReceiverReport when the acknowledgement of pendingCommand arrives;
        /// SendCommand also locks on it, so only one command waits at a time.
        /// </summary>
        private readonly AutoResetEvent ackSignal = new AutoResetEvent(false);
        private IAnswerCardReceiver receiver;
        private IAnswerCardReceiver ckReceiver;
        private bool matchEnabled;
        private bool ackSucceeded;
        private byte pendingCommand;
        /// <summary>
        /// Questions of the open CK session; null means no session, and OnCKReport drops answers
        /// while it is null.
        /// </summary>
        private List<MultiAnswerQuestionData> answeringQuestions;

        private AnswerCardServer()
        {
        }

        /// <summary>
        /// Creates the one instance on the first call; the lock keeps two threads from each making
        /// their own.
        /// </summary>
        public static AnswerCardServer GetInstance()
        {
            lock (instanceLock)
            {
                if (instance == null)
                    instance = new AnswerCardServer();
                return instance;
            }
        }

        /// <summary>
        /// 投票（TB）
        /// </summary>
        public event EventHandler<VoteEventArgs> ReceiveVote;

        /// <summary>
        /// 配对打开时，按键的答题卡编号
        /// </summary>
        public event EventHandler<CardEventArgs> ReceiveCardMsg;

        /// <summary>
        /// TB 接收器已连接
        /// </summary>
        public event EventHandler<CardReceiverEventArgs> DeviceArrived;

        /// <summary>
        /// 答题卡请求加入
        /// </summary>
        public event EventHandler<DeviceEventArgs> AnswerCardDeviceArrived;

        /// <summary>
        /// 作答（CK）：卡号与各题所选
        /// </summary>
        public event Action<uint, List<MultiAnswerQuestionData>> CKAnswerCardMsgReceived;

        public bool IsRunning
        {
            get { return receiver != null; }
        }

        /// <summary>
        /// 打开 TB 接收器；没有接收器时不启动。
        /// </summary>
        public void Start()
        {
            IAnswerCardReceiver found;
            lock (syncRoot)
            {
                if (receiver != null)
                    return;
                found = AnswerCardReceivers.Find(DeviceType.TB);
                // With no TB receiver found, the server stays stopped and DeviceArrived is not
                // raised.
                if (found == null)
                    return;
                receiver = found;
                receiver.Received += OnReceiverReport;
            }
            // Raised after the lock is released, using the receiver found here, so handlers run
            // without holding syncRoot.
            var handler = DeviceArrived;
            if (handler != null)
                handler(this, new CardReceiverEventArgs(DeviceType.TB, found.Name));
        }

        public void Stop()
        {
            lock (syncRoot)
            {
                if (receiver == null)
                    return;
                receiver.Received -= OnReceiverReport;
                receiver.Dispose();
                receiver = null;
                // Matching is switched off, so after a later Start it stays off until EnableMatch
                // is called again.
                matchEnabled = false;
            }
        }

        /// <summary>
        /// 配对：打开时每张按键的答题卡都报告其编号。
        /// </summary>
        public void EnableMatch(bool enable)
        {
            matchEnabled = enable;
        }

        /// <summary>
        /// 关闭绑定名单：接收所有答题卡。
        /// </summary>
        public void TurnOffAccept()
        {
            // The acknowledgement is still awaited for up to AckTimeout, but its result is
            // dropped.
            SendCommand(Command.TurnOffAccept, null);
        }

        /// <summary>
        /// 只接收这些答题卡：重置名单、逐个添加、打开名单。任一步没有成功回执即返回 false。
        /// </summary>
        public bool BatchInstallAccept(IEnumerable<long> cardNumbers)
        {
            if (!SendCommand(Command.ResetAccept, null))
                return false;
            foreach (long cardNumber in cardNumbers)
            {
                // The card number is cut to its low 32 bits and sent as 4 bytes; a failure here
                // leaves the cards added so far in place and the list not turned on.
                if (!SendCommand(Command.AddAccept, BitConverter.GetBytes((uint)cardNumber)))
                    return false;
            }
            return SendCommand(Command.TurnOnAccept, null);
        }

        /// <summary>
        /// 打开 CK 接收器；没有接收器时不启动。
        /// </summary>
        public void StartCKServer()
        {
            lock (syncRoot)
            {
                if (ckReceiver != null)
                    return;
                ckReceiver = AnswerCardReceivers.Find(DeviceType.CK);
                if (ckReceiver != null)
                    ckReceiver.Received += OnCKReport;
            }
        }

        public void StopCKServer()
        {
            // Ends any session first, while ckReceiver is still set, so TransmitStop can still
            // reach the receiver.
            StopAnswerCardAnswer();
            lock (syncRoot)
            {
                if (ckReceiver == null)
                    return;
                ckReceiver.Received -= OnCKReport;
                ckReceiver.Dispose();
                ckReceiver = null;
            }
        }

        /// <summary>
        /// 开始作答：把题目发给 CK 接收器，之后收到的作答报告给 CKAnswerCardMsgReceived。
        /// </summary>
        public void StartAnswerCardAnswer(List<MultiAnswerQuestionData> questions)
        {
            // Each number is cast to a byte, so values above 255 keep only their low 8 bits.
            // Example: two questions give a payload of 1 + 2*3 = 7 bytes.
            var payload = new List<byte> { (byte)questions.Count };
            foreach (var question in questions)
            {
                payload.Add((byte)question.QuestionNumber);
                payload.Add((byte)question.QuestionType);
                payload.Add((byte)question.QuestionChoiceRange);
            }
            lock (syncRoot)
            {
                // The session is recorded even when no CK receiver is open; in that case WriteCK
                // sends nothing.
                answeringQuestions = questions;
                WriteCK(ReceiverCommandType.TransmitStart, payload.ToArray());
            }
        }

        public void StopAnswerCardAnswer()
        {
            lock (syncRoot)
            {
                if (answeringQuestions == null)
                    return;
                answeringQuestions = null;
                WriteCK(ReceiverCommandType.TransmitStop, new byte[0]);
            }
        }

        private void WriteCK(ReceiverCommandType command, byte[] payload)
        {
            if (ckReceiver == null)
                return;
            // Example: a 4-byte payload gives a 9-byte frame, with the length at index 2, the
            // payload at 3 to 6, the checksum of indexes 1 to 6 at index 7, and the tail at 8.
            var report = new byte[payload.Length + 5];
            report[0] = (byte)CommandHeader.Receiver;
            report[1] = (byte)command;
            report[2] = (byte)payload.Length;
            Buffer.BlockCopy(payload, 0, report, 3, payload.Length);
            report[report.Length - 2] = CheckSum(report, 1, payload.Length + 2);
            report[report.Length - 1] = (byte)CommandTail.EndFlag;
            ckReceiver.Write(report);
        }

        private static byte CheckSum(byte[] data, int offset, int count)
        {
            int sum = 0;
            for (int i = offset; i < offset + count; i++)
                sum += data[i];
            // Only the low 8 bits of the sum are kept: bytes summing to 300 give 44.
            return (byte)sum;
        }

        /// <summary>
        /// 发命令并等回执。
        /// </summary>
        private bool SendCommand(Command command, byte[] data)
        {
            var current = receiver;
            if (current == null)
                return false;
            var report = new byte[1 + (data == null ? 0 : data.Length)];
            report[0] = (byte)command;
            if (data != null)
                Buffer.BlockCopy(data, 0, report, 1, data.Length);
            // Holding the lock for the whole wait stops a second command from overwriting
            // pendingCommand and ackSucceeded before this one's acknowledgement is seen.
            lock (ackSignal)
            {
                // Clears a signal left by an acknowledgement that came after an earlier wait had
                // ended.
                ackSignal.Reset();
                pendingCommand = (byte)command;
                ackSucceeded = false;
                current.Write(report);
                return ackSignal.WaitOne(AckTimeout) && ackSucceeded;
            }
        }

        private void OnReceiverReport(byte[] report)
        {
            if (report == null || report.Length == 0)
                return;
            switch ((Command)report[0])
            {
                case Command.Vote:
                    if (report.Length < 6)
                        return;
                    long voteCard = BitConverter.ToUInt32(report, 1);
                    // While matching, the card number is reported before the vote itself; for a
                    // join request further down, the request event comes first.
                    if (matchEnabled)
                        ReceiveCardMsg?.Invoke(this, new CardEventArgs(voteCard));
                    ReceiveVote?.Invoke(this, new VoteEventArgs(voteCard, (VoteType)report[5]));
                    break;
                case Command.Request:
                    if (report.Length < 5)
                        return;
                    long requestCard = BitConverter.ToUInt32(report, 1);
                    AnswerCardDeviceArrived?.Invoke(this, new DeviceEventArgs(requestCard));
                    if (matchEnabled)
                        ReceiveCardMsg?.Invoke(this, new CardEventArgs(requestCard));
                    break;
                case Command.Success:
                case Command.Failed:
                    // An acknowledgement for any command other than the one awaited is ignored;
                    // ackSucceeded is set before the signal so SendCommand reads it after waking.
                    if (report.Length >= 2 && report[1] == pendingCommand)
                    {
                        ackSucceeded = (Command)report[0] == Command.Success;
                        ackSignal.Set();
                    }
                    break;
            }
        }

        private void OnCKReport(byte[] report)
        {
            if (report == null || report.Length < 5)
                return;
            int length = report[2];
            // The frame must hold length + 5 bytes, have the tail at index length + 4, and have at
            // index length + 3 the checksum of indexes 1 to length + 2; bytes after the tail are
            // ignored.
            if (report.Length < length + 5 || report[length + 4] != (byte)CommandTail.EndFlag
                || report[length + 3] != CheckSum(report, 1, length + 2))
                return;
            // Answer frames need at least 5 payload bytes: the 4-byte card number and the count.
            if (report[0] != (byte)CommandHeader.AnswerCard || length < 5)
                return;
            var command = (AnswerCardCommandType)report[1];
            if (command != AnswerCardCommandType.SingleAnswer && command != AnswerCardCommandType.MultiAnswer
                && command != AnswerCardCommandType.InterVote)
                return;
            if (answeringQuestions == null)
                return;
            uint cardId = BitConverter.ToUInt32(report, 3);
            int count = report[7];
            var answers = new List<MultiAnswerQuestionData>();
            // Stops at the count, or when a triple would run past the payload's last byte at index
            // length + 2. Example: length 8 holds one triple at indexes 8 to 10, so a count of 3
            // yields one entry.
            for (int i = 0; i < count && 8 + i * 3 + 2 < length + 3; i++)
            {
                int at = 8 + i * 3;
                answers.Add(new MultiAnswerQuestionData
                {
                    QuestionNumber = report[at],
                    QuestionType = (AnswerQuestionType)report[at + 1],
                    QuestionChoiceRange = (AnswerChoiceItem)report[at + 2]
                });
            }
            CKAnswerCardMsgReceived?.Invoke(cardId, answers);
        }
    }
}
