/*
 * Encrypts and decrypts byte arrays with an RSA key pair held in a named key container of the
 * Windows crypto service provider. Each call opens the container by name, and a key is created and
 * persisted there if it has none. Encrypt and Decrypt therefore pair up only when given the same
 * container name. Null or empty input returns null.
 */
using System.Security.Cryptography;

namespace BelraTro.MireRa.Communication.Toolkit.Encrypt
{
    public static class RSAEncryptAndDecryptHelper
    {
        /// <summary>
        /// 不建议进行默认密钥的存储（这里也是测试使用）
        /// </summary>
        public static string DefaultKeyContainerName
        {
            get
            {
                return "defaultKeyContainerName";
            }
        }

        public static byte[] Encrypt(byte[] plainData, string keyContainerName)
        {
            byte[] result = null;
            if ((plainData != null) && (plainData.Length != 0))
            {
                CspParameters cspParameter = new CspParameters();
                cspParameter.KeyContainerName = keyContainerName;
                using (RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(cspParameter))
                {
                    // false selects PKCS#1 v1.5 padding instead of OAEP, and Decrypt must use the
                    // same. The plain data length is limited by the key size.
                    result = rsaProvider.Encrypt(plainData, false);
                }
            }
            return result;
        }

        public static byte[] Decrypt(byte[] cipherData, string keyContainerName)
        {
            byte[] result = null;
            if ((cipherData != null) && (cipherData.Length != 0))
            {
                CspParameters cspParameter = new CspParameters();
                cspParameter.KeyContainerName = keyContainerName;
                using (RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(cspParameter))
                {
                    result = rsaProvider.Decrypt(cipherData, false);
                }
            }            
            return result;
        }
    }
}
