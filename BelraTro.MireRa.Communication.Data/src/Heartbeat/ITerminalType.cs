/*
 * Lets a type expose a settable TerminalType, Student or MobilePlateform.
 */
namespace BelraTro.MireRa.Communication.Data.Heartbeat
{
    public interface ITerminalType
    {
        TerminalType TerminalType { get; set; }
    }
}
