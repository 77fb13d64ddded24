namespace MireRa.CommonUtils.Logger
{
    /// <summary>
    /// The name the program's parts log by (using MireRa.CommonUtils.Logger; Log.Info(...)): the Default channel.
    /// </summary>
    public sealed class Log : MireRa.Logger.Log<MireRa.Logger.Default>
    {
    }
}
