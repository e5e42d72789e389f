using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Document_Import;
using Pastel.Evolution;
using RenmeRix;
using Xunit;

namespace Tests
{
    /// <summary>Document Import: start, Open File and the checks, import, scheduled import, schedules, log history.</summary>
    [Collection("SqlServer")]
    public class DocumentImportTests : IDisposable
    {
        private const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private static readonly string Ini = Path.Combine(Application.StartupPath, "Settings.ini");
        private readonly SqlStandIn server;
        private readonly string db = "Di" + Guid.NewGuid().ToString("N");

        /// <summary>A company with customer C1, supplier S1, warehouse W1, warehouse item I1 (10 on hand) and tax rate 1 (15%); settings beside the program point to it.</summary>
        public DocumentImportTests(SqlStandIn server)
        {
            this.server = server;
            DatabaseContext.CreateConnection(server.Builder(db).ConnectionString);
            DatabaseContext.ExecuteCommandNonQuery(@"
                INSERT INTO Client (Account, Name) VALUES ('C1', 'Customer'); INSERT INTO Vendor (Account, Name) VALUES ('S1', 'Supplier');
                INSERT INTO WhseMst (Code) VALUES ('W1'); INSERT INTO TaxRate (Code, TaxRate) VALUES ('1', 15);
                INSERT INTO StkItem (Code, Description_1, WhseItem, Qty_On_Hand) VALUES ('I1', 'Item one', 1, 10);
                INSERT INTO _etblStockDetails (StockID, WhseID) VALUES (1, 1); INSERT INTO _etblStockQtys (StockID, WhseID, QtyOnHand) VALUES (1, 1, 10);");
            System.IO.File.Delete(Ini);
            var config = new ConfigFile(Ini);
            config.WriteValue("Open File", "Date Format", "dd/MM/yyyy");
            config.WriteValue("Open File", "Use Exchange Rate", "True");
            config.WriteValue("Open File", "Has Header", "false");
            config.WriteValue("Open File", "Process Supplier Documents", "true");
            config.SaveConnection("Evolution", "127.0.0.1," + server.Port, db, "sa", "sa");
            config.SaveConnection("Common", "127.0.0.1," + server.Port, db, "sa", "sa");
        }

        public void Dispose()
        {
            System.IO.File.Delete(Ini);
            typeof(RenmeRix.Log).GetField("_parent", Any).SetValue(null, null); // the log box went with the form
        }

        private static object Get(frmMain form, string name) => typeof(frmMain).GetField(name, Any).GetValue(form);
        private static object Call(frmMain form, string name, params object[] args) => typeof(frmMain).GetMethod(name, Any).Invoke(form, args);

        private static frmMain Start()
        {
            var form = new frmMain();
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>One 56-field line: type, number (used as given), account, date, warehouse W1, item, quantity, price 100, cost 40, tax code.</summary>
        private static string Row(string type, string number, string account, string date, string item, string qty, string tax = "1")
        {
            string[] f = Enumerable.Repeat("", 56).ToArray();
            f[0] = type; f[1] = "1"; f[2] = "0"; f[3] = number; f[4] = account; f[7] = date; f[8] = "0";
            f[29] = "W1"; f[30] = item; f[32] = qty; f[33] = "100"; f[34] = "0"; f[35] = tax; f[38] = "40"; f[40] = "0";
            return string.Join(",", f);
        }

        private static string Csv(string folder, string name, params string[] rows)
        {
            string path = Path.Combine(folder ?? Path.GetTempPath(), name ?? "di-" + Guid.NewGuid().ToString("N") + ".csv");
            System.IO.File.WriteAllLines(path, rows);
            return path;
        }

        private static string Clean() => Csv(null, null, Row("0", "INV1", "C1", "02/03/2026", "I1", "2"), Row("0", "INV1", "C1", "02/03/2026", "I1", "3"),
                                             Row("6", "Q1", "C1", "02/03/2026", "I1", "1"), Row("5", "PO1", "S1", "02/03/2026", "I1", "4"));

        /// <summary>Loads the file as Reload does (the menu handlers reset the bar and the grid first).</summary>
        private static void Load(frmMain form, string file)
        {
            typeof(frmMain).GetField("file", Any).SetValue(form, file);
            ((ProgressBar)Get(form, "progressBar1")).Minimum = 0;
            ((DevExpress.XtraGrid.GridControl)Get(form, "gridControl1")).DataSource = null;
            typeof(frmMain).GetField("ErrorCount", Any).SetValue(form, 0);
            ((Task)Call(form, "LoadFile", false)).GetAwaiter().GetResult();
        }

        private static bool ImportEnabled(frmMain form) => ((DevExpress.XtraBars.BarButtonItem)Get(form, "cmdImport")).Enabled;

        /// <summary>Runs the action while a timer answers message boxes with Yes or OK and hands other modal dialogs to onDialog once.</summary>
        private static void Answering(Action action, Action<Form> onDialog = null)
        {
            var seen = new HashSet<Form>();
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => !f.IsDisposed && f.Modal && seen.Add(f)).ToList())
                        if (f.GetType().Name == "MessageBoxForm")
                            f.DialogResult = f.Controls.OfType<Button>().Any(b => b.Text.Contains("Yes")) ? DialogResult.Yes : DialogResult.OK;
                        else
                            onDialog?.Invoke(f);
                };
                timer.Start();
                try { action(); }
                finally { Thread.CurrentThread.CurrentCulture = culture; }
            }
            Application.DoEvents();
        }

        private static string Rows(string sql) =>
            string.Join("; ", DatabaseContext.ExecuteCommandDataTable(sql).Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)));

        private static string Stock() => Rows("SELECT QtyOnHand FROM _etblStockQtys WHERE StockID = 1 AND WhseID = 1");

        // The window starts on the settings beside the program: connected to the company, demonstration banner shown (no licence).
        [Fact]
        public void Start_ConnectsToTheCompanyOfTheSettings()
        {
            using (frmMain form = Start())
            {
                Assert.Equal(db, DatabaseContext.DBConnection.Database);
                Assert.True(((TextBox)Get(form, "txtDemonstration")).Visible);
                Assert.True(((DevExpress.XtraBars.BarButtonItem)Get(form, "barButtonItem3")).Enabled);
            }
        }

        // Open File through its dialog; a clean file enables Import; an unknown account, a date outside every period and
        // more than is on hand colour those cells and keep Import off.
        [Fact]
        public void OpenFile_CleanFileEnablesImport_BadCellsAreColouredAndKeepItOff()
        {
            using (frmMain form = Start())
            {
                string clean = Clean();
                Answering(() => Call(form, "barButtonItem3_ItemClick", null, null), dialog =>
                {
                    ((Control)dialog.Controls.Find("txtFileName", true)[0]).Text = clean;
                    ((Button)dialog.Controls.Find("cmbOK", true)[0]).PerformClick();
                });
                Assert.Equal(4, ((DataTable)Get(form, "dtMain")).Rows.Count);
                Assert.True(ImportEnabled(form));

                Load(form, Csv(null, null, Row("0", "INV2", "NOBODY", "02/03/2026", "I1", "2"), Row("0", "INV3", "C1", "02/03/1999", "I1", "11")));
                var grid = (DevExpress.XtraGrid.Views.Grid.GridView)Get(form, "gridView1");
                var colors = (DataTable)Get(form, "dtColors");
                string Colour(int row, string field) => colors.Rows[row][grid.Columns[field].ColumnHandle].ToString();
                Assert.Equal(("Red", "White", "White"), (Colour(0, "4"), Colour(0, "7"), Colour(0, "29")));
                Assert.Equal(("White", "Red", "Red"), (Colour(1, "4"), Colour(1, "7"), Colour(1, "29")));
                Assert.False(ImportEnabled(form));
            }
        }

        // A foreign customer's line without a foreign price, the rate worked out from the prices: the blank price counts as 0
        // (rate 1), as its check takes it, instead of stopping the load.
        [Fact]
        public void OpenFile_ForeignLineWithoutForeignPrice_LoadsWithRateOne()
        {
            DatabaseContext.ExecuteCommandNonQuery("UPDATE Client SET bForCurAcc = 1");
            new ConfigFile(Ini).WriteValue("Open File", "Use Exchange Rate", "False");
            using (frmMain form = Start())
            {
                Load(form, Csv(null, null, Row("0", "INV1", "C1", "02/03/2026", "I1", "1")));
                Assert.Equal("1.000000", ((DataTable)Get(form, "dtMain")).Rows[0]["45"]);
                Assert.True(ImportEnabled(form));
            }
        }

        // On a sorted grid the type and the error colour drawn on a row are those of the row shown there.
        [Fact]
        public void Grid_DrawsTheTypeAndColourOfTheRowShown_WhenSorted()
        {
            using (frmMain form = Start())
            {
                Load(form, Csv(null, null, Row("0", "INV2", "NOBODY", "02/03/2026", "I1", "1"), Row("5", "PO1", "S1", "02/03/2026", "I1", "1")));
                ((DataTable)Get(form, "dtMain")).DefaultView.Sort = "[0] DESC";
                var grid = (DevExpress.XtraGrid.Views.Grid.GridView)Get(form, "gridView1");
                var draw = new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs(0, grid.Columns["DocTypeDesc"], "");
                var style = new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs(0, grid.Columns["4"], default, new DevExpress.Utils.AppearanceObject());
                Call(form, "gridView1_CustomDrawCell", grid, draw);
                Call(form, "RowCellColor", grid, style);
                Assert.Equal(("Purchase Order", true), (draw.DisplayText, style.Appearance.BackColor.IsEmpty));
            }
        }

        // Check rules the import rests on: an unknown document type is marked (not thrown), a serial used twice, a lot of another item
        // and a header UDF value of the wrong type are marked on their cells.
        [Fact]
        public void Checks_MarkUnknownTypesDuplicateSerialsForeignLotsAndBadUdfValues()
        {
            DatabaseContext.ExecuteCommandNonQuery(@"
                INSERT INTO StkItem (Code, WhseItem, SerialItem, Qty_On_Hand) VALUES ('SER', 1, 1, 1), ('LOT', 1, 0, 0);
                INSERT INTO _etblStockDetails (StockID, WhseID) VALUES (2, 1), (3, 1); INSERT INTO _etblStockQtys (StockID, WhseID, QtyOnHand) VALUES (2, 1, 1);
                INSERT INTO SerialNumbers (SNStockLink, SerialNumber, CurrentLoc, CurrentAccLink) VALUES (2, 'SN1', 1, 1);
                INSERT INTO _etblLotTracking (cLotDescription, iStockID) VALUES ('L1', 3);
                INSERT INTO _rtblUserDict (cFieldName, cTableName, iFieldType) VALUES ('ucIDInvCount', 'InvNum', 1);");
            using (frmMain form = Start())
            {
                string Line(string type, string item, int field, string value)
                {
                    string[] f = Row(type, "INV8", "C1", "02/03/2026", item, "1").Split(',');
                    f[field] = value;
                    return string.Join(",", f);
                }
                Load(form, Csv(null, null, Line("9", "I1", 37, ""), Line("0", "SER", 42, "SN1"), Line("0", "SER", 42, "SN1"),
                                           Line("0", "I1", 41, "L1"), Line("0", "I1", 39, "ucIDInvCount=many")));
                var grid = (DevExpress.XtraGrid.Views.Grid.GridView)Get(form, "gridView1");
                var colors = (DataTable)Get(form, "dtColors");
                string Red(params string[] fields) => string.Join(" ", Enumerable.Range(0, 5).Select(row =>
                    string.Concat(fields.Select(c => colors.Rows[row][grid.Columns[c].ColumnHandle].ToString() == "Red" ? "R" : "-"))));
                Assert.Equal("R--- ---- -R-- --R- ---R", Red("0", "42", "41", "39"));
                Assert.False(ImportEnabled(form));
            }
        }

        // An invoice of two stock lines, a quote (a sales order left unprocessed) and a purchase order are saved and processed in one go; when a document fails, the others are rolled back too.
        [Fact]
        public void Import_SavesAndProcessesEveryDocument_AndAFailureRollsBackTheRun()
        {
            using (frmMain form = Start())
            {
                string file = Clean();
                Load(form, file);
                DatabaseContext.ExecuteCommandNonQuery("UPDATE Vendor SET Account = 'GONE'"); // the supplier goes away between check and import
                Answering(() => Call(form, "bbiImportDocuments", null, null));
                Assert.Equal("0", Rows("SELECT COUNT(*) FROM InvNum"));
                Assert.Equal("10", Stock());

                DatabaseContext.ExecuteCommandNonQuery("UPDATE Vendor SET Account = 'S1'");
                Load(form, file);
                Answering(() => Call(form, "bbiImportDocuments", null, null));
                Assert.Equal("0 INV1 4 2; 4 Q1 2 1; 5 PO1 4 1", Rows("SELECT DocType, InvNumber, DocState, (SELECT COUNT(*) FROM _btblInvoiceLines WHERE iInvoiceID = AutoIndex) FROM InvNum ORDER BY AutoIndex"));
                Assert.Equal("9", Stock()); // 10 - 2 - 3 + 4
                Assert.False(ImportEnabled(form));
            }
        }

        // A document whose processing fails (more than is on hand, the stock check skipped by state 0) fails the run: an invoice of a
        // customer on hold, who stays on hold, and a sales order are rolled back instead of committed unprocessed.
        [Fact]
        public void Import_FailedProcessingFailsTheRun_AndKeepsTheCustomerOnHold()
        {
            DatabaseContext.ExecuteCommandNonQuery("UPDATE Client SET On_Hold = 1");
            using (frmMain form = Start())
                foreach (string type in new[] { "0", "4" })
                {
                    string[] f = Row(type, "D" + type, "C1", "02/03/2026", "I1", "11").Split(',');
                    f[1] = "0";
                    Load(form, Csv(null, null, string.Join(",", f)));
                    Assert.True(ImportEnabled(form));
                    Answering(() => Call(form, "bbiImportDocuments", null, null));
                    Assert.Equal("0 True", Rows("SELECT (SELECT COUNT(*) FROM InvNum), On_Hold FROM Client"));
                }
            Assert.Equal("10", Stock());
        }

        // A scheduled run imports the good file of the folder (headerless, as set) and moves it to Processed; a file that fails its checks goes
        // to Error once and is not ignored; a file whose purchase order fails on import (no tax code, no item default) is rolled back whole and goes to Error.
        [Fact]
        public void ScheduledRun_ImportsGoodFilesToProcessed_AndMovesBadFilesToError()
        {
            string folder = Path.Combine(Path.GetTempPath(), "di-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (frmMain form = Start())
            {
                var config = (ConfigFile)Get(form, "config");
                Csv(folder, "bad.csv", Row("0", "INV9", "NOBODY", "02/03/2026", "I1", "1"));
                Csv(folder, "fails.csv", Row("0", "INV5", "C1", "02/03/2026", "I1", "1"), Row("5", "PO5", "S1", "02/03/2026", "I1", "1", ""));
                Csv(folder, "good.csv", Row("0", "INV1", "C1", "02/03/2026", "I1", "2"), Row("0", "INV1", "C1", "02/03/2026", "I1", "3"));
                typeof(frmMain).GetField("strLocalRoot", Any).SetValue(form, folder);
                Call(form, "Run", "Import - CSV (Default)", "True", "False");

                string month = DateTime.Now.ToString("yyyy-MMM");
                Assert.Empty(Directory.GetFiles(folder));
                Assert.EndsWith("] - good.csv", Directory.GetFiles(Path.Combine(folder, "Processed", month)).Single());
                Assert.Equal(new[] { "bad.csv", "fails.csv" }, Directory.GetFiles(Path.Combine(folder, "Error", month)).Select(f => f.Substring(f.IndexOf("] - ") + 4)).OrderBy(f => f));
                Assert.Empty(config.GetFileIgnoreList);
                Assert.Equal("0 INV1 2", Rows("SELECT DocType, InvNumber, (SELECT COUNT(*) FROM _btblInvoiceLines WHERE iInvoiceID = AutoIndex) FROM InvNum"));
                Assert.Equal("5", Stock());
            }
            Directory.Delete(folder, true);
        }

        // A scheduled run shows no dialog: an empty file (it cannot be read), a line short of fields and a line with too many go to Error
        // instead of a box, silence or an import without that line; a missing folder ends the run.
        [Fact]
        public void ScheduledRun_ShowsNoDialog_AndMovesUnreadableFilesToError()
        {
            string folder = Path.Combine(Path.GetTempPath(), "di-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (frmMain form = Start())
            {
                string good = Row("0", "INV1", "C1", "02/03/2026", "I1", "1");
                Csv(folder, "empty.csv");
                Csv(folder, "short.csv", string.Join(",", good.Split(',').Take(51)));
                Csv(folder, "long.csv", good, good + ",,,,,,");
                FieldInfo root = typeof(frmMain).GetField("strLocalRoot", Any);
                root.SetValue(form, folder);
                int dialogs = 0;
                Answering(() => Call(form, "Run", "Import - CSV (Default)", "True", "False"), d => { dialogs++; d.Close(); });
                Assert.Equal(0, dialogs);
                Assert.Empty(Directory.GetFiles(folder));
                Assert.Equal(3, Directory.GetFiles(Path.Combine(folder, "Error", DateTime.Now.ToString("yyyy-MMM"))).Length);
                Assert.Equal("0", Rows("SELECT COUNT(*) FROM InvNum"));

                root.SetValue(form, Path.Combine(folder, "gone"));
                Call(form, "Run", "Import - CSV (Default)", "True", "False");
                Application.DoEvents();
                Assert.False((bool)Get(form, "blnRunning"));
            }
            Directory.Delete(folder, true);
        }

        // The schedule dialog refuses a row without a valid interval, saves the folder and the schedules, and the main window reads them back and starts its timer.
        [Fact]
        public void ScheduleDialog_SavesSchedules_ThatTheWindowLoads()
        {
            using (frmMain form = Start())
            {
                var config = (ConfigFile)Get(form, "config");
                using (var dialog = new frmSchedule(config))
                {
                    var grid = (DataGridView)typeof(frmSchedule).GetField("grid", Any).GetValue(dialog);
                    ((TextBox)typeof(frmSchedule).GetField("txtLocalRoot", Any).GetValue(dialog)).Text = "/tmp/in";
                    grid.Rows.Add("Import - CSV (Default)", true, "23:59", "00:00", "0", false, true); // a window that never opens: no run during the test
                    MethodInfo save = typeof(frmSchedule).GetMethod("Save", Any);
                    Answering(() => save.Invoke(dialog, null));
                    Assert.Equal("", config.ReadValue("Syncronisation", "Number Of Schedules"));
                    grid.Rows[0].Cells["Interval"].Value = "15";
                    save.Invoke(dialog, null);
                }
                Call(form, "LoadSchedulingAndStartIfRequired");
                var schedules = (DataTable)Get(form, "dtSchedules");
                Assert.Equal("Import - CSV (Default) True 23:59 00:00 15 False True", string.Join(" ", schedules.Rows.Cast<DataRow>().Single().ItemArray));
                Assert.Equal("/tmp/in", Get(form, "strLocalRoot"));
                Assert.True(((System.Windows.Forms.Timer)Get(form, "timer1")).Enabled);
            }
        }

        // A schedule row that cannot run (interval 0) does not stop the rows after it: at the top of a minute the next row's task runs.
        // Waits for the next full minute (up to 60 s).
        [Fact]
        public void Timer_RunsTheNextSchedule_WhenOneCannotRun()
        {
            using (frmMain form = Start())
            {
                Call(form, "LoadSchedulingAndStartIfRequired");
                var schedules = (DataTable)Get(form, "dtSchedules");
                schedules.Rows.Add("none", "True", "00:00", "23:59:59", "0", "False", "False");
                schedules.Rows.Add("none", "True", "00:00", "23:59:59", "1", "False", "False");
                var grid = (Control)Get(form, "gridControl1");
                grid.Visible = true;
                while (DateTime.Now.Second != 0) Thread.Sleep(20);
                Call(form, "timer1_Tick", null, null);
                Assert.False(grid.Visible); // hidden by the clean-up at the end of Run
            }
        }

        // The log history lists the run logs (date-time names), newest first, and leaves other .log files out.
        [Fact]
        public void LogHistory_ListsRunLogsNewestFirst()
        {
            using (frmMain form = Start())
            {
                string logs = Path.Combine(Application.StartupPath, "Logs");
                // Dated ahead of every real run log: only the 63 highest-sorting names are listed.
                string[] made = { "2999.01.01 10.00.00.log", "2999.01.02 10.00.00.log", "notes.log" };
                foreach (string name in made) System.IO.File.WriteAllText(Path.Combine(logs, name), "");
                try
                {
                    Call(form, "cmdRefreshLogHistory_Click", null, null);
                    List<string> listed = ((ListBox)Get(form, "lstRunTimes")).Items.Cast<string>().ToList();
                    Assert.DoesNotContain("notes.log", listed);
                    Assert.True(listed.IndexOf(made[1]) >= 0 && listed.IndexOf(made[1]) < listed.IndexOf(made[0]));
                }
                finally
                {
                    foreach (string name in made) System.IO.File.Delete(Path.Combine(logs, name));
                }
            }
        }

        // About shows the days left of the licence, here none (demonstration mode).
        [Fact]
        public void About_ShowsTheLicenceState()
        {
            using (frmMain form = Start())
            {
                string text = null;
                Answering(() => Call(form, "barButtonItem11_ItemClick", null, null), dialog =>
                {
                    text = string.Join(" ", dialog.Controls.OfType<Label>().Select(l => l.Text));
                    dialog.Close();
                });
                Assert.Contains("demonstration mode", text);
            }
        }
    }
}
