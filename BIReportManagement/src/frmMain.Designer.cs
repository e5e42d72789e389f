using System.ComponentModel;

namespace BI_Report_Management
{
    public partial class frmMain
    {
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.Bar bar2;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarAndDockingController barAndDockingController1;
        private DevExpress.XtraBars.BarSubItem barSubItem1;
        private DevExpress.XtraBars.BarButtonItem bbiRegister;
        private DevExpress.XtraBars.BarButtonItem bbiOptions;
        private DevExpress.XtraBars.BarButtonItem bbiExit;
        private DevExpress.XtraBars.BarButtonItem bbiProcess;
        private DevExpress.XtraBars.BarButtonItem barButtonItem1;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Diagnostics.EventLog eventLog1;
        private System.Windows.Forms.TextBox txtTime;
        private System.Windows.Forms.Timer tmrExport;
        private System.Windows.Forms.Timer tmrClock;
        private DevExpress.XtraBars.BarButtonItem bbiArchive;
        private DevExpress.XtraBars.FluentDesignSystem.FluentDesignFormContainer fluentDesignFormContainer1;
        private DevExpress.XtraBars.FluentDesignSystem.FluentDesignFormControl fluentDesignFormControl1;
        private DevExpress.XtraBars.BarButtonItem bbiConfigureEmails;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.bar2 = new DevExpress.XtraBars.Bar();
            this.barSubItem1 = new DevExpress.XtraBars.BarSubItem();
            this.bbiRegister = new DevExpress.XtraBars.BarButtonItem();
            this.bbiOptions = new DevExpress.XtraBars.BarButtonItem();
            this.bbiConfigureEmails = new DevExpress.XtraBars.BarButtonItem();
            this.bbiExit = new DevExpress.XtraBars.BarButtonItem();
            this.bbiProcess = new DevExpress.XtraBars.BarButtonItem();
            this.bbiArchive = new DevExpress.XtraBars.BarButtonItem();
            this.barAndDockingController1 = new DevExpress.XtraBars.BarAndDockingController(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.eventLog1 = new System.Diagnostics.EventLog();
            this.txtTime = new System.Windows.Forms.TextBox();
            this.tmrExport = new System.Windows.Forms.Timer(this.components);
            this.tmrClock = new System.Windows.Forms.Timer(this.components);
            this.fluentDesignFormContainer1 = new DevExpress.XtraBars.FluentDesignSystem.FluentDesignFormContainer();
            this.fluentDesignFormControl1 = new DevExpress.XtraBars.FluentDesignSystem.FluentDesignFormControl();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.eventLog1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fluentDesignFormControl1)).BeginInit();
            this.SuspendLayout();
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar2});
            this.barManager1.Controller = this.barAndDockingController1;
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barButtonItem1,
            this.barSubItem1,
            this.bbiOptions,
            this.bbiProcess,
            this.bbiExit,
            this.bbiRegister,
            this.bbiArchive,
            this.bbiConfigureEmails});
            this.barManager1.MainMenu = this.bar2;
            this.barManager1.MaxItemId = 9;
            // 
            // bar2
            // 
            this.bar2.BarName = "Main menu";
            this.bar2.DockCol = 0;
            this.bar2.DockRow = 0;
            this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar2.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barSubItem1),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.bbiProcess, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.bbiArchive, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph)});
            this.bar2.OptionsBar.MultiLine = true;
            this.bar2.OptionsBar.UseWholeRow = true;
            this.bar2.Text = "Main menu";
            // 
            // barSubItem1
            // 
            this.barSubItem1.Caption = "File";
            this.barSubItem1.Id = 1;
            this.barSubItem1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiRegister),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.bbiOptions, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.bbiConfigureEmails, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(this.bbiExit)});
            this.barSubItem1.Name = "barSubItem1";
            // 
            // bbiRegister
            // 
            this.bbiRegister.Caption = "Register";
            this.bbiRegister.Id = 5;
            this.bbiRegister.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("bbiRegister.ImageOptions.Image")));
            this.bbiRegister.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("bbiRegister.ImageOptions.LargeImage")));
            this.bbiRegister.Name = "bbiRegister";
            this.bbiRegister.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiRegister_ItemClick);
            // 
            // bbiOptions
            // 
            this.bbiOptions.Caption = "Configuration...";
            this.bbiOptions.Id = 2;
            this.bbiOptions.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("bbiOptions.ImageOptions.Image")));
            this.bbiOptions.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("bbiOptions.ImageOptions.LargeImage")));
            this.bbiOptions.Name = "bbiOptions";
            this.bbiOptions.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiConfiguration_ItemClick);
            // 
            // bbiConfigureEmails
            // 
            this.bbiConfigureEmails.Caption = "Configure Emails";
            this.bbiConfigureEmails.Id = 7;
            this.bbiConfigureEmails.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("bbiConfigureEmails.ImageOptions.Image")));
            this.bbiConfigureEmails.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("bbiConfigureEmails.ImageOptions.LargeImage")));
            this.bbiConfigureEmails.Name = "bbiConfigureEmails";
            this.bbiConfigureEmails.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiConfigureEmails_ItemClick);
            // 
            // bbiExit
            // 
            this.bbiExit.Caption = "Exit";
            this.bbiExit.Id = 4;
            this.bbiExit.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("bbiExit.ImageOptions.Image")));
            this.bbiExit.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("bbiExit.ImageOptions.LargeImage")));
            this.bbiExit.Name = "bbiExit";
            this.bbiExit.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiExit_ItemClick);
            // 
            // bbiProcess
            // 
            this.bbiProcess.Caption = "Process";
            this.bbiProcess.Enabled = false;
            this.bbiProcess.Id = 3;
            this.bbiProcess.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("bbiProcess.ImageOptions.Image")));
            this.bbiProcess.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("bbiProcess.ImageOptions.LargeImage")));
            this.bbiProcess.Name = "bbiProcess";
            this.bbiProcess.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.bbiProcess.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiProcess_ItemClick);
            // 
            // bbiArchive
            // 
            this.bbiArchive.Caption = "Open Archive Folder";
            this.bbiArchive.Id = 6;
            this.bbiArchive.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("bbiArchive.ImageOptions.Image")));
            this.bbiArchive.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("bbiArchive.ImageOptions.LargeImage")));
            this.bbiArchive.Name = "bbiArchive";
            this.bbiArchive.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiArchive_ItemClick);
            // 
            // barAndDockingController1
            // 
            this.barAndDockingController1.PaintStyleName = "WindowsXP";
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 30);
            this.barDockControlTop.Manager = this.barManager1;
            this.barDockControlTop.Size = new System.Drawing.Size(986, 26);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 662);
            this.barDockControlBottom.Manager = this.barManager1;
            this.barDockControlBottom.Size = new System.Drawing.Size(986, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 56);
            this.barDockControlLeft.Manager = this.barManager1;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 606);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(986, 56);
            this.barDockControlRight.Manager = this.barManager1;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 606);
            // 
            // barButtonItem1
            // 
            this.barButtonItem1.Caption = "barButtonItem1";
            this.barButtonItem1.Id = 0;
            this.barButtonItem1.Name = "barButtonItem1";
            // 
            // richTextBox1
            // 
            this.richTextBox1.BackColor = System.Drawing.Color.White;
            this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox1.Location = new System.Drawing.Point(0, 56);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new System.Drawing.Size(986, 606);
            this.richTextBox1.TabIndex = 4;
            this.richTextBox1.Text = "";
            // 
            // eventLog1
            // 
            this.eventLog1.Log = "System";
            this.eventLog1.MachineName = "workstation01.example";
            this.eventLog1.SynchronizingObject = this;
            // 
            // txtTime
            // 
            this.txtTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTime.BackColor = System.Drawing.Color.White;
            this.txtTime.Enabled = false;
            this.txtTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtTime.ForeColor = System.Drawing.Color.Black;
            this.txtTime.Location = new System.Drawing.Point(883, 34);
            this.txtTime.Name = "txtTime";
            this.txtTime.ReadOnly = true;
            this.txtTime.Size = new System.Drawing.Size(99, 20);
            this.txtTime.TabIndex = 9;
            this.txtTime.Text = "12:00";
            this.txtTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // fluentDesignFormContainer1
            // 
            this.fluentDesignFormContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fluentDesignFormContainer1.Location = new System.Drawing.Point(0, 56);
            this.fluentDesignFormContainer1.Name = "fluentDesignFormContainer1";
            this.fluentDesignFormContainer1.Size = new System.Drawing.Size(986, 606);
            this.fluentDesignFormContainer1.TabIndex = 14;
            // 
            // fluentDesignFormControl1
            // 
            this.fluentDesignFormControl1.FluentDesignForm = this;
            this.fluentDesignFormControl1.Location = new System.Drawing.Point(0, 0);
            this.fluentDesignFormControl1.Name = "fluentDesignFormControl1";
            this.fluentDesignFormControl1.Size = new System.Drawing.Size(986, 30);
            this.fluentDesignFormControl1.TabIndex = 16;
            this.fluentDesignFormControl1.TabStop = false;
            this.fluentDesignFormControl1.Click += new System.EventHandler(this.fluentDesignFormControl1_Click);
            // 
            // frmMain
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(986, 662);
            this.ControlContainer = this.fluentDesignFormContainer1;
            this.Controls.Add(this.txtTime);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.fluentDesignFormContainer1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Controls.Add(this.fluentDesignFormControl1);
            this.FluentDesignFormControl = this.fluentDesignFormControl1;
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BI Report Management";
            this.TransparencyKey = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(255)))));
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.eventLog1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fluentDesignFormControl1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
