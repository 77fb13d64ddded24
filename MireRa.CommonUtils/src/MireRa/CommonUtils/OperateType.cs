/*
 * Init is declared last, so an unset OperateType reads as InnerBoard.
 */
namespace MireRa.CommonUtils
{
    /// <summary>
    /// 内白板是否处于编辑状态
    /// </summary>
    public enum OperateType
    {
        InnerBoard,
        GlassBoard,
        Init
    }
}
