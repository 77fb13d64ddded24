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
        V2dot0,

        // Names the main program branches on: the first of each pair is the JSON protocol (0),
        // the second the protobuf/gzip one (1). MultiSend is its default when the setting is absent.
        V1 = V1dot0, OriginalVersion = V1dot0, Ver2016 = V1dot0, CurrentExperimentVersion = V1dot0, CommonProtocol = V1dot0,
        MultiSend = V1dot0,
        V2 = V2dot0, TwosComplementVersion = V2dot0, Ver2018 = V2dot0, LastTerminalPlatform = V2dot0, ServerSwitching = V2dot0
    }
}
