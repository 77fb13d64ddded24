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
    }
}
