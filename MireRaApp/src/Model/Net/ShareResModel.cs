/*
 * Resource type identical to ResourceModel, with opt-in JSON serialization.
 */
using Newtonsoft.Json;

namespace MireRa.Model.Net
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ShareResModel:ResourceModel
    {

    }
}
