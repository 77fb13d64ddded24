/*
 * Defines two exceptions for network calls. One wraps a lower-level failure. The other carries a
 * server's JSON reply and tries to parse it, so callers can read an error code and a description.
 * A reply that cannot be parsed is kept as plain text for the message.
 */
using System;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace StatisticsTool
{
    public class NetException : Exception
    {
        /// <summary>
        /// The message stays empty, so the detail is only in the inner exception.
        /// </summary>
        public NetException(Exception innerException)
            : base(string.Empty, innerException)
        { }

        public NetException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }

    public class NetResultException : Exception
    {
        public NetResultException(string json, Exception ex)
            : base(json, ex)
        {
            this.json = json;
            // A reply that is not valid JSON, or not a JSON object so the cast fails, leaves
            // result null and keeps the raw text as the message.
            try
            {
                this.result = (JObject)JsonConvert.DeserializeObject(json);
            }
            catch
            {
                this.message = json;
            }
        }

        public NetResultException(string json)
            : this(json, null)
        { }

        JObject result;

        string message;

        public bool HasRet { get { return this.result != null; } }

        /// <summary>
        /// Valid only when HasRet is true; it throws if "result" is missing or is not an integer.
        /// </summary>
        public int ErrorCode { get { return int.Parse(this.result.GetValue("result").ToString()); } }

        public override string Message
        {
            get
            {
                if (this.result != null)
                {
                    try
                    {
                        // Returns the "resultDesc" value. "result" is read only when this
                        // throws, and the raw reply stands in when that is missing too.
                        return this.result.GetValue("resultDesc").ToString();
                    }
                    catch
                    {
                        return this.result.GetValue("result")?.ToString() ?? this.json;
                    }
                }
                else
                {
                    return this.message;
                }
            }
        }

        string json;

        public string Json
        {
            get
            {
                return this.json;
            }
        }
    }

}
