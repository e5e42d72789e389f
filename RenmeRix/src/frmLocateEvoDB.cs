/*
 * The dialog where the user types the company and common database server, name and login,
 * tests them and saves them in a ConfigFile (sections "Evolution" and "Common"). After
 * ShowDialog the public configFile holds the chosen connection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RenmeRix
{
    public class frmLocateEvoDB : Form
    {
        /// <summary>
        /// The caller reads this after ShowDialog. Save is the only place that writes the chosen
        /// settings into it, so after Cancel it holds only what it held before the dialog opened.
        /// </summary>
        public ConfigFile configFile;
        private readonly bool testBeforeSave;
        /// <summary>
        /// Each array holds four boxes in a fixed order: server, database, user, password.
        /// ConnectionString and Save read them by those indexes.
        /// </summary>
        private readonly TextBox[] company, common;

        /// <param name="server">Company server to show instead of the saved one, "" for the saved one.</param>
        /// <param name="database">Company database to show instead of the saved one, "" for the saved one.</param>
        /// <param name="testBeforeSave">Save only settings whose connections open.</param>
        public frmLocateEvoDB(ConfigFile configFile, string server, string database, bool testBeforeSave)
        {
            this.configFile = configFile;
            this.testBeforeSave = testBeforeSave;
            Text = "Locate Evolution Database";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(420, 330);
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            company = AddSection(layout, "Company database", ConfigFile.EvolutionSection);
            common = AddSection(layout, "Common database", ConfigFile.CommonSection);
            // These overrides must come after AddSection, which first fills every box from the
            // file. Only a non-empty server or database replaces the saved value; user and
            // password always come from the file.
            if (!string.IsNullOrEmpty(server)) company[0].Text = server;
            if (!string.IsNullOrEmpty(database)) company[1].Text = database;
            var btnTest = new Button { Text = "Test" };
            var btnSave = new Button { Text = "Save" };
            var btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            // An empty string from Failures means both connections opened, so any other text is
            // the message that names the failures.
            btnTest.Click += (s, e) => { string failures = Failures(); MessageBox.Show(this, failures == "" ? "Both databases connect." : failures, Text); };
            btnSave.Click += (s, e) => Save();
            var buttons = new FlowLayoutPanel { AutoSize = true };
            buttons.Controls.AddRange(new Control[] { btnTest, btnSave, btnCancel });
            // The empty label takes the first column, so the buttons land in the second column
            // under the text boxes.
            layout.Controls.Add(new Label());
            layout.Controls.Add(buttons);
            Controls.Add(layout);
            CancelButton = btnCancel;
        }

        /// <summary>Server, database, user and password boxes filled from the section.</summary>
        private TextBox[] AddSection(TableLayoutPanel layout, string title, string section)
        {
            // The title and the empty label after it fill one row of the two-column table. This
            // keeps each following label in the first column and its box in the second.
            layout.Controls.Add(new Label { Text = title, AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
            layout.Controls.Add(new Label());
            var boxes = new TextBox[4];
            string[] labels = { "Server", "Database", "User (blank: Windows login)", "Password" };
            for (int i = 0; i < 4; i++)
            {
                layout.Controls.Add(new Label { Text = labels[i], AutoSize = true, Anchor = AnchorStyles.Left });
                // Only the fourth box, the password, is masked.
                boxes[i] = new TextBox { Dock = DockStyle.Fill, UseSystemPasswordChar = i == 3 };
                layout.Controls.Add(boxes[i]);
            }
            boxes[0].Text = configFile.ReadValue(section, "Server");
            boxes[1].Text = configFile.ReadValue(section, "Database");
            boxes[2].Text = configFile.ReadValue(section, "User");
            boxes[3].Text = Encryption.UnprotectPassword(configFile.ReadValue(section, "Password"));
            return boxes;
        }

        /// <summary>
        /// Server, database and user are trimmed, but the password is kept exactly as typed. Save
        /// follows the same rule.
        /// </summary>
        private static string ConnectionString(TextBox[] boxes) =>
            ConfigFile.ConnectionBuilder(boxes[0].Text.Trim(), boxes[1].Text.Trim(), boxes[2].Text.Trim(), boxes[3].Text).ConnectionString;

        /// <summary>"" when both connect, else what failed.</summary>
        private string Failures()
        {
            Cursor = Cursors.WaitCursor;
            string failures = "";
            // Both checks always run, so when both fail the message reads "The company database
            // does not connect. The common database does not connect."
            if (!ConfigFile.Connects(ConnectionString(company))) failures += "The company database does not connect. ";
            if (!ConfigFile.Connects(ConnectionString(common))) failures += "The common database does not connect.";
            Cursor = Cursors.Default;
            return failures;
        }

        private void Save()
        {
            // When testBeforeSave is false, the settings are saved without being tested. When a
            // test fails, the warning is shown, nothing is written and the dialog stays open.
            if (testBeforeSave)
            {
                string failures = Failures();
                if (failures != "")
                {
                    MessageBox.Show(this, failures, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            // Each set goes back to the section AddSection read it from, so the dialog shows these
            // values the next time it opens.
            configFile.SaveConnection(ConfigFile.EvolutionSection, company[0].Text.Trim(), company[1].Text.Trim(), company[2].Text.Trim(), company[3].Text);
            configFile.SaveConnection(ConfigFile.CommonSection, common[0].Text.Trim(), common[1].Text.Trim(), common[2].Text.Trim(), common[3].Text);
            // Setting DialogResult closes the modal dialog, and ShowDialog then returns OK.
            DialogResult = DialogResult.OK;
        }
    }
}
