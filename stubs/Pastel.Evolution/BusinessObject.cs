// Stands in for the accounting system's SDK: the common ground of its business objects, one table row
// each, read and written with plain parameterized SQL on DatabaseContext's connection and transaction.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;

namespace Pastel.Evolution
{
    /// <summary>SQL on the company connection inside the pending transaction; values go in as @p0, @p1, ...</summary>
    internal static class Db
    {
        internal static SqlCommand Command(string sql, params object[] args)
        {
            var cmd = new SqlCommand(sql, DatabaseContext.DBConnection, DatabaseContext.DBTransaction);
            for (int i = 0; i < args.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            return cmd;
        }

        internal static DataTable Table(string sql, params object[] args)
        {
            using (var cmd = Command(sql, args))
            {
                var table = new DataTable();
                new SqlDataAdapter(cmd).Fill(table);
                return table;
            }
        }

        internal static object Scalar(string sql, params object[] args)
        {
            using (var cmd = Command(sql, args))
            {
                object value = cmd.ExecuteScalar();
                return value is DBNull ? null : value;
            }
        }

        internal static int Exec(string sql, params object[] args)
        {
            using (var cmd = Command(sql, args))
                return cmd.ExecuteNonQuery();
        }

        /// <summary>The first column of the first row as an id, or -1.</summary>
        internal static int Id(string sql, params object[] args) => Scalar(sql, args) is object id ? Convert.ToInt32(id) : -1;

        internal static T Get<T>(DataRow row, string column)
        {
            object value = row[column];
            if (value is DBNull) return typeof(T) == typeof(string) ? (T)(object)"" : default(T);
            if (typeof(T) == typeof(bool) && value is string text) return (T)(object)(text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase));
            return value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>Stores the value converted to the column's type: "1"/"0" or a number into a bit column; into a text column, invariant text (bits as 1/0, dates as ISO).</summary>
        internal static void Set(DataRow row, string column, object value)
        {
            DataColumn col = row.Table.Columns[column] ?? throw new ArgumentException($"{row.Table.TableName} has no field '{column}'");
            if (value == null || value is DBNull) { row[col] = DBNull.Value; return; }
            if (col.DataType == typeof(string) && !(value is string))
                value = value is bool b ? (b ? "1" : "0") : value is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)
                      : Convert.ToString(value, CultureInfo.InvariantCulture);
            else if (col.DataType == typeof(bool) && !(value is bool))
                value = value is string s ? s.Trim() == "1" || s.Trim().Equals("true", StringComparison.OrdinalIgnoreCase)
                                          : Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
            row[col] = col.DataType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, col.DataType, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>One row of a company table, loaded by code or id, saved by inserting or updating it.</summary>
    public abstract class BusinessObject
    {
        internal readonly string Table, Key;

        /// <summary>The record's row: every column of the table, read and written by name.</summary>
        public DataRow RawFieldData { get; private set; }

        /// <summary>A new record: an empty row of the table.</summary>
        protected BusinessObject(string table, string key)
        {
            Table = table;
            Key = key;
            var schema = Db.Table($"SELECT * FROM {table} WHERE 1 = 0");
            schema.TableName = table;
            RawFieldData = schema.NewRow();
        }

        /// <summary>The record whose column holds the value; throws when there is none.</summary>
        protected BusinessObject(string table, string key, string column, object value)
        {
            Table = table;
            Key = key;
            var found = Db.Table($"SELECT * FROM {table} WHERE {column} = @p0", value);
            if (found.Rows.Count == 0)
                throw new Exception($"{GetType().Name} with {column} '{value}' not found");
            found.TableName = table;
            RawFieldData = found.Rows[0];
        }

        /// <summary>The record's id; 0 until it is saved.</summary>
        public long LongID => RawFieldData[Key] is DBNull ? 0 : Convert.ToInt64(RawFieldData[Key]);

        /// <summary>Inserts the record (its non-NULL columns) or updates it, then reads the stored row back.</summary>
        public virtual void Save()
        {
            bool insert = LongID == 0;
            var columns = RawFieldData.Table.Columns.Cast<DataColumn>()
                .Where(c => c.ColumnName != Key && !(insert && RawFieldData[c] is DBNull)).ToList();
            object[] values = columns.Select(c => RawFieldData[c]).ToArray();
            long id = LongID;
            if (insert)
            {
                string sql = columns.Count == 0 ? $"INSERT INTO {Table} DEFAULT VALUES"
                    : $"INSERT INTO {Table} ({string.Join(", ", columns.Select(c => "[" + c.ColumnName + "]"))}) VALUES ({string.Join(", ", columns.Select((c, i) => "@p" + i))})";
                id = Convert.ToInt64(Db.Scalar(sql + "; SELECT CAST(SCOPE_IDENTITY() AS int)", values));
            }
            else if (columns.Count > 0)
                Db.Exec($"UPDATE {Table} SET {string.Join(", ", columns.Select((c, i) => $"[{c.ColumnName}] = @p{i}"))} WHERE {Key} = @p{columns.Count}",
                        values.Concat(new object[] { id }).ToArray());
            DataRow stored = Db.Table($"SELECT * FROM {Table} WHERE {Key} = @p0", id).Rows[0];
            foreach (DataColumn column in RawFieldData.Table.Columns) Set(column.ColumnName, stored[column.ColumnName]);
        }

        protected T Get<T>(string column) => Db.Get<T>(RawFieldData, column);
        protected void Set(string column, object value) => Db.Set(RawFieldData, column, value);

        /// <summary>The id of the first row with the code, or -1.</summary>
        protected static int FindByCode(string table, string key, string codeColumn, string code) =>
            Db.Id($"SELECT {key} FROM {table} WHERE {codeColumn} = @p0", code ?? "");

        /// <summary>The id of the first row that the SQL condition selects, or -1.</summary>
        protected static int Find(string table, string key, string where) => Db.Id($"SELECT {key} FROM {table} WHERE {where}");
    }

    /// <summary>Any column of a record's row, by name (user-defined fields and other columns the object has no property for).</summary>
    public class FieldCollection
    {
        private readonly DataRow row;
        internal FieldCollection(DataRow row) { this.row = row; }

        public object this[string name]
        {
            get => row[name];
            set => Db.Set(row, name, value);
        }
    }

    /// <summary>Six address lines, the sixth being the postal code; either free-standing or the columns prefix1..prefix6 of a record.</summary>
    public class Address
    {
        private readonly string[] lines = new string[6];
        private readonly DataRow row;
        private readonly string prefix;

        public Address() { }
        internal Address(DataRow row, string prefix) { this.row = row; this.prefix = prefix; }

        private string Line(int i) => row == null ? lines[i] ?? "" : Db.Get<string>(row, prefix + (i + 1));
        private void Line(int i, string value) { if (row == null) lines[i] = value; else Db.Set(row, prefix + (i + 1), value); }

        public string Line1 { get => Line(0); set => Line(0, value); }
        public string Line2 { get => Line(1); set => Line(1, value); }
        public string Line3 { get => Line(2); set => Line(2, value); }
        public string Line4 { get => Line(3); set => Line(3, value); }
        public string Line5 { get => Line(4); set => Line(4, value); }
        public string Line6 { get => Line(5); set => Line(5, value); }
        public string PostalCode { get => Line(5); set => Line(5, value); }

        internal void CopyTo(DataRow target, string targetPrefix)
        {
            for (int i = 0; i < 6; i++) Db.Set(target, targetPrefix + (i + 1), Line(i));
        }
    }
}
