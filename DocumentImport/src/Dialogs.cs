/*
 * Builds two modal dialogs in code, with no designer. The file-specification dialog lists every
 * field of an import line in a read-only monospaced box, and may first state how many fields a
 * short line had. The about box shows the product, its versions and the licence state. Each closes
 * with one button that answers both Enter and Escape.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Document_Import
{
    /// <summary>File Specification: the fields of an import line. fieldCount -1 shows the layout alone,
    /// otherwise it also says how many fields the short line had.</summary>
    public class frmLayout : Form
    {
        /// <summary>
        /// Each entry's array index is the field's zero-based position in a line, and the dialog
        /// prints it as the field number.
        /// </summary>
        static readonly string[] Fields =
        {
            "Document type: 0 Invoice, 1 Credit Note, 2 GRV, 3 Return to Supplier, 4 Sales Order, 5 Purchase Order, 6 Quote",
            "Document state: 0 no stock check, 1 check stock and confirm the quantities", "Generate document number: 0 use field 3, 1 numbered by the system",
            "Document number (lines with the same number and account make one document)", "Account code (customer or supplier)", "Account name",
            "Description", "Date (format set under Open File)", "Tax inclusive: 0 or 1",
            "Physical address 1", "Physical address 2", "Physical address 3", "Physical address 4", "Physical address 5", "Physical address 6",
            "Postal address 1", "Postal address 2", "Postal address 3", "Postal address 4", "Postal address 5", "Postal address 6",
            "Sales rep code", "Project code", "Order number", "External order number", "Total excl.", "Total tax", "Total incl.", "Tax number",
            "Warehouse code", "Item code, or GL account code on a GL line", "Line description", "Quantity", "Unit selling price excl. discount",
            "Line discount %", "Tax rate code", "Job code", "Line note", "Unit cost", "Header UDFs: name=value;name=value",
            "Module: 0 inventory item line, 1 GL account line", "Lot number", "Serial numbers, separated by ;", "Line UDFs: name=value;name=value",
            "Branch code (first line)", "Exchange rate", "Foreign unit cost", "Requested by", "Incident type", "Escalation group", "Agent",
            "Order status", "Supplier invoice number", "Line sales rep code", "Line project code", "Delivery note",
        };

        public frmLayout(int fieldCount)
        {
            Text = "File Specification";
            ClientSize = new Size(640, 560);
            StartPosition = FormStartPosition.CenterParent;
            var lines = new List<string>();
            // Any negative count, such as the -1 passed from the menu, leaves out the short-line
            // notice and shows the layout alone.
            if (fieldCount >= 0)
                lines.AddRange(new[] { $"A line of the file has {fieldCount} fields; at least 52 comma-separated fields are needed.", "" });
            lines.Add("Field  Content (comma-separated, one line per document line; an optional first header line)");
            for (int i = 0; i < Fields.Length; i++)
                lines.Add($"{i,5}  {Fields[i]}");
            // Word wrap is off and both scroll bars are on, so long descriptions stay on one line
            // and scroll sideways.
            var text = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill,
                                     Font = new Font(FontFamily.GenericMonospace, 9F), Lines = lines.ToArray() };
            var close = new Button { Text = "Close", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.AddRange(new Control[] { text, close });
            // One button serves as both accept and cancel, so Enter and Escape each close the
            // dialog with OK.
            AcceptButton = CancelButton = close;
            // Selecting nothing once the dialog is shown clears the box's initial selection and
            // puts the caret at the start.
            Shown += (s, e) => text.Select(0, 0);
        }
    }

    /// <summary>About box: product, versions and the licence days left.</summary>
    public class frmAbout : Form
    {
        public frmAbout(string productName, string version, string fileVersion, int daysLeft)
        {
            Text = "About " + productName;
            ClientSize = new Size(420, 150);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter,
                                     Text = $"{productName}\r\nVersion {version}\r\nFile version {fileVersion}\r\n\r\n" +
                                            (daysLeft > 0 ? $"Licence: {daysLeft} day(s) left" : "Not registered: demonstration mode, 10 lines per file") });
            Controls.Add(ok);
            AcceptButton = CancelButton = ok;
        }
    }
}
