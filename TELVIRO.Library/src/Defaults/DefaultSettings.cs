/*
 * Holds one mutable static default level, which is 2 unless some code reassigns it.
 */
namespace Defaults
{
    class DefaultSettings
    {
        public static uint DefaultLevel = 2;
    }
}
