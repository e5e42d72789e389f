/*
 * Drives BI Report Management's main window and dialogs through reflection on their private fields
 * and methods, with each run's files in a fresh temporary folder. NewMain gives every frmMain a
 * config_admin.ini pointing SMTP at a chosen local port. Export runs ExportReport on a uniquely
 * named thread so that thread's log file can be found and read back; most assertions are on that
 * log text. The end-to-end and error tests open LocalServer SMTP and FTP servers on ports from
 * LocalServer.FreePort. They then check the maildir, FTP and archive folders, polling with WaitFor
 * where the work may still be running.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BI_Report_Management;
using RenmeRix;
using Xunit;

namespace Tests
{
    // BI Report Management runs its jobs through frmMain's own private methods here (Pulse, ExportReport,
    // LoadConfig, CleanHistoric); the exporter is the stubs/bi stand-in that the build puts under
    // C:/BI/ and C:/Windows/System32/ in the output folder; mail and FTP go to Debian's aiosmtpd and pyftpdlib.
    public class BIReportManagementTests
    {
        /// <summary>
        /// The report table's columns in order; Report builds every test row with all of them, so
        /// any column ExportReport or Pulse reads exists.
        /// </summary>
        static readonly string[] Columns = { "Report Name", "BIC Execution command", "Export Folder Name", "Export File Name", "Email Addresses", "Export Time (HH:mm)", "Email Subject", "Email Body", "Day of Week", "Day of Month", "Zip", "Email Report", "Upload To FTP", "FTP Server IP", "FTP Server Port", "FTP Username", "FTP Password", "FTP Folder", "FTP Filename", "AddWorkingDays", "Days", "Region" };
        /// <summary>
        /// Binding flags for the private instance fields and methods reached by reflection in every
        /// helper below.
        /// </summary>
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        // As the program's build does: Mono starts "C:\Windows\System32\cmd.exe" as one file name in the working folder.
        static BIReportManagementTests()
        {
            // The single quotes keep the backslashes of the literal file name through the argument
            // split. cp copies the built cmd program to a file named exactly
            // C:\Windows\System32\cmd.exe in the working folder, and chmod marks that copy and
            // C:/BI/BICore.exe executable.
            foreach (string[] command in new[] { new[] { "cp", @"C:/Windows/System32/cmd.exe 'C:\Windows\System32\cmd.exe'" }, new[] { "chmod", @"+x 'C:\Windows\System32\cmd.exe' C:/BI/BICore.exe" } })
                Process.Start(new ProcessStartInfo(command[0], command[1]) { UseShellExecute = false }).WaitForExit();
        }

        /// <summary>
        /// Covers month-end clamping: a leap year's January 31 plus one month is February 29, which
        /// is its own month end. February 1 of a common year gives the 28th, and a December 31 maps
        /// to itself.
        /// </summary>
        [Fact]
        public void LastDayOfMonth_HandlesMonthEndsAndLeapYears()
        {
            Assert.Equal(new DateTime(2024, 2, 29), new DateTime(2024, 1, 31).AddMonths(1).LastDayOfMonth());
            Assert.Equal(new DateTime(2023, 2, 28), new DateTime(2023, 2, 1).LastDayOfMonth());
            Assert.Equal(new DateTime(2026, 12, 31), new DateTime(2026, 12, 31).LastDayOfMonth());
        }

        [Fact]
        public void DayRules_DecideWhetherAReportRunsToday()
        {
            DateTime today = DateTime.Today;
            // A comma-separated list matches when any entry is today's day number; the leading 7
            // shows a list is read, not just its first entry.
            Assert.True(RunsToday("Day of Month", "7, " + today.Day));
            Assert.False(RunsToday("Day of Month", today.AddDays(1).Day.ToString()));
            // Day of Week entries are DayOfWeek names, as the enum's ToString gives them.
            Assert.True(RunsToday("Day of Week", today.AddDays(1).DayOfWeek + ", " + today.DayOfWeek));
            Assert.False(RunsToday("Day of Week", today.AddDays(1).DayOfWeek.ToString()));
            // LastDayOfMonth holds exactly when tomorrow is the 1st.
            Assert.Equal(today.AddDays(1).Day == 1, RunsToday("Day of Month", "LastDayOfMonth"));

            // Working days: a listed day shifted by one working day (weekends and za holidays skipped) runs today.
            var weekend = new System.Collections.Generic.List<DayOfWeek> { DayOfWeek.Saturday, DayOfWeek.Sunday };
            // Looks back up to ten days for the nearest day that one working day later, skipping
            // Saturday, Sunday and za holidays, lands on today.
            DateTime listed = Enumerable.Range(1, 10).Select(i => today.AddDays(-i)).FirstOrDefault(d => d.AddWorkingDays(1, weekend, "za") == today);
            // If no such day exists, as when today is a weekend day or holiday, the shifted checks
            // are skipped.
            if (listed != default)
            {
                Assert.True(RunsToday("Day of Month", listed.Day.ToString(), "AddWorkingDays", "1", "Days", "1"));
                // A two-working-day shift moves the listed day past today, so it must not run.
                Assert.False(RunsToday("Day of Month", listed.Day.ToString(), "AddWorkingDays", "1", "Days", "2"));
            }
            // A one-working-day shift on LastDayOfMonth is expected to give the same answer as the
            // unshifted rule.
            Assert.Equal(today.AddDays(1).Day == 1, RunsToday("Day of Month", "LastDayOfMonth", "AddWorkingDays", "1", "Days", "1"));
        }

        [Fact]
        public void ScheduledReport_IsExportedZippedMailedUploadedAndArchived()
        {
            // The random suffix keeps archive files left by earlier runs from matching this run's
            // pattern.
            string dir = NewDir(), file = "sales" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".csv";
            Directory.CreateDirectory(Path.Combine(dir, "ftp", "up"));
            int smtpPort = LocalServer.FreePort();
            // The Mailbox handler stores each message as a file under mail/new, which is read
            // below.
            using (new LocalServer("-m aiosmtpd -n -l 127.0.0.1:" + smtpPort + " -c aiosmtpd.handlers.Mailbox " + Path.Combine(dir, "mail"), smtpPort))
            {
                int ftpPort = LocalServer.FreePort();
                // The FTP user, password and writable root match the report row's FTP settings;
                // uploads land in the up folder.
                using var ftp = new LocalServer("-m pyftpdlib -i 127.0.0.1 -p " + ftpPort + " -w -d " + Path.Combine(dir, "ftp") + " -u bi -P secret", ftpPort);
                frmMain main = NewMain(dir, smtpPort);
                // The export time is this minute and the day rule names today, so Pulse treats the
                // report as due. Path.Combine gives forward slashes, which survive the cmd
                // program's argument split. Every word after the file becomes the exporter's
                // report name, here Daily Sales.
                DataRow report = Report("Sales", "Export Time (HH:mm)", DateTime.Now.ToString("HH:mm"), "Day of Month", DateTime.Today.Day.ToString(),
                    "BIC Execution command", @"C:\BI\BICore.exe " + Path.Combine(dir, "out", file) + " Daily Sales",
                    "Export Folder Name", Path.Combine(dir, "out"), "Export File Name", file, "Zip", "1",
                    "Email Report", "1", "Email Addresses", "boss@example.com", "Email Subject", "Daily",
                    "Upload To FTP", "1", "FTP Server IP", "127.0.0.1", "FTP Server Port", ftpPort.ToString(),
                    "FTP Username", "bi", "FTP Password", "secret", "FTP Folder", "up", "FTP Filename", "sales.csv");
                // Pulse reads its reports from dtConfig, so this one-row table is its whole
                // schedule.
                typeof(frmMain).GetField("dtConfig", Private).SetValue(main, report.Table);

                typeof(frmMain).GetMethod("Pulse", Private).Invoke(main, null);

                // Archives go under the startup folder in a year and abbreviated month folder.
                string archive = Path.Combine(Application.StartupPath, "Archive", DateTime.Now.ToString("yyyy-MMM"));
                // Results are polled for up to 90 seconds rather than read as soon as Pulse
                // returns.
                Assert.True(WaitFor(() => Directory.Exists(archive) && Directory.GetFiles(archive, "*- " + file + ".gz").Any(), 90));
                // Single also asserts that exactly one archive matched; deleting it stops later
                // runs finding it.
                System.IO.File.Delete(Directory.GetFiles(archive, "*- " + file + ".gz").Single());
                // After archiving, no exported file is left in the export folder.
                Assert.Empty(Directory.GetFiles(Path.Combine(dir, "out")));
                string mail = System.IO.File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "mail", "new")).Single());
                Assert.Contains("boss@example.com", mail);
                Assert.Contains("Report Name: [Sales]", mail);
                Assert.Contains(file + ".gz", mail);
                // The configured name sales.csv is uploaded with text added after a dash before
                // the extension, and the content is gzip.
                string uploaded = Directory.GetFiles(Path.Combine(dir, "ftp", "up"), "sales-*.csv").Single();
                using (var gz = new GZipStream(System.IO.File.OpenRead(uploaded), CompressionMode.Decompress))
                    Assert.Contains("Daily Sales", new StreamReader(gz).ReadToEnd());
            }
        }

        [Fact]
        public void FailingExporter_IsTriedThreeTimesThenTheErrorIsMailed()
        {
            string dir = NewDir();
            int smtpPort = LocalServer.FreePort();
            using (new LocalServer("-m aiosmtpd -n -l 127.0.0.1:" + smtpPort + " -c aiosmtpd.handlers.Mailbox " + Path.Combine(dir, "mail"), smtpPort))
            {
                frmMain main = NewMain(dir, smtpPort);
                // No exporter exists at C:/BI/missing/BICore.exe, so the cmd program prints its
                // not-recognized message and exits 1 on each attempt.
                string log = Export(main, Report("Broken", "Day of Month", DateTime.Today.Day.ToString(),
                    "BIC Execution command", @"C:\BI\missing\BICore.exe out.csv", "Export Folder Name", dir, "Export File Name", "out.csv",
                    "Email Report", "1", "Email Addresses", "boss@example.com", "Email Subject", "Daily"),
                    new CustomEmail(new ConfigFile(Path.Combine(dir, "config_admin.ini")), null));

                // Each attempt logs one is running with PID line, so three lines mean three
                // starts.
                Assert.Equal(3, log.Split('\n').Count(l => l.Contains("is running with PID")));
                string mail = System.IO.File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "mail", "new")).Single());
                Assert.Contains("Error: [Daily] - Report Name: [Broken]", mail);
                // Error mail also goes to the [Email] Errors address that NewMain writes.
                Assert.Contains("it@example.com", mail);
                Assert.Contains("after 3 attempts", mail);
            }
        }

        // A command that quotes the exporter's path keeps all its arguments; an exporter that writes much output still ends.
        [Fact]
        public void QuotedCommand_TalkativeExporter_ExportsOnTheFirstRun()
        {
            string dir = NewDir(), file = Path.Combine(dir, "out", "stock.csv");
            // Port 25 is never used: this report sends no mail.
            frmMain main = NewMain(dir, 25);
            // 0.25 minutes gives the run 15 seconds.
            Field<ConfigFile>(main, "configFile").WriteValue("Email", "MinutesAllowedToRun", "0.25");
            // Child processes inherit this, so the exporter writes 20000 progress lines that must
            // be read while the run is timed. The finally block clears it so other tests'
            // exporters stay quiet.
            Environment.SetEnvironmentVariable("BICORE_CHATTER", "20000");
            try
            {
                // The doubled quotes in the verbatim string are one literal quote around the
                // exporter's path.
                string log = Export(main, Report("Stock", "Day of Month", DateTime.Today.Day.ToString(), "BIC Execution command",
                    @"""C:\BI\BICore.exe"" " + file + " Daily Stock", "Export Folder Name", Path.Combine(dir, "out"), "Export File Name", "stock.csv"), null);
                // Both words of the report name still follow the quoted program path.
                Assert.Contains("Args: [" + file + " Daily Stock]", log);
                // One start only: the first run succeeded, so there was no retry.
                Assert.Equal(1, log.Split('\n').Count(l => l.Contains("is running with PID")));
                Assert.Contains("closed successfully", log);
            }
            finally { Environment.SetEnvironmentVariable("BICORE_CHATTER", null); }
        }

        [Fact]
        public void ReportAddedAndSavedInConfiguration_IsLoadedByTheMainWindow()
        {
            // A unique name lets the lookup below find this row alone even if earlier saves left
            // other reports in config.ini.
            string name = "Stock " + Guid.NewGuid().ToString("N").Substring(0, 6);
            string configIni = Path.Combine(Application.StartupPath, "config.ini"), savedIni = AppDomain.CurrentDomain.BaseDirectory + "config.ini";
            try
            {
                var frm = new FrmConfiguration();
                // The handlers run in the order a user would use the dialog: load, new report,
                // fill fields, add, then save.
                Invoke(frm, "frmConfiguration_Load", frm, EventArgs.Empty);
                Invoke(frm, "btnNewReport_Click", frm, EventArgs.Empty);
                Field<TextBox>(frm, "txtReportName").Text = name;
                Field<TextBox>(frm, "txtBICommand").Text = @"C:\BI\BICore.exe stock.csv";
                Field<TextBox>(frm, "txtExportTime").Text = "06:30";
                Field<DevExpress.XtraEditors.CheckedComboBoxEdit>(frm, "chkcmbDayOfMonth").Text = "1, LastDayOfMonth";
                Invoke(frm, "btnAddReport_Click", frm, EventArgs.Empty);

                // Save ends with a message box: a timer on this thread closes it.
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                // Closes every open form except the dialog whose caption equals the dialog's own.
                timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f != frm && f.Text == frm.Text).ToList().ForEach(f => f.Close());
                timer.Start();
                Invoke(frm, "btnSave_Click", frm, EventArgs.Empty);
                timer.Dispose();
                // Under the test host Save's folder (the AppDomain's) and LoadConfig's (the host program's) differ.
                System.IO.File.Copy(savedIni, configIni, true);

                frmMain main = NewMain(NewDir(), 25);
                Invoke(main, "LoadConfig");
                // Single asserts exactly one row came back with this name.
                DataRow row = ((DataTable)typeof(frmMain).GetField("dtConfig", Private).GetValue(main)).Select("[Report Name] = '" + name + "'").Single();
                Assert.Equal("06:30", row["Export Time (HH:mm)"]);
                Assert.Equal("1, LastDayOfMonth", row["Day of Month"]);
                Assert.Equal(@"C:\BI\BICore.exe stock.csv", row["BIC Execution command"]);
            }
            finally
            {
                System.IO.File.Delete(configIni);
                System.IO.File.Delete(savedIni);
                // Also removes config_admin.ini, which the run leaves in the startup folder.
                System.IO.File.Delete(Path.Combine(Application.StartupPath, "config_admin.ini"));
            }
        }

        [Fact]
        public void ProcessDialog_GivesTheTickedReportsWithAllTheirColumns()
        {
            DataTable reports = Report("A").Table;
            // ImportRow copies B into A's table, so the dialog lists A at index 0 and B at index
            // 1.
            reports.ImportRow(Report("B", "Export Time (HH:mm)", "07:00"));
            using (var frm = new FrmSelectReportToRun(reports))
            {
                frm.Show();
                frm.Controls.OfType<CheckedListBox>().Single().SetItemChecked(1, true);
                // The dialog's only button fills DtSelectedReports with the ticked rows.
                frm.Controls.OfType<Button>().Single().PerformClick();
                DataRow picked = frm.DtSelectedReports.Rows.Cast<DataRow>().Single();
                Assert.Equal("B", picked["Report Name"]);
                Assert.Equal("07:00", picked["Export Time (HH:mm)"]);
            }
        }

        [Fact]
        public void Cleanup_DeletesLogsOlderThan180DaysInTheMonthFolders()
        {
            // Month folders for logs use full month names; 2020-January is only a fixed old month
            // to hold the files.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory + "Logs", "2020-January");
            Directory.CreateDirectory(folder);
            string old = Path.Combine(folder, Guid.NewGuid() + ".txt"), recent = Path.Combine(folder, Guid.NewGuid() + ".txt");
            System.IO.File.WriteAllText(old, "old");
            // 200 days is past the 180-day limit; the second file, written now, is within it.
            System.IO.File.SetLastWriteTime(old, DateTime.Now.AddDays(-200));
            System.IO.File.WriteAllText(recent, "recent");

            frmMain main = NewMain(NewDir(), 25);
            // A background thread lets the test process end even if CleanHistoric is still
            // running; the test only polls for the old file's deletion.
            new Thread(() => Invoke(main, "CleanHistoric")) { IsBackground = true }.Start();

            Assert.True(WaitFor(() => !System.IO.File.Exists(old), 20));
            Assert.True(System.IO.File.Exists(recent));
            System.IO.File.Delete(recent);
        }

        // An unlicensed copy (no License.db) stops the scheduler thread, whether [Excel] Close is on or off.
        [Theory]
        [InlineData("True")]
        [InlineData("False")]
        public void Unlicensed_StopsTheSchedulerWhateverExcelCloseSays(string close)
        {
            frmMain main = NewMain(NewDir(), 25);
            var config = Field<ConfigFile>(main, "configFile");
            config.WriteValue("Excel", "Close", close);
            config.WriteValue("Excel", "CloseTime", "00:00:00");
            // Stands in place of the scheduler thread; it sleeps forever, so the join below
            // succeeds only if ExcelAndRegistration ends it.
            var scheduler = new Thread(() => Thread.Sleep(Timeout.Infinite)) { IsBackground = true };
            scheduler.Start();
            typeof(frmMain).GetField("mainThread", Private).SetValue(main, scheduler);

            var watcher = new Thread(() => Invoke(main, "ExcelAndRegistration")) { IsBackground = true };
            watcher.Start();
            // ExcelAndRegistration must return within 10 seconds, and the scheduler must end
            // within 5 more.
            Assert.True(watcher.Join(10000));
            Assert.True(scheduler.Join(5000));
        }

        // Runs ExportReport for a report with the given day settings and an empty command, and tells
        // from its log whether the day rules let it through.
        static bool RunsToday(params string[] settings)
        {
            string log = Export(NewMain(NewDir(), 25), Report("Day rule", settings), null);
            // An empty command still logs this phrase first when the day rules reject the report.
            return !log.Contains("not scheduled to export today");
        }

        // ExportReport on a thread of its own name; returns that thread's log file.
        static string Export(frmMain main, DataRow report, CustomEmail email)
        {
            // The unique thread name gives this run a log file of its own.
            string name = "BI-test-" + Guid.NewGuid().ToString("N");
            Log.InitializeForConsole();
            // Every call here passes false and 2 as the last two arguments.
            var t = new Thread(() => Invoke(main, "ExportReport", report, email, false, 2)) { Name = name };
            t.Start();
            // Join makes the log complete before it is read.
            t.Join();
            // The log path is the current folder's Logs, then a year and full month folder, then a
            // dated file named after the thread in brackets.
            return System.IO.File.ReadAllText(Path.Combine(Environment.CurrentDirectory, "Logs", DateTime.Now.ToString("yyyy-MMMM"),
                DateTime.Now.ToString("yyyy.MM.dd") + "-[" + name + "].txt"));
        }

        /// <summary>
        /// Settings are column name and value pairs; an odd count throws at settings[i + 1], and an
        /// unknown column name throws from the row's indexer.
        /// </summary>
        static DataRow Report(string name, params string[] settings)
        {
            var table = new DataTable();
            foreach (string column in Columns) table.Columns.Add(column);
            DataRow row = table.NewRow();
            // Every column starts as an empty string, never DBNull.
            foreach (string column in Columns) row[column] = "";
            row["Report Name"] = name;
            // za matches the holiday region used with AddWorkingDays in the day-rule test.
            row["Region"] = "za";
            for (int i = 0; i < settings.Length; i += 2) row[settings[i]] = settings[i + 1];
            table.Rows.Add(row);
            return row;
        }

        static frmMain NewMain(string dir, int smtpPort)
        {
            string ini = Path.Combine(dir, "config_admin.ini");
            // MinutesAllowedToRun=5 is the default run limit; the talkative-exporter test lowers
            // it through configFile.
            System.IO.File.WriteAllText(ini, $"[SMTP]\nHost=127.0.0.1\nPort={smtpPort}\nFrom=bi@example.com\n[Email]\nErrors=it@example.com\nMinutesAllowedToRun=5\n");
            var main = new frmMain();
            // Replaces the configFile that the constructor set, so every setting comes from the
            // folder's own ini.
            typeof(frmMain).GetField("configFile", Private).SetValue(main, new ConfigFile(ini));
            return main;
        }

        /// <summary>
        /// GetMethod returns null for an unknown name, giving a NullReferenceException; exceptions
        /// inside the method arrive wrapped in TargetInvocationException.
        /// </summary>
        static object Invoke(object target, string method, params object[] args) => target.GetType().GetMethod(method, Private).Invoke(target, args);

        static T Field<T>(object target, string field) => (T)target.GetType().GetField(field, Private).GetValue(target);

        /// <summary>
        /// Each call gives a new uniquely named folder under the temp path; its full path is
        /// returned.
        /// </summary>
        static string NewDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "bi-" + Guid.NewGuid().ToString("N"))).FullName;

        static bool WaitFor(Func<bool> condition, int seconds)
        {
            for (var sw = Stopwatch.StartNew(); sw.Elapsed.TotalSeconds < seconds; Thread.Sleep(200))
                if (condition()) return true;
            // One last check after the deadline, so a condition that becomes true during the final
            // 200 ms sleep still counts.
            return condition();
        }
    }
}
