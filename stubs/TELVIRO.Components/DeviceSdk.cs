// Stand-in for the pen device SDK used by TELVIRO.Library (in PenNotebookSync, UsbHid and TELVIRO/Library): the types
// it names, as plain types. TELVIRO.Library's bodies are empty, so no member of them is called.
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
