using System;
using System.Collections.Generic;

namespace ELBEBEX.Device.Pen
{
    /// <summary>
    /// Button commands sent by the pen. None is the default value, 0. The Color_ members are named
    /// after hex RGB values, so Color_FFFFFF is white.
    /// </summary>
    public enum ECommandType
    {
        None,
        Start,//开始
        Pause,//暂停
        Save,//保存
        ZoomOut,//放大
        /// <summary>
        /// Note the pairing as written: ZoomOut is commented as enlarge and ZoomIn as shrink.
        /// </summary>
        ZoomIn,//缩小
        ActualSize,//画布100%

        Blue,//蓝色
        Black,//黑色
        Red,//红色
        Thin,//细线
        Middle,//中线
        Thick,//粗线

        ScreenBroadcast,//屏幕广播
        PagePush,//页面推送
        PublishHomework,//发布作业
        Archive,//归档


        /// <summary>
        /// These name exact colours, while Blue, Black and Red above name colours only.
        /// </summary>
        Color_E61E67,//粉
        Color_E71C19,//大红
        Color_F4BF21,//黄
        Color_6FBC57,//绿
        Color_22BDFF,//蓝
        Color_3368B1,//大蓝
        Color_2E3390,//紫
        Color_872589,//桃
        Color_FFFFFF,//白

        BeginTouch,//开始录课
        EndTouch,//暂停录课
        DoubleTouch,//保存录课
        LongTouch,//清空笔迹
        Full,//画布还原
        Pen1Color,//画笔颜色1
        Pen2Color,//画笔颜色2
        Pen3Color,//画笔颜色3
        Pen1Width,//画笔粗细1
        Pen2Width,//画笔粗细2
        Pen3Width,//画笔粗细3
        RealTimeVideo,//屏幕共享
        SelectAll,//推送白板给全体学生
        SelectDing,//布置作业
    }

    /// <summary>
    /// Raises PasswordRequired when the pen needs a password, and the caller answers through
    /// VerifyPassword. NewPenPoint and NewCommand carry the pen's strokes and button presses.
    /// </summary>
    public interface IPen
    {
        /// <summary>
        /// 当前状态是否是已连接上
        /// </summary>
        bool IsConnceted { get; }

        /// <summary>
        /// 当前配置列表
        /// </summary>
        List<PenConfig> ConfigList { get; }

        /// <summary>
        /// 可用笔ID列表
        /// </summary>
        List<string> PenIdList { get; }

        /// <summary>
        /// 当前选中的配置
        /// </summary>
        PenConfig CurrentConfig { get; }

        /// <summary>
        /// 需要密码，需要调用VerifyPassword方法来进行密码验证
        /// </summary>
        event Action PasswordRequired;

        /// <summary>
        /// 连接成功
        /// </summary>
        event Action Connected;

        /// <summary>
        /// 连接断开
        /// </summary>
        event Action Disconnected;

        /// <summary>
        /// 接收到新的点
        /// </summary>
        event Action<PenPointModel> NewPenPoint;

        /// <summary>
        /// 接收到指令
        /// </summary>
        event Action<ECommandType> NewCommand;

        /// <summary>
        /// 使用指定密码进行密码验证
        /// </summary>
        /// <param name="pwd">密码</param>
        /// <param name="resultFun">密码验证结果回调函数</param>
        void VerifyPassword(string pwd, Action<bool> resultFun);
    }
}
