using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace RenmeRix.Evolution
{
    public static class DatabaseContext
    {
        public enum StatusStripType
        {
            ServerDatabaseCommonDatabaseCompanyNameAgentNameDateBranch,
            ServerDatabaseCommonDatabaseCompanyNameAgentNameDate,
            ServerDatabaseCompanyName
        }

        #region ENumerations
        ///<summary>Indicates whether threading support is required</summary>
        public enum ThreadingSupport
        {
            ///<summary>Yes</summary>
            Yes,
            ///<summary>No</summary>
            No
        }
        #endregion

        #region Fields
        /// <summary>Main Evolution data connection</summary>
        public static SqlConnection DBConnection;
        /// <summary>Main evolution transaction</summary>
        public static SqlTransaction DBTransaction;
        /// <summary>Evolution common connection</summary>
        public static SqlConnection CommonDBConnection;
        ///<summary>Default command timeout for all database sql statements</summary>
        public static Int32 DefaultCommandTimeout;
        ///<summary>Current evolution connection information</summary>
        public static Evo.Connection evo;
        ///<summary>Current agent (optional)</summary>
        public static Agent CurrentAgent;
        #endregion

        #region Properties
        ///<summary>Current evolution version</summary>
        public static String EvolutionVersion =>
            DatabaseContext.ExecuteCommand<String>(@"SELECT cValue
                            FROM _etblSystem
                            WHERE cIdentity = 'Ver_App' ");

        ///<summary>Current evolution major version</summary>
        public static String EvolutionMajorVersion => EvolutionVersion.Left(4);

        /// <summary>
        /// Gets the version of the running SDK, i.e. Pastel.Evolution Nuget
        /// Fallback: returns "N/A" if it cannot be read.
        /// </summary>
        public static String SdkVersion
        {
            get
            {
                try
                {
                    // Ensure the assembly is loaded
                    var asm = System.AppDomain.CurrentDomain.GetAssemblies()
                        .FirstOrDefault(a => a.GetName().Name == "Pastel.Evolution");
                    if (asm == null)
                        asm = System.Reflection.Assembly.Load("Pastel.Evolution");

                    // Prefer AssemblyFileVersion attribute
                    var fileAttr = asm.GetCustomAttribute<System.Reflection.AssemblyFileVersionAttribute>();
                    var ver = fileAttr?.Version;

                    // If attribute absent, use file version info from disk
                    if (String.IsNullOrWhiteSpace(ver) &&
                        !String.IsNullOrEmpty(asm.Location))
                    {
                        ver = System.Diagnostics.FileVersionInfo
                                 .GetVersionInfo(asm.Location)
                                 .FileVersion;
                    }

                    // Fallback to 4-part AssemblyVersion
                    if (String.IsNullOrWhiteSpace(ver))
                        ver = asm.GetName().Version.ToString();

                    return ver;
                }
                catch
                {
                    return "N/A";
                }
            }
        }

        /// <summary>
        /// Refreshes existing version labels on the status strip or inserts new ones after afterIndex.
        /// </summary>
        /// <param name="strip">The StatusStrip to update.</param>
        /// <param name="afterIndex">Index after which to insert version labels.</param>
        /// <param name="evolutionVersion">Optional: supply a custom Evolution version if already available.</param>
        public static void AddVersionLabels(StatusStrip strip, int afterIndex, String evolutionVersion = null)
        {
            if (strip == null)
                return;

            try
            {
                // Evolution version
                if (evolutionVersion == null)
                {
                    try
                    {
                        evolutionVersion = EvolutionVersion;
                    }
                    catch
                    {
                        evolutionVersion = "N/A";
                    }
                }

                // --- Remove existing labels by name ---
                String[] names = new[] { "ttsEvolutionVersion", "ttsSdkVersion" };
                foreach (String name in names)
                {
                    var items = strip.Items.Find(name, false);
                    foreach (var item in items)
                    {
                        strip.Items.Remove(item);
                    }
                }

                // --- Insert new labels ---
                int insertPos = Math.Min(afterIndex + 1, strip.Items.Count);

                var tssEvolutionVersion = CreateVersionLabel(
                    "ttsEvolutionVersion",
                    "Evolution version: " + evolutionVersion);

                var tssSdkVersion = CreateVersionLabel(
                    "ttsSdkVersion",
                    "SDK version: " + SdkVersion);

                strip.Items.Insert(insertPos, tssEvolutionVersion);
                strip.Items.Insert(insertPos + 1, tssSdkVersion);
            }
            catch (Exception ex)
            {
                Log.Write(
                    "Unable to add the version labels to the status strip: [" + ex.Message + "]",
                    System.Drawing.Color.Red,
                    nameof(AddVersionLabels),
                    "");
            }
        }

        /// <summary>
        /// Creates a styled version label.
        /// </summary>
        private static ToolStripStatusLabel CreateVersionLabel(String name, String text)
        {
            return new ToolStripStatusLabel(text)
            {
                Name = name,
                BorderSides = ToolStripStatusLabelBorderSides.Left,
                RightToLeft = RightToLeft.No
            };
        }

        ///<summary>Common connection</summary>
        public static SqlConnection MasterConnection
        {
            get
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(DBConnection.ConnectionString);
                builder.InitialCatalog = "Master";
                return new SqlConnection(builder.ConnectionString);
            }
        }

        private static String Read(string keyName, string subKey)
        {
            var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subKey);
            if (key == null)
                return null;
            try
            {
                return key.GetValue(keyName.ToUpper()).ToString() ?? string.Empty;
            }
            catch (Exception)
            {
                return null;
            }
        }

        ///<summary>Current agent name</summary>
        public static String CurrentAgentName
        {
            get
            {
                if (CurrentAgent != null)
                    return "SDK";
                try
                {
                    return Read("Agent", @"Software\Softline\Evolution\Common\CurrentLogin").Trim();
                }
                catch
                {
                    Log.Write("Failed to find Evolution Agent name from Registry defaulting to 'SDK'", System.Drawing.Color.Gray, "CurrentAgentName", "");
                    return "SDK";
                }
            }
        }

        ///<summary>Current company name</summary>
        public static String CompanyName => ExecuteCommandScalar("select top 1 Name from entities").ToString();

        ///<summary>Whether is transaction pending</summary>
        public static Boolean IsTransactionPending
        {
            get
            {
                if (DBTransaction?.Connection != null)
                    return true;
                return false;
            }
        }

        private static Branch contextBranch;
        public static Branch CompanyBranch;

        ///<summary><p>Gets or sets the branch used for database connections to a Head office database.</p><p>For use only by data utilities which need to access information for this branch.</p></summary>
        public static Branch _ContextBranch
        {
            get => contextBranch;
            internal set
            {
                //valid contexts are the global branch or the company branch. All other values will throw an error.
                if (!CompanyBranch.IsGlobal && (value != CompanyBranch))
                    throw new Exception("Branch context can only bet set when processing in a head-office database.");
                if (contextBranch != value)
                {
                    contextBranch = value;
                    BranchContextActive = false;
                }
            }
        }

        public static Boolean BranchContextActive;

        ///<summary>Whether is main connection open</summary>
        public static Boolean IsConnectionOpen => DBConnection != null && DBConnection.State == ConnectionState.Open;

        ///<summary>Whether is common connection open</summary>
        public static Boolean IsCommonConnectionOpen => CommonDBConnection != null && CommonDBConnection.State == ConnectionState.Open;
        #endregion

        #region Methods
        /// <summary>
        /// Begins a transaction for the current database connection
        /// </summary>
        /// <returns>Returns true if transaction begun</returns>
        public static Boolean BeginTran()
        {
            if (IsTransactionPending)
                return false;
            if (DBConnection == null)
                throw new Exception("Cannot begin a transaction before the connection is initialised. Call CreateConnection first.");
            DBTransaction = DBConnection.BeginTransaction();
            return true;
        }

        /// <summary>
        /// Commits a transaction for the current database connection
        /// </summary>
        /// <returns>Returns true if transaction committed</returns>
        public static Boolean CommitTran()
        {
            if (IsTransactionPending)
            {
                DBTransaction.Commit();
                return true;
            }
            return false;
        }

        /// <summary>Accepts the SDK serial number and auth key. Currently has no effect.</summary>
        /// <param name="Serial">Serial number</param>
        /// <param name="AuthKey">Authorisation key</param>
        public static void SetLicense(String Serial, String AuthKey)
        {
        }
        /// <summary>Sets the branch context of the database.</summary>
        /// <param name="branchID">The primary key of the branch to use</param>
        public static void SetBranchContext(int branchID)
        {
            _ContextBranch = branchID == 0 ? Branch.Global : new Branch(branchID);
        }
        /// <summary>
        /// Rollbacks a transaction for the current database connection
        /// </summary>
        /// <returns>Returns true if transaction rolled back</returns>
        public static Boolean RollbackTran()
        {
            if (IsTransactionPending)
            {
                DBTransaction.Rollback();
                return true;
            }
            return false;
        }

        /// <summary>Creates a connection for the common database</summary>
        /// <param name="connectionString">Connection string to be used to connect to the common database</param>
        public static void CreateCommonDBConnection(string connectionString= "Initial Catalog=EvolutionCommon;Integrated Security=SSPI")
        {
            if (CommonDBConnection == null)
                CommonDBConnection = new SqlConnection();
            else if (CommonDBConnection.ConnectionString == connectionString)
                return;
            if (!connectionString.Contains("Persist Security Info"))
                connectionString += ";Persist Security Info=True";
            if (!connectionString.Contains("Encrypt=True"))
                connectionString += ";Encrypt=True";
            if (!connectionString.Contains("TrustServerCertificate=True"))
                connectionString += ";TrustServerCertificate=True";
            if (CommonDBConnection != null && (CommonDBConnection.State != ConnectionState.Closed))
                CommonDBConnection.Close();
            if (String.Compare("Context Connection=true", connectionString, StringComparison.OrdinalIgnoreCase) != 0)
                CommonDBConnection.ConnectionString = connectionString + ";Application Name=Evolution SDK;Workstation ID=" + Environment.MachineName;
            else
                CommonDBConnection.ConnectionString = connectionString;
            CommonDBConnection.Open();
        }

        /// <summary>Establishes a server and database connection using the below parameters.</summary>
        /// <param name="server">Name of SQL server that will be used to create a new DBConnection</param>
        /// <param name="database">Name of SQL server database that will be used to create a new DBConnection</param>
        /// <param name="login">SQL Server login name</param>
        /// <param name="password">SQL Server login password</param>
        /// <param name="trustedAuth">Indicates whether to use trusted authentication i.e. logged in user when connecting to SQL server</param>
        public static void CreateCommonDBConnection(String server, String database, String login, String password, Boolean trustedAuth)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("data source={0};", server);
            builder.AppendFormat("initial catalog={0};", database);
            if (trustedAuth)
                builder.Append("integrated security=SSPI;");
            else
            {
                builder.AppendFormat("user={0};", login);
                builder.AppendFormat("password={0};", password);
                builder.Append(String.Format("Connection Timeout={0};", DefaultCommandTimeout));
            }
            CreateCommonDBConnection(builder.ToString());
        }

        /// <summary>Updates a <see cref="StatusStrip"/> with evolution connection information</summary>
        /// <param name="strip">Status strip to update</param>
        /// <param name="statusStripType">type of status strip to use</param>
        public static void UpdateStatusStrip(StatusStrip strip, StatusStripType statusStripType)
        {
            try
            {
                //Populate status bar with required information
                if (statusStripType == StatusStripType.ServerDatabaseCommonDatabaseCompanyNameAgentNameDateBranch)
                {
                    strip.Items[5].Text = (DBConnection.DataSource + "\\" + DBConnection.Database);
                    strip.Items[4].Text = CommonDBConnection.Database;
                    strip.Items[3].Text = CompanyName.Replace("&", "&&");
                    strip.Items[2].Text = CurrentAgentName;
                    strip.Items[1].Text = _ContextBranch.IsGlobal ? "All Branches" : "[" + _ContextBranch.Code + "] " + _ContextBranch.Description;
                    strip.Items[0].Text = DateTime.Now.ToString("yyyy/MM/dd");
                    AddVersionLabels(strip, 5, null);
                }
                if (statusStripType == StatusStripType.ServerDatabaseCommonDatabaseCompanyNameAgentNameDate)
                {
                    strip.Items[4].Text = DBConnection.DataSource + "\\" + DBConnection.Database;
                    strip.Items[3].Text = CommonDBConnection?.Database ?? "N/A";
                    strip.Items[2].Text = CompanyName.Replace("&", "&&");

                    strip.ShowItemToolTips = true;
                    strip.Items[2].ToolTipText =
                        "Company name: this is the Name stored in the Evolution company database (Entities table), " +
                        "not the licence type";

                    strip.Items[1].Text = CurrentAgentName ?? "N/A";
                    strip.Items[0].Text = DateTime.Now.ToString("yyyy/MM/dd");
                    AddVersionLabels(strip, 4, null);
                }
                if (statusStripType == StatusStripType.ServerDatabaseCompanyName)
                {
                    strip.Items[1].Text = DBConnection.DataSource + "\\" + DBConnection.Database;
                    strip.Items[0].Text = CompanyName.Replace("&", "&&");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to update Status Strip with connection information.\r\nError: " + ex.Message);
            }
        }

        /// <summary>Creates a connection to Evolution database specified by connectionString</summary>
        /// <param name="connectionString">Connection string to use to connect to the Evolution database</param>
        [Obsolete("Use MsSql.CreateConnection() instead of DatabaseContext, this class is specifically for connecting to an Evolution database.\r\nSome methods may not exist just copy their logic from this class")]
        public static void CreateConnectionNonEvo(String connectionString)
        {
            if (DBConnection == null || DBConnection.ConnectionString != connectionString)
            {
                //Create using Server, Database, Login & Password
                if (DBConnection == null)
                    DBConnection = new SqlConnection();
                if (!connectionString.Contains("Persist Security Info"))
                    connectionString += ";Persist Security Info=True";
                if (DBConnection != null && (DBConnection.State != ConnectionState.Closed))
                    DBConnection.Close();
                DBConnection.ConnectionString = connectionString;
                DBConnection.Open();
            }
        }

        /// <summary>Creates a connection to Evolution database specified by connectionString</summary>
        /// <param name="connectionString">Connection string to use to connect to the Evolution database</param>
        /// <param name="statusStrip">Status strip to display connection statistics on</param>
        public static void CreateConnection(String connectionString, StatusStrip statusStrip = null)
        {
            if (DBConnection == null || DBConnection?.ConnectionString != connectionString)
            {
                //Create using Server, Database, Login & Password
                if (DBConnection == null)
                {
                    DBConnection = new SqlConnection();
                    DBConnection.StateChange += DBConnection_StateChange;
                }

                if (!connectionString.Contains("Persist Security Info"))
                    connectionString += ";Persist Security Info=True";
                if (!connectionString.Contains("MultipleActiveResultSets"))
                    connectionString += ";MultipleActiveResultSets=True";
                if (!connectionString.Contains("Encrypt=True"))
                    connectionString += ";Encrypt=True";
                if (!connectionString.Contains("TrustServerCertificate=True"))
                    connectionString += ";TrustServerCertificate=True";
                if (DBConnection != null && (DBConnection.State != ConnectionState.Closed))
                    DBConnection.Close();
                if (String.Compare("Context Connection=true", connectionString, StringComparison.OrdinalIgnoreCase) != 0)
                    DBConnection.ConnectionString = connectionString + ";Application Name=Pastel Evolution SDK;Workstation ID=" + Environment.MachineName;
                else
                    DBConnection.ConnectionString = connectionString;
                DBConnection.Open();
                if (DBConnection.State != ConnectionState.Open)
                    throw new Exception("Sql Connection is not open");

                if (statusStrip != null)
                {
                    statusStrip.RightToLeft = RightToLeft.Yes;
                    ToolStripStatusLabel tssLabel = new ToolStripStatusLabel(DateTime.Now.ToString("yyyy/MM/dd"));
                    tssLabel.BorderSides = ToolStripStatusLabelBorderSides.All;
                    tssLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
                    tssLabel.Image = ByteArrayImages.Calendar_16x16;
                    tssLabel.RightToLeft = RightToLeft.No;
                    tssLabel.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                    tssLabel.BorderStyle = Border3DStyle.RaisedInner;
                    statusStrip.Items.Add(tssLabel);
                    tssLabel = new ToolStripStatusLabel(CurrentAgentName);
                    tssLabel.BorderSides = ToolStripStatusLabelBorderSides.All;
                    tssLabel.RightToLeft = RightToLeft.No;
                    tssLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
                    tssLabel.Image = ByteArrayImages.Agent_16x16;
                    tssLabel.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                    tssLabel.BorderStyle = Border3DStyle.RaisedInner;
                    statusStrip.Items.Add(tssLabel);
                    tssLabel = new ToolStripStatusLabel(DBConnection.DataSource + "\\" + DBConnection.Database);
                    tssLabel.BorderSides = ToolStripStatusLabelBorderSides.All;
                    tssLabel.RightToLeft = RightToLeft.No;
                    tssLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
                    tssLabel.Image = ByteArrayImages.Database_16x16;
                    tssLabel.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                    tssLabel.BorderStyle = Border3DStyle.RaisedInner;
                    statusStrip.Items.Add(tssLabel);
                }
            }
        }

        /// <summary>Establishes a server and database connection using the below parameters.</summary>
        /// <param name="server">Name of SQL server that will be used to create a new DBConnection</param>
        /// <param name="database">Name of SQL server database that will be used to create a new DBConnection</param>
        /// <param name="login">SQL Server login name</param>
        /// <param name="password">SQL Server login password</param>
        /// <param name="trustedAuth">Indicates whether to use trusted authentication i.e. logged in user when connecting to SQL server</param>
        public static void CreateConnection(String server, String database, String login, String password, Boolean trustedAuth)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("data source={0};", server);
            builder.AppendFormat("initial catalog={0};", database);
            if (trustedAuth)
                builder.Append("integrated security=SSPI;");
            else
            {
                builder.AppendFormat("user={0};", login);
                builder.AppendFormat("password={0};", password);
                builder.Append(String.Format("Connection Timeout={0};", DefaultCommandTimeout));
            }
            CreateConnection(builder.ToString(), (StatusStrip)null);
        }

        /// <summary>Creates a connection to an Evolution SQL Server database.
        /// This method uses the currently logged on windows user's login to access the SQL Server database.
        /// Call RetryConnection after setting up the Trusted Security for the database for it to work without any problems</summary>
        /// <param name="server">Name of SQL server</param>
        /// <param name="database">Name of SQL server database</param>
        public static void CreateConnection(String server, String database)
        {
            CreateConnection(server, database, string.Empty, string.Empty, true);
        }

        /// <summary>Retrieves the cluster branch id and sets the branch context for the database connection.</summary>
        private static void RetrieveCompanyBranch()
        {
            try
            {
                if (ExecuteCommand<string>("SELECT cValue FROM _etblsystem WHERE cIdentity = 'Ver_App'").Contains("6.00"))
                    return; //this table does not exist in 6.00
                int clusterBranch = ExecuteCommand<Int32>("SELECT CAST(cValue as int) FROM _etblSystem WHERE cIdentity = 'CompanyBranchID'");
                CompanyBranch = clusterBranch == 0 ? Branch.Global : new Branch(clusterBranch);
                contextBranch = CompanyBranch;
            }
            catch (Exception ex)
            {
                Log.Write("Error retrieving company branch ID: " + ex.Message, "RetrieveCompanyBranch", "");
            }
        }

        private static void DBConnection_StateChange(object sender, StateChangeEventArgs e)
        {
            if (e.CurrentState == ConnectionState.Open)
                RetrieveCompanyBranch();
        }

        /// <summary>Create a table schema based on the reader</summary>
        /// <param name="reader">Data reader used to create table schema for</param>
        /// <returns>Data table schema object</returns>
        private static DataTable CreateTableSchema(this SqlDataReader reader)
        {
            DataTable schemaTable = reader.GetSchemaTable();
            DataTable dataTable = new DataTable();
            if (schemaTable != null)
                foreach (DataRow row in schemaTable.Rows)
                {
                    DataColumn dataColumn = new DataColumn(Convert.ToString(row["ColumnName"]), (Type)row["DataType"]);
                    dataTable.Columns.Add(dataColumn);
                }
            return dataTable;
        }

        /// <summary>Executes a SQL command using the passed in sql connection and transaction</summary>
        /// <param name="connection">Connection to use when executing SQL</param>
        /// <param name="transaction">Transaction to use when executing SQL</param>
        /// <param name="cmd">SQL command to execute</param>
        /// <returns>Datatable with results</returns>
        public static async System.Threading.Tasks.Task<DataTable> ExecuteCommandDataTableAsync(SqlConnection connection, SqlTransaction transaction, SqlCommand cmd)
        {
            cmd.Connection = connection;
            cmd.CommandTimeout = DefaultCommandTimeout;
            if (transaction != null)
                cmd.Transaction = transaction;
            using (SqlDataReader reader = await cmd.ExecuteReaderAsync().ConfigureAwait(false))
            {
                DataTable datatable = CreateTableSchema(reader);
                while (await reader.ReadAsync().ConfigureAwait(false))
                {
                    DataRow row = datatable.NewRow();
                    for (int r = 0; r < datatable.Columns.Count; r++)
                        row[r] = reader[r];
                    datatable.Rows.Add(row);
                }
                return datatable;
            }
        }
        /// <summary>Executes the passed command using the DBConnection and active DBTransaction</summary>
        /// <param name="cmd">SQL command to execute</param>
        /// <returns>Datatable with results</returns>
        public static async System.Threading.Tasks.Task<DataTable> ExecuteCommandDataTableAsync(SqlCommand cmd)
        {
            return await ExecuteCommandDataTableAsync(DBConnection, DBTransaction, cmd);
        }

        /// <summary>Executes the passed command using the DBConnection without any transaction</summary>
        /// <param name="sql">Sql query to execute against DBConnection</param>
        /// <returns>Datatable with results</returns>
        public static async System.Threading.Tasks.Task<DataTable> ExecuteCommandDataTableAsync(string sql)
        {
            return await ExecuteCommandDataTableAsync(new SqlCommand(sql));
        }

        /// <summary>Executes the passed command using the passed connection without any transaction</summary>
        /// <param name="sql">Sql query to execute against sqlConnection</param>
        /// <param name="sqlConnection">Connection to use when executing sql</param>
        /// <returns>Datatable with results</returns>
        public static async System.Threading.Tasks.Task<DataTable> ExecuteCommandDataTableAsync(string sql, SqlConnection sqlConnection)
        {
            return await ExecuteCommandDataTableAsync(sqlConnection, null, new SqlCommand(sql));
        }

        /// <summary>Executes the passed command using the DBConnection and passed transaction</summary>
        /// <param name="sql">Sql query to execute against DBConnection</param>
        /// <param name="transaction">Transaction to use in query</param>
        /// <returns>Datatable with results</returns>
        public static async System.Threading.Tasks.Task<DataTable> ExecuteCommandDataTableAsync(SqlConnection connection, SqlTransaction transaction, string sql)
        {
            return await ExecuteCommandDataTableAsync(connection, transaction, new SqlCommand(sql));
        }

        /// <summary>Executes a SQL command using the passed in sql connection and transaction</summary>
        /// <param name="connection">Connection to use when executing SQL</param>
        /// <param name="transaction">Transaction to use when executing SQL</param>
        /// <param name="cmd">SQL command to execute</param>
        /// <returns>Datatable with results</returns>
        public static DataTable ExecuteCommandDataTable(SqlConnection connection, SqlTransaction transaction, SqlCommand cmd)
        {
            cmd.Connection = connection;
            cmd.CommandTimeout = DefaultCommandTimeout;
            DataTable datatable = new DataTable();
            if (transaction != null)
                cmd.Transaction = transaction;
            new System.Data.SqlClient.SqlDataAdapter(cmd).Fill(datatable);
            return datatable;
        }
        /// <summary>Executes the passed command using the DBConnection and active DBTransaction</summary>
        /// <param name="cmd">SQL command to execute</param>
        /// <returns>Datatable with results</returns>
        public static DataTable ExecuteCommandDataTable(SqlCommand cmd)
        {
            return ExecuteCommandDataTable(DBConnection, DBTransaction, cmd);
        }

        /// <summary>Executes the passed command using the DBConnection without any transaction</summary>
        /// <param name="sql">Sql query to execute against DBConnection</param>
        /// <returns>Datatable with results</returns>
        public static DataTable ExecuteCommandDataTable(string sql)
        {
            return ExecuteCommandDataTable(new SqlCommand(sql));
        }

        /// <summary>Executes the passed command using the passed connection without any transaction</summary>
        /// <param name="sql">Sql query to execute against sqlConnection</param>
        /// <param name="sqlConnection">Connection to use when executing sql</param>
        /// <returns>Datatable with results</returns>
        public static DataTable ExecuteCommandDataTable(string sql, SqlConnection sqlConnection)
        {
            return ExecuteCommandDataTable(sqlConnection, null, new SqlCommand(sql));
        }

        /// <summary>Executes the passed command using the DBConnection and passed transaction</summary>
        /// <param name="sql">Sql query to execute against DBConnection</param>
        /// <param name="transaction">Transaction to use in query</param>
        /// <returns>Datatable with results</returns>
        public static DataTable ExecuteCommandDataTable(SqlConnection connection, SqlTransaction transaction, string sql)
        {
            return ExecuteCommandDataTable(connection, transaction, new SqlCommand(sql));
        }

        /// <summary>Executes a SQL command using the passed in sql connection and transaction</summary>
        /// <param name="connection">Connection to use when executing SQL</param>
        /// <param name="transaction">Transaction to use when executing SQL</param>
        /// <param name="cmd">SQL command to execute</param>
        /// <returns>Datatable with results</returns>
        public static int ExecuteCommandNonQuery(SqlConnection connection, SqlTransaction transaction, SqlCommand cmd)
        {
            cmd.Connection = connection;
            cmd.CommandTimeout = DefaultCommandTimeout;
            if (transaction != null)
                cmd.Transaction = transaction;
            return cmd.ExecuteNonQuery();
        }

        /// <summary>Executes the passed command using the DBConnection and active DBTransaction</summary>
        /// <param name="cmd">Sql command to execute against DBConnection</param>
        /// <param name="sqlConnection">Connection to execute against currently set to DBConnection if no value is passed in</param>
        /// <returns>Nothing</returns>
        public static int ExecuteCommandNonQuery(SqlCommand cmd, SqlConnection sqlConnection = null)
        {
            if (sqlConnection == null)
            {
                return ExecuteCommandNonQuery(DBConnection, DBTransaction, cmd);
            }
            else
            {
                return ExecuteCommandNonQuery(sqlConnection, sqlConnection == DBConnection ? DBTransaction : null, cmd);
            }
        }

        /// <summary>Executes the passed command using the DBConnection without any transaction</summary>
        /// <param name="sql">Sql query to execute against DBConnection</param>
        /// <returns>Nothing</returns>
        public static Object ExecuteCommandNonQuery(string sql)
        {
            SqlCommand dbExecute = DBConnection.CreateCommand();
            dbExecute.CommandText = sql;
            return ExecuteCommandNonQuery(dbExecute, null);
        }

        public static void BackupDatabase(string path, string filename, ProgressBar pgb)
        {
            ExecuteCommandBackupDBAsync(@"DECLARE @Path varchar(250) 
                               SELECT @Path = '" + (path + filename).Replace("'", "''") + @"' 
                               BACKUP DATABASE [" + DBConnection.Database + @"] TO DISK = @Path ", pgb);
        }

        private static void ExecuteCommandBackupDBAsync(string sql, ProgressBar pgb)
        {
            SqlCommand dbExecute = DBConnection.CreateCommand();
            dbExecute.CommandTimeout = 3600;
            dbExecute.CommandText = sql;

            SqlConnection tmpConn = new SqlConnection(DBConnection.ConnectionString);
            tmpConn.Open();

            IAsyncResult result = dbExecute.BeginExecuteNonQuery();
            while (!result.IsCompleted)
            {
                try
                {
                    string SQL = @"SELECT ROUND(R.percent_complete, 0) 
                                            FROM sys.dm_exec_requests R INNER JOIN sys.databases S 
                                        							    ON R.database_id = S.database_id 
                                            WHERE R.command = 'BACKUP DATABASE' 
                                            AND S.name = '" + DBConnection.Database + "' ";
                    pgb.Value = ExecuteCommand<Int32>(SQL, tmpConn);
                }
                catch{}
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            tmpConn.Close();
            dbExecute.EndExecuteNonQuery(result);
        }

        public static void AddColumnToTable(string tableName, string columnName, string columnType)
        {
            SqlCommand cmd = new SqlCommand(@"IF NOT EXISTS (SELECT 1 FROM sys.columns C INNER JOIN sys.tables T 
                                                                            ON C.object_id = T.object_id 
                                        WHERE C.name = @columnName 
                                          AND T.name = @tableName) 
                         ALTER TABLE [" + (tableName ?? string.Empty).Replace("]", "]]") + @"] ADD [" + (columnName ?? string.Empty).Replace("]", "]]") + @"] " + columnType);
            cmd.Parameters.AddWithValue("@columnName", columnName ?? string.Empty);
            cmd.Parameters.AddWithValue("@tableName", tableName ?? string.Empty);
            ExecuteCommandNonQuery(cmd);
        }

        /// <summary>Executes the passed command using the DBConnection without any transaction</summary>
        /// <param name="sql">Sql query to execute against DBConnection</param>
        /// <returns>Nothing</returns>
        public static Object ExecuteCommandNonQuery(string sql, SqlConnection sqlConnection)
        {
            SqlCommand dbExecute = sqlConnection.CreateCommand();
            dbExecute.CommandText = sql;
            return ExecuteCommandNonQuery(dbExecute, sqlConnection);
        }

        /// <summary>Executes a SQL command using the passed in sql connection and transaction</summary>
        /// <param name="connection">Connection to use when executing SQL</param>
        /// <param name="transaction">Transaction to use when executing SQL</param>
        /// <param name="cmd">SQL command to execute</param>
        /// <returns>Datatable with results or null if no results returned</returns>
        public static object ExecuteCommandScalar(SqlConnection connection, SqlTransaction transaction, SqlCommand cmd)
        {
            cmd.Connection = connection;
            cmd.CommandTimeout = DefaultCommandTimeout;
            if (transaction != null)
                cmd.Transaction = transaction;
            object retVal = cmd.ExecuteScalar();
            return retVal == DBNull.Value ? null : retVal;
        }

        /// <summary>Executes the passed command using the DBConnection and active DBTransaction</summary>
        /// <param name="cmd">Sql command to execute against DBConnection</param>
        /// <returns>Nothing</returns>
        public static object ExecuteCommandScalar(SqlCommand cmd)
        {
            return ExecuteCommandScalar(DBConnection, DBTransaction, cmd);
        }

        /// <summary>Executes the passed command using the DBConnection without any transaction</summary>
        /// <param name="sql">Sql query to execute against DBConnection</param>
        /// <returns>Nothing</returns>
        public static object ExecuteCommandScalar(string sql)
        {
            if (DBConnection == null) throw new Exception("DatabaseContext.ExecuteCommandScalar.DBConnection = null");
            SqlCommand cmd = DBConnection.CreateCommand();
            cmd.CommandText = sql;
            return ExecuteCommandScalar(cmd);
        }

        /// <summary>Executes the passed command using the DBConnection and passed transaction</summary>
        /// <param name="sql">Sql query to execute against DBConnection</param>
        /// <param name="transaction">Transaction to use in query</param>
        /// <returns>Nothing</returns>
        public static object ExecuteCommandScalar(SqlConnection connection, SqlTransaction transaction, string sql)
        {
            return ExecuteCommandScalar(connection, transaction, new SqlCommand(sql));
        }

        /// <summary>Executes the passed command using the DBConnection without any transaction</summary>
        /// <param name="sql">Sql query to execute against DBConnection</param>
        /// <returns>Return single value from query typed to type T</returns>
        public static T ExecuteCommand<T>(string sql)
        {
            DataTable result = ExecuteCommandDataTable(sql);
            if (result.Rows.Count == 0)
                throw new Exception("Could not find record related to query: [" + sql + "]");
            return (T)Convert.ChangeType(result.Rows[0][0].ToString(), typeof(T));
        }

        /// <summary>Executes the passed command using the DBConnection without any transaction</summary>
        /// <param name="sql">Sql query to execute against DBConnection</param>
        /// <param name="con">Connection to execute against defaults to DBConnection/param>
        /// <returns>Return single value from query typed to type T</returns>
        public static T ExecuteCommand<T>(string sql, SqlConnection con)
        {
            if (con == null)
            {
                return ExecuteCommand<T>(sql);
            }
            return (T)Convert.ChangeType(ExecuteCommandScalar(con, null, sql).ToString(), typeof(T));
        }

        /// <summary>Executes a SQL command using the passed in sql connection and transaction</summary>
        /// <param name="connection">Connection to use when executing SQL</param>
        /// <param name="transaction">Transaction to use when executing SQL</param>
        /// <param name="cmd">SQL command to execute</param>
        /// <returns>Datatable with results</returns>
        public static DataRow ExecuteCommandSingleRow(SqlConnection connection, SqlTransaction transaction, SqlCommand cmd)
        {
            DataRow datarow = null;
            cmd.Connection = connection;
            cmd.CommandTimeout = DefaultCommandTimeout;
            if (transaction != null)
                cmd.Transaction = transaction;
            SqlDataAdapter sqldata = new SqlDataAdapter(cmd);
            DataTable dataTable = new DataTable();
            sqldata.Fill(dataTable);
            if (dataTable.Rows.Count > 0)
                datarow = dataTable.Rows[0];
            return datarow;
        }

        /// <summary>Executes the passed command using the DBConnection and active DBTransaction</summary>
        /// <param name="cmd">SQL command to execute</param>
        /// <returns>Datatable with results</returns>
        public static DataRow ExecuteCommandSingleRow(SqlCommand cmd)
        {
            return ExecuteCommandSingleRow(DBConnection, DBTransaction, cmd);
        }

        /// <summary>Executes the passed command using the DBConnection without any transaction</summary>
        /// <param name="sql">Sql query to execute against DBConnection</param>
        /// <returns>Datatable with results</returns>
        public static DataRow ExecuteCommandSingleRow(String cmd)
        {
            return ExecuteCommandSingleRow(new SqlCommand(cmd));
        }

        /// <summary>Executes the passed command using the DBConnection and passed transaction</summary>
        /// <param name="sql">Sql query to execute against DBConnection</param>
        /// <param name="transaction">Transaction to use in query</param>
        /// <returns>Datatable with results</returns>
        public static DataRow ExecuteCommandSingleRow(SqlConnection connection, SqlTransaction transaction, string sql)
        {
            return ExecuteCommandSingleRow(connection, transaction, new SqlCommand(sql));
        }
        #endregion

        #region Methods
        /// <summary>
        /// Initialises the Pastel Evolution Pro DLL. Uses the passed in information to get the required database connections and settings.
        /// </summary>
        /// <param name="database">The selected Database</param>
        /// <param name="server">The selected Server</param>
        /// <param name="user">The selected User Name</param>
        /// <param name="password">The selected User Password</param>
        /// <param name="serialNumber">The Evolutiuon serial number</param>
        /// <param name="authKey">The Evolution authority key</param>
        public static void Initialise(String database, String server, String user, String password, String serialNumber, String authKey)
        {
            //Set Datastore connection
            CreateCommonDBConnection(server, "EvolutionCommon", user, password, user.Length == 0);
            CreateConnection(server, database, user, password, user.Length == 0);
        }

        /// <summary>
        /// Initialises the Pastel Evolution Pro DLL. Uses the passed in information to get the required database connections and settings.
        /// </summary>
        /// <param name="database">The selected Database</param>
        /// <param name="commonDatabase">The selected Common Database</param>
        /// <param name="server">The selected Server</param>
        /// <param name="user">The selected User Name</param>
        /// <param name="password">The selected User Password</param>
        /// <param name="serialNumber">The Evolutiuon serial number</param>
        /// <param name="authKey">The Evolution authority key</param>
        public static void Initialise(String database, String commonDatabase, String server, String user, String password, String serialNumber, String authKey)
        {
            //Set Datastore connection
            CreateCommonDBConnection(server, commonDatabase, user, password, user.Length == 0);
            CreateConnection(server, database, user, password, user.Length == 0);
        }

        public static void ConnectToLastLoggedInCompany(ThreadingSupport threadingSupport = ThreadingSupport.No, StatusStrip statusStrip = null)
        {
            evo = new Evo.Connection(false);
            //Set Datastore connection
            if (threadingSupport == ThreadingSupport.No)
            {
                DatabaseContext.CreateCommonDBConnection(evo.CommonConnectionStr);
                DatabaseContext.CreateConnection(evo.ConnectionString, statusStrip);
            }
            else
            {
                DatabaseContext.CreateCommonDBConnection(evo.CommonConnectionStr);
                DatabaseContext.CreateConnection(evo.ConnectionString + ";MultipleActiveResultSets=true;", statusStrip);
            }
        }

        public static void LoadConfiguration(ConfigFile configFile, StatusStrip statusStrip = null)
        {
            configFile.LoadConfigInformation(ConfigFile.DBtype.Evolution, null);
            evo = new Evo.Connection(configFile);
            //Set Datastore connection
            DatabaseContext.CreateCommonDBConnection(evo.CommonConnectionStr);
            DatabaseContext.CreateConnection(evo.ConnectionString, statusStrip);
        }

        ///<summary>Returns a list of sql servers</summary>
        public static DataTable dtSQLServersList(bool log = false)
        {
            Log.Write("Getting SQL server list", "dtSQLServersList", "");
            if (evo == null)
            {
                Log.Write("evo == null, creating new Connection() object...", "dtSQLServersList", "");
                evo = new Evo.Connection(log);
            }
            Log.Write("Returning SQL server list", "dtSQLServersList", "");
            return evo.DtSqlServersList;
        }
        #endregion

        /// <summary>Check whether the passed in value is used on the database table.</summary>
        /// <param name="tableName">Name of table to check</param>
        /// <param name="fieldName">Name of field to check</param>
        /// <param name="value">Value to check for</param>
        /// <returns>True if record already exists with provided value</returns>
        public static bool RecordExists(string tableName, string fieldName, string value)
        {
            SqlCommand cmd = new SqlCommand(String.Format(@"IF EXISTS(SELECT 1
                                  FROM {0}
                                  WHERE {1} = @value) 
                        BEGIN
                            SELECT '1'
                        END
                        ELSE
                        BEGIN
                            SELECT '0'
                        END ", tableName, fieldName));
            cmd.Parameters.AddWithValue("@value", value ?? string.Empty);
            return Convert.ToString(ExecuteCommandScalar(cmd)) == "1";
        }

    }
}
