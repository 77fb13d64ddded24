using System;

namespace TeacherAssistant.Modules.Authorization
{
    /// <summary>
    /// 授权模型
    /// </summary>
    [Serializable]
    public class KeyModel
    {
        /// <summary>
        /// 授权码
        /// </summary>
        public string LicenceCode { get; set; }
        /// <summary>
        /// 设备签名
        /// </summary>
        public string Sign { get; set; }
        /// <summary>
        /// 公钥
        /// </summary>
        public string PublicKey { get; set; }
        /// <summary>
        /// 授权码签名
        /// </summary>
        public string Encryption { get; set; }
    }
}
