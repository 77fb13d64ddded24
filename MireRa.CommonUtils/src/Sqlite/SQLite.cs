/*
 * Wraps a sqlite-net SQLiteConnection in a DB object with query, insert, update, delete and upsert
 * helpers, and builds on it an ObjectStorage that keeps byte arrays under string keys in an
 * ObjectModel table. The DB constructor opens the connection, enables write-ahead logging and then
 * creates the ObjectStorage, whose constructor maps its table through DB.MapTables, so the
 * connection must exist before that step. Most methods forward straight to the connection; Exists
 * and Upsert build a primary-key lookup from the table mapping, and ObjectStorage addresses rows
 * only through the Key primary key.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections;
using System.Collections.Generic;

using SQLite;


namespace Sqlite
{
    public class DB
    {

        public SQLiteConnection Connection { get; private set; }
        public ObjectStorage ObjectStorage { get; private set; }


        public DB(string dbPath, string password = null)
        {
            // Any non-empty password is refused with an exception, so only unencrypted databases
            // can be opened; null or empty is accepted.
            if (!string.IsNullOrEmpty(password))
            {
                throw new Exception("Sqlite非PCL时不能使用加密功能");
            }

            // DateTime values are stored as ticks rather than as text.
            Connection = new SQLiteConnection(dbPath, storeDateTimeAsTicks: true);
            Connection.EnableWriteAheadLogging();

            Connection.SetLikeCaseSensitive();

            // Must come last: the ObjectStorage constructor calls MapTables, which needs
            // Connection.
            ObjectStorage = new ObjectStorage(this);
        }


        #region Query
        public void MapTables(params Type[] types)
        {
            // ObjectStorage maps its own table here; other callers map their types here before
            // querying them.
            Connection.CreateTables(CreateFlags.None, types);
        }

        public void Close()
        {
            Connection?.Close();
        }

        public T FirstOrDefaultById<T>(object id) where T : class, new()
        {
            // Looks up by primary key and returns null when no row has that key.
            return Connection.Find<T>(id);
        }

        public T FirstOrDefault<T>() where T : class, new()
        {
            return Query<T>().FirstOrDefault();
        }

        public T FirstOrDefault<T>(Expression<Func<T, bool>> predicate) where T : class, new()
        {
            return Query<T>().FirstOrDefault(predicate);
        }

        public TableQuery<T> Query<T>() where T : class, new()
        {
            return Connection.Table<T>();
        }

        public int Count<T>() where T : class, new()
        {
            return Query<T>().Count();
        }

        public int Count<T>(Expression<Func<T, bool>> predicate) where T : class, new()
        {
            return Query<T>().Count(predicate);
        }

        public List<T> Query<T>(Expression<Func<T, bool>> predicate) where T : class, new()
        {
            return Query<T>().Where(predicate).ToList();
        }

        /// <summary>
        /// 注意SQLite列名区分大小写
        /// </summary>
        public List<T> SqlQuery<T>(string sql, params object[] args) where T : class, new()
        {
            return Connection.Query<T>(sql, args);
        }

        /// <summary>
        /// where 不带where关键字，密码请用单引号
        /// </summary>
        public List<T> SqlQuery<T>(string where = null) where T : class, new()
        {
            // The table is taken to be named after T's class name, and the where text is appended
            // verbatim, e.g. where = "Age > 3" gives select * from "Person" where Age > 3.
            return Connection.Query<T>($"select * from \"{typeof(T).Name}\"" +
                                       (string.IsNullOrEmpty(where) ? "" : " where " + where));
        }

        #endregion


        #region Insert

        /// <returns>插入的记录数</returns>
        public int Insert(object obj)
        {
            return Connection.Insert(obj);
        }

        /// <returns>插入的记录数</returns>
        public int Insert(IEnumerable objects)
        {
            return Connection.InsertAll(objects);
        }
        #endregion


        #region Update


        /// <returns>修改的记录数</returns>
        public int Update(object obj)
        {
            return Connection.Update(obj);
        }

        /// <returns>修改的记录数</returns>
        public int Update(IEnumerable objects)
        {
            return Connection.UpdateAll(objects);
        }

        #endregion


        #region Delete

        /// <returns>删除的记录数</returns>
        public int DeleteById<T>(object primaryKey) where T : class, new()
        {
            return Connection.Delete<T>(primaryKey);
        }

        /// <returns>删除的记录数</returns>
        public int DeleteObject(object obj)
        {
            return Connection.Delete(obj);
        }

        /// <returns>删除的记录数</returns>
        public int Delete(IEnumerable objects)
        {
            return Connection.DeleteList(objects, true);
        }

        /// <returns>删除的记录数</returns>
        public int Delete<T>(Expression<Func<T, bool>> predicate) where T : class, new()
        {
            return Query<T>().Delete(predicate);
        }

        public int Delete<T>() where T : new()
        {
            return Connection.DeleteAll<T>();
        }
        /// <summary>
        /// del from .. where
        /// </summary>
        /// <returns>删除的记录数</returns>
        public int ExecuteSql(string sql)
        {
            return Connection.Execute(sql);
        }

        #endregion


        #region Insert or Update


        public bool Exists(object obj)
        {
            // The mapping supplies the table and primary-key column names; a type without a
            // primary key cannot be checked and throws.
            var info = Connection.GetMapping(obj.GetType());
            if (info.PK == null)
            {
                throw new Exception("对象不包含主键");
            }

            var sql = $"select {info.PK.Name} from \"{info.TableName}\" where \"{info.PK.Name}\" = ?";
            // The key value is bound as a parameter; any returned row means the object's key is
            // already present.
            var result = Connection.Query(info, sql, info.PK.GetValue(obj)).FirstOrDefault();
            return result != null;
        }

        public bool Exists<T>(string key)
        {
            var info = Connection.GetMapping(typeof(T));
            if (info.PK == null)
            {
                throw new Exception("对象不包含主键");
            }

            var sql = $"select {info.PK.Name} from \"{info.TableName}\" where \"{info.PK.Name}\" = ?";
            // Same lookup with the key given as a string, which is how ObjectStorage checks its
            // Key column.
            var result = Connection.Query(info, sql, key).FirstOrDefault();
            return result != null;
        }

        /// <summary>
        /// 如果对象在表中不存在则插入，否则更新
        /// </summary>
        public int Upsert(object obj)
        {
            // Two statements per object: a key lookup, then Update or Insert, returning the count
            // reported by that call.
            return Exists(obj) ? Update(obj) : Insert(obj);
        }

        /// <summary>
        /// 如果对象在表中不存在则插入，否则更新
        /// </summary>
        public int Upsert(IEnumerable objects)
        {
            int result = 0;
            // One transaction wraps the whole batch and the per-object counts are summed into
            // result; if any Upsert throws, RunInTransaction rolls the batch back.
            Connection.RunInTransaction(() =>
            {
                foreach (var obj in objects)
                {
                    result += Upsert(obj);
                }
            });
            return result;
        }

        #endregion
    }




    /// <summary>
    /// 以Key => byte[]形式存取任意类型的数据，相当于一个简易的文件存储
    /// </summary>
    public class ObjectStorage
    {
        /// <summary>
        /// Shared DB whose connection every storage call goes through.
        /// </summary>
        DB _db;

        public ObjectStorage(DB db)
        {
            _db = db;
            // Creating the storage ensures the ObjectModel table exists before any Get or Put.
            _db.MapTables(typeof(ObjectModel));
        }

        public bool Exists(string key)
        {
            return _db.Exists<ObjectModel>(key);
        }

        public byte[] Get(string key)
        {
            // A missing key yields null rather than an exception.
            return _db.FirstOrDefaultById<ObjectModel>(key)?.Data;
        }

        public void Put(string key, byte[] bytes)
        {
            // Insert or replace: putting an existing key replaces the stored data.
            _db.Connection.InsertOrReplace(new ObjectModel(key, bytes));
        }

        public void Delete(string key)
        {
            _db.DeleteById<ObjectModel>(key);
        }

        /// <summary>
        /// 获取所有key以 prefix 打头的记录
        /// 惯例使用 "\" 作为 分组符，如 "A\B\C"
        /// </summary>
        public List<ObjectModel> GetListByPrefix(string prefix)
        {
            // Only the Key column is selected, so Data stays null in the returned objects; prefix
            // "A\B" matches "A\B\C" and also "A\BX".
            return _db.Connection.Query<ObjectModel>(
                $"select Key from \"{nameof(ObjectModel)}\" where Key like ?", prefix + "%");
        }

        /// <summary>
        /// 删除所有key以 prefix 打头的记录
        /// </summary>
        public void DeleteFiles(string prefix)
        {
            // Each key is deleted with its own statement, outside any transaction.
            foreach (var record in GetListByPrefix(prefix))
            {
                Delete(record.Key);
            }
        }
    }

    /// <summary>
    /// One row per stored key; the parameterless constructor lets sqlite-net build objects from
    /// rows.
    /// </summary>
    public class ObjectModel
    {
        [PrimaryKey]
        public string Key { get; set; }
        public byte[] Data { get; set; }
        public ObjectModel() { }

        public ObjectModel(string key, byte[] data)
        {
            Key = key;
            Data = data;
        }
    }

}
