using System;

namespace MireRa.Modules.Authorization
{
    /// <summary>
    /// Licence details. StartTime, CurrentTime and CreateTime are plain Int64 values whose unit and
    /// epoch are set by whoever fills the model.
    /// </summary>
    public class AuthModel
    {
        /// <summary>
        /// 授权码
        /// </summary>
        public string LicenceCode { get; set; }

        /// <summary>
        /// 最大授权客户端数
        /// </summary>
        public int MaxClientCount { get; set; }

        /// <summary>
        /// 授权开始时间
        /// </summary>
        public Int64 StartTime { get; set; }

        /// <summary>
        /// 有效截止日期，当前时间大于等于该时间，授权失效
        /// </summary>
        public Int64 CurrentTime { get; set; }

        /// <summary>
        /// 在有效期内的可用授权数
        /// </summary>
        public int CanUseCount { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public Int64 CreateTime { get; set; }

        /// <summary>
        /// CPU特征码
        /// </summary>
        public string CPUInfo { get; set; }

        /// <summary>
        /// MAC特征码
        /// </summary>
        public string MacInfo { get; set; }

        /// <summary>
        /// 磁盘特征码
        /// </summary>
        public string DiskInfo { get; set; }

    }
}
