/*
 * Shows a dialog that picks a CSV file to import and the import options, kept in the "Open File"
 * section of a RenmeRix.ConfigFile. Load reads each key, writes a default for any blank one, sets
 * the controls, and fills the warehouse lookup from WhseMst. Each option control's change handler
 * writes its value back at once, so the file tracks the controls while the dialog is open. Load's
 * own assignments can raise those handlers and rewrite keys. OK passes the file, format index,
 * header flag and warehouse code to frmMain's fields and closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Windows.Forms;
using RenmeRix;
using Pastel.Evolution;

namespace Document_Import
{
    /// <summary>
    /// Dialog that picks the import file and options. It saves each option to the "Open File"
    /// section as the user changes it.
    /// </summary>
    public class frmSelectCSVFile : Form
    {
        /// <summary>
        /// The main form that receives the file, format, header flag and warehouse when OK is
        /// pressed.
        /// </summary>
        readonly frmMain mainForm;
        /// <summary>
        /// Settings store that Load reads from and every change handler writes to, always under the
        /// "Open File" section.
        /// </summary>
        readonly RenmeRix.ConfigFile configFile;

        /// <summary>
        /// Only stores the references and builds the controls. No setting is read until Load runs.
        /// </summary>
        public frmSelectCSVFile(frmMain mainForm, RenmeRix.ConfigFile config)
        {
            this.mainForm = mainForm;
            configFile = config;
            InitializeComponent();
            
        }

        /// <summary>
        /// Sets each option from its stored value. A Checked or SelectedIndex assignment that
        /// changes a control raises its handler, which writes the same value straight back.
        /// </summary>
        private void frmSelectCSVFile_Load(object sender, EventArgs e)
        {
            // Load runs once per instance, so the caption gains this suffix only once.
            chkAutoCreateMissingCustomersAndInventoryItems.Text += ", and warehouses";
            string has_headerStr = configFile.ReadValue("Open File", "Has Header");
            if (has_headerStr.Trim() == string.Empty)
            {
                // The default is written so the key exists in the settings file from then on.
                configFile.WriteValue("Open File", "Has Header", "true");
                chkHeaderRecord.Checked = true;
            }
            else
            {
                // The match is exact and case-sensitive. "true" checks the box, while "True",
                // "yes" or "1" leave it unchecked.
                chkHeaderRecord.Checked = has_headerStr == "true";
            }
            string create_missingStr = configFile.ReadValue("Open File", "Create Missing");
            if (create_missingStr.Trim() == string.Empty)
            {
                configFile.WriteValue("Open File", "Create Missing", "false");
                chkAutoCreateMissingCustomersAndInventoryItems.Checked = false;
            }
            else
            {
                chkAutoCreateMissingCustomersAndInventoryItems.Checked = create_missingStr == "true";
            }
            string create_prj = configFile.ReadValue("Open File", "Create Project Codes");
            // Unlike the neighbouring keys, this value is not trimmed. A value of only spaces
            // counts as set, and because it is not "true" the box is unchecked.
            if (create_prj == string.Empty)
            {
                configFile.WriteValue("Open File", "Create Project Codes", "false");
                chkAutoCreateMissingProjectCodes.Checked = false;
            }
            else
            {
                chkAutoCreateMissingProjectCodes.Checked = create_prj == "true";
            }
            // Setting Checked to the value it already has raises no CheckedChanged, so this direct
            // call keeps the cash customer box's Enabled state in step with the loaded setting. It
            // also writes "Create Missing" back to the file.
            chkAutoCreateMissingCustomersAndInventoryItems_CheckedChanged(sender, e); //this is to disable cash customer settings

            string create_missing_sales_repStr = configFile.ReadValue("Open File", "Create Sales Reps");
            if (create_missing_sales_repStr.Trim() == string.Empty)
            {
                configFile.WriteValue("Open File", "Create Sales Reps", "false");
                chkAutoCreateSalesRep.Checked = false;
            }
            else
            {
                chkAutoCreateSalesRep.Checked = create_missing_sales_repStr == "true";
            }
            string cash_customerStr = configFile.ReadValue("Open File", "Cash Customer");
            if (cash_customerStr.Trim() == string.Empty)
            {
                configFile.WriteValue("Open File", "Cash Customer", "true");
                // The designer leaves this box unchecked, so this assignment raises
                // chkCashCustomer_CheckedChanged, which writes "true" again.
                chkCashCustomer.Checked = true;
            }
            else
            {
                chkCashCustomer.Checked = cash_customerStr == "true";
            }

            try
            {
                // Any failure to read or convert the stored index falls back to 0, "Create new
                // items as service Item".
                rgServiceItem.SelectedIndex = configFile.ReadValue<int>("Open File", "Service Item");
            }
            catch
            {
                rgServiceItem.SelectedIndex = 0;
            }

            // A missing value, or anything other than "True" or "False" in any case, makes
            // Boolean.Parse throw. Both radio buttons then stay unchecked, and cmbOK_Click refuses
            // to close until one is picked.
            try
            {
                string useExchangeRate = configFile.ReadValue("Open File", "Use Exchange Rate");
                // The radio handlers write bool.ToString(), which gives "True" or "False".
                // Boolean.Parse reads either form back.
                rdbUseExchangeRate.Checked = Boolean.Parse(useExchangeRate);
                rdbUseForeignUnitCost.Checked = !Boolean.Parse(useExchangeRate);
            }
            catch { }

            // An empty value or "dd/MM/yyyy" means Default. Any other string is treated as a
            // custom format and shown for editing.
            if (configFile.ReadValue("Open File", "Date Format") == "" || configFile.ReadValue("Open File", "Date Format") == "dd/MM/yyyy")
            {
                rdgDateFormats.SelectedIndex = 0;
            }
            else
            {
                rdgDateFormats.SelectedIndex = 1;
                txtCustomDateFormat.Text = configFile.ReadValue("Open File", "Date Format");
            }
            // Called directly so the text box's Enabled state and text are set even when
            // SelectedIndex did not change.
            rdgDateFormats_SelectedIndexChanged(null, null);

            // Fixed query text with no user input. Code feeds both the display and value members
            // of the lookup.
            String wSQL = "SELECT Code, Name FROM WhseMst ORDER BY Code ";
            cmbFromWarehouseCode.Properties.DataSource = DatabaseContext.ExecuteCommandDataTable(wSQL);

            // Assigning Checked here can raise chkProcessSupplierDocuments_CheckedChanged, which
            // rewrites the key in lowercase.
            chkProcessSupplierDocuments.Checked = configFile.ReadValue<bool>("Open File", "Process Supplier Documents");
        }

        private void rdgDateFormats_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 1 is "Custom Format". Only then can the user type a format.
            txtCustomDateFormat.Enabled = rdgDateFormats.SelectedIndex == 1;
            // In Default mode the text is forced back to "dd/MM/yyyy", so OK always saves that
            // exact string for Default.
            if (!txtCustomDateFormat.Enabled)
            {
                txtCustomDateFormat.Text = "dd/MM/yyyy";
            }
        }


        /// <summary>
        /// Checks the currency choice first, then the file name, and only then changes frmMain.
        /// </summary>
        private void cmbOK_Click(object sender, EventArgs e)
        {
            // This only happens when the saved "Use Exchange Rate" value could not be parsed on
            // load.
            if (!rdbUseExchangeRate.Checked && !rdbUseForeignUnitCost.Checked)
            {
                MessageBox.Show("Please select a valid option for Foreign Currency Calculations");
                return;
            }
            // An empty file name leaves the dialog open with no message.
            if (txtFileName.Text == "")
            {
                return;
            }
            else
            {
                // The format radio group holds a single "CSV (Default)" item, so this passes that
                // item's index.
                mainForm.intImportFileFormat = rdgCSVorXML.SelectedIndex;
                mainForm.file = txtFileName.Text;
                mainForm.containsHeaderLine = chkHeaderRecord.Checked;
                // Text shows the display member, Code, so frmMain receives the warehouse code and
                // not its name.
                mainForm.FromWarehouseCode = cmbFromWarehouseCode.Text;
                // The date format is saved only on OK, while every other option is saved as soon
                // as it changes. Cancel therefore drops a date format change but keeps the rest.
                configFile.WriteValue("Open File", "Date Format", txtCustomDateFormat.Text);
                // DialogResult is not set here. The caller gets the choices through the frmMain
                // fields set above.
                Close();
            }
        }

        private void txtFileName_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            // Only .csv files are listed. Cancelling the picker leaves the current file name as it
            // was.
            openFileDialog1.Filter = "csv files (*.csv)|*.csv";
            if (openFileDialog1.ShowDialog() == DialogResult.OK) txtFileName.Text = openFileDialog1.FileName;
        }

        private void cmbCancel_Click(object sender, EventArgs e)
        {
            // The frmMain fields are left unchanged. Options already written by the change
            // handlers stay in the settings file.
            Close();
        }

        private void chkHeaderRecord_CheckedChanged(object sender, EventArgs e)
        {
            // Writes lowercase "true" or "false", which is the exact form Load compares against.
            configFile.WriteValue("Open File", "Has Header", chkHeaderRecord.Checked ? "true" : "false");
        }

        private void rdgCSVorXML_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changing the file format clears the chosen file.
            txtFileName.Text = "";
            // Runs whenever the format selection changes, so a file picked under one format is
            // never carried over to another.
            chkHeaderRecord.Enabled = true;
        }

        
        private void rdbUseExchangeRate_CheckedChanged(object sender, EventArgs e)
        {
            // Both radio handlers write the same key with the same meaning. On a switch, one fires
            // for the uncheck and one for the check, and the two writes agree.
            configFile.WriteValue("Open File", "Use Exchange Rate", rdbUseExchangeRate.Checked.ToString());
        }

        private void rdbUseForeignUnitCost_CheckedChanged(object sender, EventArgs e)
        {
            // Stores the inverse. With Foreign Unit Cost checked the key becomes "False", and Load
            // then checks rdbUseForeignUnitCost.
            configFile.WriteValue("Open File", "Use Exchange Rate", (!rdbUseForeignUnitCost.Checked).ToString());
        }

        private void cmbFromWarehouseCode_EditValueChanged(object sender, EventArgs e)
        {
            // OK is enabled only while a warehouse code is shown. The check runs only when the
            // edit value changes.
            cmbOK.Enabled = cmbFromWarehouseCode.Text != "";
        }

        private void chkAutoCreateMissingCustomersAndInventoryItems_CheckedChanged(object sender, EventArgs e)
        {
            // Load also calls this directly, so it runs on open even when Checked did not change.
            configFile.WriteValue("Open File", "Create Missing", chkAutoCreateMissingCustomersAndInventoryItems.Checked ? "true" : "false");
            // Cash customer only applies to customers created by auto-create, so it is editable
            // only while that box is checked.
            chkCashCustomer.Enabled = chkAutoCreateMissingCustomersAndInventoryItems.Checked;
        }

        private void rgServiceItem_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stored as the index text, for example "1" for "Allow Negative Stock". Load reads it
            // back with ReadValue<int>.
            configFile.WriteValue("Open File", "Service Item", rgServiceItem.SelectedIndex.ToString());
        }

        private void chkCashCustomer_CheckedChanged(object sender, EventArgs e)
        {
            // Changes here only reach the file while the box is enabled, that is, while
            // auto-create is checked.
            configFile.WriteValue("Open File", "Cash Customer", chkCashCustomer.Checked ? "true" : "false");
        }

        private void chkAutoCreateSalesRep_CheckedChanged(object sender, EventArgs e)
        {
            configFile.WriteValue("Open File", "Create Sales Reps", chkAutoCreateSalesRep.Checked ? "true" : "false");
        }

        private void chkAutoCreateMissingProjectCodes_CheckedChanged(object sender, EventArgs e)
        {
            // Same lowercase form as the other checkboxes, which Load reads with an exact compare.
            configFile.WriteValue("Open File", "Create Project Codes", chkAutoCreateMissingProjectCodes.Checked ? "true" : "false");
        }

        private void chkProcessSupplierDocuments_CheckedChanged(object sender, EventArgs e)
        {
            // Written in lowercase, while Load reads this key through ReadValue<bool>.
            configFile.WriteValue("Open File", "Process Supplier Documents", chkProcessSupplierDocuments.Checked ? "true" : "false");
            
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer component container when disposing is true, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls and hooks every change handler. After this, any value
        /// change made in Load reaches those handlers. The BeginInit and EndInit calls bracket each
        /// control's property setup.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
            this.cmbFromWarehouseCode = new DevExpress.XtraEditors.LookUpEdit();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.rdgCSVorXML = new DevExpress.XtraEditors.RadioGroup();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.txtFileName = new DevExpress.XtraEditors.ButtonEdit();
            this.chkHeaderRecord = new DevExpress.XtraEditors.CheckEdit();
            this.chkAutoCreateMissingCustomersAndInventoryItems = new DevExpress.XtraEditors.CheckEdit();
            this.groupControl2 = new DevExpress.XtraEditors.GroupControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.cmbFieldDelimiter = new DevExpress.XtraEditors.ComboBoxEdit();
            this.groupControl3 = new DevExpress.XtraEditors.GroupControl();
            this.txtCustomDateFormat = new DevExpress.XtraEditors.TextEdit();
            this.rdgDateFormats = new DevExpress.XtraEditors.RadioGroup();
            this.groupControl5 = new DevExpress.XtraEditors.GroupControl();
            this.chkAutoCreateMissingProjectCodes = new DevExpress.XtraEditors.CheckEdit();
            this.chkCashCustomer = new DevExpress.XtraEditors.CheckEdit();
            this.rgServiceItem = new DevExpress.XtraEditors.RadioGroup();
            this.chkAutoCreateSalesRep = new DevExpress.XtraEditors.CheckEdit();
            this.groupControl4 = new DevExpress.XtraEditors.GroupControl();
            this.rdbUseForeignUnitCost = new System.Windows.Forms.RadioButton();
            this.rdbUseExchangeRate = new System.Windows.Forms.RadioButton();
            this.cmbOK = new System.Windows.Forms.Button();
            this.cmbCancel = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.groupControl6 = new DevExpress.XtraEditors.GroupControl();
            this.chkProcessSupplierDocuments = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
            this.groupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbFromWarehouseCode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rdgCSVorXML.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtFileName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkHeaderRecord.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAutoCreateMissingCustomersAndInventoryItems.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl2)).BeginInit();
            this.groupControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbFieldDelimiter.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl3)).BeginInit();
            this.groupControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtCustomDateFormat.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rdgDateFormats.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl5)).BeginInit();
            this.groupControl5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkAutoCreateMissingProjectCodes.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkCashCustomer.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgServiceItem.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAutoCreateSalesRep.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl4)).BeginInit();
            this.groupControl4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl6)).BeginInit();
            this.groupControl6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkProcessSupplierDocuments.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // groupControl1
            // 
            this.groupControl1.Controls.Add(this.cmbFromWarehouseCode);
            this.groupControl1.Controls.Add(this.labelControl3);
            this.groupControl1.Controls.Add(this.rdgCSVorXML);
            this.groupControl1.Controls.Add(this.labelControl1);
            this.groupControl1.Controls.Add(this.txtFileName);
            this.groupControl1.Location = new System.Drawing.Point(9, 6);
            this.groupControl1.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.groupControl1.LookAndFeel.UseDefaultLookAndFeel = false;
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Size = new System.Drawing.Size(410, 152);
            this.groupControl1.TabIndex = 0;
            this.groupControl1.Text = "Import File From";
            // 
            // cmbFromWarehouseCode
            // 
            this.cmbFromWarehouseCode.Enabled = false;
            this.cmbFromWarehouseCode.Location = new System.Drawing.Point(126, 56);
            this.cmbFromWarehouseCode.Name = "cmbFromWarehouseCode";
            this.cmbFromWarehouseCode.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbFromWarehouseCode.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Code", "Code"),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name")});
            this.cmbFromWarehouseCode.Properties.DisplayMember = "Code";
            this.cmbFromWarehouseCode.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.cmbFromWarehouseCode.Properties.LookAndFeel.UseWindowsXPTheme = true;
            this.cmbFromWarehouseCode.Properties.NullText = "";
            this.cmbFromWarehouseCode.Properties.NullValuePrompt = "-- Please Select --";
            this.cmbFromWarehouseCode.Properties.ValueMember = "Code";
            this.cmbFromWarehouseCode.Size = new System.Drawing.Size(277, 20);
            this.cmbFromWarehouseCode.TabIndex = 5;
            this.cmbFromWarehouseCode.EditValueChanged += new System.EventHandler(this.cmbFromWarehouseCode_EditValueChanged);
            // 
            // labelControl3
            // 
            this.labelControl3.Enabled = false;
            this.labelControl3.Location = new System.Drawing.Point(10, 58);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(110, 13);
            this.labelControl3.TabIndex = 4;
            this.labelControl3.Text = "From Warehouse Code";
            // 
            // rdgCSVorXML
            // 
            this.rdgCSVorXML.Location = new System.Drawing.Point(6, 20);
            this.rdgCSVorXML.Name = "rdgCSVorXML";
            this.rdgCSVorXML.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(null, "CSV (Default)")});
            this.rdgCSVorXML.Size = new System.Drawing.Size(397, 27);
            this.rdgCSVorXML.TabIndex = 3;
            this.rdgCSVorXML.SelectedIndexChanged += new System.EventHandler(this.rdgCSVorXML_SelectedIndexChanged);
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(10, 88);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(46, 13);
            this.labelControl1.TabIndex = 1;
            this.labelControl1.Text = "File Name";
            // 
            // txtFileName
            // 
            this.txtFileName.EditValue = "";
            this.txtFileName.Location = new System.Drawing.Point(62, 84);
            this.txtFileName.Name = "txtFileName";
            this.txtFileName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtFileName.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.txtFileName.Properties.LookAndFeel.UseWindowsXPTheme = true;
            this.txtFileName.Size = new System.Drawing.Size(341, 20);
            this.txtFileName.TabIndex = 1;
            this.txtFileName.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.txtFileName_ButtonClick);
            // 
            // chkHeaderRecord
            // 
            this.chkHeaderRecord.EditValue = true;
            this.chkHeaderRecord.Location = new System.Drawing.Point(6, 18);
            this.chkHeaderRecord.Name = "chkHeaderRecord";
            this.chkHeaderRecord.Properties.Caption = "Import file has a header record";
            this.chkHeaderRecord.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.chkHeaderRecord.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.chkHeaderRecord.Size = new System.Drawing.Size(267, 17);
            this.chkHeaderRecord.TabIndex = 2;
            this.chkHeaderRecord.CheckedChanged += new System.EventHandler(this.chkHeaderRecord_CheckedChanged);
            // 
            // chkAutoCreateMissingCustomersAndInventoryItems
            // 
            this.chkAutoCreateMissingCustomersAndInventoryItems.Location = new System.Drawing.Point(6, 21);
            this.chkAutoCreateMissingCustomersAndInventoryItems.Name = "chkAutoCreateMissingCustomersAndInventoryItems";
            this.chkAutoCreateMissingCustomersAndInventoryItems.Properties.Caption = "Auto create missing customers, suppliers && stock items";
            this.chkAutoCreateMissingCustomersAndInventoryItems.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.chkAutoCreateMissingCustomersAndInventoryItems.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.chkAutoCreateMissingCustomersAndInventoryItems.Size = new System.Drawing.Size(341, 17);
            this.chkAutoCreateMissingCustomersAndInventoryItems.TabIndex = 6;
            this.chkAutoCreateMissingCustomersAndInventoryItems.CheckedChanged += new System.EventHandler(this.chkAutoCreateMissingCustomersAndInventoryItems_CheckedChanged);
            // 
            // groupControl2
            // 
            this.groupControl2.Controls.Add(this.labelControl2);
            this.groupControl2.Controls.Add(this.cmbFieldDelimiter);
            this.groupControl2.Location = new System.Drawing.Point(9, 164);
            this.groupControl2.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.groupControl2.LookAndFeel.UseDefaultLookAndFeel = false;
            this.groupControl2.Name = "groupControl2";
            this.groupControl2.Size = new System.Drawing.Size(410, 48);
            this.groupControl2.TabIndex = 3;
            this.groupControl2.Text = "Delimiters";
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(10, 22);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(66, 13);
            this.labelControl2.TabIndex = 3;
            this.labelControl2.Text = "Field Delimiter";
            // 
            // cmbFieldDelimiter
            // 
            this.cmbFieldDelimiter.EditValue = ",";
            this.cmbFieldDelimiter.Enabled = false;
            this.cmbFieldDelimiter.Location = new System.Drawing.Point(96, 19);
            this.cmbFieldDelimiter.Name = "cmbFieldDelimiter";
            this.cmbFieldDelimiter.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbFieldDelimiter.Properties.Items.AddRange(new object[] {
            ",",
            "TAB"});
            this.cmbFieldDelimiter.Size = new System.Drawing.Size(59, 22);
            this.cmbFieldDelimiter.TabIndex = 4;
            // 
            // groupControl3
            // 
            this.groupControl3.Controls.Add(this.txtCustomDateFormat);
            this.groupControl3.Controls.Add(this.rdgDateFormats);
            this.groupControl3.Location = new System.Drawing.Point(9, 219);
            this.groupControl3.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.groupControl3.LookAndFeel.UseDefaultLookAndFeel = false;
            this.groupControl3.Name = "groupControl3";
            this.groupControl3.Size = new System.Drawing.Size(410, 51);
            this.groupControl3.TabIndex = 6;
            this.groupControl3.Text = "Date Format";
            // 
            // txtCustomDateFormat
            // 
            this.txtCustomDateFormat.EditValue = "dd/MM/yyyy";
            this.txtCustomDateFormat.Location = new System.Drawing.Point(230, 21);
            this.txtCustomDateFormat.Name = "txtCustomDateFormat";
            this.txtCustomDateFormat.Properties.Appearance.BackColor = System.Drawing.Color.White;
            this.txtCustomDateFormat.Properties.Appearance.Options.UseBackColor = true;
            this.txtCustomDateFormat.Size = new System.Drawing.Size(95, 22);
            this.txtCustomDateFormat.TabIndex = 8;
            // 
            // rdgDateFormats
            // 
            this.rdgDateFormats.Location = new System.Drawing.Point(6, 21);
            this.rdgDateFormats.Name = "rdgDateFormats";
            this.rdgDateFormats.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.rdgDateFormats.Properties.Appearance.Options.UseBackColor = true;
            this.rdgDateFormats.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.rdgDateFormats.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(null, "Default Format"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(false, "Custom Format")});
            this.rdgDateFormats.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.rdgDateFormats.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.rdgDateFormats.Size = new System.Drawing.Size(218, 23);
            this.rdgDateFormats.TabIndex = 7;
            this.rdgDateFormats.SelectedIndexChanged += new System.EventHandler(this.rdgDateFormats_SelectedIndexChanged);
            // 
            // groupControl5
            // 
            this.groupControl5.Controls.Add(this.chkAutoCreateMissingProjectCodes);
            this.groupControl5.Controls.Add(this.chkCashCustomer);
            this.groupControl5.Controls.Add(this.rgServiceItem);
            this.groupControl5.Controls.Add(this.chkAutoCreateSalesRep);
            this.groupControl5.Controls.Add(this.chkAutoCreateMissingCustomersAndInventoryItems);
            this.groupControl5.Location = new System.Drawing.Point(425, 6);
            this.groupControl5.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.groupControl5.LookAndFeel.UseDefaultLookAndFeel = false;
            this.groupControl5.Name = "groupControl5";
            this.groupControl5.Size = new System.Drawing.Size(410, 152);
            this.groupControl5.TabIndex = 8;
            // 
            // chkAutoCreateMissingProjectCodes
            // 
            this.chkAutoCreateMissingProjectCodes.Location = new System.Drawing.Point(6, 123);
            this.chkAutoCreateMissingProjectCodes.Name = "chkAutoCreateMissingProjectCodes";
            this.chkAutoCreateMissingProjectCodes.Properties.Caption = "Auto create missing project codes";
            this.chkAutoCreateMissingProjectCodes.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.chkAutoCreateMissingProjectCodes.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.chkAutoCreateMissingProjectCodes.Size = new System.Drawing.Size(186, 17);
            this.chkAutoCreateMissingProjectCodes.TabIndex = 9;
            this.chkAutoCreateMissingProjectCodes.CheckedChanged += new System.EventHandler(this.chkAutoCreateMissingProjectCodes_CheckedChanged);
            // 
            // chkCashCustomer
            // 
            this.chkCashCustomer.Location = new System.Drawing.Point(6, 77);
            this.chkCashCustomer.Name = "chkCashCustomer";
            this.chkCashCustomer.Properties.Caption = "Create new customers as Cash customers";
            this.chkCashCustomer.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.chkCashCustomer.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.chkCashCustomer.Size = new System.Drawing.Size(341, 17);
            this.chkCashCustomer.TabIndex = 8;
            this.chkCashCustomer.CheckedChanged += new System.EventHandler(this.chkCashCustomer_CheckedChanged);
            // 
            // rgServiceItem
            // 
            this.rgServiceItem.Location = new System.Drawing.Point(6, 44);
            this.rgServiceItem.Name = "rgServiceItem";
            this.rgServiceItem.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(0, "Create new items as service Item"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(1, "Allow Negative Stock")});
            this.rgServiceItem.Size = new System.Drawing.Size(385, 27);
            this.rgServiceItem.TabIndex = 7;
            this.rgServiceItem.SelectedIndexChanged += new System.EventHandler(this.rgServiceItem_SelectedIndexChanged);
            // 
            // chkAutoCreateSalesRep
            // 
            this.chkAutoCreateSalesRep.Location = new System.Drawing.Point(6, 100);
            this.chkAutoCreateSalesRep.Name = "chkAutoCreateSalesRep";
            this.chkAutoCreateSalesRep.Properties.Caption = "Auto create missing sales reps";
            this.chkAutoCreateSalesRep.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.chkAutoCreateSalesRep.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.chkAutoCreateSalesRep.Size = new System.Drawing.Size(166, 17);
            this.chkAutoCreateSalesRep.TabIndex = 6;
            this.chkAutoCreateSalesRep.CheckedChanged += new System.EventHandler(this.chkAutoCreateSalesRep_CheckedChanged);
            // 
            // groupControl4
            // 
            this.groupControl4.Controls.Add(this.rdbUseForeignUnitCost);
            this.groupControl4.Controls.Add(this.rdbUseExchangeRate);
            this.groupControl4.Location = new System.Drawing.Point(9, 272);
            this.groupControl4.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.groupControl4.LookAndFeel.UseDefaultLookAndFeel = false;
            this.groupControl4.Name = "groupControl4";
            this.groupControl4.Size = new System.Drawing.Size(410, 68);
            this.groupControl4.TabIndex = 7;
            this.groupControl4.Text = "Foreign Currency Calculations";
            // 
            // rdbUseForeignUnitCost
            // 
            this.rdbUseForeignUnitCost.AutoSize = true;
            this.rdbUseForeignUnitCost.Location = new System.Drawing.Point(6, 44);
            this.rdbUseForeignUnitCost.Name = "rdbUseForeignUnitCost";
            this.rdbUseForeignUnitCost.Size = new System.Drawing.Size(263, 17);
            this.rdbUseForeignUnitCost.TabIndex = 1;
            this.rdbUseForeignUnitCost.TabStop = true;
            this.rdbUseForeignUnitCost.Text = "Use Foreign Unit Cost to calculate Exchange Rate";
            this.rdbUseForeignUnitCost.UseVisualStyleBackColor = true;
            this.rdbUseForeignUnitCost.CheckedChanged += new System.EventHandler(this.rdbUseForeignUnitCost_CheckedChanged);
            // 
            // rdbUseExchangeRate
            // 
            this.rdbUseExchangeRate.AutoSize = true;
            this.rdbUseExchangeRate.Location = new System.Drawing.Point(6, 21);
            this.rdbUseExchangeRate.Name = "rdbUseExchangeRate";
            this.rdbUseExchangeRate.Size = new System.Drawing.Size(263, 17);
            this.rdbUseExchangeRate.TabIndex = 0;
            this.rdbUseExchangeRate.TabStop = true;
            this.rdbUseExchangeRate.Text = "Use Exchange Rate to calculate Foreign Unit Cost";
            this.rdbUseExchangeRate.UseVisualStyleBackColor = true;
            this.rdbUseExchangeRate.CheckedChanged += new System.EventHandler(this.rdbUseExchangeRate_CheckedChanged);
            // 
            // cmbOK
            // 
            this.cmbOK.Location = new System.Drawing.Point(656, 346);
            this.cmbOK.Name = "cmbOK";
            this.cmbOK.Size = new System.Drawing.Size(75, 25);
            this.cmbOK.TabIndex = 8;
            this.cmbOK.Text = "OK";
            this.cmbOK.UseVisualStyleBackColor = true;
            this.cmbOK.Click += new System.EventHandler(this.cmbOK_Click);
            // 
            // cmbCancel
            // 
            this.cmbCancel.Location = new System.Drawing.Point(740, 346);
            this.cmbCancel.Name = "cmbCancel";
            this.cmbCancel.Size = new System.Drawing.Size(76, 25);
            this.cmbCancel.TabIndex = 9;
            this.cmbCancel.Text = "Cancel";
            this.cmbCancel.UseVisualStyleBackColor = true;
            this.cmbCancel.Click += new System.EventHandler(this.cmbCancel_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // groupControl6
            // 
            this.groupControl6.Controls.Add(this.chkProcessSupplierDocuments);
            this.groupControl6.Controls.Add(this.chkHeaderRecord);
            this.groupControl6.Location = new System.Drawing.Point(425, 164);
            this.groupControl6.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.groupControl6.LookAndFeel.UseDefaultLookAndFeel = false;
            this.groupControl6.Name = "groupControl6";
            this.groupControl6.Size = new System.Drawing.Size(410, 176);
            this.groupControl6.TabIndex = 10;
            // 
            // chkProcessSupplierDocuments
            // 
            this.chkProcessSupplierDocuments.Location = new System.Drawing.Point(6, 41);
            this.chkProcessSupplierDocuments.Name = "chkProcessSupplierDocuments";
            this.chkProcessSupplierDocuments.Properties.Caption = "Process supplier documents (default is unchecked)";
            this.chkProcessSupplierDocuments.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.chkProcessSupplierDocuments.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.chkProcessSupplierDocuments.Size = new System.Drawing.Size(341, 17);
            this.chkProcessSupplierDocuments.TabIndex = 6;
            this.chkProcessSupplierDocuments.CheckedChanged += new System.EventHandler(this.chkProcessSupplierDocuments_CheckedChanged);
            // 
            // frmSelectCSVFile
            // 
            this.AcceptButton = this.cmbOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(845, 382);
            this.Controls.Add(this.groupControl6);
            this.Controls.Add(this.groupControl2);
            this.Controls.Add(this.cmbCancel);
            this.Controls.Add(this.groupControl5);
            this.Controls.Add(this.groupControl4);
            this.Controls.Add(this.cmbOK);
            this.Controls.Add(this.groupControl3);
            this.Controls.Add(this.groupControl1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSelectCSVFile";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Select a CSV file to open";
            this.Load += new System.EventHandler(this.frmSelectCSVFile_Load);
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
            this.groupControl1.ResumeLayout(false);
            this.groupControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbFromWarehouseCode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rdgCSVorXML.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtFileName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkHeaderRecord.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAutoCreateMissingCustomersAndInventoryItems.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl2)).EndInit();
            this.groupControl2.ResumeLayout(false);
            this.groupControl2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbFieldDelimiter.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl3)).EndInit();
            this.groupControl3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtCustomDateFormat.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rdgDateFormats.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl5)).EndInit();
            this.groupControl5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkAutoCreateMissingProjectCodes.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkCashCustomer.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgServiceItem.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAutoCreateSalesRep.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl4)).EndInit();
            this.groupControl4.ResumeLayout(false);
            this.groupControl4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl6)).EndInit();
            this.groupControl6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkProcessSupplierDocuments.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Control fields created in InitializeComponent. The handlers above read and write the
        /// checked states, indexes and text of these controls.
        /// </summary>
        private DevExpress.XtraEditors.GroupControl groupControl1;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.ButtonEdit txtFileName;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.CheckEdit chkHeaderRecord;
        private DevExpress.XtraEditors.GroupControl groupControl2;
        /// <summary>
        /// Starts as "," with the box disabled. Nothing in this class reads its value.
        /// </summary>
        private DevExpress.XtraEditors.ComboBoxEdit cmbFieldDelimiter;
        private DevExpress.XtraEditors.GroupControl groupControl3;
        private DevExpress.XtraEditors.RadioGroup rdgDateFormats;
        private DevExpress.XtraEditors.TextEdit txtCustomDateFormat;
        private System.Windows.Forms.Button cmbOK;
        private System.Windows.Forms.Button cmbCancel;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private DevExpress.XtraEditors.RadioGroup rdgCSVorXML;
        private DevExpress.XtraEditors.GroupControl groupControl4;
        private System.Windows.Forms.RadioButton rdbUseForeignUnitCost;
        private System.Windows.Forms.RadioButton rdbUseExchangeRate;
        /// <summary>
        /// Starts disabled in the designer. Its DataSource is set in Load, and its value changes
        /// decide whether OK is enabled.
        /// </summary>
        private DevExpress.XtraEditors.LookUpEdit cmbFromWarehouseCode;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.CheckEdit chkAutoCreateMissingCustomersAndInventoryItems;
        private DevExpress.XtraEditors.GroupControl groupControl5;
        private DevExpress.XtraEditors.CheckEdit chkCashCustomer;
        private DevExpress.XtraEditors.RadioGroup rgServiceItem;
        private DevExpress.XtraEditors.CheckEdit chkAutoCreateSalesRep;
        private DevExpress.XtraEditors.CheckEdit chkAutoCreateMissingProjectCodes;
        private DevExpress.XtraEditors.GroupControl groupControl6;
        private DevExpress.XtraEditors.CheckEdit chkProcessSupplierDocuments;
    }
}
