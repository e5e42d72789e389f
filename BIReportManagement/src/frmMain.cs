/*
 * Schedules report exports from a pipe-separated table and logs every step to the form's read-only
 * text box. Once the form is shown, LoadConfig fills dtConfig and a background loop calls Pulse at
 * each new minute. Pulse copies the rows whose export time equals the current HH:mm and passes
 * them to Run, which starts one thread per row running ExportReport. ExportReport checks the row's
 * day rules, runs the exporter through cmd.exe with a timeout and retries, then zips, emails,
 * uploads and archives the file. Other loops prune old logs and archives, update the clock, close
 * Excel at a set time and log the scheduler thread's state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using BI_Report_Management.Properties;
using RenmeRix;
using DevExpress.XtraBars;

namespace BI_Report_Management
{
    public partial class frmMain : DevExpress.XtraBars.FluentDesignSystem.FluentDesignForm
    {
        /// <summary>
        /// Set only when Pulse finds the export time column missing. After that, every later Pulse
        /// returns at once until the application restarts.
        /// </summary>
        bool _blnError = false;

        /// <summary>
        /// Created in Form1_Load, before Form1_Shown starts the threads that read it. It is read on
        /// each use, so edits to config_admin.ini reach running loops.
        /// </summary>
        ConfigFile configFile;
        /// <summary>
        /// Replaced by a new table on every LoadConfig call. If reading fails it stays empty with
        /// no rows, and Pulse then finds nothing due each minute.
        /// </summary>
        DataTable dtConfig;

        /// <summary>
        /// Minute value (0 to 59) of the last pulse. Starting at -1 ensures the first pass of
        /// MainThread pulses straight away.
        /// </summary>
        int lastRunMinute = -1;

        /// <summary>
        /// Stays null until Form1_Shown. ThreadStateWatcher reads it through the null-conditional
        /// operator, so it can run before the thread exists.
        /// </summary>
        Thread mainThread;
        /// <summary>
        /// Starts null, which equals mainThread?.ThreadState.ToString() while mainThread is null.
        /// So nothing is logged until the scheduler thread has been created.
        /// </summary>
        string lastThreadState;

        public frmMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loops forever on a background thread, pruning once per sleep: *.txt files under Logs and
        /// all files under Archive, using the 180 limit the extension applies. The catch sits
        /// outside the while, so the first exception ends the loop for the rest of the run.
        /// </summary>
        void CleanHistoric()
        {
            try
            {
                while (true)
                {
                    // The path is built by concatenation, so it relies on BaseDirectory ending
                    // with a directory separator.
                    DirectoryInfo di = new(AppDomain.CurrentDomain.BaseDirectory + "Logs");
                    di.DeleteFilesInFolderOlderThan(180, ["*.txt"], false, SearchOption.AllDirectories);
                    di.DeleteEmptyDirectories(["Logs"]);

                    di = new(AppDomain.CurrentDomain.BaseDirectory + "Archive");
                    di.DeleteFilesInFolderOlderThan(180, ["*.*"], false, SearchOption.AllDirectories);
                    di.DeleteEmptyDirectories(["Archive"]);

                    // TimeSpan(1, 0, 0, 0) is days, hours, minutes, seconds, so each pruning pass
                    // is one day apart.
                    Thread.Sleep(new TimeSpan(1, 0, 0, 0));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Starts the two independent background loops, creates the admin config reader and the log
        /// sink, and leaves config loading and scheduling to the Shown handler.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            Text = Text + " v" + Application.ProductVersion;

            Thread t = new Thread(CleanHistoric);
            t.IsBackground = true;
            t.Start();

            Thread t1 = new Thread(ThreadStateWatcher);
            t1.IsBackground = true;
            t1.Start();

            txtTime.Text = DateTime.Now.ToString("HH:mm");
            // config_admin.ini holds the Excel and Email sections. The report rows come from
            // config.ini in LoadConfig.
            configFile = new ConfigFile(Application.StartupPath + "\\config_admin.ini");

            // The log is initialised before the first write here. The loops started above write
            // nothing until mainThread exists.
            Log.Initialize(richTextBox1, this, "HH:mm:ss");
            Log.Write("Application loading...", Color.Black, "Form1_Load");

            // Subscribed here, so LoadConfig and the scheduler start only once the form is first
            // displayed.
            Shown += Form1_Shown;

            // Subscribed before BlnExportRunning is assigned, so any change event raised by that
            // assignment reaches the handler below.
            ThymeBool.ValueChanged += ThymeBool_ValueChanged;
            ThymeBool.BlnExportRunning = false;
        }

        /// <summary>
        /// Polls every 100 ms and logs only when the state text differs from the last logged one.
        /// For example, a background thread that is sleeping reports "Background, WaitSleepJoin".
        /// MainThread sleeps briefly on each pass, so its state can change between polls.
        /// </summary>
        private void ThreadStateWatcher()
        {
            while (true) 
            {
                if (mainThread?.ThreadState.ToString() != lastThreadState)
                {
                    Log.Write($"Main Thread State changed to: [{mainThread?.ThreadState}]","ThreadStateWatcher");
                    lastThreadState = mainThread?.ThreadState.ToString();
                }

                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// A true value disables the File menu, Process and Archive items, and false re-enables
        /// them. DoEvents processes pending window messages so the change is painted at once.
        /// </summary>
        void ThymeBool_ValueChanged(bool value)
        {
            barSubItem1.Enabled = !value;
            bbiProcess.Enabled = !value;
            bbiArchive.Enabled = !value;
            Application.DoEvents();
        }

        /// <summary>
        /// Reads config.ini as a pipe-delimited table into a fresh dtConfig and logs a summary of
        /// each row. A missing file logs a setup prompt. Any other error logs its message. In both
        /// cases dtConfig is left as the empty table created first.
        /// </summary>
        void LoadConfig()
        {
            dtConfig = new DataTable();

            try
            {
                string path = Application.StartupPath + "\\config.ini";
                dtConfig = RenmeRix.File.ReadCSVAsDataTable(path, "|", true);

                Log.Write("Successfully loaded " + dtConfig.Rows.Count + " configuration entries", Color.Green,
                    "LoadConfig");

                // Adds the Zip column when the file lacks it. Field<string>("Zip") in ExportReport
                // then returns null, which counts as not zipping, instead of throwing for an
                // unknown column.
                if (!dtConfig.Columns.Contains("Zip")) dtConfig.Columns.Add("Zip", typeof(string));

                int counter = 1;
                foreach (DataRow dataRow in dtConfig.Rows)
                {
                    Log.Write(
                        counter + ". Export Time: [" + dataRow.Field<string>("Export Time (HH:mm)") + "]\tReport Name: [" +
                        dataRow.Field<string>("Report Name") + "]",
                        Color.Gray, "LoadConfig");
                    // The replacement only changes the log text. The row still holds
                    // LastDayOfMonth, which ExportReport matches literally.
                    Log.Write(
                        "  - Day(s) of Month:\t" + dataRow["Day of Month"].ToString().Replace("LastDayOfMonth", "Last day of month"),
                        Color.Gray, "LoadConfig");
                    Log.Write("  - Day(s) of Week: \t" + dataRow["Day of Week"],
                        Color.Gray, "LoadConfig");

                    counter++;
                }
            }
            catch (FileNotFoundException ex)
            {
                Log.Write("Please setup configuration.", Color.Red, "LoadConfig");
            }
            catch (Exception ex)
            {
                Log.Write(ex.Message, Color.Red, "LoadConfig");
            }
        }

        /// <summary>
        /// The config is loaded before the scheduler starts, so the first Pulse already sees the
        /// report rows. The thread handle is kept in mainThread so the watcher and
        /// ExcelAndRegistration can reach it.
        /// </summary>
        void Form1_Shown(object sender, EventArgs e)
        {
            LoadConfig();

            Log.Write("Application loaded.", Color.Black, "Form1_Shown");

            mainThread = new Thread(MainThread);
            mainThread.IsBackground = true;
            mainThread.Start();

            Thread exl = new Thread(ExcelAndRegistration);
            exl.IsBackground = true;
            exl.Start();
        }

        /// <summary>
        /// Kills every process named exactly EXCEL on the machine, not only ones started by
        /// exports. An exception stops the loop, so the logged count covers only the processes
        /// killed before it.
        /// </summary>
        void KillAllExcelProcesses()
        {
            int counter = 0;
            try
            {
                Log.Write("Killing all Excel processes...", "KillAllExcelProcesses");
                
                // Iterate through all the processes currently running
                foreach (Process p in Process.GetProcesses())
                {
                    if (p.ProcessName.Equals("EXCEL"))
                    {
                        Log.Write("Stopping excel process with PID = " + p.Id, Color.Gray,
                            "KillAllExcelProcesses");

                        p.Kill();
                        counter++;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex.Message, Color.Red, "KillAllExcelProcesses");
            }

            Log.Write($"Killed [{counter}] Excel processes", "KillAllExcelProcesses");
        }

        /// <summary>
        /// Refreshes the clock box once per second from this background thread through the
        /// thread-safe helper. When Registration.DaysLeft returns zero or less, it aborts the
        /// scheduler thread and returns, which also stops the clock updates and the Excel close
        /// check.
        /// </summary>
        void ExcelAndRegistration()
        {
            while (true)
            {
                RenmeRix.Extensions.UpdateTextThreadSafe(txtTime, DateTime.Now.ToString("HH:mm"));
                Thread.Sleep(1000);
                // Only the Excel kill depends on [Excel] Close; the licence check below runs on every pass.
                // CloseTime is cut to its first five characters, for example "18:30:00" to
                // "18:30". The loop runs every second, so the kill repeats on each pass during
                // that minute.
                if (configFile.ReadValue<bool>("Excel", "Close") && DateTime.Now.ToString("HH:mm") == configFile.ReadValue("Excel", "CloseTime").Substring(0, 5))
                {
                    Log.Write("Cleaning excess Excel processes at [" + configFile.ReadValue("Excel", "CloseTime") +
                              "], this occurs daily", "ExcelAndRegistration");
                    KillAllExcelProcesses();
                }

                int daysLeft = Registration.DaysLeft("BI", "", false);

                if (daysLeft <= 0)
                {
                    mainThread.Abort();
                    return;
                }
            }
        }

        /// <summary>
        /// Polls every 100 ms and pulses when the minute value changes. For example, at 09:14:59.95
        /// lastRunMinute is 14; the pass at 09:15:00.05 sees 15, pulses and stores 15. Pulse hands
        /// its work to a new thread, so this loop keeps its timing.
        /// </summary>
        void MainThread()
        {
            while (true)
            {
                // Check if it's a new minute
                DateTime now = DateTime.Now;
                if (now.Minute != lastRunMinute)
                {
                    // Pulse at HH:mm:00
                    Pulse();
                    lastRunMinute = now.Minute;
                }
                Thread.Sleep(100); // Short sleep to avoid high CPU
            }
        }

        /// <summary>
        /// ShowDialog blocks until the picker closes. The selection then runs on a new thread. Run
        /// returns at once if DtSelectedReports is null or has no rows.
        /// </summary>
        private void bbiProcess_ItemClick(object sender, ItemClickEventArgs e)
        {
            FrmSelectReportToRun frmSelectReportToRun = new FrmSelectReportToRun(dtConfig);
            frmSelectReportToRun.ShowDialog();

            Thread process = new Thread(() => Run(frmSelectReportToRun.DtSelectedReports)); 
            process.Start(); 
        }

        private void bbiRegister_ItemClick(object sender, ItemClickEventArgs e)
        {
            Registration.Register("BI");
        }

        /// <summary>
        /// Reloads after the dialog closes whatever its result, so edits apply from the next pulse.
        /// </summary>
        private void bbiConfiguration_ItemClick(object sender, ItemClickEventArgs e)
        {
            Form frmConfig = new FrmConfiguration();
            frmConfig.ShowDialog();
            LoadConfig();
        }


        private void bbiExit_ItemClick(object sender, ItemClickEventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Returns today's day number as text when the configured day, moved forward by daysToAdd
        /// working days, lands on today. Otherwise it returns an empty string. Saturday and Sunday
        /// are passed as non-working days, together with the country code. On the 13th a match
        /// returns "13", which ExportReport compares with DateTime.Now.Day.
        /// </summary>
        string GetDayFromAddingWorkingDays(string day, int daysToAdd, string countryCode)
        {
            List<DayOfWeek> nonWorkingDays = new();
            nonWorkingDays.Add(DayOfWeek.Saturday);
            nonWorkingDays.Add(DayOfWeek.Sunday);

            // The day is shifted from last month and from this month, so a shift past a month end
            // lands in the next month. An entry that is not a day of that month (LastDayOfMonth,
            // blank, 31 in a 30-day month) never matches. Today's day number is returned on a match.
            foreach (DateTime month in new[] { DateTime.Today.AddMonths(-1), DateTime.Today })
                if (int.TryParse(day, out int d) && d <= DateTime.DaysInMonth(month.Year, month.Month) &&
                    new DateTime(month.Year, month.Month, d).AddWorkingDays(daysToAdd, nonWorkingDays, countryCode) == DateTime.Today)
                    return DateTime.Now.Day.ToString();
            return "";
        }

        /// <summary>
        /// Read from the config on every access, so a change made during a long export applies at
        /// the next 10-second timeout check.
        /// </summary>
        double MinutesAllowedToRun => configFile.ReadValue<double>("Email", "MinutesAllowedToRun");

        /// <summary>
        /// Runs one report row. It decides whether today is scheduled, runs the exporter, then
        /// distributes and archives the output. A failed run recurses with one fewer retry: 2 gives
        /// three attempts, which matches the "after 3 attempts" message. Any exception, including
        /// from parsing the row, ends in the catch below. There it is logged and may be emailed.
        /// </summary>
        void ExportReport(DataRow drCurrent, CustomEmail customEmail, bool testing = false, int retriesRemaining = 2)
        {
            try
            {
                Log.Write("Exporting report: " + drCurrent["Report Name"] + "...", Color.Black, "ExportReport");
                // Shows attempts left including this one: 3, 2, then 1.
                Log.Write($"Timeout / BICore Error Retries remaining: [{retriesRemaining+1}]", "ExportReport");

                bool blnContinue = false;

                // The working-day shift applies only when AddWorkingDays is "1". Days and Region
                // are read only then, and a non-numeric Days throws into the outer catch.
                if (drCurrent["AddWorkingDays"].ToString() == "1")
                {
                    int daysToAdd = int.Parse(drCurrent["Days"].ToString());
                    string countryCode = drCurrent["Region"].ToString().Trim().ToLower();

                    Log.Write($"Adding working days [{daysToAdd}] in effect...","ExportReport");

                    // The four schedule checks are ORed together. Each match logs and sets
                    // blnContinue, so several can log for one row.
                    if (drCurrent.Field<string>("Day Of Month").Split(',')
                        .Any(strDay => DateTime.Now.Day.ToString().Trim() == GetDayFromAddingWorkingDays(strDay.Trim(), daysToAdd, countryCode)))
                    {
                        Log.Write(
                            "Today is the " + DateTime.Now.Day + DateTime.Now.Day.GetDaySuffix() +
                            " day of the month and exports are scheduled for this report today, continuing export...",
                            Color.Black, "ExportReport");
                        blnContinue = true;
                    }
                }

                if (drCurrent.Field<string>("Day Of Month").Split(',')
                    .Any(strDay => DateTime.Now.Day.ToString().Trim() == strDay.Trim()))
                {
                    Log.Write(
                        "Today is the " + DateTime.Now.Day + DateTime.Now.Day.GetDaySuffix() +
                        " day of the month and exports are scheduled for this report today, continuing export...",
                        Color.Black, "ExportReport");
                    blnContinue = true;
                }

                // Names must match DayOfWeek.ToString exactly, such as "Monday". The comparison is
                // case-sensitive.
                if (drCurrent.Field<string>("Day Of Week").Split(',')
                    .Any(strDayName => DateTime.Now.DayOfWeek.ToString().Trim() == strDayName.Trim()))
                {
                    Log.Write(
                        "Today is " + DateTime.Now.DayOfWeek +
                        " and exports are scheduled for this report today, continuing export...",
                        Color.Black, "ExportReport");
                    blnContinue = true;
                }

                if (drCurrent.Field<string>("Day Of Month").Split(',')
                    .Any(strDay => strDay.Trim() == "LastDayOfMonth" &&
                                   DateTime.Now.Day == DateTime.Now.LastDayOfMonth().Day))
                {
                    Log.Write(
                        "Today is the [last day of the month] " + DateTime.Now.Day + DateTime.Now.Day.GetDaySuffix() +
                        " day of the month and exports are scheduled for this report today, continuing export...",
                        Color.Black, "ExportReport");
                    blnContinue = true;
                }

                if (!blnContinue)
                {
                    Log.Write("The current report is not scheduled to export today, export stopped.",
                        Color.Black, "ExportReport");
                    return;
                }

                // Only "1" enables zipping. A null from the column added in LoadConfig counts as
                // off.
                bool blnZip = drCurrent.Field<string>("Zip") == "1";

                string command = drCurrent.Field<string>("BIC Execution command");
                // Only a leading quote is added, so the command always starts with a quote. The
                // closing quote is supplied when cmd is sliced below.
                if (!command.StartsWith("\"")) command = "\"" + command;

                // Find the executable name: either BICore.exe or BICEvolution.exe
                string exeName;

                // Any command without BICore.exe is taken to use BICEvolution.exe.
                if (command.Contains("BICore.exe"))
                {
                    exeName = "BICore.exe";
                    Log.Write($"Detected evolution version 7 or later, using: {exeName}", Color.Gray, "ExportReport");
                }
                else
                {
                    exeName = "BICEvolution.exe";
                    Log.Write($"Detected evolution version 6 or older, using: {exeName}", Color.Gray, "ExportReport");
                }

                // Extract the path up to the exe (including quotes if any)
                string cmd =
                    command.Substring(0, command.IndexOf(exeName, StringComparison.Ordinal) + exeName.Length + 1);

                // Make sure cmd ends with a quote after exe
                if (!cmd.EndsWith("\""))
                {
                    // Take "\"C:\BI\BICore.exe /r x". The slice is "\"C:\BI\BICore.exe " and
                    // becomes "\"C:\BI\BICore.exe\"". For an already quoted path, the extra
                    // character taken is the closing quote, so nothing is added.
                    cmd = cmd.TrimEnd() + "\"";
                }

                // With an unquoted command the first slice is not found in the original text, so
                // args starts as the whole command. A quoted one is already cut after the exe.
                string args = command.Replace(cmd, "");
                // Skips past the exe name plus one character when args still holds it. For the
                // unquoted example this leaves /r x.
                args = (args.Contains(exeName) ? args.Substring(args.IndexOf(exeName, StringComparison.Ordinal) + exeName.Length + 1) : args).Trim();

                // Prefixes cmd.exe's caret escape so redirection and chaining characters reach the
                // exporter as text. For example, a>b becomes a^>b.
                args = args.Replace(">", "^>").Replace("<", "^<");
                args = args.Replace("&", "^&");

                // Removes every trailing double quote, so x"" becomes x.
                for (; args.EndsWith("\""); args = args.Substring(0, args.Length - 1))
                {
                }

                Log.Write("Cmd: [" + cmd + "]", "ExportReport");
                Log.Write("Args: [" + args + "]", "ExportReport");

                Log.Write("File Name: " + drCurrent["Export File Name"] + "...", Color.Black, "ExportReport");
                // The exporter is expected to write here. Old copies of the file and its .gz are
                // deleted first, so the existence check after the run only sees fresh output.
                string fileName =
                    Path.Combine(drCurrent.Field<string>("Export Folder Name"),
                        drCurrent.Field<string>("Export File Name"));

                string zipFileName = fileName + ".gz";

                if (System.IO.File.Exists(fileName))
                    System.IO.File.Delete(fileName);

                if (System.IO.File.Exists(zipFileName))
                    System.IO.File.Delete(zipFileName);

                // UseShellExecute must be false for the output and error streams to be redirected.
                // /C makes cmd.exe exit when the exporter does.
                ProcessStartInfo psi = new()
                {
                    FileName = "C:\\Windows\\System32\\cmd.exe", // Command processor
                    Arguments = "/C " + cmd + " " + args, // /C means Carry out the command and then terminate
                    WindowStyle = ProcessWindowStyle.Hidden, // Run In Hidden Mode.
                    RedirectStandardOutput = true, // Redirect the output.
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                };

                Process p = new() { StartInfo = psi };
                p.ErrorDataReceived += P_ErrorDataReceived;
                p.OutputDataReceived += P_OutputDataReceived;

                Log.Write("Process: " + cmd, Color.Gray, "ExportReport");
                Log.Write("Arguments: " + args, Color.Gray, "ExportReport");

                Log.Write("Running BICore.exe...", "ExportReport");
                p.Start();
                p.BeginOutputReadLine(); p.BeginErrorReadLine(); // drain the pipes so a chatty exporter can't block

                Log.Write($"BICore.exe is running with PID: [{p.Id}]", "ExportReport");

                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Restart();

                // Checks every 10 seconds. With MinutesAllowedToRun set to 30, the first check
                // past 30 minutes kills the exporter, waits 30 seconds and leaves the loop. The
                // exit code test below then decides between success and retry.
                while (!Extensions.HasExited(p))
                {
                    if (stopWatch.Elapsed.TotalMinutes > MinutesAllowedToRun)
                    {
                        Log.Write($"Report has been running for more than [{MinutesAllowedToRun:0}] minutes killing BICore.exe",
                            Color.Red,
                            "ExportReport");
                        p.KillProcess();
                        System.Threading.Thread.Sleep(new TimeSpan(0, 0, 30));
                        break;
                    }
                    
                    Log.Write($"Waiting for report to finish running - runtime: [{stopWatch.Elapsed.TotalMinutes:#0.00} minutes]...",
                        "ExportReport");

                    System.Threading.Thread.Sleep(new TimeSpan(0, 0, 10));
                }

                // Only exit code 0 counts as success. Any other value goes to the retry branch.
                if (Extensions.ExitCode(p) == 0)
                {
                    Log.Write($"BICore.exe closed successfully after: [{stopWatch.Elapsed.TotalMinutes:0}] minutes", Color.Green,
                        "ExportReport");
                    Log.Write("Resting for 5 seconds for the file [" + fileName + "] to fully generate and close...",
                        "ExportReport");

                    // A fixed pause before the file existence check and any Excel cleanup.
                    System.Threading.Thread.Sleep(5000);

                    // With this setting on, Excel is closed both before distribution and again
                    // just before archiving.
                    if (configFile.ReadValue<bool>("Excel", "Close After Report Run"))
                    {
                        KillAllExcelProcesses();
                    }

                    // A zero exit code with no output file throws to the outer catch. This case is
                    // not retried.
                    if (!System.IO.File.Exists(fileName))
                    {
                        throw new Exception("Report ran but no data was found to export - cant find the file: [" + fileName + "]");
                    }

                    Log.Write("Report ran successfully...", Color.Green, "ExportReport");

                    // From here on, fileName is the .gz path, and that file is what gets emailed,
                    // uploaded and archived.
                    if (blnZip)
                    {
                        Log.Write("Zipping Report...", "ExportReport");
                        RenmeRix.File.CompressToGz(fileName);

                        Log.Write("Deleting file: " + fileName + "...", Color.Gray, "ExportReport");
                        System.IO.File.Delete(fileName);

                        fileName = zipFileName;
                    }

                    // Email failures are only logged, so the upload and archive steps still run.
                    if (drCurrent["Email Report"].ToString() == "1")
                    {
                        Log.Write("Emailing report...", "ExportReport");
                        try
                        {
                            string strSubject = "[" + drCurrent["Email Subject"] + "] - Report Name: [" + drCurrent["Report Name"] + "]";
                            string strBody = drCurrent.Field<string>("Email Body");
                            // In testing mode the report goes to a fixed address instead of the
                            // row's list.
                            string strEmailAddr = testing ? "report.tester@mail.example" : drCurrent.Field<string>("Email Addresses");

                            customEmail.SendMail(strSubject, strBody, strEmailAddr, fileName, null, true, "", "", true);
                        }
                        catch (Exception ex2)
                        {
                            Log.Write(ex2, "ExportReport");
                        }
                    }

                    if (drCurrent["Upload To FTP"].ToString() == "1")
                    {
                        Log.Write("Uploading report to FTP...", "ExportReport");

                        string strFTPIp = drCurrent["FTP Server IP"].ToString();
                        string strFTPPort = drCurrent["FTP Server Port"].ToString();
                        string strFTPUsername = drCurrent["FTP Username"].ToString();
                        string strFTPPassword = drCurrent["FTP Password"].ToString();
                        string strFTPFolder = drCurrent["FTP Folder"].ToString();
                        // A timestamp is inserted before the extension, so report.csv becomes
                        // report-yyyyMMdd-HHmmss.csv with the current time. The extension comes
                        // from the FTP Filename column, not from the local file.
                        string fileNameFTP = Path.GetFileNameWithoutExtension(drCurrent["FTP Filename"].ToString()) +
                                             "-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") +
                                             Path.GetExtension(drCurrent["FTP Filename"].ToString());
                        // Tries FTP or FTPS first with a 5000 ms connect timeout. Any failure
                        // falls back to SFTP with the same host, port and credentials. If both
                        // fail, both messages are logged and nothing is thrown, so archiving still
                        // happens.
                        try
                        {
                            using (FluentFTP.FtpClient client =
                                   new FluentFTP.FtpClient(strFTPIp, strFTPUsername,
                                       strFTPPassword, int.Parse(strFTPPort)))
                            {
                                client.Config.ConnectTimeout = 5000;
                                client.Connect(); // connect to the FTP server

                                Log.Write("Connected to FTP / FTPs...", Color.Green, "ExportReport");

                                // AddToEndNoCheck appends to any existing remote file without
                                // checking first. The timestamped name keeps each upload separate.
                                client.UploadFile(fileName, Path.Combine(strFTPFolder, fileNameFTP),
                                    FluentFTP.FtpRemoteExists.AddToEndNoCheck);

                                Log.Write("File [" + Path.Combine(strFTPFolder, fileNameFTP) + "] has been uploaded to FTP / FTPs.",
                                    "ExportReport");

                                client.Disconnect();
                            }
                        }
                        catch (Exception exception)
                        {
                            try
                            {
                                using (Renci.SshNet.SftpClient client = new Renci.SshNet.SftpClient(
                                           strFTPIp, int.Parse(strFTPPort), strFTPUsername, strFTPPassword))
                                {
                                    client.Connect();

                                    Log.Write("Connected to sFTP...", Color.Green, "ExportReport");

                                    using (FileStream fs = new FileStream(fileName, FileMode.Open))
                                    {
                                        Console.WriteLine("Uploading {0} ({1:N0} bytes)",
                                            Path.Combine(strFTPFolder, fileNameFTP), fs.Length);

                                        client.BufferSize = 4 * 1024;
                                        // The SFTP path is joined with forward slashes and a
                                        // leading slash. The FTP path above uses Path.Combine.
                                        client.UploadFile(fs, "/" + strFTPFolder + "/" + fileNameFTP);
                                    }

                                    Log.Write("File [" + Path.Combine(strFTPFolder, fileNameFTP) + "] has been uploaded to sFTP.",
                                        "ExportReport");

                                    client.Disconnect();
                                }
                            }
                            catch (Exception exception1)
                            {
                                Log.Write("Failed to upload file to FTP/FTPs: " + exception.Message, Color.Red,
                                    "ExportReport");
                                Log.Write("Failed to upload file to sFTP: " + exception1.Message,
                                    Color.Red, "ExportReport");
                            }
                        }
                    }

                    Thread.Sleep(1000);

                    if (configFile.ReadValue<bool>("Excel", "Close After Report Run"))
                    {
                        KillAllExcelProcesses();
                    }

                    // Archives the final path, which is the .gz when zipping was on.
                    RenmeRix.File.Archive(fileName);
                }
                else
                {
                    // When retries are exhausted, the thrown message becomes the body of the error
                    // email in the catch below.
                    if (retriesRemaining == 0)
                        throw new Exception($"Failed to export report: {InBrackets(drCurrent["Report Name"].ToString())} after 3 attempts." +
                                            $"<br><br>Last exit code was: [{p.ExitCode}] it will be manually run shortly.");

                    Log.Write($"Failed to generate report got exit code {Extensions.ExitCode(p)}, retrying in 5 seconds...", "ExportReport");

                    // Waits five seconds, then recurses. Traced: 2, then 1, then 0, and the third
                    // failure throws. The innermost call's own catch handles that, so the outer
                    // calls simply return.
                    Thread.Sleep(5000);
                    ExportReport(drCurrent, customEmail, testing, retriesRemaining - 1);
                }
            }
            catch (Exception exception)
            {
                // An error email goes out only when the Errors setting contains "@" and the row
                // has Email Report set to "1". Recipients are the row's addresses, or the test
                // address, followed by the Errors list, joined by a comma.
                Log.Write(exception.Message, Color.Red, "ExportReport");
                if (configFile.ReadValue("Email", "Errors").Contains("@") && drCurrent["Email Report"].ToString() == "1")
                {
                    string emails = testing ? "report.tester@mail.example" : drCurrent.Field<string>("Email Addresses");
                    string strErrors = configFile.ReadValue("Email", "Errors");
                    emails += "," + strErrors;
                    try { customEmail.SendMail("Error: [" + drCurrent["Email Subject"] + "] - Report Name: [" + drCurrent["Report Name"] + "]",
                        exception.Message, emails, null, null, false, "", "", false); }
                    catch (Exception ex3) { Log.Write(ex3, "ExportReport"); } // unhandled here it would end the program
                }
            }
        }

        string InBrackets(string value)
        {
            return "[" + value + "]";
        }

        /// <summary>
        /// Both handlers are attached before the async reads start. Each line the exporter writes
        /// is received and discarded.
        /// </summary>
        private void P_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
        }

        private void P_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
        }

        /// <summary>
        /// Starts one background thread per row, each named after its report, and returns without
        /// waiting for them. Rows therefore export at the same time and share a single CustomEmail.
        /// </summary>
        void Run(DataTable tasks, bool testing = false)
        {
            if (tasks == null || tasks.Rows.Count == 0) return;

            Log.Write(" ", Color.Black, "Run");

            CustomEmail customEmail = new CustomEmail(configFile, null);

            foreach (DataRow drCurrent in tasks.Rows)
            {
                // The foreach variable is fresh on each iteration in C#, so each thread captures
                // its own row.
                Thread currentThread = new(() =>
                { 
                    ExportReport(drCurrent, customEmail, testing);
                });

                currentThread.Name = drCurrent["Report Name"].ToString();
                
                currentThread.IsBackground = true;
                currentThread.Start();
            }
        }

        /// <summary>
        /// Matches export times as exact strings against the current HH:mm, so "9:15" never matches
        /// "09:15". Clone copies only the schema and ImportRow copies the rows. The batch is
        /// therefore unaffected if LoadConfig later replaces dtConfig.
        /// </summary>
        void Pulse()
        {
            if (_blnError) return;

            string timeNow = DateTime.Now.ToString("HH:mm");
            try
            {
                DataTable tasks = dtConfig.Clone(); // AsDataView throws PlatformNotSupportedException on Mono
                foreach (DataRow r in dtConfig.AsEnumerable().Where(c => c.Field<string>("Export Time (HH:mm)") == timeNow)) tasks.ImportRow(r);
                if (tasks.Rows.Count == 0)
                {
                    Log.Write("No reports are scheduled to run at: [" + timeNow + "]", "Pulse");
                    return;
                }

                Log.Write($"There are [{tasks.Rows.Count}] reports scheduled to run at [{timeNow}] time", "Pulse");

                foreach (DataRow task in tasks.Rows)
                {
                    Log.Write($"Running Report: [{task["Report Name"]}]...", "Pulse");
                }
                
                // Run goes to a background thread so Pulse returns quickly to MainThread.
                Thread process = new(() => Run(tasks));
                process.IsBackground = true;
                process.Start();
                
            }
            catch (Exception ex)
            {
                // Matches the DataTable message for a missing column on an unnamed table, and only
                // that message sets _blnError. An empty table never reaches this, because the
                // filter lambda runs only for existing rows. Other errors are logged, and the next
                // minute tries again.
                if (ex.Message == "Column 'Export Time (HH:mm)' does not belong to table .")
                {
                    Log.Write("Please setup export times for each report", Color.Red, "Pulse");
                    _blnError = true;
                }
                else
                {
                    Log.Write(ex.Message, Color.Red, "Pulse");
                }
            }
        }

        /// <summary>
        /// Pulse catches errors inside its own try, so this catch only covers what happens outside
        /// it.
        /// </summary>
        private void tmrClock_Tick(object sender, EventArgs e)
        {
            try
            {
                Pulse();
            }
            catch (Exception ex)
            {
                Log.Write("Error occurred in 'tmrClock_Tick'" + ex.Message, Color.Red, "tmrClock_Tick");
            }
        }

        /// <summary>
        /// The folder is named with the current year and abbreviated month name under the current
        /// culture. CreateDirectory does nothing if the folder already exists, so there is always a
        /// folder to open.
        /// </summary>
        private void bbiArchive_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                Directory.CreateDirectory(Application.StartupPath + "\\Archive\\" + DateTime.Now.ToString("yyyy-MMM"));
                Process.Start(Application.StartupPath + "\\Archive\\" + DateTime.Now.ToString("yyyy-MMM"));
            }
            catch (Exception ex)
            {
                Log.Write("Error occurred in 'bbiArchive_ItemClick'" + ex.Message, Color.Red, "bbiArchive_ItemClick");
            }
        }

        /// <summary>
        /// Opens email setup against the same admin config the exports read.
        /// </summary>
        private void bbiConfigureEmails_ItemClick(object sender, ItemClickEventArgs e)
        {
            CustomEmail customEmail = new CustomEmail(configFile, null);
            customEmail.Setup(false, false);
        }

        /// <summary>
        /// Same as the Process item, except testing is true, so successful reports and error emails
        /// go to the fixed test address.
        /// </summary>
        private void bbiProcessTest_ItemClick(object sender, ItemClickEventArgs e)
        {
            FrmSelectReportToRun frmSelectReportToRun = new FrmSelectReportToRun(dtConfig);
            frmSelectReportToRun.ShowDialog();

            Thread process = new Thread(() => Run(frmSelectReportToRun.DtSelectedReports,true));
            process.Start();
        }

        private void fluentDesignFormControl1_Click(object sender, EventArgs e)
        {

        }
    }
}
