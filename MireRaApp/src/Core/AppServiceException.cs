/*
 * An exception type that carries only a message, which it passes through to Exception.
 */
using System;

namespace MireRa.Core
{
    public class AppServiceException : Exception
    {
        public AppServiceException(string msg) : base(msg)
        {

        }
    }
}
