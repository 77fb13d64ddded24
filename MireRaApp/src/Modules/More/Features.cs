/*
 * Feature names that the demonstrate window passes, with an on or off flag, to MoreMenu.Request.
 */
namespace MireRa.Modules.More
{
    /// <summary>
    /// “更多”菜单的功能，经 MoreMenu.Request 打开或关闭
    /// </summary>
    public enum Features
    {
        StudentRollcall,
        FileTransfer,
        StudentMonitor,
        StudentDemonstrate,
        ShareScreen,
        BarrageReviews,
        ScreenBroadcast,
        StudentLockScreen,
        StudentShutdown
    }
}
