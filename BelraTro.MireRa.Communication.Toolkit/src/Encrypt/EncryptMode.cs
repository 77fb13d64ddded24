/*
 * Numeric codes for four encryption schemes, counted from 1.
 */
namespace BelraTro.MireRa.Communication.Toolkit.Encrypt
{
    /// <summary>
    /// 加密方式
    /// </summary>
    public enum EncryptMode
    {
        XOR = 1,

        DES = 2,

        RSA = 3,

        EnXOR = 4
    }
}
