/*
 * Holds two WPF helpers: one resets menu drop alignment to false by writing the private cached
 * field of SystemParameters through reflection. The other is an extension that runs an action
 * synchronously on a dispatcher and logs exceptions instead of letting them propagate.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace MireRa.CommonUtils
{
    public static class WpfHelperHacks
    {
        public static void FixPopupBug()
        {
            if (SystemParameters.MenuDropAlignment)
            {
                typeof(SystemParameters).GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            }
        }

        public static void InvokeSafety(this Dispatcher dispatcher, Action action)
        {
            try
            {
                // The inner catch logs failures of the action on the dispatcher thread; the outer
                // catch logs failures of Invoke itself.
                dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (action != null)
                        {
                            action();
                        }
                    }
                    catch (Exception e1)
                    {
                        Logger.Log.Error(e1);
                    }
                });
            }
            catch (Exception e)
            {
                Logger.Log.Error(e);
            }
        }
    }
}
