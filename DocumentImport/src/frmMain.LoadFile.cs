/*
 * Loads a comma-separated document file into the dtMain grid table, prepares it for validation,
 * and decides whether the import button may be enabled. LoadFile opens a fresh timestamped log and
 * caches warehouse, stock, customer and supplier lookups from the database into form fields. It
 * then reads the file line by line into 61 string columns. Depending on the "Open File" settings
 * it creates missing sales reps, project codes, warehouses, items, customers and suppliers through
 * the Evolution SDK, then fills derived columns such as branch and exchange rate. It builds a
 * parallel all-white colour table and calls RunChecks, whose ErrorCount either enables import or,
 * on a scheduled run, sends the file to the error folder.
 */
using System;
using System.IO;
using System.Data;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Configuration;
using DevExpress.XtraGrid;
using System.ComponentModel;
using DevExpress.XtraBars;
using RenmeRix;
using Pastel.Evolution;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;
using System.Drawing;
using System.Linq;

namespace Document_Import
{
    public partial class frmMain : XtraForm
    {
     /// <summary>
    /// Load text file for import
    /// </summary>
    /// <param name="blnScheduledImport">True where its a scheduled run, not a manual load</param>
    private async Task LoadFile(bool blnScheduledImport)
    {
            this.cmdImport.Enabled = false; // enabled again below only when this file checks clean

            // Some logging
            if (fiLogFile != null)
            {
                // The previous run's writer is flushed and closed before the field is replaced, so
                // its last lines reach disk and its file handle is released.
                fiLogFile.Flush();
                fiLogFile.Close();
            }

            // Each load writes to a new file under Logs, named by the current time to the second
            // in year, month, day, hour, minute, second order, so the names sort by time.
            this.fiLogFile = new StreamWriter(Application.StartupPath + @"\Logs\" + System.DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss") + ".log");

            // The log opens with the file and both database connections, so each log records what
            // the load ran against.
            this.Log("File Name: " + this.file, Color.Black);
            this.Log("SQL Server: " + DatabaseContext.DBConnection.DataSource, Color.Black);
            this.Log("SQL Database: " + DatabaseContext.DBConnection.Database, Color.Black);
            this.Log("SQL Server Common: " + DatabaseContext.CommonDBConnection.DataSource, Color.Black);
            this.Log("SQL Database Common: " + DatabaseContext.CommonDBConnection.Database, Color.Black);


            this.cmdRefreshLogHistory_Click(null, null);

            // This and the other auto-create settings are later compared with the exact lowercase
            // text "true", so any other value, including "True", leaves auto-creation off.
            string autoCreateMissing = this.config.ReadValue("Open File", "Create Missing");

            bool blnCashCustomer;

            try
            {
                // Boolean.Parse throws on null or on text other than true or false, so a missing
                // or malformed setting falls to the catch and new customers default to cash
                // debtors.
                blnCashCustomer = Boolean.Parse(this.config.ReadValue("Open File", "Cash Customer"));
            }
            catch
            {
                blnCashCustomer = true;
            }

            // The warehouse flags come back as the text '1' or '0' rather than bits, matching the
            // string values added for new warehouses further down.
            string sql = @"SELECT W.WhseLink,
                                W.Code,       
                                CASE WHEN W.bAllowToBuyInto = 1 THEN '1' ELSE '0' END AS bAllowToBuyInto,
                             	CASE WHEN W.bAllowToSellFrom = 1 THEN '1' ELSE '0' END AS bAllowToSellFrom
                         FROM WhseMst W ";

            // Load into global variable
            dtWhseInfo = DatabaseContext.ExecuteCommandDataTable(sql);

