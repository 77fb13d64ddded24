using System.Collections.Generic;

namespace MireRa.Modules.FuncMenu
{
    /// <summary>
    /// Answer a tablet returns for an exercise made with TAuthor.
    /// </summary>
    public class ReceiveJsonData
    {
        public string studentid { get; set; }

        /// <summary>
        /// Seconds the student took.
        /// </summary>
        public double time { get; set; }

        public List<ReceiveJsonResult> result { get; set; }
    }

    /// <summary>
    /// Score of one TAuthor exercise.
    /// </summary>
    public class ReceiveJsonResult
    {
        public double score { get; set; }

        public int errorCount { get; set; }

        public double maxScore { get; set; }
    }
}
