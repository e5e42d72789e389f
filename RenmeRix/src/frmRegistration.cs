/*
 * The registration dialog: shows this machine's authorisation code to quote when asking for a
 * key, and stores the key the user types where Registration.DaysLeft reads it: protected under
 * [<code>] Key in License.db, or as the product's row of the _idife table when a connection
 * string is given. It only stores; DaysLeft still decides.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace RenmeRix
{
    public class frmRegistration : Form
    {
        private readonly string shortProgramCode;
        private readonly string connectionString;
        private readonly TextBox txtAuthCode = new TextBox { ReadOnly = true, Dock = DockStyle.Fill };
        private readonly TextBox txtKey = new TextBox { Dock = DockStyle.Fill };

        public frmRegistration(string shortProgramCode, string connectionString)
        {
            this.shortProgramCode = shortProgramCode;
            // A null connection string becomes "", so StoreKey's test for "" sends both null and
            // empty to License.db.
            this.connectionString = connectionString ?? "";
            Text = "Registration - " + shortProgramCode;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(420, 120);
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            layout.Controls.Add(new Label { Text = "Authorisation code", AutoSize = true, Anchor = AnchorStyles.Left });
            layout.Controls.Add(txtAuthCode);
            layout.Controls.Add(new Label { Text = "Registration key", AutoSize = true, Anchor = AnchorStyles.Left });
            layout.Controls.Add(txtKey);
            var btnSave = new Button { Text = "Register" };
            var btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnSave.Click += (s, e) => Save();
            layout.Controls.Add(btnSave);
            layout.Controls.Add(btnCancel);
            Controls.Add(layout);
            CancelButton = btnCancel;
            // The box is read-only, so the user can select and copy the code but cannot edit it.
            txtAuthCode.Text = Registration.GetAuthCode;
        }

        /// <summary>The folder DaysLeft reads License.db from: the program's, or
        /// %APPDATA%\&lt;product&gt; when the program runs from the Desktop.</summary>
        internal static string LicenceFolder()
        {
            string appDir = AppDomain.CurrentDomain.BaseDirectory;
            // BaseDirectory ends with a separator. Dropping the last character lets a program
            // started from the Desktop folder match the Desktop path exactly; the comparison is
            // ordinal and case-sensitive.
            if (appDir.Substring(0, appDir.Length - 1) == Environment.GetFolderPath(Environment.SpecialFolder.Desktop))
                appDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName);
            // CreateDirectory does nothing when the folder already exists. It makes sure the
            // folder exists before License.db is written there.
            Directory.CreateDirectory(appDir);
            return appDir;
        }

        /// <summary>Stores the key for the product code.</summary>
        public static void StoreKey(string shortProgramCode, string key, string connectionString)
        {
            if (connectionString == "")
            {
                // In the file, the key is stored protected, in the section named after the product
                // code.
                new ConfigFile(Path.Combine(LicenceFolder(), "License.db")).WriteValue(shortProgramCode, "Key", Encryption.ProtectPassword(key));
                return;
            }
            using (var con = new SqlConnection(connectionString))
            {
                con.Open();
                // The table is created the first time a key is stored in that database.
                new SqlCommand(@"IF NOT EXISTS (SELECT 1 FROM sys.tables WHERE name = '_idife')
                    CREATE TABLE [dbo].[_idife]([ProductName] [varchar](50) NULL, [Serial] [varchar](100) NULL)", con).ExecuteNonQuery();
                // The update comes first and the insert follows only when no row matched. The
                // first key for a product adds one row, later keys overwrite it, and if several
                // rows for the product already exist, all of them get the key. Unlike the file
                // branch, the key is stored here as given.
                var update = new SqlCommand("UPDATE _idife SET Serial = @Serial WHERE ProductName = @ProductName", con);
                update.Parameters.AddWithValue("@Serial", key);
                update.Parameters.AddWithValue("@ProductName", shortProgramCode);
                if (update.ExecuteNonQuery() == 0)
                {
                    var insert = new SqlCommand("INSERT INTO _idife (ProductName, Serial) VALUES (@ProductName, @Serial)", con);
                    insert.Parameters.AddWithValue("@Serial", key);
                    insert.Parameters.AddWithValue("@ProductName", shortProgramCode);
                    insert.ExecuteNonQuery();
                }
            }
        }

        private void Save()
        {
            // A key that is blank after trimming is rejected; otherwise the trimmed key is stored.
            if (txtKey.Text.Trim() == "")
            {
                MessageBox.Show(this, "Please type the registration key.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                StoreKey(shortProgramCode, txtKey.Text.Trim(), connectionString);
                // DaysLeft reads back what StoreKey just wrote. A result above zero is reported as
                // a valid licence with that many days left.
                int days = Registration.DaysLeft(shortProgramCode, connectionString, false);
                MessageBox.Show(this, days > 0 ? "Registered: the licence expires in " + days + " days." : "The key was saved but it is not valid.",
                    Text, MessageBoxButtons.OK, days > 0 ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
                // The dialog closes with OK even when the stored key turns out not to be valid.
                // Only an exception keeps it open.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // Any exception from StoreKey or DaysLeft, such as a database that does not open,
                // is shown here, and the dialog stays open for another try.
                MessageBox.Show(this, "The key could not be saved: " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
