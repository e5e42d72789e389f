using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace BI_Report_Management
{
    /// <summary>
    /// Process menu dialog: lists the loaded reports with tick boxes. After Run, DtSelectedReports
    /// holds the ticked rows with the same columns; it stays null when the dialog is closed.
    /// </summary>
    public class FrmSelectReportToRun : Form
    {
        private readonly DataTable dtConfig;
        private readonly CheckedListBox lstReports = new() { Dock = DockStyle.Fill, CheckOnClick = true };

        public DataTable DtSelectedReports { get; private set; }

        public FrmSelectReportToRun(DataTable config)
        {
            dtConfig = config;
            Text = "Select Reports to Run";
            ClientSize = new Size(360, 320);
            StartPosition = FormStartPosition.CenterParent;
            foreach (DataRow dr in config.Rows)
                lstReports.Items.Add(dr["Report Name"]);

            Button btnRun = new() { Text = "Run", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            btnRun.Click += (s, e) =>
            {
                DtSelectedReports = dtConfig.Clone();
                foreach (int i in lstReports.CheckedIndices)
                    DtSelectedReports.ImportRow(dtConfig.Rows[i]);
            };
            Controls.Add(lstReports);
            Controls.Add(btnRun);
            AcceptButton = btnRun;
        }
    }
}
