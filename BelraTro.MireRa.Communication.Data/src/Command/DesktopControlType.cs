/*
 * Byte-sized desktop control codes; only RestoreDesktop, value 1, is defined.
 */
namespace BelraTro.MireRa.Communication.Data.Command
{
    public enum DesktopControlType : byte
    {
        RestoreDesktop = 1
    }
}
