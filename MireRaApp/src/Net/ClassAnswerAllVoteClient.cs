/*
 * Collects class-exercise answers from two sources and raises them through the VoteReceived event.
 * Start stores the question type and opens a DataReceiver whose local port goes to all student
 * terminals in a TestQuestion on-command. It then subscribes to the answer card server's two vote
 * events and starts card answering on a thread-pool thread. Terminal replies arrive as JSON and
 * are reported with the student id looked up in a dictionary taken at Start. Card votes become an
 * answer string in ProcessAnswerCardData and are reported with the card number and an empty
 * student id. Stop sends the off-command with the answer set by SetCorrectAnswer, then unhooks and
 * releases what Start set up.
 */
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.Core;
using MireRa.Device;
using MireRa.Device.AnswerCard;
using MireRa.Device.CKAnswerCard;
using MireRa.NetTask;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using BelraTro.MireRa.Communication.Data.Command;
using BelraTro.MireRa.Communication.Data.Heartbeat;
using BelraTro.MireRa.Communication.Toolkit.Serialize;
using BelraTro.MireRa.Communication.Toolkit.Synchronization;

namespace MireRa.Net
{
    /// <summary>
    /// 课堂练习收集端
    /// </summary>
    public class ClassAnswerAllVoteClient
    {
        /// <summary>
        /// 中控学生选择收到数据时发生
        /// </summary>
        public event Action<string, long, string, StudentTerminalType> VoteReceived;
        /// <summary>
        /// 中控学生选择收到数据时发生
        /// </summary>
        protected void OnVoteReceived(string stuId, long cardNumber, string voteResult, StudentTerminalType studentTerminalType)
        {
            // Copying the delegate to a local keeps a handler removed on another thread from
            // turning the field null between the check and the call.
            var handler = VoteReceived;
            if (handler != null)
            {
                handler(stuId, cardNumber, voteResult, studentTerminalType);
            }
        }

        private void OnReceiveCardVote(object sender, VoteEventArgs e)
        {
            // Votes with no choice are dropped before any conversion.
            if (e == null || e.Vote == VoteType.None)
            {
                return;
            }

            ProcessAnswerCardData(e.CardNumber, e.Vote);
        }

        /// <summary>
        /// Turns a vote flag set into the answer string passed to VoteReceived, based on the
        /// questionType stored by Start; votes that do not fit the question type return without
        /// raising the event.
        /// </summary>
        private void ProcessAnswerCardData(long cardNumber, VoteType voteType)
        {
            StringBuilder sb = new StringBuilder();
            switch (questionType)
            {
                case QuestionTypes.Judge:
                    {
                        // For a judge question only A and B count: A gives "0" and wins when both
                        // are set, and B alone gives "1".
                        if (!voteType.HasFlag(VoteType.B)
                            && !voteType.HasFlag(VoteType.A))
                        {
                            return;
                        }

                        if (voteType.HasFlag(VoteType.A))
                        {
                            sb.Append("0");
                        }
                        else if (voteType.HasFlag(VoteType.B))
                        {
                            sb.Append("1");
                        }
                    }
                    break;
                case QuestionTypes.Single:
                case QuestionTypes.Multi:
                    {
                        // A vote that is exactly A or exactly B is ignored for choice questions;
                        // otherwise C1 to C6 are appended in that order, so C1 with C3 gives "13".
                        if (voteType == VoteType.A || voteType == VoteType.B)
                        {
                            return;
                        }

                        if (voteType.HasFlag(VoteType.C1))
                        {
                            sb.Append("1");
                        }
                        if (voteType.HasFlag(VoteType.C2))
                        {
                            sb.Append("2");
                        }
                        if (voteType.HasFlag(VoteType.C3))
                        {
                            sb.Append("3");
                        }
                        if (voteType.HasFlag(VoteType.C4))
                        {
                            sb.Append("4");
                        }
                        if (voteType.HasFlag(VoteType.C5))
                        {
                            sb.Append("5");
                        }
                        if (voteType.HasFlag(VoteType.C6))
                        {
                            sb.Append("6");
                        }
                    }
                    break;
                default:
                    {
                        if (voteType == VoteType.A || voteType == VoteType.B)
                        {
                            return;
                        }

                        // Any other question type appends the enum names of all set flags except
                        // None, A and B, in the order Enum.GetValues returns them.
                        foreach (VoteType type in Enum.GetValues(typeof(VoteType)))
                        {
                            if (voteType.HasFlag(type)
                                && type != VoteType.None
                                && type != VoteType.A
                                && type != VoteType.B)
                            {
                                sb.Append(type.ToString());
                            }
                        }
                    }
                    break;
            }

            // The built string is passed as voteResult, with an empty student id and the card
            // number identifying the sender.
            var stuId = sb.ToString();
            OnVoteReceived(string.Empty, cardNumber, stuId, StudentTerminalType.Hongcom);
        }

