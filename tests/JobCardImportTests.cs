/*
 * Runs the job card import program against a SQL Server reached through the SqlStandIn fixture,
 * from startup through the database picker to loading and importing CSV files. Each test builds
 * its own company database, writes CSV files in a 58-field row layout, and reaches MainForm's
 * private fields and methods by reflection. Answering lets blocking UI calls return: a timer
 * closes message boxes and passes other modal dialogs to a callback. Import and Load call the
 * private import and loader methods inside Answering, and Rows flattens a query for compact
 * asserts. The static connection fields and Evo's connection are shared by the whole process, and
 * the "SqlServer" collection keeps xUnit from running these tests in parallel with other classes
 * in it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using JobCardImport;
using Microsoft.Win32;
using Xunit;
using Evo = RenmeRix.Evolution.DatabaseContext;

namespace Tests
{
    /// <summary>Job Card Import: startup through the database picker, the CSV loader and the import.</summary>
    [Collection("SqlServer")]
    public class JobCardImportTests
    {
        /// <summary>
        /// Matches only non-public members, static or instance; a public member looked up with
        /// these flags is not found.
        /// </summary>
        private const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly SqlStandIn server;
        public JobCardImportTests(SqlStandIn server) => this.server = server;

        /// <summary>
        /// Returns null when no non-public field has this name, so the GetValue or SetValue that
        /// follows would throw; static fields such as evoCon are used with a null target.
        /// </summary>
        private static FieldInfo Field(string name) => typeof(MainForm).GetField(name, Any);

        /// <summary>A new company with customer C1, item I1 and job transaction codes JS (sales) and JP (payables).</summary>
        private string NewCompany()
        {
            // A fresh name per call keeps tests from seeing each other's rows; the "N" format
            // gives 32 hex digits with no hyphens.
            string db = "Jc" + Guid.NewGuid().ToString("N");
            Evo.CreateConnection(server.Builder(db).ConnectionString);
            // JS is inserted with iModule 0 and JP with 1, the same module values that rows put in
            // field 43 for their sales and payables lines.
            Evo.ExecuteCommandNonQuery("INSERT INTO Client (Account, Name, Physical1, Post1) VALUES ('C1', 'Customer', 'Street', 'Box'); " +
                                       "INSERT INTO TrCodes (iModule, Code) VALUES (0, 'JS'), (1, 'JP'); INSERT INTO StkItem (Code) VALUES ('I1');");
            return db;
        }

        /// <summary>One line of the 58-field layout: job header fields, then the line's module, code, item and quantity.</summary>
        private static string Row(string generate, string job, string customer, string start, string module, string code, string item, string qty)
        {
            // Every field starts empty; only the indexes set below carry values.
            string[] f = Enumerable.Repeat("", 58).ToArray();
            // Field 0 is the generate flag, 1 the job code, 3 the customer account and 5 the start
            // date; the fixed zeros and the "Active" in field 57 are the same on every row.
            f[0] = generate; f[1] = job; f[3] = customer; f[5] = start; f[9] = "0"; f[10] = "0";
            f[41] = "0"; f[43] = module; f[44] = code; f[46] = item; f[48] = qty; f[50] = "0"; f[57] = "Active";
            // Fields are joined with bare commas and no quoting, so a value that holds a comma
            // would shift every field after it.
            return string.Join(",", f);
        }

        private static string Csv(params string[] rows)
        {
            string path = Path.Combine(Path.GetTempPath(), "jc-" + Guid.NewGuid().ToString("N") + ".csv");
            // The header line and a blank line come before the rows, so Csv() with no rows gives a
            // file with no data lines, which the import test uses.
            System.IO.File.WriteAllLines(path, new[] { "GenerateDocNumber,JobCode,JobDescription", "" }.Concat(rows));
            return path;
        }

        /// <summary>Runs the action while a timer answers each message box with OK or Yes (returning their texts) and passes other modal dialogs to onDialog once.</summary>
        private static List<string> Answering(Action action, Action<Form> onDialog = null)
        {
            var texts = new List<string>();
            // The timer ticks every 50 ms while a dialog stays open, so seen makes sure each form
            // is handled only once.
            var seen = new HashSet<Form>();
            // The action can change the thread cultures; they are put back afterwards so later
            // tests parse numbers and dates as before.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture, uiCulture = Thread.CurrentThread.CurrentUICulture;
            // A Windows Forms timer ticks from the message loop, which a modal dialog's own loop
            // keeps pumping, so ticks still arrive while the action blocks in a dialog.
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // seen.Add is false for a form already handled, which filters it out; ToList
                    // takes a copy because closing forms changes OpenForms while it is being
                    // enumerated.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => !f.IsDisposed && f.Modal && seen.Add(f)).ToList())
                        if (f.GetType().Name == "MessageBoxForm")
                        {
                            // The message box text is read from the private string fields of the
                            // box's form, joined with spaces, so the recorded text may also hold
                            // its caption.
                            texts.Add(string.Join(" ", f.GetType().GetFields(Any).Where(x => x.FieldType == typeof(string)).Select(x => x.GetValue(f))));
                            // Setting DialogResult on a modal form closes it. A box with any
                            // button whose text contains "Yes" is answered Yes, so a yes/no prompt
                            // is accepted; any other box gets OK.
                            f.DialogResult = f.Controls.OfType<Button>().Any(b => b.Text.Contains("Yes")) ? DialogResult.Yes : DialogResult.OK;
                        }
                        else
                            onDialog?.Invoke(f);
                };
                timer.Start();
                try { action(); }
                finally { Thread.CurrentThread.CurrentCulture = culture; Thread.CurrentThread.CurrentUICulture = uiCulture; }
            }
            // Handles messages still queued after the timer is disposed, before the texts go back.
            Application.DoEvents();
            return texts;
        }

        private static List<string> Import(MainForm form, string file)
        {
            ((Control)Field("txtFileName").GetValue(form)).Text = file;
            // ImportJobCards takes no arguments, so the path goes in through the txtFileName box
            // first.
            return Answering(() => typeof(MainForm).GetMethod("ImportJobCards", Any).Invoke(form, null));
        }

        private static DataTable Load(MainForm form, string file)
        {
            DataTable table = null;
            // The table is set inside the lambda; it stays null when the loader returns null, as
            // it does for a file it cannot load.
            Answering(() => table = (DataTable)typeof(MainForm).GetMethod("dtLoadJobCardInfo", Any).Invoke(form, new object[] { new FileInfo(file) }));
            return table;
        }

        /// <summary>
        /// Values in a row are joined with spaces and rows with "; ", so rows (J1, 1, 0) and (J2,
        /// 1, 2) give "J1 1 0; J2 1 2".
        /// </summary>
        private static string Rows(string sql) =>
            string.Join("; ", Evo.ExecuteCommandDataTable(sql).Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)));

        // Startup lists the registered stand-in database in the picker, Select connects, the backup prompt names the database.
        [Fact]
        public void Startup_ConnectsThroughThePickerAndNamesTheDatabaseInTheBackupPrompt()
        {
            string db = NewCompany(), key = @"Software\Softline\Evolution\Companies\" + db;
            using (RegistryKey company = Registry.CurrentUser.CreateSubKey(key))
                foreach (string prefix in new[] { "EvoDB", "CommonDB" })
                {
                    // "host,port" is the form SQL Server clients take for a server on a given
                    // port.
                    company.SetValue(prefix + "Server", "127.0.0.1," + server.Port);
                    // The main database keeps the company name and the common database gets the
                    // same name with "Common" on the end.
                    company.SetValue(prefix + "Name", prefix == "EvoDB" ? db : db + "Common");
                    company.SetValue(prefix + "User", "sa");
                    company.SetValue(prefix + "Password", "sa");
                }
            try
            {
                // Starting on master means the later check on Evo.DBConnection.Database only
                // passes if the picker's Select switched the connection.
                Evo.CreateConnection(server.Builder("master").ConnectionString);
                using (var form = new MainForm())
                {
                    List<string> texts = Answering(form.Show, picker =>
                    {
                        var tree = (TreeView)picker.Controls.Find("tvStep3_EvoDatabaseSelection", true)[0];
                        // Top-level nodes are servers and their children are databases, so the
                        // search flattens the second level.
                        tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).First(n => n.Text == db);
                        ((Button)picker.Controls.Find("cmdStep3_Next", true)[0]).PerformClick();
                    });
                    // Single also checks that the backup prompt is the only message box shown.
                    Assert.Contains("database called [" + db + "]", texts.Single());
                    Assert.Equal(db, Evo.DBConnection.Database);
                    Assert.Contains("Initial Catalog=" + db + "Common", (string)Field("commonCon").GetValue(null));
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(key);
            }
        }

        // Two jobs (one with a sales and a payables line) are written in one run; a row with an unknown customer rolls its whole run back and logs red.
        [Fact]
        public void Import_WritesJobsWithTheirLines_AndAnUnknownCustomerRollsTheRunBack()
        {
            string db = NewCompany();
            // Setting the static connection strings directly skips the picker at startup.
            Field("evoCon").SetValue(null, server.Builder(db).ConnectionString);
            Field("commonCon").SetValue(null, server.Builder(db + "Common").ConnectionString);
            using (var form = new MainForm())
            {
                // Reading Handle creates the form's window without showing it.
                _ = form.Handle;
                // J1 gets two lines, sales quantity 2 and payables 1.5; J2 has generate flag 1 and
                // a day-first date with dashes.
                Import(form, Csv(Row("0", "J1", "C1", "2026/03/01", "0", "JS", "I1", "2"), Row("0", "J1", "C1", "2026/03/01", "1", "JP", "", "1.5"),
                                 Row("1", "J2", "C1", "01-03-2026", "1", "JP", "", "3")));
                Assert.Equal("J1 1 0; J2 1 2", Rows("SELECT cJobCode, iClientID, iPostingMethod FROM JobCards ORDER BY cJobCode"));
                Assert.Equal("J1 1 0 2; J1 2 1 1.5; J2 1 1 3", Rows("SELECT c.cJobCode, l.iLineNo, l.iModule, l.fQuantity FROM JobCardLines l " +
                                                                 "JOIN JobCards c ON c.idJobCard = l.iJobCardID ORDER BY c.cJobCode, l.iLineNo"));

                // J3 is valid but J4 names an unknown customer, so the count staying at 2 shows
                // that J3 was rolled back as well.
                Import(form, Csv(Row("1", "J3", "C1", "2026/03/01", "1", "JP", "", "1"), Row("1", "J4", "NOBODY", "2026/03/01", "1", "JP", "", "1")));
                Assert.Equal("2", Rows("SELECT COUNT(*) FROM JobCards"));
                var log = (RichTextBox)Field("richTextBox_RTCevents").GetValue(form);
                // Ten characters from the start of the found message are selected so that
                // SelectionColor reads their colour.
                log.Select(log.Find("Customer with Account 'NOBODY' not found"), 10);
                Assert.Equal(Color.Red, log.SelectionColor);

                // A row that cannot be loaded, or a file with no data rows, ends the run rolled back and says so.
                foreach (string file in new[] { Csv(Row("x", "J5", "C1", "2026/03/01", "1", "JP", "", "1")), Csv() })
                {
                    Import(form, file);
                    // Checks that neither failed run leaves a transaction open.
                    Assert.False(Pastel.Evolution.DatabaseContext.IsTransactionPending);
                    Assert.Contains("No jobs have been imported", log.Text);
                }
            }
            // Clearing Log's static _parent stops later log writes from going to the box that was
            // disposed with the form.
            typeof(RenmeRix.Log).GetField("_parent", Any).SetValue(null, null); // the log box went with the form
        }

        // The Import button stays disabled while its import runs, so a second click cannot start another, and comes back when it ends.
        [Fact]
        public void ImportButton_IsDisabledWhileTheImportRuns()
        {
            string db = NewCompany();
            Field("evoCon").SetValue(null, server.Builder(db).ConnectionString);
            Field("commonCon").SetValue(null, server.Builder(db + "Common").ConnectionString);
            using (var form = new MainForm())
            {
                _ = form.Handle;
                var button = (Control)Field("btnImport").GetValue(form);
                ((Control)Field("txtFileName").GetValue(form)).Text = Csv(Row("1", "J1", "C1", "2026/03/01", "1", "JP", "", "1"));
                Answering(() =>
                {
                    // The click handler is called directly; the button is already disabled when it
                    // returns, while the import carries on.
                    typeof(MainForm).GetMethod("btnImport_Click", Any).Invoke(form, new object[] { button, EventArgs.Empty });
                    Assert.False(button.Enabled);
                    // Messages are pumped for up to 30 seconds until the button is enabled again,
                    // so whatever the handler left running can finish.
                    for (DateTime end = DateTime.Now.AddSeconds(30); !button.Enabled && DateTime.Now < end; Thread.Sleep(20))
                        Application.DoEvents();
                });
                Assert.True(button.Enabled);
                Assert.Equal("J1", Rows("SELECT cJobCode FROM JobCards"));
            }
            typeof(RenmeRix.Log).GetField("_parent", Any).SetValue(null, null);
        }

        // The loader skips header and blank lines, keeps the first five data rows while unregistered, and fails the whole file on a non-numeric number field.
        [Fact]
        public void Loader_CutsToFiveRowsUnregistered_AndFailsOnABadNumber()
        {
            using (var form = new MainForm())
            {
                // Rows are written J7 down to J1, so the first five data rows are J7 to J3; the
                // assert expects them in the order J3 to J7.
                string file = Csv(Enumerable.Range(1, 7).Select(i => Row("0", "J" + (8 - i), "C1", "2026/03/01", "1", "JP", "", "1")).ToArray());
                Assert.Equal(new object[] { "J3", "J4", "J5", "J6", "J7" }, Load(form, file).Rows.Cast<DataRow>().Select(r => r["JobCode"]));
                // With the private Days field set to 30, the loader keeps all seven rows.
                Field("Days").SetValue(form, 30);
                Assert.Equal(7, Load(form, file).Rows.Count);
                // A non-numeric generate flag fails the whole file, so the loader returns null
                // rather than a table.
                Assert.Null(Load(form, Csv(Row("x", "J1", "C1", "2026/03/01", "1", "JP", "", "1"))));
            }
        }

        // Dates are read day-first or year-first with / or -; the fallback column is used only for a blank value.
        [Fact]
        public void GetDate_ReadsDayFirstAndYearFirst_AndFallsBackOnlyWhenBlank()
        {
            var table = new DataTable();
            table.Columns.Add("A");
            table.Columns.Add("B");
            // Adds a row to the table and returns it, so each assert makes its own two-column row.
            DataRow Of(string a, string b) => table.Rows.Add(a, b);
            var date = new DateTime(2026, 3, 1);
            Assert.Equal(date, Of("01/03/2026", "").GetDate("A"));
            Assert.Equal(date, Of("2026-03-01", "").GetDate("A"));
            // Whitespace counts as blank, so the value comes from column B.
            Assert.Equal(date, Of(" ", "01-03-2026").GetDate("A", "B"));
            Assert.Equal(date, Of(" 01/03/2026 ", "").GetDate("A"));
            // The time of day is kept: 09:30 is 9.5 hours after midnight.
            Assert.Equal(date.AddHours(9.5), Of("2026-03-01 09:30:00", "").GetDate("A"));
            Assert.Equal(date, Of("01/03/2026 00:00", "").GetDate("A"));
            // The month-name form cannot be read, and B is not used because A is not blank;
            // Assert.Throws needs the exact type Exception, not a subclass.
            Assert.Throws<Exception>(() => Of("1 March 2026", "01/03/2026").GetDate("A", "B"));
        }
    }
}
