using System;

namespace BelraTro.MireRa.Communication.Data.Heartbeat
{
    /// <summary>
    /// Members are single bits so they combine, e.g. Pad | BluetoothPen = 3.
    /// </summary>
    [Flags]
    public enum StudentTerminalType
    {
        /// <summary>No terminal (none online).</summary>
        Unknown = 0,
        Pad = 0x0001 ,
        BluetoothPen = 0x0002 ,
        AnsweringCard = 0x0004,

        // Names the main program uses for the same kinds.
        UNKNOWN = Unknown,
        Windows = Pad, WritingClientCom = Pad, FullTouchPad = Pad, Client = Pad, Report = Pad, WisdomTeachWinPC = Pad,
        Pen = BluetoothPen,
        Card = AnsweringCard, Hongcom = AnsweringCard, CardTeachWinPC = AnsweringCard
    }
}
