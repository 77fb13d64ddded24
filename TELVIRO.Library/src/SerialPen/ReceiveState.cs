namespace SerialPen
{
    /// <summary>
    /// Holder of the serial parser's frame state, under the obfuscated name PenSerialReader uses; its
    /// members were not recovered and none is named.
    /// </summary>
    internal class UMcDEZ2oCTD45mvfLl
    {
        internal enum ReceiveState
        {
        }
    }
}
