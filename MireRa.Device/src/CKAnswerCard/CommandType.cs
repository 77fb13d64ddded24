using System;

namespace MireRa.Device.CKAnswerCard
{
    /// <summary>
    /// 命令头
    /// </summary>
    public enum CommandHeader : byte
    {
        /// <summary>
        /// 接收器
        /// </summary>
        Receiver = 0x5C,
        /// <summary>
        /// 答题器
        /// </summary>
        AnswerCard = 0x5A
    }
    /// <summary>
    /// 命令尾
    /// </summary>
    public enum CommandTail : byte
    {
        /// <summary>
        /// 固定尾
        /// </summary>
        EndFlag = 0xCA
    }
    /// <summary>
    /// 答题器命令类型
    /// </summary>
    public enum AnswerCardCommandType : byte
    {
        /// <summary>
        /// 配对命令返回
        /// </summary>
        MatchingResultNotify = 0x09,
        /// <summary>
        /// 单选
        /// </summary>
        SingleAnswer = 0x10,
        /// <summary>
        /// 多选
        /// </summary>
        MultiAnswer = 0x11,
        /// <summary>
        /// 互动投票
        /// </summary>
        InterVote = 0x12,
        /// <summary>
        /// 分组评分
        /// </summary>
        GroupScore = 0x13,
        /// <summary>
        /// 开关机
        /// </summary>
        PowerOnOff = 0x14,
        /// <summary>
        /// 清除状态
        /// </summary>
        ClearStatus = 0x17,
        /// <summary>
        /// 配对命令
        /// </summary>
        MakePair = 0x18,
        /// <summary>
        /// 设置学生编号
        /// </summary>
        SetStudentNumber = 0x19
    }
    /// <summary>
    /// 接收器命令类型
    /// </summary>
    public enum ReceiverCommandType : byte
    {
        /// <summary>
        /// 发射开始
        /// </summary>
        TransmitStart = 0x10,
        /// <summary>
        /// 发射答题器数据
        /// </summary>
        TransmitAnswerCardData = 0x11,
        /// <summary>
        /// 发射停止
        /// </summary>
        TransmitStop = 0x12,
        /// <summary>
        /// 重发开始
        /// </summary>
        ReTransmitStart = 0x13,
        /// <summary>
        /// 增加点名白名单
        /// </summary>
        AddWhiteList = 0x20,
        /// <summary>
        /// 移除点名白名单
        /// </summary>
        RemoveWhiteList = 0x21,
        /// <summary>
        /// 初始化白名单
        /// </summary>
        InitWhiteList = 0x22,
        /// <summary>
        /// 开启白名单
        /// </summary>
        OpenWhiteList = 0x23,
        /// <summary>
        /// 关闭白名单
        /// </summary>
        CloseWhiteList = 0x24,
        /// <summary>
        /// 启动考勤
        /// </summary>
        AttendanceStart = 0x25,
        /// <summary>
        /// 考勤结果上报
        /// </summary>
        AttendanceResultNotify = 0x26,
        /// <summary>
        /// 停止考勤
        /// </summary>
        AttendanceStop = 0x27,
        /// <summary>
        /// 启动匹配
        /// </summary>
        MatchingStart = 0x28,
        /// <summary>
        /// 匹配结果上报
        /// </summary>
        MatchingResultReport = 0x29,
        /// <summary>
        /// 停止匹配
        /// </summary>
        MatchingStop = 0x2A,
        /// <summary>
        /// 获取白名单列表
        /// </summary>
        GetWhiteList = 0x2B,
        /// <summary>
        /// 获取设备信息
        /// </summary>
        GetDeviceInfo = 0x2C,
        /// <summary>
        /// 心跳帧
        /// </summary>
        AnswercardHeartbeatNotify = 0x2D,
        /// <summary>
        /// 获取接收器UID
        /// </summary>
        GetReceiverUid = 0x2E,
        /// <summary>
        /// 数据故障
        /// </summary>
        GetDataFault = 0x30,
        /// <summary>
        /// 回应成功
        /// </summary>
        GetDataSuccess = 0x31,
        /// <summary>
        /// 答题器开关机
        /// </summary>
        AnswerOnOff = 0x40,
        /// <summary>
        /// 启动配对
        /// </summary>
        MatchingReceiverAndAnswerCard = 0x41,
        /// <summary>
        /// 配对结果上报
        /// </summary>
        MatchingReceiverAndAnswerCardResultNotify = 0x42
    }
    /// <summary>
    /// 问题类型
    /// </summary>
    public enum AnswerQuestionType
    {
        /// <summary>
        /// 单选
        /// </summary>
        SingleChoice = 0x01,
        /// <summary>
        /// 多选
        /// </summary>
        MultiChoice = 0x02,
        /// <summary>
        /// 判断
        /// </summary>
        Judgment = 0x03,
        /// <summary>
        /// 单选（同 SingleChoice）
        /// </summary>
        SingleSelection = SingleChoice,
        /// <summary>
        /// 判断（同 Judgment）
        /// </summary>
        Judge = Judgment
    }
    /// <summary>
    /// 回答选项
    /// </summary>
    [Flags]
    public enum AnswerChoiceItem
    {
        /// <summary>
        /// A
        /// </summary>
        A = 0x01,
        /// <summary>
        /// B
        /// </summary>
        B = 0x02,
        /// <summary>
        /// C
        /// </summary>
        C = 0x04,
        /// <summary>
        /// D
        /// </summary>
        D = 0x08,
        /// <summary>
        /// E
        /// </summary>
        E = 0x10,
        /// <summary>
        /// F
        /// </summary>
        F = 0x20,
        /// <summary>
        /// H
        /// </summary>
        H = 0x40,
        /// <summary>
        /// I
        /// </summary>
        I = 0x80,
        /// <summary>
        /// 第1、2项（判断题：正确、错误）
        /// </summary>
        Item1 = 0x01,
        Item2 = 0x02,
        /// <summary>
        /// 全部选项
        /// </summary>
        AllChoice = 0xFF
    }
    /// <summary>
    /// 判断题回答选项
    /// </summary>
    public enum AnswerJudgmentItem
    {
        /// <summary>
        /// 正确
        /// </summary>
        True = 0x01,
        /// <summary>
        /// 错误
        /// </summary>
        False = 0x02
    }
}
