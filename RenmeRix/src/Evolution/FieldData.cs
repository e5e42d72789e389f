/*
 * Base of the Evolution record classes: one table row in RawFieldData, typed reads and writes of
 * its columns, and SaveToDB, which inserts or updates that row on DatabaseContext.DBConnection in
 * the pending DatabaseContext.DBTransaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;

namespace RenmeRix.Evolution
{
    public class FieldData
    {
        /// <summary>The record's row: loaded from a query, or a blank row from NewRawFieldData.</summary>
        public DataRow RawFieldData { get; set; }

        /// <summary>An empty row with the columns, and their types, that the table has in the database.</summary>
        protected DataRow NewRawFieldData(string table)
        {
            return DatabaseContext.ExecuteCommandDataTable(DatabaseContext.DBConnection, DatabaseContext.DBTransaction,
                "SELECT TOP 0 * FROM " + Quote(table)).NewRow();
        }

        /// <summary>The column's value as T, converted when the column has another type; a NULL gives "" for a string, else default(T).</summary>
        protected T GetField<T>(string column)
        {
            object value = RawFieldData[column];
            if (value == null || value is DBNull)
                return typeof(T) == typeof(string) ? (T)(object)string.Empty : default(T);
            if (value is T typed)
                return typed;
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>Stores the value converted to the column's type (e.g. 0/1 into a bit column, a date string into a datetime); null stores NULL.</summary>
        protected void SetField(string column, object value)
        {
            DataColumn col = RawFieldData.Table.Columns[column] ?? throw new ArgumentException("The record has no column '" + column + "'");
            RawFieldData[col] = value == null || value is DBNull ? DBNull.Value
                : col.DataType.IsInstanceOfType(value) ? value
                : Convert.ChangeType(value, col.DataType, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Inserts the row when its key is NULL or 0 (its non-NULL columns only), else updates the row with that key.
        /// Identity and computed columns are never written; after an insert the new identity and the defaults the database filled in are read back into RawFieldData.
        /// </summary>
        protected void SaveToDB(string table, string keyColumn)
        {
            SqlCommand cmd = new SqlCommand(@"SELECT C.name, C.is_identity, C.is_computed
                                              FROM sys.columns C INNER JOIN sys.tables T ON C.object_id = T.object_id
                                              WHERE T.name = @table");
            cmd.Parameters.AddWithValue("@table", table);
            DataTable columns = DatabaseContext.ExecuteCommandDataTable(DatabaseContext.DBConnection, DatabaseContext.DBTransaction, cmd);
            if (columns.Rows.Count == 0)
                throw new Exception("Table '" + table + "' was not found in the database");

            object key = RawFieldData[keyColumn];
            bool insert = key == null || key is DBNull || Convert.ToString(key, CultureInfo.InvariantCulture) == "0";
            string identity = null;
            List<string> names = new List<string>();
            foreach (DataRow column in columns.Rows)
            {
                string name = (string)column["name"];
                if (Convert.ToBoolean(column["is_identity"]))
                    identity = name;
                else if (!Convert.ToBoolean(column["is_computed"]) && RawFieldData.Table.Columns.Contains(name)
                         && (insert ? !(RawFieldData[name] is DBNull) : !name.Equals(keyColumn, StringComparison.OrdinalIgnoreCase)))
                    names.Add(name);
            }

            cmd = new SqlCommand();
            for (int i = 0; i < names.Count; i++)
            {
                SqlParameter parameter = cmd.Parameters.AddWithValue("@p" + i, RawFieldData[names[i]]);
                if (RawFieldData.Table.Columns[names[i]].DataType == typeof(byte[]))
                    parameter.SqlDbType = SqlDbType.VarBinary; // a NULL would otherwise go as nvarchar
            }
            if (insert)
                cmd.CommandText = "INSERT INTO " + Quote(table) + " (" + string.Join(", ", names.Select(Quote)) + ") VALUES ("
                    + string.Join(", ", names.Select((n, i) => "@p" + i)) + "); SELECT CAST(SCOPE_IDENTITY() AS bigint)";
            else
            {
                cmd.CommandText = "UPDATE " + Quote(table) + " SET " + string.Join(", ", names.Select((n, i) => Quote(n) + " = @p" + i))
                    + " WHERE " + Quote(keyColumn) + " = @key";
                cmd.Parameters.AddWithValue("@key", key);
            }
            object newId = DatabaseContext.ExecuteCommandScalar(DatabaseContext.DBConnection, DatabaseContext.DBTransaction, cmd);
            if (insert && identity != null && newId != null)
            {
                if (RawFieldData.Table.Columns.Contains(identity))
                    SetField(identity, newId);
                // Reads the new row back, so the values the database filled in (defaults) are in RawFieldData too.
                cmd = new SqlCommand("SELECT * FROM " + Quote(table) + " WHERE " + Quote(identity) + " = @id");
                cmd.Parameters.AddWithValue("@id", newId);
                DataRow saved = DatabaseContext.ExecuteCommandDataTable(DatabaseContext.DBConnection, DatabaseContext.DBTransaction, cmd).Rows[0];
                foreach (DataColumn column in RawFieldData.Table.Columns)
                    if (RawFieldData[column] is DBNull && saved.Table.Columns.Contains(column.ColumnName))
                        SetField(column.ColumnName, saved[column.ColumnName]);
            }
        }

        /// <summary>Loads the one row that the query finds, given its @value parameter, into RawFieldData; throws notFound otherwise.</summary>
        protected void LoadRow(string sql, object value, string notFound)
        {
            SqlCommand cmd = new SqlCommand(sql);
            cmd.Parameters.AddWithValue("@value", value ?? "");
            DataTable table = DatabaseContext.ExecuteCommandDataTable(cmd);
            if (table.Rows.Count != 1)
                throw new Exception(notFound);
            RawFieldData = table.Rows[0];
        }

        private static string Quote(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }
    }
}
