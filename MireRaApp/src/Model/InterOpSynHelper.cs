/*
 * A shared static lock; board operations synchronize only when all of them lock this same
 * instance.
 */
namespace MireRa.Model
{
    /// <summary>
    /// 画板操作的同步锁（读取画板内容时持有）
    /// </summary>
    public static class InterOpSynHelper
    {
        public static readonly object BoardOpSynLock = new object();
    }
}
