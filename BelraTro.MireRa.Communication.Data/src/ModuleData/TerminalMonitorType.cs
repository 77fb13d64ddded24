namespace BelraTro.MireRa.Communication.Data.ModuleData {
    
    
    /// <summary>
    /// 终端监视数据类型
    /// </summary>
    public enum TerminalMonitorType
    {
        /// <summary>
        /// 简略型
        /// </summary>
        AbstractType=1,
        /// <summary>
        /// 浏览型
        /// </summary>
        BrowseType,
        /// <summary>
        /// 详细型
        /// </summary>
        DetailType
    }

}
