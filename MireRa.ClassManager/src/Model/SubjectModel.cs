/*
 * A subject that a class is taught in, with its id, full name and short name. Only Id and FullName
 * are serialized, as subjectId and subjectName. The two name setters ignore null or unchanged
 * values and notify otherwise. Id changes without any notification.
 */
using MireRa.CommonUtils;
using Newtonsoft.Json;
using System;

namespace MireRa.ClassManager.Model
{

    [JsonObject(MemberSerialization.OptIn)]
    public class SubjectModel : NotifyBase
    {
        private string _id;
        [JsonProperty("subjectId")]
        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
            }
        }


        private string _fullName;
        [JsonProperty("subjectName")]
        public string FullName
        {
            get { return _fullName; }
            set
            {
                if (value != null && !value.Equals(_fullName))
                {
                    _fullName = value;

                    RaisePropertyChanged("FullName");
                }
            }
        }


        private string _shortName;
        public string ShortName
        {
            get { return _shortName; }
            set
            {
                // Null is ignored, so a short name once set cannot be cleared through this setter.
                if (value != null && !value.Equals(_shortName))
                {
                    _shortName = value;

                    RaisePropertyChanged("ShortName");
                }
            }
        }

    }
}
