using System.Windows.Controls;

namespace MireRa.Controls
{
    /// <summary>
    /// 下拉框（本程序各窗口共用的基础控件）
    /// </summary>
    public class TComboBox : ComboBox
    {
    }
}
