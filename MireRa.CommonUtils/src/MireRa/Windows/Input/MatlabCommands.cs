#nullable disable

namespace MireRa.Windows.Input
{
    using System.Windows.Input;

    /// <summary>
    /// Matlab 绘图的命令。
    /// </summary>
    public static class MatlabCommands
    {

        /// <summary>
        /// 获取用于绘制 Matlab 图表的命令。
        /// </summary>
        public static RoutedUICommand Draw { get; }

        /// <summary>
        /// 获取用于移除 Matlab 图表的命令。
        /// </summary>
        public static RoutedUICommand Remove { get; }

        /// <summary>
        /// The text is the display label; the second argument is the command name.
        /// </summary>
        static MatlabCommands()
        {
            Draw = new RoutedUICommand("绘制", "Draw", typeof(MatlabCommands));
            Remove = new RoutedUICommand("移除", "Remove", typeof(MatlabCommands));
        }

    }

}
