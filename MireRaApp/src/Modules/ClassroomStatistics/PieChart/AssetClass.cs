using System.Collections.Generic;
using System.Linq;
using MireRa.CommonUtils;

namespace MireRa.Modules.ClassroomStatistics.PieChart
{
    /// <summary>
    /// One slice of the lesson's detail chart: an interactive feature and how often it was used.
    /// </summary>
    public class AssetClass
    {
        public string Class { get; set; }

        public double Count { get; set; }

        /// <summary>
        /// The features used in this lesson (GlobalConstantCU.clsassenumerator), one slice per
        /// feature with its number of uses, in order of first use.
        /// </summary>
        public static List<AssetClass> ConstructTestData()
        {
            return GlobalConstantCU.clsassenumerator
                                   .GroupBy(module => module)
                                   .Select(group => new AssetClass { Class = group.Key.ToString(), Count = group.Count() })
                                   .ToList();
        }
    }
}
