/*
 * Supplies one fixed 8-byte key and one 8-byte IV, shared across the process through getter-only
 * static properties.
 */
namespace BelraTro.MireRa.Communication.Data.Security
{
    /// <summary>
    /// 网络数据的密钥和VI
    /// </summary>
    public static class NetworkEncryptParameter
    {
        /// <summary>
        /// 密钥
        /// </summary>
        private static byte[] interactiveClassDesEncryptKey = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// IV
        /// </summary>
        private static byte[] interactiveClassDesEncryptIV = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// 互动系统密钥
        /// </summary>
        public static byte[] InteractiveClassDesEncryptKey
        {
            get
            {
                // Returns the stored array itself, not a copy, so a caller that writes into it
                // changes the key every later caller gets.
                return interactiveClassDesEncryptKey;
            }
        }

        /// <summary>
        /// 互动系统的VI
        /// </summary>
        public static byte[] InteractiveClassDesEncryptIV
        {
            get
            {
                // The IV array is handed out by reference in the same way as the key.
                return interactiveClassDesEncryptIV;
            }
        }
    }
}
