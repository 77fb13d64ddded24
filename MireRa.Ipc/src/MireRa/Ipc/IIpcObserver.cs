/*
 * Defines the receiver of IPC messages addressed to one module type.
 */
namespace MireRa.Ipc
{
    public interface IIpcObserver
    {
        IpcModuleType IpcModuleType { get; }

        void IpcNotify(IpcCommandType commandType, byte[] messageByte);
    }
}
