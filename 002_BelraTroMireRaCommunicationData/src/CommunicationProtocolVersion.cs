using ProtoBuf;
using BelraTro.MireRa.Communication.Data.Command;
using Newtonsoft.Json;

namespace BelraTro.MireRa.Communication.Data
{
    /// <summary>
    /// Implicit values: V1dot0 is 0 and V2dot0 is 1. Inserting a member shifts these.
    /// </summary>
    public enum CommunicationProtocolVersion
    {
        V1dot0,
        V2dot0
    }
}
