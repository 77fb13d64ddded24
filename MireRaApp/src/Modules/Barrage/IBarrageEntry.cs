namespace MireRa.Modules.Barrage
{
    /// <summary>
    /// 弹幕记录列表中的一项：学生弹幕或时间标记
    /// </summary>
    public interface IBarrageEntry
    {
        /// <summary>
        /// 是否为学生发的弹幕
        /// </summary>
        bool IsStuMsg { get; set; }
    }
}
