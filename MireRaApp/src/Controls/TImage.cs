using System.Windows.Controls;

namespace MireRa.Controls
{
    /// <summary>
    /// 图片（本程序各窗口共用的基础控件）
    /// </summary>
    public class TImage : Image
    {
    }
}
