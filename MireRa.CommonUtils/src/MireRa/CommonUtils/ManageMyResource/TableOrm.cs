/*
 * Maps a class marked with TableOrmAttribute onto a database table by reflection and builds the
 * SQL for it. The constructor reads the table name and each property's FileOrmAttribute into
 * ColumnOrm pairs and picks the key column. Add, Update and Delete turn an object into INSERT,
 * UPDATE or DELETE text through ColumnOrm.GetSqlValue and run it with SqlLiteHelper, and GetValue
 * maps a DataRow back into a new T. OrmSynchronize hands the column list to OrmTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using MireRa.CommonUtils.Logger;

namespace MireRa.CommonUtils.ManageMyResource
{
    /// <summary>
    ///     表对象映射框架
    /// </summary>
    internal class TableOrm<T> where T : new()
    {
        /// <summary>
        /// Throws when T lacks TableOrmAttribute. Only public instance properties that carry
        /// FileOrmAttribute become columns; the column name is FileName when set, otherwise the
        /// property name.
        /// </summary>
        public TableOrm()
        {
            var type = typeof (T);
            var objs = type.GetCustomAttributes(typeof (TableOrmAttribute), false);
            if (objs.Length < 1)
            {
                throw new Exception(string.Format("类型{0}:没有定义TableOrmAttribute特性", typeof (T).Name));
            }
            var attribute = objs[0] as TableOrmAttribute;
            if (attribute != null)
            {
                Name = attribute.TableName;
                ColumnOrms = new List<ColumnOrm>();
                type.GetProperties(BindingFlags.Public | BindingFlags.Instance).ToList().ForEach(x =>
                 {
                     var objs1 = x.GetCustomAttributes(typeof (FileOrmAttribute), false);
                     if (objs1.Length == 0) return;
                     var attr = objs1[0] as FileOrmAttribute;
                     if (attr == null) return;
                     var column = new Column(string.IsNullOrWhiteSpace(attr.FileName) ? x.Name : attr.FileName,
                                             attr.Type)
                                      {
                                          Lenght = attr.Lenght,
                                          IsNullable = attr.IsNullable,
                                          IsEntityKey = attr.IsEntityKey,
                                          IsAutoAdd = attr.IsAutoAdd,
                                          Point = attr.Point,
                                          DefaultString = attr.DefaultString
                                      };
                     ColumnOrms.Add(new ColumnOrm(column, x));
                 });
                // The key is the first column flagged IsAutoAdd or IsEntityKey, in the order
                // GetProperties returns them. It stays null when no column is flagged, and then
                // Update and Delete throw.
                PkColumn = ColumnOrms.FirstOrDefault(x => x.Column.IsAutoAdd || x.Column.IsEntityKey);
            }
        }

        /// <summary>
        ///     表名称
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        ///     字段的映射集合
        /// </summary>
        public List<ColumnOrm> ColumnOrms { get; private set; }

        /// <summary>
        ///     主键Column
        /// </summary>
        public ColumnOrm PkColumn { get; private set; }

        /// <summary>
        ///     表映射
        /// </summary>
        public void OrmSynchronize()
        {
            var orm = new OrmTable(Name);
            ColumnOrms.ForEach(x => orm.AddColumn(x.Column));
            // A type with no mapped columns is skipped rather than synchronized.
            if (orm.Columns.Count > 0)
            {
                orm.OrmSynchronize();
            }
        }

        /// <summary>
        ///     从表数据中生成对象
        /// </summary>
        public T GetValue(DataRow dr)
        {
            var data = new T();
            // Columns absent from the row, or read as DBNull, leave the property at its default
            // from new T(). A read error is logged and treated as DBNull. SetValue still throws if
            // the stored value's type is not assignable to the property, for example a long into
            // an int property.
            ColumnOrms.ToList().ForEach(x =>
             {
                 object value = DBNull.Value;
                 try
                 {
                     //判断是否有该字段名称
                     if (dr.Table.Columns.Contains(x.FieldName))
                     {
                         value = dr[x.FieldName];
                     }
                 }
                 catch (Exception ex)
                 {
                     Log.Error(ex);
                 }
                 if (value != DBNull.Value) x.Property.SetValue(data, value, null);
             });
            return data;
        }

        /// <summary>
        ///     数据添加
        /// </summary>
        public void Add(T data)
        {
            var files = new List<string>();
            var values = new List<string>();
            // Auto-add columns are left out. For an object with only Title set to x, the statement
            // becomes INSERT INTO table (Title) VALUES ('x').
            ColumnOrms.Where(x => !x.Column.IsAutoAdd).ToList().ForEach(x =>
            {
                //字段值为 null 时不列出该字段，落库其默认值（无 DefaultString 时为 NULL）
                if (x.GetValue(data) != null)
                {
                    files.Add(x.FieldName);
                    values.Add(x.GetSqlValue(data));
                }
            });
            SqlLiteHelper.ExecuteNonQuery(string.Format("INSERT INTO {0} ({1}) VALUES ({2})", Name,
                                                        string.Join(",", files),
                                                        string.Join(",", values)));
        }

        /// <summary>
        ///     数据更新
        /// </summary>
        public void Update(T data)
        {
            if (PkColumn != null)
            {
                var values = new List<string>();
                // Every column goes into SET except one that is both auto-add and key, so the key
                // column is included. Null values are written as null, and a null DateTime becomes
                // the current time.
                ColumnOrms.Where(x => !x.Column.IsAutoAdd || !x.Column.IsEntityKey).ToList().ForEach(x =>
                {
                    values.Add(string.Format("{0}={1}", x.FieldName, x.GetSqlValue(data)));
                });
                // The WHERE value is the key read from the same object, so an object whose key was
                // changed matches the row with the new key, or none.
                SqlLiteHelper.ExecuteNonQuery(
                    string.Format("UPDATE {0} SET {3} WHERE {1} = {2}", Name, PkColumn.FieldName,
                                  PkColumn.GetSqlValue(data), string.Join(",", values)));
                return;
            }
            throw new Exception("没有定义主键，更新失败");
        }

        /// <summary>
        ///     数据删除
        /// </summary>
        public void Delete(T data)
        {
            if (PkColumn != null)
            {
                // Deletes by the key value only; the object's other properties are ignored.
                SqlLiteHelper.ExecuteNonQuery(string.Format("DELETE FROM {0} WHERE {1} = {2}", Name, PkColumn.FieldName,
                                                            PkColumn.GetSqlValue(data)));
                return;
            }
            throw new Exception("没有定义主键，删除失败");
        }
    }

    /// <summary>
    ///     字段的映射关系
    /// </summary>
    internal class ColumnOrm
    {
        public ColumnOrm(Column column, PropertyInfo property)
        {
            Column = column;
            Property = property;
        }

        /// <summary>
        ///     属性名称
        /// </summary>
        public string PropertyName
        {
            get { return Property != null ? Property.Name : string.Empty; }
        }

        /// <summary>
        ///     字段名称
        /// </summary>
        public string FieldName
        {
            get { return Column != null ? Column.Name : string.Empty; }
        }

        /// <summary>
        ///     字段类型
        /// </summary>
        public ColumnType Type
        {
            // A missing Column falls back to VarChar, which GetSqlValue quotes as text.
            get { return Column != null ? Column.ColumnType : ColumnType.VarChar; }
        }

        /// <summary>
        ///     属性
        /// </summary>
        public PropertyInfo Property { get; private set; }

        /// <summary>
        ///     字段
        /// </summary>
        public Column Column { get; private set; }

        /// <summary>
        ///     获取指定字段的实际值
        /// </summary>
        public object GetValue<T>(T data)
        {
            // Null when no property is mapped; GetSqlValue then writes null, 0 for Bool, or the
            // current time for DateTime.
            if (Property != null)
                return Property.GetValue(data, null);
            return null;
        }

        /// <summary>
        ///     获取Sql执行的字符串
        /// </summary>
        public string GetSqlValue<T>(T data)
        {
            var v = GetValue(data);
            switch (Type)
            {
                case ColumnType.Bool:
                    {
                        // Only a boxed true gives 1; false, null or any other value gives 0.
                        return Equals(true, v) ? "1" : "0";
                    }
                case ColumnType.DateTime:
                    {
                        // A null date is stored as the current local time, written in the sortable
                        // pattern yyyy-MM-ddTHH:mm:ss and quoted.
                        if (v == null) v = DateTime.Now;
                        var val = (DateTime)v;
                        return string.Format("'{0}'", val.ToString("s"));
                    }
                case ColumnType.Int:
                case ColumnType.Int64:
                case ColumnType.Integer:
                    {
                        // Numbers go unquoted through ToString, so 42 becomes 42 and null becomes
                        // the SQL keyword null.
                        return v == null ? "null" : v.ToString();
                    }
                default:
                    {
                        // Other types are quoted with single quotes doubled, so it's becomes
                        // 'it''s'.
                        return v == null ? "null" : string.Format("'{0}'", v.ToString().Replace("'", "''"));
                    }
            }
        }
    }
}