        /// <summary>
        /// Created lazily by Instance; Dispose clears it, so a later access starts a fresh client.
        /// </summary>
        private static ClassAnswerAllVoteClient _instance = null;
        private static object instanceSyncRoot = new object();
        public static ClassAnswerAllVoteClient Instance
        {
            get
            {
                lock (instanceSyncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new ClassAnswerAllVoteClient();
                    }

                    return _instance;
                }
            }
        }

        /// <summary>
        /// 获取一个值，表示课堂测验客户端服务是否已经开始
        /// </summary>
        public bool Running { get { return isStarted; } }

        /// <summary>
        /// 正确答案
        /// </summary>
        private string correctAnswer = string.Empty;
        #region "互斥抢答相关私有变量"
        /// <summary>
        /// Replaced at each Start and read by ProcessAnswerCardData to decide how card votes become
        /// answer strings; until the first Start it is Multi.
        /// </summary>
        private QuestionTypes questionType = QuestionTypes.Multi;
        #endregion

        #region "变量申明"
        private DataReceiver dataReceiver;
        /// <summary>
        /// 课堂测验客户端服务是否已经开始的控制变量
        /// </summary>
        private bool isStarted = false;
        private object syncRoot = new object();
        /// <summary>
        /// Keyed by interactive id with student ids as values, as the lookup in
        /// dataReceiver_ReceiveData uses it; taken from ClassManager when Start runs.
        /// </summary>
        private TwoOrientationDictionary<string, string> studentInteractiveIdDic = null;
        #endregion

        private ClassAnswerAllVoteClient()
        {

        }


