/*
 * Reads a named configuration value by asking the framework's event facade, cast to
 * IFuncAggregator, to run its "ConfigParam" function with that name.
 */
using MireRa.Framework;
using MireRa.Framework.Events;
using System;

namespace MireRa.Transports
{
    internal class AppContextConfiguration
    {
        internal static string GetAppConfigParam(string con)
        {
            return ((IFuncAggregator)MireRa.Framework.AppContext.EventFacade).Func<string>("ConfigParam", con);
        }
    }
}
