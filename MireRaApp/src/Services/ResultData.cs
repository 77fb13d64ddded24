/*
 * Two wrappers for answer data. Their lowercase property names, list and pageInfo, match the keys
 * of the answer shape, and each constructor fills them in one call.
 */
namespace MireRa.Services
{
    /// <summary>
    /// 应答数据 {"list": ...}
    /// </summary>
    public class ListResult<T>
    {
        public ListResult(T list)
        {
            this.list = list;
        }

        public T list { get; set; }
    }

    /// <summary>
    /// 应答数据 {"list": ..., "pageInfo": ...}
    /// </summary>
    public class PagedListResult<T1, T2>
    {
        public PagedListResult(T1 list, T2 pageInfo)
        {
            this.list = list;
            this.pageInfo = pageInfo;
        }

        public T1 list { get; set; }

        public T2 pageInfo { get; set; }
    }
}
