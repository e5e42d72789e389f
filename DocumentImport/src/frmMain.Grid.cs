/*
 * Validates and colours the cells of the imported document grid, draws computed display text,
 * reloads a chosen file, loads configured schedules, and gathers distinct value combinations from
 * dtMain. CheckCells is the per-cell style handler; it routes each column to one check by field
 * name, and CheckLen reports through ErrorFunction. RowCellColor paints cells that dtColors marks
 * "Red", but only after ChecksDone is set and only while dtColors has the same shape as dtMain.
 * When the form is shown, it refreshes the log history, then fills dtSchedules from config and
 * starts timer1 if any schedules are configured.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenmeRix;

namespace Document_Import
{
    public partial class frmMain : XtraForm
    {

        /// <summary>
        /// Only the first matching branch runs, so the order of tests matters. For example, field
        /// "29" is checked against warehouses only when the module is "0"; otherwise it falls
        /// through to the final branch and gets the 50-character length check.
        /// </summary>
        private void CheckCells(object sender, RowCellStyleEventArgs e)
        {
			// The module (column "40") is read for every cell, because the warehouse check and the choice
			// between an inventory item and a GL account in column "30" both depend on it.
			string module = gridView1.GetRowCellDisplayText(e.RowHandle, e.Column.View.Columns["40"]);
			if (e.Column.FieldName == "40")
            {
                CheckModule(e);
            }
            else if (e.Column.FieldName == "0")
            {
                CheckDocTypes(e);
            }
            else if (e.Column.FieldName == "1")
            {
                CheckDocState(e);
            }
            else if (e.Column.FieldName == "2")
            {
                CheckGenDocNumber(e);
            }
            else if (e.Column.FieldName == "3")
            {
                CheckDocumentNumber(e);
            }
            else if(e.Column.FieldName == "4")
            {
                CheckCustomerSupplier(e);
            }
            else if (e.Column.FieldName == "23")
            {
                CheckOrderNumber(e);
            }
            else if (e.Column.FieldName == "21"|| e.Column.FieldName == "Line Rep Code")
            {
                // Header and line variants share one check, and the field name is passed on so the
                // check knows which column it is validating.
                CheckSalesRep(e, e.Column.FieldName);
            }
            else if (e.Column.FieldName == "22"|| e.Column.FieldName == "Line Project Code")
            {
                CheckProjectCode(e, e.Column.FieldName);
            }
            else if (e.Column.FieldName == "32")
            {
                CheckDouble(e, "Invalid Quantity; ",false);
            }
            else if (e.Column.FieldName == "33")
            {
                CheckDouble(e, "Invalid (or non-numeric) Unit Price Excl Disc; ",false);
            }
            else if (e.Column.FieldName == "35")
            {
                CheckTaxRate(e);
            }
            else if (e.Column.FieldName == "36")
            {
                CheckJobCode(e);
            }
            else if (e.Column.FieldName =="7")
            {
                CheckPeriod(e);
            }
            else if (e.Column.FieldName == "29"&& module == "0")
            {
                // The warehouse check returns a nullable id, and that id is handed straight to the
                // item-in-warehouse check.
                int? WarehouseID = CheckWarehouse(e);
                CheckItemBelongsToWarehouse(e, WarehouseID);
            }
            else if (e.Column.FieldName == "30")
            {
                // Either being Gl account or inventory
                if (module == "0")
                    CheckInventoryItem(e);
                else
                    CheckGLAccount(e);

            }
            else if (e.Column.FieldName == "34")
            {
                CheckDouble(e, "Discount Percent is not a valid number; ",false);
            }
            else if (e.Column.FieldName == "38")
            {
                CheckDouble(e, "Unit Cost must be numeric; ", false);
            }
            else if(e.Column.FieldName == "39")
            {
                CheckHeaderUDFs(e);
            }
            else if (e.Column.FieldName == "42")
            {
                CheckSerialNo(e);    
            }
            else if (e.Column.FieldName == "41")
            {
                CheckLotNoAgainstItem(e);
            }
            else if (e.Column.FieldName == "43")
            {
                CheckLineUDFs(e);
            }
            else if(e.Column.FieldName == "51")
            {
                CheckOrderStatus(e);
            }
            else if(e.Column.FieldName == "Branch")
            {
                CheckBranch(e);
            }
            else if(e.Column.FieldName == "5")
            {
                CheckAccountName(e);
            }
            else if(e.Column.FieldName == "6")
            {
                CheckDescription(e);
            }
            else if (e.Column.FieldName == "8")
            {
                CheckBool(e, "Tax Inclusive cant be anything except 0 or 1");
            }
            else if(e.Column.Caption.Contains("Address"))
            {
                CheckLen(e, 40);
            }
            else if (e.Column.FieldName =="24")
            {
                CheckLen(e, 50);
            }
            else if (e.Column.FieldName == "25")
            {
                // Fields 25, 26, 27, 45 and 46 pass true as the last argument, while 32, 33, 34
                // and 38 pass false.
                CheckDouble(e, e.Column.Caption + " must be a numeric value", true);
            }
            else if (e.Column.FieldName == "26")
            {
                CheckDouble(e, e.Column.Caption + " must be a numeric value", true);
            }
            else if (e.Column.FieldName == "27")
            {
                CheckDouble(e, e.Column.Caption + " must be a numeric value", true);
            }
            else if (e.Column.FieldName == "28")
            {
                CheckLen(e, 50);
            }
            else if (e.Column.FieldName == "31")
            {
                CheckLen(e, 100);
            }
            else if (e.Column.FieldName == "37")
            {
                CheckLen(e, 4000);
            }
            else if(e.Column.FieldName == "45")
            {
                CheckDouble(e, e.Column.Caption + " must be a numeric value", true);
            }
            else if (e.Column.FieldName == "46")
            {
                CheckDouble(e, e.Column.Caption + " must be a numeric value", true);
            }
            else if (e.Column.FieldName == "47")
            {
                CheckLen(e, 50);
            }
            else if(e.Column.FieldName == "48") { 
                CheckLen(e, 50);
            }
            else
            {
                // This is the fallback for every column not matched above, including "29" when the
                // module is not "0".
                CheckLen(e, 50);
            }

        }

        /// <summary>
        /// Text that is empty or only whitespace passes. The length is measured on the untrimmed
        /// display text, so spaces count toward the limit. With len 40, a 41-character value
        /// reports "&lt;Caption&gt; name needs to be &lt;= 40 characters;".
        /// </summary>
        private void CheckLen(RowCellStyleEventArgs e, int len)
        {
            string text = gridView1.GetRowCellDisplayText(e.RowHandle, e.Column.FieldName);

            if (text.Trim() == string.Empty)
                return;

            if (text.Length > len)
            {
                ErrorFunction(e.Column.Caption + " name needs to be <= " + len + " characters;", e);
            }
        }

        /// <summary>
        /// Descriptions share the general 50-character limit.
        /// </summary>
        private void CheckDescription(RowCellStyleEventArgs e)
        {
            CheckLen(e, 50);
        }

        /// <summary>
        /// Account names allow 150 characters, the widest limit here apart from field "37" at 4000.
        /// </summary>
        private void CheckAccountName(RowCellStyleEventArgs e)
        {
            CheckLen(e, 150);
        }

        /// <summary>
        /// Colouring waits until ChecksDone is set, so cells stay unpainted while validation has
        /// not finished.
        /// </summary>
        private void RowCellColor(object sender, RowCellStyleEventArgs e)
        {
            if (!ChecksDone) return;

            // A column handle of 0 is excluded, so the first grid column is never painted.
            // Negative row handles, such as group rows, are skipped by the next test.
            if (e.Column.ColumnHandle > 0)
            {
                if (e.RowHandle >= 0)
                {
                    if (dtColors == null) return;
                    // Colours are read by the data row behind the grid row (which differs once the
                    // grid is sorted or filtered) and by the grid's column index, so a colour
                    // table whose shape differs from dtMain (for example one left over from a
                    // previous file) is ignored instead of colouring the wrong cells or indexing
                    // past its end.
                    if (dtColors.Rows.Count != dtMain.Rows.Count) return;
                    if (dtColors.Columns.Count != dtMain.Columns.Count) return;

                    // Only the exact string "Red" triggers painting, and it sets both gradient
                    // colours from Color1 and Color2.
                    if (dtColors.Rows[gridView1.GetDataSourceRowIndex(e.RowHandle)][e.Column.ColumnHandle].ToString() == "Red")
                    {
                        e.Appearance.BackColor = Color1;
                        e.Appearance.BackColor2 = Color2;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds dtSchedules from scratch on every call, with every column untyped, so all
        /// schedule fields are held as strings.
        /// </summary>
        private void LoadSchedulingAndStartIfRequired()
        {
            dtSchedules = new DataTable();
            dtSchedules.Columns.Add("Task");
            dtSchedules.Columns.Add("Process");
            dtSchedules.Columns.Add("StartTime");
            dtSchedules.Columns.Add("EndTime");
            dtSchedules.Columns.Add("Interval");
            dtSchedules.Columns.Add("IgnoreOnHoldCustomers");
            dtSchedules.Columns.Add("ConfirmMaximumQuantities");

            // The local root is read before the cleanup thread is started.
            strLocalRoot = config.ReadValue("Syncronisation", "Local Root");

            // Start a separate thread to check for old files and delete them
            Thread fileCleanupThread = new Thread(new ThreadStart(FileCleanup));
            // Because the thread is a background thread, it does not keep the process alive when
            // the form closes.
            fileCleanupThread.IsBackground = true; // Run in background without interrupting main application
            fileCleanupThread.Start();

            // Any exception while reading the count or a schedule is swallowed. Rows added before
            // the failure stay in dtSchedules, and the timer is not started.
            try
            {
                int NoSchedules = config.ReadValue<int>("Syncronisation", "Number Of Schedules");

                for (int i = 0; i < NoSchedules; i++)
                {

                    string task = config.ReadValue("Syncronisation", "Schedule" + i.ToString());
                    // Each schedule is stored as seven '|'-separated fields; a value with fewer
                    // fields is reported and skipped.
                    string[] s = task.Split('|');
                    if (s.Length < 7) { Log($"Schedule{i} [{task}] is incomplete and is skipped", System.Drawing.Color.Red); continue; }

                    DataRow NewRow = dtSchedules.NewRow();
                    NewRow["Task"] = s[0];
                    NewRow["Process"] = s[1];
                    NewRow["StartTime"] = s[2];
                    NewRow["EndTime"] = s[3];
                    NewRow["Interval"] = s[4];
                    NewRow["IgnoreOnHoldCustomers"] = s[5];
                    NewRow["ConfirmMaximumQuantities"] = s[6];

                    dtSchedules.Rows.Add(NewRow);

                }

                // The timer starts on the configured count, not on the rows actually added. With a
                // count of 2 and both entries holding only five fields, dtSchedules stays empty
                // but timer1 still runs.
                if (NoSchedules >= 1)
                {
                    txtTime.Visible = true;
                    timer1.Start();
                }
            }
            catch (System.Exception)
            {
            }
        }

        private void frmMain_Shown(object sender, EventArgs e)
        {

            // Passing nulls works only as long as the click handler ignores its sender and
            // arguments.
            cmdRefreshLogHistory_Click(null, null);
            // The log history is refreshed before the schedules load.
            LoadSchedulingAndStartIfRequired();

        }

        private void gridView1_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            // Row handles start at 0, so the first displayed row shows "1". The numbering follows
            // the displayed order, not the data order.
            if (e.Column.Name == "LineNo")
                e.DisplayText = $"{e.RowHandle + 1}";

            if (e.Column.Name == "Generate")
            {
                // The value is read through the grid, so it is the shown row's also when the grid
                // is sorted or filtered.
                e.DisplayText = gridView1.GetRowCellDisplayText(e.RowHandle, "2");
            }

            if (e.Column.Name == "DocTypeDesc")
            {
                string docType = gridView1.GetRowCellDisplayText(e.RowHandle, "0");
                string displayValue;

                switch (docType)
                {
                    // This covers a "0" preceded by the U+FEFF byte order mark, which can remain
                    // on the first value read from a file, so that value is still shown as an
                    // invoice.
                    case "\uFEFF0":
					case "0":
						displayValue = "Invoice";
                        break;
                    case "1":
						displayValue = "Credit Note";
						break;
					case "4":
						displayValue = "Sales Order";
						break;
					case "3":
						displayValue = "RTS";
						break;
					case "2":
						displayValue = "GRV";
						break;
					case "5":
						displayValue = "Purchase Order";
						break;
					case "6":
						displayValue = "Quote";
						break;
					// Any other code, including an empty cell, is shown as "Unknown".
					default:
                        displayValue = "Unknown"; // Default case if none of the above
                        break;
                }

                // Set the display text of the current cell
                e.DisplayText = displayValue;
            }
        }

        /// <summary>
        /// Clears the grid, log and progress bar and sets Loaded to false before the file dialog
        /// opens. It then resets ErrorCount and awaits LoadFile, so reloading is enabled only after
        /// the load finishes.
        /// </summary>
        private async void barButtonItem3_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            gridControl1.DataSource = null;

            // Because this handler already runs on the UI thread, Invoke runs the clear
            // synchronously.
            Invoke(new Action(() => txtLog.Clear()));


            progressBar1.Minimum = 0;
            progressBar1.Value = 0;

            Loaded = false;


            using (Form frm = new frmSelectCSVFile(this, config))
                frm.ShowDialog();


            ErrorCount = 0;

            // LoadFile runs after the modal dialog closes, whatever the dialog returned.
            await LoadFile( false);

            bbiReloadFile.Enabled = true;
        }

        /// <summary>
        /// Builds one key per dtMain row by appending each value followed by joinChar, trailing
        /// separator included. For columns A and B holding "x" and "y", the key is "x|y|"; a null
        /// value contributes "" and its separator. An empty whereClause selects every row.
        /// </summary>
        private IEnumerable<string> GetDistinctValuesInColumn(string[] columnNames, char joinChar = '|', string whereClause = "")
        {
            // Create a new DataTable to hold the results
            DataTable tempTable = new DataTable();

            // Add columns for each column in the input array


            foreach (string column in columnNames)
            {
                tempTable.Columns.Add(column);
            }

            // Add a new column to store the merged string
            tempTable.Columns.Add("Merged");

            // Iterate over the rows in the original table
            foreach (DataRow row in dtMain.Select(whereClause))
            {
                // Create a new row for the temporary table
                DataRow newRow = tempTable.NewRow();

                // Merge values from the selected columns into the temporary table
                string mergedString = "";
                foreach (string column in columnNames)
                {
                    // The values are copied into their own columns, but only the Merged column is
                    // read for the result.
                    newRow[column] = row[column];
                    mergedString += row[column]?.ToString() + joinChar;
                }

                // Add the merged string to the new row
                newRow["Merged"] = mergedString;

                // Add the new row to the temporary table
                tempTable.Rows.Add(newRow);
            }

            // Now iterate over the merged string column and get the unique values
            IEnumerable<string> distinctValues = tempTable.AsEnumerable().Select(row => row.Field<string>("Merged")).Distinct();

            return distinctValues;
        }

        private IEnumerable<string> GetDistinctValuesInColumn(string columnName, string whereClause = "")
        {

            IEnumerable<string> distinctValues;
            // The rows are fixed when Select returns its array, but the field values are read
            // lazily when the caller enumerates. Field<string> needs the column to hold strings,
            // and null cells collapse into a single null entry.
            distinctValues = dtMain.Select(whereClause)
                                  .Select(row => row.Field<string>(columnName))
                                  .Distinct();


            return distinctValues;
        }

    }

}
