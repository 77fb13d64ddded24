/*
 * Remote-control steps with explicit numbers: None 0, ShutDown 1, Reboot 2.
 */
namespace BelraTro.MireRa.Communication.Data.Command
{
    public enum RemoteControlSubCommand
    {
        None = 0,

        ShutDown = 1,

        Reboot = 2
    }
}
