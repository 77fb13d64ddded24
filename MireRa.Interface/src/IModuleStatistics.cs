namespace MireRa.Interface
{
    /// <summary>
    /// 模块行为数据统计
    /// </summary>
    public interface IModuleStatistics
    {
        /// <summary>
        /// 模块行为调用
        /// </summary>
        void Behavior(ICModuleEnum moduleEnum);
    }
}
