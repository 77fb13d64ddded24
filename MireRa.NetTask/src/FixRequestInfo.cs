/*
 * Pairs a frame id with the set of missing section indices requested for it; MediaSender builds
 * and merges these from resend requests.
 */
namespace MireRa.NetTask
{
    public class FixRequestInfo
    {
        MultiSortedList<ushort, ushort> _sectionIndexList = new MultiSortedList<ushort, ushort>();

        uint _blockId;

        public uint BlockId
        {
            get { return _blockId; }
            set { _blockId = value; }
        }

        /// <summary>
        /// 值Value和键key皆为分片索引
        /// </summary>
        public MultiSortedList<ushort, ushort> SectionIndexList { get { return _sectionIndexList; } }

    }
}
