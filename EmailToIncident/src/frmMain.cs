/*
 * Polls configured POP3 mailboxes and turns each new email into an Evolution incident, or into an
 * action on the incident named in its subject, storing the raw message and any attachments as
 * linked documents. When the form is first shown it migrates old settings files into the Data
 * folder, loads Settings.ini, connects to the databases, reads the account list into
 * dtEmailAddresses and starts a one-second timer. The timer, or the Receive Emails button, starts
 * ProcessEmails on a background thread, which calls FetchAllMessages once for each enabled
 * account. Imported message UIDs are recorded per address in DownloadedEmails.ini, so committed
 * messages are skipped on later passes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views.WindowsUI;
using DevExpress.XtraEditors;

using Evo = Pastel.Evolution;

namespace EmailToIncident
{
    /// <summary>
    /// The non-designer fields are set on the UI thread, during startup or dialog handling, and are
    /// then read by ProcessEmails on a background thread.
    /// </summary>
    public class frmMain : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Settings.ini in the Data folder. It supplies both connection strings and the Emailing
        /// section, which holds the account count and one pipe-separated entry per account.
        /// </summary>
        RenmeRix.ConfigFile                   configFile;
        /// <summary>
        /// Folder that every stored email and attachment is copied into under its _rtblDocStore
        /// name. It is set once in FrmMain_Shown, and if that step fails the timer is never
        /// started.
        /// </summary>
        string                                 DocStorePath;
        /// <summary>
        /// One row per configured mailbox, built by LoadEmails. All twelve columns are added
        /// without a type, so they hold strings, and flags such as Enabled are compared against the
        /// text True.
        /// </summary>
        DataTable                              dtEmailAddresses;
        /// <summary>
        /// DownloadedEmails.ini has one section per email address and one key per POP3 UID, and the
        /// value is the time the UID was recorded. A non-empty value marks the UID as done.
        /// </summary>
        RenmeRix.ConfigFile                   receivedGUIDs;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.Bar bar2;
        private BarDockControl                 barDockControlTop;
        private BarDockControl                 barDockControlBottom;
        private BarDockControl                 barDockControlLeft;
        private BarDockControl                 barDockControlRight;
        /// <summary>
        /// Log output target, handed to RenmeRix.Log.Initialize at startup.
        /// </summary>
        private RichTextBox richTextBox1;
        private BarSubItem barSubItem1;
        private BarButtonItem barButtonItem4;
        /// <summary>
        /// Opens the database locator dialog. It is disabled when registration has expired.
        /// </summary>
        private BarButtonItem                       bbiConfigDB;
        /// <summary>
        /// Opens the account listing. It is enabled only once both database connections test
        /// successfully.
        /// </summary>
        private BarButtonItem                   bbiConfig;
        /// <summary>
        /// Receive Emails. Its Enabled state doubles as a busy flag: ProcessEmails clears it while
        /// running, and the timer only triggers a run when it is set.
        /// </summary>
        private BarButtonItem bbiEmails;
        private DevExpress.XtraBars.BarAndDockingController barAndDockingController1;
        private DevExpress.XtraBars.BarCheckItem barCheckItem1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private ToolStripStatusLabel           toolStripStatusLabel1;
        private ToolStripStatusLabel toolStripStatusLabel2;
        private ToolStripStatusLabel toolStripStatusLabel3;
        private ToolStripStatusLabel toolStripStatusLabel4;
        private ToolStripStatusLabel toolStripStatusLabel5;
        /// <summary>
        /// Ticks every second. It is started only at the end of a successful FrmMain_Shown and is
        /// paused while either configuration dialog is open.
        /// </summary>
        private System.Windows.Forms.Timer tmrMain;
        /// <summary>
        /// Read-only clock, refreshed on each tick.
        /// </summary>
        private TextBox txtTime;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Only builds the controls; all startup work waits for the Shown event.
        /// </summary>
        public frmMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Joined to file names by plain string concatenation, as in BaseFolder + "config.ini", so
        /// it relies on the base directory text ending in a path separator.
        /// </summary>
        string BaseFolder
            => AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Data subfolder beside the executable. It holds Settings.ini, DownloadedEmails.ini and
        /// one folder per mailbox address.
        /// </summary>
        string SettingsFolder
            => AppDomain.CurrentDomain.BaseDirectory + "Data";

        /// <summary>
        /// Defers startup work to Shown, which is raised once after the form is first displayed, so
        /// log lines written during startup appear in the visible window.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            this.Shown += new System.EventHandler(this.FrmMain_Shown);
        }

        /// <summary>
        /// Opens each connection that is not already open. A null connection gives a null State,
        /// which is not Open, so the first call creates all three. The license is set only when the
        /// common connection is created. Called at startup, after the DB dialog and at the start of
        /// every ProcessEmails run, so dropped connections are reopened before polling.
        /// </summary>
        void ConnectIfNotConnected()
        {
            if (Evo.DatabaseContext.CommonDBConnection?.State != ConnectionState.Open)
            {
                Evo.DatabaseContext.CreateCommonDBConnection
                    (configFile.CommonConnectionString.ConnectionString);

                Evo.DatabaseContext.SetLicense(RenmeRix.VersionInfo.SerialNumber, RenmeRix.VersionInfo.AuthKey);
            }
            if (Evo.DatabaseContext.DBConnection?.State != ConnectionState.Open)
                Evo.DatabaseContext.CreateConnection
                    (configFile.EvolutionConnectionString.ConnectionString);

            // RenmeRix.Evolution keeps its own connection, opened from the same company connection
            // string, with no status strip to update.
            if (RenmeRix.Evolution.DatabaseContext.DBConnection?.State != ConnectionState.Open)
                RenmeRix.Evolution.DatabaseContext.CreateConnection
                    (configFile.EvolutionConnectionString.ConnectionString, (StatusStrip)null);
        }

        /// <summary>
        /// Rebuilds dtEmailAddresses from the Emailing section. The count key gives N, and keys
        /// Account0 to Account(N-1) each hold pipe-separated fields in column order. Any failure,
        /// such as a non-numeric count or a short entry, shows a message box and keeps the rows
        /// added so far.
        /// </summary>
        private void LoadEmails()
        {
            // Cleared first so that reloading after the configuration dialog does not duplicate
            // accounts.
            dtEmailAddresses.Clear();
            try
            {
                string strAccounts = configFile.ReadValue("Emailing", "Number Of Accounts");
                // A blank count loads no accounts and leaves Receive in whatever state it already
                // had.
                if (strAccounts.Trim() != string.Empty)
                {
                    int numOfEmailAccounts = int.Parse(strAccounts);
                    RenmeRix.Log.Write("Loading email addresses information...", Color.Black, "LoadEmails", "", false);
                    for (int i = 0; i < numOfEmailAccounts; i++)
                    {
                        // Split indexes 0 to 11 map straight onto the twelve columns. An entry
                        // with only eleven fields throws at index 11, which ends the loop for that
                        // and all later accounts.
                        string[] strEmailInfo = configFile.ReadValue("Emailing", "Account" + i.ToString()).Split('|');
                        DataRow drNewRow = dtEmailAddresses.NewRow();
                        drNewRow["ServerIP"] = strEmailInfo[0];
                        drNewRow["Username"] = strEmailInfo[1];
                        drNewRow["Password"] = strEmailInfo[2];
                        drNewRow["IncidentType"] = strEmailInfo[3];
                        drNewRow["Agent"] = strEmailInfo[4];
                        drNewRow["Enabled"] = strEmailInfo[5];
                        drNewRow["AutoReply"] = strEmailInfo[6];
                        drNewRow["Subject"] = strEmailInfo[7];
                        drNewRow["SaveAttachments"] = strEmailInfo[8];
                        drNewRow["DocumentCategory"] = strEmailInfo[9];
                        drNewRow["ReplyFromAddress"] = strEmailInfo[10];
                        drNewRow["ReplyToAddress"] = strEmailInfo[11];
                        dtEmailAddresses.Rows.Add(drNewRow);
                        // Logs the server, username and incident type; the password is not written
                        // to the log.
                        RenmeRix.Log.Write(string.Format("{0}. Server IP: [{1}] Username: [{2}] Incident Type: [{3}]",
                            i + 1, strEmailInfo[0], strEmailInfo[1], strEmailInfo[3]), Color.Gray, "LoadEmails", "", false);

                        // Receive becomes available as soon as one account row is added, whether
                        // or not that account is enabled.
                        bbiEmails.Enabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failure in loading email accounts.\r\nError: " + ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Startup runs in this order: build the account table, start logging, check registration,
        /// migrate old files, load settings and connect, load accounts, open the UID store, resolve
        /// the document store path, then start the timer. An expired registration disables the
        /// three buttons and stops there with the timer off.
        /// </summary>
        private void FrmMain_Shown(object sender, EventArgs e)
        {
            this.Text = this.Text + Pastel.Evolution.DatabaseContext.CompatibleDatabaseVersion + " - build: " + Application.ProductVersion;

            // Column names must match the keys that LoadEmails writes and that ProcessEmails and
            // FetchAllMessages read.
            dtEmailAddresses = new DataTable();
            dtEmailAddresses.Columns.Add("ServerIP");
            dtEmailAddresses.Columns.Add("Username");
            dtEmailAddresses.Columns.Add("Password");
            dtEmailAddresses.Columns.Add("IncidentType");
            dtEmailAddresses.Columns.Add("Agent");
            dtEmailAddresses.Columns.Add("Enabled");
            dtEmailAddresses.Columns.Add("AutoReply");
            dtEmailAddresses.Columns.Add("Subject");
            dtEmailAddresses.Columns.Add("SaveAttachments");
            dtEmailAddresses.Columns.Add("DocumentCategory");
            dtEmailAddresses.Columns.Add("ReplyFromAddress");
            dtEmailAddresses.Columns.Add("ReplyToAddress");

            // Set up before any of the steps below write to the log.
            RenmeRix.Log.Initialize(richTextBox1, this, "HH:mm:ss", false);

            // Zero or fewer days left disables the three buttons and leaves the timer stopped.
            // File > Register stays usable.
            if (RenmeRix.Registration.DaysLeft("EI", "", true) <= 0)
            {
                bbiEmails.Enabled = false;
                bbiConfigDB.Enabled = false;
                bbiConfig.Enabled = false;
            }
            else
            {
                // Ensure new Data Folder exists
                Directory.CreateDirectory(SettingsFolder);

                // Check for migrate first versions Configuration files
                FileInfo configFileInfo = new FileInfo(BaseFolder + @"config.ini");
                // The old config.ini held imported UIDs and becomes DownloadedEmails.ini;
                // settings.xml becomes Settings.ini. Each move runs only while the old file still
                // exists, so later starts skip it.
                if (configFileInfo.Exists)
                    configFileInfo.MoveTo(SettingsFolder + @"\DownloadedEmails.ini");
                configFileInfo = new FileInfo(BaseFolder + @"settings.xml");
                if (configFileInfo.Exists)
                    configFileInfo.MoveTo(SettingsFolder + @"\Settings.ini");

                DirectoryInfo dirInfo = new DirectoryInfo(BaseFolder);
                // Any top-level folder whose name looks like an email address is moved under Data.
                // Its EmailText_<local part>_config.txt becomes EmailTemplate.htm inside it, which
                // is the path ProcessEmails reads.
                foreach (DirectoryInfo dir in dirInfo.GetDirectories("*", SearchOption.TopDirectoryOnly))
                {
                    if (Regex.IsMatch(dir.Name, @"[\w.-_]+@[\w_-]+.[\w]+.?[\w]+", RegexOptions.IgnoreCase))
                    {
                        dir.MoveTo(SettingsFolder + @"\" + dir.Name);
                        // The local part is the text before '@'; for example, a folder named
                        // name@domain looks for EmailText_name_config.txt.
                        configFileInfo = new FileInfo(BaseFolder + @"EmailText_" + dir.Name.Split('@')[0] + "_config.txt");
                        if (configFileInfo.Exists)
                            configFileInfo.MoveTo(SettingsFolder + @"\" + dir.Name + @"\EmailTemplate.htm");
                    }
                }
                // Settings.ini is opened after migration, so a settings.xml that was just moved is
                // picked up.
                configFile = new RenmeRix.ConfigFile(SettingsFolder + @"\Settings.ini", statusStrip1, null);
                configFile.LoadConfigInformation(RenmeRix.ConfigFile.DBtype.Evolution, null);
                // Connects only when both connection strings test successfully. Otherwise
                // Configuration stays disabled until the DB dialog succeeds.
                if (configFile.CommonConnectionConnects && configFile.EvolutionConnectionConnects)
                {
                    ConnectIfNotConnected();
                    bbiConfig.Enabled = true;
                }

                // Accounts load whatever the connection result was, so Receive can be enabled even
                // without a database connection.
                LoadEmails();

                // Opened after migration, so an old config.ini has already become
                // DownloadedEmails.ini.
                receivedGUIDs = new RenmeRix.ConfigFile(SettingsFolder + @"\DownloadedEmails.ini");

                // On the named development machine, with a debugger attached, a fixed local folder
                // replaces the path stored in the database.
                if ((Environment.MachineName == "DEVBOX-PC") && Debugger.IsAttached)
                {
                    DocStorePath = @"D:\Work\Projects\Vendor Modules\Email to Incident\DocStore";
                    RenmeRix.Log.Write(@"Using Evolution Document Storage Path: [" + DocStorePath + "]", Color.Green, "FrmMain_Shown", "", false);
                }
                else
                {
                    try
                    {
                        // Reads the path from defaults row 1. On any failure the method returns
                        // before tmrMain.Start, so scheduled polling never begins.
                        DocStorePath = Evo.DatabaseContext.ExecuteCommandScalar("SELECT vDocStorePath FROM _rtblCMDefaults WHERE idCMDefaults = 1 ").ToString();
                        RenmeRix.Log.Write(@"Using Evolution Document Storage Path: [" + DocStorePath + "]", Color.Green, "FrmMain_Shown", "", false);
                    }
                    catch (Exception err)
                    {
                        RenmeRix.Log.Write(@"Failure to read Evolutions Document Storage path [vDocStorePath in _rtblCMDefaults table]", Color.Red, "FrmMain_Shown", "", false);
                        RenmeRix.Log.Write("Error: " + err.Message, Color.Red, "FrmMain_Shown", "", false);
                        return;
                    }
                }
                // Reached only when the document store path is known, since every imported email
                // is copied there.
                tmrMain.Start();
            }
        }

        /// <summary>
        /// Processes one mailbox. It connects over POP3 and, for each UID not yet recorded, runs
        /// its own database transaction that records a skip, adds an action to the incident named
        /// in the subject, or creates a new incident. A UID is recorded only after a skip or a
        /// commit. Any exception for one message rolls back its transaction, is logged, and leaves
        /// the UID to be retried on the next pass. fakeFrom carries the account's ReplyToAddress as
        /// the auto-reply sender.
        /// </summary>
        private void FetchAllMessages(string hostname, int port, bool useSsl, string emailAddress,
            string emailPassword, string strBodyTemplate, DataRow drEmailConfig, string fakeFrom)
        {
            try
            {
                // The password is masked in the log text.
                RenmeRix.Log.Write(string.Format("Fetching emails from POP3 server: [{0}:{1}] UseSSL: [{2}] for email address: [{3}] and password: [{4}]...",
                    hostname, port, useSsl, emailAddress, "********"), "FetchAllMessages", "");

                // The using block disposes the client even on the early return for an empty
                // mailbox, where Disconnect is not called.
                using (OpenPop.Pop3.Pop3Client popClient = new OpenPop.Pop3.Pop3Client())
                {
                    popClient.Connect(hostname, port, useSsl);
                    RenmeRix.Log.Write("Connecting to account: " + emailAddress, Color.Green, "FetchAllMessages", "", false);
                    popClient.Authenticate(emailAddress, emailPassword, OpenPop.Pop3.AuthenticationMethod.UsernameAndPassword);

                    int messageCount = popClient.GetMessageCount();
                    // The UID list and the message numbers come from the same session in the same
                    // order, so index i here is message number i+1 in the GetMessageHeaders and
                    // GetMessage calls below.
                    List<string> allMessageUIDs = popClient.GetMessageUids();

                    if (messageCount == 0)
                    {
                        RenmeRix.Log.Write("No emails found on account.", Color.Green, "FetchAllMessages", "", false);
                        return;
                    }
                    RenmeRix.Log.Write(messageCount.ToString() + " emails found on account. (some may have been imported already)", Color.Green, "FetchAllMessages", "", false);
                    int newEmails = 0;
                    for (int i = 0; i < allMessageUIDs.Count; i++)
                    {
                        string UID = allMessageUIDs[i];

                        // Lookup is per account: the section is the email address and the key is
                        // the UID.
                        string value = receivedGUIDs.ReadValue(emailAddress, UID);
                        if (value != "")		// Allready imported
                            continue;

                        // Counts every unrecorded UID, including those that are then skipped or
                        // fail.
                        newEmails++;
                        try
                        {
                            // Each message gets its own transaction. Every path below ends in a
                            // commit, a rollback, or the catch at the end of this loop body.
                            Evo.DatabaseContext.BeginTran();
                            // Only the headers are fetched first, so a skipped message never
                            // downloads its body.
                            OpenPop.Mime.Header.MessageHeader currentMessageHeader = popClient.GetMessageHeaders(i + 1);

                            RenmeRix.Log.Write("Message Subject: " + currentMessageHeader.Subject + " Sent on: " + currentMessageHeader.DateSent.ToString("yyyy/MM/dd HH:mm:ss") + " From: " + currentMessageHeader.From?.Address,
                                Color.Blue, "FetchAllMessages", "", false);

                            // Short-circuit || ensures From.Address is read only after the null
                            // check.
                            if (currentMessageHeader.From == null || currentMessageHeader.From.Address.Trim() == "")
                            {
                                RenmeRix.Log.Write("Email has no sender (from address) and is being ignored",
                                    Color.Black, "FetchAllMessages", "", false);
                                // Recorded so the message is not examined again on later passes. The
                                // transaction begun above is closed, as on every skip below.
                                receivedGUIDs.WriteValue(emailAddress, UID, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                                Evo.DatabaseContext.RollbackTran();
                                continue;
                            }
                            // The subject is needed both for reference matching and as the outline
                            // of a new incident, so a missing or blank one is skipped and
                            // recorded.
                            if (currentMessageHeader.Subject == null || currentMessageHeader.Subject.Trim() == "")
                            {
                                RenmeRix.Log.Write("Email has no subject and is being ignored",
                                    Color.Black, "FetchAllMessages", "", false);
                                receivedGUIDs.WriteValue(emailAddress, UID, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                                Evo.DatabaseContext.RollbackTran();
                                continue;
                            }
                            RenmeRix.Log.Write("Reading date sent...", Color.Gray, "FetchAllMessages", "", false);
                            DateTime emailReceivedDate = currentMessageHeader.DateSent;
                            // The cutoff is seven days before now, and dateDif.Days truncates
                            // toward zero, so with a threshold of 1 a message is skipped once it
                            // is at least eight full days old. For example, an email sent nine
                            // days ago gives 2 days and is skipped. One sent 7.5 days ago gives 0
                            // and is processed. One sent today gives about -7 and is processed.
                            // Under a debugger the threshold is 365 days.
                            DateTime cutoffDate = DateTime.Now.AddDays(-7);

                            RenmeRix.Log.Write(string.Format("Email [" + (i + 1).ToString() + " of " + messageCount.ToString() + "] with UID: [{0}] Date Received" +
                                    " [{1}] Subject [{2}]", UID, emailReceivedDate.ToString("yyyy/MM/dd"), currentMessageHeader.Subject),
                                Color.Green, "FetchAllMessages", "", false);
                            TimeSpan dateDif = cutoffDate - emailReceivedDate;
                            if (dateDif.Days >= (Debugger.IsAttached ? 365 : 1))
                            {
                                RenmeRix.Log.Write("Email was sent [" + dateDif.Days.ToString() + "] days before " + cutoffDate.ToString("yyyy/MM/dd") + " and is being ignored", Color.Black, "FetchAllMessages", "", false);
                                receivedGUIDs.WriteValue(emailAddress, UID, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                                Evo.DatabaseContext.RollbackTran();
                                continue;
                            }

                            // The full message is downloaded only after every skip check has
                            // passed.
                            OpenPop.Mime.Message currentMessage = popClient.GetMessage(i + 1);
                            RenmeRix.Log.Write(string.Format("Receiving email UID: ({0} / {1}): {2} ", i + 1, messageCount, currentMessage.Headers.Subject), Color.Black, "FetchAllMessages", "", false);

                            // The prefix and pad length define what an incident reference looks
                            // like inside a subject.
                            DataRow drIncidentSettings = Evo.DatabaseContext.ExecuteCommandSingleRow(
                                "SELECT TOP 1 vIncidentPrefix, iIncidentPadLength FROM _rtblCMDefaults");
                            string incidentPrefix = drIncidentSettings["vIncidentPrefix"].ToString();
                            int incidentPadLength = int.Parse(drIncidentSettings["iIncidentPadLength"].ToString());
                            string incidentRef = "";
                            // A subject word counts as a reference when it starts with the prefix
                            // and its trimmed length equals the prefix length plus the pad length.
                            // For example, prefix INC with pad length 6 matches INC000123 but not
                            // INC123 or [INC000123]. When several words match, the last one wins;
                            // an empty result means a new incident is created.
                            foreach (string singleWord in currentMessageHeader.Subject.Split(' '))
                            {
                                if (singleWord.StartsWith(incidentPrefix) && (singleWord.Trim().Length == (incidentPrefix.Length + incidentPadLength)))
                                {
                                    incidentRef = singleWord.Trim();
                                }
                            }
                            if (incidentRef != "")
                            {
                                RenmeRix.Log.Write("Updating existing incident [" + incidentRef + "] with response email", "FetchAllMessages", "");
                                // If constructing the incident from the reference fails, the
                                // per-message catch rolls back the transaction.
                                Evo.Incident incident = new Evo.Incident(incidentRef);
                                Evo.IncidentLogEntry newAction = incident.NewAction();
                                string strBody = "";
                                try
                                {
                                    // Plain text is tried first, then HTML. If a lookup throws,
                                    // for example because that part is absent, the next one is
                                    // tried, and if both fail the body stays empty. FixBody blanks
                                    // bodies that look like HTML; the full message is still stored
                                    // as a document below.
                                    strBody = FixBody(currentMessage.FindFirstPlainTextVersion().GetBodyAsText());
                                }
                                catch
                                {
                                    try
                                    {
                                        strBody = FixBody(currentMessage.FindFirstHtmlVersion().GetBodyAsText());
                                    }
                                    catch
                                    {
                                    }
                                }
                                RenmeRix.Log.Write(string.Format("Agent: {0}", drEmailConfig["Agent"]), Color.Gray, "FetchAllMessages", "", false);
                                // The action agent comes from the account's Agent column, looked
                                // up by name through Evo.Agent.
                                newAction.Agent = new Evo.Agent(drEmailConfig["Agent"].ToString());
                                RenmeRix.Log.Write(string.Format("Incident Agent Set to: {0}", newAction.Agent.DisplayName), Color.Gray, "FetchAllMessages", "", false);
                                // Single quotes become backticks in the stored resolution text.
                                newAction.Resolution = strBody.Replace("'", "`");

                                // Posted inside the open transaction, so the document rows added
                                // below are committed together with it.
                                incident.Post(newAction);

                                // Attach Email
                                try
                                {
                                    // Counts the email documents already stored for this incident,
                                    // named <reference>_E<nnn>, and the new one takes the next
                                    // number. For example, an incident created from one email
                                    // already has _E001, so its first reply gets 2, is saved as
                                    // Message_002.eml and is stored as <reference>_E002.
                                    string SQL = string.Format("SELECT COUNT(1) " +
                                                             "FROM _rtblDocStore " +
                                                             "WHERE cDocStoreName LIKE '{0}_E%' ", incident.Reference);
                                    int emailNum = int.Parse(Evo.DatabaseContext.ExecuteCommandScalar(SQL).ToString()) + 1;
                                    RenmeRix.Log.Write(string.Format("Email is part of chain, this the {0} message in the chain", emailNum), "FetchAllMessages", "");
                                    // Create Email file and extracted documents folder structure
                                    // Save Email to new folder structure
                                    // Save Email as Document Link
                                    string EmailStructurePath = string.Format(@"{0}\{1}\{2:yyyy-MM-dd}\MessageID-{3}", SettingsFolder, emailAddress, DateTime.Now, UID);
                                    Directory.CreateDirectory(EmailStructurePath);
                                    RenmeRix.Log.Write(string.Format("Saving the email file as filename: Message_{0:000}.eml", emailNum), "FetchAllMessages", "");
                                    FileInfo eMail = new FileInfo(string.Format(@"{0}\Message_{1:000}.eml", EmailStructurePath, emailNum));
                                    currentMessage.Save(eMail);

                                    // Adds the _rtblDocStore row only if that name is not already
                                    // present. It uses the account's DocumentCategory, or 0 when
                                    // no category matches, and puts the file name in both the name
                                    // and the description.
                                    SQL = string.Format(
                                             @"DECLARE @date datetime, 
                                                     @DocCatID int 

                                             SELECT @date = GETDATE() 
                                             SELECT @DocCatID = IsNull(idDocCat, 0) 
                                             FROM _rtblDocCat 
                                             WHERE cDescription = '{0}' 

                                             IF NOT EXISTS (SELECT 1 FROM _rtblDocStore WHERE cDocStoreName = '{1}_E{2:000}') 
                                             BEGIN 
                                               INSERT INTO _rtblDocStore ( cDocStoreName                  , cDocName  , iDocCatID, cDocDescription , dModified, iAgentID, bIsActive) 
                                               VALUES                    ('{3}_E{4:000}' ,'{5}', @DocCatID,'{6}'      , @date    , 1       , 1        ) 
                                             END "
                                             , drEmailConfig["DocumentCategory"].ToString().Replace("'", "''")
                                             , incident.Reference
                                             , emailNum
                                             , incident.Reference
                                             , emailNum
                                             , eMail.Name
                                             , eMail.Name);

                                    Evo.DatabaseContext.ExecuteCommandNonQuery(SQL);

                                    // Finds the document row by name and links it to the incident
                                    // through _rspAttachDocument, with LinkSource 1 and the
                                    // incident ID.
                                    SQL = string.Format(
                                          @"DECLARE @DocStoreID int 

                                             SELECT @DocStoreID = idDocStore 
                                             FROM _rtblDocStore 
                                             WHERE cDocStoreName = '{0}_E{1:000}' 
                                             
                                             EXEC _rspAttachDocument 
                                                @DocStoreID = @DocStoreID, 
                                                @LinkSource = 1, 
                                                @LinkID     = {2}, 
                                                @iBranchID  = 0 "
                                         , incident.Reference
                                         , emailNum
                                         , incident.ID);
                                    Evo.DatabaseContext.ExecuteCommandNonQuery(SQL);

                                    // The stored copy has no extension and carries the document
                                    // store name. An existing file is deleted first because
                                    // FileInfo.CopyTo without overwrite fails when the target
                                    // exists.
                                    if (File.Exists(string.Format(@"{0}\{1}_E{2:000}", DocStorePath, incident.Reference, emailNum)))
                                        File.Delete(string.Format(@"{0}\{1}_E{2:000}", DocStorePath, incident.Reference, emailNum));
                                    eMail.CopyTo(string.Format(@"{0}\{1}_E{2:000}", DocStorePath, incident.Reference, emailNum));
                                    RenmeRix.Log.Write("Successfully linked chain email to message as attachment",
                                        Color.Green, "FetchAllMessages", "", false);
                                    // Commit comes before the UID is recorded. If anything in this
                                    // block fails, the error is logged, the posted action is rolled
                                    // back and the UID stays unrecorded, so the message is fetched
                                    // again on the next pass.
                                    Evo.DatabaseContext.CommitTran();
                                    receivedGUIDs.WriteValue(emailAddress, UID, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                                }
                                catch (Exception err)
                                {
                                    // The rollback also removes the action posted above, since it
                                    // shares this transaction; the per-message catch is not
                                    // reached.
                                    RenmeRix.Log.Write(err.Message, Color.Red, "FetchAllMessages", "", false);
                                    if (Evo.DatabaseContext.IsTransactionPending) Evo.DatabaseContext.RollbackTran();
                                }
                            }
                            else
                            {
                                // Create incident
                                Evo.Incident incident = new Evo.Incident();
                                // The subject becomes the outline, and the incident is due one day
                                // from now.
                                incident.Outline = currentMessageHeader.Subject;
                                incident.DueBy = DateTime.Now.AddDays(1);
                                // Finds the person whose email equals the sender, together with
                                // any linked AR customer. TOP 1 limits the result to one row, so
                                // the else branch covers only the no-match case.
                                string SQL = @"SELECT TOP 1 IsNull(idPeople, 0) AS [PeopleID], 
                                                            IsNull(C.DCLink, 0) AS [CustomerID] 
                                                FROM _rtblPeople P LEFT JOIN _rtblPeopleLinks L 
                                                                        ON P.idPeople = L.iPeopleID 
                                                                        AND L.cModule = 'AR' 
                                                                LEFT JOIN Client C 
                                                                        ON L.iDebtorID = C.DCLink 
                                                WHERE P.cEmail = '" + currentMessage.Headers.From.Address.Trim().Replace("'", "''") + "' ";
                                DataTable dtEmailPersons = Evo.DatabaseContext.ExecuteCommandDataTable(SQL);
                                if (dtEmailPersons.Rows.Count == 1)
                                {
                                    incident.PersonID = int.Parse(dtEmailPersons.Rows[0]["PeopleID"].ToString());
                                    // CustomerID is 0 when the person has no AR link, which gives
                                    // the filter DCLink = 0.
                                    incident.Customer = Evo.Customer.Get("DCLink = " + dtEmailPersons.Rows[0]["CustomerID"]?.ToString());
                                }
                                else
                                {
                                    RenmeRix.Log.Write("Failed to link incident to person and or customer based on email [" + currentMessage.Headers.From.Address.Trim() + "].", Color.Gray, "FetchAllMessages", "", false);
                                }

                                // Takes the first incident type whose description equals the
                                // account's IncidentType. With no match, Rows[0] throws, the
                                // per-message catch rolls back, and the email is retried on the
                                // next pass.
                                incident.IncidentTypeID = int.Parse(Evo.IncidentType.List(string.Format("cDescription = '{0}'", drEmailConfig["IncidentType"].ToString().Replace("'", "''"))).Rows[0][0].ToString());
                                RenmeRix.Log.Write("Incident Type: " + incident.IncidentType.Description, Color.Gray, "FetchAllMessages", "", false);
                                Evo.IncidentLogEntry newAction = incident.NewAction();
                                string strBody = "";
                                try
                                {
                                    strBody = FixBody(currentMessage.FindFirstPlainTextVersion().GetBodyAsText());
                                }
                                catch
                                {
                                    try
                                    {
                                        strBody = FixBody(currentMessage.FindFirstHtmlVersion().GetBodyAsText());
                                    }
                                    catch
                                    {
                                    }
                                }
                                RenmeRix.Log.Write(string.Format("Agent: {0}", drEmailConfig["Agent"]), Color.Gray, "FetchAllMessages", "", false);
                                newAction.Agent = new Evo.Agent(drEmailConfig["Agent"].ToString());
                                RenmeRix.Log.Write(string.Format("Incident Agent Set to: {0}", newAction.Agent.DisplayName), Color.Gray, "FetchAllMessages", "", false);
                                newAction.Resolution = strBody.Replace("'", "`");

                                // Posts the new incident with its first action. incident.Reference
                                // and incident.ID are then used for the document names and links
                                // below.
                                incident.Post(newAction);

                                // Create Email file and extracted documents folder structure
                                string EmailStructurePath = string.Format(@"{0}\{1}\{2:yyyy-MM-dd}\MessageID-{3}", SettingsFolder, emailAddress, DateTime.Now, UID);
                                List<OpenPop.Mime.MessagePart> attachments;
                                // Failures while storing the email are only logged. Unlike the
                                // existing-incident branch, the transaction continues and the
                                // incident is still created.
                                try
                                {
                                    Directory.CreateDirectory(EmailStructurePath);
                                    // Save Email to new folder structure
                                    // Save Email as Document Link
                                    FileInfo eMail = new FileInfo(EmailStructurePath + @"\Message_001.eml");
                                    currentMessage.Save(eMail);
                                    SQL = string.Format(
                                        @"DECLARE @date datetime, @DocCatID int 
                                                 SELECT @date = GETDATE() 
                                                 SELECT @DocCatID = IsNull(idDocCat, 0) FROM _rtblDocCat WHERE cDescription = '{0}' 
                                                 IF NOT EXISTS (SELECT 1 FROM _rtblDocStore WHERE cDocStoreName = '{1}_E001') 
                                                 BEGIN 
                                                     INSERT INTO _rtblDocStore ( cDocStoreName         , cDocName  , iDocCatID, cDocDescription , dModified, iAgentID, bIsActive) 
                                                     VALUES                    ('{2}_E001' ,'{3}', @DocCatID, '{4}'     , @date    , 1       , 1        ) 
                                                 END ",
                                        drEmailConfig["DocumentCategory"].ToString().Replace("'", "''"),
                                        incident.Reference,
                                        incident.Reference,
                                        eMail.Name,
                                        eMail.Name);

                                    Evo.DatabaseContext.ExecuteCommandNonQuery(SQL);

                                    SQL = string.Format(
                                             @"DECLARE @DocStoreID int 
                                             SELECT @DocStoreID = idDocStore FROM _rtblDocStore WHERE cDocStoreName = '{0}_E001' 
                                             EXEC _rspAttachDocument @DocStoreID = @DocStoreID, 
                                                                     @LinkSource = 1, 
                                                                     @LinkID     = {1}, 
                                                                     @iBranchID  = 0 ",
                                        incident.Reference, incident.ID);
                                    Evo.DatabaseContext.ExecuteCommandNonQuery(SQL);

                                    // Same replace-then-copy as for replies, under the fixed name
                                    // <reference>_E001.
                                    if (File.Exists(DocStorePath + @"\" + incident.Reference + "_E001"))
                                        File.Delete(DocStorePath + @"\" + incident.Reference + "_E001");
                                    eMail.CopyTo(DocStorePath + @"\" + incident.Reference + "_E001");
                                    RenmeRix.Log.Write("Successfully linked email to message as attachment", Color.Green, "FetchAllMessages", "", false);
                                }
                                catch (Exception err)
                                {
                                    RenmeRix.Log.Write(err.Message, Color.Red, "FetchAllMessages", "", false);
                                }

                                // Attachments are looked up in every case. SaveAttachments,
                                // compared with the exact text True, decides whether they are
                                // stored.
                                attachments = currentMessage.FindAllAttachments();
                                if (drEmailConfig["SaveAttachments"].ToString() != "True")
                                {
                                    RenmeRix.Log.Write("Email may have attachments but you have opted to not save them", Color.Gray, "FetchAllMessages", "", false);
                                }
                                else
                                {
                                    // Find all document attachments
                                    RenmeRix.Log.Write("Found " + attachments.Count.ToString() + " attachments on email...", Color.Gray, "FetchAllMessages", "", false);

                                    // k counts only attachments that are actually saved, so the
                                    // stored names run <reference>_1, <reference>_2 and so on with
                                    // no gaps when an attachment is skipped.
                                    int k = 0;
                                    string AttachmentStructurePath = Path.Combine(EmailStructurePath, "Attachements");
                                    Directory.CreateDirectory(AttachmentStructurePath);

                                    foreach (OpenPop.Mime.MessagePart attachment in attachments)
                                    {
                                        // Quotes are removed, and Path.GetFileName drops any
                                        // directory part of the supplied name.
                                        string fileName = Path.GetFileName(attachment.FileName.Replace("'", ""));

                                        RenmeRix.Log.Write("Attachment: " + fileName, Color.Gray, "FetchAllMessages", "", false);
                                        FileInfo attachmentInfo = new FileInfo(Path.Combine(AttachmentStructurePath, fileName));
                                        // Skips any attachment whose combined path does not sit
                                        // directly inside the attachment folder. For example, an
                                        // empty name or ".." resolves to a different directory and
                                        // is skipped.
                                        if (!string.Equals(attachmentInfo.DirectoryName, Path.GetFullPath(AttachmentStructurePath), StringComparison.OrdinalIgnoreCase))
                                        {
                                            RenmeRix.Log.Write("Attachment has an invalid file name and is being ignored", Color.Gray, "FetchAllMessages", "", false);
                                            continue;
                                        }
                                        // Saved into the per-message folder first; the copy into
                                        // the document store follows once the database rows exist.
                                        attachment.Save(attachmentInfo);

                                        k++;

                                        // Attach attachment to Evolution Incident
                                        SQL = string.Format(
                                                @"DECLARE @date datetime, 
                                                         @DocCatID int 

                                                 SELECT @date = GETDATE() 
                                                 SELECT @DocCatID = IsNull(idDocCat, 0) 
                                                 FROM _rtblDocCat 
                                                 WHERE cDescription = '{0}' 

                                                 IF NOT EXISTS (SELECT 1 FROM _rtblDocStore WHERE cDocStoreName = '{2}_{3}') 
                                                 BEGIN 
                                                    INSERT INTO _rtblDocStore (     cDocStoreName                              ,     cDocName    , iDocCatID,     cDocDescription , dModified, iAgentID, bIsActive) 
                                                    VALUES                    ('{2}_{3}' ,'{4}', @DocCatID,'{5}'    , @date    , 1       , 1        ) 
                                                 END ",
                                          drEmailConfig["DocumentCategory"].ToString().Replace("'", "''"), incident.Reference, incident.Reference, k, attachmentInfo.Name, attachmentInfo.Name);
                                        // Same insert-if-absent pattern as the email, under the
                                        // name <reference>_<k>.
                                        Evo.DatabaseContext.ExecuteCommandNonQuery(SQL);

                                        SQL = string.Format(
                                                @"DECLARE @DocStoreID int 
    
                                                 SELECT @DocStoreID = idDocStore 
                                                 FROM _rtblDocStore 
                                                 WHERE cDocStoreName = '{0}_{1}' 

                                                 EXEC _rspAttachDocument 
                                                            @DocStoreID = @DocStoreID, 
                                                            @LinkSource = 1, 
                                                            @LinkID     = {2}, 
                                                            @iBranchID  = 0 ",
                                          incident.Reference, k, incident.ID);

                                        Evo.DatabaseContext.ExecuteCommandNonQuery(SQL);
                                        // Replace-then-copy into the document store as
                                        // <reference>_<k>, with no extension.
                                        if (File.Exists(string.Format(@"{0}\{1}_{2}", DocStorePath, incident.Reference, k)))
                                            File.Delete(string.Format(@"{0}\{1}_{2}", DocStorePath, incident.Reference, k));
                                        attachmentInfo.CopyTo(string.Format(@"{0}\{1}_{2}", DocStorePath, incident.Reference, k));
                                    }
                                }

                                // Auto reply is handled only in this new-incident branch; actions
                                // added to existing incidents send none.
                                if (drEmailConfig["AutoReply"].ToString() == "True")
                                {
                                    // In the subject, {0} becomes the reference. In the body
                                    // template, {0} is the reference and {1} is the original
                                    // subject. For example, "Ticket {0} logged" becomes "Ticket
                                    // INC000123 logged". Plain Replace leaves any other braces as
                                    // they are.
                                    string strSubject = drEmailConfig["Subject"].ToString().Replace("{0}", incident.Reference);
                                    strBody = strBodyTemplate.Replace("{0}", incident.Reference).Replace("{1}", currentMessage.Headers.Subject);

                                    //Check if we are debugging.
                                    if (Environment.MachineName != "DEVBOX-PC")
                                    {
                                        // A failed send throws, and the per-message catch rolls
                                        // back the new incident. The email is then processed again
                                        // on the next pass, incident included.
                                        bool emailSent = RenmeRix.Email.SendThymeMail(strSubject, strBody, currentMessage.Headers.From.Address, fakeFrom);
                                        if (!emailSent) throw new Exception("Failed to send email, will try again later");
                                    }
                                    else
                                    {
                                        // On the named development machine, an attached debugger
                                        // suppresses the reply; without one, the reply goes to a
                                        // fixed test recipient instead of the sender.
                                        if (Debugger.IsAttached)
                                        {
                                            RenmeRix.Log.Write("Debugging, no reply email will be sent.", "FetchAllMessages", "");
                                        }
                                        else
                                        {
                                            bool emailSent = RenmeRix.Email.SendThymeMail(strSubject, strBody, "developer@vendor.example", fakeFrom);
                                            if (!emailSent) throw new Exception("Failed to send email, will try again later");
                                        }
                                    }
                                }
                                else
                                {
                                    RenmeRix.Log.Write("Emails for : " + incident.Reference + " has not been sent, as it has not been configured to send.", Color.Green, "FetchAllMessages", "", false);
                                }
                                // Committed only after the reply step, so a failed reply leaves no
                                // incident behind. Files already written to disk stay where they
                                // are.
                                Evo.DatabaseContext.CommitTran();
                                receivedGUIDs.WriteValue(emailAddress, UID, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                                RenmeRix.Log.Write("Incident: " + incident.Reference + " created", Color.Green, "FetchAllMessages", "", false);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Rolls back only while a transaction is still open; the loop then
                            // moves on to the next UID.
                            if (Evo.DatabaseContext.IsTransactionPending)
                            {
                                Evo.DatabaseContext.RollbackTran();
                            }

                            RenmeRix.Log.Write(ex.Message, Color.Red, "FetchAllMessages", "", false);
                        }
                        // A blank log line separates the messages.
                        RenmeRix.Log.Write("", Color.Green, "FetchAllMessages", "", false);
                    }
                    // newEmails counts unrecorded UIDs seen, not incidents created.
                    RenmeRix.Log.Write(string.Format("Found a total of {0} new emails", newEmails), "FetchAllMessages", "");
                    popClient.Disconnect();
                }
            }
            catch (Exception ex)
            {
                // Connection, login or listing failures end this account's pass. ProcessEmails
                // still runs the remaining accounts.
                RenmeRix.Log.Write(ex.Message, Color.Red, "FetchAllMessages", "", false);
            }
        }

        /// <summary>
        /// Returns an empty body when the text contains HTML in any letter case, or contains both
        /// '&lt;' and '&gt;'; for example, "a &lt; b &gt; c" is also blanked. Otherwise the input
        /// comes back unchanged. A null input throws, and the callers' try blocks catch it.
        /// </summary>
        static string FixBody(string input)
        {
            if (input.ToUpper().Contains("HTML") || (input.Contains("<") && input.Contains(">")))
            {
                RenmeRix.Log.Write("Email is HTML using blank body for incident, and attaching email to incident",
                    "FixBody", "");
                return "";
            }

            return input;
        }

        /// <summary>
        /// Pauses the timer while the modal locator dialog edits configFile, then reloads settings,
        /// reconnects, and re-enables Configuration if both connections test successfully. Setting
        /// Enabled to true starts the timer even if startup had left it stopped.
        /// </summary>
        private void bbiConfigDB_ItemClick(object sender, ItemClickEventArgs e)
        {
            tmrMain.Enabled = false;

            Form f = new RenmeRix.frmLocateEvoDB(configFile, "", "", true);
            f.ShowDialog();

            configFile.LoadConfigInformation(RenmeRix.ConfigFile.DBtype.Evolution, null);
            ConnectIfNotConnected();

            if (configFile.EvolutionConnectionConnects && configFile.CommonConnectionConnects)
                bbiConfig.Enabled = true;

            tmrMain.Enabled = true;
        }

        /// <summary>
        /// Pauses the timer while the listing dialog edits the accounts in configFile, then
        /// rebuilds dtEmailAddresses from it.
        /// </summary>
        private void bbiConfig_ItemClick(object sender, ItemClickEventArgs e)
        {
            tmrMain.Enabled = false;

            Form f = new frmListingConfig(configFile);
            f.ShowDialog();
            LoadEmails();

            tmrMain.Enabled = true;
        }

        /// <summary>
        /// Runs on a background thread and processes the enabled accounts in table order, one
        /// mailbox at a time. Receive is disabled for the whole run, which also keeps the timer
        /// from starting a second run. The log is cleared at the start of each run.
        /// </summary>
        private void ProcessEmails()
        {
            bbiEmails.Enabled = false;
            RenmeRix.Log.Clear();
            // Failures are logged here: unhandled on this thread they would end the program and
            // leave Receive disabled.
            try
            {
                ConnectIfNotConnected();

                // The Select filter compares strings, so only the exact text True enables an
                // account.
                foreach (DataRow drEmail in dtEmailAddresses.Select("Enabled = 'True'"))
                {
                    try
                    {
                        // The reply template must exist at Data\{Username}\EmailTemplate.htm for every
                        // enabled account, even one with auto reply off; without it only this account is skipped.
                        StreamReader templateReader = new StreamReader($@"{Application.StartupPath}\Data\{drEmail["Username"]}\EmailTemplate.htm");
                        string strBodyTemplate = templateReader.ReadToEnd();
                        templateReader.Close();
                        // Every account is read over SSL on port 995, using the username as both
                        // login and mailbox address. ReplyToAddress is passed as the auto-reply
                        // sender.
                        FetchAllMessages(drEmail["ServerIP"].ToString(), 995, true, drEmail["Username"].ToString(), drEmail["Password"].ToString(), strBodyTemplate, drEmail, drEmail["ReplyToAddress"].ToString());
                    }
                    catch (Exception ex)
                    {
                        RenmeRix.Log.Write(ex.Message, Color.Red, "ProcessEmails", "", false);
                    }
                }
            }
            catch (Exception ex)
            {
                RenmeRix.Log.Write(ex.Message, Color.Red, "ProcessEmails", "", false);
            }

            // Re-enabled after all accounts, even when some failed, so the next scheduled run can
            // start.
            bbiEmails.Enabled = true;
        }

        /// <summary>
        /// Starts ProcessEmails on a background thread, which does not keep the process alive once
        /// the window closes. The timer also calls this handler, with null arguments.
        /// </summary>
        private void bbiEmails_ItemClick(object sender, ItemClickEventArgs e)
        {
            Thread receiveThread = new Thread(ProcessEmails);
            receiveThread.IsBackground = true;
            receiveThread.Start();
        }

        /// <summary>
        /// Each second it updates the clock. Between 04:00 and 23:00 it triggers a run when the
        /// minutes since 04:00 are a multiple of five and the second is 0. For example, at
        /// 09:00:00.3 the difference is 300.005 minutes, which "###" formats as 300, and 300 % 5 is
        /// 0, so a run starts if Receive is enabled. The last run is at 22:55, because 23:00:00
        /// plus milliseconds is past the window. Exceptions are swallowed so ticking continues.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            txtTime.Text = DateTime.Now.ToString("HH:mm:ss");
            try
            {
                if ((DateTime.Now.TimeOfDay >= DateTime.Parse("04:00:00").TimeOfDay) && (DateTime.Now.TimeOfDay <= DateTime.Parse("23:00:00").TimeOfDay))
                {
                    int timeDif = int.Parse((DateTime.Now.TimeOfDay.TotalMinutes - DateTime.Parse("04:00:00").TimeOfDay.TotalMinutes).ToString("###"));
                    if (((timeDif % 5) == 0) && (DateTime.Now.Second == 0))
                    {

                        if (bbiEmails.Enabled)
                            bbiEmails_ItemClick(null, null);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Registers under the same product code, EI, that FrmMain_Shown checks with DaysLeft; that
        /// check runs only at startup.
        /// </summary>
        private void barButtonItem4_ItemClick(object sender, ItemClickEventArgs e)
        {
            RenmeRix.Registration.Register("EI", "");
        }

        /// <summary>
        /// Disposes the designer container, which owns the bar manager, the controller and the
        /// timer, and then the form itself.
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
        /// Designer layout: Receive and Configuration start disabled, tmrMain ticks every 1000 ms
        /// once started, and Load is wired to Form1_Load, which hooks Shown for startup.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.bar2 = new DevExpress.XtraBars.Bar();
            this.barSubItem1 = new DevExpress.XtraBars.BarSubItem();
            this.barButtonItem4 = new DevExpress.XtraBars.BarButtonItem();
            this.bbiConfigDB = new DevExpress.XtraBars.BarButtonItem();
            this.bbiConfig = new DevExpress.XtraBars.BarButtonItem();
            this.bbiEmails = new DevExpress.XtraBars.BarButtonItem();
            this.barAndDockingController1 = new DevExpress.XtraBars.BarAndDockingController(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barCheckItem1 = new DevExpress.XtraBars.BarCheckItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel4 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel5 = new System.Windows.Forms.ToolStripStatusLabel();
            this.tmrMain = new System.Windows.Forms.Timer(this.components);
            this.txtTime = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // richTextBox1
            // 
            this.richTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBox1.Location = new System.Drawing.Point(0, 24);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(1041, 596);
            this.richTextBox1.TabIndex = 0;
            this.richTextBox1.Text = "";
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
            this.bbiEmails,
            this.barCheckItem1,
            this.bbiConfigDB,
            this.bbiConfig,
            this.barSubItem1,
            this.barButtonItem4});
            this.barManager1.MainMenu = this.bar2;
            this.barManager1.MaxItemId = 7;
            // 
            // bar2
            // 
            this.bar2.BarName = "Main menu";
            this.bar2.DockCol = 0;
            this.bar2.DockRow = 0;
            this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar2.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barSubItem1),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.bbiConfigDB, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.bbiConfig, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.bbiEmails, "", true, true, true, 0, null, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph)});
            this.bar2.OptionsBar.MultiLine = true;
            this.bar2.OptionsBar.UseWholeRow = true;
            this.bar2.Text = "Main menu";
            // 
            // barSubItem1
            // 
            this.barSubItem1.Caption = "File";
            this.barSubItem1.Id = 4;
            this.barSubItem1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem4)});
            this.barSubItem1.Name = "barSubItem1";
            // 
            // barButtonItem4
            // 
            this.barButtonItem4.Caption = "Register";
            this.barButtonItem4.Id = 5;
            this.barButtonItem4.Name = "barButtonItem4";
            this.barButtonItem4.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem4_ItemClick);
            // 
            // bbiConfigDB
            // 
            this.bbiConfigDB.Caption = "DB Connection";
            this.bbiConfigDB.Id = 2;
            this.bbiConfigDB.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("bbiConfigDB.ImageOptions.Image")));
            this.bbiConfigDB.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("bbiConfigDB.ImageOptions.LargeImage")));
            this.bbiConfigDB.Name = "bbiConfigDB";
            this.bbiConfigDB.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiConfigDB_ItemClick);
            // 
            // bbiConfig
            // 
            this.bbiConfig.Caption = "Configuration";
            this.bbiConfig.Enabled = false;
            this.bbiConfig.Id = 3;
            this.bbiConfig.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("bbiConfig.ImageOptions.Image")));
            this.bbiConfig.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("bbiConfig.ImageOptions.LargeImage")));
            this.bbiConfig.Name = "bbiConfig";
            this.bbiConfig.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiConfig_ItemClick);
            // 
            // bbiEmails
            // 
            this.bbiEmails.Caption = "Receive Emails";
            this.bbiEmails.Enabled = false;
            this.bbiEmails.Id = 0;
            this.bbiEmails.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("bbiEmails.ImageOptions.Image")));
            this.bbiEmails.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("bbiEmails.ImageOptions.LargeImage")));
            this.bbiEmails.Name = "bbiEmails";
            this.bbiEmails.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.bbiEmails_ItemClick);
            // 
            // barAndDockingController1
            // 
            this.barAndDockingController1.PaintStyleName = "WindowsXP";
            this.barAndDockingController1.PropertiesDocking.ViewStyle = DevExpress.XtraBars.Docking2010.Views.DockingViewStyle.Classic;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.barManager1;
            this.barDockControlTop.Size = new System.Drawing.Size(1041, 26);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 642);
            this.barDockControlBottom.Manager = this.barManager1;
            this.barDockControlBottom.Size = new System.Drawing.Size(1041, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 26);
            this.barDockControlLeft.Manager = this.barManager1;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 616);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1041, 26);
            this.barDockControlRight.Manager = this.barManager1;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 616);
            // 
            // barCheckItem1
            // 
            this.barCheckItem1.Caption = "barCheckItem1";
            this.barCheckItem1.Id = 1;
            this.barCheckItem1.Name = "barCheckItem1";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripStatusLabel2,
            this.toolStripStatusLabel3,
            this.toolStripStatusLabel4,
            this.toolStripStatusLabel5});
            this.statusStrip1.Location = new System.Drawing.Point(0, 617);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.statusStrip1.Size = new System.Drawing.Size(1041, 25);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 184;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.toolStripStatusLabel1.Image = global::EmailToIncident.Properties.Resources.calander;
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(51, 20);
            this.toolStripStatusLabel1.Text = "Date";
            this.toolStripStatusLabel1.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.toolStripStatusLabel2.Image = global::EmailToIncident.Properties.Resources.agent;
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.Size = new System.Drawing.Size(58, 20);
            this.toolStripStatusLabel2.Text = "Agent";
            this.toolStripStatusLabel2.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            // 
            // toolStripStatusLabel3
            // 
            this.toolStripStatusLabel3.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.toolStripStatusLabel3.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.toolStripStatusLabel3.Name = "toolStripStatusLabel3";
            this.toolStripStatusLabel3.Size = new System.Drawing.Size(98, 20);
            this.toolStripStatusLabel3.Text = "Company Name";
            // 
            // toolStripStatusLabel4
            // 
            this.toolStripStatusLabel4.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.toolStripStatusLabel4.Image = global::EmailToIncident.Properties.Resources.dbcommon;
            this.toolStripStatusLabel4.Name = "toolStripStatusLabel4";
            this.toolStripStatusLabel4.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.toolStripStatusLabel4.Size = new System.Drawing.Size(91, 20);
            this.toolStripStatusLabel4.Text = "Common DB";
            // 
            // toolStripStatusLabel5
            // 
            this.toolStripStatusLabel5.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.toolStripStatusLabel5.Image = global::EmailToIncident.Properties.Resources.db;
            this.toolStripStatusLabel5.Name = "toolStripStatusLabel5";
            this.toolStripStatusLabel5.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.toolStripStatusLabel5.Size = new System.Drawing.Size(77, 20);
            this.toolStripStatusLabel5.Text = "Server\\DB";
            // 
            // tmrMain
            // 
            this.tmrMain.Interval = 1000;
            this.tmrMain.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // txtTime
            // 
            this.txtTime.Enabled = false;
            this.txtTime.Location = new System.Drawing.Point(939, 2);
            this.txtTime.Name = "txtTime";
            this.txtTime.Size = new System.Drawing.Size(98, 21);
            this.txtTime.TabIndex = 189;
            this.txtTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1041, 642);
            this.Controls.Add(this.txtTime);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("frmMain.IconOptions.Icon")));
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Email to Incident - for Sage Evolution ";
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
