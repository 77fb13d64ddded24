using System.Collections;
using SQLite;

namespace Sqlite
{
    /// <summary>
    /// Connection helpers DB uses that sqlite-net does not have.
    /// </summary>
    public static class SQLiteConnectionExtensions
    {
        /// <summary>
        /// Deletes every object (by primary key); optionally all in one transaction.
        /// </summary>
        public static int DeleteList(this SQLiteConnection connection, IEnumerable objects, bool runInTransaction)
        {
            int count = 0;
            if (runInTransaction)
            {
                connection.RunInTransaction(() =>
                {
                    foreach (object obj in objects) count += connection.Delete(obj);
                });
            }
            else
            {
                foreach (object obj in objects) count += connection.Delete(obj);
            }
            return count;
        }

        /// <summary>
        /// Makes LIKE case-sensitive on this connection.
        /// </summary>
        public static void SetLikeCaseSensitive(this SQLiteConnection connection)
        {
            connection.Execute("PRAGMA case_sensitive_like = ON");
        }
    }
}
