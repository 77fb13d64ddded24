/*
 * DELETE is declared first, so it is the zero default of Operation.
 */
namespace MireRa.CommonUtils
{
    public enum Operation
    {
        DELETE,
        INSERT,
        EQUAL
    }
}
