namespace Update
{
    /// <summary>
    /// 更新地址配置（由主程序按 app.config 生成）
    /// </summary>
    public class UpdateCfg
    {
        /// <summary>
        /// 软件类型
        /// </summary>
        public string SoftType { get; set; }

        /// <summary>
        /// 检查新版本地址
        /// </summary>
        public string NewVersionUrl { get; set; }

        /// <summary>
        /// 获取新版本更新信息（更新包、文件列表）地址
        /// </summary>
        public string GetSoftUpdateInfoUrl { get; set; }

        /// <summary>
        /// 升级标识，随检查请求发给服务器
        /// </summary>
        public string UpgradeFlag { get; set; }

        /// <summary>
        /// 更新包下载地址
        /// </summary>
        public string UpgradeZipFileUrl { get; set; }
    }
}
