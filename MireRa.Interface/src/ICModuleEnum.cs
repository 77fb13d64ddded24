namespace MireRa.Interface
{
    public enum ICModuleEnum
    {
        启动,

        登录,

        声纹识别,

        扫码,

        班级管理,

        画笔,

        橡皮,

        计时器,

        高拍仪,

        随机挑人,

        屏幕截图,

        小组评分,

        聚光灯,

        形状,

        切换背景,

        录课,

        网络资源,

        本地资源,

        发送作业,

        讲评作业,

        发送板书,

        作品观摩,

        学生抢答,

        学生答题,

        随堂检测,

        文件传输,

        学生演示,

        弹幕评论,

        屏幕广播,

        学生锁屏,

        学生关机,

        导入EDUX,

        导入PPT,

        PPT控制,

        桌面截屏,

        智能笔,

        答题器,

        移动讲台,

        移动讲台上传照片,

        移动讲台上传视频,

        更多点名,

        /// <summary>
        /// Explicit value 45 breaks the implicit numbering; members after it continue from 46, so
        /// inserting entries above shifts earlier values.
        /// </summary>
        分组挑人=45,

        光荣榜,

        // Names used by the program's callers (another version of this list): the same features under their other names.
        Login = 登录,

        VPR_LOGIN = 声纹识别,

        Minimize_Show = 启动,

        Record = 录课,

        Tool_Clock = 计时器,

        Tool_Score = 小组评分,

        Tool_SelectStudent = 随机挑人,

        Tool_SpotLight = 聚光灯,

        Tool_GroupSelect = 分组挑人,

        StudentRollcall = 更多点名,

        FileTransfer = 文件传输,

        BarrageReviews = 弹幕评论,

        ScreenBoardCast = 屏幕广播,

        StudentLockScreen = 学生锁屏,

        StudentShutdown = 学生关机,

        MobilePlatform = 移动讲台,

        DrawShapeModule = 形状,

        // The resource page's "open file" (a local courseware file).
        详细页面_打开文件 = 本地资源,

        // No counterpart in the list above: the values after 光荣榜.
        StuInviligation = 光荣榜 + 1,

        RescanningAnswerCard,
    }
}
