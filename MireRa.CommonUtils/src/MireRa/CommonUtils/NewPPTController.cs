/*
 * Declares an empty public class with no members or behaviour.
 */
namespace MireRa.CommonUtils
{
    public class NewPPTController
    {
    }
}
