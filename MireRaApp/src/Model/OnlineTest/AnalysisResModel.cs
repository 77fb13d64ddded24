using System.Collections.Generic;
using System.Threading;

namespace MireRa.Model.OnlineTest
{
    /// <summary>
    /// A video or audio resource of an exercise analysis and its download state.
    /// </summary>
    public class AnalysisResModel
    {
        public string ResId { get; set; }

        public string ResName { get; set; }

        public string DownLoadUrl { get; set; }

        public string Md5 { get; set; }

        public bool IsDownloading { get; set; }

        /// <summary>
        /// Cancels the running download.
        /// </summary>
        public CancellationTokenSource CancelSource { get; set; }
    }

    /// <summary>
    /// Figures pushed into the analysis page (updateInfo) after it has loaded.
    /// </summary>
    public class TestUpdateData
    {
        public TestUpdateData()
        {
            SingleQuesUpdateDataList = new List<SingleQuesUpdateData>();
        }

        public List<SingleQuesUpdateData> SingleQuesUpdateDataList { get; private set; }
    }

    /// <summary>
    /// Figures of one exercise: its right rate and the share of each option, as "n%".
    /// </summary>
    public class SingleQuesUpdateData
    {
        public SingleQuesUpdateData()
        {
            opt = new List<string>();
        }

        public string accuracy { get; set; }

        public List<string> opt { get; set; }
    }
}
