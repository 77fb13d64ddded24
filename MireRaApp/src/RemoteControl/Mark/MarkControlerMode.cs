namespace MireRa.RemoteControl.Mark
{
    /// <summary>
    /// 标注控制模式（以数值发给移动讲台）
    /// </summary>
    public enum MarkControlerMode
    {
        None = 0,
        /// <summary>
        /// 板书标注
        /// </summary>
        Board = 1,
        /// <summary>
        /// PPT标注
        /// </summary>
        PPT = 2,
        /// <summary>
        /// 激光笔
        /// </summary>
        Laser = 3,
        /// <summary>
        /// 聚光灯
        /// </summary>
        Spotlight = 4
    }
}
