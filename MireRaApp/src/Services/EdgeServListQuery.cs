namespace MireRa.Services
{
    /// <summary>
    /// 边缘服务器查询类。
    /// </summary>
    public class EdgeServListQuery
    {
        /// <summary>
        /// 附加用户区域信息的查询类。
        /// </summary>
        /// <param name="orgId">机构(组织)编码。</param>
        /// <param name="platformCode">平台代码标识。</param>
        /// <returns>一个查询服务器地址的实例。</returns>
        public static EdgeServListQuery CreateEdgeServListQuery(string orgId, string platformCode)
        {
            // The constructor is protected, so outside subclasses this factory is the only way to
            // build a query.
            return new EdgeServListQuery(orgId, platformCode);
        }

        /// <summary>
        /// 边缘服务器查询条件
        /// </summary>
        /// <param name="orgId">机构编码。</param>
        /// <param name="platformCode">平台代码标识。</param>
        protected EdgeServListQuery(string orgId, string platformCode)
        {
            PlatformCode = platformCode;
            OrgId = orgId;
        }


        /// <summary>
        /// Sent as "orgId" in the request body that EdgeServAgent.GetServerInfo builds.
        /// </summary>
        public string OrgId { get; protected set; }

        public string PlatformCode { get; protected set; }
    }
}
