/*
 * Data contracts for the reply to an update check: a result code and description, a new-version
 * flag and the details of the offered version, all carried as strings.
 */
using System.Runtime.Serialization;

namespace Update
{
    /// <summary>
    /// 检查更新的返回模型
    /// </summary>
    [DataContract]
    public class CheckNewJson
    {

        [DataMember]
        public string result { get; set; }

        [DataMember]
        public string resultDesc { get; set; }

        [DataMember]
        public string isNew { get; set; }

        [DataMember]
        public NewVersionJson data { get; set; }
    }
   
   /// <summary>
   /// Describes the offered version; flags such as forceUpdate and userUpdate are strings, not
   /// booleans, so they hold whatever text the reply carries.
   /// </summary>
   [DataContract]
   public  class NewVersionJson
    {
        [DataMember]
       public string id{get;set;}

        [DataMember]
       public string softName{get;set;}

        [DataMember]
       public string versionCode { get; set; }

        [DataMember]
       public string updateContent { get; set; }

        [DataMember]
        public string forceUpdate { get; set; }

        [DataMember]
        public string userUpdate { get; set; }

        [DataMember]
       public string fileUrl { get; set; }

        [DataMember]
       public string allUserUpgrade { get; set; }
       
    }
}
