/*
 * Edits the connection settings kept in the "FTP" section of the given ConfigFile, can test them
 * live, and writes them back. The protocol combo drives everything. Its text is looked up in
 * _protocols to choose the FTP or SFTP test routine, and its change event resets the port and
 * logon type. The logon type in turn shows or hides the key-file controls. A test stores its
 * outcome in fileCount, and a successful test is recorded in the config.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenmeRix.GUI
{
    public partial class frmSetupFTP : System.Windows.Forms.Form
    {
        /// <summary>
        /// Default ports that ProtocolUpdate puts into nudPort whenever the protocol changes.
        /// </summary>
        private enum FTP_Ports
        {
            ftp = 21,
            sftp = 22
        }

        public ConfigFile configFile;
        private const string section = "FTP";
        /// <summary>
        /// Keys must match the protocol combo text exactly, because btnTest_Click indexes this
        /// dictionary with that text.
        /// </summary>
        private readonly Dictionary<string, Action> _protocols;
        private readonly List<string> _LogonTypes;
        /// <summary>
        /// Result of the last test: -2 before any test, -1 after a failed one, otherwise the number
        /// of files seen. btnTest_Click reads it right after a test.
        /// </summary>
        private int fileCount = -2;

        public frmSetupFTP(ConfigFile configFile)
        {
            this.configFile = configFile;
            InitializeComponent();
            _protocols = new Dictionary<string, Action>
            {
                { "FTP - File Transfer Protocol", Ftp },
                { "SFTP - SSH File Transfer Protocol", Sftp }
            };
            _LogonTypes = new List<string>
            {
                "Normal",
                "Key File"
            };
        }

        private void Ftp()
        {
            try
            {
                // Uses active (PORT) data connections and a 5000 ms connect timeout.
                var conf = new FluentFTP.FtpConfig { DataConnectionType = FluentFTP.FtpDataConnectionType.PORT, ConnectTimeout = 5000 };
                using (var ftpClient = new FluentFTP.FtpClient(txtHost.Text, Convert.ToInt32(nudPort.Value), conf))
                {
                    ftpClient.Credentials = new System.Net.NetworkCredential(txtUser.Text, txtPassword.Text);
                    ftpClient.Connect();
                    // The working directory is changed before listing, so the count covers the
                    // default remote directory rather than the login directory.
                    ftpClient.SetWorkingDirectory(txtRemoteDir.Text);
                    var items = ftpClient.GetListing();
                    // Only plain file entries are counted. Folders and links are excluded, so an
                    // empty folder gives 0, which still counts as a success.
                    fileCount = items.Count(f => f.Type == FluentFTP.FtpObjectType.File);
                    System.Windows.Forms.MessageBox.Show($"Successfully connected to FTP and saw {fileCount} files in the default remote directory.", Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                fileCount = -1;
                System.Windows.Forms.MessageBox.Show(ex.Message, Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        private void Sftp()
        {
            try
            {
                // Password login is the default. For "Key File" this client is replaced and the
                // password field is used as the key's passphrase.
                var sftpClient = new Renci.SshNet.SftpClient(txtHost.Text, Convert.ToInt32(nudPort.Value), txtUser.Text, txtPassword.Text);
                if (cmbLogonType.Text == _LogonTypes.First(e => e == "Key File"))
                {
                    sftpClient.Dispose();
                    var keyFile = new Renci.SshNet.PrivateKeyFile(txtKeyFile.Text, txtPassword.Text);
                    sftpClient = new Renci.SshNet.SftpClient(txtHost.Text, Convert.ToInt32(nudPort.Value), txtUser.Text, new[] { keyFile });
                }
                using (var sftp = sftpClient)
                {
                    sftp.Connect();
                    var items = sftp.ListDirectory(txtRemoteDir.Text);
                    // IsRegularFile leaves out directories, including the "." and ".." entries
                    // that a listing returns.
                    fileCount = items.Where(f => f.IsRegularFile).Count();
                    sftp.Disconnect();
                }
                System.Windows.Forms.MessageBox.Show($"Successfully connected to FTP and saw {fileCount} files in the default remote directory.", Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                fileCount = -1;
                System.Windows.Forms.MessageBox.Show(ex.Message, Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        public List<string> GetProtocolsNames()
        {
            return _protocols.Keys.ToList();
        }

        private void frmSetupFTP_Load(object sender, EventArgs e)
        {
            // Binding the data sources fires the combos' change events, which run ProtocolUpdate
            // and LogonTypeUpdate with their defaults.
            cmbProtocol.DataSource = GetProtocolsNames();
            cmbLogonType.DataSource = _LogonTypes;
            if (string.IsNullOrEmpty(cmbProtocol.Text))
            {
                cmbProtocol.Text = "FTP - File Transfer Protocol";
            }
            if (string.IsNullOrEmpty(cmbLogonType.Text))
            {
                cmbLogonType.Text = _LogonTypes.First();
            }
            // Setting the protocol here runs ProtocolUpdate again, which overwrites the port and
            // logon type. That is why Port and LogonType are read after this line, so the saved
            // values win.
            cmbProtocol.Text = configFile.ReadValue(section, "Protocol");
            txtHost.Text = configFile.ReadValue(section, "Host");
            nudPort.Value = configFile.ReadValue<decimal>(section, "Port");
            cmbLogonType.Text = configFile.ReadValue(section, "LogonType");
            txtUser.Text = configFile.ReadValue(section, "User");
            // The stored password is protected and must be unprotected before it is shown.
            // cmbSave_Click reverses this step.
            txtPassword.Text = Encryption.UnprotectPassword(configFile.ReadValue(section, "Password"));
            txtKeyFile.Text = configFile.ReadValue(section, "KeyFile");
            txtLocalDir.Text = configFile.ReadValue(section, "DefaultLocalDir");
            txtRemoteDir.Text = configFile.ReadValue(section, "DefaultRemoteDir");
            txtDefaultArchiveDir.Text = configFile.ReadValue(section, "DefaultRemoteArchiveDir");
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Writes every field as text. The dialog closes only if all writes succeed; on an
        /// exception it stays open with the entered values.
        /// </summary>
        private void cmbSave_Click(object sender, EventArgs e)
        {
            try
            {
                configFile.WriteValue(section, "Protocol", cmbProtocol.Text);
                configFile.WriteValue(section, "Host", txtHost.Text);
                configFile.WriteValue(section, "Port", nudPort.Value.ToString());
                configFile.WriteValue(section, "LogonType", cmbLogonType.Text);
                configFile.WriteValue(section, "User", txtUser.Text);
                configFile.WriteValue(section, "Password", Encryption.ProtectPassword(txtPassword.Text));
                configFile.WriteValue(section, "KeyFile", txtKeyFile.Text);
                configFile.WriteValue(section, "DefaultLocalDir", txtLocalDir.Text);
                configFile.WriteValue(section, "DefaultRemoteDir", txtRemoteDir.Text);
                configFile.WriteValue(section, "DefaultRemoteArchiveDir", txtDefaultArchiveDir.Text);

                System.Windows.Forms.MessageBox.Show("Successfully saved FTP/SFTP details.", Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                Close();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show($"Failed to save FTP/SFTP details{Environment.NewLine}Error: " + ex.Message, Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        private void cmbLogonType_SelectedValueChanged(object sender, EventArgs e)
        {
            LogonTypeUpdate();
        }

        private void LogonTypeUpdate()
        {
            // The key-file path, its browse button and its label are shown only for the "Key File"
            // logon type.
            var show = cmbLogonType.Text == _LogonTypes.First(e => e == "Key File");
            txtKeyFile.Visible = show;
            btnBrowseFile.Visible = show;
            lblKeyFile.Visible = show;
        }

        /// <summary>
        /// Fills only the local directory. The remote directories are typed by hand.
        /// </summary>
        private void btnBrowseFolder_Click(object sender, EventArgs e)
        {
            using (var fbd = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(fbd.SelectedPath))
                {
                    txtLocalDir.Text = fbd.SelectedPath;
                }
            }
        }

        private void btnBrowseFile_Click(object sender, EventArgs e)
        {
            using (var ofd = new System.Windows.Forms.OpenFileDialog())
            {
                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(ofd.FileName))
                {
                    txtKeyFile.Text = ofd.FileName;
                }
            }
        }

        /// <summary>
        /// Setting the logon type to "Normal" fires LogonTypeUpdate and hides the key-file
        /// controls. For example, choosing SFTP sets the port to 22 and enables the logon choice.
        /// Choosing FTP sets the port to 21 and locks the logon type to password login.
        /// </summary>
        private void ProtocolUpdate()
        {
            cmbLogonType.Text = _LogonTypes.First();
            if (cmbProtocol.Text == "FTP - File Transfer Protocol")
            {
                nudPort.Value = (int)FTP_Ports.ftp;
                cmbLogonType.Enabled = false;
            }
            else
            {
                nudPort.Value = (int)FTP_Ports.sftp;
                cmbLogonType.Enabled = true;
            }
        }

        private void cmbProtocol_SelectedValueChanged(object sender, EventArgs e)
        {
            ProtocolUpdate();
        }

        private void btnTest_Click(object sender, EventArgs e)
        {
            // Runs the routine for the selected protocol. That routine sets fileCount before the
            // check below.
            _protocols[cmbProtocol.Text]();
            if (fileCount >= 0)
            {
                // Any count of zero or more marks the settings as tested. A failed test (-1)
                // leaves this value unchanged.
                configFile.WriteValue("Ftp", "ConnectionTested", true.ToString());
            }
        }
    }
}
