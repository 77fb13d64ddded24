// Stand-in for the obfuscator's string table read by NotebookSyncManager: the table is not in the
// repo and nothing is decoded; every index gives an empty string.
namespace Bootstrap
{
    internal static class Bootstrapper
    {
        internal static string GetString(int index)
        {
            return "";
        }
    }
}
