using System.Windows.Controls;

namespace MireRa.Controls
{
    /// <summary>
    /// 复选框（本程序各窗口共用的基础控件）
    /// </summary>
    public class TCheckBox : CheckBox
    {
    }
}