        /// <summary>
        /// 开始接收课堂测验信息
        /// </summary>
        /// <param name="relevantBoardID">题目对应白板页ID</param>
        /// <param name="countOfChoiceItem">题目选项个数</param>
        /// <param name="questionType">题目类型</param>
        /// <param name="answerTimes">投票次数</param>
        /// <param name="isUnlockScreen">是否解除锁屏</param>
        public void Start(int relevantBoardID, uint countOfChoiceItem, QuestionTypes questionType = QuestionTypes.Multi, uint answerTimes = 0, bool isUnlockScreen = true)
        {
            lock (syncRoot)
            {
                // A second Start while running is ignored, so the first call's question type and
                // receiver stay in effect.
                if (isStarted)
                {
                    return;
                }

                //演示或上传板书时解锁终端
                if (isUnlockScreen)
                {
                    RemoteController.RestoreScreen();
                }

                // Set before the receiver and subscriptions exist; they are created later inside
                // the same lock.
                isStarted = true;

                studentInteractiveIdDic = ClassManager.Instance.StudentInteractiveIdDic.Copy();

                this.questionType = questionType;

                // The receiver must exist before the command is built, because its local port is
                // what terminals are given in ReceiveAnswerPort.
                dataReceiver = new DataReceiver(AppConfig.ClassAnswerVoteProtocolType);
                dataReceiver.ReceiveData += dataReceiver_ReceiveData;
                MutexInteractiveCommand setCmd = new MutexInteractiveCommand
                {
                    CommandHeader = MutexInteractiveStatus.TestQuestion,
                    CommandTargetType = CommandTargetType.ALL_STUDENT,
                    CommandContent = new InterVoteCommandParams
                    {
                        SwitchStatus = InteractiveSwitch.On,
                        ProtocolType = AppConfig.ClassAnswerVoteProtocolType,
                        ReceiveAnswerPort = (ushort)dataReceiver.LocalEndPoint.Port,
                        QuestionType = questionType,
                        AnswerTimes = answerTimes,
                        RelevantBoardID = relevantBoardID,
                        CountOfChoiceItem = countOfChoiceItem
                    }
                };
                UdpCommandSender.Instance.Send(setCmd);

                //绑定作答卡接受方法
                AnswerCardServer.GetInstance().ReceiveVote += OnReceiveCardVote;
                AnswerCardServer.GetInstance().CKAnswerCardMsgReceived += ClassAnswerAllVoteClient_CKAnswerCardMsgReceived;
                AnswerQuestionType answerQuestionType = AnswerQuestionType.SingleChoice;
                // Maps the exercise type to the card server's question type: Vote behaves as
                // single choice, Completion as multiple choice, and any type not listed keeps
                // SingleChoice.
                switch (questionType)
                {
                    case QuestionTypes.Single:
                    case QuestionTypes.Vote:
                        answerQuestionType = AnswerQuestionType.SingleChoice;
                        break;
                    case QuestionTypes.Multi:
                    case QuestionTypes.Completion:
                        answerQuestionType = AnswerQuestionType.MultiChoice;
                        break;
                    case QuestionTypes.Judge:
                        answerQuestionType = AnswerQuestionType.Judge;
                        break;
                }
                // Card answering starts on a thread-pool thread, so Start returns and releases
                // syncRoot without waiting for the card server.
                ThreadPool.QueueUserWorkItem((object o) =>
                {
                    AnswerCardServer.GetInstance().StartAnswerCardAnswer(new List<MultiAnswerQuestionData>()
                        {
                            new MultiAnswerQuestionData() {
                                // Only one question, number 1, is opened; QuestionChoiceRange sets
                                // the low countOfChoiceItem bits, so 4 choices give 2^4 - 1 = 15,
                                // the first four items.
                                QuestionNumber = 1,
                                QuestionType = answerQuestionType,
                                QuestionChoiceRange = (AnswerChoiceItem)(int)(Math.Pow(2, countOfChoiceItem) - 1)
                        }
                        });
                });
            }
        }

        /// <summary>
        /// Handles card messages that carry choice items instead of vote flags; only the first
        /// question in the list is used, and the result takes the same ProcessAnswerCardData path
        /// as ReceiveVote.
        /// </summary>
        private void ClassAnswerAllVoteClient_CKAnswerCardMsgReceived(uint answerCardID, List<MultiAnswerQuestionData> answerDataList)
        {
            if (answerDataList == null || answerDataList.Count <= 0)
            {
                return;
            }

            MultiAnswerQuestionData answerData = answerDataList[0];
            VoteType newVoteType = VoteType.None;
            if (answerData.QuestionType == AnswerQuestionType.Judge)
            {
                // For judge questions Item1 maps to A and Item2 to B; any other range leaves None,
                // and the message is dropped below.
                if (answerData.QuestionChoiceRange == AnswerChoiceItem.Item1)
                {
                    newVoteType = VoteType.A;
                }
                else if (answerData.QuestionChoiceRange == AnswerChoiceItem.Item2)
                {
                    newVoteType = VoteType.B;
                }
            }
            else
            {
                // Other types reuse the choice bits directly as vote flags, keeping only the low
                // eight bits through the byte cast.
                newVoteType = (VoteType)(byte)answerData.QuestionChoiceRange;
            }

            if (newVoteType == VoteType.None)
            {
                return;
            }

            // The uint card id widens to the long card number.
            ProcessAnswerCardData(answerCardID, newVoteType);
        }

