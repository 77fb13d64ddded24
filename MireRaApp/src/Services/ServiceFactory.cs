namespace MireRa.Services
{
    /// <summary>
    /// The program's service agents, created on first use and shared (partial: each agent's owner
    /// adds its own).
    /// </summary>
    public static partial class ServiceFactory
    {
        private static IEdgeServAgent edgeServService;

        /// <summary>
        /// Looks up the school's edge servers.
        /// </summary>
        public static IEdgeServAgent EdgeServService
        {
            get { return edgeServService ?? (edgeServService = new EdgeServAgent()); }
        }
    }
}
