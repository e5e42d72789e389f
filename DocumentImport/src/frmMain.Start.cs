/*
 * Starts the import form. On load it wires the grid and list events, creates the Logs folder,
 * reads Settings.ini and checks registration. It then connects to the common and company
 * databases, offering the locate dialog once if either fails, and fills the status strip. Each
 * per-cell check gets the grid's RowCellStyle arguments, reads other cells of the same row by
 * field name through Cell, and on failure calls ErrorFunction. ErrorFunction counts the error,
 * marks dtColors, records the document number and logs the line. Log moves itself to the UI thread
 * and copies each line to the run's open log file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using Pastel.Evolution;
using RenmeRix;

namespace Document_Import
{
    // Start-up, state and the helpers that the other frmMain pieces call; the designer's fields are at the end.
    public partial class frmMain
    {
        internal string file, FromWarehouseCode;
        internal bool containsHeaderLine;
        internal int intImportFileFormat;

        ConfigFile config;
        DirectoryInfo diLogs;
        StreamWriter fiLogFile;
        /// <summary>
        /// Registered comes from the registration check at load; PostRepsPerLine and
        /// PostProjectsPerLine are filled by LoadEvoDefaults.
        /// </summary>
        bool Registered, ChecksDone, Loaded, blnRunning, blnChangingBranchContextShown, PostRepsPerLine, PostProjectsPerLine;
        /// <summary>
        /// Raised by one on every ErrorFunction call, so a cell that is checked again after a
        /// repaint adds to the count again.
        /// </summary>
        int ErrorCount;
        string strLocalRoot, autoCreateSalesRep, autoCreateProjectCodes;
        Color Color1 = Color.LightCoral, Color2 = Color.Red;
        DataTable dtMain, dtColors, dtSchedules, dtWhseInfo, dtWhseStkInfo, dtCustomerInfo, dtSupplierInfo, dtStockInfo;
        ArrayList usedSerialNumbersInThisImportDocument = new ArrayList();
        /// <summary>
        /// Distinct display texts of the document number column "3" for rows that failed at least
        /// one check.
        /// </summary>
        List<string> InvalidDocumentNumbers = new List<string>();
        /// <summary>
        /// Cache filled only by GetWarehouse; codes that were not found are never stored.
        /// </summary>
        readonly List<Warehouse> LoadedWarehouses = new List<Warehouse>();

        public frmMain()
        {
            InitializeComponent();
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            Shown += frmMain_Shown;
            gridView1.RowCellStyle += RowCellColor;
            gridView1.CustomDrawCell += gridView1_CustomDrawCell;
            lstRunTimes.DoubleClick += lstRunTimes_DoubleClick;

            // CreateDirectory returns the existing folder when it is already there, so a later
            // start does not fail here.
            diLogs = Directory.CreateDirectory(Path.Combine(Application.StartupPath, "Logs"));
            config = new ConfigFile(Path.Combine(Application.StartupPath, "Settings.ini"));
            RenmeRix.Log.Initialize(rtbProgressLog, this);

            // Zero or negative days left counts as unregistered, and the demonstration banner is
            // then shown in front.
            Registered = Registration.DaysLeft("DI") > 0;
            txtDemonstration.Visible = !Registered;
            txtDemonstration.BringToFront();

            try
            {
                config.LoadConfigInformation(ConfigFile.DBtype.Evolution, null);
                // Either connection failing opens the locate dialog modally, then the settings are
                // read again; there is only this one retry, and a connection that still fails
                // throws below into the catch.
                if (!config.EvolutionConnectionConnects || !config.CommonConnectionConnects)
                {
                    new frmLocateEvoDB(config, "", "", true).ShowDialog();
                    config.LoadConfigInformation(ConfigFile.DBtype.Evolution, null);
                }
                // The common connection and the licence are set before the company connection is
                // created.
                DatabaseContext.CreateCommonDBConnection(config.CommonConnectionString.ConnectionString);
                DatabaseContext.SetLicense(VersionInfo.SerialNumber, VersionInfo.AuthKey);
                DatabaseContext.CreateConnection(config.EvolutionConnectionString.ConnectionString);
                LoadEvoDefaults();
            }
            catch (Exception ex)
            {
                Log("Unable to connect to the company database, set it up and start again: " + ex.Message, Color.Red);
                // On failure barButtonItem3 is disabled and the load stops here, so the status
                // strip is left unfilled.
                barButtonItem3.Enabled = false;
                return;
            }

            // Status strip: date, branch (shown, and branches used by the import, only when the company has branches),
            // agent, company, common database, server\database.
            toolStripStatusLabel1.Text = DateTime.Now.ToString("yyyy/MM/dd");
            object companyBranch = DatabaseContext.ExecuteCommandScalar("SELECT cValue FROM _etblSystem WHERE cIdentity = 'CompanyBranchID' ");
            // The branch label is visible only when _etblBranch has rows; otherwise it is hidden,
            // whatever text it is given.
            toolStripBranch.Visible = Convert.ToInt32(DatabaseContext.ExecuteCommandScalar("SELECT COUNT(*) FROM _etblBranch")) > 0;
            // A missing CompanyBranchID row converts to "", which shows as "Branch " rather than
            // "Head office".
            toolStripBranch.Text = Convert.ToString(companyBranch) == "0" ? "Head office" : "Branch " + companyBranch;
            toolStripStatusLabel2.Text = RenmeRix.Evolution.DatabaseContext.CurrentAgentName;
            // "&" is doubled because a tool strip label takes a single "&" as a mnemonic marker;
            // with no Entities row the text is set to null.
            toolStripStatusLabel3.Text = DatabaseContext.ExecuteCommandScalar("SELECT TOP 1 Name FROM Entities")?.ToString().Replace("&", "&&");
            toolStripStatusLabel4.Text = DatabaseContext.CommonDBConnection.Database;
            toolStripStatusLabel5.Text = DatabaseContext.DBConnection.DataSource + "\\" + DatabaseContext.DBConnection.Database;
        }

        /// <summary>Company defaults (StDfTbl) that decide whether reps and projects may be given per line; without a row
        /// or a column the default, per line allowed, applies.</summary>
        private void LoadEvoDefaults()
        {
            DataTable d = DatabaseContext.ExecuteCommandDataTable("SELECT * FROM StDfTbl");
            // True when the table is empty, the column is missing or the value is true; e.g. a row
            // with bRepPerLine = 0 gives PostRepsPerLine false.
            bool Flag(string column) => d.Rows.Count == 0 || !d.Columns.Contains(column) || Convert.ToBoolean(d.Rows[0][column]);
            PostProjectsPerLine = Flag("bProjectPerLine");
            PostRepsPerLine = Flag("bRepPerLine");
        }

        /// <summary>Appends a coloured, time-stamped line to the log box and to the run's log file; "" gives an empty separator line.</summary>
        private void Log(string text, Color color)
        {
            // Calls from another thread re-enter through Invoke with the same arguments and wait
            // until the UI thread has appended the line.
            if (InvokeRequired) { Invoke(new Action(() => Log(text, color))); return; }
            string line = text == "" ? "" : "[" + DateTime.Now.ToString("HH:mm:ss") + "] " + text;
            // The caret goes to the end with an empty selection so the colour applies only to the
            // text appended next.
            txtLog.SelectionStart = txtLog.TextLength;
            txtLog.SelectionLength = 0;
            txtLog.SelectionColor = color;
            txtLog.AppendText(line + Environment.NewLine);
            // Flushed after every line so the file keeps each entry even if the run stops; nothing
            // is written while no log file is open.
            if (fiLogFile != null) { fiLogFile.WriteLine(line); fiLogFile.Flush(); }
        }

        /// <summary>Marks the cell bad: RowCellColor paints it from dtColors, which is read by the same grid column handle.</summary>
        private void ErrorFunction(string message, RowCellStyleEventArgs e)
        {
            ErrorCount++;
            // If dtColors is null or smaller than the grid, the cell is not marked, but the error
            // is still counted, recorded and logged.
            if (dtColors != null && e.RowHandle < dtColors.Rows.Count && e.Column.ColumnHandle < dtColors.Columns.Count)
                dtColors.Rows[e.RowHandle][e.Column.ColumnHandle] = "Red";
            string docNo = Cell(e, "3");
            if (!InvalidDocumentNumbers.Contains(docNo)) InvalidDocumentNumbers.Add(docNo);
            Log($"Line {e.RowHandle + 1}, document [{docNo}], {e.Column.Caption}: {message}", Color.Red);
        }

        private string Cell(RowCellStyleEventArgs e, string fieldName)
        {
            // Columns are looked up by field name ("0", "3" and so on), and the formatted display
            // text is returned, not the raw value.
            return gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns[fieldName]);
        }

        private void CheckModule(RowCellStyleEventArgs e)
        {
            CheckBool(e, "Module must be 0 (inventory item line) or 1 (GL account line); ");
        }

        private void CheckDocTypes(RowCellStyleEventArgs e)
        {
            // Only the exact strings "0" to "6" pass; " 1" or "01" fail.
            if (Array.IndexOf(new[] { "0", "1", "2", "3", "4", "5", "6" }, Cell(e, "0")) < 0)
                ErrorFunction("Document type must be 0 (Invoice), 1 (Credit Note), 2 (GRV), 3 (RTS), 4 (Sales Order), 5 (Purchase Order) or 6 (Quote); ", e);
        }

        private void CheckDocState(RowCellStyleEventArgs e)
        {
            CheckBool(e, "Document State must be 0 or 1; ");
        }

        private void CheckGenDocNumber(RowCellStyleEventArgs e)
        {
            CheckBool(e, "Generate Document Number must be 0 (use the file's number) or 1; ");
        }

        /// <summary>A number the import writes as it stands ("Generate" 0) must be given, fit InvNum and not be there already.</summary>
        private void CheckDocumentNumber(RowCellStyleEventArgs e)
        {
            string number = Cell(e, "3");
            // Length is checked before the Generate flag, so an over-long number fails even when a
            // number is to be generated.
            if (number.Length > 50)
                ErrorFunction("Document number needs to be <= 50 characters; ", e);
            else if (Cell(e, "2") == "0")
            {
                // A number made only of spaces counts as missing.
                if (number.Trim() == "")
                {
                    ErrorFunction("Document number is required when it is not generated; ", e);
                    return;
                }
                // Exact-match count against InvNum.InvNumber on the shared company connection; any
                // match marks the number as a duplicate.
                using (var cmd = new SqlCommand("SELECT COUNT(*) FROM InvNum WHERE InvNumber = @no", DatabaseContext.DBConnection))
                {
                    cmd.Parameters.AddWithValue("@no", number);
                    if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                        ErrorFunction("Document number [" + number + "] already exists; ", e);
                }
            }
        }

        /// <summary>Customers for types 0, 1, 4 and 6, suppliers for the rest; accounts created by LoadFile after the caches were read are looked up directly.</summary>
        private void CheckCustomerSupplier(RowCellStyleEventArgs e)
        {
            string docType = Cell(e, "0"), account = Cell(e, "4");
            // E.g. type 2 (GRV) or 5 (Purchase Order) is checked against suppliers.
            bool customer = docType == "0" || docType == "1" || docType == "4" || docType == "6";
            if (account.Trim() == "")
                ErrorFunction("Account code is required; ", e);
            else if ((customer ? dtCustomerInfo : dtSupplierInfo).FilterByColumn("Account", account).Rows.Count == 0
                     && (customer ? (object)Customer.GetByCode(account) : Supplier.GetByCode(account)) == null)
                ErrorFunction((customer ? "Customer" : "Supplier") + " account [" + account + "] does not exist; ", e);
        }

        private void CheckOrderNumber(RowCellStyleEventArgs e)
        {
            CheckLen(e, 50);
        }

        private bool InventoryItemExist(string code)
        {
            // Blank codes never exist, and only the cached dtStockInfo is searched, with no
            // database fallback as accounts have.
            return code.Trim() != "" && dtStockInfo.FilterByColumn("Code", code).Rows.Count > 0;
        }

        /// <summary>Warehouses looked up once per session; null when the code is unknown.</summary>
        private Warehouse GetWarehouse(string code)
        {
            // Matching ignores case; a miss asks the database, and a code that is not found is
            // asked for again on every call.
            Warehouse whse = LoadedWarehouses.Find(w => string.Equals(w.Code, code, StringComparison.OrdinalIgnoreCase));
            if (whse == null && (whse = Warehouse.GetByCode(code)) != null)
                LoadedWarehouses.Add(whse);
            return whse;
        }

        /// <summary>Background thread: deletes run logs, and files moved to Processed or Error under the schedule folder, older than 90 days.</summary>
        private void FileCleanup()
        {
            // Compared with each file's last write time, so a file written 91 days ago is deleted.
            DateTime cutOff = DateTime.Now.AddDays(-90);
            var folders = new List<string> { diLogs.FullName };
            // With no local root set, only the Logs folder is cleaned.
            if (!string.IsNullOrEmpty(strLocalRoot))
                folders.AddRange(new[] { Path.Combine(strLocalRoot, "Processed"), Path.Combine(strLocalRoot, "Error") });
            foreach (string folder in folders)
                try
                {
                    // Searches every subfolder; one failing folder ends that folder's pass but not
                    // the others.
                    foreach (var fi in new DirectoryInfo(folder).GetFiles("*", SearchOption.AllDirectories))
                        if (fi.LastWriteTime < cutOff) fi.Delete();
                }
                catch (Exception) { } // a missing folder or a locked file is left for the next run
        }

        // Designer fields (the designer file holds only InitializeComponent).
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraBars.Bar bar1, bar2, barProgress;
        private DevExpress.XtraBars.BarAndDockingController barAndDockingController1;
        /// <summary>
        /// barButtonItem3 is the item disabled when the database connection fails at load.
        /// </summary>
        private DevExpress.XtraBars.BarButtonItem bbiReloadFile, cmdImport, bbiBeginScheduledRun, barButtonItem3, bbiScheduleImports, barButtonItem9, barButtonItem10, barButtonItem11, bbiFileSpecification, barButtonItem1, barButtonItem2, barButtonItem4, barButtonItem6, barButtonItem7, bbiBestFitColumns, bbiPatchNotes;
        private DevExpress.XtraBars.BarDockControl barDockControlTop, barDockControlBottom, barDockControlLeft, barDockControlRight;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.BarSubItem barSubItem3, barSubItem4, barSubItem2;
        private DevExpress.XtraEditors.GroupControl groupControl2, groupControl3, grpScheduledImport;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemProgressBar repositoryItemProgressBar1;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1, repositoryItemTextEdit2, repositoryItemTextEdit3, repositoryItemTextEdit4, repositoryItemTextEdit5;
        private DevExpress.XtraEditors.SimpleButton cmdRefreshLogHistory;
        private DevExpress.XtraGrid.Columns.GridColumn DocumentType, DocumentState, GenerateDocumentNumber, DocumentNumber, AccountCode, Branch, LineNo, DocTypeDesc, AccountName, Description, DocumentDate, TaxInclusive, AddressLine1, AddressLine2, AddressLine3, AddressLine4, AddressLine5, AddressLine6, PostalAddressLine1, PostalAddressLine2, PostalAddressLine3, PostalAddressLine4, PostalAddressLine5, PostalAddressLine6, SalesRepCode, ProjectCode, OrderNumber, ExternalOrderNumber, DocumentTotalExcl, DocumentTotalTax, DocumentTotalIncl, TaxNumber, WarehouseCode, ItemCode, ItemDescription, Quantity, UnitPriceExclDisc, LineDiscountPercent, TaxRateCode, JobCode, LineNote, UnitCost, UserDefinedFields, Module, LotNo, SerialNumbers, LineUDFs, ExchangeRate, ForeignUnitCost, gridColumn1, gridColumn2, gridColumn3, gridColumn4, gridColumn5, gridColumn6, gridColumn7, gridColumn8, gridColumn9;
        private DevExpress.XtraGrid.GridControl gridControl1;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private System.Windows.Forms.Label label2, label1, label3, label4, lblProgress, lblFileName;
        private System.Windows.Forms.ListBox lstRunTimes;
        private System.Windows.Forms.Panel panel1, panel2;
        private System.Windows.Forms.ProgressBar progressBar1;
        /// <summary>
        /// txtLog receives Log's output, and rtbProgressLog is handed to RenmeRix.Log.Initialize at
        /// load.
        /// </summary>
        private System.Windows.Forms.RichTextBox txtLog, rtbProgressLog;
        private System.Windows.Forms.StatusStrip statusStrip1;
        /// <summary>
        /// txtDemonstration is shown only when the registration check finds no days left.
        /// </summary>
        private System.Windows.Forms.TextBox txtDemonstration, txtRightOF, txtLeftOF, txtLineRightOF, txtLineLeftOF, txtProgress, txtTime;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1, toolStripBranch, toolStripStatusLabel2, toolStripStatusLabel3, toolStripStatusLabel4, toolStripStatusLabel5, toolStripStatusLabel6;
    }
}