        /// <summary>
        /// Handles replies from student terminals on the receiver opened by Start.
        /// </summary>
        private void dataReceiver_ReceiveData(object sender, DataReceiveEventArgs e)
        {
            byte[] dataBytes = e.Data;
            if (dataBytes == null || dataBytes.Length == 0)
            {
                return;
            }
            //处理数据
            string dataStr = Encoding.UTF8.GetString(dataBytes);
            TerminalCommandDataBase terminalData = null;
            try
            {
                // A parse failure is logged with the raw text and treated as no data.
                terminalData = JsonHelper.DeSerialize<TerminalCommandDataBase>(dataStr);
            }
            catch (Exception ex)
            {
                terminalData = null;
                Log.Error($"ClassAnswerAllVoteClient->OnTcpDataReceived Json Parse Error, JsonString {dataStr}", ex);
            }
            if (terminalData == null || terminalData.Params == null) { return; }

            string studentId = null;
            string answer = null;
            // The anonymous object only gives DeSerializeAnonymousType the shape, a studentId and
            // an answer string; its null values are not used.
            var framework = new
            {
                studentId = studentId,
                answer = answer
            };
            // Params is turned back into text with ToString and parsed again into that shape.
            var parsed = JsonHelper.DeSerializeAnonymousType(terminalData.Params.ToString(), framework);
            if (parsed != null)
            {
                studentId = parsed.studentId;
                answer = parsed.answer;
                string stuInteractiveId = studentId;
                string stuIdStr = string.Empty;
                // The reply's studentId is looked up as an interactive id; unknown ids are
                // dropped, and matches are reported with card number 0 and the Report terminal
                // type.
                if (studentInteractiveIdDic.TryGetValue(stuInteractiveId, out stuIdStr))
                {
                    OnVoteReceived(stuIdStr, 0, answer, StudentTerminalType.Report);
                }
            }
        }

        /// <summary>
        /// 设置课堂测验的正确答案
        /// </summary>
        /// <param name="correctAnswer">正确答案</param>
        public void SetCorrectAnswer(string correctAnswer)
        {
            // Only stored here; Stop sends it in the off-command and then clears it, so it must be
            // set before Stop for the answer to go out.
            this.correctAnswer = correctAnswer;
        }

        /// <summary>
        /// 停止课堂测验收取
        /// </summary>
        public void Stop()
        {
            lock (syncRoot)
            {
                if (!isStarted)
                {
                    return;
                }

                // Cleared first, so a repeated Stop returns at the check above.
                isStarted = false;

                #region "互斥抢答 终止"
                // Turns the test question off on all terminals and carries the correct answer with
                // it.
                MutexInteractiveCommand cmd = new MutexInteractiveCommand()
                {
                    CommandHeader = MutexInteractiveStatus.TestQuestion,
                    CommandTargetType = CommandTargetType.ALL_STUDENT,
                    CommandContent = new InterVoteCommandParams()
                    {
                        SwitchStatus = InteractiveSwitch.Off,
                        CorrectAnswer = correctAnswer
                    }
                };
                UdpCommandSender.Instance.Send(cmd);
                #endregion

                if (dataReceiver != null)
                {
                    // Unhooked before disposal, so no further replies reach the handler.
                    dataReceiver.ReceiveData -= dataReceiver_ReceiveData;
                    dataReceiver.Dispose();
                    dataReceiver = null;
                }
                //解绑作答卡接受方法
                AnswerCardServer.GetInstance().ReceiveVote -= OnReceiveCardVote;
                AnswerCardServer.GetInstance().CKAnswerCardMsgReceived -= ClassAnswerAllVoteClient_CKAnswerCardMsgReceived;
                // Card answering is stopped only after both card events are unhooked.
                AnswerCardServer.GetInstance().StopAnswerCardAnswer();

                // Reset so the next session starts without the previous answer.
                correctAnswer = string.Empty;
            }
        }

        /// <summary>
        /// Stops the current session and drops the instance; the next Instance access creates a new
        /// client.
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
