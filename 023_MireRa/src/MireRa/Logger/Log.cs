using log4net;

namespace MireRa.Logger
{
    sealed class Log : Log<Default>
    {
    }
}