            // One row per stock item and warehouse pair, skipping WhseID -1; the LEFT JOIN keeps
            // pairs with no quantity row, and IsNull turns their missing quantity into 0.
            sql = @"SELECT D.StockID AS WHStockLink, D.WhseID AS WHWhseID, D.AllowNegStock AS bWHAllowNegStock, IsNull(K.QtyOnHand, 0) AS QtyOnHand
                    FROM _etblStockDetails D LEFT JOIN _etblStockQtys K 
                    		                        ON K.StockID = D.StockID
                    		                       AND K.WhseID = D.WhseID
                    WHERE D.WhseID != -1 ";

            // Load into global variable
            dtWhseStkInfo = DatabaseContext.ExecuteCommandDataTable(sql);

            // Customer and supplier accounts are cached with their hold and foreign-currency
            // flags, but the per-row account lookup further down queries the database again
            // instead of reading these tables.
            sql = @"SELECT Account, On_Hold, bForCurAcc
                    FROM Client
                    ORDER BY Account ";

            // Load into global variable
            dtCustomerInfo = DatabaseContext.ExecuteCommandDataTable(sql);

            sql = @"SELECT Account, On_Hold, bForCurAcc
                    FROM Vendor
                    ORDER BY Account ";

            // Load into global variable
            dtSupplierInfo = DatabaseContext.ExecuteCommandDataTable(sql);

            // Items created later in this load are appended to this table, so the cached codes
            // keep matching the database.
            sql = @"SELECT S.Code, S.ItemActive
                    FROM StkItem S
                    ORDER BY S.Code";

            // Load into global variable
            dtStockInfo = DatabaseContext.ExecuteCommandDataTable(sql);

            this.autoCreateSalesRep = this.config.ReadValue("Open File", "Create Sales Reps");
            this.autoCreateProjectCodes = this.config.ReadValue("Open File", "Create Project Codes");
            string strServiceItem = this.config.ReadValue("Open File", "Service Item");
            // A blank "Service Item" setting counts as "0", which makes auto-created items service
            // items; any other value creates stock items that allow negative stock.
            if (strServiceItem.Trim() == String.Empty) strServiceItem = "0";

            // Reset on every load, so serial numbers recorded for a previous file do not carry
            // over into this one.
            this.usedSerialNumbersInThisImportDocument = new System.Collections.ArrayList();

            // Invoke runs the clear on the UI thread and waits for it to finish, whichever thread
            // reaches this line.
            this.Invoke(new Action(() => { this.txtLog.Clear(); }));
            this.txtProgress.Text = "Loading file...";

            this.dtMain = new DataTable();

            // Columns are named "0" to "55" by field position, so a field is addressed by its
            // index as a string, e.g. dr["4"] for the fifth field. ItemArray fills columns left to
            // right, so a 56-field line leaves the five named columns below empty until the row
            // loop fills them.
            for (int i = 0; i < 56; i++)
            {
                this.dtMain.Columns.Add(i.ToString());
            }

            this.dtMain.Columns.Add("Branch");
            this.dtMain.Columns.Add("Supplier Invoice No"); //Used for Grv's to make up a supplier inv no
            this.dtMain.Columns.Add("Line Rep Code");
            this.dtMain.Columns.Add("Line Project Code");
            this.dtMain.Columns.Add("cReference2");

            // With no file chosen the method ends here with an empty dtMain, the import button
            // still disabled and Loaded unchanged.
            if (String.IsNullOrEmpty(this.file))
                return;

            this.Log(autoCreateMissing == "true" ? "Auto create missing customers and items has been selected." : "Auto create missing customers and items has not been selected.", Color.Green);
            this.Log(autoCreateSalesRep == "true" ? "Auto create missing Sales Reps has been selected." : "Auto create missing Sales Reps has not been selected.", Color.Green);

