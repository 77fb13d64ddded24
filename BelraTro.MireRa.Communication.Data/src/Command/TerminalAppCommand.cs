/*
 * Byte-sized app codes: Browser 1 as the app type and Open 1 as the management action.
 */
using ProtoBuf;
using Newtonsoft.Json;

namespace BelraTro.MireRa.Communication.Data.Command
{
    public enum TerminalAppType : byte {
        Browser = 1
    }

    public enum TerminalAppManageType : byte {
        Open = 1
    }
}
