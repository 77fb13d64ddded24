/*
 * Explicit values start at 1, so default(QueryType), which is 0, matches no member.
 */
namespace MireRa.CommonUtils.Authorization
{
    public enum QueryType
    {
        Hd = 1,
        Bd = 2,
        Cpu = 3,
        Bios=4
    }
}
