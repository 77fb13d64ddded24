namespace TELVIRO.Library.Internal
{
    /// <summary>
    /// dwFlags of the SendInput keyboard structure (KEYEVENTF_*); the code names no member.
    /// </summary>
    public enum KeyFlags
    {
    }
}
