namespace MireRa.Core
{
    /// <summary>
    /// Edition of the installed program, kept in the registry (HKCU\...\EditionType). A Basic edition
    /// becomes Professional when its first lesson starts.
    /// </summary>
    public enum EditionType
    {
        Basic,
        Professional
    }
}
