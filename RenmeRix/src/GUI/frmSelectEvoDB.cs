/*
 * Lets the user pick one company database from those registered on the machine and builds the two
 * connections the rest of the program reads. On load, the registered rows are grouped by server,
 * and each server is asked which databases it really holds. The surviving names fill a two-level
 * tree of server and database nodes, and the last saved pick is then reselected. Selecting a
 * database node copies its server and name into read-only boxes. The Select button looks that pair
 * up again in the shared table, opens both connections, saves the pick, publishes a bracketed
 * server.database name and closes. The manual-locate button skips the list and takes both
 * connection strings from another dialog instead.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RenmeRix.Evolution;

namespace RenmeRix.GUI
{
    /// <summary>
    /// Form will display a list of Evolution 2016 databases that exist on current PC
    /// </summary>
    public class frmSelectEvoDB : System.Windows.Forms.Form
    {
        /// <summary>
        /// Ini section name under which the previously selected database
        /// (server + database) is persisted, so it can be reselected on next launch.
        /// </summary>
        private const string LastSelectionSection = "LastSelectedDatabase";

        /// <summary>
        /// Ini key for the last selected database server preference value.
        /// </summary>
        private const string LastSelectionServerKey = "Server";

        /// <summary>
        /// Ini key for the last selected database name preference value.
        /// </summary>
        private const string LastSelectionDatabaseKey = "Database";

        /// <summary>
        /// Registered databases read at load, one row per server and database, with separate login
        /// columns for the company and common databases. It is static, so every instance of the
        /// form sees the table from the latest load. The select handler and the Select click both
        /// query it by the text box values, so they depend on load having run first.
        /// </summary>
        private static DataTable _dtEvoDBs;

        /// <summary>
        /// Sql connection for the current common database in use.
        /// </summary>
        public SqlConnection CommonSqlCon;

        /// <summary>
        /// Sql connection for the current Evo database in use.
        /// </summary>
        public SqlConnection SqlCon;

        // Connection string builder.
        /// <summary>
        /// Sql connection string builder, used for validating the supplied Sql connection string.
        /// </summary>
        public SqlConnectionStringBuilder SqlConBuilder;

        // Required designer variable.
	    private System.ComponentModel.Container components = null;
		/// <summary>
		/// Top-level nodes are server names in upper case, and their children are database names;
		/// only a child node counts as a choice.
		/// </summary>
		private System.Windows.Forms.TreeView tvStep3_EvoDatabaseSelection;
		private System.Windows.Forms.Button cmdStep3_Next;
		/// <summary>
		/// Filled only by the tree's select handler, then read back by the Select click as the
		/// lookup key and as the value saved for the next launch.
		/// </summary>
		private System.Windows.Forms.TextBox txtSQLDatabase;
		private System.Windows.Forms.TextBox txtSQLServer;
		private System.Windows.Forms.Label lblSQLDatabase;
		private System.Windows.Forms.Label lblSqlServer;
        private System.Windows.Forms.ImageList imageList1;
        /// <summary>
        /// Cleared on every tree selection.
        /// </summary>
        private System.Windows.Forms.TextBox txtConnectionString;
        private System.Windows.Forms.Button btnManuallyLocate;

        public frmSelectEvoDB()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Connection string for the current Evo (not Common) database in use.
        /// Connections to this database will be able to access database mapping information in the common database.
        /// </summary>
	    public string ConnectionString 
		{
			get
			{
                // Gives an empty string rather than null before a database is chosen, so callers
                // can concatenate without a check.
                return SqlCon != null ? SqlCon.ConnectionString : "";
			}
		}

        /// <summary>
        /// Connection string for the current Evo (not Common) with Multiple Active Result Sets (MARS) configured.
        /// Connections to this database will be able to access database mapping information in the common database.
        /// </summary>
        public string ConnectionStringWithThreading
        {
            get
            {
                // Appends the option to whatever ConnectionString returns; when nothing is chosen
                // yet, the result is only the option text with a leading semicolon.
                return ConnectionString + ";MultipleActiveResultSets=True";
            }
        }

        /// <summary>
        /// Connection string for the current common database in use
        /// </summary>
	    public string CommonConnectionString 
		{
			get
			{
				// Same empty-string rule as ConnectionString, applied to the common connection.
				return CommonSqlCon != null ? CommonSqlCon.ConnectionString : "";
			}
		}

        /// <summary>
        /// Connection string for the current common database in use with Multiple Active Result Sets (MARS) configured.
        /// </summary>
        public string CommonConnectionStringWithThreading
        {
            get
            {
                return CommonConnectionString + ";MultipleActiveResultSets=True";
            }
        }

        /// <summary>
        /// Name of the common database in use.
        /// </summary>
	    public string CommonDatabaseName
        {
            get
            {
                // Reads the database named in the connection string of CommonSqlCon, which the
                // Select and manual-locate handlers set.
                return CommonSqlCon.Database;
            }
        }

        /// <summary>
        /// Name of the Evo (non common) database in use.
        /// </summary>
        public string DatabaseName 
		{
			get
			{
				return SqlCon != null ? SqlCon.Database : "";
			}
		}

        /// <summary>
        /// Name of the server of the Evo databse and common databaes in use.
        /// </summary>
        public string ServerName
        {
            get
            {
                // Taken from the common connection, so it reports the common server even though
                // the company connection is built from its own server column.
                return CommonSqlCon != null ? CommonSqlCon.DataSource : "";
            }
        }

		/// <summary>
		/// Runs when Select is pressed. It finds the chosen row, builds the common connection and
		/// then the company connection, and opens the company one first and the common one second.
		/// It then saves the pick and publishes the bracketed name. A failure outside the inner
		/// login try, such as no matching row, reaches the outer catch, which shows the message and
		/// keeps the dialog open.
		/// </summary>
		private void cmdStep3_Next_Click(object sender, System.EventArgs e)
		{
			// Set default connection strings
            SqlCon = null;
            // Reused for both connections below, so after a successful build it holds the company
            // builder.
            SqlConBuilder = null;

            // Every DetailedLogging read checks the disk again, so creating or deleting log.txt
            // changes logging while the form is open.
            if (DetailedLogging) Log.Write("User selected database [" + txtSQLDatabase.Text + "] on server [" + txtSQLServer.Text + "]");

            this.Cursor = Cursors.WaitCursor;
                
			try
			{
                // Find selected dbs on server list
                var foundRows = _dtEvoDBs.Select("EvoDBName = '" + txtSQLDatabase.Text.Replace("'", "''") + "' AND EvoDBServer = '" + txtSQLServer.Text.Replace("'", "''") + "'");
                // Throws when the text boxes match no row, for example when nothing has been
                // picked and both are empty; the outer catch then shows the message.
                DataRow drCurrent = foundRows[0];

                // The connect timeout is in seconds and applies to both connections, far longer
                // than the five seconds used for the existence check.
                int i32ConntTimeout = 200;

                //CommonSql
                if (drCurrent["CommonDBUser"].ToString().Trim() != String.Empty)
                {
                    SqlConBuilder = new SqlConnectionStringBuilder
                    {
                        DataSource = drCurrent["CommonDBServer"].ToString().Trim(),
                        InitialCatalog = drCurrent["CommonDBName"].ToString().Trim(),
                        UserID = drCurrent["CommonDBUser"].ToString().Trim(),
                        Password = drCurrent["CommonDBPassword"].ToString().Trim(),
                        PersistSecurityInfo = true,
                        ConnectTimeout = i32ConntTimeout,
                        TrustServerCertificate = true
                    };
                    CommonSqlCon = new SqlConnection(SqlConBuilder.ConnectionString);
                }
                else
                {
                    SqlConBuilder = new SqlConnectionStringBuilder
                    {
                        DataSource = drCurrent["CommonDBServer"].ToString().Trim(),
                        InitialCatalog = drCurrent["CommonDBName"].ToString().Trim(),
                        IntegratedSecurity = true,
                        ConnectTimeout = i32ConntTimeout,
                        TrustServerCertificate = true
                    };
                    CommonSqlCon = new SqlConnection(SqlConBuilder.ConnectionString);
                }

                //EvoSql
                if (drCurrent["EvoDBUser"].ToString().Trim() != String.Empty)
                {
                    SqlConBuilder = new SqlConnectionStringBuilder
                    {
                        DataSource = drCurrent["EvoDBServer"].ToString().Trim(),
                        InitialCatalog = drCurrent["EvoDBName"].ToString().Trim(),
                        UserID = drCurrent["EvoDBUser"].ToString().Trim(),
                        Password = drCurrent["EvoDBPassword"].ToString().Trim(),
                        PersistSecurityInfo = true,
                        ConnectTimeout = i32ConntTimeout,
                        TrustServerCertificate = true
                    };
                    SqlCon = new SqlConnection(SqlConBuilder.ConnectionString);
                }
                else
                {
                    SqlConBuilder = new SqlConnectionStringBuilder
                    {
                        DataSource = drCurrent["EvoDBServer"].ToString().Trim(),
                        InitialCatalog = drCurrent["EvoDBName"].ToString().Trim(),
                        IntegratedSecurity = true,
                        ConnectTimeout = i32ConntTimeout,
                        TrustServerCertificate = true
                    };
                    SqlCon = new SqlConnection(SqlConBuilder.ConnectionString);
                }

                // Opening both connections is the permission test. The company one opens first, so
                // a failure there leaves the common one unopened. After success both stay open and
                // reach callers through the public fields.
                try
                {
                    if (DetailedLogging) Log.Write("Trying to open SqlCon...");
                    // The password is removed before logging, so the log shows the server, the
                    // database and the other options only.
                    if (DetailedLogging) Log.Write(WithoutPassword(SqlCon.ConnectionString));

                    //open SqlCon to check if user has permission
                    SqlCon.Open();

                    if (DetailedLogging) Log.Write("Trying to open CommonSqlCon...");
                    if (DetailedLogging) Log.Write(WithoutPassword(CommonSqlCon.ConnectionString));

                    //open CommonSql to check if user has permission
                    CommonSqlCon.Open();
                }
                catch (Exception ex)
                {
                    // A failure on either login offers a choice. No ends the whole process with
                    // exit code 1. Yes opens the locate dialog and replaces both connections with
                    // the strings it produces, and those new connections are not opened here.
                    DialogResult Answer = MessageBox.Show("Failed to login to the selected database, would you like to manually locate it?" +
                        Environment.NewLine + Environment.NewLine + "Details: " + ex.Message,
                        Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (Answer == DialogResult.No)
                    {
                        Environment.Exit(1);
                        return;
                    }
                    else
                    {
                        frmLocateEvoDB FindEvoDB = new frmLocateEvoDB(new ConfigFile(), "", "", true);
                        FindEvoDB.ShowDialog();
                        // The text boxes are not updated from the located database, so the values
                        // saved below remain the ones picked in the list. The company connection
                        // may already be open, so it is released before being replaced.
                        SqlCon.Dispose();
                        CommonSqlCon = new SqlConnection(FindEvoDB.configFile.GetCommonConnectionString(""));
                        SqlCon = new SqlConnection(FindEvoDB.configFile.GetEvolutionConnectionString(""));
                    }
                }
                
                // Persist the successful selection as the new "last used"
                // default, so it pre-fills on the next launch.
                try
                {
                    // Saving runs after both the direct and the fallback paths. A write failure is
                    // only logged, always and not just when detailed logging is on, and does not
                    // stop the selection.
                    var selectionConfigFile = new ConfigFile();
                    selectionConfigFile.WriteValue(
                        LastSelectionSection,
                        LastSelectionServerKey,
                        txtSQLServer.Text);
                    selectionConfigFile.WriteValue(
                        LastSelectionSection,
                        LastSelectionDatabaseKey,
                        txtSQLDatabase.Text);
                }
                catch (Exception persistEx)
                {
                    Log.Write("Failed to save last selected database: [" + persistEx.Message + "]");
                }
                
                // Create database name that is passed to Engine Data Methods
                // Example: server SQL01 and database Co1 give [SQL01].[Co1]. The parts come from
                // SqlCon, so after the fallback they reflect the located database.
                Initialize.PassedDbName = "[" + SqlCon.DataSource + "].[" + SqlCon.Database + "]";
                Close();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
                // Keeps the dialog open, so a modal caller does not get OK after a failed Select.
                DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// Returns the given connection string without its password, for logging.
        /// </summary>
        private static string WithoutPassword(string connectionString)
        {
            // Parses the string and drops the Password key. Example: Data Source=S;User
            // ID=u;Password=p becomes Data Source=S;User ID=u. A Windows-authentication string has
            // no password and comes back only re-formatted.
            var builder = new SqlConnectionStringBuilder(connectionString);
            builder.Remove("Password");
            return builder.ConnectionString;
        }

        /// <summary>
        /// Detailed logging is on only while a log.txt file sits in the application folder; the
        /// check touches the disk on every read.
        /// </summary>
        private bool DetailedLogging { get { return System.IO.File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt")); } }

        /// <summary>
        /// Queries the databases available on a given server.
        /// The registry entries for the Evolution installation might list more databases than what is
        /// really available on the server, so this method determines which of them actually exist.
        /// </summary>
        /// <param name="server">Name of the server to query.</param>
        /// <param name="user">SQL login user name. Leave blank to use integrated Windows security.</param>
        /// <param name="password">SQL login password.</param>
        /// <returns>Set of the databases that exist on the given server, or null when the server could not be queried.</returns>
        private static System.Collections.Generic.HashSet<string> GetExistingDatabases(string server, string user, string password)
        {
            // Connects to master, which every server has, with a five-second timeout so that an
            // unreachable server delays loading only briefly.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder
                {
                    DataSource = server,
                    InitialCatalog = "master",
                    PersistSecurityInfo = true,
                    ConnectTimeout = 5,
                    TrustServerCertificate = true
                };

            // A blank user means Windows authentication, the same rule the Select click uses.
            if (user.Trim() != String.Empty)
            {
                builder.UserID = user.Trim();
                builder.Password = password.Trim();
            }
            else
            {
                builder.IntegratedSecurity = true;
            }

            try
            {
                // Case-insensitive, so a registered name that differs only in case from the
                // server's own name still counts as existing.
                var databases = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase);

                using (SqlConnection connection = new SqlConnection(builder.ConnectionString))
                using (SqlCommand command = new SqlCommand("SELECT name FROM sys.databases", connection))
                {
                    connection.Open();

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Column 0 is the name column of sys.databases.
                            databases.Add(reader.GetString(0));
                        }
                    }
                }

                return databases;
            }
            catch (Exception ex)
            {
                Log.Write("Could not verify databases on [" + server + "]: [" + ex.Message + "] - listing all its registered databases.");
                // Null, not an empty set, tells the caller that the check could not run. The
                // caller then keeps every registered name for that server instead of hiding them
                // all.
                return null;
            }
        }

		/// <summary>
		/// Builds the tree from the registered list, filtering each server's names by what that
		/// server reports, then tries to reselect the saved pick. Any failure in reading the list
		/// ends the application, while a failure in restoring the pick is only logged.
		/// </summary>
		private void frmSelectEvoDB_Load(object sender, System.EventArgs e)
		{
			try
			{
                Log.Write("Detailed connection logging has" + (DetailedLogging ? " " : " not ") + "been enabled.");

                tvStep3_EvoDatabaseSelection.Nodes.Clear();

                Log.Write("Populating list of evo dbs (from registry)...");
                // The logging flag is passed on to the list reader.
                _dtEvoDBs = Evolution.DatabaseContext.dtSQLServersList(DetailedLogging);

                Log.Write(string.Format("List of DBs contains [{0}] elements.", _dtEvoDBs.Rows.Count));

                // Holds the servers already processed. Names are compared in upper case, so rows
                // whose server names differ only in case join a single tree node.
                ArrayList al = new ArrayList();
                TreeNode tvNode = default(TreeNode);

                foreach (DataRow dr in _dtEvoDBs.Rows)
                {
                    var sdrServerName = dr["EvoDBServer"].ToString().ToUpper();

                    if (!al.Contains(sdrServerName))
                    {
                        al.Add(sdrServerName);

                        Log.Write("Processing DBs on server: [" + sdrServerName + "]...");

                        // The login in the first row for the server is used to ask it for its
                        // databases, so every registered database on one server is checked with
                        // the same credentials.
                        var foundRows = _dtEvoDBs.Select(string.Format("EvoDBServer = '{0}'", sdrServerName));

                        // The registry entries on a workstation can be stale: if a database was
                        // restored on, detached from or removed from the server, registry entries left
                        // behind would otherwise be listed here. Verify what actually exists on the server.
                        System.Collections.Generic.HashSet<string> existingDatabases =
                            GetExistingDatabases(sdrServerName, foundRows[0]["EvoDBUser"].ToString(), foundRows[0]["EvoDBPassword"].ToString());

                        tvNode = new TreeNode(sdrServerName);
                        foreach (DataRow drItem in foundRows)
                        {
                            var dbName = drItem["EvoDBName"].ToString();

                            // When the check could not run (null), every registered name is kept;
                            // otherwise names the server does not report are skipped and logged.
                            if (existingDatabases != null && !existingDatabases.Contains(dbName))
                            {
                                Log.Write(" - skipping [" + dbName + "] (no longer exists on [" + sdrServerName + "])");
                                continue;
                            }

                            Log.Write(" - DB name: [" + dbName + "]");
                            tvNode.Nodes.Add(new TreeNode(dbName));
                        }

                        // A server whose databases were all skipped gets no node at all.
                        if (tvNode.Nodes.Count > 0)
                        {
                            tvStep3_EvoDatabaseSelection.Nodes.Add(tvNode);
                        }
                    }
                }
                // Expanding shows every database node without the user opening each server.
                tvStep3_EvoDatabaseSelection.ExpandAll();

                // Restore the last selected database, if it still exists and
                // is still listed (it may have been uninstalled since).
                try
                {
                    // Both saved values must be non-blank. Setting SelectedNode below raises
                    // AfterSelect, which fills the text boxes as if the user had clicked the node.
                    var lastSelectionConfigFile = new ConfigFile();
                    var lastServer = lastSelectionConfigFile.ReadValue(LastSelectionSection, LastSelectionServerKey);
                    var lastDatabase = lastSelectionConfigFile.ReadValue(LastSelectionSection, LastSelectionDatabaseKey);

                    if (lastServer.Trim() != "" && lastDatabase.Trim() != "")
                    {
                        foreach (TreeNode serverNode in tvStep3_EvoDatabaseSelection.Nodes)
                        {
                            // Case-insensitive because server node text is upper case, while the
                            // saved value is whatever the text box held.
                            if (!string.Equals(serverNode.Text, lastServer, StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }

                            foreach (TreeNode databaseNode in serverNode.Nodes)
                            {
                                if (string.Equals(databaseNode.Text, lastDatabase, StringComparison.OrdinalIgnoreCase))
                                {
                                    tvStep3_EvoDatabaseSelection.SelectedNode = databaseNode;
                                    databaseNode.EnsureVisible();
                                    break;
                                }
                            }

                            // Server names are unique in the tree, so the search stops after the
                            // first matching server whether or not the database was found.
                            break;
                        }
                    }
                }
                catch (Exception restoreEx)
                {
                    Log.Write("Failed to restore last selected database: [" + restoreEx.Message + "]");
                }
			}
			catch (Exception ex)
			{
				// Any failure in building the list ends up here, including a failure to read the
				// registered databases.
				MessageBox.Show("Failed to retrieve Evolution Database information from the registry,\r\n Please ensure that the program is running with Administrative Privalages and\r\nthat you have Evolution installed on this local computer\r\n\r\n" + ex.Message + "\r\n\r\nThe Application will now exit");
                // Application.Exit does not return early, so the Log.Clear call below still runs.
                Application.Exit();
			}

            // Runs whether the list loaded or not, after everything above has been logged.
            Log.Clear();
		}

        // Event handler, user selects a database from treeview
		// Displays information on the selected database from the data in 
		// _dtEvoDBs table.
		private void tvStep3_EvoDatabaseSelection_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
            try
			{
				TreeNode selTreeNode = tvStep3_EvoDatabaseSelection.SelectedNode;

				TreeNode selParentNode = selTreeNode.Parent;

				// Top-level nodes are servers, so selecting one changes nothing and the boxes keep
				// the previous database.
				if (selParentNode == null)
				{
                    return;
				}

				txtSQLServer.Text = selParentNode.Text;
				txtSQLDatabase.Text = selTreeNode.Text;

                // If no row matches, foundRows[0] throws and the catch clears both boxes, so a
                // later Select then finds no row.
                var foundRows = _dtEvoDBs.Select("EvoDBName = '" + txtSQLDatabase.Text.Replace("'", "''") + "' AND EvoDBServer = '" + txtSQLServer.Text.Replace("'", "''") + "'");
                DataRow drCurrent = foundRows[0];

                txtConnectionString.Text = "";
			}
			catch
			{
				// if the select gives an error clear the text boxes
				txtSQLServer.Text = "";
				txtSQLDatabase.Text = "";
			}
		}

        /// <summary>
        /// Unlike Select, this path neither opens the connections nor saves the pick; it takes both
        /// strings from the dialog's config file as they are.
        /// </summary>
        private void btnManuallyLocate_Click(object sender, EventArgs e)
        {
            // Manual locate a database using file browser
            frmLocateEvoDB FindEvoDB = new frmLocateEvoDB(new ConfigFile(), "", "", true);
            FindEvoDB.ShowDialog();
            CommonSqlCon = new SqlConnection(FindEvoDB.configFile.GetCommonConnectionString(""));
            SqlCon = new SqlConnection(FindEvoDB.configFile.GetEvolutionConnectionString(""));

            //export server\database name for the engine to use
            // Same bracketed server.database format as the Select path.
            Initialize.PassedDbName = "[" + SqlCon.DataSource + "].[" + SqlCon.Database + "]";
            Close();
        }

        /// <summary>
        /// The form's own controls are released through the designer's components container before
        /// the base disposal; the two public connections are not disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
	    {
		    if(disposing)
		    {
			    if (components != null)
			    {
				    components.Dispose();
			    }
		    }
		    base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Both buttons carry DialogResult OK and Select is the AcceptButton. Enter therefore
		/// triggers Select, and a modal caller sees OK after either button unless Select fails.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenmeRix.GUI.frmSelectEvoDB));
            this.tvStep3_EvoDatabaseSelection = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.cmdStep3_Next = new System.Windows.Forms.Button();
            this.txtSQLDatabase = new System.Windows.Forms.TextBox();
            this.txtSQLServer = new System.Windows.Forms.TextBox();
            this.lblSQLDatabase = new System.Windows.Forms.Label();
            this.lblSqlServer = new System.Windows.Forms.Label();
            this.txtConnectionString = new System.Windows.Forms.TextBox();
            this.btnManuallyLocate = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tvStep3_EvoDatabaseSelection
            // 
            this.tvStep3_EvoDatabaseSelection.ImageIndex = 0;
            this.tvStep3_EvoDatabaseSelection.Location = new System.Drawing.Point(8, 8);
            this.tvStep3_EvoDatabaseSelection.Name = "tvStep3_EvoDatabaseSelection";
            this.tvStep3_EvoDatabaseSelection.SelectedImageIndex = 0;
            this.tvStep3_EvoDatabaseSelection.Size = new System.Drawing.Size(298, 280);
            this.tvStep3_EvoDatabaseSelection.TabIndex = 9;
            this.tvStep3_EvoDatabaseSelection.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvStep3_EvoDatabaseSelection_AfterSelect);
            // 
            // cmdStep3_Next
            // 
            this.cmdStep3_Next.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdStep3_Next.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cmdStep3_Next.Location = new System.Drawing.Point(202, 355);
            this.cmdStep3_Next.Name = "cmdStep3_Next";
            this.cmdStep3_Next.Size = new System.Drawing.Size(104, 25);
            this.cmdStep3_Next.TabIndex = 15;
            this.cmdStep3_Next.Text = "&Select";
            this.cmdStep3_Next.UseVisualStyleBackColor = true;
            this.cmdStep3_Next.Click += new System.EventHandler(this.cmdStep3_Next_Click);
            // 
            // txtSQLDatabase
            // 
            this.txtSQLDatabase.Location = new System.Drawing.Point(81, 327);
            this.txtSQLDatabase.Name = "txtSQLDatabase";
            this.txtSQLDatabase.ReadOnly = true;
            this.txtSQLDatabase.Size = new System.Drawing.Size(225, 20);
            this.txtSQLDatabase.TabIndex = 22;
            // 
            // txtSQLServer
            // 
            this.txtSQLServer.Location = new System.Drawing.Point(81, 303);
            this.txtSQLServer.Name = "txtSQLServer";
            this.txtSQLServer.ReadOnly = true;
            this.txtSQLServer.Size = new System.Drawing.Size(225, 20);
            this.txtSQLServer.TabIndex = 21;
            // 
            // lblSQLDatabase
            // 
            this.lblSQLDatabase.AutoSize = true;
            this.lblSQLDatabase.Location = new System.Drawing.Point(13, 330);
            this.lblSQLDatabase.Name = "lblSQLDatabase";
            this.lblSQLDatabase.Size = new System.Drawing.Size(53, 13);
            this.lblSQLDatabase.TabIndex = 20;
            this.lblSQLDatabase.Text = "Database";
            // 
            // lblSqlServer
            // 
            this.lblSqlServer.AutoSize = true;
            this.lblSqlServer.Location = new System.Drawing.Point(13, 306);
            this.lblSqlServer.Name = "lblSqlServer";
            this.lblSqlServer.Size = new System.Drawing.Size(62, 13);
            this.lblSqlServer.TabIndex = 19;
            this.lblSqlServer.Text = "SQL Server";
            // 
            // txtConnectionString
            // 
            this.txtConnectionString.Location = new System.Drawing.Point(12, 393);
            this.txtConnectionString.Name = "txtConnectionString";
            this.txtConnectionString.ReadOnly = true;
            this.txtConnectionString.Size = new System.Drawing.Size(292, 20);
            this.txtConnectionString.TabIndex = 23;
            // 
            // btnManuallyLocate
            // 
            this.btnManuallyLocate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnManuallyLocate.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnManuallyLocate.Location = new System.Drawing.Point(92, 355);
            this.btnManuallyLocate.Name = "btnManuallyLocate";
            this.btnManuallyLocate.Size = new System.Drawing.Size(104, 25);
            this.btnManuallyLocate.TabIndex = 24;
            this.btnManuallyLocate.Text = "&Manually Locate";
            this.btnManuallyLocate.UseVisualStyleBackColor = true;
            this.btnManuallyLocate.Click += new System.EventHandler(this.btnManuallyLocate_Click);
            // 
            // frmSelectEvoDB
            // 
            this.AcceptButton = this.cmdStep3_Next;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(316, 388);
            this.Controls.Add(this.btnManuallyLocate);
            this.Controls.Add(this.txtConnectionString);
            this.Controls.Add(this.txtSQLDatabase);
            this.Controls.Add(this.txtSQLServer);
            this.Controls.Add(this.lblSQLDatabase);
            this.Controls.Add(this.lblSqlServer);
            this.Controls.Add(this.cmdStep3_Next);
            this.Controls.Add(this.tvStep3_EvoDatabaseSelection);
            this.Name = "frmSelectEvoDB";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Select Evolution Database";
            this.Load += new System.EventHandler(this.frmSelectEvoDB_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
