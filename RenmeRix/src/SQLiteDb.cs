/*
 * Keeps one shared SQLite connection open to a file beside the executable and stores values as
 * text in tables created on demand, keyed by branch and key. Initialize must run first. Every
 * later read or write takes the same lock, checks the connection, ensures the table exists and
 * quotes the table name before building SQL. Writes update in place and insert only when nothing
 * matched, so the Created stamp survives rewrites. ReadValue converts the stored text to the
 * requested type, while ReadValueWithCreated returns the raw text with its creation stamp; Close
 * releases the connection so Initialize can open it again.
 */
namespace RenmeRix
{
    /// <summary>
    /// SQLite-backed key/value store. All values are stored in a single .sqlite file
    /// located beside the application executable. Values are addressed by table,
    /// branch and key.
    /// </summary>
    public static class SqLiteDb
    {
        /// <summary>
        /// The one connection shared by all methods. Null or not open means uninitialized, and
        /// every public read or write rejects that with InvalidOperationException.
        /// </summary>
        private static Microsoft.Data.Sqlite.SqliteConnection _connection;
        /// <summary>
        /// Full path of the database file, set by Initialize and used in its error messages.
        /// </summary>
        private static string _databasePath;
        /// <summary>
        /// Serializes every public method, so the single connection is never used by two threads at
        /// once and an update and its follow-up insert can't be interleaved.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// Initializes the SQLite database. The file is created beside the executable
        /// if it does not already exist. The connection is opened exactly once and
        /// kept open until <see cref="Close"/> is called.
        /// </summary>
        /// <param name="fileName">
        /// Database file name. The .sqlite extension is added automatically if omitted.
        /// </param>
        public static void Initialize(string fileName)
        {
            // Append extension if missing
            if (!fileName.EndsWith(".sqlite", System.StringComparison.OrdinalIgnoreCase))
                fileName += ".sqlite";

            // The suffix check above ignores case, so "settings" becomes "settings.sqlite" while
            // "Data.SQLITE" is kept, and a null name throws NullReferenceException there, before
            // the lock. A second call while the connection is open returns even if it names
            // another file, so the first file stays in use.
            lock (_lock)
            {
                // If connection already exists and is open, return silently (idempotent)
                if (_connection != null && _connection.State == System.Data.ConnectionState.Open)
                    return;

                // Build full path using AppDomain.CurrentDomain.BaseDirectory
                _databasePath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, fileName);

                // Create connection string with all required options
                string connectionString = $"Data Source={_databasePath};";

                // Native-library failures are caught before the general case so each gets its own
                // message. Every branch resets _connection to null so later calls see the store as
                // uninitialized rather than half-open, and the original error is kept as the inner
                // exception.
                try
                {
                    _connection = new Microsoft.Data.Sqlite.SqliteConnection(connectionString);
                    _connection.Open();
                }
                catch (System.DllNotFoundException ex)
                {
                    _connection = null;
                    throw new System.Exception(
                        "SQLite native library not found. Please ensure SQLite.Interop.dll is in the x64 or x86 folder " +
                        "next to the application. Database file would be: " + _databasePath,
                        ex);
                }
                catch (System.IO.FileNotFoundException ex)
                {
                    _connection = null;
                    throw new System.Exception(
                        "SQLite native library file not found. Please ensure the x64 and x86 folders with " +
                        "SQLite.Interop.dll exist in the application directory. Database file would be: " + _databasePath,
                        ex);
                }
                catch (System.BadImageFormatException ex)
                {
                    _connection = null;
                    throw new System.Exception(
                        "SQLite native library architecture mismatch. Ensure you are using the correct " +
                        "version (x64/x86) for your application. Database file would be: " + _databasePath,
                        ex);
                }
                catch (System.Exception ex)
                {
                    _connection = null;
                    throw new System.Exception(
                        $"Could not initialize SQLite database at '{_databasePath}'. Error: {ex.Message}",
                        ex);
                }
            }
        }

