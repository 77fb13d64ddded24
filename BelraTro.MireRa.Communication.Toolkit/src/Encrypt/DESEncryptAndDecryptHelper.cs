/*
 * Wraps DES symmetric encryption of byte arrays and supplies a lazily created default key. Encrypt
 * and Decrypt each build a fresh provider, set the caller's key and IV, and run one
 * TransformFinalBlock over the whole input. Data made by Encrypt is recovered only by Decrypt with
 * the same key and IV. The default key is shared static state: it is created on first read and
 * reused for the rest of the process.
 */
using System.Linq;
using System.Security.Cryptography;

namespace BelraTro.MireRa.Communication.Toolkit.Encrypt
{
    public static class DESEncryptAndDecryptHelper
    {
        /// <summary>
        /// Cached default key; it stays null until DefaultDESEncryptAndDecryptKey is first read.
        /// </summary>
        private static byte[] defaultDESEncryptAndDecryptKey; 

        public static byte[] DefaultDESEncryptAndDecryptKey
        {
            get
            {
                // The key is generated only once, from the random key a new DES instance starts
                // with. It lives only in this field, so data encrypted with it in one process run
                // cannot be decrypted with it in a later run.
                if (defaultDESEncryptAndDecryptKey == null || defaultDESEncryptAndDecryptKey.Length == 0)
                {
                    using (DESCryptoServiceProvider defaultProvider = ((DESCryptoServiceProvider)DES.Create()))
                    {
                        //获取默认密钥
                        defaultDESEncryptAndDecryptKey = (defaultProvider.Key).ToArray();
                    }
                }
                return defaultDESEncryptAndDecryptKey;
            }
        }


        public static byte[] Encrypt(byte[] plainData, byte[] encryptKey, byte[] ivData)
        {
            // Stays null for null or empty input, as in Decrypt.
            byte[] result = null;
            //输入数据验证
            if ((plainData != null) && (plainData.Length != 0))
            {
                using (DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider())
                {
                    //设定密钥，向量值
                    desProvider.Key = encryptKey;
                    // Key and IV must both be 8 bytes. With the provider's default CBC mode and
                    // PKCS7 padding, output is padded to whole 8-byte blocks, e.g. 10 plain bytes
                    // give 16 cipher bytes.
                    desProvider.IV = ivData;
                    //根据密钥生成加密器
                    using (ICryptoTransform cryptoTransform = desProvider.CreateEncryptor())
                    {
                        //执行运算
                        result = cryptoTransform.TransformFinalBlock(plainData, 0, plainData.Length);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// DES 解密
        /// </summary>
        public static byte[] Decrypt(byte[] cipherData, byte[] decryptKey, byte[] ivData)
        {
            byte[] result = null;
            //输入数据验证
            if ((cipherData != null) && (cipherData.Length != 0))
            {
                using (DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider())
                {
                    //设定密钥，向量值
                    desProvider.Key = decryptKey;
                    // Key and IV must match those given to Encrypt; the padding is then stripped,
                    // so 16 cipher bytes can come back as 10.
                    desProvider.IV = ivData;
                    //根据密钥生成解密器
                    using (ICryptoTransform cryptoTransform = desProvider.CreateDecryptor())
                    {
                        //执行运算
                        result = cryptoTransform.TransformFinalBlock(cipherData, 0, cipherData.Length);
                    }
                }
            }
            return result;
        }
    }
}
