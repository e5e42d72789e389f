/*
 * Tests RenmeRix's database context, logging, registration keys, database pickers, file transfer
 * and email dialogs, and business records. Each runs against a fresh database on the SQL Server
 * fixture or a server started through LocalServer. Connect points the static DatabaseContext
 * connection at a newly named database, and the "SqlServer" collection keeps xUnit from running
 * these tests in parallel with other classes in it. AnsweringMessageBoxes lets blocking dialogs be
 * driven: a timer closes message boxes and passes other forms to a callback. Private static fields
 * of Log are set by reflection and reset in finally blocks, and most tests remove the registry
 * keys and files they write.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using RenmeRix;
using RenmeRix.Evolution;
using RenmeRix.GUI;
using Xunit;

namespace Tests
{
    /// <summary>RenmeRix jobs that need the SQL Server stand-in, a local FTP/SMTP server or a dialog.</summary>
    [Collection("SqlServer")]
    public class RenmeRixDatabaseTests
    {
        private readonly SqlStandIn server;
        /// <summary>
        /// The server in host,port form, which is also the text the tests expect on the status
        /// strip and the picker's server node.
        /// </summary>
        private string Server => "127.0.0.1," + server.Port;
        public RenmeRixDatabaseTests(SqlStandIn server) => this.server = server;

        /// <summary>
        /// Points the shared static DatabaseContext connection at a new uniquely named database;
        /// Sql and Scalar then run on it.
        /// </summary>
        private string Connect()
        {
            string db = "Rx" + Guid.NewGuid().ToString("N");
            DatabaseContext.CreateConnection(server.Builder(db).ConnectionString);
            return db;
        }

        private static void Sql(string sql) => DatabaseContext.ExecuteCommandNonQuery(sql);
        private static object Scalar(string sql) => DatabaseContext.ExecuteCommandScalar(sql);

        /// <summary>
        /// Each call makes a new folder, so tests never share files; the folders are not removed.
        /// </summary>
        private static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "rxdb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Searches all descendants by control name; the [0] throws when no control has that name.
        /// </summary>
        private static T Find<T>(Control root, string name) where T : Control => (T)root.Controls.Find(name, true)[0];

        /// <summary>
        /// Lists each control before its own children, depth first; tests that index text boxes by
        /// position depend on this order.
        /// </summary>
        private static IEnumerable<Control> AllControls(Control root) =>
            root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));

        /// <summary>Runs the action, closing each message box it shows (returns their texts) and handing any other dialog to answer.</summary>
        private static List<string> AnsweringMessageBoxes(Action action, Action<Form> answer = null)
        {
            var texts = new List<string>();
            var seen = new HashSet<Form>();
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // Unlike the job card harness, a MessageBoxForm is taken even when it is not
                    // modal, and the cultures are not restored afterwards.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => (f.Modal || f.GetType().Name == "MessageBoxForm") && seen.Add(f)).ToList())
                    {
                        if (box.GetType().Name != "MessageBoxForm")
                        {
                            answer?.Invoke(box);
                            continue;
                        }
                        // Only the box's private instance string fields are read, joined with
                        // spaces.
                        texts.Add(string.Join(" ", box.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                            .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(box))));
                        // Close ends the box, so the code waiting on it goes on with the action.
                        box.Close();
                    }
                };
                timer.Start();
                // The action runs inside the using block, so the timer keeps ticking until it
                // returns.
                action();
            }
            return texts;
        }

        private static void SetLogField(string name, object value) =>
            typeof(Log).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);

        // The table is made with its ten columns, a write adds a row, and rows older than six months go only in the 09 hour.
        [Fact]
        public void Log_CreatesTableInsertsRowsAndPurgesOldOnesOnlyInThe09Hour()
        {
            Connect();
            // With both run-once flags false, the next initialisation and write run their table
            // setup and history clearing again rather than skipping them.
            SetLogField("ztthymeLoggingHasRunOnce", false);
            SetLogField("ztthymeLoggingClearHistoryHasRunOnce", false);
            try
            {
                Log.InitializeForConsole();
                // The exact column names in order, read from an empty result.
                Assert.Equal(new[] { "id", "TimeStamp", "Message", "Color", "Application", "PageName", "CallingMethod", "AgentName", "RequestedByIP", "Emailed" },
                    DatabaseContext.ExecuteCommandDataTable("SELECT TOP 0 * FROM ztthymeLogging").Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                // A parameter passes the seven-month-old time as a DateTime value rather than as
                // text.
                var old = new SqlCommand("INSERT INTO ztthymeLogging (TimeStamp, Message) VALUES (@ts, 'seven months old')");
                old.Parameters.AddWithValue("@ts", DateTime.Now.AddMonths(-7));
                DatabaseContext.ExecuteCommandNonQuery(old);
                // The hour is read before the write, which is when the clearing of old rows can
                // run.
                bool purgeHour = DateTime.Now.Hour == 9;
                Log.Write("fresh line", "Test");

                Assert.Equal("Test", Scalar("SELECT CallingMethod FROM ztthymeLogging WHERE Message LIKE '%fresh line%'"));
                // In the 09 hour the old row must be gone; in any other hour it must still be
                // there.
                Assert.Equal(purgeHour ? 0 : 1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM ztthymeLogging WHERE Message = 'seven months old'")));
            }
            finally
            {
                // Back to a never-initialised logger, so the next Initialize makes the table in its own database.
                SetLogField("Initialized", false);
                SetLogField("ztthymeLoggingHasRunOnce", false);
            }
        }

        // The key row of _idife gives the days to its expiry date, negative once past; no row gives 0.
        [Fact]
        public void DaysLeft_ReadsTheKeyRowOfTheIdifeTable()
        {
            // A database that has no _idife row yet, so DaysLeft gives 0.
            string cs = server.Builder("Lic" + Guid.NewGuid().ToString("N")).ConnectionString;
            Assert.Equal(0, Registration.DaysLeft("ZE", cs, false));
            DateTime past = DateTime.Today.AddDays(-3);
            using (var con = new SqlConnection(cs))
            {
                con.Open();
                var cmd = new SqlCommand("INSERT INTO _idife (ProductName, Serial) VALUES ('ZE', @past)", con);
                // The key carries the expiry day, year and month in its second, fourth and sixth
                // dash-separated parts; the other parts are fixed text in this test.
                cmd.Parameters.AddWithValue("@past", $"p0-{past.Day}-3nf9-{past.Year}-38nndo-{past.Month}-p6-p7");
                cmd.ExecuteNonQuery();
            }
            // An expiry three days in the past gives -3.
            Assert.Equal(-3, Registration.DaysLeft("ZE", cs, false));
        }

        // The registration dialog stores the typed key protected in License.db beside the program, or as the _idife row,
        // where DaysLeft then reads it; a key that has run out is stored but answered as not valid.
        [Fact]
        public void Register_StoresTheTypedKeyWhereDaysLeftReadsIt()
        {
            DateTime end = DateTime.Today.AddDays(-5);
            // The key expired five days ago; License.db sits in the program folder.
            string key = $"t0-{end.Day}-t2-{end.Year}-t4-{end.Month}-t6-t7", licence = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "License.db");
            string cs = server.Builder("Lic" + Guid.NewGuid().ToString("N")).ConnectionString;
            // The click is posted, so the timer is free to close the message box it shows.
            List<string> Register(string connectionString) => AnsweringMessageBoxes(() => Registration.Register("ZR", connectionString), dialog =>
            {
                // The dialog has exactly one editable text box, and the key goes into it.
                AllControls(dialog).OfType<TextBox>().Single(t => !t.ReadOnly).Text = key;
                dialog.BeginInvoke((Action)AllControls(dialog).OfType<Button>().Single(b => b.Text == "Register").PerformClick);
            });
            try
            {
                // An empty connection string makes Register store the key in License.db; the
                // expired key is still reported as not valid.
                Assert.Contains(Register(""), t => t.Contains("not valid"));
                string stored = new ConfigFile(licence).ReadValue("ZR", "Key");
                // The stored value must not hold the key in plain text but must unprotect back to
                // it.
                Assert.Equal((false, key), (stored.Contains(key), Encryption.UnprotectPassword(stored)));
                // With an empty connection string, DaysLeft reads the key from the file and gives
                // -5.
                Assert.Equal(-5, Registration.DaysLeft("ZR", "", false));
            }
            finally { System.IO.File.Delete(licence); }

            // With a connection string the key goes into the database's _idife table instead.
            Assert.Contains(Register(cs), t => t.Contains("not valid"));
            using (var con = new SqlConnection(cs))
            {
                con.Open();
                Assert.Equal(key, new SqlCommand("SELECT Serial FROM _idife WHERE ProductName = 'ZR'", con).ExecuteScalar());
            }
            Assert.Equal(-5, Registration.DaysLeft("ZR", cs, false));
        }

        // Registered databases that the server really holds are listed, the last pick is reselected, Select opens and saves it.
        [Fact]
        public void SelectEvoDB_ListsRegisteredDatabasesThatExistAndOpensThePick()
        {
            // gone is registered but never created on the server, so the picker must leave it out.
            string db = Connect(), gone = "Gone" + Guid.NewGuid().ToString("N");
            // The settings file at the default path, which is deleted in the finally block.
            var settings = new ConfigFile();
            settings.WriteValue("LastSelectedDatabase", "Server", Server);
            settings.WriteValue("LastSelectedDatabase", "Database", db);
            const string companies = @"Software\Softline\Evolution\Companies";
            foreach (string name in new[] { db, gone })
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(companies + @"\" + name))
                    foreach (string prefix in new[] { "EvoDB", "CommonDB" })
                    {
                        key.SetValue(prefix + "Server", Server);
                        // Both entries name db as their common database, so only the main database
                        // differs.
                        key.SetValue(prefix + "Name", prefix == "EvoDB" ? name : db);
                        key.SetValue(prefix + "User", "sa");
                        key.SetValue(prefix + "Password", "sa");
                    }
            try
            {
                using (var form = new frmSelectEvoDB())
                {
                    AnsweringMessageBoxes(form.Show);
                    var tree = Find<TreeView>(form, "tvStep3_EvoDatabaseSelection");
                    // Under the server node only db appears, not the registered but missing
                    // database.
                    Assert.Equal(new[] { db }, tree.Nodes.Cast<TreeNode>().Single(n => n.Text == Server).Nodes.Cast<TreeNode>().Select(n => n.Text));
                    // The database saved as the last selection is selected again when the form
                    // opens.
                    Assert.Equal(db, tree.SelectedNode.Text);
                    // With the saved choice and the text box both cleared, Next must show a
                    // message box and leave the form open with DialogResult None.
                    settings.WriteValue("LastSelectedDatabase", "Database", "");
                    var pick = Find<TextBox>(form, "txtSQLDatabase");
                    pick.Text = "";
                    Assert.NotEmpty(AnsweringMessageBoxes(Find<Button>(form, "cmdStep3_Next").PerformClick));
                    Assert.Equal(DialogResult.None, form.DialogResult);
                    pick.Text = db;

                    // With the box filled, Next shows no message box and opens the connection to
                    // that database.
                    Assert.Empty(AnsweringMessageBoxes(Find<Button>(form, "cmdStep3_Next").PerformClick));
                    Assert.Equal(ConnectionState.Open, form.SqlCon.State);
                    Assert.Equal(db, form.SqlCon.Database);
                    // The test closes both connections the form opened before the form is
                    // disposed.
                    form.SqlCon.Close();
                    form.CommonSqlCon.Close();
                }
                // The pick is written back as the last selected database.
                Assert.Equal(db, settings.ReadValue("LastSelectedDatabase", "Database"));
            }
            finally
            {
                foreach (string name in new[] { db, gone })
                    Registry.CurrentUser.DeleteSubKeyTree(companies + @"\" + name);
                System.IO.File.Delete(settings.FilePath);
            }
        }

        // The locate dialog saves both connections only once they open.
        [Fact]
        public void LocateEvoDB_SavesTheConnectionsOnlyWhenTheyOpen()
        {
            string db = "Loc" + Guid.NewGuid().ToString("N");
            var config = new ConfigFile(Path.Combine(TempDir(), "Settings.ini"));
            using (var form = new frmLocateEvoDB(config, Server, db, true))
            {
                form.Show();
                // Boxes are chosen by position in AllControls order; box 6 is left empty for the
                // first save.
                TextBox[] boxes = AllControls(form).OfType<TextBox>().ToArray();
                boxes[2].Text = "sa";
                boxes[3].Text = "sa";
                boxes[4].Text = Server;
                boxes[5].Text = db;
                boxes[7].Text = "sa";
                Button save = AllControls(form).OfType<Button>().Single(b => b.Text == "Save");
                // With box 6 empty the common connection fails, and the save reports it.
                Assert.Contains(AnsweringMessageBoxes(save.PerformClick), t => t.Contains("The common database does not connect."));
                // The Evolution server value is still empty, so a failed save wrote nothing.
                Assert.Equal("", config.ReadValue(ConfigFile.EvolutionSection, "Server"));

                // Filling box 6 lets both connections open, so the save goes through and closes
                // the dialog with OK.
                boxes[6].Text = "sa";
                Assert.Empty(AnsweringMessageBoxes(save.PerformClick));
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
            // The saved common connection string must open on its own.
            using (var con = new SqlConnection(config.GetCommonConnectionString("")))
                con.Open();
            Assert.Equal(db, new SqlConnectionStringBuilder(config.GetEvolutionConnectionString("")).InitialCatalog);
        }

        // The FTP dialog loads saved settings (port above 100 included), tests them against an FTP server and saves.
        [Fact]
        public void SetupFTP_TestsAgainstAnFtpServerAndSaves()
        {
            string root = TempDir(), remote = Path.Combine(root, "in");
            Directory.CreateDirectory(Path.Combine(remote, "sub"));
            // The remote folder holds one file and one subfolder, and the test expects "saw 1
            // files", so only the file is counted.
            System.IO.File.WriteAllText(Path.Combine(remote, "a.csv"), "a");
            int port = LocalServer.FreePort();
            var config = new ConfigFile(Path.Combine(TempDir(), "Settings.ini"));
            // The password is saved protected, as the dialog stores it.
            foreach (var (key, value) in new[] { ("Protocol", "FTP - File Transfer Protocol"), ("Host", "127.0.0.1"), ("Port", port.ToString()),
                         ("User", "user"), ("Password", Encryption.ProtectPassword("pass")), ("DefaultRemoteDir", "/in") })
                config.WriteValue("FTP", key, value);
            // pyftpdlib serves root with user and pass, and -w allows writes.
            using (new LocalServer($"-m pyftpdlib -i 127.0.0.1 -p {port} -u user -P pass -d \"{root}\" -w", port))
            using (var form = new frmSetupFTP(config))
            {
                form.Show();
                // The loaded port comes from FreePort and so is normally far above 100; the box
                // must show it unchanged.
                Assert.Equal(port, (int)Find<NumericUpDown>(form, "nudPort").Value);
                Assert.Contains(AnsweringMessageBoxes(Find<Button>(form, "btnTest").PerformClick), t => t.Contains("saw 1 files"));
                Assert.Equal("True", config.ReadValue("FTP", "ConnectionTested"));

                Find<TextBox>(form, "txtLocalDir").Text = "/data/in";
                AnsweringMessageBoxes(Find<Button>(form, "cmbSave").PerformClick);
            }
            Assert.Equal("/data/in", config.ReadValue("FTP", "DefaultLocalDir"));
            Assert.Equal(port.ToString(), config.ReadValue("FTP", "Port"));
            // The saved password is protected and unprotects back to pass.
            Assert.Equal("pass", Encryption.UnprotectPassword(config.ReadValue("FTP", "Password")));
        }

        // With SFTP and a key file the dialog tests against a local OpenSSH server (openssh-server) and saves.
        [Fact]
        public void SetupFTP_TestsAgainstAnSftpServerWithAKeyFileAndSaves()
        {
            string dir = TempDir(), remote = Path.Combine(dir, "in"), sshdConfig = Path.Combine(dir, "sshd_config");
            Directory.CreateDirectory(Path.Combine(remote, "sub"));
            System.IO.File.WriteAllText(Path.Combine(remote, "a.csv"), "a");
            foreach (string name in new[] { "host", "user" })
                Process.Start(new ProcessStartInfo("ssh-keygen", $"-q -t ed25519 -N \"\" -f \"{dir}/{name}\"") { UseShellExecute = false }).WaitForExit();
            int port = LocalServer.FreePort();
            // sshd runs with its own host key, trusts user.pub as the authorised keys file, and
            // serves SFTP in-process; StrictModes no lets it accept keys in the temp folder,
            // whatever that folder's permissions.
            System.IO.File.WriteAllLines(sshdConfig, new[] { "ListenAddress 127.0.0.1", "Port " + port, $"HostKey {dir}/host", $"PidFile {dir}/sshd.pid",
                $"AuthorizedKeysFile {dir}/user.pub", "StrictModes no", "UsePAM no", "PermitRootLogin prohibit-password", "Subsystem sftp internal-sftp" });
            Directory.CreateDirectory("/run/sshd"); // sshd's privilege separation folder, which only its service start makes
            var config = new ConfigFile(Path.Combine(dir, "Settings.ini"));
            foreach (var (key, value) in new[] { ("Protocol", "SFTP - SSH File Transfer Protocol"), ("Host", "127.0.0.1"), ("Port", port.ToString()),
                         ("LogonType", "Key File"), ("User", Environment.UserName), ("KeyFile", dir + "/user"), ("DefaultRemoteDir", remote) })
                config.WriteValue("FTP", key, value);
            // -D keeps sshd in the foreground as LocalServer's child, -e sends its log to stderr,
            // and -f names the config.
            using (new LocalServer($"-D -e -f \"{sshdConfig}\"", port, "/usr/sbin/sshd"))
            using (var form = new frmSetupFTP(config))
            {
                form.Show();
                // With the Key File logon type the key file box is shown.
                Assert.True(Find<TextBox>(form, "txtKeyFile").Visible);
                Assert.Contains(AnsweringMessageBoxes(Find<Button>(form, "btnTest").PerformClick), t => t.Contains("saw 1 files"));
                Assert.Equal("True", config.ReadValue("FTP", "ConnectionTested"));

                Find<TextBox>(form, "txtDefaultArchiveDir").Text = "/archive";
                AnsweringMessageBoxes(Find<Button>(form, "cmbSave").PerformClick);
            }
            Assert.Equal(("/archive", "Key File"), (config.ReadValue("FTP", "DefaultRemoteArchiveDir"), config.ReadValue("FTP", "LogonType")));
        }

        // Connect with a status strip, one counter number per read, a pending transaction kept off other connections,
        // backup (and its failure), branch context.
        [Fact]
        public void DatabaseContext_ConnectsWithStripTakesOneNumberPerReadBacksUpAndSetsBranch()
        {
            string db = "Rx" + Guid.NewGuid().ToString("N");
            var strip = new StatusStrip();
            DatabaseContext.CreateConnection(server.Builder(db).ConnectionString, strip);
            // Strip item 0 shows today's date and item 2 shows server\database.
            Assert.Equal(new[] { DateTime.Now.ToString("yyyy/MM/dd"), Server + "\\" + db },
                new[] { strip.Items[0].Text, strip.Items[2].Text });

            Sql("INSERT INTO _etblWhDefaults (cIBTNumPrefix, iIBTNumPadLength) VALUES ('IBT', 4)");
            var defaults = new WarehouseDefaults();
            // Prefix IBT with the number padded to 4 digits; each read takes the next number, so
            // two reads give IBT0001 and then IBT0002.
            Assert.Equal("IBT0001", defaults.NextIBTNumber);
            Assert.Equal("IBT0002", defaults.NextIBTNumber);

            DatabaseContext.BeginTran();
            using (var other = new SqlConnection(server.Builder("Rx" + Guid.NewGuid().ToString("N")).ConnectionString))
            {
                other.Open();
                // While a transaction is pending, a command passed another connection must run on
                // that connection without error.
                DatabaseContext.ExecuteCommandNonQuery("UPDATE OrdersDf SET NextCustNo = 9", other);
            }
            DatabaseContext.RollbackTran();

            string dir = TempDir();
            DatabaseContext.BackupDatabase(dir + "/", "co.bak", new ProgressBar());
            // The backup file must start with the 15 characters of the SQLite file header.
            Assert.Equal("SQLite format 3", new string(System.IO.File.ReadAllText(Path.Combine(dir, "co.bak")).Take(15).ToArray()));
            // A backup folder path inside an existing file cannot be written, and the call must
            // throw.
            Assert.ThrowsAny<Exception>(() => DatabaseContext.BackupDatabase(Path.Combine(dir, "co.bak") + "/", "x.bak", new ProgressBar()));

            Sql("INSERT INTO _etblBranch (cBranchCode, cBranchDescription) VALUES ('JHB', 'Johannesburg')");
            DatabaseContext.SetBranchContext(Branch.FastFindIdByCode("JHB"));
            // Setting the context by the branch's id makes its description available through
            // _ContextBranch.
            Assert.Equal("Johannesburg", DatabaseContext._ContextBranch.Description);
        }

        // A statement that fails through Extensions.ExecuteNonQuery leaves its connection free for the next one.
        [Fact]
        public void Extensions_ExecuteNonQueryAfterAFailedStatement()
        {
            using (var con = new SqlConnection(server.Builder("Rx" + Guid.NewGuid().ToString("N")).ConnectionString))
            {
                con.Open();
                // The failing statement must throw, then the next statement on the same open
                // connection must still run.
                Assert.ThrowsAny<SqlException>(() => RenmeRix.Extensions.ExecuteNonQuery(con, "SELECT * FROM NoSuchTable"));
                RenmeRix.Extensions.ExecuteNonQuery(con, "CREATE TABLE Made (a int)");
                Assert.Equal(0, new SqlCommand("SELECT COUNT(*) FROM Made", con).ExecuteScalar());
            }
        }

        // A sales order saves its header and numbered lines, loads back, and only new orders take a number.
        [Fact]
        public void SalesOrder_SavesLinesAndTakesOneNumberPerNewOrder()
        {
            Connect();
            // The transaction code points at tax account 1, whose invoice tax type is the 15%
            // rate; the order defaults use that code.
            Sql(@"INSERT INTO Client (Account, Name, Tax_Number) VALUES ('CASH', 'Cash Sales', '4001');
                  INSERT INTO TaxRate (Code, Description, TaxRate) VALUES ('1', 'Standard', 15);
                  INSERT INTO Accounts (Master_Sub_Account, iTaxTypeINVID) VALUES ('1000', 1);
                  INSERT INTO TrCodes (Code, iTaxAccountID) VALUES ('IN', 1);
                  UPDATE OrdersDf SET TrCodeID = 1;
                  INSERT INTO StkItem (Code, Description_1, AveUCst) VALUES ('PEN', 'Blue pen', 2.5)");
            var order = new SalesOrder { Customer = new Customer("CASH") };
            foreach (double qty in new[] { 3.0, 5.0 })
                order.Detail.Add(new OrderDetail { InventoryItem = new InventoryItem("PEN"), Quantity = qty });
            order.Save();

            var loaded = new SalesOrder("SO0000001");
            Assert.Equal(("Cash Sales", "4001"), (loaded.AccountName, loaded.TaxNumber));
            // Lines are numbered 1 and 2, and each takes its description and the unit cost 2.5
            // from the item and the 15% rate from the seeded tax chain.
            Assert.Equal(new[] { (1, 3.0, "Blue pen", 2.5, 15.0), (2, 5.0, "Blue pen", 2.5, 15.0) },
                loaded.Detail.Select(d => (d.LineID, d.Quantity, d.Description, d.UnitCostPrice, d.TaxType.TaxRate)));
            // Saving the loaded order again must not take a new number, so the next new order gets
            // SO0000002.
            loaded.Save();
            var second = new SalesOrder { Customer = new Customer("CASH") };
            second.Save();
            Assert.Equal("SO0000002", second.OrderNum);
            // Only two lines exist, so the second save did not add copies of the first order's
            // lines.
            Assert.Equal(2, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM _btblInvoiceLines")));
        }

        // A non-warehouse item saves, and its default price list is inserted once, then updated, with VAT,
        // beside its one warehouse price, which neither touches.
        [Fact]
        public void InventoryItem_SavesAndKeepsOnePriceListRow()
        {
            Connect();
            Sql("INSERT INTO _etblPriceListName (cName, bDefault) VALUES ('Retail', 1)");
            // VATRates.json in the working folder gives one 16% rate over a range that includes
            // today.
            System.IO.File.WriteAllText(Path.Combine(Environment.CurrentDirectory, "VATRates.json"),
                "[{\"FromDate\":\"2018-04-01T00:00:00\",\"ToDate\":\"2030-12-31T00:00:00\",\"Rate\":16.0}]");
            var item = new InventoryItem { Code = "MUG", Description = "Mug" };
            item.Save();
            Assert.True(item.Id > 0);

            Sql("INSERT INTO WhseMst (Code) VALUES ('MAIN')");
            item.UpdatePriceListWhse("Retail", 70, "MAIN");
            // The second call updates the warehouse price to 80 rather than adding a row.
            item.UpdatePriceListWhse("Retail", 80, "MAIN");
            item.DefaultPriceListExcl = 100;
            // Setting the default price twice must leave one row at 50.
            item.DefaultPriceListExcl = 50;
            Assert.Equal(50, new InventoryItem("MUG").PriceList("Retail"));
            // The default row, with warehouse id 0, stores the price with VAT: 50 × 1.16 = 58.
            Assert.Equal(58.0, (double)Scalar("SELECT fInclPrice FROM _etblPriceListPrices WHERE iWarehouseID = 0"), 6);
            Assert.Equal(80.0, (double)Scalar("SELECT fExclPrice FROM _etblPriceListPrices WHERE iWarehouseID <> 0"), 6);
            // One default row plus one warehouse row, and neither write touched the other.
            Assert.Equal(2, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM _etblPriceListPrices")));
        }

        // New assets get the next automatic code and their id, and keep their serial numbers; a counter too long for the code fails the save.
        [Fact]
        public void FixedAsset_TakesTheNextAutoCodeAndSavesSerials()
        {
            Connect();
            // The defaults ask for an 8-character code of 4 upper-case letters from the
            // description and a number: "Office Desk" gives OFFI0001.
            Sql(@"INSERT INTO _btblFADefaults (bAutoNumber, iAutoNumberAlphaLength, bAutoNumberUpperCase, iAutoNumberLength) VALUES (1, 4, 1, 8);
                  INSERT INTO _btblFAAssetType (cAssetTypeCode) VALUES ('FURN');
                  INSERT INTO CostCntr (CostCode) VALUES ('ADMIN');
                  INSERT INTO _btblFALocation (cLocationCode) VALUES ('HO')");
            var ids = new List<int>();
            foreach (string serial in new[] { "SN-1", "SN-2" })
            {
                var asset = new FixedAsset { Description = "Office Desk", AssetTypeId = 1, CostCentreId = 1, LocationId = 1 };
                asset.SerialNumbers.Add(new SerialNumber { SerialNo = serial });
                ids.Add(asset.Save());
            }
            var second = new FixedAsset(ids[1]);
            Assert.Equal(("OFFI0001", "OFFI0002"), (new FixedAsset(ids[0]).AssetCode, second.AssetCode));
            Assert.Equal("SN-2", Assert.Single(second.SerialNumbers).SerialNo);

            // With the length cut to 5 and OFFI9 present, the next number 10 needs two digits but
            // only one is left, so the save fails.
            Sql("UPDATE _btblFADefaults SET iAutoNumberLength = 5; INSERT INTO _btblFAAsset (cAssetCode) VALUES ('OFFI9')");
            Assert.ThrowsAny<Exception>(() => new FixedAsset { Description = "Office Desk", AssetTypeId = 1, CostCentreId = 1, LocationId = 1 }.Save());
            // The two earlier assets and the inserted OFFI9 remain, so the failed save added
            // nothing.
            Assert.Equal(3, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM _btblFAAsset")));
        }

        // A service request takes the next request number and makes its task, a re-save updates that task (and fails,
        // making no second task, when the update is refused); a service make is saved with the link to its class and gives
        // the class it was linked to last; a model needs a class; a new status is found by code, an asset keeps its class and usage.
        [Fact]
        public void Service_RequestNumbersItselfAndKeepsOneTaskAndMakeLinksItsClass()
        {
            Connect();
            Sql(@"INSERT INTO Client (Account, Name) VALUES ('ACME', 'Acme');
                  INSERT INTO _smtblWorker (cCode, cName) VALUES ('T1', 'Thandi');
                  INSERT INTO _smtblServiceAsset (cCode, cDescription) VALUES ('PUMP1', 'Pump');
                  INSERT INTO _smtblRequestType (cCode, cDescription) VALUES ('REP', 'Repair')");
            var request = new ServiceRequest
            {
                Customer = new Customer("ACME"),
                Technician = ServiceTechnician.GetByCode("T1"),
                ServiceAsset = ServiceAsset.GetByCode("PUMP1"),
                RequestTypeId = 1,
                Description = "Pump leaks"
            };
            request.Save(0);
            // The first request gets number 1 padded to six digits after SR.
            Assert.Equal("SR000001", request.RequestNo);
            request.Description = "Pump still leaks";
            request.Save(0);

            // The task code is the request number followed by -1.
            var task = ServiceTask.GetByCode("SR000001-1");
            Assert.Equal((request.Id, "Pump still leaks", "PUMP1"), (task.ServiceRequestId, task.Description, task.SOLineProjectCode));
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM _smtblServiceTask")));
            var next = new ServiceRequest { Customer = request.Customer, Technician = request.Technician, ServiceAsset = request.ServiceAsset, RequestTypeId = 1 };
            next.Save(0);
            Assert.Equal("SR000002", next.RequestNo);
            // The trigger rejects every update of a task, so the next re-save of request fails.
            Sql("CREATE TRIGGER ClosedTasks ON _smtblServiceTask AFTER UPDATE AS RAISERROR('Closed tasks cannot change', 16, 1)");
            Assert.Contains("Closed tasks", Assert.ThrowsAny<Exception>(() => request.Save(0)).Message);
            // There are two tasks, one for each request, so the failed save did not add a second
            // task for the first request.
            Assert.Equal(2, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM _smtblServiceTask")));

            var pumps = new ServiceClass { Code = "PUMPS", Description = "Pumps" };
            pumps.Save();
            new ServiceMake { Code = "GRF", Description = "Grundfos", ServiceClass = pumps }.Save(null);
            Assert.Equal("PUMPS", ServiceMake.GetByCode("GRF").ServiceClass.Code);
            var motors = new ServiceClass { Code = "MOTORS", Description = "Motors" };
            motors.Save();
            // Loading the make by id and saving it with another class relinks it; the class read
            // back is the last one linked.
            new ServiceMake(ServiceMake.GetByCode("GRF").Id) { ServiceClass = motors }.Save(null);
            Assert.Equal("MOTORS", ServiceMake.GetByCode("GRF").ServiceClass.Code);
            // A model whose make has no class must be refused with this message.
            Assert.Contains("valid Service Class", Assert.ThrowsAny<Exception>(() => new ServiceModel { Code = "M1", ServiceMake = ServiceMake.GetByCode("GRF") }.Save()).Message);

            new ServiceStatus { Code = "OPEN", Description = "Open" }.Save();
            Assert.Equal("Open", new ServiceStatus("OPEN").Description);
            var asset = ServiceAsset.GetByCode("PUMP1");
            asset.Class = pumps;
            asset.Usage = 12.5;
            asset.Save();
            // The asset's class id and usage come back as they were saved.
            Assert.Equal((pumps.Id, 12.5), (ServiceAsset.GetByCode("PUMP1").ClassId, ServiceAsset.GetByCode("PUMP1").Usage));
        }

        // A lot saves and sums its quantities; customer, supplier, warehouse, branch, cost centre and asset type load by code;
        // a new warehouse item keeps its bin location and its warehouse row points at it.
        [Fact]
        public void Lot_SavesAndOtherRecordsLoadByCode()
        {
            Connect();
            Sql(@"INSERT INTO StkItem (Code, Description_1, bLotItem) VALUES ('PAINT', 'Paint', 1);
                  INSERT INTO Client (Account, Name) VALUES ('C1', 'Customer One');
                  INSERT INTO Vendor (Account, Name) VALUES ('S1', 'Supplier One');
                  INSERT INTO WhseMst (Code, Name) VALUES ('MAIN', 'Main store');
                  INSERT INTO _etblBranch (cBranchCode, cBranchDescription) VALUES ('CPT', 'Cape Town');
                  INSERT INTO CostCntr (CostCode, CostName) VALUES ('ADMIN', 'Administration');
                  INSERT INTO _btblFAAssetType (cAssetTypeCode, cAssetTypeDesc) VALUES ('FURN', 'Furniture');
                  INSERT INTO _btblBINLocation (cBinLocationName) VALUES ('A1'), ('B2')");
            var lot = new Lot { Code = "L001", InventoryItemId = InventoryItem.FastFindIdByCode("PAINT"), ExpiryDate = new DateTime(2030, 1, 31) };
            lot.Save();
            Sql("INSERT INTO _etblLotTrackingQty (iLotTrackingID, fQtyOnHand, fQtyReserved) VALUES (" + lot.Id + ", 10, 3)");
            var loaded = new Lot("L001", InventoryItem.FastFindIdByCode("PAINT"));
            // The free quantity is on hand less reserved: 10 - 3 = 7.
            Assert.Equal((7.0, new DateTime(2030, 1, 31)), (loaded.QtyFree, loaded.ExpiryDate));

            Assert.Equal("Customer One", Customer.GetByCode("C1").Description);
            Assert.Equal("Supplier One", Supplier.GetByCode("S1").Description);
            Assert.Equal("Main store", new Warehouse("MAIN").Description);
            Assert.Equal("Cape Town", new Branch(Branch.FastFindIdByCode("CPT")).Description);
            // An unknown code gives -1 rather than throwing.
            Assert.Equal(-1, Customer.FastFindIdByCode("NONE"));
            Assert.Equal(("Administration", "Furniture"), (new CostCentre("ADMIN").Description, new AssetType("FURN").Description));

            // B2 is the second bin inserted, so a saved id of 1 would read back as A1.
            var item = new InventoryItem { Code = "BRUSH", Description = "Brush", IsWarehouseTracked = true, BinLocation = new BinLocation("B2") };
            item.WarehouseContexts.Add(new WarehouseContext(item, new Warehouse("MAIN")));
            item.Save();
            Assert.Equal("B2", new InventoryItem("BRUSH").BinLocation.Name);
            // WhseStk holds a single row here, and its item link must be the new item's id.
            Assert.Equal(item.Id, Convert.ToInt32(Scalar("SELECT WHStockLink FROM WhseStk")));
        }

        // CreateUDF adds the dictionary row and the column; LoadPO_UDFs shows the order's values in a grid, an empty tick box unticked.
        [Fact]
        public void UDF_CreatesDefinitionAndColumnAndFillsPoGrid()
        {
            Connect();
            // Adds a 50-character string field and a bool field to InvNum.
            UDF.CreateUDF("InvNum", "ucIDPOrdNote", "Note", "", false, "string", 50, DatabaseContext.DBConnection);
            UDF.CreateUDF("InvNum", "ubIDPOrdPaid", "Paid", "", false, "bool", 0, DatabaseContext.DBConnection);
            Assert.Equal(("InvNum", 0), ((string)Scalar("SELECT cTableName FROM _rtblUserDict WHERE cFieldName = 'ucIDPOrdNote'"),
                Convert.ToInt32(Scalar("SELECT iModuleOptions FROM _rtblUserDict WHERE cFieldName = 'ucIDPOrdNote'"))));
            Sql("INSERT INTO InvNum (DocType, ucIDPOrdNote) VALUES (5, 'deliver to gate 2')");

            var grid = new DataGridView();
            // Loading purchase order 1's fields shows no message box.
            Assert.Empty(AnsweringMessageBoxes(() => UDF.LoadPO_UDFs(grid, 1)));
            // Column 1 holds the field's caption and column 2 its value on this order.
            Assert.Equal(("Note", "deliver to gate 2"), ((string)grid.Rows[0].Cells[1].Value, (string)grid.Rows[0].Cells[2].Value));
            // The Paid field was never set, and its tick box shows false.
            Assert.Equal(("Paid", (object)false), ((string)grid.Rows[1].Cells[1].Value, grid.Rows[1].Cells[2].Value));
        }

        // The registration row of the common database is read into RegistrationUtil.
        [Fact]
        public void RegistrationUtil_ReadsTheRegistrationRow()
        {
            string common = "Common" + Guid.NewGuid().ToString("N");
            DatabaseContext.CreateCommonDBConnection(server.Builder(common).ConnectionString);
            // The row goes through the common connection that CreateCommonDBConnection just
            // opened.
            DatabaseContext.ExecuteCommandNonQuery("INSERT INTO _btblRegCode11 (cCompanyName, cRegCode, dLastLogin, cValidate) VALUES ('Acme Ltd', 'AB12-CD34', 45000, 'Q')",
                DatabaseContext.CommonDBConnection);
            // The common database's name is read back from that connection too.
            Assert.True(RegistrationUtil.LoadRegistration());
            Assert.Equal(("Acme Ltd", "AB12-CD34", 45000, common), (RegistrationUtil.CompanyName, RegistrationUtil.RegistrationCode,
                RegistrationUtil.ServerLoginDate, RegistrationUtil.CommonDatabaseName));
        }

        // The CustomEmail setup dialog saves the SMTP settings and mails a test; SendThymeMail (settings in Data\Settings.ini)
        // and CustomEmail.SendMail deliver to the SMTP server.
        [Fact]
        public void Email_SetupSendThymeMailAndCustomEmailReachTheSmtpServer()
        {
            int port = LocalServer.FreePort();
            string maildir = Path.Combine(TempDir(), "mail"), data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            // aiosmtpd's Mailbox handler stores each received mail as a file in the new folder of
            // maildir.
            using (new LocalServer($"-m aiosmtpd -n -l 127.0.0.1:{port} -c aiosmtpd.handlers.Mailbox \"{maildir}\"", port))
            {
                // Settings.ini in the Data folder beside the program; the whole Data folder is
                // deleted afterwards.
                var config = new ConfigFile(Path.Combine(data, "Settings.ini"));
                try
                {
                    // Boxes 0, 1 and 4 take the host, the port and the sender; saving mails the
                    // test message checked below.
                    Assert.Empty(AnsweringMessageBoxes(() => new CustomEmail(config, null).Setup(true, false), dialog =>
                    {
                        TextBox[] boxes = AllControls(dialog).OfType<TextBox>().ToArray();
                        (boxes[0].Text, boxes[1].Text, boxes[4].Text) = ("127.0.0.1", port.ToString(), "app@example.test");
                        AllControls(dialog).OfType<Button>().Single(b => b.Text == "Save").PerformClick();
                    }));
                    Assert.Equal(port, config.ReadValue<int>(CustomEmail.Section, "Port"));
                    // SendThymeMail reads the SMTP settings that the dialog saved to this file.
                    Assert.True(Email.SendThymeMail("Thyme subject", "<b>done</b>", "ops@example.test", "robot@example.test"));
                    // Two recipients in one string separated by "; "; the last assert checks that
                    // the second one was reached.
                    new CustomEmail(config, null).SendMail("Custom subject", "plain", "a@example.test; b@example.test", null, null, false, "", "", false);
                }
                finally { Directory.Delete(data, true); }
            }
            string[] mails = Directory.GetFiles(Path.Combine(maildir, "new")).Select(System.IO.File.ReadAllText).ToArray();
            // Each of the three sends must leave its own file with the expected subject and
            // headers.
            Assert.Contains(mails, m => m.Contains("Subject: Test email") && m.Contains("To: app@example.test"));
            Assert.Contains(mails, m => m.Contains("Subject: Thyme subject") && m.Contains("ops@example.test") && m.Contains("text/html"));
            Assert.Contains(mails, m => m.Contains("Subject: Custom subject") && m.Contains("From: app@example.test") && m.Contains("b@example.test"));
        }
    }
}
