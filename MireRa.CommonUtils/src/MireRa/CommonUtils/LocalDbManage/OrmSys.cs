/*
 * Static entry points and a connection-holding context that map classes to SQLite tables. OrmSys
 * keeps one TableOrm<T> per class type in a static dictionary. The entry is built on the first
 * request for that type and reused by every later call, including calls from OrmDbContext.
 * OrmSys's own Add, Update and Delete pass no connection. OrmDbContext opens one connection in its
 * constructor and passes it to each call until Dispose, so work done through it can share a
 * transaction from BeginTransaction. The Serialize overloads turn query results into lists of T,
 * row by row, through the cached table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace MireRa.CommonUtils.LocalDbManage
{
    public class OrmSys
    {
        /// <summary>
        /// Keyed by the mapped class. Values are TableOrm&lt;T&gt; instances stored as object, so
        /// readers cast them back with as.
        /// </summary>
        private static Dictionary<Type, Object> dic = new Dictionary<Type, object>();

        /// <summary>
        /// Ignores a null table, and overwrites an existing entry for the type instead of throwing
        /// on a duplicate key as Dictionary.Add would.
        /// </summary>
        private static void AddDic(Type type, Object table)
        {
            if (table == null)
                return;
            if (dic.ContainsKey(type))
            {
                dic[type] = table;
            }
            else
            {
                dic.Add(type, table);
            }
        }

        /// <summary>
        /// 获得缓冲的类
        /// </summary>
        internal static TableOrm<T> GetOrmTable<T>() where T : class,new()
        {
            if (dic.ContainsKey(typeof(T)))
            {
                return dic[typeof(T)] as TableOrm<T>;
            }
            else
            {
                // On the first request for T the mapping is built with new() and cached, so each
                // type's mapping is built once for the life of the static dictionary.
                var t = new TableOrm<T>();
                AddDic(typeof(T), t);
                return t;
            }
        }

        /// <summary>
        /// 类型同步
        /// </summary>
        public static void OrmSynchronize<T>() where T : class,new()
        {
            // Each static call reaches the table through GetOrmTable, so the first call for a type
            // also builds its mapping.
            var table = GetOrmTable<T>();
            if (table != null)
                table.OrmSynchronize();
        }

        /// <summary>
        /// 添加数据
        /// </summary>
        public static void Add<T>(T data) where T : class,new()
        {
            // The null connection leaves the choice of connection to the table; use OrmDbContext
            // to run several writes on one connection.
            var table = GetOrmTable<T>();
            if (table != null)
                table.Add(data, null);
        }


        /// <summary>
        /// 数据更新
        /// </summary>
        public static void Update<T>(T data) where T : class,new()
        {
            var table = GetOrmTable<T>();
            if (table != null)
                table.Update(data, null);
        }




        /// <summary>
        /// 删除数据
        /// </summary>
        public static void Delete<T>(T data) where T : class,new()
        {
            var table = GetOrmTable<T>();
            if (table != null)
                table.Delete(data);
        }

        /// <summary>
        /// Maps each row of dt to a T through the cached table's GetValue, keeping row order. A
        /// null dt, which ExecuteDataTable returns on any error, gives an empty list rather than
        /// null.
        /// </summary>
        public static List<T> Serialize<T>(DataTable dt) where T : class,new()
        {
            var list = new List<T>();
            var table = GetOrmTable<T>();
            if (table != null && dt != null)
            {
                for (int i = 0, count = dt.Rows.Count; i < count; i++)
                {
                    list.Add(table.GetValue(dt.Rows[i]));
                }
            }
            return list;
        }
        /// <summary>
        /// Runs sql on a connection of its own through ExecuteDataTable, so a failing query also
        /// yields an empty list.
        /// </summary>
        public static List<T> Serialize<T>(string sql) where T : class,new()
        {
            var dt = SqlLiteHelper.ExecuteDataTable(sql);
            return Serialize<T>(dt);
        }

        /// <summary>
        /// Uses TableOrmAttribute.TableName as the table name, or the class's short name when it is
        /// empty, e.g. "A.B.Lesson" becomes "Lesson".
        /// </summary>
        public static List<T> Serialize<T>() where T : class, new()
        {
            var attr = (TableOrmAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(TableOrmAttribute));
            var tableName = attr != null && !string.IsNullOrEmpty(attr.TableName) ? attr.TableName : typeof(T).Name;
            var dt = SqlLiteHelper.ExecuteDataTable($"select * from {tableName} ");
            return Serialize<T>(dt);
        }
    }

    /// <summary>
    /// Holds one opened connection for its lifetime, and every Add, Update, Delete and Exists runs
    /// on it; use it in a using block so Dispose closes the connection.
    /// </summary>
    public class OrmDbContext : IDisposable
    {
        private SQLiteConnection connection;

        /// <summary>
        /// The connection opens here, so constructing the context fails if the database cannot be
        /// opened.
        /// </summary>
        public OrmDbContext()
        {
            connection = SqlLiteHelper.GetConnect();
            connection.Open();
        }

        /// <summary>
        /// The transaction belongs to this context's connection, so it covers only calls made
        /// through this context; commit it before Dispose closes the connection.
        /// </summary>
        public System.Data.Common.DbTransaction BeginTransaction()
        {
            return connection.BeginTransaction();
        }



        /// <summary>
        /// 添加数据
        /// </summary>
        public void Add<T>(T data) where T : class, new()
        {
            var table = OrmSys.GetOrmTable<T>();
            if (table != null)
                table.Add(data, connection);
        }


        /// <summary>
        /// 数据更新
        /// </summary>
        public void Update<T>(T data) where T : class, new()
        {
            var table = OrmSys.GetOrmTable<T>();
            if (table != null)
                table.Update(data, connection);
        }




        /// <summary>
        /// 删除数据
        /// </summary>
        public void Delete<T>(T data) where T : class, new()
        {
            var table = OrmSys.GetOrmTable<T>();
            if (table != null)
                table.Delete(data, connection);
        }

        public bool Exists<T>(T data) where T : class, new()
        {
            var table = OrmSys.GetOrmTable<T>();
            if (table != null)
            {
                return table.Exists(data, connection);
            }
            // Returns false when no mapping is available.
            return false;
        }

        public void Dispose()
        {
            // Nulls the field after closing, so a second Dispose does nothing.
            if (null != connection)
            {
                connection.Close();
                connection.Dispose();
                connection = null;
            }
        }
    }
}
