/*
 * Declares the server answer shape, the edge-server lookup, and two enums whose numbers go to the
 * server.
 */
namespace MireRa.Services
{
    /// <summary>
    /// 服务器应答：Result="000000" 时成功，Data 为应答数据
    /// </summary>
    public interface IRequestResult<out T>
    {
        bool Success { get; }

        string Result { get; }

        string Description { get; }

        T Data { get; }
    }

    /// <summary>
    /// 边缘服务器访问
    /// </summary>
    public interface IEdgeServAgent
    {
        System.Collections.Generic.IEnumerable<MireRa.Model.EdgeServ.ServerInfoModel> GetServerInfo(EdgeServListQuery query);
    }

    /// <summary>
    /// 共享类型（按数值发给服务器）
    /// </summary>
    public enum ShareType
    {
        /// <summary>
        /// Explicit values keep the numbers sent to the server fixed if members are reordered.
        /// </summary>
        MyResource = 0,
        Share = 1
    }

    /// <summary>
    /// 共享范围（按数值发给服务器）
    /// </summary>
    public enum ShareRegionStyle
    {
        AllPerson = 0,
        School = 1,
        Region = 2
    }
}