            // FileShare.ReadWrite lets the file open even while another process still holds it
            // open for writing.
            using (FileStream fs = new FileStream(this.file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(fs)) {
                string line = RenmeRix.File.LinePeek(reader);

                // The first line counts as a header when its first field is exactly "DocType" or
                // contains "document" in any case, e.g. "Document Type"; it is then read past, so
                // data starts on the next line.
                if (line.Split(',')[0] == "DocType" || line.Split(',')[0].ToLower().Contains("document"))
                    this.containsHeaderLine = true;

                if (this.containsHeaderLine)
                    reader.ReadLine();

                while ((line = reader.ReadLine()) != null) {
                    // Blank lines are skipped without becoming rows or errors.
                    if (line == String.Empty)
                        continue;

                    string[] sline = line.TrimStart('\uFEFF').Split(','); // LinePeek rewinds, so a byte-order mark comes back as a character

                    DataRow row = this.dtMain.NewRow();

                    try {
                        // Assigning the ItemArray throws when a line has more fields than dtMain
                        // has columns (61), so that line is reported and skipped (a scheduled run
                        // stops there, see the catch). Commas inside a field are not handled as
                        // quotes and shift the later columns.
                        row.ItemArray = sline;

                        // A row with fewer than 52 fields stops the whole load after showing the
                        // layout dialog (only logged on a scheduled run, which then moves the file
                        // to the error folder). Rows already read stay in dtMain, and the checks
                        // further down are never reached.
                        if (sline.Length < 52) {
                            if (blnScheduledImport) { this.Log($"A line has {sline.Length} fields, at least 52 are needed: {line}", Color.Red); return; }
                            Form f = new frmLayout(sline.Length);
                            f.ShowDialog();
                            return;
                        }

                        this.dtMain.Rows.Add(row);
                    }
                    catch (Exception ex) {
                        // A scheduled run logs it and stops, so the file goes to the error folder
                        // instead of being imported without this line.
                        if (blnScheduledImport) { this.Log(ex.Message, Color.Red); return; }
                        // On a manual load the message is shown and the loop goes on with the next
                        // line, so the grid holds every line that fitted.
                        MessageBox.Show(ex.Message);
                    }
                }

                // Reading ends here, before the long processing below; the using blocks still
                // dispose both the reader and the stream afterwards.
                reader.Close();

                if (!this.Registered) {
                    int intDemoRowsAllowed = 10;

                    // Unregistered copies keep only the first ten rows. Each pass removes index 10
                    // until the counter meets the shrinking count: 15 rows drop to 12 on the first
                    // pass and to 10 on the second, which ends the outer loop.
                    while (this.dtMain.Rows.Count > intDemoRowsAllowed) {
                        for (int i = intDemoRowsAllowed - 1; i < this.dtMain.Rows.Count; i++)
                            this.dtMain.Rows.RemoveAt(intDemoRowsAllowed);
                    }
                }

                // Defaults to "True"; only the exact text "False" later makes the rate derive from
                // the file's foreign price instead of the file's own exchange rate.
                string strUseExchangeRate = "True";

                try {
                    strUseExchangeRate = this.config.ReadValue("Open File", "Use Exchange Rate");

                } catch {
                }

                if (this.autoCreateSalesRep == "true") {

                    // Codes come from header column 21 and line column 53; Union drops duplicates,
                    // so each code is looked up and created at most once.
                    var uniqueSalesRepsInheader = GetDistinctValuesInColumn("21", "");
                    var uniqueSalesRepsInLines = GetDistinctValuesInColumn("53", "");
                    var uniqueSalesReps = uniqueSalesRepsInheader.Union(uniqueSalesRepsInLines);

                    Log("Auto create missing sales reps selected, auto create being used", Color.Black);

                    foreach (var repCode in uniqueSalesReps) {
                        if (repCode == null || repCode.Trim() == "")
                            continue;

                        // FindByCode returning -1 marks a missing rep, which is then saved with
                        // its code also used as its description.
                        int SalesRepFound = SalesRepresentative.FindByCode(repCode);

                        if (SalesRepFound == -1) {
                            Log($"Sales Rep [{repCode}] not found, auto-creating...", Color.Black);

                            SalesRepresentative SalesRep = new SalesRepresentative();
                            SalesRep.Code = repCode;
                            SalesRep.Description = repCode;
                            SalesRep.Save();

                        } else {
                            Log($"Sales Rep [{repCode}] found, Using found Sales Rep", Color.Black);
                        }
                    }
                }

                if (this.autoCreateProjectCodes == "true") {

                    Log("Auto create missing project codes selected, auto create being used", Color.Black);

                    // Same pattern as the sales reps, using header column 22 and line column 54.
                    var uniqueHeaderProjectCodes = GetDistinctValuesInColumn("22", "");
                    var uniqueLineProjectCodes = GetDistinctValuesInColumn("54", "");
                    var uniqueProjectCodes = uniqueHeaderProjectCodes.Union(uniqueLineProjectCodes);

                    foreach (var projectCode in uniqueProjectCodes) {
                        if (projectCode == null || projectCode.Trim() == "")
                            continue;

                        int projectCodeFound = Project.FindByCode(projectCode);

                        if (projectCodeFound == -1) {
                            Log($"Project code [{projectCode}] not found, auto-creating...", Color.Black);

                            Project project = new Project();
                            project.Code = projectCode;
                            project.Description = projectCode;
                            project.Save();

                        } else {
                            Log($"Project code [{projectCode}] found, Using found project code", Color.Black);
                        }
                    }
                }

                if (autoCreateMissing == "true") {

                    // Item and warehouse pairs are gathered only from rows where column 40 is '0',
                    // joined as "item|warehouse|". A bare "||" means both values are empty.
                    var uniqueItemWarehouseCombinations = GetDistinctValuesInColumn(new string[] { "30", "29" }, '|', "[40] = '0'");

                    foreach (var uniqueItemWarehouseCombination in uniqueItemWarehouseCombinations) {
                        if (uniqueItemWarehouseCombination == null || uniqueItemWarehouseCombination == "||")
                            continue;

                        // The item is the text before the first '|' and the warehouse the text
                        // after it; a pair with an empty warehouse still goes on to the item
                        // check.
                        String inventoryItem = uniqueItemWarehouseCombination.Split('|')[0];
                        String warehouse = uniqueItemWarehouseCombination.Split('|')[1];

                        // An empty warehouse skips warehouse creation and, further down, makes a
                        // newly created item not warehouse tracked.
                        if (warehouse != String.Empty) {
                            Warehouse whse = GetWarehouse(warehouse);

                            if (whse == null) {
                                Log($"Warehouse [{warehouse}] not found, auto-creating...", Color.Black);

                                Warehouse newWh = new Warehouse();
                                newWh.Code = warehouse;
                                newWh.AddNewStock = true;
                                newWh.Save();

                                //Pastel Evolution bug: [Setting a new sales Warehouse to inactive] when an item is already allocated to it.
                                // Workaround: Set warehouse to be used in a sales document by setting AddNewStock flag to True and then perform a manually update
                                DatabaseContext.ExecuteCommandNonQuery($@"UPDATE WhseMst SET bAllowToBuyInto = 1, bAllowToSellFrom = 1 WHERE WhseLink = {newWh.LongID}");

                                // The new warehouse is added to the in-memory lists, so later
                                // lookups in this load, including the GetWarehouse call for a
                                // tracked item below, see it.
                                LoadedWarehouses.Add(newWh);
                                dtWhseInfo.Rows.Add(newWh.LongID, newWh.Code, "1", "1"); // and the checks of this load
                            }
                        }

                        // A failure while creating an item is logged in red and the loop carries
                        // on with the next pair, so one bad code does not stop the others.
                        if (!this.InventoryItemExist(inventoryItem)) {
                            Log($"Item [{inventoryItem}] not found, auto-creating...", Color.Black);

                            try {
                                InventoryItem newItem = new InventoryItem();
                                newItem.Code = inventoryItem;
                                newItem.Description = inventoryItem;
                                newItem.Description_2 = "[SDK]";
                                newItem.IsWarehouseTracked = warehouse != String.Empty;
                                if (strServiceItem == "0") {
                                    newItem.IsServiceItem = true;
                                } else {
                                    newItem.IsServiceItem = false;
                                    newItem.AllowNegativeStock = true;
                                }
                                newItem.Save();

                                // The cache rows mirror the new item: dtStockInfo gets only its
                                // code. A tracked item also gets a warehouse row with zero
                                // quantity, and negative stock is allowed on that row exactly when
                                // items are created as stock items.
                                DataRow nr = dtStockInfo.NewRow();
                                nr["Code"] = newItem.Code;
                                dtStockInfo.Rows.Add(nr);
                                if (newItem.IsWarehouseTracked) dtWhseStkInfo.Rows.Add(newItem.LongID, GetWarehouse(warehouse).LongID, strServiceItem != "0", 0);
                            }
                            catch (Exception ex) {
                                Log($"Failed to create new item: [{inventoryItem}] Error: {ex.Message}", Color.Red);
                            }
                        }
                    }
                }

                // Value is set to the row index, so the bar stops one short of Maximum on the last
                // row.
                this.progressBar1.Maximum = this.dtMain.Rows.Count;

                for (int i = 0; i < this.dtMain.Rows.Count; i++) {
                    DataRow dr = this.dtMain.Rows[i];
                    this.progressBar1.Value = i;
                    // Every row takes its Branch from the first row's column 44, so the file's
                    // first line decides the branch for all rows. On an empty table the loop body
                    // never runs, so Rows[0] is not read.
                    dr["Branch"] = this.dtMain.Rows[0]["44"].ToString();
                    dr["cReference2"] = this.dtMain.Rows[i]["55"];

                    bool Foreign = false;
                    string DocType = dr["0"].ToString();

                    // Types "2", "3" and "5" zero column 33, and types "4" and "6" zero column 38.
                    // The self-assignments change nothing, and any type not listed keeps both
                    // columns as read.
                    switch (DocType) {
                        case "0":
                            dr["33"] = dr["33"];
                            dr["38"] = dr["38"];
                            break;

                        case "1":
                            dr["33"] = dr["33"];
                            dr["38"] = dr["38"];
                            break;

                        case "2":
                            dr["33"] = "0.00";
                            dr["38"] = dr["38"];
                            break;

                        case "3":
                            dr["33"] = "0.00";
                            dr["38"] = dr["38"];
                            break;

                        case "4":
                            dr["33"] = dr["33"];
                            dr["38"] = "0.00";
                            break;

                        case "5":
                            dr["33"] = "0.00";
                            dr["38"] = dr["38"];
                            dr["Supplier Invoice No"] = this.dtMain.Rows[i]["52"]; //Used for Grv's to make up a supplier inv no
                            break;

                        case "6":
                            dr["33"] = dr["33"];
                            dr["38"] = "0.00";
                            break;

                    }

                    //Read the sales rep and project code that if stored on the line
                    dr["Line Rep Code"] = this.dtMain.Rows[i]["53"]; //Used for Sales rep on line
                    dr["Line Project Code"] = this.dtMain.Rows[i]["54"]; //Used for project code on line

                    //Check if a rep/project code is set against the header, if there's a rep code on a line, it needs to matched the rep code on the header
                    string currentRepHeader = dr["21"].ToString().Trim();
                    string currentRepLine = dr["Line Rep Code"].ToString().Trim();
                    // A mismatch is only logged here and the row is kept; a blank on either side
                    // passes, e.g. header R1 with a blank line passes, while header R1 with line
                    // R2 is logged.
                    if (currentRepLine != "" && currentRepHeader != "" && currentRepHeader != currentRepLine)
                        this.Log($"Sales Rep on header is [{currentRepHeader}], but rep on line is [{currentRepLine}] - different codes are not allowed", Color.Red);

                    string currentProjectHeader = dr["22"].ToString().Trim();
                    string currentProjectLine = dr["Line Project Code"].ToString().Trim();
                    // Same rule for project codes: a blank on either side passes, and two
                    // different codes are logged.
                    if (currentProjectLine != "" && currentProjectHeader != "" && currentProjectHeader != currentProjectLine)
                        this.Log($"Project code on header is [{currentProjectHeader}], but project code on line is [{currentProjectLine}] - different codes are not allowed", Color.Red);

                    // Types 0, 1, 4 and 6 look the account up in Client, and all other types look
                    // it up in Vendor. Apostrophes are doubled, so an account AB'C becomes 'AB''C'
                    // in the SQL text. The query runs once per row, so an account created for an
                    // earlier row is found for later rows with the same code.
                    sql = $@"SELECT CASE WHEN bForCurAcc = 1 THEN '1' ELSE '0' END AS bForCurAcc 
                             FROM {(DocType == "0" || DocType == "1" || DocType == "4" || DocType == "6" ? "Client" : "Vendor")} 
                             WHERE Account = '{dr["4"].ToString().Replace("'", "''")}' ";

                    DataTable dtCustSupp = DatabaseContext.ExecuteCommandDataTable(sql);

                    string blnIsForeignCurrencyCustOrSupp = "0";

                    if (dtCustSupp.Rows.Count != 0) {
                        // Only the text "1" marks the row as foreign currency below; an account
                        // not found, including one created just now, counts as local for this row.
                        blnIsForeignCurrencyCustOrSupp = dtCustSupp.Rows[0][0].ToString();
                    }
                    else {

                        if (DocType == "0" || DocType == "1" || DocType == "4" || DocType == "6") {
                            if (autoCreateMissing == "true") {
                                // New customers take their code from column 4, their description
                                // from column 5, their physical address from columns 9 to 14 and
                                // their postal address from columns 15 to 20; new suppliers below
                                // use the same positions.
                                Log("Customer [" + dr["4"]?.ToString() + "] not found, auto-creating...", Color.Black);

                                Customer c = new Customer();
                                c.Code = dr["4"].ToString();
                                c.Description = dr["5"].ToString();
                                c.Title = "[SDK]";

                                c.PhysicalAddress.Line1 = dr["9"].ToString();
                                c.PhysicalAddress.Line2 = dr["10"].ToString();
                                c.PhysicalAddress.Line3 = dr["11"].ToString();
                                c.PhysicalAddress.Line4 = dr["12"].ToString();
                                c.PhysicalAddress.Line5 = dr["13"].ToString();
                                c.PhysicalAddress.Line6 = dr["14"].ToString();
                                c.PostalAddress.Line1 = dr["15"].ToString();
                                c.PostalAddress.Line2 = dr["16"].ToString();
                                c.PostalAddress.Line3 = dr["17"].ToString();
                                c.PostalAddress.Line4 = dr["18"].ToString();
                                c.PostalAddress.Line5 = dr["19"].ToString();
                                c.PostalAddress.Line6 = dr["20"].ToString();

                                c.CheckTerms = false;

                                if (blnCashCustomer) {
                                    c.IsCashDebtor = true;
                                }
                                else {
                                    // Client.IsCashDebtor property is obsolete, but if this is not set, 
                                    // the EVO SDK will create a non-cash customer by default [CD-14]
                                    c.IsCashDebtor = false;

                                    // Entering a tax number for a non-cash customer will set automatically create the bank details
                                    c.TaxNumber = "TBA";
                                }

                                c.Save();
                            }
                            else {
                                // Without auto-creation a missing account is only logged in red,
                                // and the row stays in the grid.
                                Log("Failed to find customer [" + dr["4"]?.ToString() + "] please correct this before opening the file again.", Color.Red);
                            }
                        }
                        else {
                            if (autoCreateMissing == "true") {
                                Log("Supplier [" + dr["4"]?.ToString() + "] not found, auto-creating...", Color.Black);

                                Supplier sup = new Supplier();
                                sup.Code = dr["4"].ToString();
                                sup.Description = dr["5"].ToString();
                                sup.Title = "[SDK]";

                                sup.PhysicalAddress.Line1 = dr["9"].ToString();
                                sup.PhysicalAddress.Line2 = dr["10"].ToString();
                                sup.PhysicalAddress.Line3 = dr["11"].ToString();
                                sup.PhysicalAddress.Line4 = dr["12"].ToString();
                                sup.PhysicalAddress.Line5 = dr["13"].ToString();
                                sup.PhysicalAddress.Line6 = dr["14"].ToString();
                                sup.PostalAddress.Line1 = dr["15"].ToString();
                                sup.PostalAddress.Line2 = dr["16"].ToString();
                                sup.PostalAddress.Line3 = dr["17"].ToString();
                                sup.PostalAddress.Line4 = dr["18"].ToString();
                                sup.PostalAddress.Line5 = dr["19"].ToString();
                                sup.PostalAddress.Line6 = dr["20"].ToString();

                                sup.Save();
                            }
                            else {
                                Log("Failed to find supplier [" + dr["4"]?.ToString() + "] please correct this before opening the file again.", Color.Red);
                            }
                        }
                    }

                    // Blank columns 34 and 38 become "0"; for column 38 this keeps the
                    // double.Parse calls below from failing on empty text.
                    if (dr["34"].ToString() == "")
                        dr["34"] = "0";

                    if (dr["38"].ToString() == "")
                        dr["38"] = "0";

                    Foreign = blnIsForeignCurrencyCustOrSupp == "1";
                    if (Foreign) {
                        if (strUseExchangeRate == "False") {
                            // Type 4 takes its unit cost from column 33 instead of column 38; a
                            // blank column 46 is read as a foreign cost of 0.
                            double unitCost = double.Parse(dr["38"].ToString());

                            if (DocType == "4")
                                unitCost = double.Parse(dr["33"].ToString());

                            // A blank foreign price counts as 0, as the check of column 46 takes it.
                            double foreignUnitCost = dr["46"].ToString().Trim() == "" ? 0 : double.Parse(dr["46"].ToString());
                            dr["46"] = foreignUnitCost.ToString("#0.000000");

                            // The rate is unit cost divided by foreign cost to six decimals, e.g.
                            // 100 and 8 give 12.500000. A foreign cost of 0 makes the quotient
                            // test 0, so the rate falls back to 1.000000.
                            if ((foreignUnitCost / unitCost) == 0)
                                dr["45"] = "1.000000";
                            else
                                dr["45"] = (unitCost / foreignUnitCost).ToString("#0.000000");
                        }
                        else {
                            try {
                                // Here the file's rate in column 45 is kept and the foreign cost
                                // is derived from it: a unit cost of 100 at a rate of 12.5 gives
                                // 8.000000 in column 46. Any parse failure empties column 46 and
                                // leaves column 45 as read.
                                double unitCost = double.Parse(dr["38"].ToString());

                                if (DocType == "4")
                                    unitCost = double.Parse(dr["33"].ToString());

                                double ExRate = double.Parse(dr["45"].ToString());

                                double foreignUnitCost = unitCost / ExRate;

                                dr["45"] = ExRate.ToString("#0.000000");
                                dr["46"] = foreignUnitCost.ToString("#0.000000");
                            }
                            catch (Exception) {
                                dr["46"] = "";
                            }
                        }
                    } else {
                        // For local accounts the rate is 1.000000 on both branches, and column 46
                        // copies the unit cost; TryParse turns unreadable text into 0. Column 38
                        // was set to "0" above when empty, so the blank branch is reached only for
                        // whitespace.
                        if (dr["38"].ToString().Trim() == "") {
                            dr["45"] = "1.000000";
                            dr["46"] = null;
                        } else {
                            double unitCost = 0;
                            double.TryParse(dr["38"].ToString(), out unitCost);
                            dr["45"] = "1.000000";
                            dr["46"] = unitCost;
                        }
                    }
                }

                // The grid is bound before the colour table is built, so it shows data as soon as
                // this line runs.
                this.gridControl1.DataSource = this.dtMain;

                /* COLOR CODING IMPLEMENTATION */

                //Duplicate the dataset to be used as "row colors" for grid visualization
                this.dtColors = new DataTable();
                // dtColors copies dtMain's column names and row count so each grid cell has one
                // matching cell, and each starts as the colour name "White".
                foreach (DataColumn dcCurrent in this.dtMain.Columns) {
                    this.dtColors.Columns.Add(dcCurrent.ColumnName);
                }

                foreach (DataRow drCurrent in this.dtMain.Rows) {
                    DataRow drNew = this.dtColors.NewRow();
                    this.dtColors.Rows.Add(drNew);
                }

                //Set Color for Validation Display
                foreach (DataRow drCurrent in this.dtColors.Rows) {
                    foreach (DataColumn dcCurrent in this.dtColors.Columns) {
                        drCurrent[dcCurrent.ColumnName] = "White";
                    }
                }
            }

            if (this.dtMain == null)
            {
                MessageBox.Show("Please select a valid file to import documents from");
                return;
            }

            // Show the grid for review/validation
            this.gridControl1.Visible = true;

            // RunChecks runs on the filled table, and its ErrorCount decides the outcome below.
            RunChecks();

            if (this.ErrorCount > 0)
            {
                this.Log("Errors found while validating the import file, these will need to be corrected before the file can be imported", Color.Red);

                if (blnScheduledImport)
                {
                    // On a scheduled run a failed file is moved to the error folder. If the move
                    // throws, the file name goes on the ignore list, so later runs skip that file.
                    FileInfo fi = new FileInfo(this.file);

                    // Move to invalid folder
                    try
                    { 
                        RenmeRix.File.MoveToErrorFolder(fi);
                    }
                    catch (Exception)
                    {
                        this.Log($@"We failed to move the file [{fi.Name}], most likely because it was in use, it will be ignored going forward...", Color.Red);
                        config.AddFileToIgnoreList(fi.Name);
                    }
                }

            }
            else
            {
                this.Log("No errors found while validating documents, you may now import them by clicking import documents", Color.Black);
                // Import is enabled only on this path, after a load that reached the checks and
                // found no errors.
                this.cmdImport.Enabled = true;
            }

            // Loaded and the idle text are set after the checks whether or not errors were found,
            // but not after the early returns above.
            this.Loaded = true;
            this.txtProgress.Text = "Idle ...";
    } 

