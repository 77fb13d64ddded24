/*
 * Declares an empty public class in the edge service namespace.
 */
namespace MireRa.EdgeServ
{
    public class Common
    {
    }

}
