/*
 * Empty class with only a parameterless constructor; it holds no state.
 */
using System.Windows;

namespace MireRa.CommonUtils
{
    public class CommandEvent
    {
        public CommandEvent()
        {
        }
    }
}
