/*
 * Edits the scheduled-report list and the admin settings for the report runner. Load reads
 * config_admin.ini through a ConfigFile and reads config.ini into dtReports. It then adds any
 * missing columns, sorts by report name and binds the list box, and selecting an entry copies its
 * row into the editors. Add inserts a row built from the editors, Remove deletes the row named in
 * the report-name box, and Save copies the editors into the matching row, checks each export time
 * and writes both files. The report name is the key for every lookup, and dtReports is swapped for
 * a new instance on each sort, so the list box is rebound afterwards.
 */
using DevExpress.XtraEditors;
using FluentFTP;
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RenmeRix;

namespace BI_Report_Management
{
    /// <summary>
    /// Settings form. The report list is kept in a pipe-delimited config.ini with a header row, and
    /// the error-alert, run-limit and Excel settings are kept in config_admin.ini. Both files sit
    /// in the application folder.
    /// </summary>
    public class FrmConfiguration : Form
    {
        /// <summary>
        /// Handle on config_admin.ini, created in Load and reused by Save. It stays null until the
        /// Load event has run.
        /// </summary>
        private RenmeRix.ConfigFile config;
        /// <summary>
        /// Every value in this table is a string, and flags are stored as "1" or "0". SortReports
        /// replaces the instance, so code must read this field again after each sort rather than
        /// keep an older reference.
        /// </summary>
        private DataTable dtReports;
        private Label label1;
        private TextBox txtAdminEmailAddresses;
        private Label label2;
        private Label label3;
        private TextBox txtReportName;
        private TextBox txtBICommand;
        private Label label4;
        private TextBox txtExportFolderName;
        private Label label5;
        private TextBox txtExportFileName;
        private Label label6;
        private TextBox txtEmailReportTo;
        private Label label7;
        private TextBox txtEmailSubject;
        private Label label8;
        private Label label9;
        private Label label10;
        private Label label11;
        private TextBox txtExportTime;
        private Label label12;
        /// <summary>
        /// Its Text is stored unchanged in the "Day of Week" column and is written back into Text
        /// on selection.
        /// </summary>
        private CheckedComboBoxEdit chkcmbDayOfWeek;
        /// <summary>
        /// Works like the day-of-week box. Its items include "LastDayOfMonth" beside 1 to 31, and
        /// the chosen text goes into "Day of Month".
        /// </summary>
        private CheckedComboBoxEdit chkcmbDayOfMonth;
        private CheckBox chkCompressGz;
        private ListBox lstReports;
        private SimpleButton btnAddReport;
        private SimpleButton btnRemoveReport;
        private TextBox txtFTPFolder;
        private Label label13;
        private TextBox txtFTPPassword;
        private Label label14;
        private TextBox txtFTPUser;
        private Label label15;
        private TextBox txtFTPServer;
        private Label label16;
        private TextBox txtFTPFileName;
        private Label label17;
        private GroupBox grpFTP;
        private CheckBox chkUploadReportToFTP;
        private TextBox txtEmailBody;
        private CheckBox chkEmailReport;
        private GroupBox grpEmail;
        private Button btnSave;
        /// <summary>
        /// These names are the table's column keys. CheckMissingColumns adds any of them that the
        /// loaded file lacks, so the table and the saved file always carry every column here.
        /// </summary>
        private string[] columnNames = new string[] { "Report Name", "BIC Execution command", "Export Folder Name", "Export File Name", "Email Addresses", "Export Time (HH:mm)", "Email Subject", "Email Body", "Day of Week", "Day of Month", "Zip", "Email Report", "Upload To FTP", "FTP Server IP", "FTP Server Port", "FTP Username", "FTP Password", "FTP Folder", "FTP Filename", "AddWorkingDays", "Days", "Region" };
        private GroupBox groupBox3;
        private SimpleButton btnNewReport;
        private Label label18;
        private TextBox txtFTPPort;
        private SimpleButton btnTestFTP;
        private CheckBox chkCloseExcel;
        private DateTimePicker dtpCloseExcelTime;
        private NumericUpDown nudWorkingDays;
        private ComboBox cmbRegion;
        private CheckBox chkAddWorkingDays;
        private Label label19;
        private Label label20;
        private NumericUpDown nudDurationAllowedToRunInMins;
        private CheckBox chkCloseAllExcelProcessesAfterReportRun;
        /// <summary>
        /// Holds components that need disposing. Dispose releases it only when it is not null.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// InitializeComponent attaches the Load handler, so config and dtReports are set only once
        /// the form loads.
        /// </summary>
        public FrmConfiguration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A column added here is a string column and is null in existing rows. The one exception
        /// is "Email Report", which is filled with "1" so rows read from a file without it keep
        /// being emailed.
        /// </summary>
        private void CheckMissingColumns()
        {
            // Missing columns are appended in the order of columnNames. Columns read from the file
            // keep their file order, and DataTable2CSV writes whatever order results.
            foreach (string s in columnNames)
            {
                if (!dtReports.Columns.Contains(s))
                {
                    dtReports.Columns.Add(s, typeof(string));
                    if (s == "Email Report")
                    {
                        foreach (DataRow r in dtReports.Rows)
                        {
                            r[s] = "1";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This replaces dtReports with a new sorted copy. Any DataRow taken before the call
        /// belongs to the old table, and the list box must be bound again to the new instance.
        /// </summary>
        private void SortReports()
        {
            // Sorting the old table's DefaultView and copying it orders the new table's rows. Name
            // comparison is case-insensitive, so "b", "A", "c" become "A", "b", "c".
            DataView DV = dtReports.DefaultView;
            DV.Sort = "Report Name ASC";
            dtReports = DV.ToTable();
        }

        private void frmConfiguration_Load(object sender, EventArgs e)
        {
            // Relative to the executable's folder, so the same file is used whatever the working
            // directory is.
            config = new RenmeRix.ConfigFile(Application.StartupPath + "\\config_admin.ini");

            // An empty value here means no error emails are sent, as the label under the box
            // states.
            txtAdminEmailAddresses.Text = config.ReadValue("Email", "Errors");
            // if value not found then set it to a default key value, else read what we have
            if (config.ReadValue<decimal>("Email", "MinutesAllowedToRun") == 0)
            {
                config.WriteValue("Email", "MinutesAllowedToRun", "60");
            }
            // A stored 0 reads the same as a missing key, so a limit of 0 minutes is replaced with
            // 60 on the next load.
            nudDurationAllowedToRunInMins.Value = config.ReadValue<decimal>("Email", "MinutesAllowedToRun");

            try
            {
                // If the file is missing, the table has no columns at all. CheckMissingColumns
                // below adds them.
                dtReports = File.ReadCSVAsDataTable(Application.StartupPath + "\\" + "config.ini", "|", useHeaderAsColumnNames: true);
            }
            catch (System.IO.FileNotFoundException)
            {
                // There isn't an error as a missing config.ini just means there are no scheduled reports so create an empty datatable
                dtReports = new DataTable();
            }

            // read current value then fire the event to enable/disable the control
            chkCloseExcel.Checked = config.ReadValue<bool>("Excel", "Close");
            // CheckedChanged fires only when the value changes. A stored false would otherwise
            // leave the time picker at its designer Enabled state.
            chkCloseExcel_CheckedChanged(sender, e);
            dtpCloseExcelTime.Text = config.ReadValue("Excel", "CloseTime");
            chkCloseAllExcelProcessesAfterReportRun.Checked = config.ReadValue<bool>("Excel", "Close After Report Run");

            // Columns must exist before sorting on "Report Name" and before binding DisplayMember
            // to it.
            CheckMissingColumns();
            // SortReports needs the "Report Name" column that CheckMissingColumns has just
            // ensured.
            SortReports();
            lstReports.DisplayMember = "Report Name";
            lstReports.ValueMember = "Report Name";
            // Binding selects the first row, and SelectedIndexChanged then fills the editors from
            // it. With an empty table the editors keep their designer values.
            lstReports.DataSource = dtReports;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Clear the listbox as it locks up when editing in place
            lstReports.DataSource = null;

            // Writes happen in sequence. If a later step throws, earlier writes stay: the Email
            // keys and the edited row are kept, but config.ini and the Excel keys are not written
            // on that pass.
            try
            {
                // Admin Email
                config.WriteValue("Email", "Errors", txtAdminEmailAddresses.Text);
                // The designer leaves this control's range at its default, so Value here is a
                // whole number from 0 to 100.
                config.WriteValue("Email", "MinutesAllowedToRun", nudDurationAllowedToRunInMins.Value.ToString());

                // Report Schedule
                DataRow dr = dtReports.Select("[Report Name] = '" + txtReportName.Text.Replace("'", "''") + "'").FirstOrDefault();
                // When no row has this name, the edited fields are dropped and only the other
                // settings are saved. A new report must go through Add first.
                if (dr != null)
                {
                    // This differs in case from the column "BIC Execution command". The DataRow
                    // indexer falls back to a case-insensitive match, so both refer to the same
                    // column.
                    dr["BIC Execution Command"] = txtBICommand.Text;
                    // Flags are stored as "1" or "0" so that lstReports_SelectedIndexChanged can
                    // restore them by comparing with "1".
                    dr["Zip"] = chkCompressGz.Checked ? "1" : "0";
                    dr["Export Folder Name"] = txtExportFolderName.Text;
                    dr["Export File Name"] = txtExportFileName.Text;
                    dr["Email Addresses"] = txtEmailReportTo.Text;
                    dr["Email Subject"] = txtEmailSubject.Text;
                    dr["Email Body"] = txtEmailBody.Text;
                    dr["Day of Week"] = chkcmbDayOfWeek.Text;
                    dr["Day of Month"] = chkcmbDayOfMonth.Text;
                    dr["Export Time (HH:mm)"] = txtExportTime.Text;
                    dr["Email Report"] = chkEmailReport.Checked ? "1" : "0";
                    dr["Upload To FTP"] = chkUploadReportToFTP.Checked ? "1" : "0";
                    dr["FTP Server IP"] = txtFTPServer.Text;
                    dr["FTP Server Port"] = txtFTPPort.Text;
                    dr["FTP Username"] = txtFTPUser.Text;
                    dr["FTP Password"] = txtFTPPassword.Text;
                    dr["FTP Folder"] = txtFTPFolder.Text;
                    dr["FTP Filename"] = txtFTPFileName.Text;
                    dr["AddWorkingDays"] = chkAddWorkingDays.Checked ? "1" : "0";
                    // Stored as the decimal's text, for example "3". It is parsed back with
                    // decimal.Parse on selection.
                    dr["Days"] = nudWorkingDays.Value.ToString();
                    dr["Region"] = cmbRegion.Text;
                }

                // clean up before saving
                // BIC Command field may contain quotes from user entered data
                foreach (DataRow r in dtReports.Rows)
                {
                    // This cleanup runs over every row on each save, including rows loaded from
                    // the file that were never edited here.
                    r["BIC Execution Command"] = r["BIC Execution Command"].ToString().Replace("\"", "");

                    // check for valid 24hr format
                    if (ThymeDate.IsValidHHmmFormat(r.Field<string>("Export Time (HH:mm)")))
                    { }
                    else
                        throw new Exception(@"Please use valid HH:mm format in the field ""Export Time (HH:mm)""");
                }

                // Save to CSV
                File.DataTable2CSV(
                    dtReports
                    , System.AppDomain.CurrentDomain.BaseDirectory + "config.ini"
                    , "|"
                    , true
                    , exportHeader: true
                    , append: false
                );

                // Excel Control
                config.WriteValue("Excel", "Close", chkCloseExcel.Checked.ToString());
                // Stores the picker's displayed text in the HH:mm:ss custom format, which Load
                // assigns back to Text.
                config.WriteValue("Excel", "CloseTime", dtpCloseExcelTime.Text);
                config.WriteValue("Excel", "Close After Report Run", chkCloseAllExcelProcessesAfterReportRun.Checked.ToString());

                // Reached only if every step above succeeded, including the time check on every
                // row.
                MessageBox.Show("Settings updated.", Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception ex)
            {
                // Shows the first failure, such as the HH:mm check on the first row that fails it.
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Reconnect control to data
            lstReports.DisplayMember = "Report Name";
            lstReports.ValueMember = "Report Name";
            // Sort before binding, so the list shows the table that will be saved next.
            SortReports();
            // Runs whether or not the save succeeded, so the list comes back even after an error.
            lstReports.DataSource = dtReports;
        }

        private void lstReports_SelectedIndexChanged(object sender, EventArgs e)
        {
            // DataSource is null while Save runs, and selection changes raised by unbinding are
            // ignored here.
            if (lstReports.DataSource == null) return;

            // With no selection the text is empty. That usually matches no row and clears the
            // editors.
            string item = lstReports.GetItemText(lstReports.SelectedItem);
            // The item text is the report name. Lookup by name relies on the uniqueness check in
            // btnAddReport_Click.
            DataRow dr = dtReports.Select("[Report Name] = '" + item.Replace("'", "''") + "'").FirstOrDefault();

            // A selection that no longer matches a row leaves a blank form instead of the previous
            // report's values.
            if (dr == null)
            {
                ClearAll();
                return;
            }

            // Null cells give "" through ToString, so columns added by CheckMissingColumns display
            // as empty.
            txtReportName.Text = dr["Report Name"].ToString();
            txtBICommand.Text = dr["BIC Execution Command"].ToString();
            chkCompressGz.Checked = dr["Zip"].ToString() == "1";
            txtExportFolderName.Text = dr["Export Folder Name"].ToString();
            txtExportFileName.Text = dr["Export File Name"].ToString();
            txtEmailReportTo.Text = dr["Email Addresses"].ToString();
            txtEmailSubject.Text = dr["Email Subject"].ToString();
            txtEmailBody.Text = dr["Email Body"].ToString();
            chkcmbDayOfWeek.Text = dr["Day of Week"].ToString();
            chkcmbDayOfMonth.Text = dr["Day of Month"].ToString();
            txtExportTime.Text = dr["Export Time (HH:mm)"].ToString();
            chkEmailReport.Checked = dr["Email Report"].ToString() == "1";
            chkUploadReportToFTP.Checked = dr["Upload To FTP"].ToString() == "1";
            txtFTPServer.Text = dr["FTP Server IP"].ToString();
            txtFTPPort.Text = dr["FTP Server Port"].ToString();
            txtFTPUser.Text = dr["FTP Username"].ToString();
            txtFTPPassword.Text = dr["FTP Password"].ToString();
            txtFTPFolder.Text = dr["FTP Folder"].ToString();
            txtFTPFileName.Text = dr["FTP Filename"].ToString();
            chkAddWorkingDays.Checked = dr["AddWorkingDays"].ToString() == "1";
            // A blank Days value, as in rows created by Add, is treated as 0. Setting Value
            // outside the control's Minimum to Maximum range throws.
            nudWorkingDays.Value = decimal.Parse(dr["Days"].ToString() == "" ? "0" : dr["Days"].ToString());
            // Text accepts any stored string, including a region that is not one of the list
            // items.
            cmbRegion.Text = dr["Region"].ToString();
        }

        /// <summary>
        /// Adds to the in-memory table only. config.ini changes when Save runs.
        /// </summary>
        private void btnAddReport_Click(object sender, EventArgs e)
        {
            // DataTable comparisons are case-insensitive by default, so "Sales" and "sales" count
            // as the same report.
            int count = dtReports.Select("[Report Name] = '" + txtReportName.Text.Replace("'", "''") + "'").Count();
            // An existing name is rejected, which keeps every Select by name to at most one row.
            if (count > 0)
            {
                MessageBox.Show("A report with that name has already been added.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                // AddWorkingDays, Days and Region are not set here and stay null. On selection
                // they show as unchecked, 0 and blank until the row is saved.
                DataRow dr = dtReports.NewRow();
                // The name is not checked for being empty. The designer limits the box to 56
                // characters.
                dr["Report Name"] = txtReportName.Text;
                dr["BIC Execution Command"] = txtBICommand.Text;
                dr["Zip"] = chkCompressGz.Checked ? "1" : "0";
                dr["Export Folder Name"] = txtExportFolderName.Text;
                dr["Export File Name"] = txtExportFileName.Text;
                dr["Email Addresses"] = txtEmailReportTo.Text;
                dr["Email Subject"] = txtEmailSubject.Text;
                dr["Email Body"] = txtEmailBody.Text;
                dr["Day of Week"] = chkcmbDayOfWeek.Text;
                dr["Day of Month"] = chkcmbDayOfMonth.Text;
                dr["Export Time (HH:mm)"] = txtExportTime.Text;
                dr["Email Report"] = chkEmailReport.Checked ? "1" : "0";
                dr["Upload To FTP"] = chkUploadReportToFTP.Checked ? "1" : "0";
                dr["FTP Server IP"] = txtFTPServer.Text;
                dr["FTP Server Port"] = txtFTPPort.Text;
                dr["FTP Username"] = txtFTPUser.Text;
                dr["FTP Password"] = txtFTPPassword.Text;
                dr["FTP Folder"] = txtFTPFolder.Text;
                dr["FTP Filename"] = txtFTPFileName.Text;
                // The row goes to the end, and the sort that follows moves it to its place by
                // name.
                dtReports.Rows.Add(dr);
                SortReports();
                // SortReports made a new table, so the list must be bound to it.
                lstReports.DataSource = dtReports;
            }
        }

        /// <summary>
        /// Removes in memory only, and the file keeps the row until Save. The editors keep showing
        /// the removed report's values.
        /// </summary>
        private void btnRemoveReport_Click(object sender, EventArgs e)
        {
            // Single quotes are doubled to escape them in the filter expression, so O'Brien is
            // matched with the filter [Report Name] = 'O''Brien'.
            DataRow dr = dtReports.Select("[Report Name] = '" + txtReportName.Text.Replace("'", "''") + "'").FirstOrDefault();
            if (dr != null)
                dtReports.Rows.Remove(dr);
        }

        /// <summary>
        /// The designer starts grpEmail disabled, and this handler runs only when the check state
        /// changes.
        /// </summary>
        private void chkEmailReport_CheckedChanged(object sender, EventArgs e)
        {
            grpEmail.Enabled = chkEmailReport.Checked;
        }

        /// <summary>
        /// Like the email group, grpFTP starts disabled and follows the check box only after a
        /// change.
        /// </summary>
        private void chkUploadReportToFTP_CheckedChanged(object sender, EventArgs e)
        {
            grpFTP.Enabled = chkUploadReportToFTP.Checked;
        }

        /// <summary>
        /// Used by New Report and when a selected name matches no row.
        /// </summary>
        private void ClearAll()
        {
            txtReportName.Text = "";
            txtBICommand.Text = "";
            chkCompressGz.Checked = false;
            txtExportFolderName.Text = "";
            txtExportFileName.Text = "";
            // New reports default to being emailed, which matches the "Email Report" backfill in
            // CheckMissingColumns.
            chkEmailReport.Checked = true;
            txtEmailReportTo.Text = "";
            txtEmailSubject.Text = "";
            txtEmailBody.Text = "";
            chkUploadReportToFTP.Checked = false;
            txtFTPServer.Text = "";
            txtFTPUser.Text = "";
            txtFTPPassword.Text = "";
            txtFTPFolder.Text = "";
            // Port 21 is the standard FTP control port. SFTP servers usually listen on 22 and need
            // this field changed.
            txtFTPPort.Text = "21";
            txtFTPFileName.Text = "";
            chkcmbDayOfWeek.Text = "";
            chkcmbDayOfMonth.Text = "";
            // "00:00" passes the HH:mm check on Save, so an untouched new report can be saved.
            txtExportTime.Text = "00:00";
            chkAddWorkingDays.Checked = false;
            // Zero is within the control's range, so this assignment cannot throw.
            nudWorkingDays.Value = 0;
            // Index 0 is "za", the first region item.
            cmbRegion.SelectedIndex = 0;
        }

        private void btnNewReport_Click(object sender, EventArgs e)
        {
            // Only clears the editors. Add Report must follow to create a row.
            ClearAll();
        }

        /// <summary>
        /// This tries FTP/FTPS first, then SFTP with the same host, port and credentials, and shows
        /// both errors only if both fail. It runs on the UI thread, so the form does not respond
        /// during the attempts. A non-numeric port makes both attempts fail on int.Parse.
        /// </summary>
        private void btnTestFTP_Click(object sender, EventArgs e)
        {
            // Disabled while testing, and it is enabled again after both paths because each
            // exception is caught.
            btnTestFTP.Enabled = false;

            // test FTP
            try
            {
                // FluentFTP's FtpClient covers both plain FTP and FTPS.
                using (FtpClient ftp = new FtpClient(txtFTPServer.Text, txtFTPUser.Text, txtFTPPassword.Text, int.Parse(txtFTPPort.Text)))
                {
                    // This timeout applies only to the FTP attempt. The SFTP client keeps its own
                    // default.
                    ftp.Config.ConnectTimeout = 5000; // milli-seconds
                    // Connect then Disconnect tests reachability and login only. No file is sent
                    // or listed.
                    ftp.Connect();
                    ftp.Disconnect();
                }
                // On success the SFTP attempt is skipped.
                MessageBox.Show("Connection Successful to FTP/FTPs", Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception eFTP)
            {

                // test sFTP
                try
                {
                    // The SSH.NET client takes the port before the credentials, unlike the FTP
                    // constructor above.
                    using (SftpClient sftp = new SftpClient(txtFTPServer.Text, int.Parse(txtFTPPort.Text), txtFTPUser.Text, txtFTPPassword.Text))
                    {
                        // Any exception here, including one from int.Parse, leads to the combined
                        // message below.
                        sftp.Connect();
                        sftp.Disconnect();
                    }
                    // Shown only when plain FTP or FTPS failed but SFTP worked.
                    MessageBox.Show("Connection Successful to sFTP", Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                catch (Exception esFTP)
                {
                    // Both messages are shown, so the user can see which protocol failed and how.
                    MessageBox.Show("FTP/FTPs error: " + eFTP.Message + Environment.NewLine + Environment.NewLine +
                        "sFTP error: " + esFTP.Message,
                        Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // Also reached when the combined error was shown, since that catch does not rethrow.
            btnTestFTP.Enabled = true;
        }

        private void chkCloseExcel_CheckedChanged(object sender, EventArgs e)
        {
            // Load calls this handler directly, so the picker also matches a stored false.
            dtpCloseExcelTime.Enabled = chkCloseExcel.Checked;
        }

        /// <summary>
        /// Changing the check state resets only the enabled state. Any day-of-week text already
        /// chosen is kept and saved.
        /// </summary>
        private void chkAddWorkingDays_CheckedChanged(object sender, EventArgs e)
        {
            // Working-day scheduling disables day-of-week only. Day-of-month stays editable.
            chkcmbDayOfWeek.Enabled = !chkAddWorkingDays.Checked;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is null unless the designer added components that need disposing.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Lets the Form dispose its controls and window handle.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmConfiguration));
            this.label1 = new System.Windows.Forms.Label();
            this.txtAdminEmailAddresses = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtReportName = new System.Windows.Forms.TextBox();
            this.txtBICommand = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtExportFolderName = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtExportFileName = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtEmailReportTo = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txtEmailSubject = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.txtExportTime = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.chkcmbDayOfWeek = new DevExpress.XtraEditors.CheckedComboBoxEdit();
            this.chkcmbDayOfMonth = new DevExpress.XtraEditors.CheckedComboBoxEdit();
            this.chkCompressGz = new System.Windows.Forms.CheckBox();
            this.lstReports = new System.Windows.Forms.ListBox();
            this.btnAddReport = new DevExpress.XtraEditors.SimpleButton();
            this.btnRemoveReport = new DevExpress.XtraEditors.SimpleButton();
            this.txtFTPFolder = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.txtFTPPassword = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.txtFTPUser = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.txtFTPServer = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.txtFTPFileName = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.grpFTP = new System.Windows.Forms.GroupBox();
            this.btnTestFTP = new DevExpress.XtraEditors.SimpleButton();
            this.txtFTPPort = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.chkUploadReportToFTP = new System.Windows.Forms.CheckBox();
            this.txtEmailBody = new System.Windows.Forms.TextBox();
            this.chkEmailReport = new System.Windows.Forms.CheckBox();
            this.grpEmail = new System.Windows.Forms.GroupBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.nudWorkingDays = new System.Windows.Forms.NumericUpDown();
            this.cmbRegion = new System.Windows.Forms.ComboBox();
            this.chkAddWorkingDays = new System.Windows.Forms.CheckBox();
            this.btnNewReport = new DevExpress.XtraEditors.SimpleButton();
            this.chkCloseExcel = new System.Windows.Forms.CheckBox();
            this.dtpCloseExcelTime = new System.Windows.Forms.DateTimePicker();
            this.label19 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.nudDurationAllowedToRunInMins = new System.Windows.Forms.NumericUpDown();
            this.chkCloseAllExcelProcessesAfterReportRun = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.chkcmbDayOfWeek.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkcmbDayOfMonth.Properties)).BeginInit();
            this.grpFTP.SuspendLayout();
            this.grpEmail.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudWorkingDays)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudDurationAllowedToRunInMins)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(118, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Error Email Address(es):";
            // 
            // txtAdminEmailAddresses
            // 
            this.txtAdminEmailAddresses.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtAdminEmailAddresses.Location = new System.Drawing.Point(144, 10);
            this.txtAdminEmailAddresses.Name = "txtAdminEmailAddresses";
            this.txtAdminEmailAddresses.Size = new System.Drawing.Size(1088, 20);
            this.txtAdminEmailAddresses.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ForeColor = System.Drawing.Color.Gray;
            this.label2.Location = new System.Drawing.Point(141, 33);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(392, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Error reports go to the above email addresses, if left blank then errors are not s" +
    "ent.";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(430, 73);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(70, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Report Name";
            // 
            // txtReportName
            // 
            this.txtReportName.Location = new System.Drawing.Point(543, 70);
            this.txtReportName.MaxLength = 56;
            this.txtReportName.Name = "txtReportName";
            this.txtReportName.Size = new System.Drawing.Size(346, 20);
            this.txtReportName.TabIndex = 6;
            // 
            // txtBICommand
            // 
            this.txtBICommand.Location = new System.Drawing.Point(543, 116);
            this.txtBICommand.Multiline = true;
            this.txtBICommand.Name = "txtBICommand";
            this.txtBICommand.Size = new System.Drawing.Size(680, 160);
            this.txtBICommand.TabIndex = 8;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(432, 119);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(74, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "BIC Command";
            // 
            // txtExportFolderName
            // 
            this.txtExportFolderName.Location = new System.Drawing.Point(543, 282);
            this.txtExportFolderName.Name = "txtExportFolderName";
            this.txtExportFolderName.Size = new System.Drawing.Size(680, 20);
            this.txtExportFolderName.TabIndex = 10;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(430, 285);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(100, 13);
            this.label5.TabIndex = 9;
            this.label5.Text = "Export Folder Name";
            // 
            // txtExportFileName
            // 
            this.txtExportFileName.Location = new System.Drawing.Point(543, 308);
            this.txtExportFileName.Name = "txtExportFileName";
            this.txtExportFileName.Size = new System.Drawing.Size(363, 20);
            this.txtExportFileName.TabIndex = 12;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(430, 311);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(90, 13);
            this.label6.TabIndex = 11;
            this.label6.Text = "Export File Name:";
            // 
            // txtEmailReportTo
            // 
            this.txtEmailReportTo.Location = new System.Drawing.Point(110, 23);
            this.txtEmailReportTo.Multiline = true;
            this.txtEmailReportTo.Name = "txtEmailReportTo";
            this.txtEmailReportTo.Size = new System.Drawing.Size(363, 46);
            this.txtEmailReportTo.TabIndex = 14;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(13, 26);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(86, 13);
            this.label7.TabIndex = 13;
            this.label7.Text = "Email Report To:";
            // 
            // txtEmailSubject
            // 
            this.txtEmailSubject.Location = new System.Drawing.Point(110, 75);
            this.txtEmailSubject.Name = "txtEmailSubject";
            this.txtEmailSubject.Size = new System.Drawing.Size(363, 20);
            this.txtEmailSubject.TabIndex = 16;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(13, 78);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(74, 13);
            this.label8.TabIndex = 15;
            this.label8.Text = "Email Subject:";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(13, 104);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(62, 13);
            this.label9.TabIndex = 17;
            this.label9.Text = "Email Body:";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(14, 21);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(73, 13);
            this.label10.TabIndex = 19;
            this.label10.Text = "Day of Week:";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(14, 47);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(74, 13);
            this.label11.TabIndex = 21;
            this.label11.Text = "Day of Month:";
            // 
            // txtExportTime
            // 
            this.txtExportTime.Location = new System.Drawing.Point(127, 70);
            this.txtExportTime.Name = "txtExportTime";
            this.txtExportTime.Size = new System.Drawing.Size(158, 20);
            this.txtExportTime.TabIndex = 24;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(14, 73);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(110, 13);
            this.label12.TabIndex = 23;
            this.label12.Text = "Export Time (HH:mm):";
            // 
            // chkcmbDayOfWeek
            // 
            this.chkcmbDayOfWeek.EditValue = "";
            this.chkcmbDayOfWeek.Location = new System.Drawing.Point(127, 18);
            this.chkcmbDayOfWeek.Name = "chkcmbDayOfWeek";
            this.chkcmbDayOfWeek.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.chkcmbDayOfWeek.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.CheckedListBoxItem[] {
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("Monday"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("Tuesday"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("Wednesday"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("Thursday"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("Friday"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("Saturday"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("Sunday")});
            this.chkcmbDayOfWeek.Size = new System.Drawing.Size(359, 20);
            this.chkcmbDayOfWeek.TabIndex = 25;
            // 
            // chkcmbDayOfMonth
            // 
            this.chkcmbDayOfMonth.EditValue = "";
            this.chkcmbDayOfMonth.Location = new System.Drawing.Point(127, 44);
            this.chkcmbDayOfMonth.Name = "chkcmbDayOfMonth";
            this.chkcmbDayOfMonth.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.chkcmbDayOfMonth.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.CheckedListBoxItem[] {
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("1"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("2"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("3"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("4"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("5"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("6"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("7"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("8"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("9"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("10"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("11"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("12"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("13"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("14"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("15"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("16"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("17"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("18"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("19"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("20"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("21"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("22"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("23"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("24"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("25"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("26"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("27"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("28"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("29"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("30"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("31"),
            new DevExpress.XtraEditors.Controls.CheckedListBoxItem("LastDayOfMonth")});
            this.chkcmbDayOfMonth.Size = new System.Drawing.Size(359, 20);
            this.chkcmbDayOfMonth.TabIndex = 26;
            // 
            // chkCompressGz
            // 
            this.chkCompressGz.AutoSize = true;
            this.chkCompressGz.Location = new System.Drawing.Point(758, 47);
            this.chkCompressGz.Name = "chkCompressGz";
            this.chkCompressGz.Size = new System.Drawing.Size(131, 17);
            this.chkCompressGz.TabIndex = 28;
            this.chkCompressGz.Text = "Compress Report (Zip)";
            this.chkCompressGz.UseVisualStyleBackColor = true;
            // 
            // lstReports
            // 
            this.lstReports.Font = new System.Drawing.Font("Lucida Console", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstReports.FormattingEnabled = true;
            this.lstReports.ItemHeight = 11;
            this.lstReports.Location = new System.Drawing.Point(12, 66);
            this.lstReports.Name = "lstReports";
            this.lstReports.Size = new System.Drawing.Size(414, 543);
            this.lstReports.TabIndex = 29;
            this.lstReports.SelectedIndexChanged += new System.EventHandler(this.lstReports_SelectedIndexChanged);
            // 
            // btnAddReport
            // 
            this.btnAddReport.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnAddReport.ImageOptions.Image")));
            this.btnAddReport.Location = new System.Drawing.Point(1002, 44);
            this.btnAddReport.Name = "btnAddReport";
            this.btnAddReport.Size = new System.Drawing.Size(108, 23);
            this.btnAddReport.TabIndex = 30;
            this.btnAddReport.Text = "Add Report";
            this.btnAddReport.Click += new System.EventHandler(this.btnAddReport_Click);
            // 
            // btnRemoveReport
            // 
            this.btnRemoveReport.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnRemoveReport.ImageOptions.Image")));
            this.btnRemoveReport.Location = new System.Drawing.Point(1116, 44);
            this.btnRemoveReport.Name = "btnRemoveReport";
            this.btnRemoveReport.Size = new System.Drawing.Size(108, 23);
            this.btnRemoveReport.TabIndex = 31;
            this.btnRemoveReport.Text = "Remove Report";
            this.btnRemoveReport.Click += new System.EventHandler(this.btnRemoveReport_Click);
            // 
            // txtFTPFolder
            // 
            this.txtFTPFolder.Location = new System.Drawing.Point(98, 101);
            this.txtFTPFolder.Name = "txtFTPFolder";
            this.txtFTPFolder.Size = new System.Drawing.Size(200, 20);
            this.txtFTPFolder.TabIndex = 39;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(16, 104);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(36, 13);
            this.label13.TabIndex = 38;
            this.label13.Text = "Folder";
            // 
            // txtFTPPassword
            // 
            this.txtFTPPassword.Location = new System.Drawing.Point(98, 75);
            this.txtFTPPassword.Name = "txtFTPPassword";
            this.txtFTPPassword.PasswordChar = '*';
            this.txtFTPPassword.Size = new System.Drawing.Size(126, 20);
            this.txtFTPPassword.TabIndex = 37;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(16, 78);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(56, 13);
            this.label14.TabIndex = 36;
            this.label14.Text = "Password:";
            // 
            // txtFTPUser
            // 
            this.txtFTPUser.Location = new System.Drawing.Point(98, 49);
            this.txtFTPUser.Name = "txtFTPUser";
            this.txtFTPUser.Size = new System.Drawing.Size(200, 20);
            this.txtFTPUser.TabIndex = 35;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(16, 52);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(58, 13);
            this.label15.TabIndex = 34;
            this.label15.Text = "Username:";
            // 
            // txtFTPServer
            // 
            this.txtFTPServer.Location = new System.Drawing.Point(98, 23);
            this.txtFTPServer.Name = "txtFTPServer";
            this.txtFTPServer.Size = new System.Drawing.Size(126, 20);
            this.txtFTPServer.TabIndex = 33;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(16, 26);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(77, 13);
            this.label16.TabIndex = 32;
            this.label16.Text = "FTP Server IP:";
            // 
            // txtFTPFileName
            // 
            this.txtFTPFileName.Location = new System.Drawing.Point(98, 127);
            this.txtFTPFileName.Name = "txtFTPFileName";
            this.txtFTPFileName.Size = new System.Drawing.Size(200, 20);
            this.txtFTPFileName.TabIndex = 41;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(16, 130);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(49, 13);
            this.label17.TabIndex = 40;
            this.label17.Text = "Filename";
            // 
            // grpFTP
            // 
            this.grpFTP.Controls.Add(this.btnTestFTP);
            this.grpFTP.Controls.Add(this.txtFTPPort);
            this.grpFTP.Controls.Add(this.label18);
            this.grpFTP.Controls.Add(this.txtFTPServer);
            this.grpFTP.Controls.Add(this.txtFTPFileName);
            this.grpFTP.Controls.Add(this.label16);
            this.grpFTP.Controls.Add(this.label17);
            this.grpFTP.Controls.Add(this.label15);
            this.grpFTP.Controls.Add(this.txtFTPFolder);
            this.grpFTP.Controls.Add(this.txtFTPUser);
            this.grpFTP.Controls.Add(this.label13);
            this.grpFTP.Controls.Add(this.label14);
            this.grpFTP.Controls.Add(this.txtFTPPassword);
            this.grpFTP.Enabled = false;
            this.grpFTP.Location = new System.Drawing.Point(925, 351);
            this.grpFTP.Name = "grpFTP";
            this.grpFTP.Size = new System.Drawing.Size(314, 159);
            this.grpFTP.TabIndex = 42;
            this.grpFTP.TabStop = false;
            // 
            // btnTestFTP
            // 
            this.btnTestFTP.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnTestFTP.ImageOptions.Image")));
            this.btnTestFTP.Location = new System.Drawing.Point(230, 74);
            this.btnTestFTP.Name = "btnTestFTP";
            this.btnTestFTP.Size = new System.Drawing.Size(68, 23);
            this.btnTestFTP.TabIndex = 49;
            this.btnTestFTP.Text = "Test";
            this.btnTestFTP.Click += new System.EventHandler(this.btnTestFTP_Click);
            // 
            // txtFTPPort
            // 
            this.txtFTPPort.Location = new System.Drawing.Point(254, 23);
            this.txtFTPPort.Name = "txtFTPPort";
            this.txtFTPPort.Size = new System.Drawing.Size(44, 20);
            this.txtFTPPort.TabIndex = 43;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(225, 26);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(29, 13);
            this.label18.TabIndex = 42;
            this.label18.Text = "Port:";
            // 
            // chkUploadReportToFTP
            // 
            this.chkUploadReportToFTP.AutoSize = true;
            this.chkUploadReportToFTP.Location = new System.Drawing.Point(944, 334);
            this.chkUploadReportToFTP.Name = "chkUploadReportToFTP";
            this.chkUploadReportToFTP.Size = new System.Drawing.Size(202, 17);
            this.chkUploadReportToFTP.TabIndex = 43;
            this.chkUploadReportToFTP.Text = "Upload Report to FTP / FTPs / sFTP";
            this.chkUploadReportToFTP.UseVisualStyleBackColor = true;
            this.chkUploadReportToFTP.CheckedChanged += new System.EventHandler(this.chkUploadReportToFTP_CheckedChanged);
            // 
            // txtEmailBody
            // 
            this.txtEmailBody.Location = new System.Drawing.Point(110, 101);
            this.txtEmailBody.Multiline = true;
            this.txtEmailBody.Name = "txtEmailBody";
            this.txtEmailBody.Size = new System.Drawing.Size(363, 46);
            this.txtEmailBody.TabIndex = 44;
            // 
            // chkEmailReport
            // 
            this.chkEmailReport.AutoSize = true;
            this.chkEmailReport.Location = new System.Drawing.Point(543, 334);
            this.chkEmailReport.Name = "chkEmailReport";
            this.chkEmailReport.Size = new System.Drawing.Size(86, 17);
            this.chkEmailReport.TabIndex = 45;
            this.chkEmailReport.Text = "Email Report";
            this.chkEmailReport.UseVisualStyleBackColor = true;
            this.chkEmailReport.CheckedChanged += new System.EventHandler(this.chkEmailReport_CheckedChanged);
            // 
            // grpEmail
            // 
            this.grpEmail.Controls.Add(this.txtEmailReportTo);
            this.grpEmail.Controls.Add(this.label7);
            this.grpEmail.Controls.Add(this.txtEmailBody);
            this.grpEmail.Controls.Add(this.label8);
            this.grpEmail.Controls.Add(this.txtEmailSubject);
            this.grpEmail.Controls.Add(this.label9);
            this.grpEmail.Enabled = false;
            this.grpEmail.Location = new System.Drawing.Point(433, 351);
            this.grpEmail.Name = "grpEmail";
            this.grpEmail.Size = new System.Drawing.Size(486, 159);
            this.grpEmail.TabIndex = 46;
            this.grpEmail.TabStop = false;
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.BackColor = System.Drawing.Color.White;
            this.btnSave.Location = new System.Drawing.Point(1131, 630);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(108, 23);
            this.btnSave.TabIndex = 1;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = false;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.nudWorkingDays);
            this.groupBox3.Controls.Add(this.cmbRegion);
            this.groupBox3.Controls.Add(this.chkAddWorkingDays);
            this.groupBox3.Controls.Add(this.chkcmbDayOfWeek);
            this.groupBox3.Controls.Add(this.label10);
            this.groupBox3.Controls.Add(this.label11);
            this.groupBox3.Controls.Add(this.label12);
            this.groupBox3.Controls.Add(this.txtExportTime);
            this.groupBox3.Controls.Add(this.chkcmbDayOfMonth);
            this.groupBox3.Location = new System.Drawing.Point(433, 516);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(806, 100);
            this.groupBox3.TabIndex = 47;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Scheduling";
            // 
            // nudWorkingDays
            // 
            this.nudWorkingDays.Location = new System.Drawing.Point(613, 44);
            this.nudWorkingDays.Name = "nudWorkingDays";
            this.nudWorkingDays.Size = new System.Drawing.Size(63, 20);
            this.nudWorkingDays.TabIndex = 30;
            // 
            // cmbRegion
            // 
            this.cmbRegion.FormattingEnabled = true;
            this.cmbRegion.Items.AddRange(new object[] {
            "za",
            "nz"});
            this.cmbRegion.Location = new System.Drawing.Point(682, 44);
            this.cmbRegion.Name = "cmbRegion";
            this.cmbRegion.Size = new System.Drawing.Size(79, 21);
            this.cmbRegion.TabIndex = 29;
            // 
            // chkAddWorkingDays
            // 
            this.chkAddWorkingDays.AutoSize = true;
            this.chkAddWorkingDays.Location = new System.Drawing.Point(492, 46);
            this.chkAddWorkingDays.Name = "chkAddWorkingDays";
            this.chkAddWorkingDays.Size = new System.Drawing.Size(115, 17);
            this.chkAddWorkingDays.TabIndex = 27;
            this.chkAddWorkingDays.Text = "Add Working Days";
            this.chkAddWorkingDays.UseVisualStyleBackColor = true;
            this.chkAddWorkingDays.CheckedChanged += new System.EventHandler(this.chkAddWorkingDays_CheckedChanged);
            // 
            // btnNewReport
            // 
            this.btnNewReport.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnNewReport.ImageOptions.Image")));
            this.btnNewReport.Location = new System.Drawing.Point(888, 44);
            this.btnNewReport.Name = "btnNewReport";
            this.btnNewReport.Size = new System.Drawing.Size(108, 23);
            this.btnNewReport.TabIndex = 48;
            this.btnNewReport.Text = "New Report";
            this.btnNewReport.Click += new System.EventHandler(this.btnNewReport_Click);
            // 
            // chkCloseExcel
            // 
            this.chkCloseExcel.AutoSize = true;
            this.chkCloseExcel.Location = new System.Drawing.Point(16, 633);
            this.chkCloseExcel.Name = "chkCloseExcel";
            this.chkCloseExcel.Size = new System.Drawing.Size(210, 17);
            this.chkCloseExcel.TabIndex = 49;
            this.chkCloseExcel.Text = "Close Excel Processes daily at this time";
            this.chkCloseExcel.UseVisualStyleBackColor = true;
            this.chkCloseExcel.CheckedChanged += new System.EventHandler(this.chkCloseExcel_CheckedChanged);
            // 
            // dtpCloseExcelTime
            // 
            this.dtpCloseExcelTime.CustomFormat = "HH:mm:ss";
            this.dtpCloseExcelTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpCloseExcelTime.Location = new System.Drawing.Point(232, 631);
            this.dtpCloseExcelTime.Name = "dtpCloseExcelTime";
            this.dtpCloseExcelTime.ShowUpDown = true;
            this.dtpCloseExcelTime.Size = new System.Drawing.Size(79, 20);
            this.dtpCloseExcelTime.TabIndex = 50;
            this.dtpCloseExcelTime.Value = new System.DateTime(2021, 4, 12, 11, 30, 0, 0);
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(429, 631);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(92, 13);
            this.label19.TabIndex = 51;
            this.label19.Text = "Allow each report ";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(593, 631);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(73, 13);
            this.label20.TabIndex = 52;
            this.label20.Text = "minutes to run";
            // 
            // nudDurationAllowedToRunInMins
            // 
            this.nudDurationAllowedToRunInMins.Location = new System.Drawing.Point(523, 627);
            this.nudDurationAllowedToRunInMins.Name = "nudDurationAllowedToRunInMins";
            this.nudDurationAllowedToRunInMins.Size = new System.Drawing.Size(62, 20);
            this.nudDurationAllowedToRunInMins.TabIndex = 53;
            // 
            // chkCloseAllExcelProcessesAfterReportRun
            // 
            this.chkCloseAllExcelProcessesAfterReportRun.AutoSize = true;
            this.chkCloseAllExcelProcessesAfterReportRun.Location = new System.Drawing.Point(687, 633);
            this.chkCloseAllExcelProcessesAfterReportRun.Name = "chkCloseAllExcelProcessesAfterReportRun";
            this.chkCloseAllExcelProcessesAfterReportRun.Size = new System.Drawing.Size(219, 17);
            this.chkCloseAllExcelProcessesAfterReportRun.TabIndex = 54;
            this.chkCloseAllExcelProcessesAfterReportRun.Text = "Close All Excel Processes after report run";
            this.chkCloseAllExcelProcessesAfterReportRun.UseVisualStyleBackColor = true;
            // 
            // FrmConfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1260, 668);
            this.Controls.Add(this.chkCloseAllExcelProcessesAfterReportRun);
            this.Controls.Add(this.lstReports);
            this.Controls.Add(this.nudDurationAllowedToRunInMins);
            this.Controls.Add(this.label20);
            this.Controls.Add(this.label19);
            this.Controls.Add(this.dtpCloseExcelTime);
            this.Controls.Add(this.chkCloseExcel);
            this.Controls.Add(this.btnNewReport);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.grpEmail);
            this.Controls.Add(this.chkEmailReport);
            this.Controls.Add(this.chkUploadReportToFTP);
            this.Controls.Add(this.grpFTP);
            this.Controls.Add(this.btnRemoveReport);
            this.Controls.Add(this.btnAddReport);
            this.Controls.Add(this.chkCompressGz);
            this.Controls.Add(this.txtExportFileName);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtExportFolderName);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtBICommand);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtReportName);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtAdminEmailAddresses);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnSave);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmConfiguration";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Configuration";
            this.Load += new System.EventHandler(this.frmConfiguration_Load);
            ((System.ComponentModel.ISupportInitialize)(this.chkcmbDayOfWeek.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkcmbDayOfMonth.Properties)).EndInit();
            this.grpFTP.ResumeLayout(false);
            this.grpFTP.PerformLayout();
            this.grpEmail.ResumeLayout(false);
            this.grpEmail.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudWorkingDays)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudDurationAllowedToRunInMins)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
