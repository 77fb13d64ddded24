namespace MireRa.RemoteControl.Mark
{
    /// <summary>
    /// 标注窗口的操作状态（移动讲台以数值发来）
    /// </summary>
    public enum BoardState
    {
        /// <summary>
        /// 放大缩小模式
        /// </summary>
        None = 0,
        /// <summary>
        /// 画笔
        /// </summary>
        Pen = 1,
        /// <summary>
        /// 激光笔
        /// </summary>
        Laser = 2,
        /// <summary>
        /// 聚光灯
        /// </summary>
        Spotlight = 3
    }

    /// <summary>
    /// 标注撤销方式（移动讲台以数值发来）
    /// </summary>
    public enum BoardUndoMode
    {
        /// <summary>
        /// 撤销一笔
        /// </summary>
        One = 0,
        /// <summary>
        /// 全部清除
        /// </summary>
        All = 1
    }
}
