namespace MireRa.CommonUtils
{
    /// <summary>
    /// Something that can show a busy state (the TWindows, see TWindowIndicator.GetCurrentBusyIndicator).
    /// </summary>
    public interface IBusyIndicator
    {
        bool IsBusy { get; set; }
    }
}
