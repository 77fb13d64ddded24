/*
 * Wait helpers that count an abandoned mutex as a successful wait.
 */
using System.Threading;

namespace System.Threading
{
    public static class WaitHandleExtensions
    {
        public static bool WaitOneNotCareAbandoned(this WaitHandle wh)
        {
            var ret = false;
            try
            {
                ret = wh.WaitOne();
            }
            catch(AbandonedMutexException) { 
                ret = true;
            }

            return ret;
        }

        public static bool WaitOneNotCareAbandoned(this WaitHandle wh,int timeout)
        {
            var ret = false;
            try
            {
                // Returns false when timeout milliseconds pass without a signal.
                ret = wh.WaitOne(timeout);
            }
            catch (AbandonedMutexException)
            {
                ret = true;
            }

            return ret;
        }
    }
}
