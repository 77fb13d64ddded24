/*
 * Data contract for the reply that carries an update manifest: a result code, its description and
 * the UpdateConfig payload.
 */
using System.Runtime.Serialization;

namespace Update
{
    /// <summary>
    /// 更新配置模型
    /// </summary>
    [DataContract]
    public class UpdateConfigJson
    {
        [DataMember]
        public string result { get; set; }

        [DataMember]
        public string resultDesc { get; set; }

        [DataMember]
        public UpdateConfig data { get; set; }
    }
}
