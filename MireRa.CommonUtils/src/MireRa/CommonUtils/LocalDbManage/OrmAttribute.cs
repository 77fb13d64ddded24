/*
 * Attributes that mark a class with a table name and a property with column settings: type, name,
 * length, point, nullability, key, auto-increment and default text, the same set that Column
 * holds. OrmSys.Serialize<T>() reads TableOrmAttribute.TableName, and IsNullable starts as true
 * here, as it does in Column.
 */
using System;

namespace MireRa.CommonUtils.LocalDbManage
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TableOrmAttribute : Attribute
    {
        public TableOrmAttribute(string tableName)
        {
            this.TableName = tableName;
        }

        public string TableName { get; private set; }

    }

    [AttributeUsage(AttributeTargets.Property)]
    public class FileOrmAttribute : Attribute
    {
        public FileOrmAttribute(ColumnType type)
        {
            Type = type;
            IsNullable = true;

        }

        public ColumnType Type { get; private set; }

        public String FileName { get; set; }

        public int Lenght { get; set; }

        public int Point { get; set; }

        public Boolean IsNullable { get; set; }


        public Boolean IsEntityKey { get; set; }

        public Boolean IsAutoAdd { get; set; }

        public String DefaultString { get; set; }
    }
}
