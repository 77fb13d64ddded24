namespace BelraTro.MireRa.Communication.Data.ModuleData
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using ProtoBuf;
    using BelraTro.MireRa.Communication.Data.Heartbeat;

    /// <summary>
    /// 电子白板的数据结构
    /// </summary>
    [ProtoContract]
    public class BoardData
    {
        /// <summary>
        /// 全部/部分
        /// </summary>
        [JsonProperty("isAll")]
        [ProtoMember(1)]
        public bool IsAll { get; set; }

        /// <summary>
        /// 部分时使用
        /// </summary>
        [JsonProperty("studentIdList")]
        [ProtoMember(2)]
        public List<String> TerminalInteractiveIdList { get; set; }

        /// <summary>
        /// 白板背景颜色
        /// </summary>
        [JsonProperty("boardBackgroundColor")]
        [ProtoMember(3)]
        public String BoardBackgroundColor { get; set; }

        /// <summary>
        /// 白板内容 （byte[] JPEG图像格式）
        /// </summary>
        [JsonProperty("boardContent")]
        [ProtoMember(4)]
        public byte[] BoardContent { get; set; }
    }

    /// <summary>
    /// 单选题选项信息
    /// </summary>
    [ProtoContract]
    public class ExamQuestionOptionData
    {
        /// <summary>
        /// 选项字母ABCD
        /// </summary>
        [JsonProperty("orderABC")]
        [ProtoMember(1)]
        public string OrderABC { get; set; }

        /// <summary>
        /// 选项内容
        /// </summary>
        [JsonProperty("Content")]
        [ProtoMember(2)]
        public string Content { get; set; }

        /// <summary>
        /// 是否为正确选项
        /// </summary>
        [JsonProperty("IsRight")]
        [ProtoMember(3)]
        public bool IsRight { get; set; }
    }
    
    /// <summary>
    /// 试题数据
    /// </summary>
    [ProtoContract]
    public class ExamQuestionData
    {
        /// <summary>
        /// 题目ID
        /// </summary>
        [JsonProperty("Id")]
        [ProtoMember(1)]
        public string Id { get; set; }

        /// <summary>
        /// 显示的时间，如果为空，那么就显示开始时间
        /// </summary>
        [JsonProperty("ShowTimeStr")]
        [ProtoMember(2)]
        public string ShowTimeStr { get; set; }

        /// <summary>
        /// 试题的创建时间
        /// </summary>
        [JsonProperty("CreateTime")]
        [ProtoMember(3)]
        public string CreateTime { get; set; }

        /// <summary>
        /// 1 : 单选
        /// 2 : 多选
        /// 3 : 判断
        /// 4 : 简答
        /// 5 : 填空
        /// 
        /// 这里客户端不使用枚举
        /// 
        /// 题目的类型
        /// </summary>
        [JsonProperty("Type")]
        [ProtoMember(4)]
        public int Type { get; set; }

        /// <summary>
        /// 问题
        /// </summary>
        [JsonProperty("Content")]
        [ProtoMember(5)]
        public string Content { get; set; }

        /// <summary>
        /// 如果是选择题，那么选项信息
        /// </summary>
        [JsonProperty("optionList")]
        [ProtoMember(6)]
        public List<ExamQuestionOptionData> OptionCollection { get; set; }

        /// <summary>
        /// 正确答案
        /// </summary>
        [JsonProperty("RightAnswer")]
        [ProtoMember(7)]
        public string RightAnswer { get; set; }

        /// <summary>
        /// 解析
        /// </summary>
        [JsonProperty("Analysis")]
        [ProtoMember(8)]
        public string Analysis { get; set; }
    }

    /// <summary>
    /// 试卷数据的包裹内容
    /// </summary>
    [ProtoContract]
    public class ExamPaperDataContent
    {
        /// <summary>
        /// 试题信息
        /// </summary>
        [JsonProperty("list")]
        [ProtoMember(1)]
        public List<ExamQuestionData> Questions { get; set; }
    }

    /// <summary>
    /// 试题的数据结构
    /// </summary>
    [ProtoContract]
    public class ExamPaperData
    {
        /// <summary>
        /// 数据的根结构
        /// </summary>
        [JsonProperty("data")]
        [ProtoMember(1)]
        public ExamPaperDataContent Data { get; set; }
    }

    /// <summary>
    /// 学生答题卡界面反馈的数据结构（包含随堂练习和随堂提问回答）
    /// </summary>
    [ProtoContract]
    public class TerminalAnswerCardData
    {
        /// <summary>
        /// 学生Id
        /// </summary>
        [JsonProperty("studentId")]
        [ProtoMember(1)]
        public string TerminalInteractiveId { get; set; }

        /// <summary>
        /// 学生端的类型
        /// </summary>
        [JsonProperty("studentTerminalType")]
        [ProtoMember(2)]
        public StudentTerminalType TerminalType { get; set; }

        /// <summary>
        /// 提交答案的类型
        /// </summary>
        [JsonProperty("dataType")]
        [ProtoMember(3)]
        public CommitDataType DataType { get; set; }

        /// <summary>
        /// 学生对题目的回答
        /// </summary>
        [JsonProperty("answerJson")]
        [ProtoMember(4)]
        public string AnswerData { get; set; }
    }

    /// <summary>
    /// 终端考试提交结果的数据结构
    /// </summary>
    [ProtoContract]
    public class TerminalExamAnswerData
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        [JsonProperty("userId")]
        [ProtoMember(1)]
        public string UserId { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        [JsonProperty("userName")]
        [ProtoMember(2)]
        public string UserName { get; set; }

        /// <summary>
        /// 测试耗时
        /// </summary>
        [JsonProperty("consumeTime")]
        [ProtoMember(3)]
        public string ConsumeTime { get; set; }

        /// <summary>
        /// 提交结果时间
        /// </summary>
        [JsonProperty("submitTime")]
        [ProtoMember(4)]
        public string SubmitTime { get; set; }

        /// <summary>
        /// 提交类型
        /// </summary>
        [JsonProperty("commitType")]
        [ProtoMember(5)]
        public string CommitType { get; set; }

        /// <summary>
        /// 试题id列表
        /// </summary>
        [JsonProperty("paperQuesIdList")]
        [ProtoMember(6)]
        public List<String> PaperQuesIdList { get; set; }

        /// <summary>
        /// 对应试题id的答案
        /// </summary>
        [JsonProperty("paperQuesAnswerList")]
        [ProtoMember(7)]
        public List<String> PaperQuesAnswerList { get; set; }
    }

    /// <summary>
    /// 学生单在接收文件时的状态
    /// </summary>
    [ProtoContract]
    public class TerminalFileItemRecvState
    {
        /// <summary>
        /// 文件Id
        /// </summary>
        [JsonProperty("id")]
        [ProtoMember(1)]
        public string FileID { get; set; }

        /// <summary>
        /// 是否接收文件成功
        /// </summary>
        [JsonProperty("isFinish")]
        [ProtoMember(2)]
        public TerminalBehaviorResultType IsFinish { get; set; }
    }

    /// <summary>
    /// 学生端教学文件接收的结果反馈数据结构
    /// </summary>
    [ProtoContract]
    public class TerminalFileRecvResultFeedbackParamsData
    {
        /// <summary>
        /// 学生ID
        /// </summary>
        [JsonProperty("studentId")]
        [ProtoMember(1)]
        public string TerminalInteractiveId { get; set; }

        /// <summary>
        /// 文件接收的状态
        /// </summary>
        [JsonProperty("fileStates")]
        [ProtoMember(2)]
        public List<TerminalFileItemRecvState> FileStates { get; set; }
    }

    /// <summary>
    /// 设备监控的数据结构
    /// </summary>
    [ProtoContract]
    public class TerminalMonitorData
    {
        /// <summary>
        /// 设备ID
        /// </summary>
        [JsonProperty("interactiveId")]
        [ProtoMember(1)]
        public string TerminalInteractiveId { get; set; }

        /// <summary>
        /// PC 桌面/ 电子白板
        /// </summary>
        [JsonProperty("monitorType")]
        [ProtoMember(2)]
        public TerminalMonitorType TerminalMonitorType { get; set; }

        /// <summary>
        /// Jpeg data or Protocol Json
        /// </summary>
        [JsonProperty("screenJpegData")]
        [ProtoMember(3)]
        public byte[] ScreenJpegData { get; set; }

        /// <summary>
        /// 页码ID
        /// </summary>
        [JsonProperty("penPageAddress")]
        [ProtoMember(4)]
        public string PenPageAddress { get; set; }
    }

    /// <summary>
    /// 教师端“发送屏幕”功能，发送电子白板的协议数据（高清JPEG格式图像数据）
    /// </summary>
    [ProtoContract]
    public class TerminalShowerScreenData
    {
        /// <summary>
        /// Shower ID
        /// </summary>
        [JsonProperty("showerInteractiveId")]
        [ProtoMember(1)]
        public string TerminalShowerInteractiveId { get; set; }

        /// <summary>
        /// 数据协议标识
        /// </summary>
        [JsonProperty("dataProtocol")]
        [ProtoMember(2)]
        public ushort DataProtocol { get; set; }

        /// <summary>
        /// IMAGE_JPEG_HUGE(ShowScreenDataProtocol) or Json.VertClass.Students.ClassIconLine.(bool IsClosed)
        /// </summary>
        [JsonProperty("dataContent")]
        [ProtoMember(3)]
        public byte[] DataContent { get; set; }

        /// <summary>
        /// 页码ID
        /// </summary>
        [JsonProperty("penPageAddress")]
        [ProtoMember(4)]
        public string PenPageAddress { get; set; }
    }

    /// <summary>
    /// 学生答题卡界面反馈的数据结构（包含随堂练习和随堂提问回答）
    /// </summary>
    [ProtoContract]
    public class TerminalVoteParamsData
    {
        /// <summary>
        /// 学生Id
        /// </summary>
        [JsonProperty("studentId")]
        [ProtoMember(1)]
        public string TerminalInteractiveId { get; set; }

        /// <summary>
        /// 答案
        /// </summary>
        [JsonProperty("answer")]
        [ProtoMember(2)]
        public string VoteResult { get; set; }
    }

    /// <summary>
    /// Holds a student's written answer. Per the field comments, a photo answer fills
    /// WritingJpegData, and a whiteboard answer fills HandwritingData along with its width and
    /// height. The ProtoMember numbers and JSON names, including "handwritingWdith", are what the
    /// other side decodes, so changing either breaks the exchange; renaming only the C# properties
    /// does not.
    /// </summary>
    [ProtoContract]
    public class TerminalWritingData
    {
        /// <summary>
        /// 学生Id
        /// </summary>
        [JsonProperty("studentId")]
        [ProtoMember(1)]
        public string TerminalInteractiveId { get; set; }

        /// <summary>
        /// 学生如果是电子白班的方式，那么电子白板的类型
        /// </summary>
        [JsonProperty("studentTerminalType")]
        [ProtoMember(2)]
        public StudentTerminalType TerminalType { get; set; }

        /// <summary>
        /// 学生通过拍照的方式回答，那么就是拍照后的图像
        /// </summary>
        [JsonProperty("writingJpegData")]
        [ProtoMember(3)]
        public byte[] WritingJpegData { get; set; }

        /// <summary>
        /// 学生通过电子白板的方式回答，那么就是白板数据
        /// </summary>
        [JsonProperty("handwritingData")]
        [ProtoMember(4)]
        public byte[] HandwritingData { get; set; }

        /// <summary>
        /// 学生通过电子白板的方式回答，那么就是白班宽度
        /// </summary>
        [JsonProperty("handwritingWdith")]
        [ProtoMember(5)]
        public int HandwritingWdith { get; set; }

        /// <summary>
        /// 学生通过电子白板的方式回答，那么就是白班高度
        /// </summary>
        [JsonProperty("handwritingHeight")]
        [ProtoMember(6)]
        public int HandwritingHeight { get; set; }

        /// <summary>
        /// 订阅ClassID
        /// </summary>
        [JsonProperty("writingSubscribeUrl")]
        [ProtoMember(7)]
        public string WritingSubscribeUrl { get; set; }

        /// <summary>
        /// 页码ID
        /// </summary>
        [JsonProperty("penPageAddress")]
        [ProtoMember(8)]
        public string PenPageAddress { get; set; }
    }
}
