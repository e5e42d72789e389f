/*
 * Imports job cards from a comma-separated file into an Evolution company database through the
 * Evolution SDK, from a window with a log pane. On load the form asks for the company and common
 * connections, asks the user to confirm a backup, and reads the registration days left, which
 * decide whether an import is capped at five rows. The Import button starts a background thread
 * that runs ImportJobCards. That method reconnects, loads the file into a DataTable sorted by job
 * code, and then works inside one transaction. For each distinct code it creates or reopens a job
 * and adds every row with that code as a job line. An exception anywhere in loading or importing
 * rolls the transaction back, so one failing row leaves none of the file's jobs imported.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Sql;
using System.Threading;
using System.Reflection;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Data.SqlClient;
using DevExpress.XtraEditors.Controls;

//Evolution Common
using Pastel.Evolution;

using RenmeRix;
using RenmeRix.GUI;

namespace JobCardImport
{
    /// <summary>
    /// Main window. Its fields carry the import state between the UI thread and the import thread:
    /// the connection strings captured on load and the registration days that cap unregistered
    /// imports.
    /// </summary>
    public class MainForm : DevExpress.XtraEditors.XtraForm
    {
        #region Fields

        /// <summary>
        /// Colour for error lines in the import log; rows that fail to load and the rollback
        /// message are written in it.
        /// </summary>
        readonly Color Bad = Color.Red;
        /// <summary>
        /// Colour for ordinary progress lines in the log, such as creating or updating a job and
        /// counting lines.
        /// </summary>
        readonly Color Info = Color.Black;

        #endregion

        #region Global Variable
        public static int CurrentRow = 0;
        public static int CurrentColumn = 0;

        public static String ProductKey;
        public static String RegistrationCode;
        public static String CommonDatabaseName;
        public static string ConStr;
        public static int SQLSuccess;
        public static ArrayList SQLReturns;
        public static Exception Ex;
        /// <summary>
        /// Company database connection string, captured in MainForm_Load from the selection dialog
        /// and reused by Connect on every import.
        /// </summary>
        static string evoCon;
        /// <summary>
        /// Common database connection string. When the dialog's common connection has no server,
        /// MainForm_Load fills in the company connection's server before storing the string here.
        /// </summary>
        static string commonCon;
        DevExpress.XtraBars.Bar bar2;
        DevExpress.XtraBars.Bar bar3;
        DevExpress.XtraBars.BarAndDockingController barAndDockingController1;
        DevExpress.XtraBars.BarButtonItem barButtonItem1;
        DevExpress.XtraBars.BarButtonItem barButtonItem2;
        DevExpress.XtraBars.BarButtonItem barButtonItem3;
        DevExpress.XtraBars.BarButtonItem barButtonItem4;
        DevExpress.XtraBars.BarDockControl barDockControlBottom;
        DevExpress.XtraBars.BarDockControl barDockControlLeft;
        DevExpress.XtraBars.BarDockControl barDockControlRight;
        DevExpress.XtraBars.BarDockControl barDockControlTop;
        DevExpress.XtraBars.BarManager barManager1;
        DevExpress.XtraBars.BarSubItem barSubItem1;
        DevExpress.XtraBars.BarSubItem barSubItem2;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Registration days left, read once in MainForm_Load. While it is 0 or less, the loader
        /// keeps only the first five file rows. It stays 0 if load throws before the registration
        /// call returns, so a failed check means demonstration mode.
        /// </summary>
        int Days = 0;
        System.Windows.Forms.ErrorProvider errorProvider1;
        System.Windows.Forms.Label label2;
        System.Windows.Forms.OpenFileDialog openFileDialog1;
        System.Windows.Forms.RichTextBox richTextBox_RTCevents;
        System.Windows.Forms.StatusStrip statusStrip1;
        /// <summary>
        /// Banner for demonstration mode; MainForm_Load hides it once registration reports days
        /// left.
        /// </summary>
        TextBox txtDemonstration;
        /// <summary>
        /// Path of the CSV file to import; ImportJobCards reads its text when an import starts, and
        /// the button beside it fills it from a file picker.
        /// </summary>
        DevExpress.XtraEditors.ButtonEdit txtFileName;
        DevExpress.XtraTab.XtraTabControl xtraTabControl1;
        System.Windows.Forms.MenuStrip menuStrip1;
        System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        System.Windows.Forms.ToolStripMenuItem registerToolStripMenuItem;
        System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        DevExpress.XtraTab.XtraTabPage xtraTabPage1;
        DevExpress.XtraEditors.SimpleButton btnImport;
        DevExpress.XtraTab.XtraTabPage xtraTabPage2;
        #endregion

        #region Constructor
        /// <summary>
        /// Builds the designer controls only; connections and registration are set up later, in
        /// MainForm_Load.
        /// </summary>
        public MainForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
        #endregion

        #region Main Method

        /// <summary>
        /// The UI thread must be a single-threaded apartment for the file dialog and other
        /// COM-based Windows Forms controls to work.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Runs the message loop until the main form closes or Application.Exit is called from
            // the load checks or the menus.
            Application.Run(new MainForm());
        }

        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Owned components are disposed only on an explicit Dispose call, not when reached
            // from finalization.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.label2 = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.txtFileName = new DevExpress.XtraEditors.ButtonEdit();
            this.xtraTabControl1 = new DevExpress.XtraTab.XtraTabControl();
            this.xtraTabPage1 = new DevExpress.XtraTab.XtraTabPage();
            this.richTextBox_RTCevents = new System.Windows.Forms.RichTextBox();
            this.xtraTabPage2 = new DevExpress.XtraTab.XtraTabPage();
            this.txtDemonstration = new System.Windows.Forms.TextBox();
            this.bar2 = new DevExpress.XtraBars.Bar();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.barAndDockingController1 = new DevExpress.XtraBars.BarAndDockingController(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barSubItem1 = new DevExpress.XtraBars.BarSubItem();
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
            this.barSubItem2 = new DevExpress.XtraBars.BarSubItem();
            this.barButtonItem3 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem4 = new DevExpress.XtraBars.BarButtonItem();
            this.bar3 = new DevExpress.XtraBars.Bar();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.registerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnImport = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtFileName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).BeginInit();
            this.xtraTabControl1.SuspendLayout();
            this.xtraTabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).BeginInit();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 33);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(32, 18);
            this.label2.TabIndex = 9;
            this.label2.Text = "File :";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.statusStrip1.Location = new System.Drawing.Point(0, 690);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.statusStrip1.Size = new System.Drawing.Size(986, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 63;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // txtFileName
            // 
            this.txtFileName.EditValue = "";
            this.txtFileName.Location = new System.Drawing.Point(37, 31);
            this.txtFileName.Name = "txtFileName";
            this.txtFileName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.txtFileName.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.txtFileName.Properties.LookAndFeel.UseWindowsXPTheme = true;
            this.txtFileName.Size = new System.Drawing.Size(479, 20);
            this.txtFileName.TabIndex = 64;
            this.txtFileName.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.txtFileName_ButtonClick);
            // 
            // xtraTabControl1
            // 
            this.xtraTabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.xtraTabControl1.HeaderLocation = DevExpress.XtraTab.TabHeaderLocation.Bottom;
            this.xtraTabControl1.Location = new System.Drawing.Point(6, 57);
            this.xtraTabControl1.LookAndFeel.UseDefaultLookAndFeel = false;
            this.xtraTabControl1.LookAndFeel.UseWindowsXPTheme = true;
            this.xtraTabControl1.Name = "xtraTabControl1";
            this.xtraTabControl1.PaintStyleName = "WindowsXP";
            this.xtraTabControl1.SelectedTabPage = this.xtraTabPage1;
            this.xtraTabControl1.Size = new System.Drawing.Size(975, 621);
            this.xtraTabControl1.TabIndex = 65;
            this.xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage1});
            // 
            // xtraTabPage1
            // 
            this.xtraTabPage1.Controls.Add(this.richTextBox_RTCevents);
            this.xtraTabPage1.Name = "xtraTabPage1";
            this.xtraTabPage1.Size = new System.Drawing.Size(967, 593);
            this.xtraTabPage1.Text = "Import Log";
            // 
            // richTextBox_RTCevents
            // 
            this.richTextBox_RTCevents.BackColor = System.Drawing.Color.White;
            this.richTextBox_RTCevents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox_RTCevents.Location = new System.Drawing.Point(0, 0);
            this.richTextBox_RTCevents.MaxLength = 5000;
            this.richTextBox_RTCevents.Name = "richTextBox_RTCevents";
            this.richTextBox_RTCevents.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
            this.richTextBox_RTCevents.Size = new System.Drawing.Size(967, 593);
            this.richTextBox_RTCevents.TabIndex = 0;
            this.richTextBox_RTCevents.Text = "";
            // 
            // xtraTabPage2
            // 
            this.xtraTabPage2.Name = "xtraTabPage2";
            this.xtraTabPage2.Size = new System.Drawing.Size(0, 0);
            // 
            // txtDemonstration
            // 
            this.txtDemonstration.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.txtDemonstration.Enabled = false;
            this.txtDemonstration.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDemonstration.ForeColor = System.Drawing.Color.Black;
            this.txtDemonstration.Location = new System.Drawing.Point(324, 2);
            this.txtDemonstration.Name = "txtDemonstration";
            this.txtDemonstration.ReadOnly = true;
            this.txtDemonstration.Size = new System.Drawing.Size(310, 20);
            this.txtDemonstration.TabIndex = 66;
            this.txtDemonstration.Text = "Demonstration Mode - Only 5 Line Imports Supported";
            // 
            // bar2
            // 
            this.bar2.BarName = "Main menu";
            this.bar2.DockCol = 0;
            this.bar2.DockRow = 0;
            this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar2.OptionsBar.AllowQuickCustomization = false;
            this.bar2.OptionsBar.DisableClose = true;
            this.bar2.OptionsBar.DisableCustomization = true;
            this.bar2.OptionsBar.DrawDragBorder = false;
            this.bar2.OptionsBar.MultiLine = true;
            this.bar2.OptionsBar.UseWholeRow = true;
            this.bar2.Text = "Main menu";
            // 
            // barManager1
            // 
            this.barManager1.Controller = this.barAndDockingController1;
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barSubItem1,
            this.barButtonItem1,
            this.barButtonItem2,
            this.barSubItem2,
            this.barButtonItem3,
            this.barButtonItem4});
            this.barManager1.MainMenu = this.bar3;
            this.barManager1.MaxItemId = 6;
            // 
            // barAndDockingController1
            // 
            this.barAndDockingController1.PaintStyleName = "WindowsXP";
            this.barAndDockingController1.PropertiesDocking.ViewStyle = DevExpress.XtraBars.Docking2010.Views.DockingViewStyle.Light;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.barManager1;
            this.barDockControlTop.Size = new System.Drawing.Size(986, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 712);
            this.barDockControlBottom.Manager = this.barManager1;
            this.barDockControlBottom.Size = new System.Drawing.Size(986, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Manager = this.barManager1;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 712);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(986, 0);
            this.barDockControlRight.Manager = this.barManager1;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 712);
            // 
            // barSubItem1
            // 
            this.barSubItem1.Caption = "File";
            this.barSubItem1.Id = 0;
            this.barSubItem1.Name = "barSubItem1";
            // 
            // barButtonItem1
            // 
            this.barButtonItem1.Caption = "Register";
            this.barButtonItem1.Id = 1;
            this.barButtonItem1.ImageOptions.Image = global::JobCardImport.Properties.Resources.Apply_16x16;
            this.barButtonItem1.Name = "barButtonItem1";
            // 
            // barButtonItem2
            // 
            this.barButtonItem2.Caption = "Exit";
            this.barButtonItem2.Id = 2;
            this.barButtonItem2.ImageOptions.Image = global::JobCardImport.Properties.Resources.Close_16x16;
            this.barButtonItem2.Name = "barButtonItem2";
            // 
            // barSubItem2
            // 
            this.barSubItem2.Caption = "Help";
            this.barSubItem2.Id = 3;
            this.barSubItem2.Name = "barSubItem2";
            // 
            // barButtonItem3
            // 
            this.barButtonItem3.Caption = "About";
            this.barButtonItem3.Id = 4;
            this.barButtonItem3.ImageOptions.Image = global::JobCardImport.Properties.Resources.Index_16x16;
            this.barButtonItem3.Name = "barButtonItem3";
            // 
            // barButtonItem4
            // 
            this.barButtonItem4.Caption = "File Specification";
            this.barButtonItem4.Id = 5;
            this.barButtonItem4.ImageOptions.Image = global::JobCardImport.Properties.Resources.ConvertToParagraphs_16x16;
            this.barButtonItem4.Name = "barButtonItem4";
            // 
            // bar3
            // 
            this.bar3.BarName = "Main menu";
            this.bar3.DockCol = 0;
            this.bar3.DockRow = 0;
            this.bar3.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar3.OptionsBar.MultiLine = true;
            this.bar3.OptionsBar.UseWholeRow = true;
            this.bar3.Text = "Main menu";
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(986, 24);
            this.menuStrip1.TabIndex = 71;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.registerToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // registerToolStripMenuItem
            // 
            this.registerToolStripMenuItem.Name = "registerToolStripMenuItem";
            this.registerToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
            this.registerToolStripMenuItem.Text = "Register";
            this.registerToolStripMenuItem.Click += new System.EventHandler(this.registerToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // btnImport
            // 
            this.btnImport.Location = new System.Drawing.Point(522, 29);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(75, 23);
            this.btnImport.TabIndex = 76;
            this.btnImport.Text = "Import";
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(986, 712);
            this.Controls.Add(this.btnImport);
            this.Controls.Add(this.txtDemonstration);
            this.Controls.Add(this.xtraTabControl1);
            this.Controls.Add(this.txtFileName);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("MainForm.IconOptions.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1000, 742);
            this.MinimumSize = new System.Drawing.Size(984, 742);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Job Card Import for Sage Evolution";
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtFileName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
            this.xtraTabControl1.ResumeLayout(false);
            this.xtraTabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).EndInit();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region Event Driven Methods

        /// <summary>
        /// Opens the SDK connections used by ImportJobCards, in this order: the common database,
        /// then the licence, then the company database. Exceptions are written to the log instead
        /// of being thrown, so a failed connection is signalled only by the message box after the
        /// try.
        /// </summary>
        void Connect()
        {
            // Points the log at the rich text box with hour:minute:second time stamps. It runs
            // before the try so the connection errors below can be written to the pane.
            Log.Initialize(richTextBox_RTCevents, this, "HH:mm:ss", false);
            try
            {
                // Create Pastel Evolution common database Connection
                DatabaseContext.CreateCommonDBConnection(commonCon);
                // Set Tech EVO License
                DatabaseContext.SetLicense(VersionInfo.SerialNumber, VersionInfo.AuthKey);
                // Define singleton class to use for creating business objects and executing executing custom code
                DatabaseContext.CreateConnection(evoCon);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            // Checked whether or not an exception was caught above, so the user sees the same
            // message for any failed connection.
            if (!DatabaseContext.IsConnectionOpen)
                MessageBox.Show("Failed to connect to SQL server, please ensure your network cable is plugged in");
        }

        /// <summary>
        /// Runs once when the form loads and sets up what the import needs: the version in the
        /// title, the two connection strings, the backup confirmation and the registration days.
        /// Closing the database dialog without both connections, or cancelling the backup prompt,
        /// exits the application. Any other exception is shown to the user and the Import button is
        /// enabled.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // Appends the application's product version to the window title.
            Text = Text + " v" + Application.ProductVersion;
            try
            {
                // Log writes during load go through this console setup; Connect re-initialises the
                // log onto the rich text box at each import.
                Log.InitializeForConsole();
                Log.Write("---------------------------------------------------- Application Launched -----------------------------------------------------");
                // ShowDialog blocks until the user closes the selection dialog; its SqlCon and
                // CommonSqlCon properties are read afterwards.
                frmSelectEvoDB f = new frmSelectEvoDB();
                f.ShowDialog();
                // Both connections are needed. The return matters because Application.Exit only
                // asks the application to close and does not stop the rest of this method from
                // running.
                if (f.SqlCon == null || f.CommonSqlCon == null)
                {
                    Application.Exit();
                    return;
                }

                // The company connection string is logged and kept for Connect.
                evoCon = f.SqlCon.ConnectionString;
                Log.Write("Evolution Connection: [" + evoCon + "]");

                // The builder lets the common connection borrow the company connection's server.
                // For example, a common connection with an empty data source and a company
                // connection on server SRV1 gives a common string with Data Source=SRV1 and the
                // common connection's other keys unchanged.
                SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(f.CommonSqlCon.ConnectionString);
                if (f.CommonSqlCon.DataSource == "")
                    csb.DataSource = f.SqlCon.DataSource;
                commonCon = csb.ConnectionString;
                Log.Write("Common Connection: [" + commonCon + "]");

                // Opens a further connection through the RenmeRix.Evolution context, given the
                // status strip. Its database name is the one the backup warning shows.
                RenmeRix.Evolution.DatabaseContext.CreateConnection(evoCon, statusStrip1);

                Log.Write("Showing DB backup warning...");
                // The warning names the company database so the user backs up the right one; OK
                // continues and Cancel exits.
                DialogResult Copy = MessageBox.Show("Please ensure you have created a backup of your Pastel Evolution SQL database called [" + RenmeRix.Evolution.DatabaseContext.DBConnection.Database + "] prior to continuing, once a backup has been made click \"Ok\"", Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                if (Copy == DialogResult.Cancel)
                {
                    Application.Exit();
                    return;
                }

                Log.Write("Retrieving Reg info...");
                // Days left for registration key JI. The loader reads Days to decide whether to
                // cut the file to five rows.
                Days = Registration.DaysLeft("JI", "", true);
                Log.Write($"Expires in {Days}");
                // With no days left the banner stays visible and imports are limited to five rows.
                if (Days > 0)
                    txtDemonstration.Visible = false;
            }
            catch (Exception ex)
            {
                // Load errors are shown but do not close the form, and the Import button is
                // enabled again.
                MessageBox.Show(ex.Message);
                btnImport.EnableThreadSafe(true);
            }
        }

        /// <summary>
        /// Opens a file picker limited to CSV files and copies the chosen path into the file box.
        /// </summary>
        private void txtFileName_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // Define the filter to use
            openFileDialog1.Filter = "CSV Files (*.csv)|*.csv";
            // Show the file dialog to the user
            openFileDialog1.ShowDialog();
            txtFileName.Text = openFileDialog1.FileName;
        }

        #endregion

        #region Import Job Card methods

        /// <summary>
        /// Reads the CSV file into a 58-column DataTable, making one row for each line that is
        /// neither blank nor a header, and fills the columns by field position. Returns null if any
        /// line could not become a row, after every such line has been logged. Otherwise it returns
        /// a copy sorted by JobCode, cut to five rows first when the application is unregistered. A
        /// file that cannot be read throws to the caller.
        /// </summary>
        private DataTable dtLoadJobCardInfo(FileInfo fi)
        {
            // Sets en-GB on the calling thread. ImportJobCards calls this on its own thread, so
            // that thread keeps en-GB for the rest of the import, replacing the en-ZA culture set
            // just before, and later culture-dependent parsing uses en-GB.
            CultureInfo cIN = new CultureInfo("en-GB");
            Thread.CurrentThread.CurrentCulture = cIN;
            Thread.CurrentThread.CurrentUICulture = cIN;

            // Column order must match the file's field order, because each line's fields are
            // assigned by position. GenerateDocNumber, TaxInclusive and PostingMethod are Int32,
            // so any value that is not an integer, including an empty one, fails the row. Every
            // other column is a string and is parsed later in ImportJobCards.
            DataTable dtJobCardInfo = new DataTable();
            dtJobCardInfo.Columns.Add("GenerateDocNumber", typeof(Int32));
            dtJobCardInfo.Columns.Add("JobCode", typeof(String));
            dtJobCardInfo.Columns.Add("JobDescription", typeof(String));
            dtJobCardInfo.Columns.Add("CustomerCode", typeof(String));
            dtJobCardInfo.Columns.Add("CustomerName", typeof(String));
            dtJobCardInfo.Columns.Add("StartDate", typeof(String));
            dtJobCardInfo.Columns.Add("CompletionDate", typeof(String));
            dtJobCardInfo.Columns.Add("DeliveryDate", typeof(String));
            dtJobCardInfo.Columns.Add("ClosingDate", typeof(String));
            dtJobCardInfo.Columns.Add("TaxInclusive", typeof(Int32));
            dtJobCardInfo.Columns.Add("PostingMethod", typeof(Int32));
            dtJobCardInfo.Columns.Add("WIPAccCode", typeof(String));
            dtJobCardInfo.Columns.Add("SalesAccCode", typeof(String));
            dtJobCardInfo.Columns.Add("COSAccCode", typeof(String));
            dtJobCardInfo.Columns.Add("RecovAccCode", typeof(String));
            dtJobCardInfo.Columns.Add("Address1", typeof(String));
            dtJobCardInfo.Columns.Add("Address2", typeof(String));
            dtJobCardInfo.Columns.Add("Address3", typeof(String));
            dtJobCardInfo.Columns.Add("Address4", typeof(String));
            dtJobCardInfo.Columns.Add("Address5", typeof(String));
            dtJobCardInfo.Columns.Add("Address6", typeof(String));
            dtJobCardInfo.Columns.Add("PAddress1", typeof(String));
            dtJobCardInfo.Columns.Add("PAddress2", typeof(String));
            dtJobCardInfo.Columns.Add("PAddress3", typeof(String));
            dtJobCardInfo.Columns.Add("PAddress4", typeof(String));
            dtJobCardInfo.Columns.Add("PAddress5", typeof(String));
            dtJobCardInfo.Columns.Add("PAddress6", typeof(String));
            dtJobCardInfo.Columns.Add("Message1", typeof(String));
            dtJobCardInfo.Columns.Add("Message2", typeof(String));
            dtJobCardInfo.Columns.Add("Message3", typeof(String));
            dtJobCardInfo.Columns.Add("Narration", typeof(String));
            dtJobCardInfo.Columns.Add("RepCode", typeof(String));
            dtJobCardInfo.Columns.Add("ProjectCode", typeof(String));
            dtJobCardInfo.Columns.Add("DelMethod", typeof(String));
            dtJobCardInfo.Columns.Add("DeliveryNote", typeof(String));
            dtJobCardInfo.Columns.Add("OrderNumber", typeof(String));
            dtJobCardInfo.Columns.Add("ExtOrderNumber", typeof(String));
            dtJobCardInfo.Columns.Add("FinalCheckBy", typeof(String));
            dtJobCardInfo.Columns.Add("AuthorisedBy", typeof(String));
            dtJobCardInfo.Columns.Add("QuotedAmount", typeof(String));
            dtJobCardInfo.Columns.Add("DiscountPerc", typeof(String));
            dtJobCardInfo.Columns.Add("IsTemplate", typeof(String));
            dtJobCardInfo.Columns.Add("LineReference", typeof(String));
            dtJobCardInfo.Columns.Add("Module", typeof(String));
            dtJobCardInfo.Columns.Add("TxTypeCode", typeof(String));
            dtJobCardInfo.Columns.Add("WarehouseCode", typeof(String));
            dtJobCardInfo.Columns.Add("ItemCode", typeof(String));
            dtJobCardInfo.Columns.Add("ItemDescription", typeof(String));
            dtJobCardInfo.Columns.Add("Quantity", typeof(String));
            dtJobCardInfo.Columns.Add("UnitPriceExclDisc", typeof(String));
            dtJobCardInfo.Columns.Add("LineDiscPerc", typeof(String));
            dtJobCardInfo.Columns.Add("TaxRateCode", typeof(String));
            dtJobCardInfo.Columns.Add("LineNote", typeof(String));
            dtJobCardInfo.Columns.Add("UnitCost", typeof(String));
            dtJobCardInfo.Columns.Add("BudgetUnitPriceExclDisc", typeof(String));
            dtJobCardInfo.Columns.Add("BudgetUnitCost", typeof(String));
            dtJobCardInfo.Columns.Add("UDFs", typeof(String));
            dtJobCardInfo.Columns.Add("Active", typeof(String));

            // Set by any line that fails to load. Loading carries on after a failure so that every
            // bad line is logged before null is returned.
            bool isError = false;
            try
            {
                using (StreamReader sr = new StreamReader(fi.FullName))
                {
                    string currentLine;

                    while ((currentLine = sr.ReadLine()) != null)
                    {
                        // Blank or whitespace-only lines are skipped rather than loaded as rows of
                        // empty fields.
                        if (currentLine.Trim() == string.Empty)
                        {
                            continue;
                        }
                        // A header is recognised by containing both of these column names,
                        // wherever it appears in the file, and is skipped.
                        if(currentLine.Contains("GenerateDocNumber") && currentLine.Contains("JobCode"))
                        {
                            continue;
                        }

                        // Splits on every comma with no handling of quotes, so a field value
                        // cannot contain a comma. For example, a line of 58 comma-separated values
                        // gives 58 fields, one per column.
                        string[] Fields = currentLine.Split(new char[] { ',' });
                        DataRow dr = dtJobCardInfo.NewRow();
                        try
                        {
                            // ItemArray assigns fields to columns in order. A line with more than
                            // 58 fields throws. A shorter line leaves the trailing columns unset,
                            // and ImportJobCards later reads those as empty strings.
                            dr.ItemArray = Fields;
                            dtJobCardInfo.Rows.Add(dr);
                        }
                        catch (Exception ex)
                        {
                            // The exception text goes to the log in the error colour, and the row
                            // is not added.
                            Log.Write(ex.Message, Bad, "dtLoadJobCardInfo", "", false);
                            isError = true;
                        }
                    }

                    sr.Close();
                }
            }
            catch (Exception)
            {
                throw; // a file that cannot be read is reported, not taken as empty
            }

            // When unregistered (Days 0 or less), only the first five loaded rows are kept, in
            // file order and before sorting. Example: with 8 rows, index 5 is removed three times,
            // leaving rows 0 to 4. The cap counts rows, not jobs, so a job's later lines can be
            // cut off.
            if (Days <= 0)
            {
                int MaxRows = 5;
                Log.Write("Application is not registered, ignoring all lines past the 5th line in the file...", Color.Green, "dtLoadJobCardInfo", "", false);
                // Writes an empty line to the log as a separator after the notice.
                Log.Write("", Color.Black, "dtLoadJobCardInfo", "", false);
                while (dtJobCardInfo.Rows.Count > MaxRows)
                    dtJobCardInfo.Rows.RemoveAt(MaxRows);
            }

            // Sorting by JobCode puts each job's rows together, and ToTable returns them in that
            // order. ImportJobCards takes a job's header fields from the first of its rows in this
            // sorted copy.
            DataView dv = dtJobCardInfo.DefaultView;
            dv.Sort = "JobCode";
            dv.ApplyDefaultSort = true;

            // Null means at least one line failed to load, even if other rows loaded.
            if (isError)
                return null;
            else
                return dv.ToTable();
        }
        
        /// <summary>
        /// Runs on the import thread. It reconnects, confirms with the user, then loads the file
        /// and imports it inside one SDK transaction. Each distinct JobCode is handled once: the
        /// header comes from its first row, and every row with that code becomes a job line. Any
        /// exception in loading or importing rolls back the transaction and logs that nothing was
        /// imported. The completion message is logged after a commit and after a rollback alike.
        /// </summary>
        private void ImportJobCards()
        {
            // en-ZA with yyyy/MM/dd short dates and '.' as the decimal separator for numbers and
            // currency. dtLoadJobCardInfo later replaces it with en-GB on this thread.
            CultureInfo zaCulture = new CultureInfo("en-ZA")
            {
                DateTimeFormat = { ShortDatePattern = "yyyy/MM/dd" },
                NumberFormat =
                {
                    NumberDecimalSeparator = ".",
                    CurrencyDecimalSeparator = ".",
                    CurrencySymbol = "R"
                }
            };
            Thread.CurrentThread.CurrentCulture = zaCulture;
            Thread.CurrentThread.CurrentUICulture = zaCulture;
                        
            // Each import starts with a cleared log and fresh connections from Connect, even
            // before the file path is checked.
            Log.Clear();
            Connect();
            // With no file selected, focus goes back to the file box and nothing is imported. The
            // completion message and the button re-enable at the end of this method are skipped,
            // and btnImport_Click restores the button.
            if (txtFileName.Text.Trim() == string.Empty)
            {
                System.Windows.Forms.MessageBox.Show("Please select a file to import transactions from", this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                txtFileName.Select();
            }
            else
            {
                // Answering No returns at once. The button comes back through the finally in
                // btnImport_Click, because the re-enable at the end of this method is skipped.
                DialogResult Answer;
                Answer = System.Windows.Forms.MessageBox.Show("Are you sure you would like to import the selected files job cards?", this.Text, MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                if (Answer == System.Windows.Forms.DialogResult.No)
                    return;

                if (!(txtFileName.Text.Trim().Equals("")))
                {
                    try
                    {
                        try
                        {
                            // Everything from here to the commit runs in one SDK transaction, so
                            // jobs saved earlier in the loop are undone if a later job or line
                            // fails.
                            DatabaseContext.BeginTran();
                            Cursor.Current = Cursors.WaitCursor;

                            FileInfo f = new FileInfo(txtFileName.Text);
                            DataTable dtJobCards = dtLoadJobCardInfo(f);
                            // Both early stops go through the catch below, so the transaction is
                            // rolled back and the log says nothing was imported.
                            if (dtJobCards == null)
                                throw new Exception("The selected file has lines that could not be loaded");

                            // Zero rows come from a file holding only blank or header lines. The
                            // user is told, and the throw then leads to the rollback.
                            if (dtJobCards.Rows.Count == 0)
                            {
                                System.Windows.Forms.MessageBox.Show("The selected file is empty", this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                                throw new Exception("The selected file is empty");
                            }

                            // Job codes already handled. A later row with the same code is
                            // skipped, because the first row for that code already imported all
                            // its lines through Select. Example: rows A, A, B import job A with
                            // two lines, then job B with one.
                            ArrayList ProcesedJobs = new ArrayList();
                            foreach (DataRow drJob in dtJobCards.Rows)
                            {
                                //Check if the job has been created, if so update instead of inserting new
                                string JobCode = drJob["JobCode"].ToString();
                                if (!ProcesedJobs.Contains(JobCode))
                                {
                                    Log.Write("Current Job: [" + JobCode + "] ", Color.Blue, "ImportJobCards", "", false);
                                    ProcesedJobs.Add(JobCode);

                                    // GenerateDocNumber 0 means find-or-create by code. Any other
                                    // value always creates a new job with the file's code. Loaded
                                    // rows always hold an integer here, because the column is
                                    // Int32 and a bad value would have failed the load.
                                    int GenerateDocNumber = int.Parse(drJob["GenerateDocNumber"].ToString());
                                    Pastel.Evolution.JobCard job;
                                    if (GenerateDocNumber == 0)
                                    {
                                        // -1 means no job has this code yet. Otherwise the
                                        // existing job is reopened by its ID and only gains new
                                        // lines.
                                        int jobID = JobCard.FindByCode(JobCode);
                                        if (jobID == -1)
                                        {
                                            //Job does not exist
                                            // Construct the job header information
                                            Log.Write("Creating Job: [" + JobCode + "] ", Info, "ImportJobCards", "", false);
                                            // A new job is saved with only its code first, and
                                            // saved again once the header fields below are set.
                                            job = new JobCard();
                                            // Assign the account code
                                            job.Code = JobCode;
                                            job.Save();

                                            if (drJob["JobDescription"].ToString().Trim() != string.Empty)
                                                job.Description = drJob["JobDescription"].ToString();
                                            // The customer comes from CustomerCode. Its default
                                            // delivery and postal addresses are the fallbacks when
                                            // the file's address columns are empty.
                                            job.Account = new Customer(drJob["CustomerCode"].ToString());
                                            // Dates are read through the GetDate helper on the
                                            // row; the other three dates also pass StartDate as a
                                            // second column name.
                                            job.Started = drJob.GetDate("StartDate");
                                            job.CompletionDate = drJob.GetDate("CompletionDate", "StartDate");
                                            job.DeliveryDate = drJob.GetDate("DeliveryDate", "StartDate");
                                            job.ClosingDate = drJob.GetDate("ClosingDate", "StartDate");
                                            // PostingMethod and TaxInclusive are stored as their
                                            // text in user fields, and bTaxPerLineEntry is set to
                                            // 1 for every job created here.
                                            job.UserFields["iPostingMethod"] = drJob["PostingMethod"].ToString();
                                            job.UserFields["bInclusiveEntry"] = drJob["TaxInclusive"].ToString();
                                            job.UserFields["bTaxPerLineEntry"] = 1;

                                            // An empty WIP code leaves the WIP account field
                                            // untouched.
                                            if (drJob["WIPAccCode"].ToString().Trim() != string.Empty)
                                            {
                                                // The WIP account must be an asset-type account at
                                                // level 0 or 2 with this code. Apostrophes in the
                                                // code are doubled so the code stays inside the SQL
                                                // literal; for example, A'B becomes 'A''B'.
                                                string GetAccountIDSQL = "SELECT AccountLink FROM Accounts WHERE ((AccountLevel in (0,2))) "
                                                                       + "AND ((Account_type ='Current Asset') OR (Account_type ='Fixed Asset') OR (Account_type ='Shareholders Loan') OR (Account_type ='Investments') OR (Account_type ='Other Fixed Assets') OR (Account_type ='Inventory') OR (Account_type ='Accounts Receivable') OR (Account_type ='Non Current Asset') OR (Account_type ='Intangible Asset')) "
                                                                       + "AND Master_Sub_Account = '" + drJob["WIPAccCode"]?.ToString().Replace("'", "''") + "' ";
                                                try
                                                {
                                                    // Any exception from the query or from the integer
                                                    // parse is reported as WIP account not found, and
                                                    // that stops the import.
                                                    int AccountID = int.Parse(DatabaseContext.ExecuteCommandScalar(GetAccountIDSQL).ToString());
                                                    job.UserFields["iAccountsIdWIP"] = AccountID;
                                                }
                                                catch
                                                {
                                                    throw new Exception("WIP Account with AccountCode = '" + drJob["WIPAccCode"]?.ToString() + "' not found");
                                                }
                                            }
                                            if (drJob["SalesAccCode"].ToString().Trim() != string.Empty)
                                            {
                                                // Sales, COS and recovery accounts are found by code
                                                // alone, with no account type filter. -1 means no
                                                // match and stops the import.
                                                int AccountID = GLAccount.Find("Master_Sub_Account = '" + drJob["SalesAccCode"]?.ToString().Replace("'", "''") + "'");
                                                if (AccountID == -1)
                                                    throw new Exception("Sales Account with AccountCode = '" + drJob["SalesAccCode"]?.ToString() + "' not found");
                                                job.UserFields["iAccountsIdSales"] = AccountID;
                                            }
                                            if (drJob["COSAccCode"].ToString().Trim() != string.Empty)
                                            {
                                                int AccountID = GLAccount.Find("Master_Sub_Account = '" + drJob["COSAccCode"]?.ToString().Replace("'", "''") + "'");
                                                if (AccountID == -1)
                                                    throw new Exception("COS Account with AccountCode = '" + drJob["COSAccCode"]?.ToString() + "' not found");
                                                job.UserFields["iAccountsIdCOS"] = AccountID;
                                            }
                                            if (drJob["RecovAccCode"].ToString().Trim() != string.Empty)
                                            {
                                                // The recovery account is looked up in the same way
                                                // as the COS account.
                                                int AccountID = GLAccount.Find("Master_Sub_Account = '" + drJob["RecovAccCode"]?.ToString().Replace("'", "''") + "'");
                                                if (AccountID == -1)
                                                    throw new Exception("Recovery Account with AccountCode = '" + drJob["RecovAccCode"]?.ToString() + "' not found");
                                                job.UserFields["iAccountsIdRecovery"] = AccountID;
                                            }

                                            //Line & Message Fields
                                            if (drJob["Address1"].ToString().Trim() != string.Empty)
                                            {
                                                // The file's delivery address is used only when its
                                                // first line is filled, and Address6 becomes the
                                                // postal code. With Address1 empty, Address2 to
                                                // Address6 are ignored and the customer's default
                                                // delivery address is used.
                                                Address DeliveryToAddress = new Address();
                                                DeliveryToAddress.Line1 = drJob["Address1"].ToString();
                                                DeliveryToAddress.Line2 = drJob["Address2"].ToString();
                                                DeliveryToAddress.Line3 = drJob["Address3"].ToString();
                                                DeliveryToAddress.Line4 = drJob["Address4"].ToString();
                                                DeliveryToAddress.Line5 = drJob["Address5"].ToString();
                                                DeliveryToAddress.PostalCode = drJob["Address6"].ToString();
                                                job.DeliverTo = DeliveryToAddress;
                                            }
                                            else
                                            {
                                                job.DeliverTo = job.Account.DefaultDeliveryAddress;
                                            }
                                            // The invoice address follows the same rule: PAddress1
                                            // decides, PAddress6 is the postal code, and the
                                            // customer's postal address is the fallback.
                                            if (drJob["PAddress1"].ToString().Trim() != string.Empty)
                                            {
                                                Address InvoiceToAddress = new Address();
                                                InvoiceToAddress.Line1 = drJob["PAddress1"].ToString();
                                                InvoiceToAddress.Line2 = drJob["PAddress2"].ToString();
                                                InvoiceToAddress.Line3 = drJob["PAddress3"].ToString();
                                                InvoiceToAddress.Line4 = drJob["PAddress4"].ToString();
                                                InvoiceToAddress.Line5 = drJob["PAddress5"].ToString();
                                                InvoiceToAddress.PostalCode = drJob["PAddress6"].ToString();
                                                job.InvoiceTo = InvoiceToAddress;
                                            }
                                            else
                                            {
                                                job.InvoiceTo = job.Account.PostalAddress;
                                            }
                                            // The message fields are copied as text, empty values
                                            // included.
                                            job.UserFields["cMessage1"] = drJob["Message1"].ToString();
                                            job.UserFields["cMessage2"] = drJob["Message2"].ToString();
                                            job.UserFields["cMessage3"] = drJob["Message3"].ToString();

                                            job.Narration = drJob["Narration"].ToString();
                                            if (drJob["DelMethod"].ToString().Trim() != string.Empty)
                                            {
                                                // The delivery method is matched on its Method text;
                                                // -1 stops the import.
                                                int MethodID = DeliveryMethod.Find("Method = '" + drJob["DelMethod"]?.ToString().Replace("'", "''") + "'");
                                                if (MethodID == -1)
                                                    throw new Exception("Delivery Method with Method = '" + drJob["DelMethod"]?.ToString() + "' not found");
                                                job.UserFields["iDeliveryMethodID"] = MethodID;
                                            }
                                            job.UserFields["cDeliveryNoteNo"] = drJob["DeliveryNote"].ToString();
                                            job.UserFields["cOrderNo"] = drJob["OrderNumber"].ToString();
                                            job.ExtOrderNo = drJob["ExtOrderNumber"].ToString();
                                            job.UserFields["cFinalCheck"] = drJob["FinalCheckBy"].ToString();
                                            job.UserFields["cAuthorised"] = drJob["AuthorisedBy"].ToString();

                                            // QuotedAmount is optional. IsTemplate is not: an
                                            // empty value fails int.Parse and the whole import
                                            // rolls back.
                                            if (drJob["QuotedAmount"].ToString().Trim() != string.Empty)
                                                job.UserFields["fQuoteAmount"] = double.Parse(drJob["QuotedAmount"].ToString());
                                            job.UserFields["bIsTemplate"] = int.Parse(drJob["IsTemplate"].ToString());

                                            // UDFs holds name=value pairs separated by semicolons.
                                            // Example: A=1;B=x sets user field A to 1 and B to x.
                                            // Each entry needs an '='. An entry without one,
                                            // including the empty entry left by a trailing ';',
                                            // throws and rolls back the import. Text after a
                                            // second '=' is dropped, so A=1=2 sets A to 1.
                                            string UDFs = drJob["UDFs"].ToString();
                                            if (UDFs.Trim() != string.Empty)
                                            {
                                                string[] UDFList;
                                                string[] EachUDF;

                                                UDFList = UDFs.Split(new char[] { ';' });
                                                foreach (String UDF in UDFList)
                                                {
                                                    EachUDF = UDF.Split(new char[] { '=' });

                                                    string NameUDF = EachUDF[0];
                                                    string ValueUDF = EachUDF[1];
                                                    job.UserFields[NameUDF] = ValueUDF;
                                                }
                                            }

                                            // Second save of the new job, now with its header
                                            // fields filled in.
                                            job.Save();
                                        }
                                        else
                                        {
                                            Log.Write("Updating Job: [" + JobCode + "] ", Info, "ImportJobCards", "", false);
                                            // Reopening keeps the existing header; none of the
                                            // file's header columns are applied to this job.
                                            job = new JobCard(jobID);
                                        }
                                    }
                                    else
                                    {
                                        // Non-zero GenerateDocNumber creates a new job without
                                        // first looking up the code. Its header is handled as in
                                        // the find-or-create branch above.
                                        job = new JobCard();
                                        // Assign the account code
                                        job.Code = JobCode;
                                        job.Save();
                                        Log.Write("Creating Job: [" + JobCode + "]", Info, "ImportJobCards", "", false);

                                        if (drJob["JobDescription"].ToString().Trim() != string.Empty)
                                            job.Description = drJob["JobDescription"].ToString();
                                        job.Account = new Customer(drJob["CustomerCode"].ToString());
                                        job.Started = drJob.GetDate("StartDate");
                                        job.CompletionDate = drJob.GetDate("CompletionDate", "StartDate");
                                        job.DeliveryDate = drJob.GetDate("DeliveryDate", "StartDate");
                                        job.ClosingDate = drJob.GetDate("ClosingDate", "StartDate");
                                        job.UserFields["iPostingMethod"] = drJob["PostingMethod"].ToString();
                                        job.UserFields["bInclusiveEntry"] = drJob["TaxInclusive"].ToString();
                                        job.UserFields["bTaxPerLineEntry"] = 1;

                                        if (drJob["WIPAccCode"].ToString().Trim() != string.Empty)
                                        {
                                            // The same WIP account query as in the branch above,
                                            // built with string.Format instead of concatenation.
                                            string GetAccountIDSQL = string.Format(@"SELECT AccountLink 
                                                                               FROM Accounts 
                                                                                WHERE ((AccountLevel in (0,2))) 
                                                                                 AND ((Account_type ='Current Asset') OR 
                                                                                      (Account_type ='Fixed Asset') OR 
                                                                                      (Account_type ='Shareholders Loan') OR 
                                                                                      (Account_type ='Investments') OR 
                                                                                      (Account_type ='Other Fixed Assets') OR 
                                                                                      (Account_type ='Inventory') OR 
                                                                                      (Account_type ='Accounts Receivable') OR 
                                                                                      (Account_type ='Non Current Asset') OR 
                                                                                      (Account_type ='Intangible Asset')) 
                                                                                 AND Master_Sub_Account = '{0}' ", drJob["WIPAccCode"].ToString().Replace("'", "''"));
                                            try
                                            {
                                                // Any exception from the query or the parse is
                                                // turned into the WIP not-found message below.
                                                int AccountID = int.Parse(DatabaseContext.ExecuteCommandScalar(GetAccountIDSQL).ToString());
                                                job.UserFields["iAccountsIdWIP"] = AccountID;
                                            }
                                            catch
                                            {
                                                throw new Exception("WIP Account with AccountCode = '" + drJob["WIPAccCode"]?.ToString() + "' not found");
                                            }
                                        }
                                        if (drJob["SalesAccCode"].ToString().Trim() != string.Empty)
                                        {
                                            int AccountID = GLAccount.Find("Master_Sub_Account = '" + drJob["SalesAccCode"]?.ToString().Replace("'", "''") + "'");
                                            if (AccountID == -1)
                                                throw new Exception("Sales Account with AccountCode = '" + drJob["SalesAccCode"]?.ToString() + "' not found");
                                            job.UserFields["iAccountsIdSales"] = AccountID;
                                        }
                                        if (drJob["COSAccCode"].ToString().Trim() != string.Empty)
                                        {
                                            int AccountID = GLAccount.Find("Master_Sub_Account = '" + drJob["COSAccCode"]?.ToString().Replace("'", "''") + "'");
                                            if (AccountID == -1)
                                                throw new Exception("COS Account with AccountCode = '" + drJob["COSAccCode"]?.ToString() + "' not found");
                                            job.UserFields["iAccountsIdCOS"] = AccountID;
                                        }
                                        if (drJob["RecovAccCode"].ToString().Trim() != string.Empty)
                                        {
                                            int AccountID = GLAccount.Find("Master_Sub_Account = '" + drJob["RecovAccCode"]?.ToString().Replace("'", "''") + "'");
                                            if (AccountID == -1)
                                                throw new Exception("Recovery Account with AccountCode = '" + drJob["RecovAccCode"]?.ToString() + "' not found");
                                            job.UserFields["iAccountsIdRecovery"] = AccountID;
                                        }

                                        //Line & Message Fields
                                        if (drJob["Address1"].ToString().Trim() != string.Empty)
                                        {
                                            Address DeliveryToAddress = new Address();
                                            DeliveryToAddress.Line1 = drJob["Address1"].ToString();
                                            DeliveryToAddress.Line2 = drJob["Address2"].ToString();
                                            DeliveryToAddress.Line3 = drJob["Address3"].ToString();
                                            DeliveryToAddress.Line4 = drJob["Address4"].ToString();
                                            DeliveryToAddress.Line5 = drJob["Address5"].ToString();
                                            DeliveryToAddress.PostalCode = drJob["Address6"].ToString();
                                            job.DeliverTo = DeliveryToAddress;
                                        }
                                        else
                                        {
                                            job.DeliverTo = job.Account.DefaultDeliveryAddress;
                                        }
                                        if (drJob["PAddress1"].ToString().Trim() != string.Empty)
                                        {
                                            Address InvoiceToAddress = new Address();
                                            InvoiceToAddress.Line1 = drJob["PAddress1"].ToString();
                                            InvoiceToAddress.Line2 = drJob["PAddress2"].ToString();
                                            InvoiceToAddress.Line3 = drJob["PAddress3"].ToString();
                                            InvoiceToAddress.Line4 = drJob["PAddress4"].ToString();
                                            InvoiceToAddress.Line5 = drJob["PAddress5"].ToString();
                                            InvoiceToAddress.PostalCode = drJob["PAddress6"].ToString();
                                            job.InvoiceTo = InvoiceToAddress;
                                        }
                                        else
                                        {
                                            job.InvoiceTo = job.Account.PostalAddress;
                                        }
                                        job.UserFields["cMessage1"] = drJob["Message1"].ToString();
                                        job.UserFields["cMessage2"] = drJob["Message2"].ToString();
                                        job.UserFields["cMessage3"] = drJob["Message3"].ToString();

                                        job.Narration = drJob["Narration"].ToString();
                                        if (drJob["DelMethod"].ToString().Trim() != string.Empty)
                                        {
                                            int MethodID = DeliveryMethod.Find("Method = '" + drJob["DelMethod"]?.ToString().Replace("'", "''") + "'");
                                            if (MethodID == -1)
                                                throw new Exception("Delivery Method with Method = '" + drJob["DelMethod"]?.ToString() + "' not found");
                                            job.UserFields["iDeliveryMethodID"] = MethodID;
                                        }
                                        job.UserFields["cDeliveryNoteNo"] = drJob["DeliveryNote"].ToString();
                                        job.UserFields["cOrderNo"] = drJob["OrderNumber"].ToString();
                                        job.ExtOrderNo = drJob["ExtOrderNumber"].ToString();
                                        job.UserFields["cFinalCheck"] = drJob["FinalCheckBy"].ToString();
                                        job.UserFields["cAuthorised"] = drJob["AuthorisedBy"].ToString();

                                        if (drJob["QuotedAmount"].ToString().Trim() != string.Empty)
                                            job.UserFields["fQuoteAmount"] = double.Parse(drJob["QuotedAmount"].ToString());
                                        job.UserFields["bIsTemplate"] = int.Parse(drJob["IsTemplate"].ToString());

                                        string UDFs = drJob["UDFs"].ToString();
                                        if (UDFs.Trim() != string.Empty)
                                        {
                                            string[] UDFList;
                                            string[] EachUDF;

                                            UDFList = UDFs.Split(new char[] { ';' });
                                            foreach (String UDF in UDFList)
                                            {
                                                EachUDF = UDF.Split(new char[] { '=' });

                                                string NameUDF = EachUDF[0];
                                                string ValueUDF = EachUDF[1];
                                                job.UserFields[NameUDF] = ValueUDF;
                                            }
                                        }

                                        // Only this branch sets the SDK posting method to line
                                        // account links. The find-or-create branch sets only the
                                        // iPostingMethod user field.
                                        job.PostingMethod = Pastel.Evolution.JobPostingMethod.JobLineAccountLinks;
                                        job.Save();
                                    }

                                    //Import the lines
                                    int Counter = 0;
                                    // Set when any of this job's lines is marked Active. The job's
                                    // Active flag is then taken from it, so a reopened job becomes
                                    // inactive unless one of its file lines is marked Active.
                                    bool IsActive = false;
                                    // Collects every row for this job, not only the current one.
                                    // Doubling quotes keeps a code that contains an apostrophe
                                    // valid in the filter expression.
                                    DataRow[] drLines = dtJobCards.Select("JobCode = '" + JobCode.Replace("'", "''") + "'");
                                    foreach (DataRow dr in drLines)
                                    {
                                        Log.NewLine();
                                        Counter++;
                                        // Progress line showing the line counter against the
                                        // number of rows for this job, e.g. [ 2 / 3 ].
                                        Log.Write($"Adding Line: [ {Counter} / {drLines.Length} ] ...", Info, "ImportJobCards", "", false);

                                        JobDetail JobDetail = new JobDetail();
                                        // The line is added to the job before its fields are
                                        // filled in.
                                        job.Detail.Add(JobDetail);

                                        // Only the text Active, ignoring surrounding spaces and
                                        // matched case-sensitively, marks a line active. Any other
                                        // value leaves the line status as it was.
                                        if (dr["Active"].ToString().Trim() == "Active")
                                        {
                                            JobDetail.Status = JobCard.JobStatus.Active;
                                            IsActive = true;
                                        }

                                        if (dr["RepCode"].ToString().Trim() != string.Empty)
                                        {
                                            Log.Write("Using file sales rep code.");
                                            // A rep code that finds no rep stops the import. The
                                            // rep's ID goes into the line's iLineRepID user field.
                                            SalesRepresentative Rep = SalesRepresentative.GetByCode(dr["RepCode"].ToString());
                                            if (Rep == null)
                                                throw new Exception("SalesRep with RepCode = '" + dr["RepCode"]?.ToString() + "' not found");
                                            JobDetail.UserFields["iLineRepID"] = Rep.LongID;
                                        }
                                        if (dr["ProjectCode"].ToString().Trim() != string.Empty)
                                        {
                                            // A null result from the project lookup is turned into
                                            // an exception by the ?? throw.
                                            JobDetail.Project = Project.GetByCode(dr["ProjectCode"].ToString())
                                                             ?? throw new Exception($"Project with ProjectCode = '{dr["ProjectCode"]}' not found");
                                        }
                                        if (dr["ItemDescription"].ToString().Trim() != string.Empty)
                                            JobDetail.Description = dr["ItemDescription"].ToString();

                                        // LineDiscPerc is required: an empty or non-numeric value
                                        // throws and rolls back. Example: 12.5 logs as 12.50.
                                        JobDetail.DiscountPercent = double.Parse(dr["LineDiscPerc"].ToString());
                                        Log.Write($"Discount Percent: [{JobDetail.DiscountPercent:#0.00}]");
                                        if (dr["LineReference"].ToString().Trim() != string.Empty)
                                            JobDetail.Reference = dr["LineReference"].ToString();

                                        if (dr["TaxRateCode"].ToString() != "")
                                        {
                                            //Tax Code
                                            Log.Write($"Tax Rate Code: [{dr["TaxRateCode"]}]");
                                            // The same tax rate is used for both sales and
                                            // purchases on the line.
                                            TaxRate t = TaxRate.GetByCode(dr["TaxRateCode"].ToString());
                                            JobDetail.SalesTaxRate = t;
                                            JobDetail.PurchasesTaxRate = t;
                                        }

                                        // Module picks the line's source: 0 is sales with an
                                        // inventory item, 1 is payables, 2 is general ledger, and
                                        // 3 is payroll with a worker. Any other value throws and
                                        // rolls back the whole import.
                                        switch (int.Parse(dr["Module"].ToString()))
                                        {
                                            case 0: //Sales
                                                Log.Write($"Inventory item: [{dr["ItemCode"]}]");
                                                Log.Write($"Transaction Code: [{dr["TxTypeCode"]}]");
                                                JobDetail.TransactionCode = new JobTransactionCode(JobDetail.TransactionSource.Sales, dr["TxTypeCode"].ToString());
                                                JobDetail.InventoryItem = new InventoryItem(dr["ItemCode"].ToString());

                                                if (dr["WarehouseCode"].ToString().Trim() != string.Empty)
                                                {
                                                    JobDetail.Warehouse = new Warehouse(dr["WarehouseCode"].ToString());
                                                    // When a warehouse is given, the item must be linked
                                                    // to it. A context ID of -1 stops the import with
                                                    // the item and warehouse codes in the message.
                                                    WarehouseContext wtItem = new WarehouseContext(JobDetail.InventoryItem, JobDetail.Warehouse);
                                                    if (wtItem.LongID == -1)
                                                        throw new Exception("Item '" + JobDetail.InventoryItem.Code + "' does not exist in Warehouse '" + JobDetail.Warehouse.Code + "' ");
                                                }
                                                break;

                                            case 1:
                                                Log.Write("Payables line...");
                                                Log.Write($"Transaction Code: [{dr["TxTypeCode"]}]");
                                                JobDetail.TransactionCode = new JobTransactionCode(JobDetail.TransactionSource.Payables, dr["TxTypeCode"].ToString());
                                                break;

                                            case 2:
                                                Log.Write($"GL item: [{dr["ItemCode"]}]");
                                                Log.Write($"Transaction Code: [{dr["TxTypeCode"]}]");
                                                JobDetail.TransactionCode = new JobTransactionCode(JobDetail.TransactionSource.GeneralLedger, dr["TxTypeCode"].ToString());
                                                JobDetail.UserFields["iLedgerID"] = new GLAccount(dr["ItemCode"].ToString()).LongID;
                                                // Module 2 lines always end here after their fields
                                                // are set, so a file with any module 2 line imports
                                                // nothing.
                                                throw new Exception("Invalid module specified, GL lines can not currently be imported by the SDK");

                                            case 3:
                                                Log.Write($"Payroll item: [{dr["ItemCode"]}]");
                                                Log.Write($"Transaction Code: [{dr["TxTypeCode"]}]");
                                                JobDetail.Account = new Worker(dr["ItemCode"].ToString());
                                                JobDetail.TransactionCode = new JobTransactionCode(JobDetail.TransactionSource.Payroll, dr["TxTypeCode"].ToString());
                                                break;

                                            default:
                                                throw new Exception("Invalid module specified, please use 0-3");
                                        }

                                        // Quantity is required and is parsed with the thread's
                                        // current culture, which dtLoadJobCardInfo set to en-GB;
                                        // for example, 2.5 parses as two and a half.
                                        JobDetail.Quantity = double.Parse(dr["Quantity"].ToString());
                                        Log.Write($"Quantity: [{JobDetail.Quantity:#0.00}]");

                                        // The selling price is optional; only an exactly empty
                                        // string counts as missing, and then this code leaves the
                                        // unit selling price unset.
                                        if (dr["UnitPriceExclDisc"].ToString() != string.Empty)
                                        {
                                            // =================================================
                                            // Import of price always uses Exclusive sell price
                                            // =================================================
                                            JobDetail.UnitSellingPrice = double.Parse(dr["UnitPriceExclDisc"].ToString());
                                            Log.Write($"Unit Selling Price (Excl) is: [{JobDetail.UnitSellingPrice:#0.00}]");
                                        }
                                        // The budget selling price is optional in the same way,
                                        // and is parsed only when the text is not empty.
                                        if (dr["BudgetUnitPriceExclDisc"].ToString() != string.Empty)
                                        {
                                            JobDetail.BudgetUnitSellingPrice = double.Parse(dr["BudgetUnitPriceExclDisc"].ToString());
                                            Log.Write($"Budget Unit Selling Price (Excl) is: [{JobDetail.BudgetUnitSellingPrice:#0.00}]");
                                        }

                                        // ==============================================
                                        // Import of cost always uses costing Exclusive
                                        // ==============================================
                                        if (dr["BudgetUnitCost"].ToString().Trim() != string.Empty)
                                        {
                                            // The budget unit cost is optional; unlike the prices,
                                            // its check trims the text first.
                                            JobDetail.BudgetUnitCostPrice = double.Parse(dr["BudgetUnitCost"].ToString());
                                            Log.Write($"Budget Unit Cost Price (Excl) is: [{JobDetail.BudgetUnitCostPrice:#0.00}]");
                                        }
                                    }
                                    Log.NewLine();

                                    job.Active = IsActive;
                                    Log.Write("Saving job...");
                                    // Third save: it writes the lines and the Active flag inside
                                    // the open transaction.
                                    job.Save();
                                    Log.Write("Job [" + job.Code + "] saved");
                                }
                            }
                            // Commits only after every job in the file has been saved; until then,
                            // all jobs stay inside one transaction.
                            DatabaseContext.CommitTran();
                        }
                        catch (Exception err)
                        {
                            // The pending check covers exceptions thrown before a transaction was
                            // started, when there is nothing to roll back.
                            if (DatabaseContext.IsTransactionPending)
                                DatabaseContext.RollbackTran();
                            Log.Write(err.Message, Bad, "ImportJobCards", "", false);
                            Log.Write("No jobs have been imported / updated", Info, "ImportJobCards", "", false);
                        }
                    }
                    finally
                    {
                        // Restores the cursor whether the import committed or rolled back.
                        Cursor.Current = Cursors.Default;
                    }
                }
                // Logged after a commit and after a rollback alike, so the lines above it show
                // which one happened.
                Log.Write("Job Card Import has completed.", Color.Green, "ImportJobCards", "", false);
                // Re-enables the button at the end of the normal path; btnImport_Click's finally
                // does the same for paths that return early.
                btnImport.EnableThreadSafe(true);
            }
            
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Closes the application from the File menu.
            Application.Exit();
        }

        /// <summary>
        /// The import runs on a background thread so that the form stays responsive during a long
        /// import. Marking it as background means closing the form ends the import without waiting
        /// for it. The button stays disabled until the import ends, so only one import runs at a
        /// time on the shared database context and transaction.
        /// </summary>
        private void btnImport_Click(object sender, EventArgs e)
        {
            btnImport.Enabled = false;
            // The finally also covers ImportJobCards returning early, as when no file is chosen or
            // the user answers No, and any exception escaping it.
            Thread t = new Thread(() => { try { ImportJobCards(); } finally { btnImport.EnableThreadSafe(true); } });
            t.IsBackground = true;
            t.Start();
        }

        private void registerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Runs the registration for key JI. Days is read only at load, so the form must be
            // reopened for a new registration to lift the five-row cap.
            Registration.Register("JI", "");
        }

        private void barButtonItem2_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Closes the application.
            Application.Exit();
        }

        private void barButtonItem4_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Opens the file specification spreadsheet from the application folder with its
            // associated program. Process.Start throws if the file is not there.
            Process.Start(Application.StartupPath + "\\File Specification.xls");
        }
        #endregion
    }
}
