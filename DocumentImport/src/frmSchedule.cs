/*
 * Edits the scheduled-import settings in a passed-in ConfigFile. The constructor fills the grid
 * from the stored entries, and Save writes them back only after every row passes its check.
 * Nothing is written while the form is open until Save succeeds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenmeRix;

namespace Document_Import
{
    /// <summary>Schedule Imports: the folder the scheduled runs read ("Syncronisation/Local Root") and the schedules,
    /// saved as "Number Of Schedules" and "Schedule{i}" = Task|Process|StartTime|EndTime|Interval|IgnoreOnHoldCustomers|ConfirmMaximumQuantities.</summary>
    public class frmSchedule : Form
    {
        /// <summary>
        /// Every read and write in this form uses this section name as spelled, so changing it
        /// points the form at a different section.
        /// </summary>
        const string Section = "Syncronisation";
        readonly ConfigFile config;
        readonly TextBox txtLocalRoot = new TextBox { Dock = DockStyle.Fill };
        readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };

        public frmSchedule(ConfigFile config)
        {
            this.config = config;
            Text = "Schedule Imports";
            ClientSize = new Size(760, 320);
            StartPosition = FormStartPosition.CenterParent;

            // The task column offers one entry. A stored task not in the list loads as blank and
            // then fails Save's check until one is chosen.
            var task = new DataGridViewComboBoxColumn { Name = "Task", HeaderText = "Task" };
            task.Items.Add("Import - CSV (Default)");
            grid.Columns.Add(task);
            grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Process", HeaderText = "Create processed documents" });
            grid.Columns.Add("StartTime", "Start (HH:mm)");
            grid.Columns.Add("EndTime", "End (HH:mm)");
            grid.Columns.Add("Interval", "Every (minutes)");
            grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "IgnoreOnHoldCustomers", HeaderText = "Ignore on-hold customers" });
            grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "ConfirmMaximumQuantities", HeaderText = "Confirm maximum quantities" });

            var top = new TableLayoutPanel { Dock = DockStyle.Top, Height = 30, ColumnCount = 2 };
            top.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            top.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            top.Controls.Add(new Label { Text = "Folder of the files to import:", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            top.Controls.Add(txtLocalRoot, 1, 0);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var save = new Button { Text = "Save" };
            save.Click += (s, e) => Save();
            buttons.Controls.AddRange(new Control[] { cancel, save });
            Controls.AddRange(new Control[] { grid, top, buttons });
            CancelButton = cancel;

            txtLocalRoot.Text = config.ReadValue(Section, "Local Root");
            // A missing or non-numeric count leaves count at 0, so no rows are loaded.
            int.TryParse(config.ReadValue(Section, "Number Of Schedules"), out int count);
            for (int i = 0; i < count; i++)
            {
                string[] s = config.ReadValue(Section, "Schedule" + i).Split('|');
                // Entries with fewer than 7 fields are skipped, and fields past the seventh are
                // ignored; "Import - CSV (Default)|True|06:00|18:00|30|False|True" splits into
                // exactly 7.
                if (s.Length < 7) continue;
                // A flag that does not parse as a boolean loads as unchecked.
                bool.TryParse(s[1], out bool process);
                bool.TryParse(s[5], out bool ignoreOnHold);
                bool.TryParse(s[6], out bool confirm);
                // Times and interval load as stored text and are only checked when saving.
                grid.Rows.Add(task.Items.Contains(s[0]) ? s[0] : null, process, s[2], s[3], s[4], ignoreOnHold, confirm);
            }
        }

        /// <summary>Writes the schedules once every row is complete: a task, start and end times and a whole number of minutes above 0.</summary>
        private void Save()
        {
            // EndEdit commits the cell still being edited, so the loop below sees its value.
            grid.EndEdit();
            var lines = new System.Collections.Generic.List<string>();
            foreach (DataGridViewRow row in grid.Rows)
            {
                // The blank placeholder row at the bottom of the grid is not a schedule.
                if (row.IsNewRow) continue;
                string Val(string column) => Convert.ToString(row.Cells[column].Value)?.Trim() ?? "";
                // An unset checkbox cell holds null and gives "False". The result is always "True"
                // or "False", which bool.TryParse reads back when the form loads.
                string Flag(string column) => Convert.ToBoolean(row.Cells[column].Value ?? false).ToString();
                // Any text DateTime.TryParse accepts passes, not only HH:mm, and it is stored as
                // typed. Interval "30" passes, while "0", "1.5" or "-5" fail.
                if (Val("Task") == "" || !DateTime.TryParse(Val("StartTime"), out _) || !DateTime.TryParse(Val("EndTime"), out _)
                    || !int.TryParse(Val("Interval"), out int minutes) || minutes < 1)
                {
                    MessageBox.Show($"Schedule {row.Index + 1}: choose a task and give the start and end times (HH:mm) and the interval in whole minutes.", Text);
                    // The first bad row stops the whole save, so nothing is written and the dialog
                    // stays open.
                    return;
                }
                // Fields are joined in the same order the constructor splits them.
                lines.Add(string.Join("|", Val("Task"), Flag("Process"), Val("StartTime"), Val("EndTime"), Val("Interval"),
                                      Flag("IgnoreOnHoldCustomers"), Flag("ConfirmMaximumQuantities")));
            }
            // Entries are written before the count. Entries beyond a smaller new count stay in the
            // file but are never read, because loading reads only count entries.
            config.WriteValue(Section, "Local Root", txtLocalRoot.Text.Trim());
            for (int i = 0; i < lines.Count; i++)
                config.WriteValue(Section, "Schedule" + i, lines[i]);
            config.WriteValue(Section, "Number Of Schedules", lines.Count.ToString());
            // Setting DialogResult closes the modal dialog with OK.
            DialogResult = DialogResult.OK;
        }
    }
}
