using System.Windows.Controls.Primitives;

namespace MireRa.Controls
{
    /// <summary>
    /// 开关按钮（本程序各窗口共用的基础控件）
    /// </summary>
    public class TToggleButton : ToggleButton
    {
    }
}
