/*
 * Describes decode settings: width, height, frame rate and an opaque byte block, all read-write
 * for whoever fills them.
 */
namespace BelraTro.MireRa.Communication.Data.Command
{
    public interface IDecodeParams
    {
        int DecodeWith
        {
            get;
            set;
        }

        int DecodeHeight
        {
            get;
            set;
        }

        int Fps
        {
            get;
            set;
        }

        byte[] DecodeParams
        {
            get;
            set;
        }
    }
}
