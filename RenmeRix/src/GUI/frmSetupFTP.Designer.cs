namespace RenmeRix.GUI
{
    partial class frmSetupFTP
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private RenmeRix.CustomControls.MyGroupBox mgbSiteConfig;
        private System.Windows.Forms.NumericUpDown nudPort;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtHost;
        private System.Windows.Forms.ComboBox cmbProtocol;
        private System.Windows.Forms.Label lblHost;
        private System.Windows.Forms.Label lblProtocol;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmbSave;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.TextBox txtUser;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.Label lblUsername;
        private System.Windows.Forms.TextBox txtDefaultArchiveDir;
        private System.Windows.Forms.Label lblDefaultArchiveDir;
        private System.Windows.Forms.TextBox txtRemoteDir;
        private System.Windows.Forms.Label lblDefaultRemoteDir;
        private System.Windows.Forms.TextBox txtLocalDir;
        private System.Windows.Forms.Label lblDefaultLocalDir;
        private RenmeRix.CustomControls.MyGroupBox mgbCredentials;
        private System.Windows.Forms.ComboBox cmbLogonType;
        private System.Windows.Forms.Label lblLogonType;
        private System.Windows.Forms.Panel WorkingArea;
        private System.Windows.Forms.TextBox txtKeyFile;
        private System.Windows.Forms.Button btnBrowseFolder;
        private System.Windows.Forms.Button btnBrowseFile;
        private System.Windows.Forms.Button btnTest;
        private System.Windows.Forms.Label lblKeyFile;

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
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmbSave = new System.Windows.Forms.Button();
            this.WorkingArea = new System.Windows.Forms.Panel();
            this.btnTest = new System.Windows.Forms.Button();
            this.mgbSiteConfig = new RenmeRix.CustomControls.MyGroupBox();
            this.btnBrowseFolder = new System.Windows.Forms.Button();
            this.txtDefaultArchiveDir = new System.Windows.Forms.TextBox();
            this.lblDefaultArchiveDir = new System.Windows.Forms.Label();
            this.txtRemoteDir = new System.Windows.Forms.TextBox();
            this.lblDefaultRemoteDir = new System.Windows.Forms.Label();
            this.txtLocalDir = new System.Windows.Forms.TextBox();
            this.lblDefaultLocalDir = new System.Windows.Forms.Label();
            this.mgbCredentials = new RenmeRix.CustomControls.MyGroupBox();
            this.lblKeyFile = new System.Windows.Forms.Label();
            this.btnBrowseFile = new System.Windows.Forms.Button();
            this.txtKeyFile = new System.Windows.Forms.TextBox();
            this.cmbLogonType = new System.Windows.Forms.ComboBox();
            this.lblLogonType = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.lblUsername = new System.Windows.Forms.Label();
            this.nudPort = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.txtHost = new System.Windows.Forms.TextBox();
            this.cmbProtocol = new System.Windows.Forms.ComboBox();
            this.lblHost = new System.Windows.Forms.Label();
            this.lblProtocol = new System.Windows.Forms.Label();
            this.mgbSiteConfig.WorkingArea.SuspendLayout();
            this.mgbCredentials.WorkingArea.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudPort)).BeginInit();
            this.SuspendLayout();
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(364, 416);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 25);
            this.cmdCancel.TabIndex = 12;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmbSave
            // 
            this.cmbSave.Location = new System.Drawing.Point(283, 416);
            this.cmbSave.Name = "cmbSave";
            this.cmbSave.Size = new System.Drawing.Size(75, 25);
            this.cmbSave.TabIndex = 11;
            this.cmbSave.Text = "Save";
            this.cmbSave.UseVisualStyleBackColor = true;
            this.cmbSave.Click += new System.EventHandler(this.cmbSave_Click);
            // 
            // WorkingArea
            // 
            this.WorkingArea.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.WorkingArea.BackColor = System.Drawing.SystemColors.Control;
            this.WorkingArea.Location = new System.Drawing.Point(2, 22);
            this.WorkingArea.Name = "WorkingArea";
            this.WorkingArea.Size = new System.Drawing.Size(392, 70);
            this.WorkingArea.TabIndex = 40;
            // 
            // btnTest
            // 
            this.btnTest.Location = new System.Drawing.Point(202, 416);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(75, 25);
            this.btnTest.TabIndex = 14;
            this.btnTest.Text = "Test";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // mgbSiteConfig
            // 
            this.mgbSiteConfig.BackColor = System.Drawing.Color.DarkGray;
            this.mgbSiteConfig.Location = new System.Drawing.Point(5, 3);
            this.mgbSiteConfig.Name = "mgbSiteConfig";
            this.mgbSiteConfig.Size = new System.Drawing.Size(434, 407);
            this.mgbSiteConfig.TabIndex = 0;
            this.mgbSiteConfig.Text = "FTP/SFTP Site Configuration";
            // 
            // mgbSiteConfig.WorkingArea
            // 
            this.mgbSiteConfig.WorkingArea.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mgbSiteConfig.WorkingArea.BackColor = System.Drawing.SystemColors.Control;
            this.mgbSiteConfig.WorkingArea.Controls.Add(this.btnBrowseFolder);
            this.mgbSiteConfig.WorkingArea.Controls.Add(this.txtDefaultArchiveDir);
            this.mgbSiteConfig.WorkingArea.Controls.Add(this.lblDefaultArchiveDir);
            this.mgbSiteConfig.WorkingArea.Controls.Add(this.txtRemoteDir);
            this.mgbSiteConfig.WorkingArea.Controls.Add(this.lblDefaultRemoteDir);
            this.mgbSiteConfig.WorkingArea.Controls.Add(this.txtLocalDir);
            this.mgbSiteConfig.WorkingArea.Controls.Add(this.lblDefaultLocalDir);
            this.mgbSiteConfig.WorkingArea.Controls.Add(this.mgbCredentials);
            this.mgbSiteConfig.WorkingArea.Controls.Add(this.nudPort);
            this.mgbSiteConfig.WorkingArea.Controls.Add(this.label1);
            this.mgbSiteConfig.WorkingArea.Controls.Add(this.txtHost);
            this.mgbSiteConfig.WorkingArea.Controls.Add(this.cmbProtocol);
            this.mgbSiteConfig.WorkingArea.Controls.Add(this.lblHost);
            this.mgbSiteConfig.WorkingArea.Controls.Add(this.lblProtocol);
            this.mgbSiteConfig.WorkingArea.Location = new System.Drawing.Point(3, 22);
            this.mgbSiteConfig.WorkingArea.Name = "WorkingArea";
            this.mgbSiteConfig.WorkingArea.Size = new System.Drawing.Size(427, 386);
            this.mgbSiteConfig.WorkingArea.TabIndex = 40;
            // 
            // btnBrowseFolder
            // 
            this.btnBrowseFolder.Location = new System.Drawing.Point(342, 247);
            this.btnBrowseFolder.Name = "btnBrowseFolder";
            this.btnBrowseFolder.Size = new System.Drawing.Size(68, 23);
            this.btnBrowseFolder.TabIndex = 17;
            this.btnBrowseFolder.Text = "Browse...";
            this.btnBrowseFolder.UseVisualStyleBackColor = true;
            this.btnBrowseFolder.Click += new System.EventHandler(this.btnBrowseFolder_Click);
            // 
            // txtDefaultArchiveDir
            // 
            this.txtDefaultArchiveDir.Location = new System.Drawing.Point(12, 341);
            this.txtDefaultArchiveDir.Name = "txtDefaultArchiveDir";
            this.txtDefaultArchiveDir.Size = new System.Drawing.Size(398, 20);
            this.txtDefaultArchiveDir.TabIndex = 16;
            // 
            // lblDefaultArchiveDir
            // 
            this.lblDefaultArchiveDir.AutoSize = true;
            this.lblDefaultArchiveDir.Location = new System.Drawing.Point(9, 325);
            this.lblDefaultArchiveDir.Name = "lblDefaultArchiveDir";
            this.lblDefaultArchiveDir.Size = new System.Drawing.Size(160, 13);
            this.lblDefaultArchiveDir.TabIndex = 15;
            this.lblDefaultArchiveDir.Text = "Default remote archive directory:";
            // 
            // txtRemoteDir
            // 
            this.txtRemoteDir.Location = new System.Drawing.Point(12, 295);
            this.txtRemoteDir.Name = "txtRemoteDir";
            this.txtRemoteDir.Size = new System.Drawing.Size(398, 20);
            this.txtRemoteDir.TabIndex = 14;
            // 
            // lblDefaultRemoteDir
            // 
            this.lblDefaultRemoteDir.AutoSize = true;
            this.lblDefaultRemoteDir.Location = new System.Drawing.Point(9, 279);
            this.lblDefaultRemoteDir.Name = "lblDefaultRemoteDir";
            this.lblDefaultRemoteDir.Size = new System.Drawing.Size(122, 13);
            this.lblDefaultRemoteDir.TabIndex = 13;
            this.lblDefaultRemoteDir.Text = "Default remote directory:";
            // 
            // txtLocalDir
            // 
            this.txtLocalDir.Location = new System.Drawing.Point(12, 249);
            this.txtLocalDir.Name = "txtLocalDir";
            this.txtLocalDir.Size = new System.Drawing.Size(324, 20);
            this.txtLocalDir.TabIndex = 8;
            // 
            // lblDefaultLocalDir
            // 
            this.lblDefaultLocalDir.AutoSize = true;
            this.lblDefaultLocalDir.Location = new System.Drawing.Point(9, 233);
            this.lblDefaultLocalDir.Name = "lblDefaultLocalDir";
            this.lblDefaultLocalDir.Size = new System.Drawing.Size(112, 13);
            this.lblDefaultLocalDir.TabIndex = 7;
            this.lblDefaultLocalDir.Text = "Default local directory:";
            // 
            // mgbCredentials
            // 
            this.mgbCredentials.BackColor = System.Drawing.Color.DarkGray;
            this.mgbCredentials.Location = new System.Drawing.Point(12, 66);
            this.mgbCredentials.Name = "mgbCredentials";
            this.mgbCredentials.Size = new System.Drawing.Size(411, 152);
            this.mgbCredentials.TabIndex = 6;
            this.mgbCredentials.Text = "Credentials";
            // 
            // mgbCredentials.WorkingArea
            // 
            this.mgbCredentials.WorkingArea.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mgbCredentials.WorkingArea.BackColor = System.Drawing.SystemColors.Control;
            this.mgbCredentials.WorkingArea.Controls.Add(this.lblKeyFile);
            this.mgbCredentials.WorkingArea.Controls.Add(this.btnBrowseFile);
            this.mgbCredentials.WorkingArea.Controls.Add(this.txtKeyFile);
            this.mgbCredentials.WorkingArea.Controls.Add(this.cmbLogonType);
            this.mgbCredentials.WorkingArea.Controls.Add(this.lblLogonType);
            this.mgbCredentials.WorkingArea.Controls.Add(this.txtPassword);
            this.mgbCredentials.WorkingArea.Controls.Add(this.txtUser);
            this.mgbCredentials.WorkingArea.Controls.Add(this.lblPassword);
            this.mgbCredentials.WorkingArea.Controls.Add(this.lblUsername);
            this.mgbCredentials.WorkingArea.Location = new System.Drawing.Point(2, 22);
            this.mgbCredentials.WorkingArea.Name = "WorkingArea";
            this.mgbCredentials.WorkingArea.Size = new System.Drawing.Size(405, 126);
            this.mgbCredentials.WorkingArea.TabIndex = 40;
            // 
            // lblKeyFile
            // 
            this.lblKeyFile.AutoSize = true;
            this.lblKeyFile.Location = new System.Drawing.Point(11, 100);
            this.lblKeyFile.Name = "lblKeyFile";
            this.lblKeyFile.Size = new System.Drawing.Size(44, 13);
            this.lblKeyFile.TabIndex = 19;
            this.lblKeyFile.Text = "Key file:";
            // 
            // btnBrowseFile
            // 
            this.btnBrowseFile.Location = new System.Drawing.Point(327, 95);
            this.btnBrowseFile.Name = "btnBrowseFile";
            this.btnBrowseFile.Size = new System.Drawing.Size(68, 23);
            this.btnBrowseFile.TabIndex = 18;
            this.btnBrowseFile.Text = "Browse...";
            this.btnBrowseFile.UseVisualStyleBackColor = true;
            this.btnBrowseFile.Click += new System.EventHandler(this.btnBrowseFile_Click);
            // 
            // txtKeyFile
            // 
            this.txtKeyFile.Location = new System.Drawing.Point(73, 95);
            this.txtKeyFile.Name = "txtKeyFile";
            this.txtKeyFile.Size = new System.Drawing.Size(248, 20);
            this.txtKeyFile.TabIndex = 14;
            // 
            // cmbLogonType
            // 
            this.cmbLogonType.FormattingEnabled = true;
            this.cmbLogonType.Location = new System.Drawing.Point(73, 8);
            this.cmbLogonType.Name = "cmbLogonType";
            this.cmbLogonType.Size = new System.Drawing.Size(319, 21);
            this.cmbLogonType.TabIndex = 7;
            this.cmbLogonType.SelectedValueChanged += new System.EventHandler(this.cmbLogonType_SelectedValueChanged);
            // 
            // lblLogonType
            // 
            this.lblLogonType.AutoSize = true;
            this.lblLogonType.Location = new System.Drawing.Point(11, 11);
            this.lblLogonType.Name = "lblLogonType";
            this.lblLogonType.Size = new System.Drawing.Size(64, 13);
            this.lblLogonType.TabIndex = 6;
            this.lblLogonType.Text = "LogonType:";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(73, 69);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(319, 20);
            this.txtPassword.TabIndex = 5;
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // txtUser
            // 
            this.txtUser.Location = new System.Drawing.Point(73, 39);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(319, 20);
            this.txtUser.TabIndex = 4;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(11, 72);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(56, 13);
            this.lblPassword.TabIndex = 2;
            this.lblPassword.Text = "Password:";
            // 
            // lblUsername
            // 
            this.lblUsername.AutoSize = true;
            this.lblUsername.Location = new System.Drawing.Point(11, 42);
            this.lblUsername.Name = "lblUsername";
            this.lblUsername.Size = new System.Drawing.Size(32, 13);
            this.lblUsername.TabIndex = 1;
            this.lblUsername.Text = "User:";
            // 
            // nudPort
            // 
            this.nudPort.Location = new System.Drawing.Point(349, 40);
            this.nudPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.nudPort.Name = "nudPort";
            this.nudPort.Size = new System.Drawing.Size(61, 20);
            this.nudPort.TabIndex = 5;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(314, 42);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(29, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Port:";
            // 
            // txtHost
            // 
            this.txtHost.Location = new System.Drawing.Point(62, 39);
            this.txtHost.Name = "txtHost";
            this.txtHost.Size = new System.Drawing.Size(242, 20);
            this.txtHost.TabIndex = 3;
            // 
            // cmbProtocol
            // 
            this.cmbProtocol.FormattingEnabled = true;
            this.cmbProtocol.Items.AddRange(new object[] {
            "FTP - File Transfer Protocol",
            "SFTP - SSH File Transfer Protocol"});
            this.cmbProtocol.Location = new System.Drawing.Point(62, 8);
            this.cmbProtocol.Name = "cmbProtocol";
            this.cmbProtocol.Size = new System.Drawing.Size(348, 21);
            this.cmbProtocol.TabIndex = 2;
            this.cmbProtocol.SelectedValueChanged += new System.EventHandler(this.cmbProtocol_SelectedValueChanged);
            // 
            // lblHost
            // 
            this.lblHost.AutoSize = true;
            this.lblHost.Location = new System.Drawing.Point(9, 42);
            this.lblHost.Name = "lblHost";
            this.lblHost.Size = new System.Drawing.Size(32, 13);
            this.lblHost.TabIndex = 1;
            this.lblHost.Text = "Host:";
            // 
            // lblProtocol
            // 
            this.lblProtocol.AutoSize = true;
            this.lblProtocol.Location = new System.Drawing.Point(9, 11);
            this.lblProtocol.Name = "lblProtocol";
            this.lblProtocol.Size = new System.Drawing.Size(49, 13);
            this.lblProtocol.TabIndex = 0;
            this.lblProtocol.Text = "Protocol:";
            // 
            // frmSetupFTP
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(444, 451);
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmbSave);
            this.Controls.Add(this.mgbSiteConfig);
            this.Name = "frmSetupFTP";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Setup FTP/SFTP";
            this.Load += new System.EventHandler(this.frmSetupFTP_Load);
            this.mgbSiteConfig.WorkingArea.ResumeLayout(false);
            this.mgbSiteConfig.WorkingArea.PerformLayout();
            this.mgbCredentials.WorkingArea.ResumeLayout(false);
            this.mgbCredentials.WorkingArea.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudPort)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
