using System.Collections.Generic;

namespace MireRa.Valuables.Extensions
{
    /// <summary>
    /// Property helpers for view models whose change notices are added at build time.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Stores <paramref name="value"/> in <paramref name="field"/> when it differs; true when it
        /// did.
        /// </summary>
        public static bool SetProperty<T>(this object owner, ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            return true;
        }
    }
}
