/*
 * Handles the main form's menu, timer and log-history events, and runs scheduled CSV imports from
 * a local folder. A manual import and each scheduled file are imported inside their own database
 * transaction, which is rolled back on any exception. The timer checks every schedule row each
 * tick and calls Run, which is guarded by blnRunning, so a call made while a run is still awaiting
 * returns at once. Run resets the shared load fields for each file and calls LoadFile(true). It
 * imports the file only when the log shows the success message, then moves the file to the
 * processed or error folder. A file that cannot be moved is added to the config's ignore list,
 * which later runs use to skip it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using RenmeRix;
using Pastel.Evolution;
using System.Windows.Forms;
using System.Diagnostics;

namespace Document_Import
{
    public partial class frmMain : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// The scheduled path calls ImportDocuments with true and the schedule's flags, while the
        /// manual path passes false for all three. Any exception rolls back the pending transaction
        /// and is written to the log in red.
        /// </summary>
        private void bbiImportDocuments(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            blnChangingBranchContextShown = false;
            try
            {
                DatabaseContext.BeginTran();
                ImportDocuments(false, false, false);
                DatabaseContext.CommitTran();
            }
            catch (Exception ex)
            {
                // The rollback happens only if a transaction is still pending.
                if (DatabaseContext.IsTransactionPending) DatabaseContext.RollbackTran();
                this.Log(ex.Message, Color.Red);
            }
        }

        private void barButtonItem10_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            Application.Exit();
        }

        private void barButtonItem9_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            Registration.Register("DI", "");
        }

        private void barButtonItem11_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The product version is passed for both version arguments, and the days left come
            // from the registration for "DI".
            var frm = new frmAbout("Document Import", Application.ProductVersion, Application.ProductVersion, Registration.DaysLeft("DI", "", true));
            frm.ShowDialog();
        }

        /// <summary>
        /// Resets the defaults, progress bar, error count, grid and log, then reloads the current
        /// file with LoadFile(false), whereas a scheduled run passes true.
        /// </summary>
        private async void bbiReloadFile_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            LoadEvoDefaults();
            Loaded = false; // serial numbers are collected afresh, as on Open File

            progressBar1.Minimum = 0;
            progressBar1.Value = 0;
            ErrorCount = 0;
            gridControl1.DataSource = null;
            Invoke(new Action(() =>
            {
                txtLog.Clear();
            }));
            
            await LoadFile(false);
        }

        /// <summary>
        /// Keeps the log scrolled to its end on every change. Any exception from Invoke or the
        /// scroll is swallowed, so writing to the log never fails because of scrolling.
        /// </summary>
        private void txtLog_TextChanged(object sender, EventArgs e)
        {
            try
            {
                this.Invoke(new Action(() =>
                {
                    RenmeRix.Log.ScrollToBottom(txtLog);
                }));
            }
            catch
            {
            }
        }

        private void bbiFileSpecification_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            var frm = new frmLayout(-1);
            frm.ShowDialog();
        }

        /// <summary>
        /// The timer is stopped and the clock hidden while the schedule dialog is open, so no
        /// scheduled run starts during editing. LoadSchedulingAndStartIfRequired is called
        /// afterwards because nothing else here restarts the timer.
        /// </summary>
        private void bbiScheduleImports_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            timer1.Stop();
            txtTime.Visible = false;
            var frm = new frmSchedule(config);
            frm.ShowDialog();

            LoadSchedulingAndStartIfRequired();
        }

        /// <summary>
        /// Runs every schedule row at once, ignoring its time window. A row reached while an
        /// earlier Run is still awaiting is skipped by the blnRunning guard.
        /// </summary>
        private void bbiBeginScheduledRun_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            foreach (DataRow dr in dtSchedules.Rows)
            {
                string strTask = dr["Task"].ToString();
                string strProcess = dr["Process"].ToString();
                string strConfirmMaximumQuantities = dr["ConfirmMaximumQuantities"].ToString();
                Run(strTask, strProcess, strConfirmMaximumQuantities);
            }
        }

        /// <summary>
        /// Only the task "Import - CSV (Default)" imports anything. For any other task name, Run
        /// only shows and hides the group, hides the grid and clears the log.
        /// </summary>
        private async void Run(string Task, string Process, string ConfirmMaximumQuantities)
        {
            // The check and the set of blnRunning happen before the first await on the UI thread,
            // so two runs never overlap.
            if (blnRunning)
                return;

            blnRunning = true;
            grpScheduledImport.Visible = true;

            if (Task == "Import - CSV (Default)")
            {
                // Only the top level of strLocalRoot is scanned, and files on the ignore list are
                // skipped by name.
                var di = new DirectoryInfo(strLocalRoot);
                string strHasHeader = config.ReadValue("Open File", "Has Header");

                var fiList = new List<FileInfo>();
                try
                {
                    foreach (var fi in di.GetFiles("*.csv", SearchOption.TopDirectoryOnly))
                    {
                        if (!config.GetFileIgnoreList.Contains(fi.Name)) fiList.Add(fi);
                    }
                }
                catch (Exception ex)
                {
                    // A missing or unreachable folder leaves nothing to import this run; the run
                    // still ends below, so the next one can start.
                    Log(ex.Message, Color.Red);
                }

                int intCnt = 0;
                foreach (var fi in fiList)
                {
                    try
                    {
                        intCnt++;
                        lblFileName.Text = "Importing File: " + fi.Name;
                        lblProgress.Text = $"Progress: {intCnt} / {fiList.Count}";
                        // Lets the labels repaint before the long load of this file begins.
                        Application.DoEvents();

                        ErrorCount = 0;
                        Invoke(new Action(() =>
                        {
                            txtLog.Clear();
                        }));

                        // These shared fields are reset for each file before LoadFile(true), so
                        // settings from the previous file are not carried into this one.
                        file = fi.FullName;
                        containsHeaderLine = strHasHeader == "true"; // per file: LoadFile sets it when it sees a header line
                        progressBar1.Minimum = 0; // as the menu handlers do: RunChecks leaves it at 1
                        Loaded = false;
                        intImportFileFormat = 0; // CSV
                        FromWarehouseCode = string.Empty;
                        await LoadFile(true);

                        // Success is detected only by this exact log text, so a change to
                        // LoadFile's message wording would stop every scheduled import.
                        if (txtLog.Text.Contains("No errors found while validating documents, you may now import them by clicking import documents"))
                        {
                            // bool.Parse throws on anything other than "True" or "False"
                            // (case-insensitive). The outer catch then logs the exception and moves
                            // the file to the error folder unimported.
                            var blnConfirmMaximumQuantities = bool.Parse(ConfirmMaximumQuantities);
                            var blnProcess = bool.Parse(Process);
                            // One transaction per file, as on the manual import: a failed file leaves
                            // nothing behind and goes to the error folder.
                            bool blnImported = false;
                            DatabaseContext.BeginTran();
                            try
                            {
                                ImportDocuments(true, blnConfirmMaximumQuantities, blnProcess);
                                DatabaseContext.CommitTran();
                                blnImported = true;
                            }
                            catch (Exception ex)
                            {
                                DatabaseContext.RollbackTran();
                                Log(ex.Message, Color.Red);
                            }

                            try
                            {
                                // A file is moved to the processed folder only after its commit. A
                                // rolled-back file goes to the error folder.
                                if (blnImported) RenmeRix.File.MoveToProcessedFolder(fi);
                                else RenmeRix.File.MoveToErrorFolder(fi);
                            }
                            catch (Exception)
                            {
                                // Adding the name to the ignore list keeps the next runs from
                                // retrying a file that is locked.
                                Log("We failed to move the file [" + fi.Name + "], most likely because it was in use, it will be ignored going forward...", Color.Red);
                                config.AddFileToIgnoreList(fi.Name);
                            }
                        }
                        else if (System.IO.File.Exists(fi.FullName)) // LoadFile has already moved a file with errors
                        {
                            try
                            {
                                RenmeRix.File.MoveToErrorFolder(fi);
                            }
                            catch (Exception)
                            {
                                Log("We failed to move the file [" + fi.Name + "], most likely because it was in use, it will be ignored going forward...", Color.Red);
                                config.AddFileToIgnoreList(fi.Name);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The file could not be read or checked: it is logged and moved to the
                        // error folder, so it is not picked up again on every run.
                        Log(ex.Message, Color.Red);
                        try
                        {
                            if (System.IO.File.Exists(fi.FullName)) RenmeRix.File.MoveToErrorFolder(fi);
                        }
                        catch (Exception)
                        {
                            Log("We failed to move the file [" + fi.Name + "], most likely because it was in use, it will be ignored going forward...", Color.Red);
                            config.AddFileToIgnoreList(fi.Name);
                        }
                    }
                }
            }

            // After the last file, the grid is hidden, the log is cleared and blnRunning is
            // released so the next scheduled run can start.
            gridControl1.Visible = false;

            Invoke(new Action(() =>
            {
                txtLog.Clear();
            }));
            grpScheduledImport.Visible = false;

            blnRunning = false;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            txtTime.Text = DateTime.Now.ToString("HH:mm:ss");
            // Each row is parsed inside its own try, so a bad row is skipped on this tick without
            // stopping the other rows.
            foreach (DataRow dr in dtSchedules.Rows)
            {
                try
                {
                    string strTask = dr["Task"].ToString();
                    string strProcess = dr["Process"].ToString();
                    string strStartTime = dr["StartTime"].ToString();
                    string strEndTime = dr["EndTime"].ToString();
                    int intInterval = int.Parse(dr["Interval"].ToString());
                    string strConfirmMaximumQuantities = dr["ConfirmMaximumQuantities"].ToString();

                    // The window includes both ends. If the start time is later than the end time,
                    // no time of day can satisfy both tests, so that row never runs.
                    if (DateTime.Now.TimeOfDay >= DateTime.Parse(strStartTime).TimeOfDay && DateTime.Now.TimeOfDay <= DateTime.Parse(strEndTime).TimeOfDay)
                    {
                        // This is the whole minutes elapsed since the start time, rounded. For
                        // example, start 08:00, now 08:30:00 and an interval of 15 give 30, and 30
                        // % 15 is 0, so the task runs. An interval of 0 throws, and the empty
                        // catch silently skips that schedule on this tick; the others still run.
                        int intTotalTimeDiff = int.Parse((DateTime.Now.TimeOfDay.TotalMinutes - DateTime.Parse(strStartTime).TimeOfDay.TotalMinutes).ToString("0"));
                        // Second == 0 limits the trigger to the first second of a matching minute.
                        if ((intTotalTimeDiff % intInterval) == 0 && DateTime.Now.Second == 0)
                            Run(strTask, strProcess, strConfirmMaximumQuantities);
                    }
                }
                catch
                {
                    // ignore
                }
            }
        }

        private void cmdRefreshLogHistory_Click(object sender, EventArgs e)
        {
            lstRunTimes.Items.Clear();

            var lstOrderLogNames = new List<string>();
            // Subfolders are searched too, and a name found in more than one folder is listed
            // once.
            foreach (var fi in diLogs.GetFiles("*.log", SearchOption.AllDirectories))
                if (!lstOrderLogNames.Contains(fi.Name))
                {
                    try
                    {
                        // A name is kept only if it parses as a long once dots, spaces and a
                        // lowercase "log" are removed. For example, "123 45.log" becomes "12345"
                        // and is kept, "run.log" becomes "run" and is dropped, and "5.LOG" keeps
                        // "LOG" and is dropped.
                        string strFileName = fi.Name.Replace(".", "").Replace(" ", "").Replace("log", "");
                        long.Parse(strFileName);
                        lstOrderLogNames.Add(fi.Name);
                    }
                    catch
                    {
                    }
                }

            // The names are sorted as strings, not as numbers.
            lstOrderLogNames.Sort();
            // Walks back from the last name and adds at most 63 entries. With 100 names, i runs
            // from 99 down to 37, which is 63 items in descending order.
            for (int i = lstOrderLogNames.Count - 1; i >= (lstOrderLogNames.Count < 63 ? 0 : lstOrderLogNames.Count - 63); i--)
                lstRunTimes.Items.Add(lstOrderLogNames[i]);
        }

        private void lstRunTimes_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                string strLogName = ((ListBox)sender).Text;
                // The log path is built from diLogs and the selected name and opened with the
                // shell's default program for that file type. Any failure is shown in a message
                // box.
                Process.Start(new ProcessStartInfo($"{diLogs}\\{strLogName}") { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void lstRunTimes_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void txtTime_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Releases the designer's components when disposing, then lets the base form dispose
        /// itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
