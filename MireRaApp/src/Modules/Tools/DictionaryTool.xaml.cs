/*
 * Draggable, closable window for the English dictionary tool; pressing the left button anywhere on
 * it starts a drag, and DragMove needs that button held, which this handler guarantees.
 */
using System.Windows;
using System.Windows.Input;
using MireRa.Controls;

namespace MireRa.Modules.Tools
{
    /// <summary>
    /// 英语词典小工具窗口（由 ToolWinowManage.OpenEnglistDict 打开），可拖动、关闭。
    /// </summary>
    public partial class DictionaryTool : TWindow
    {
        public DictionaryTool()
        {
            InitializeComponent();
        }

        private void DictionaryTool_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
