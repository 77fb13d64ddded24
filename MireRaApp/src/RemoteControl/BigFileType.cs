/*
 * Large-file kinds, numbered explicitly so each value stays fixed.
 */
namespace MireRa.RemoteControl
{
    /// <summary>
    /// 大文件类型
    /// </summary>
    public enum BigFileType
    {
        None = 0,
        Video = 1,
        Picture = 2
    }
}
