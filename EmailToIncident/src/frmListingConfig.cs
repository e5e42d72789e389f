/*
 * Loads the mail accounts from the "Emailing" section into the Accounts table and shows them in a
 * grid. A text box bound to the same BindingSource shows the selected row's template. Flag fields
 * become bool columns when loading and "True"/"False" text when saving; all others stay strings.
 * Save checks every row before writing anything, then writes each entry and template file and the
 * count last. The dialog closes with OK only when Save returns null.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace EmailToIncident
{
    /// <summary>
    /// The Configuration dialog. It edits the mail accounts of the "Emailing" section: "Number Of
    /// Accounts" and "Account0".."AccountN-1", each the 12 '|'-separated fields in the order
    /// frmMain.LoadEmails reads them (flags as "True"/"False"), and each account's reply template
    /// EmailTemplate.htm in the folder named after its Username beside Settings.ini.
    /// </summary>
    public class frmListingConfig : Form
    {
        /// <summary>
        /// The constructor fills columns by position, so this order must match the field order in
        /// each stored entry. "Template" is added after these so it takes no position among them.
        /// </summary>
        internal static readonly string[] Fields = { "ServerIP", "Username", "Password", "IncidentType", "Agent", "Enabled",
            "AutoReply", "Subject", "SaveAttachments", "DocumentCategory", "ReplyFromAddress", "ReplyToAddress" };
        /// <summary>
        /// These three become bool columns. A stored value loads as true only when it is exactly
        /// "True".
        /// </summary>
        static readonly string[] Flags = { "Enabled", "AutoReply", "SaveAttachments" };

        readonly RenmeRix.ConfigFile configFile;
        /// <summary>One row per account: the 12 fields and the template text.</summary>
        public readonly DataTable Accounts = new DataTable();
        readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill };

        public frmListingConfig(RenmeRix.ConfigFile configFile)
        {
            this.configFile = configFile;
            foreach (string f in Fields)
                Accounts.Columns.Add(f, Flags.Contains(f) ? typeof(bool) : typeof(string));
            Accounts.Columns.Add("Template");
            // A missing or non-numeric count leaves count at 0, so the table starts empty.
            int.TryParse(configFile.ReadValue("Emailing", "Number Of Accounts"), out int count);
            for (int i = 0; i < count; i++)
            {
                string[] values = configFile.ReadValue("Emailing", "Account" + i).Split('|');
                DataRow row = Accounts.NewRow();
                // Math.Min guards short entries. A 5-field entry fills only the first five columns
                // and leaves the rest null, and fields past the twelfth are dropped.
                for (int j = 0; j < Math.Min(values.Length, Fields.Length); j++)
                    row[j] = Flags.Contains(Fields[j]) ? (object)(values[j] == "True") : values[j];
                // The template is found by the second field, Username. An entry with no second
                // field gets an empty template.
                string template = values.Length > 1 ? TemplatePath(values[1]) : "";
                row["Template"] = File.Exists(template) ? File.ReadAllText(template) : "";
                Accounts.Rows.Add(row);
            }
            // Marks the loaded rows unchanged, so a row deleted in the grid stays in the table as
            // Deleted, and Accounts.Select() in Save leaves it out.
            Accounts.AcceptChanges();

            Text = "Email Accounts";
            ClientSize = new System.Drawing.Size(900, 480);
            StartPosition = FormStartPosition.CenterParent;
            var binding = new BindingSource { DataSource = Accounts };
            grid.DataSource = binding;
            var templateBox = new TextBox { Dock = DockStyle.Bottom, Multiline = true, Height = 150, ScrollBars = ScrollBars.Both };
            // OnPropertyChanged writes each keystroke into the current row's Template, and the box
            // follows the grid's selected row.
            templateBox.DataBindings.Add("Text", binding, "Template", false, DataSourceUpdateMode.OnPropertyChanged);
            var templateLabel = new Label { Dock = DockStyle.Bottom, Height = 20, Text = "Reply template (HTML) of the selected account: {0} = incident reference, {1} = original subject" };
            var save = new Button { Text = "Save" };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { cancel, save });
            Controls.AddRange(new Control[] { grid, templateLabel, templateBox, buttons });
            CancelButton = cancel;
            // The grid generates a column for every table column. Template is hidden after each
            // bind because it is edited in the box below.
            grid.DataBindingComplete += (s, e) => grid.Columns["Template"].Visible = false;
            save.Click += (s, e) =>
            {
                // Commits the cell or row still being edited into the table before Save reads it.
                Validate();
                binding.EndEdit();
                string error = Save();
                // On error the dialog stays open with the edits intact.
                if (error != null)
                    MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else
                    DialogResult = DialogResult.OK;
            };
        }

        /// <summary>
        /// GetFullPath resolves a relative FilePath first. With FilePath C:\App\Data\Settings.ini
        /// and Username "support", this gives C:\App\Data\support\EmailTemplate.htm.
        /// </summary>
        string TemplatePath(string username)
            => Path.Combine(Path.GetDirectoryName(Path.GetFullPath(configFile.FilePath)), username, "EmailTemplate.htm");

        /// <summary>Writes the accounts and templates; returns why it can't, or null when saved.</summary>
        public string Save()
        {
            // Select() returns the current rows in table order. Row i is written as "Account{i}".
            DataRow[] rows = Accounts.Select();
            // A flag is "True" only when the cell holds a true bool; DBNull gives "False". Other
            // fields are trimmed, and DBNull becomes "".
            var entries = rows.Select(r => string.Join("|", Fields.Select(f =>
                Flags.Contains(f) ? (r[f] as bool? == true).ToString() : r[f].ToString().Trim()))).ToList();
            // Both checks run before any write, so a failing Save changes nothing.
            if (rows.Any(r => r["Username"].ToString().Trim() == ""))
                return "Every account needs a Username.";
            // Twelve fields joined give exactly 11 separators. A Subject of "a|b" makes 12, which
            // this catches.
            if (entries.Any(e => e.Count(c => c == '|') != Fields.Length - 1))
                return "No field may contain '|'.";
            for (int i = 0; i < rows.Length; i++)
            {
                configFile.WriteValue("Emailing", "Account" + i, entries[i]);
                // Username is trimmed as in the entry, so the file lands in the folder that entry
                // names.
                string template = TemplatePath(rows[i]["Username"].ToString().Trim());
                // Creates the per-account folder when it is new; an existing folder is left as it
                // is.
                Directory.CreateDirectory(Path.GetDirectoryName(template));
                // Every account's template is written, even an empty one, replacing any file
                // already there.
                File.WriteAllText(template, rows[i]["Template"].ToString());
            }
            // The count is written last. Entries beyond a smaller new count stay in the file but
            // are not read.
            configFile.WriteValue("Emailing", "Number Of Accounts", rows.Length.ToString());
            return null;
        }
    }
}
