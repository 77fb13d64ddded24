/*
 * Declares an application exception with two internal factories, one taking a message and one a
 * description; each returns null, so callers get no instance back.
 */
using System;

namespace Faults
{
    class DeviceException : ApplicationException
    {
        internal static DeviceException FromMessage(string message)
        {
            return null;
        }

        internal static DeviceException FromDescription(string description)
        {
            return null;
        }
    }
}
