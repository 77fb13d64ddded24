using System;

namespace BelraTro.MireRa.Communication.Data.Heartbeat
{
    /// <summary>
    /// Members are single bits so they combine, e.g. Pad | BluetoothPen = 3.
    /// </summary>
    [Flags]
    public enum StudentTerminalType
    {
        Pad = 0x0001 ,
        BluetoothPen = 0x0002 ,
        AnsweringCard = 0x0004
    }
}