        /// <summary>
        /// Checks if a table exists and creates it if it does not exist.
        /// Assumes the connection is already open.
        /// </summary>
        private static void EnsureTableExists(string tableName)
        {
            // Has no lock of its own; it runs only from the public methods, which already hold
            // _lock.
            if (_connection == null || _connection.State != System.Data.ConnectionState.Open)
                throw new System.InvalidOperationException("Database not initialized. Please call SqLiteDb.Initialize() first before using the database.");

            // Sanitize table name to prevent SQL injection
            string safeTableName = QuoteIdentifier(tableName);

            // Every column is TEXT and (Branch, Key) is the primary key, so a table holds at most
            // one row per pair. This statement runs on every read and write and does nothing once
            // the table exists, so reading from an unknown table name creates that table empty.
            string createTableSql =
                $"CREATE TABLE IF NOT EXISTS {safeTableName} (" +
                $"Branch TEXT, " +
                $"Key TEXT, " +
                $"Value TEXT, " +
                $"Created TEXT, " +
                $"LastUpdated TEXT, " +
                $"ErrorMessage TEXT, " +
                $"PRIMARY KEY (Branch, Key));";

            using (var checkCmd = new Microsoft.Data.Sqlite.SqliteCommand(createTableSql, _connection))
            {
                try
                {
                    checkCmd.ExecuteNonQuery();
                }
                catch (System.Exception ex)
                {
                    throw new System.Exception($"Could not create or access table '{tableName}'. {ex.Message}", ex);
                }
            }
        }

