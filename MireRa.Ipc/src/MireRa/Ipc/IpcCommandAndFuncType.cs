using System;

namespace MireRa.Ipc
{
    /// <summary>
    /// Ipc命令集合
    /// </summary>
    public enum IpcCommand
    {
        无 = 0,
        集成服务_服务端 = 401,
        集成服务_客户端 = 402,

        /// <summary>
        /// 行为统计
        /// </summary>
        集成服务_行为统计 = 403,

        外部集成_服务端 = 3,
        外部集成_客户端 = 4,



        /// <summary>
        /// 插入图片到白板(无弹出窗口)
        /// </summary>
        高拍仪_插入图片到白板 = 101,
        /// <summary>
        /// 激活（仅激活窗体）
        /// </summary>
        高拍仪_激活 = 102,

        高拍仪_隐藏=103,
        高拍仪_关闭=104,
        高拍仪_行为统计 = 105,
        高拍仪_关闭通知 = 106,

        随写板 = 200,
        /// <summary>
        /// 随写板显示（投屏+笔迹）
        /// </summary>
        打开随写板 = 201,
        /// <summary>
        /// 功能面板上层：1,展开；0：合上
        /// 参数：1 合上  2 最小化
        /// </summary>
        收起随写板 = 202,
        随写板_行为统计 = 203,
        // 00 或者 byte.empty 用于截图   非空或 01 用于置顶
        随写板_通知截图 = 204,

        隐藏玻璃板 = 205,

        玻璃板_清除笔迹 = 206,
        打开玻璃板 = 207, 

        移动热点_打开 = 300,
        移动热点_关闭 = 301,
        移动热点_反馈 = 302,
        移动热点_失败 = 303,

        浏览器_发送 = 500,
        浏览器_开始练习 = 501,
        浏览器_结束练习 = 502,
        浏览器_显示窗体 = 503,
        浏览器_关闭窗体 = 504,
        浏览器_恢复发送 = 505,
        浏览器_隐藏窗体 = 506,
        浏览器_保存至白板=507,
        浏览器_显示光标=508,

        AddStroke = 600, 

        智慧笔_停止 = 700,
        智慧笔_生成图形 = 701,
        智慧笔_生成文字 = 702,
        智慧笔_结果回调 = 703,

        


