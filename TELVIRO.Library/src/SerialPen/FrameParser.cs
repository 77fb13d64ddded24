namespace SerialPen
{
    /// <summary>
    /// Holder of the serial parser's frame state; the members of its ReceiveState were not
    /// recovered and none is named.
    /// </summary>
    internal class FrameParser
    {
        internal enum ReceiveState
        {
        }
    }
}
