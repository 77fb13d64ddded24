/*
 * Process-wide point-count settings; any assignment affects every later reader.
 */
namespace MireRa.Ink
{
    public static class RenderParams
    {
        public static int SegmentPointCount = 10;
        public static int TipPointCount = 8;
    }
}
