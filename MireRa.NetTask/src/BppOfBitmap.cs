/*
 * Values equal their bit counts and reach the native Encode as plain ints.
 */
namespace MireRa.NetTask
{
    /// <summary>
    /// 位图每像素位数（传给编码器）
    /// </summary>
    public enum BppOfBitmap
    {
        Bpp24 = 24,

        Bpp32 = 32
    }
}
