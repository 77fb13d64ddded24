/*
 * Pairs a mapped property with its Column definition, and renders that property's value on an
 * object as a SQL literal suited to the column's type.
 */
using System;
using System.Reflection;
using System.Data.SQLite;

namespace MireRa.CommonUtils.LocalDbManage
{
    class ColumnOrm
    {
        public ColumnOrm(Column column, PropertyInfo property)
        {
            this.Column = column;
            this.Property = property;
        }

        public String PropertyName
        {
            get
            {
                if (Property != null)
                {
                    return this.Property.Name;
                }
                return string.Empty;
            }
        }

        public String FieldName
        {
            get
            {
                if (this.Column != null)
                    return this.Column.Name;
                return string.Empty;
            }
        }

        /// <summary>
        /// Falls back to VarChar when there is no Column, so GetSqlValue then quotes the value as
        /// text.
        /// </summary>
        public ColumnType Type
        {
            get
            {
                if (this.Column != null)
                    return this.Column.ColumnType;
                return ColumnType.VarChar;
            }
        }

        public PropertyInfo Property { get; private set; }

        public Column Column { get; private set; }

        public object GetValue<T>(T data)
        {
            if (this.Property != null)
                return this.Property.GetValue(data, null);
            return null;
        }
        /// <summary>
        /// Bool gives 1 only for a boxed true, so both null and false give 0. A null DateTime
        /// becomes the current local time, and any other value must be a DateTime; it is written
        /// with the sortable "s" pattern as 'yyyy-MM-ddTHH:mm:ss'. Null integers give unquoted
        /// null. Every other type is wrapped in single quotes, with inner quotes doubled, so it's
        /// becomes 'it''s'.
        /// </summary>
        public string GetSqlValue<T>(T data)
        {
            var value = GetValue(data);
            switch (this.Type)
            {
                case ColumnType.Bool:
                    return object.Equals(true, value) ? "1" : "0";
                case ColumnType.DateTime:
                    if (value == null)
                    {
                        value = DateTime.Now;
                    }
                    return string.Format("'{0}'", ((DateTime)value).ToString("s"));
                case ColumnType.Int:
                case ColumnType.Int64:
                case ColumnType.Integer:
                    if (value == null)
                        return "null";
                    return value.ToString();
                default:
                    if (value == null)
                        return "null";
                    return string.Format("'{0}'", value.ToString().Replace("'", "''"));
            }
        }
    }
}
