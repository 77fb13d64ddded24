/*
 * None is declared first, so an unset FileType reads as None.
 */
namespace MireRa.CommonUtils
{
    public enum FileType
    {
        None,
        Image,
        Video,
        Audio,
        Swf
    }
}
