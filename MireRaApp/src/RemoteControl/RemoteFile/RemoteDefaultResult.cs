/*
 * Base JSON reply carrying a result code and a message. The bool constructor maps success to
 * "000000" and failure to "000001", and fills in "success" or "fail" when no message is given. The
 * string constructor takes both values as passed.
 */
using Newtonsoft.Json;

namespace MireRa.RemoteControl.RemoteFile
{
    /// <summary>
    /// 远程控制统一的返回数据结构
    /// </summary>
    public class RemoteDefaultResult
    {
        [JsonProperty("result")]
        public string Result { set; get; }
        [JsonProperty("resultMsg")]
        public string ResultMsg { set; get; }

        public RemoteDefaultResult()
        {

        }

        public RemoteDefaultResult(bool isOk, string exMsg = "")
        {
            Result = isOk ? "000000" : "000001";
            if (!string.IsNullOrEmpty(exMsg))
            {
                ResultMsg = exMsg;
            }
            else
            {
                ResultMsg = isOk ? "success" : "fail";
            }
        }
        public RemoteDefaultResult(string result, string exMsg = "")
        {
            Result = result;
            ResultMsg = exMsg;
        }

    }


}
