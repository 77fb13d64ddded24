/*
 * Plain data holders that describe a PowerPoint or WPS presentation (name, window handle, WPS
 * flags), plus KeyHook, which sends synthetic keystrokes through the User32 keybd_event call to
 * page through a show or start one.
 */
namespace MireRa.CommonUtils
{
    using System.Windows;

    public class PPTApplication
    {
        #region private field
        private string _name; //ppt的名称
        private bool isWps;// wps PPT 
        private bool isWpsShow;// 当前正在播放的WPS PPT;
        private int _hwnd;
        private bool _isoffice2007;
        #endregion


        public string Name { get => _name; set => _name = value; } //ppt的名称

        public bool IsWps { get => isWps; set => isWps = value; } //是 否是wps

        public bool IsWpsShow { get => isWpsShow; set => isWpsShow = value; } //是否是wpsshow

        public int Hwnd { get => _hwnd; set => _hwnd = value; }
        public bool Isoffice2007 { get => _isoffice2007; set => _isoffice2007 = value; }
    }
    /// <summary>
    /// pPT连接信息
    /// </summary>
    public class PPTInfoo
    {
        /// <summary>
        /// 构造
        /// </summary>
        public PPTInfoo()
        {
        }
        /// <summary>
        /// 是否插入
        /// </summary>
        public bool IsShow { get; set; }

        /// <summary>
        /// PPT的窗体句柄
        /// </summary>
        public int Hwnd { get; set; }

        /// <summary>
        /// PPT的名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 是否是wps
        /// </summary>
        public bool IsWps { get; set; }
    }
    /// <summary>
    /// The keystrokes are not aimed at any particular window; they go to whichever window has input
    /// focus, so the show window has to be in front before these calls.
    /// </summary>
    internal static class KeyHook
    {
        /// <summary>
        /// Each key is sent as a pair of calls for the same key code, first with flag 0 and then
        /// with flag 2.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public extern static void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

        /// <summary>
        /// 向上翻页
        /// </summary>
        public static void Up()//处理常规PPT,向上翻页
        {
            keybd_event(0x21, 0, 0, 0);  //模拟按键PgUp
            keybd_event(0x21, 0, 2, 0);
        }
        /// <summary>
        /// 向下翻页
        /// </summary>
        public static void Next()//向下翻页
        {
            keybd_event(0x22, 0, 0, 0);
            keybd_event(0x22, 0, 2, 0);
        }

        /// <summary>
        /// 演示
        /// </summary>
        public static void Show()
        {
            // The 0x74 pair is sent between the two 0x10 calls, so the 0x10 key stays down while
            // 0x74 goes down and up.
            keybd_event(0x10, 0, 0, 0);
            keybd_event(0x74, 0, 0, 0);
            keybd_event(0x74, 0, 2, 0);
            keybd_event(0x10, 0, 2, 0);
        }
    }
}