        /// <summary>
        /// Writes (inserts or updates) a value in the database using branch AND key as composite primary key.
        /// </summary>
        public static void WriteValue(string tableName, string branch, string valueName, object value, string errorMessage = "")
        {
            lock (_lock)
            {
                if (_connection == null || _connection.State != System.Data.ConnectionState.Open)
                    throw new System.InvalidOperationException("Database not initialized. Please call SqLiteDb.Initialize() first before writing values.");

                EnsureTableExists(tableName);

                string safeTableName = QuoteIdentifier(tableName);
                // UTC, invariant culture and a fixed zero-padded layout, so stamps sort correctly
                // as plain text. A new row gets the same stamp in both Created and LastUpdated.
                string nowStr = System.DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);

                // First try to UPDATE existing record — preserve Created timestamp
                string updateSql =
                    $"UPDATE {safeTableName} SET Value = @value, LastUpdated = @lastUpdated, ErrorMessage = @errorMessage WHERE Branch = @branch AND Key = @key;";

                // The update runs first so an existing row keeps its Created stamp; a new row is
                // inserted below only when no row matched.
                using (var updateCmd = new Microsoft.Data.Sqlite.SqliteCommand(updateSql, _connection))
                {
                    // Values are stored as invariant-culture text, so 1.5 is saved as "1.5"
                    // whatever the machine's locale. Null becomes SQL NULL, which ReadValue later
                    // turns into the type's default.
                    updateCmd.Parameters.AddWithValue("@value", value == null ? System.DBNull.Value : System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                    updateCmd.Parameters.AddWithValue("@lastUpdated", nowStr);
                    // A null error message is stored as an empty string, here and in the insert.
                    updateCmd.Parameters.AddWithValue("@errorMessage", errorMessage ?? string.Empty);
                    updateCmd.Parameters.AddWithValue("@branch", branch);
                    updateCmd.Parameters.AddWithValue("@key", valueName);

                    try
                    {
                        int rowsAffected = updateCmd.ExecuteNonQuery();
                        // If no rows were affected, INSERT a new record
                        if (rowsAffected == 0)
                        {
                            string insertSql =
                                $"INSERT INTO {safeTableName} (Branch, Key, Value, Created, LastUpdated, ErrorMessage) VALUES (@branch, @key, @value, @created, @lastUpdated, @errorMessage);";

                            using (var insertCmd = new Microsoft.Data.Sqlite.SqliteCommand(insertSql, _connection))
                            {
                                insertCmd.Parameters.AddWithValue("@branch", branch);
                                insertCmd.Parameters.AddWithValue("@key", valueName);
                                insertCmd.Parameters.AddWithValue("@value", value == null ? System.DBNull.Value : System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                                insertCmd.Parameters.AddWithValue("@created", nowStr);
                                insertCmd.Parameters.AddWithValue("@lastUpdated", nowStr);
                                insertCmd.Parameters.AddWithValue("@errorMessage", errorMessage ?? string.Empty);
                                insertCmd.ExecuteNonQuery();
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // A failure from either statement is rewrapped with the table, branch and
                        // key names, and the original is kept as the inner exception.
                        throw new System.Exception($"Could not save '{valueName}' in branch '{branch}' to table '{tableName}'. {ex.Message}", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Reads a value from the database. Returns default(T) if the branch/key combination does not exist.
        /// </summary>
        public static T ReadValue<T>(string tableName, string branch, string valueName)
        {
            lock (_lock)
            {
                if (_connection == null || _connection.State != System.Data.ConnectionState.Open)
                    throw new System.InvalidOperationException("Database not initialized. Please call SqLiteDb.Initialize() first before reading values.");

                EnsureTableExists(tableName);

                string safeTableName = QuoteIdentifier(tableName);
                string selectSql = $"SELECT Value FROM {safeTableName} WHERE Branch = @branch AND Key = @key;";

                using (var selectCmd = new Microsoft.Data.Sqlite.SqliteCommand(selectSql, _connection))
                {
                    selectCmd.Parameters.AddWithValue("@branch", branch);
                    selectCmd.Parameters.AddWithValue("@key", valueName);

                    try
                    {
                        // A missing row gives null and a stored NULL gives DBNull, and both fall
                        // back to GetDefaultValue. Otherwise the text is converted with invariant
                        // culture: "1.5" read as double gives 1.5, while read as int it raises
                        // FormatException, which is caught below.
                        var result = selectCmd.ExecuteScalar();

                        // If no record exists or value is null, return default
                        if (result == null || result == System.DBNull.Value)
                            return GetDefaultValue<T>();

                        // Convert stored string to the requested type
                        return (T)System.Convert.ChangeType(result, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (System.InvalidCastException ex)
                    {
                        // Cast and format failures are rethrown as the same exception type with
                        // the key named, so callers can still catch them by type. Anything else
                        // becomes a plain Exception.
                        throw new System.InvalidCastException($"Cannot convert '{valueName}' in branch '{branch}' to type '{typeof(T).Name}'. The stored value has a different data type.", ex);
                    }
                    catch (System.FormatException ex)
                    {
                        throw new System.FormatException($"Cannot convert '{valueName}' in branch '{branch}' to type '{typeof(T).Name}'. The value format is invalid.", ex);
                    }
                    catch (System.Exception ex)
                    {
                        throw new System.Exception($"Could not read '{valueName}' from branch '{branch}' in table '{tableName}'. {ex.Message}", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the value and creation timestamp for a given branch/key.
        /// Returns Value = null (and Created = null) if the record does not exist.
        /// </summary>
        public static (string Value, string Created) ReadValueWithCreated(string tableName, string branch, string valueName)
        {
            lock (_lock)
            {
                if (_connection == null || _connection.State != System.Data.ConnectionState.Open)
                    throw new System.InvalidOperationException("Database not initialized. Please call SqLiteDb.Initialize() first before reading values.");

                EnsureTableExists(tableName);

                string safeTableName = QuoteIdentifier(tableName);
                string selectSql = $"SELECT Value, Created FROM {safeTableName} WHERE Branch = @branch AND Key = @key;";

                using (var selectCmd = new Microsoft.Data.Sqlite.SqliteCommand(selectSql, _connection))
                {
                    selectCmd.Parameters.AddWithValue("@branch", branch);
                    selectCmd.Parameters.AddWithValue("@key", valueName);

                    try
                    {
                        // No type conversion happens here. A missing row returns (null, null),
                        // which callers can tell apart from a stored NULL value because that row
                        // still returns its Created stamp.
                        using (var reader = selectCmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                string value = reader.IsDBNull(0) ? null : reader.GetString(0);
                                string created = reader.IsDBNull(1) ? null : reader.GetString(1);
                                return (value, created);
                            }
                            return (null, null);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        throw new System.Exception($"Could not read '{valueName}' from branch '{branch}' in table '{tableName}'. {ex.Message}", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the appropriate default value for a given type.
        /// </summary>
        private static T GetDefaultValue<T>()
        {
            // Missing or NULL values read as 0 for these four numeric types, an empty string for
            // string and false for bool. Any other type falls through to default(T), e.g. 0 for
            // long or null for a reference type.
            System.Type type = typeof(T);
            if (type == typeof(int) || type == typeof(decimal) || type == typeof(float) || type == typeof(double))
                return (T)System.Convert.ChangeType(0, type, System.Globalization.CultureInfo.InvariantCulture);

            if (type == typeof(string))
                return (T)System.Convert.ChangeType(string.Empty, type, System.Globalization.CultureInfo.InvariantCulture);

            if (type == typeof(bool))
                return (T)System.Convert.ChangeType(false, type, System.Globalization.CultureInfo.InvariantCulture);

            return default(T);
        }

        /// <summary>
        /// Quotes an identifier with double quotes to prevent SQL injection and handle special characters.
        /// </summary>
        private static string QuoteIdentifier(string identifier)
        {
            // Wraps the name in double quotes and doubles any quote inside it, e.g. my"tab becomes
            // "my""tab", so SQLite reads the whole name as one identifier.
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Closes the database connection and cleans up resources.
        /// </summary>
        public static void Close()
        {
            // Only an open connection is closed and released, which leaves _connection null so
            // Initialize can open the store again. A connection that exists but isn't open is left
            // as is.
            lock (_lock)
            {
                if (_connection != null && _connection.State == System.Data.ConnectionState.Open)
                {
                    _connection.Close();
                    _connection.Dispose();
                    _connection = null;
                }
            }
        }
    }
}
