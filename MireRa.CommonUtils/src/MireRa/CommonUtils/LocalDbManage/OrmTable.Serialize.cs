using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace MireRa.CommonUtils.LocalDbManage
{
    /// <summary>
    /// 对象序列化
    /// </summary>
    class TableOrm<T> where T : new()
    {
        public TableOrm()
        {
            // The constructor throws when T lacks TableOrmAttribute.
            var type = typeof(T);
            var attr = type.GetCustomAttributes(typeof(TableOrmAttribute), false);
            if (attr.Length < 1)
            {
                throw new Exception($"类型{typeof(T).Name}:没有定义TableOrmAttribute特性");
            }

            var tableAttr = attr[0] as TableOrmAttribute;

            if (tableAttr != null)
            {
                this.Name = tableAttr.TableName;
                ColumnOrms = new List<ColumnOrm>();

                // Only public instance properties carrying FileOrmAttribute become columns, in
                // reflection order.
                type.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)
                    .ToList().ForEach(x =>
                        {
                            var attrs = x.GetCustomAttributes(typeof(FileOrmAttribute), false);
                            if (attrs.Length != 0)
                            {
                                var fileAttr = attrs[0] as FileOrmAttribute;
                                {
                                    if (fileAttr != null)
                                        ColumnOrms.Add(new ColumnOrm(new Column
                                            (
                                            string.IsNullOrWhiteSpace(fileAttr.FileName) ? x.Name : fileAttr.FileName,
                                            fileAttr.Type
                                            )
                                            {
                                                Lenght = fileAttr.Lenght,
                                                IsNullable = fileAttr.IsNullable,
                                                IsEntityKey = fileAttr.IsEntityKey,
                                                IsAutoAdd = fileAttr.IsAutoAdd,
                                                Point = fileAttr.Point,
                                                DefaultString = fileAttr.DefaultString
                                            }, x));
                                }
                            }
                        });

                // The first column marked auto-increment or key becomes the key used by Update,
                // Delete and Exists.
                PkColumn = ColumnOrms.FirstOrDefault(x => x.Column.IsAutoAdd || x.Column.IsEntityKey);

            }
        }

        public string Name { get; private set; }

        public List<ColumnOrm> ColumnOrms { get; private set; }

        public ColumnOrm PkColumn { get; private set; }

        public void OrmSynchronize()
        {
            var table = new OrmTable(Name);
            this.ColumnOrms.ForEach(x => table.AddColumn(x.Column));
            if (table.Columns.Count > 0)
                table.OrmSynchronize();
        }

        public T GetValue(System.Data.DataRow dr)
        {
            T temp = new T();
            // Missing columns and DBNull values leave the property at its default. The value is
            // assigned as read, so its type must match the property.
            this.ColumnOrms.ToList().ForEach(x =>
                                            {
                                                Object value = DBNull.Value;
                                                try
                                                {
                                                    if (dr.Table.Columns.Contains(x.FieldName))
                                                    {
                                                        value = dr[x.FieldName];
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    Logger.Log.Error(ex);
                                                }
                                                if (value != DBNull.Value)
                                                {
                                                    x.Property.SetValue(temp, value, null);
                                                }
                                            });
            return temp;
        }

        public void Add(T data, SQLiteConnection con = null)
        {
            List<string> listField = new List<string>();
            List<string> seriField = new List<string>();
            var cmd = new SQLiteCommand();
            // Auto-increment keys are omitted so the database assigns them.
            this.ColumnOrms
                    .Where(x => !(x.Column.IsAutoAdd && x.Column.IsEntityKey)).ToList()
                    .ForEach(x =>
                        {
                            var value = x.GetValue(data);
                            // A null value is omitted, so the column falls back to NULL or its
                            // database default.
                            if (value == null)
                            {
                                return;
                            }
                            listField.Add(x.FieldName);
                            seriField.Add("@" + x.FieldName);
                            cmd.Parameters.AddWithValue("@" + x.FieldName, x.GetValue(data));
                        });

            cmd.CommandText = $"INSERT INTO {Name} ({string.Join(",", listField)}) VALUES ({string.Join(",", seriField)})";

            SqlLiteHelper.ExecuteNonQuery(cmd, con);
        }

        public void Update(T data, System.Data.SQLite.SQLiteConnection con = null)
        {
            if (PkColumn != null)
            {
                var cmd = new SQLiteCommand();

                List<string> values = new List<string>();
                ColumnOrms
                    .Where(x => !(x.Column.IsAutoAdd && x.Column.IsEntityKey)).ToList()
                    .ForEach(x =>
                        {
                            values.Add($"{x.FieldName}=@{x.FieldName}");
                            cmd.Parameters.AddWithValue("@" + x.FieldName, x.GetValue(data));
                        });
                // The key needs a parameter for the WHERE clause even when it was skipped from SET
                // because it is auto-increment.
                if (!cmd.Parameters.Contains("@" + PkColumn.FieldName))
                {
                    cmd.Parameters.AddWithValue("@" + PkColumn.FieldName, PkColumn.GetValue(data));
                }

                cmd.CommandText = $"UPDATE {Name} SET {string.Join(",", values)} WHERE {PkColumn.FieldName} = {("@" + PkColumn.FieldName)}";

                SqlLiteHelper.ExecuteNonQuery(cmd, con);
            }
            else
            { throw new Exception("没有定义主键，更新失败"); }
        }

        public void Delete(T data, SQLiteConnection con = null)
        {
            if (PkColumn != null)
            {
                // The key is embedded as SQL text via GetSqlValue rather than passed as a
                // parameter.
                SqlLiteHelper.ExecuteNonQuery($"DELETE FROM {Name} WHERE {PkColumn.FieldName} = {PkColumn.GetSqlValue(data)}", con);
            }
            else
            { throw new Exception("没有定义主键，删除失败"); }
        }

        public bool Exists(T data, SQLiteConnection con = null)
        {
            if (PkColumn != null)
            {
                var dr = SqlLiteHelper.ExecuteDataReader($"select {PkColumn.FieldName} FROM {Name} WHERE {PkColumn.FieldName} = {PkColumn.GetSqlValue(data)}", con);
                // When no shared connection is passed, a failed query returns null here and
                // HasRows then throws.
                return dr.HasRows;
            }
            else
            { throw new Exception("没有定义主键"); }
        }
    }
}