        /// <summary>
        /// Every message is logged, in red for the Error icon and in black otherwise; the message
        /// box appears only on a manual run, so a scheduled run never waits on a dialog.
        /// </summary>
        private void MessageBoxShow(string text, string caption, MessageBoxButtons messageboxbuttons, MessageBoxIcon messageboxicon, Boolean blnScheduledRun)
        {
            // Show to messagebox if this is not a scheduled run, else, just log
            Color c = (messageboxicon == MessageBoxIcon.Error ? Color.Red : Color.Black);

            if (blnScheduledRun)
            {
                this.Log(text, c);
            }
            else
            {
                this.Log(text, c);
                MessageBox.Show(text, caption, messageboxbuttons, messageboxicon);
            }
        }

        private int EvolutionVersion
        {
            get
            {
                // The major version is the text before the first dot of CompatibleDatabaseVersion,
                // parsed as an int; int.Parse throws when that part is not a number.
                return int.Parse(DatabaseContext.CompatibleDatabaseVersion.Split('.')[0]);
            }
        }

        private static DataTable ConvertDataRowToDataTable(DataRow row)
        {
            // Clone copies the column layout without any rows, and ImportRow then copies the row's
            // values and state, giving a one-row table separate from the source.
            DataTable tbl = row.Table.Clone();
            tbl.ImportRow(row);
            return tbl;
        }
    }
}
