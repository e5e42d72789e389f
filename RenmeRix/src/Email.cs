/*
 * Sending mail over SMTP. The server, port, login, SSL flag and default sender are settings in
 * the "SMTP" section of a ConfigFile (the password protected with Encryption); CustomEmail.Setup
 * is the dialog that edits them.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Windows.Forms;

namespace RenmeRix
{
    /// <summary>
    /// Sends mail through SmtpClient with settings kept in a ConfigFile's "SMTP" section.
    /// SendThymeMail picks the settings file and calls CustomEmail.SendMail, turning any exception
    /// into a log entry and a false result. SendMail reads host, port, SSL flag and login from the
    /// file on every send. Setup writes those same keys, and ConfigFile saves each write at once,
    /// so a test mail sent straight after saving already uses the new values.
    /// </summary>
    public static class Email
    {
        /// <summary>Sends an HTML mail with the SMTP settings of Data\Settings.ini beside the
        /// program, or of Settings.ini there when that folder has none. False when it fails.</summary>
        public static bool SendThymeMail(string subject, string body, string to, string from)
        {
            string dataSettings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Settings.ini");
            var settings = System.IO.File.Exists(dataSettings) ? new ConfigFile(dataSettings) : new ConfigFile();
            try
            {
                // No owner is needed because no dialog is shown; the empty cc and bcc add no
                // addresses, and the caller's from may be null, which falls back to the "From"
                // setting.
                new CustomEmail(settings, null).SendMail(subject, body, to, null, from, true, "", "", true);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, from a bad address to the SMTP server, ends here, so callers only
                // see false.
                Log.Write(ex, "SendThymeMail");
                return false;
            }
        }
    }

    public class CustomEmail
    {
        public const string Section = "SMTP";
        private readonly ConfigFile configFile;
        private readonly IWin32Window owner;

        public CustomEmail(ConfigFile configFile, IWin32Window owner)
        {
            this.configFile = configFile;
            this.owner = owner;
        }

        /// <summary>Sends one mail; to, cc and bcc are lists split on ',' or ';'. The attachment
        /// file (null for none) is left in place. A null from uses the "From" setting.</summary>
        public void SendMail(string subject, string body, string to, string attachmentPath, string from,
            bool isHtml, string cc, string bcc, bool logSending)
        {
            using (var message = new MailMessage())
            {
                // When from is empty and the setting is absent, ReadValue gives "" and MailAddress
                // throws, so the mail is never built.
                message.From = new MailAddress(string.IsNullOrEmpty(from) ? configFile.ReadValue(Section, "From") : from);
                AddAddresses(message.To, to);
                AddAddresses(message.CC, cc);
                AddAddresses(message.Bcc, bcc);
                message.Subject = subject;
                message.Body = body;
                message.IsBodyHtml = isHtml;
                if (!string.IsNullOrEmpty(attachmentPath))
                    message.Attachments.Add(new Attachment(attachmentPath));
                using (var client = new SmtpClient(configFile.ReadValue(Section, "Host")))
                {
                    // ReadValue<int> gives 0 for an absent or non-numeric port, so the client then
                    // keeps SmtpClient's default port.
                    int port = configFile.ReadValue<int>(Section, "Port");
                    if (port > 0) client.Port = port;
                    // Accepts the "True"/"False" that Setup writes, or 1/0; an absent value gives
                    // false.
                    client.EnableSsl = configFile.ReadValue<bool>(Section, "EnableSsl");
                    string user = configFile.ReadValue(Section, "User");
                    // An empty user leaves Credentials unset, so the client sends without logging
                    // in.
                    if (user != "")
                        client.Credentials = new NetworkCredential(user, Encryption.UnprotectPassword(configFile.ReadValue(Section, "Password")));
                    client.Send(message);
                }
            }
            // Only reached after Send returns; a thrown exception skips the log line.
            if (logSending) Log.Write("Email [" + subject + "] sent to [" + to + "]", Color.Green, "SendMail");
        }

        private static void AddAddresses(MailAddressCollection collection, string list)
        {
            foreach (string address in (list ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                if (address.Trim() != "") collection.Add(address.Trim());
        }

        /// <summary>The SMTP settings dialog; Save writes them to the ConfigFile and, when
        /// sendTestMail is set, then mails a test to the sender address.</summary>
        public void Setup(bool sendTestMail, bool showPassword)
        {
            using (var form = new Form { Text = "Email Settings", FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(360, 230), MaximizeBox = false, MinimizeBox = false })
            {
                var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
                layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110));
                layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
                // Adds the label, then the box, so each setting fills one row of the two-column
                // layout; the box starts with the stored value.
                TextBox Add(string label, string key)
                {
                    var box = new TextBox { Dock = DockStyle.Fill, Text = configFile.ReadValue(Section, key) };
                    layout.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
                    layout.Controls.Add(box);
                    return box;
                }
                TextBox host = Add("SMTP server", "Host"), port = Add("Port", "Port"), user = Add("User", "User");
                TextBox password = Add("Password", "Password"), from = Add("From address", "From");
                // The stored password is protected, so it is unprotected for editing and protected
                // again on save.
                password.Text = Encryption.UnprotectPassword(password.Text);
                password.UseSystemPasswordChar = !showPassword;
                var ssl = new CheckBox { Text = "Use SSL", Checked = configFile.ReadValue<bool>(Section, "EnableSsl"), AutoSize = true };
                // The empty label fills the first column so the checkbox lines up under the text
                // boxes.
                layout.Controls.Add(new Label());
                layout.Controls.Add(ssl);
                var save = new Button { Text = "Save" };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                layout.Controls.Add(save);
                layout.Controls.Add(cancel);
                form.Controls.Add(layout);
                form.CancelButton = cancel;
                save.Click += (s, e) =>
                {
                    // An empty port is allowed; it is saved empty and later read as 0.
                    if (port.Text.Trim() != "" && !int.TryParse(port.Text, out _))
                    {
                        MessageBox.Show(form, "The port must be a number.", form.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    configFile.WriteValue(Section, "Host", host.Text.Trim());
                    configFile.WriteValue(Section, "Port", port.Text.Trim());
                    configFile.WriteValue(Section, "User", user.Text.Trim());
                    configFile.WriteValue(Section, "Password", Encryption.ProtectPassword(password.Text));
                    configFile.WriteValue(Section, "From", from.Text.Trim());
                    // bool.ToString writes "True" or "False", which ReadValue<bool> converts back.
                    configFile.WriteValue(Section, "EnableSsl", ssl.Checked.ToString());
                    if (sendTestMail)
                    {
                        // The test goes to the From address and passes a null sender, so SendMail
                        // reads the From value just saved. On failure the dialog stays open, but
                        // the settings are already written.
                        try { SendMail("Test email", "Test email", from.Text.Trim(), null, null, false, "", "", true); }
                        catch (Exception ex) { MessageBox.Show(form, "The test email failed: " + ex.Message, form.Text, MessageBoxButtons.OK, MessageBoxIcon.Error); return; }
                    }
                    // Save has no DialogResult of its own, so only this line closes the dialog;
                    // the early returns keep it open.
                    form.DialogResult = DialogResult.OK;
                };
                form.ShowDialog(owner);
            }
        }
    }
}
