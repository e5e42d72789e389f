/*
 * Drives the Email to Incident main window and its configuration dialog through reflection,
 * calling private handlers and reading private fields directly instead of clicking. Tests that
 * need settings write their own file, either in a fresh temp folder or in the Data folder beside
 * the binaries, and each database name is a new Ei-prefixed GUID on the shared SQL Server fixture.
 * Started must come first in every test. It creates the window, runs its Shown handler, and only
 * then swaps in the test's settings. The mail test also starts a POP3 server from a script and an
 * SMTP sink, and its finally block closes both static database connections and stops both servers.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using EmailToIncident;
using RenmeRix;
using Xunit;

namespace Tests
{
    /// <summary>Email to Incident: the jobs' own code behind the licence check, against local POP3, SMTP and SQL servers.</summary>
    [Collection("SqlServer")]
    public class EmailToIncidentTests
    {
        /// <summary>
        /// Instance members only, public ones excluded. Each helper below looks the member up on
        /// frmMain, whatever object it is handed.
        /// </summary>
        private const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly SqlStandIn server;
        public EmailToIncidentTests(SqlStandIn server) => this.server = server;

        private static object Get(object o, string field) => typeof(frmMain).GetField(field, Any).GetValue(o);
        private static void Set(object o, string field, object value) => typeof(frmMain).GetField(field, Any).SetValue(o, value);
        private static object Call(object o, string method, params object[] args) => typeof(frmMain).GetMethod(method, Any).Invoke(o, args);

        /// <summary>
        /// Each call makes a new GUID-named folder under the temp path and returns its full path,
        /// so one test's settings and templates never meet another's.
        /// </summary>
        private static string TempDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ei-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>The main window after its startup, which stops at the licence check (there is no License.db).</summary>
        private static frmMain Started(ConfigFile config)
        {
            var form = new frmMain();
            // Reading Handle forces the native window to be created without showing the form,
            // before the Shown handler is called by hand.
            IntPtr handle = form.Handle;
            Call(form, "FrmMain_Shown", form, EventArgs.Empty);
            // Set after the handler, so whatever startup assigned is replaced by the test's
            // config, null included.
            Set(form, "configFile", config);
            return form;
        }

        private static void Run(string file, string args)
        {
            // UseShellExecute false runs the file as a plain process, and the call blocks until
            // that process exits.
            using (var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false })) p.WaitForExit();
        }

        /// <summary>
        /// The subject argument is a whole header line with its CRLF, so passing an empty string
        /// leaves the message with no Subject header. Every message is multipart, with the body as
        /// plain text and a log.txt attachment holding "paper jam". Date is UTC in RFC 1123 form,
        /// and Message-ID is unique per call.
        /// </summary>
        private static string Mail(string from, string subject, string body) =>
            $"From: {from}\r\nTo: support@example.test\r\n{subject}Date: {DateTime.Now.ToUniversalTime():R}\r\nMessage-ID: <{Guid.NewGuid():N}@example.test>\r\n" +
            "MIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=\"B\"\r\n\r\n--B\r\nContent-Type: text/plain\r\n\r\n" + body +
            "\r\n--B\r\nContent-Type: text/plain; name=\"log.txt\"\r\nContent-Disposition: attachment; filename=\"log.txt\"\r\n\r\npaper jam\r\n--B--\r\n";

        [Fact]
        public void Startup_Unlicensed_DisablesTheButtons()
        {
            frmMain form = Started(null);
            foreach (string button in new[] { "bbiEmails", "bbiConfigDB", "bbiConfig" })
                Assert.False(((DevExpress.XtraBars.BarButtonItem)Get(form, button)).Enabled);
            Assert.False(((System.Windows.Forms.Timer)Get(form, "tmrMain")).Enabled);
        }

        // The Configuration dialog saves accounts that LoadEmails reads back, once each however often it runs.
        [Fact]
        public void Configuration_SavesAccountsThatLoadEmailsReadsBack()
        {
            var config = new ConfigFile(Path.Combine(TempDir(), "Settings.ini"));
            var dialog = new frmListingConfig(config);
            foreach (string user in new[] { "one@example.test", "two@example.test" })
            {
                DataRow row = dialog.Accounts.NewRow();
                row["ServerIP"] = "127.0.0.1"; row["Username"] = user; row["Password"] = "pw"; row["IncidentType"] = "Email";
                row["Enabled"] = true; row["Subject"] = "Ref {0}"; row["ReplyToAddress"] = "desk@example.test"; row["Template"] = "<p>{0}</p>";
                dialog.Accounts.Rows.Add(row);
            }
            // Save returns null when it succeeds.
            Assert.Null(dialog.Save());
            // A pipe separates the fields of a stored account line (see the Account0 values
            // below), so an Agent containing one makes Save return a non-null result.
            dialog.Accounts.Rows[0]["Agent"] = "A|B";
            Assert.NotNull(dialog.Save());

            frmMain form = Started(config);
            // LoadEmails runs twice: two saved accounts must still give two rows, not four.
            Call(form, "LoadEmails");
            Call(form, "LoadEmails");
            var rows = ((DataTable)Get(form, "dtEmailAddresses")).Rows.Cast<DataRow>().ToList();
            Assert.Equal(new[] { "one@example.test", "two@example.test" }, rows.Select(r => r["Username"].ToString()));
            // Values come back as strings. AutoReply and Agent were never set on this row, so they
            // read "False" and "".
            Assert.Equal(("True", "False", "Ref {0}", "desk@example.test", ""), ((string)rows[1]["Enabled"], (string)rows[1]["AutoReply"],
                (string)rows[1]["Subject"], (string)rows[1]["ReplyToAddress"], (string)rows[1]["Agent"]));
            // The template is written to a folder named after the account's user, beside the
            // settings file.
            Assert.Equal("<p>{0}</p>", System.IO.File.ReadAllText(Path.Combine(Path.GetDirectoryName(config.FilePath), "two@example.test", "EmailTemplate.htm")));
        }

        // A run whose enabled account has no reply template logs the failure and enables Receive again.
        [Fact]
        public void ProcessEmails_AccountWithoutTemplate_EndsWithReceiveEnabled()
        {
            var config = new ConfigFile(Path.Combine(TempDir(), "Settings.ini"));
            foreach (string db in new[] { "Evolution", "Common" })
                config.SaveConnection(db, "127.0.0.1," + server.Port, "Ei" + Guid.NewGuid().ToString("N"), "sa", "sa");
            config.WriteValue("Emailing", "Number Of Accounts", "1");
            // No EmailTemplate.htm exists for this user in the new folder, so processing this
            // enabled account hits the missing template.
            config.WriteValue("Emailing", "Account0", "127.0.0.1|none@example.test|pw|Email|desk|True|False|Ref {0}|False|||desk@example.test");
            config.LoadConfigInformation(ConfigFile.DBtype.Evolution, null);
            frmMain form = Started(config);
            Call(form, "LoadEmails");
            try { Call(form, "ProcessEmails"); }
            finally { Pastel.Evolution.DatabaseContext.DBConnection?.Close(); RenmeRix.Evolution.DatabaseContext.DBConnection?.Close(); }
            Assert.True(((DevExpress.XtraBars.BarButtonItem)Get(form, "bbiEmails")).Enabled);
        }

        // A new mail becomes an incident with its documents and a reply; a reply mail becomes an action;
        // a mail without subject is only recorded; a second run adds nothing.
        [Fact]
        public void FetchAllMessages_TurnsMailsIntoIncidentsAndActions()
        {
            string db = "Ei" + Guid.NewGuid().ToString("N"), temp = TempDir(), maildir = Path.Combine(temp, "mail"), smtpdir = Path.Combine(temp, "smtp");
            string docStore = Directory.CreateDirectory(Path.Combine(temp, "store")).FullName, data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            using (var c = new SqlConnection(server.Builder(db).ConnectionString))
            {
                c.Open();
                // ACME gets client id 2, and alice's person record (id 1) is linked to it, which
                // is why the incident is expected with person 1 and debtor 2. The doc store path
                // is set so attachments land in the test's store folder.
                new SqlCommand("INSERT INTO Agents (cAgentName, cDisplayName) VALUES ('desk', 'Desk'); INSERT INTO IncidentTypes (cDescription) VALUES ('Email'); " +
                    "INSERT INTO _rtblDocCat (cDescription) VALUES ('Mail'); INSERT INTO Client (Account, Name) VALUES ('X', 'Other'), ('ACME', 'Acme'); " +
                    "INSERT INTO _rtblPeople (cEmail) VALUES ('alice@example.test'); INSERT INTO _rtblPeopleLinks (iPeopleID, cModule, iDebtorID) VALUES (1, 'AR', 2); " +
                    "UPDATE _rtblCMDefaults SET vDocStorePath = @p", c) { Parameters = { new SqlParameter("@p", docStore) } }.ExecuteNonQuery();
            }
            Directory.CreateDirectory(Path.Combine(maildir, "new"));
            System.IO.File.WriteAllText(Path.Combine(maildir, "new", "1.eml"), Mail("Alice <alice@example.test>", "Subject: Printer broken\r\n", "It is broken."));
            System.IO.File.WriteAllText(Path.Combine(maildir, "new", "2.eml"), Mail("alice@example.test", "Subject: Re: INC000001 still\r\n", "Still broken."));
            System.IO.File.WriteAllText(Path.Combine(maildir, "new", "3.eml"), Mail("bob@example.test", "", "No subject."));

            int smtpPort = LocalServer.FreePort();
            string script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "OpenPop", "pop3-server.sh"));
            // The script serves maildir over POP3 on port 995 for the given user and password. It
            // keeps its state, including the dovecot.conf used to stop it, under temp/pop.
            Run("bash", $"\"{script}\" 995 \"{maildir}\" support@example.test secret \"{Path.Combine(temp, "pop")}\"");
            // The Mailbox handler saves each received message as a file in smtpdir; the reply is
            // read back from its new subfolder.
            var smtp = new LocalServer($"-m aiosmtpd -n -l 127.0.0.1:{smtpPort} -c aiosmtpd.handlers.Mailbox \"{smtpdir}\"", smtpPort);
            // Any server certificate is accepted so the SSL connection to the local POP3 server
            // succeeds. It is reset to null in the finally block.
            ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, errors) => true;
            try
            {
                // The settings and the downloaded-mail list live in the Data folder beside the
                // test binaries, which the finally block deletes.
                var config = new ConfigFile(Path.Combine(data, "Settings.ini"));
                config.SaveConnection("Evolution", "127.0.0.1," + server.Port, db, "sa", "sa");
                config.SaveConnection("Common", "127.0.0.1," + server.Port, db, "sa", "sa");
                config.WriteValue("SMTP", "Host", "127.0.0.1");
                config.WriteValue("SMTP", "Port", smtpPort.ToString());
                config.WriteValue("Emailing", "Number Of Accounts", "1");
                config.WriteValue("Emailing", "Account0", "127.0.0.1|support@example.test|secret|Email|desk|True|True|Logged {0}|True|Mail||desk@example.test");
                config.LoadConfigInformation(ConfigFile.DBtype.Evolution, null);
                Pastel.Evolution.DatabaseContext.DBConnection?.Close();
                RenmeRix.Evolution.DatabaseContext.DBConnection?.Close();

                frmMain form = Started(config);
                Set(form, "receivedGUIDs", new ConfigFile(Path.Combine(data, "DownloadedEmails.ini")));
                Set(form, "DocStorePath", docStore);
                Call(form, "ConnectIfNotConnected");
                Call(form, "LoadEmails");
                DataRow account = ((DataTable)Get(form, "dtEmailAddresses")).Rows[0];
                for (int run = 0; run < 2; run++)
                    Call(form, "FetchAllMessages", "127.0.0.1", 995, true, "support@example.test", "secret", "<p>{0}: {1}</p>", account, "desk@example.test");
                // The last mail (no subject) is skipped with its transaction closed.
                Assert.False(Pastel.Evolution.DatabaseContext.IsTransactionPending);

                DataTable Query(string sql) => Pastel.Evolution.DatabaseContext.ExecuteCommandDataTable(sql);
                DataRow incident = Query("SELECT idIncident, cReference, cOutline, iPersonID, iDebtorID FROM Incidents").Rows.Cast<DataRow>().Single();
                // Only the first mail opens an incident. Its outline comes from the subject, and
                // person and debtor come from alice's address, even in its "Alice <...>" form.
                Assert.Equal(("INC000001", "Printer broken", 1, 2), ((string)incident[1], (string)incident[2], (int)incident[3], (int)incident[4]));
                // The second mail's subject carries INC000001, so it adds a log entry to that
                // incident instead of opening a new one.
                Assert.Equal(new[] { "It is broken.", "Still broken." }, Query("SELECT cResolution FROM IncidentLog ORDER BY idIncidentLog").Rows.Cast<DataRow>().Select(r => r[0].ToString().Trim()));
                // _1 is the first mail's attachment; E001 and E002 are the two mails themselves.
                // The subjectless mail gets none.
                Assert.Equal(new[] { "INC000001_1", "INC000001_E001", "INC000001_E002" },
                    Query("SELECT cDocStoreName FROM _rtblDocStore ORDER BY cDocStoreName").Rows.Cast<DataRow>().Select(r => (string)r[0]));
                Assert.Equal(3, Convert.ToInt32(Query("SELECT COUNT(1) FROM _rtblDocLinks WHERE iLinkSource = 1 AND iLinkID = " + incident[0]).Rows[0][0]));
                Assert.Equal("paper jam", System.IO.File.ReadAllText(Path.Combine(docStore, "INC000001_1")).Trim());
                Assert.Contains("Subject: Printer broken", System.IO.File.ReadAllText(Path.Combine(docStore, "INC000001_E001")));
                // Exactly one reply is sent, for the first mail. Its subject comes from "Logged
                // {0}" and its body from the template passed to FetchAllMessages.
                string reply = System.IO.File.ReadAllText(Directory.GetFiles(Path.Combine(smtpdir, "new")).Single());
                Assert.Contains("Subject: Logged INC000001", reply);
                Assert.Contains("To: alice@example.test", reply);
                Assert.Contains("<p>INC000001: Printer broken</p>", reply);
                // One entry per downloaded mail, three in all including the subjectless one; the
                // second pass adds none.
                Assert.Equal(3, System.IO.File.ReadAllLines(Path.Combine(data, "DownloadedEmails.ini")).Count(l => l.Contains("=")));
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = null;
                Pastel.Evolution.DatabaseContext.DBConnection?.Close();
                RenmeRix.Evolution.DatabaseContext.DBConnection?.Close();
                // Stops the POP3 server through the config file the script wrote.
                Run("dovecot", $"-c \"{Path.Combine(temp, "pop", "dovecot.conf")}\" stop");
                smtp.Dispose();
                Directory.Delete(data, true);
                // frmMain files the mails under BaseDirectory + "Data", which lacks the separator in the test host.
                if (Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "Data")) Directory.Delete(AppDomain.CurrentDomain.BaseDirectory + "Data", true);
            }
        }
    }
}
