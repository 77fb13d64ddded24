// Stand-in for the pen device SDK used by part 011 (PenNotebookSync, UsbHid, TELVIRO.Library): the types
// it names, as plain types. Part 011's bodies are empty, so no member of them is called.
namespace TELVIRO.Components
{
    public class DigitalPen
    {
    }

    public class Note
    {
    }

    public class RawStrokes
    {
    }

    public class PenPacket
    {
    }

    public struct SyncState
    {
    }

    public class StrokeBuffer
    {
    }
}

namespace TELVIRO.Library.Data
{
    public class Notebook
    {
    }
}

namespace Ui
{
    public class MainForm : System.Windows.Forms.Form
    {
    }
}

namespace Core.Transport
{
    public abstract class StreamChannelBase
    {
    }
}