        AI课堂_上课 = 900,
        AI课堂_下课 = 901,
        AI课堂_心跳 = 902,
        AI课堂_命令 = 903,
        AI课堂_获取学生 = 904,
        AI课堂_学生回调 = 905,
        AI课堂_举手 = 906,
        AI课堂_重新上课 = 907,
    }
    /// <summary>
    /// The values are single bits of a long, so features combine with bitwise OR. New members must
    /// take unused powers of two; the highest used so far is 2^51.
    /// </summary>
    [Flags]
    public enum IpcFuncType : long
    {
        /// <summary>
        /// 无
        /// </summary>
        无 = 0,
        /// <summary>
        /// 开启
        /// </summary>
        开启 = 1,
        /// <summary>
        /// 退出
        /// </summary>
        退出 = 2,
        /// <summary>
        /// 新建白板
        /// </summary>
        新建白板 = 4,
        /// <summary>
        /// 白板保存
        /// </summary>
        白板保存 = 8,
        /// <summary>
        /// 上一页
        /// </summary>
        上一页 = 16,
        /// <summary>
        /// 下一页
        /// </summary>
        下一页 = 32,
        /// <summary>
        /// 鼠标
        /// </summary>
        鼠标 = 64,
        /// <summary>
        /// 铅笔
        /// </summary>
        铅笔 = 128,
        /// <summary>
        /// 荧光笔
        /// </summary>
        荧光笔 = 256,
        /// <summary>
        /// 排刷笔
        /// </summary>
        排刷笔 = 512,
        /// <summary>
        /// 毛笔
        /// </summary>
        毛笔 = 1024,
        /// <summary>
        /// 镭射笔
        /// </summary>
        镭射笔 = 2048,
        /// <summary>
        /// 纹理笔
        /// </summary>
        纹理笔 = 4096,
        /// <summary>
        /// 印章笔
        /// </summary>
        印章笔 = 8192,
        /// <summary>
        /// 擦笔迹
        /// </summary>
        擦笔迹 = 16384,
        /// <summary>
        /// 擦对象
        /// </summary>
        擦对象 = 32768,
        /// <summary>
        /// 圈选擦除
        /// </summary>
        圈选擦除 = 65536,
        /// <summary>
        /// 全部擦除
        /// </summary>
        全部擦除 = 131072,
        /// <summary>
        /// 撤销
        /// </summary>
        撤销 = 262144,
        /// <summary>
        /// 恢复
        /// </summary>
        恢复 = 524288,
        /// <summary>
        /// 桌面
        /// </summary>
        桌面 = 1048576,
        /// <summary>
        /// 常用工具
        /// </summary>
        常用工具 = 2097152,
        /// <summary>
        /// 光荣榜
        /// </summary>
        光荣榜 = 4194304,
        /// <summary>
        /// 计时器
        /// </summary>
        计时器=8388608,
        /// <summary>
        /// 随机挑人
        /// </summary>
        随机挑人 = 16777216,
        /// <summary>
        /// 屏幕截图
        /// </summary>
        屏幕截图 = 33554432,
        /// <summary>
        /// 小组评分
        /// </summary>
        小组评分 = 67108864,
        /// <summary>
        /// 聚光灯
        /// </summary>
        聚光灯 = 134217728,
        /// <summary>
        /// 随写板
        /// </summary>
        随写板=268435456,
        /// <summary>
        /// 分组挑人
        /// </summary>
        分组挑人=536870912,
        /// <summary>
        /// 高拍仪
        /// </summary>
        高拍仪 = 1073741824,
        /// <summary>
        /// 自定义工具
        /// </summary>
        自定义工具=2147483648,
        /// <summary>
        /// 录课开启
        /// </summary>
        录课_开启 = 4294967296,
        /// <summary>
        /// 录课关闭
        /// </summary>
        录课_关闭 = 8589934592,
        /// <summary>
        /// 资源
        /// </summary>
        资源=17179869184,
        /// <summary>
        /// 发送板书
        /// </summary>
        发送板书 = 34359738368,
        /// <summary>
        /// 作品观摩
        /// </summary>
        作品观摩 = 68719476736,
        /// <summary>
        /// 抢答
        /// </summary>
        抢答 = 137438953472,
        /// <summary>
        /// 答题
        /// </summary>
        答题 = 274877906944,
        /// <summary>
        /// 检测
        /// </summary>
        检测 = 549755813888,
        /// <summary>
        /// 更多
        /// </summary>
        更多 = 1099511627776,

        /// <summary>
        /// 点名
        /// </summary>
        学生点名 = 2199023255552,
        /// <summary>
        /// 课堂投票
        /// </summary>
        课堂投票 = 4398046511104,
        /// <summary>
        /// 文件传输
        /// </summary>
        文件传输 = 8796093022208,
        /// <summary>
        /// 学生演示
        /// </summary>
        学生演示 = 17592186044416,
        /// <summary>
        /// 弹幕评论
        /// </summary>
        弹幕评论 = 35184372088832,
        /// <summary>
        /// 屏幕广播
        /// </summary>
        屏幕广播 = 70368744177664,
        /// <summary>
        /// 学生锁屏
        /// </summary>
        学生锁屏 = 140737488355328,
        /// <summary>
        /// 学生解锁
        /// </summary>
        学生解锁 = 281474976710656,
        /// <summary>
        /// 平板关机
        /// </summary>
        平板关机 = 562949953421312,

        /// <summary>
        /// 添加资源
        /// </summary>
        添加资源=1125899906842624,
        /// <summary>
        /// 添加全屏图片
        /// </summary>
        添加全屏图片 = 2251799813685248,
    }
}
