namespace MireRa.Plugins
{
    /// <summary>
    /// Names of the helper processes the main program drives over named pipes: each is the pipe name the helper
    /// listens on and the Id of the PipeMessages sent to it.
    /// </summary>
    public static class PluginName
    {
        /// <summary>
        /// The side board MireRa.WithInnerBoard.exe (commands WithInnerBoardShow, WithInnerBoardExit).
        /// </summary>
        public const string WithInnerBoard = "MireRa.WithInnerBoard";

        /// <summary>
        /// The screen recorder (commands Start, Pause, Stop...; replies Error, Success).
        /// </summary>
        public const string Record = "MireRa.Record";
    }
}
