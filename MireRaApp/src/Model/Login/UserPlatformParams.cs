namespace MireRa.Model.Login
{
    /// <summary>
    /// 平台参数
    /// </summary>
    public class UserPlatformParams
    {
        /// <summary>
        /// 平台编码
        /// </summary>
        public string platformCode { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public string updateTime { get; set; }

        /// <summary>
        /// 用户头像
        /// </summary>
        public string userlogodomain { get; set; }

        /// <summary>
        /// WorkspaceUrl
        /// </summary>
        public string workspaceUrl { get; set; }

        /// <summary>
        /// 平台资源标识
        /// </summary>
        public string platformResTag { get; set; }

        /// <summary>
        /// 任务清单Url
        /// </summary>
        public string taskListUrl { get; set; }

        /// <summary>
        /// ReceiveTaskUrl
        /// </summary>
        public string receiveTaskUrl { get; set; }

        /// <summary>
        /// 临时凭证
        /// </summary>
        public string tempTicket { get; set; }

        /// <summary>
        /// 平台Url
        /// </summary>
        public string esekUrl { get; set; }

        /// <summary>
        /// 备课cms类型
        /// </summary>
        public string cmsType { get; set; }

        /// <summary>
        /// cmsFTDomain
        /// </summary>
        public string cmsFtDomain { get; set; }

        /// <summary>
        /// cmsGatewayDomain
        /// </summary>
        public string cmsGatewayDomain { get; set; }

        /// <summary>
        /// cmsPortalDomain
        /// </summary>
        public string cmsPortalDomain { get; set; }


        /// <summary>
        /// 获取教材信息
        /// </summary>
        public string queryTextbooks { get; set; }

        /// <summary>
        /// 获取章节
        /// </summary>
        public string queryChapters { get; set; }

        /// <summary>
        /// 备课授课端 URL
        /// </summary>
        public string coursecenter_url_teacher { get; set; }
    }
}
