/*
 * Describes a table as a name plus an ordered list of Column definitions, and keeps the SQLite
 * schema in step with it. OrmSynchronize probes the table with an empty select. If the probe
 * fails, the table is created from all columns; if it succeeds, each declared column the existing
 * table lacks is added with ALTER TABLE. ColumnHelper turns one Column into SQL text, and both
 * CREATE TABLE and ALTER TABLE use that text. Columns are only added here; existing ones are never
 * changed or dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Data;

namespace MireRa.CommonUtils.LocalDbManage
{
    class OrmTable
    {
        /// <summary>
        /// 创建表
        /// </summary>
        /// <param name="tablename">表名</param>
        public OrmTable(String tablename)
        {
            Name = tablename;
            Columns = new List<Column>();
        }



        /// <summary>
        /// 表名
        /// </summary>
        public String Name { get; private set; }

        public List<Column> Columns { get; private set; }

        /// <summary>
        /// Returns this so definitions can be chained, e.g. new
        /// OrmTable("T").AddColumn(a).AddColumn(b). Duplicates are not checked and would appear
        /// twice in CREATE TABLE.
        /// </summary>
        public OrmTable AddColumn(Column column)
        {
            Columns.Add(column);
            return this;
        }

        public virtual void OrmSynchronize()
        {
            // True means the table already existed, and only then is AlterColumn needed, since a
            // newly created table already has every column.
            var IsFirst = AddIfExists();
            if (IsFirst)
            {
                AlterColumn();
            }
        }

        protected bool AddIfExists()
        {
            try
            {
                // WHERE 1 = 2 returns no rows, so the statement only checks that the table exists.
                // Any exception, not just a missing table, is taken as absence and leads to CREATE
                // TABLE IF NOT EXISTS.
                var dr = SqlLiteHelper.ExecuteNonQuery(String.Format("SELECT * FROM {0} WHERE 1 = 2", Name));
                return true;
            }
            catch (System.Exception)
            {
                SqlLiteHelper.ExecuteNonQuery(AddSql());
                return false;
            }

        }

        public void AlterColumn()
        {
            // The empty result still carries the table's column names, which are compared with the
            // declared ones. A null result, which ExecuteDataTable returns on any error, skips the
            // step.
            var tableInfo = SqlLiteHelper.ExecuteDataTable(String.Format("SELECT * FROM {0} WHERE 1 = 2", Name));
            if (tableInfo != null)
            {
                foreach (var column in this.Columns.Where(x => !tableInfo.Columns.Contains(x.Name)).ToList())
                {
                    SqlLiteHelper.ExecuteNonQuery(ColumnHelper.Alter(column, Name));
                }
            }
        }

        protected String AddSql()
        {
            if (this.Columns.Count > 0)
            {
                String tempvalue = String.Empty;
                foreach (var column in this.Columns)
                {
                    // The key and autoincrement words go after each column's own definition,
                    // before the next comma. For example, an INTEGER key with IsAutoAdd gives
                    // "[Id] INTEGER  PRIMARY KEY AUTOINCREMENT". SQLite accepts AUTOINCREMENT only
                    // on an INTEGER PRIMARY KEY.
                    tempvalue = AddVale(tempvalue, String.Format("{0}", ColumnHelper.TableColum(column)), ",");
                    if (column.IsEntityKey)
                        tempvalue += " PRIMARY KEY";
                    if (column.IsAutoAdd)
                        tempvalue += " AUTOINCREMENT";
                }
                return String.Format("CREATE TABLE IF NOT EXISTS {0} ( {1} )", Name, tempvalue);

            }
            // A table with no columns cannot be created, so this throws instead of returning SQL.
            throw new ArgumentNullException(String.Format("{0}中没有添加字段", Name));

        }

        /// <summary>
        /// Joins value onto joined with the separator, skipping the separator when joined is empty: ("",
        /// "a", ",") gives "a", then ("a", "b", ",") gives "a,b".
        /// </summary>
        protected String AddVale(String joined, String value, String separator)
        {
            if (!string.IsNullOrEmpty(joined))
            {
                return joined + separator + value;
            }
            else
            {
                return value;
            }
        }

    }





    /// <summary>
    /// One column's definition. A new column is nullable, not a key and not autoincrement, and has
    /// an empty DefaultString.
    /// </summary>
    class Column
    {
        /// <summary>
        /// 字段定义
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="type">数据类型</param>
        /// <param name="length">长度</param>
        public Column(String name, ColumnType type, int length = 0)
        {
            Name = name;
            ColumnType = type;
            Lenght = length;
            IsEntityKey = false;
            IsNullable = true;
            Point = 0;
            DefaultString = "";
            IsAutoAdd = false;

        }

        public String Name { get; private set; }

        public ColumnType ColumnType { get; private set; }

        public int Lenght { get; set; }



        public int Point { get; set; }

        public Boolean IsNullable { get; set; }


        public Boolean IsEntityKey { get; set; }

        public Boolean IsAutoAdd { get; set; }

        /// <summary>
        /// Inserted verbatim after the type and any NOT NULL, so it must be complete SQL such as
        /// "DEFAULT 0".
        /// </summary>
        public String DefaultString { get; set; }
    }


    /// <summary>
    /// Holds static helpers only; the private constructor prevents instances.
    /// </summary>
    class ColumnHelper
    {
        private ColumnHelper()
        {

        }

        /// <summary>
        /// For example, Age as Int with length 4, not nullable, with DefaultString "DEFAULT 0",
        /// gives "ALTER TABLE T ADD COLUMN [Age] INT(4) NOT NULL DEFAULT 0". SQLite rejects a NOT
        /// NULL column added this way unless it has a non-null default.
        /// </summary>
        public static string Alter(Column column, string tablename)
        {
            return string.Format("ALTER TABLE {0} ADD COLUMN [{1}] {2} {3}"
                , tablename
                , column.Name
                , GetTypeInfo(column)
                , (column.IsNullable ? string.Empty : "NOT NULL ") + column.DefaultString);
        }

        public static string TableColum(Column column)
        {
            return string.Format("[{0}] {1} {2}"
                , column.Name
                , GetTypeInfo(column)
                , (column.IsNullable ? string.Empty : "NOT NULL ") + column.DefaultString);
        }

        /// <summary>
        /// A length appears only for VarChar, Int, NvarChar and Char, so a length of 0 gives e.g.
        /// VarChar(0). An unlisted type yields null, which string.Format writes as empty text,
        /// leaving no type in the definition.
        /// </summary>
        private static string GetTypeInfo(Column column)
        {
            string type;
            switch (column.ColumnType)
            {
                case ColumnType.VarChar:
                    type = string.Format("VarChar({0})", column.Lenght);
                    break;
                case ColumnType.Bool:
                    type = "BOOL";
                    break;
                case ColumnType.DateTime:
                    type = "DATETIME";
                    break;
                case ColumnType.Int64:
                    type = "INT64";
                    break;
                case ColumnType.Int:
                    type = string.Format("INT({0})", column.Lenght);
                    break;
                case ColumnType.Integer:
                    type = "INTEGER";
                    break;
                case ColumnType.NvarChar:
                    type = string.Format("NVARCHAR({0})", column.Lenght);
                    break;
                case ColumnType.Char:
                    type = string.Format("CHAR({0})", column.Lenght);
                    break;
                case ColumnType.Text:
                    type = string.Format("TEXT");
                    break;
                default:
                    type = null;
                    break;
            }
            return type;
        }
    }





}
