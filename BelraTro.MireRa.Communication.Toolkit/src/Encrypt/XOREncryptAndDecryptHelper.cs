/*
 * Inverts every bit of each byte by XOR with 0xff, so Encrypt and Decrypt perform the same
 * operation and each undoes the other. Both return a new array of equal length, or null for null
 * or empty input.
 */
namespace BelraTro.MireRa.Communication.Toolkit.Encrypt
{
    public static class XOREncryptAndDecryptHelper
    {
        public static byte[] Encrypt(byte[] plainData)
        {
            if( (plainData == null) || ( plainData.Length ==0))
            {
                return null;
            }
            byte[] cipherData = new byte[plainData.Length];
            for (int i = 0; i < plainData.Length; i++)
            {
                // For example, 0x0F becomes 0xF0.
                cipherData[i] = (byte)(plainData[i] ^ 0xff);
            }
            return cipherData;
        }

        public static byte[] Decrypt(byte[] cipherData)
        {
            if( (cipherData == null) || ( cipherData.Length == 0))
            {
                return null;
            }
            byte[] plainData = new byte[cipherData.Length];
            for (int i = 0; i < cipherData.Length; i++)
            {
                plainData[i] = (byte)(cipherData[i] ^ 0xff);
            }
            return plainData;
        }

    }
}
