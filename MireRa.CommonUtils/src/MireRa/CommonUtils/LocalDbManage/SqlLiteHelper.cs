/*
 * Locates the SQLite database file and runs SQL against it. The static constructor points DBPath
 * at MyResource.db under the application's user resource folder. Setting DBPath to a new path
 * creates the folder and an empty database file if they are missing. Each execute method either
 * opens a fresh connection for one statement and closes it afterwards, or runs on a connection it
 * is given and leaves that connection's state to the caller. ExecuteDataTable always uses its own
 * connection and reports failure by returning null rather than throwing.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Data.SQLite;
using MireRa.CommonUtils.ManageFileFolder;

namespace MireRa.CommonUtils.LocalDbManage
{
    public class SqlLiteHelper
    {
        static SqlLiteHelper()
        {
            DBPath = Path.Combine(
                Path.Combine(ConfigAppPath.ApplicationRootPath, ConfigAppPath.USERRESOURCE),
                "MyResource.db");
        }

        static string _DBPath;
        /// <summary>
        /// Setting the same value again skips InitDBFile. Connections built later by GetConnect use
        /// the new path.
        /// </summary>
        public static string DBPath
        {
            get { return _DBPath; }
            set
            {
                if (_DBPath != value)
                {
                    _DBPath = value;
                    InitDBFile(value);
                }
            }
        }

        /// <summary>
        /// Creates only what is missing; an existing file is left as it is.
        /// </summary>
        static void InitDBFile(string dbPath)
        {
            var dir = Path.GetDirectoryName(dbPath);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            if (!File.Exists(dbPath))
            {
                SQLiteConnection.CreateFile(dbPath);
            }
        }

        /// <summary>
        /// Returns an unopened connection, which each caller opens and disposes.
        /// </summary>
        internal static SQLiteConnection GetConnect()
        {
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();
            builder.DataSource = DBPath;
            return new SQLiteConnection()
            {
                ConnectionString = builder.ToString()
            };
        }

        /// <summary>
        /// 执行非查询操作
        /// </summary>
        /// <param name="sql">待执行的sql语句</param>
        /// <param name="con">数据连接</param>
        /// <returns>执行后影响数据库条目</returns>
        public static int ExecuteNonQuery(String sql, SQLiteConnection con = null)
        {
            // Without a connection, the statement runs on a private one that is opened, used once
            // and disposed. A connection that is passed in must already be open and stays open
            // afterwards, so several calls can share a transaction.
            if (con == null)
            {
                using (SQLiteConnection connection = GetConnect())
                {
                    try
                    {
                        connection.Open();
                        return new SQLiteCommand
                        {
                            CommandText = sql,
                            Connection = connection
                        }.ExecuteNonQuery();
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                        {
                            connection.Close();
                        }
                    }
                }
            }
            return new SQLiteCommand
            {
                CommandText = sql,
                Connection = con
            }.ExecuteNonQuery();
        }

        /// <summary>
        /// Works like the string overload, but the caller builds the command, e.g. with parameters;
        /// its Connection is overwritten here.
        /// </summary>
        public static int ExecuteNonQuery(SQLiteCommand cmd, SQLiteConnection con = null)
        {
            if (con == null)
            {
                using (SQLiteConnection connection = GetConnect())
                {
                    try
                    {
                        connection.Open();
                        cmd.Connection = connection;
                        return cmd.ExecuteNonQuery();
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                        {
                            connection.Close();
                        }
                    }
                }
            }
            cmd.Connection = con;
            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// 执行sql语句查询
        /// </summary>
        /// <param name="sql">待执行的sql语句</param>
        /// <returns>数据库查询结果</returns>
        public static SQLiteDataReader ExecuteDataReader(String sql, SQLiteConnection con = null)
        {
            // The private connection is handed to the reader with CloseConnection, so closing the
            // reader closes the connection, and the caller must close the reader. On failure the
            // connection is disposed and null is returned instead of an exception.
            if (con == null)
            {
                SQLiteConnection connection = GetConnect();
                try
                {
                    connection.Open();
                    var cmd = new SQLiteCommand { CommandText = sql, Connection = connection };
                    return cmd.ExecuteReader(CommandBehavior.CloseConnection);
                }
                catch
                {
                    connection.Dispose();
                    return null;
                }
            }
            // With a connection that is passed in, exceptions propagate, and closing the reader
            // leaves the connection open.
            return new SQLiteCommand { CommandText = sql, Connection = con }.ExecuteReader();
        }

        /// <summary>
        /// Fills a DataSet and returns its first table. A statement with no result set, or any
        /// exception, gives null, which AlterColumn and OrmSys.Serialize treat as no data.
        /// </summary>
        public static DataTable ExecuteDataTable(string sql)
        {
            using (SQLiteConnection connection = GetConnect())
            {
                try
                {
                    connection.Open();
                    var adapter = new SQLiteDataAdapter(new SQLiteCommand { CommandText = sql, Connection = connection });
                    DataSet set = new DataSet();
                    adapter.Fill(set);
                    if (set.Tables.Count > 0)
                    {
                        return set.Tables[0];
                    }
                    return null;

                }
                catch
                {
                    return null;
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                    {
                        connection.Close();
                    }
                }
            }
        }
    }
}
