/*
 * Appends seven filler bytes to the output of the byte-inverting XOR scheme, so cipher length
 * differs from plain length. Encrypt inverts through XOREncryptAndDecryptHelper, then adds the
 * trailer. Decrypt drops the last seven bytes, then inverts back, so both sides rely on
 * ConfusionNumberLength.
 */
using System;
using System.Text;

namespace BelraTro.MireRa.Communication.Toolkit.Encrypt
{
    /// <summary>
    /// 对传输数据包体的加解密进行支持
    /// 采用常规异或加密算法，并随机生成混淆数据混淆尾部数据
    /// </summary>
    public static class EnXOREncryptAndDecryptHelper
    {
        #region 常量
        const int ConfusionNumberLength = 7;
        #endregion

        public static byte[] Encrypt(byte[] plainData)
        {
            //优先进行异或加密
            if (plainData == null || plainData.Length == 0)
            {
                return null;
            }
            byte[] result = XOREncryptAndDecryptHelper.Encrypt(plainData);
            //生成混淆数据
            byte[] cipherData = new byte[result.Length + ConfusionNumberLength];
            Array.Copy(result, 0, cipherData, 0, result.Length);
            // A random int is shifted into the high half of a ulong and the first seven of its
            // eight bytes are appended. On little-endian machines the first four of these are
            // zero. A 5-byte input yields 12 bytes.
            Array.Copy(BitConverter.GetBytes(((ulong)new Random().Next()) << 32), 0, cipherData, result.Length, ConfusionNumberLength);
            return cipherData;
        }

        public static byte[] Decrypt(byte[] cipherData)
        {
            // Input no longer than the trailer returns null, since no data would remain.
            if (cipherData == null || cipherData.Length <= ConfusionNumberLength)
            {
                return null;
            }
            //抛弃混淆数据
            byte[] plainSourceData = new byte[cipherData.Length - ConfusionNumberLength];
            Array.Copy(cipherData, plainSourceData, cipherData.Length - ConfusionNumberLength);
            return XOREncryptAndDecryptHelper.Decrypt(plainSourceData);
        }
    }
}
