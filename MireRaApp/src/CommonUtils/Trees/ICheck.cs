/*
 * Node data implementing this exposes one nullable check state to trees.
 */
namespace MireRa.CommonUtils.Trees
{
    /// <summary>
    /// 可勾选的树节点数据（三态）
    /// </summary>
    public interface ICheck
    {
        bool? IsChecked { get; set; }
    }
}
