/*
 * A remote pen command that carries an untyped parameter but converts to an empty list, so it
 * produces no local operations.
 */
using System.Collections.Generic;

namespace MireRa.RemoteControl
{
    public class RemotePenCommand : IRemoteControlCommandConverter
    {
        public object CommandParams
        {
            get;
            set;
        }

        public List<LocalWindowOperCommandData> RemoteControlCommand2LocalCommands()
        {
            return new List<LocalWindowOperCommandData>();
        }
    }
}
