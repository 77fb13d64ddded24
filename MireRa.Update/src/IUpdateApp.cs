namespace Update
{
    /// <summary>
    /// 注册到 UpdateService 的程序（主程序 App）：提供检查更新所需的用户、平台与地址
    /// </summary>
    public interface IUpdateApp
    {
        string UserId { get; }

        string PlatformCode { get; }

        UpdateCfg UpdateCfg { get; }
    }
}
