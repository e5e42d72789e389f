/*
 * Imports the rows of the form's dtMain table as customer and supplier documents through the
 * Pastel.Evolution SDK, with one document for each distinct pair of document number and account.
 * The single method asks for its options unless the run is scheduled and makes sure the SDK
 * service item exists. It then groups the rows into two key lists and, for each key, builds a
 * header from the first matching row and one detail line from every matching row. It saves the
 * document, may process it, and patches InvNum and the posting tables with direct SQL. It relies
 * on form state: dtMain, the progress controls, Log, DateFormat, EvolutionVersion, config,
 * toolStripBranch and blnChangingBranchContextShown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlClient;

using DevExpress.Data;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.DXErrorProvider;

using DevExpress.XtraBars;

using Pastel.Evolution;

using System.Globalization;

namespace Document_Import
{
    public partial class frmMain : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Imports every document in dtMain: customer documents first, then supplier documents. A
        /// failure in one document is logged and counted in failures, and the loop moves on to the next.
        /// If any failed, the method throws at the end so the caller can roll back the whole run.
        /// </summary>
        private void ImportDocuments(bool blnScheduledRun, bool confirmMaximum, bool process)
        {
            txtProgress.Text = "Importing documents ...";
            System.Collections.Generic.List<string> linesCustomer = null;
            System.Collections.Generic.List<string> linesSupplier = null;
            // Running error count shared by both loops. The reset just before the customer loop
            // sets it to the same zero, and nothing resets it between the customer and supplier
            // loops, so the check at the end sees every increment from both.
            int failures = 0;
            // In an interactive run the two answers below overwrite whatever confirmMaximum and
            // process the caller passed in, so only a scheduled run keeps the argument values.
            // Answering Yes sets the flag to true and No sets it to false.
            if (!blnScheduledRun)
            {
                DialogResult result = MessageBox.Show("Would you like to confirm maximum quantities?", this.Text, MessageBoxButtons.YesNo);
                confirmMaximum = (result == DialogResult.Yes);
                DialogResult result2 = MessageBox.Show("Would you like to create processed documents?", this.Text, MessageBoxButtons.YesNo);
                process = (result2 == DialogResult.Yes);
            }

            // GL-account lines on both sides are carried on an inventory item coded SDK. It is
            // created as a non-warehouse service item only when FindByCode returns -1 (not found).
            // If creating it throws, the error is logged but not added to failures, and the loops
            // still go ahead and load SDK for GL lines.
            if (InventoryItem.FindByCode("SDK") == -1)
            {
                try
                {
                    InventoryItem iitem = new InventoryItem();
                    iitem.Code = "SDK";
                    iitem.IsServiceItem = true;
                    iitem.IsWarehouseTracked = false;
                    iitem.Save();
                    // The branch ID is written with raw SQL after Save, because the StkItem row
                    // only exists once Save has run. It matches the item by its code.
                    string strSQL = "UPDATE StkItem SET StkItem_iBranchID = 0 WHERE Code = 'SDK' ";
                    DatabaseContext.ExecuteCommandNonQuery(strSQL);
                }
                catch (Exception ex)
                {
                    Log("Failed to create [SDK] item code" + ex.Message, Color.Red);
                }
            }
            Log("Importing Documents...", Color.Black);
            linesCustomer = new System.Collections.Generic.List<string>();
            linesSupplier = new System.Collections.Generic.List<string>();
            // The null check comes after the SDK step and the first log line. This return does not
            // throw and never reaches the failure check at the end, so the caller sees an ordinary
            // return.
            if (dtMain == null) { MessageBoxShow("Please select a valid file to import documents from", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error, blnScheduledRun); return; }

            // Groups the rows into documents keyed by the upper-cased "column 3 || column 4" pair,
            // which is the document number and the account. The Contains test keeps each key once,
            // so a document spread over many rows is imported one time. Doc types 0, 1, 4 and 6 (quote)
            // are customer documents and 2, 3 and 5 are supplier documents. Any other type is skipped.
            foreach (DataRow row in dtMain.Rows)
            {
                // Column 0 holds the doc type as text and is compared as an exact string, so
                // values such as " 0" or "00" match neither list and those rows are never
                // imported. Worked key: columns 3 and 4 holding "inv-7" and "acc1" give
                // "INV-7||ACC1". A later row with "INV-7" and "Acc1" maps to the same key and
                // becomes a further line of that document.
                string docType = row[0].ToString();

                if (!linesCustomer.Contains(row[3].ToString().ToUpper() + "||" + row[4].ToString().ToUpper()) &&
                   ((docType == "0") || (docType == "1") || (docType == "4") || (docType == "6")))
                    linesCustomer.Add(row[3].ToString().ToUpper() + "||" + row[4].ToString().ToUpper());

                if (!linesSupplier.Contains(row[3].ToString().ToUpper() + "||" + row[4].ToString().ToUpper()) &&
                   ((docType == "2") || (docType == "3") || (docType == "5")))
                    linesSupplier.Add(row[3].ToString().ToUpper() + "||" + row[4].ToString().ToUpper());
            }

            // txtRightOF receives the customer document count only. The supplier loop changes the
            // left counter but leaves this total unchanged.
            txtRightOF.Text = linesCustomer.Count.ToString();

            progressBar1.Minimum = 0;
            progressBar1.Value = 0;
            // Maximum is the row count of the whole table, and the bar moves one step for each
            // detail row handled in either loop. Rows whose type is in neither list never move it.
            progressBar1.Maximum = dtMain.Rows.Count;

            Log($"Importing {linesCustomer.Count} Customer Documents...", Color.Blue);
            failures = 0;
            // i is advanced after the try/catch. A document that throws is therefore logged and
            // counted, and the loop still moves on to the next key.
            int i = 0;
            while (i < linesCustomer.Count)
            {
                try
                {
                    int line = 0;
                    // txtLeftOF shows the 1-based document position, and the line counter starts
                    // at zero. Application.DoEvents lets the form repaint these values during the
                    // long loop.
                    txtLeftOF.Text = (i + 1).ToString();
                    txtLineLeftOF.Text = line.ToString();
                    Application.DoEvents();

                    Log("Starting to import customer document: " + linesCustomer[i], Color.Blue);
                    // Select rebuilds the key from columns 3 and 4 of every row and compares it
                    // with the upper-cased key. DataTable string comparisons ignore case unless
                    // the table's CaseSensitive property is set, which is how rows typed in mixed
                    // case still match. The first returned row supplies every header value below.
                    DataRow[] currentRows = dtMain.Select("[3] + '||' + [4] = '" + linesCustomer[i] + "'");

                    // Branch is read by column name before the toolbar check. If the table has no
                    // Branch column this line throws and the document is counted as failed, even
                    // when branch handling is hidden.
                    string branch = currentRows[0]["Branch"].ToString();
                    // The branch context is switched only when the company itself has branch ID 0
                    // (head office). A missing branch code stops the loop and fails the run.
                    if (toolStripBranch.Visible)
                    {
                        int branchID = Pastel.Evolution.Branch.FindByCode(branch);
                        if (branchID == -1)
                        {
                            MessageBoxShow("Unable to find branch with code: " + branch + "\r\nImport Aborted.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error, blnScheduledRun);
                            failures++; break; // counted as a failure, so the run is rolled back rather than committed half done
                        }
                        // The company's own branch ID is read from _etblSystem again for each
                        // document. Only the value "0" lets the context move, and SetBranchContext
                        // runs for every such document, so each document is posted under the
                        // branch given in its own first row.
                        string strSQLBranch = "SELECT cValue FROM _etblSystem WHERE cIdentity = 'CompanyBranchID' ";
                        string currentBranch = DatabaseContext.ExecuteCommandScalar(strSQLBranch).ToString();
                        if (currentBranch == "0")
                        {
                            // blnChangingBranchContextShown is a form field that this method sets
                            // but never clears. Within a run, the change message is therefore
                            // logged only for the first switch, although the switch itself happens
                            // for every document.
                            if (!blnChangingBranchContextShown)
                            {
                                Log("Changing Branch Context To ID = " + branchID.ToString(), Color.Gray);
                                blnChangingBranchContextShown = true;
                            }
                            DatabaseContext.SetBranchContext(branchID);
                        }
                    }

                    // Header values come from the first row only, by position: 0 type, 1 state, 2
                    // generate flag, 3 number, 4 account, 6 description, 7 date, 8 tax mode, 9–14
                    // physical and 15–20 postal address, 21 rep, 22 project, 23 order number, 24
                    // external order, 28 tax number and 39 user fields. The same columns on later
                    // rows of the document are ignored.
                    string doctype = currentRows[0][0].ToString();
                    string docState = currentRows[0][1].ToString();
                    string invoiceNumber = currentRows[0][3].ToString();
                    string generateDocNumber = currentRows[0][2].ToString();
                    string account = currentRows[0][4].ToString();
                    string description = currentRows[0][6].ToString();
                    string date = currentRows[0][7].ToString();
                    string taxMode = currentRows[0][8].ToString();
                    string address1 = currentRows[0][9].ToString();
                    string address2 = currentRows[0][10].ToString();
                    string address3 = currentRows[0][11].ToString();
                    string address4 = currentRows[0][12].ToString();
                    string address5 = currentRows[0][13].ToString();
                    string address6 = currentRows[0][14].ToString();
                    string paddress1 = currentRows[0][15].ToString();
                    string paddress2 = currentRows[0][16].ToString();
                    string paddress3 = currentRows[0][17].ToString();
                    string paddress4 = currentRows[0][18].ToString();
                    string paddress5 = currentRows[0][19].ToString();
                    string paddress6 = currentRows[0][20].ToString();
                    string repCode = currentRows[0][21].ToString();
                    string projectCode = currentRows[0][22].ToString();
                    string orderNo = currentRows[0][23].ToString();
                    string externalOrderNo = currentRows[0][24].ToString();
                    string taxNumber = currentRows[0][28].ToString();
                    // Columns "45" and "51" are found by column name, not by position. A blank or
                    // whitespace-only rate becomes "1", while a value such as "15.2" is kept. The
                    // rate is parsed only for a foreign-currency customer.
                    string strExchangeRate = (currentRows[0]["45"].ToString().Trim() == "" ? "1" : currentRows[0]["45"].ToString().Trim());
                    string orderStatus = currentRows[0]["51"].ToString();
                    string userFields = currentRows[0][39].ToString();
                    // User fields are name=value pairs joined by ';'. Each pair is split on '='
                    // and parts 0 and 1 are taken. "UF1=A;UF2=B" gives two fields. A value
                    // containing '=' keeps only the text before its next '='. An entry with no
                    // '=', including the empty entry after a trailing ';', throws and fails the
                    // document.
                    string[] UF = userFields.Split(';');
                    // cReference2 is read by name and used only when a credit note is processed,
                    // where it fills the delivery note fields.
                    string strDeliveryNoteNumber = currentRows[0]["cReference2"].ToString();

                    // A blank description is replaced by a name for the type. Types 4 and 6 both
                    // get "Sales Order", and any other customer type keeps the blank.
                    if (description.Trim() == string.Empty)
                    {
                        switch (doctype)
                        {
                            case "0": description = "Invoice"; break;
                            case "1": description = "Credit Note"; break;
                            case "4": 
                            case "6": description = "Sales Order"; break;
                        }
                    }

                    Log("Creating Document Header...", Color.Gray);
                    if (orderNo.Trim() == "")
                        Log("Document: [" + invoiceNumber + "] Account: [" + account + "]", Color.Gray);
                    else
                        Log("Document: [" + invoiceNumber + "] Account: [" + account + "] Order Num: [" + orderNo + "]", Color.Gray);

                    // A single SalesOrder object carries every customer type. The stored type is
                    // chosen through RawFieldData["DocType"], and a credit note is later reopened
                    // by its ID as a CreditNote for processing.
                    SalesOrder so = new SalesOrder();
                    so.Customer = Customer.GetByCode(account);
                    // The status text goes into a filter string with its single quotes doubled, so
                    // "Won't Ship" becomes "Won''t Ship" inside the quoted literal. Blank status
                    // text leaves OrderStatusID untouched.
                    if (orderStatus.Trim() != string.Empty) so.OrderStatusID = OrderStatus.Find("StatusDescrip = '" + orderStatus.Replace("'", "''") + "'");
                    // The rate is applied only for a foreign-currency customer, and a local
                    // account ignores column 45. Double.Parse uses the current culture here,
                    // unlike the dates, which are parsed with the invariant culture.
                    if (so.Customer.IsForeignCurrencyAccount) so.ExchangeRate = Double.Parse(strExchangeRate);
                    if (address1.Trim() == string.Empty && address2.Trim() == string.Empty &&
                       address3.Trim() == string.Empty && address4.Trim() == string.Empty &&
                       address5.Trim() == string.Empty)
                    {
                        address1 = so.Customer.PhysicalAddress.Line1;
                        address2 = so.Customer.PhysicalAddress.Line2;
                        address3 = so.Customer.PhysicalAddress.Line3;
                        address4 = so.Customer.PhysicalAddress.Line4;
                        address5 = so.Customer.PhysicalAddress.Line5;
                    }
                    so.RawFieldData["Address1"] = address1;
                    so.RawFieldData["Address2"] = address2;
                    so.RawFieldData["Address3"] = address3;
                    so.RawFieldData["Address4"] = address4;
                    so.RawFieldData["Address5"] = address5;
                    so.RawFieldData["Address6"] = address6;

                    // The postal address follows the same rule: if PAddress1–5 are all blank, the
                    // customer's postal lines are used, and PAddress6 always comes from the file.
                    if (paddress1.Trim() == string.Empty && paddress2.Trim() == string.Empty &&
                        paddress3.Trim() == string.Empty && paddress4.Trim() == string.Empty &&
                        paddress5.Trim() == string.Empty)
                    {
                        paddress1 = so.Customer.PostalAddress.Line1;
                        paddress2 = so.Customer.PostalAddress.Line2;
                        paddress3 = so.Customer.PostalAddress.Line3;
                        paddress4 = so.Customer.PostalAddress.Line4;
                        paddress5 = so.Customer.PostalAddress.Line5;
                    }
                    so.RawFieldData["PAddress1"] = paddress1;
                    so.RawFieldData["PAddress2"] = paddress2;
                    so.RawFieldData["PAddress3"] = paddress3;
                    so.RawFieldData["PAddress4"] = paddress4;
                    so.RawFieldData["PAddress5"] = paddress5;
                    so.RawFieldData["PAddress6"] = paddress6;
                    
                    // Generate "0" means the file's document number is used as InvNumber. Any
                    // other value leaves numbering to the accounting system.
                    if (generateDocNumber == "0")
                    {
                        so.OrderNo = orderNo;
                        // Storing InvNumber here matters later. Processing reads it back and calls
                        // Process with it when it is not empty.
                        so.RawFieldData["InvNumber"] = invoiceNumber;
                    }
                    else
                    {
                        so.OrderNo = orderNo;
                    }

                    // Type 0 leaves DocType at the value a new SalesOrder starts with, and the
                    // other types write their own number. For example, "6" first stores 6, then
                    // the block below overwrites it with 4, sets DocState 2 and replaces the
                    // file's order number with "Quote".
                    if (int.Parse(doctype) != 0) so.RawFieldData["DocType"] = int.Parse(doctype);
                    if (int.Parse(doctype) == 6)
                    {
                        so.RawFieldData["DocType"] = 4;
                        so.RawFieldData["DocState"] = 2;
                        so.OrderNo = "Quote";
                    }

                    so.Description = description;
                    // All four dates come from the single column 7 value, parsed with the form's
                    // DateFormat under the invariant culture. A value not in that exact format
                    // throws FormatException before the first Save, so the document fails without
                    // a saved record.
                    so.InvoiceDate = DateTime.ParseExact(date, DateFormat, CultureInfo.InvariantCulture);
                    so.OrderDate = DateTime.ParseExact(date, DateFormat, CultureInfo.InvariantCulture);
                    so.DeliveryDate = DateTime.ParseExact(date, DateFormat, CultureInfo.InvariantCulture);
                    so.DueDate = DateTime.ParseExact(date, DateFormat, CultureInfo.InvariantCulture);
                    // Only "1" selects inclusive tax. A blank or any other value means exclusive,
                    // and every detail line repeats the same test.
                    so.TaxMode = ((taxMode == "1") ? TaxMode.Inclusive : TaxMode.Exclusive);
                    so.Representative = SalesRepresentative.GetByCode(repCode);
                    // FindByCode returns -1 for an unknown or blank project code, so the header
                    // project is set only for a matching code. The lookup runs twice.
                    if (Project.FindByCode(projectCode) != -1) so.ProjectID = Project.FindByCode(projectCode);

                    // On customer documents, external order numbers longer than 20 characters are
                    // cut to their first 20. A 25-character value keeps characters 1 to 20, and
                    // shorter values pass through unchanged.
                    externalOrderNo = externalOrderNo.Length > 20 ? externalOrderNo.Substring(0, 20) : externalOrderNo;
                    so.ExternalOrderNo = externalOrderNo;
                    so.TaxNumber = taxNumber; 
                    // Below version 9, user fields are stored as raw InvNum fields before the
                    // first Save. From version 9 they are written after Save as link rows, which
                    // need the document's LongID.
                    if (EvolutionVersion < 9 && userFields.Trim() != string.Empty)
                    {
                        foreach (var item in UF)
                        {
                            string fieldname = item.Split('=')[0];
                            string fieldValue = item.Split('=')[1];
                            so.RawFieldData[fieldname] = fieldValue;
                        }
                    }

                    // This first Save creates the header record and gives so the LongID that the
                    // user-field SQL and all later SQL use. The detail lines are written by the
                    // second Save after the row loop.
                    so.Save();


                    if (EvolutionVersion >= 9 && userFields.Trim() != string.Empty)
                    {
                        foreach (string item in UF)
                        {
                            string fieldname = item.Split('=')[0];
                            string fieldValue = item.Split('=')[1].Replace("'", "''");
                            // The field name is looked up in the InvNum user dictionary. Both the
                            // name and the value have their single quotes doubled before they go
                            // into the SQL text.
                            string Sql = "SELECT idUserDict FROM _rtblUserDict WHERE cTableName = 'InvNum' AND cFieldName = '" + fieldname.Replace("'", "''") + "' ";
                            string UserDictID = DatabaseContext.ExecuteCommandScalar(Sql).ToString();
                            long InvNumID = so.LongID;
                            // The IF NOT EXISTS block writes an insert or an update keyed on the
                            // document ID and the dictionary ID. A field listed twice, such as
                            // "UF1=A;UF1=B", ends with the value B in a single link row.
                            Sql = $@"IF NOT EXISTS (SELECT 1 FROM _etblUserHistLink WHERE TableID = {InvNumID} AND UserDictID = {UserDictID}) 
                                                     BEGIN
                                                        INSERT INTO _etblUserHistLink (UserDictID, TableID, UserValue, LastModifiedDate) 
                                                        VALUES  ({UserDictID}, {InvNumID}, '{fieldValue}', GETDATE())
                                                     END
                                                     ELSE
                                                     BEGIN
                                                        UPDATE _etblUserHistLink
                                                        SET UserValue = '{fieldValue}',
                                                            LastModifiedDate = GETDATE()
                                                        WHERE TableID = {InvNumID} 
                                                          AND UserDictID = {UserDictID}
                                                     END ";
                            DatabaseContext.ExecuteCommandScalar(Sql);
                        }
                    }


                    // Every matching row, including the first row that supplied the header,
                    // becomes one detail line.
                    foreach (DataRow row in currentRows)
                    {
                        txtLineRightOF.Text = currentRows.Length.ToString();
                        line = line + 1;
                        txtLineLeftOF.Text = line.ToString();

                        // The bar is advanced only while the next value stays within Maximum,
                        // because setting a ProgressBar Value above Maximum throws.
                        if ((progressBar1.Value + 1) > progressBar1.Maximum)
                        {
                            DataTable tbl1 = ConvertDataRowToDataTable(row);
                        }
                        else
                            progressBar1.Value = (progressBar1.Value + 1);

                        Application.DoEvents();

                        // Line values by position: 29 warehouse, 30 item or GL code, 31
                        // description, 32 quantity, 33 unit price, 34 discount, 35 tax code, 36
                        // job, 37 notes, 38 unit cost, 40 line type, 41 lot, 42 serials and 43
                        // line user fields. The rep and project overrides come from named columns.
                        string warehouseCode = row[29].ToString();
                        string productCode = row[30].ToString();
                        string description2 = row[31].ToString();
                        string quantity = row[32].ToString();
                        string unitprice = row[33].ToString();
                        string discountPercentage = row[34].ToString();
                        string tax = row[35].ToString();
                        string jobCode = row[36].ToString();
                        string notes = row[37].ToString();
                        string unitcost = row[38].ToString();
                        // A blank line type counts as "0", an inventory line. Any other value,
                        // such as "1", makes productCode a GL account code.
                        string type = row[40].ToString(); if (type == string.Empty) type = "0";
                        string lotno = row[41].ToString();

                        string serialnumbers = row[42].ToString();
                        string[] Serials = serialnumbers.Split(';');

                        string lineUserFields = row[43].ToString();
                        string[] LineUF = lineUserFields.Split(';');

                        string lineRepCode = row["Line Rep Code"].ToString();
                        string lineProjectCode = row["Line Project Code"].ToString();

                        OrderDetail line1 = new OrderDetail();


                        string taxType = tax;
                        TaxRate taxrate;
                        // A tax code that TaxRate.FindByCode finds is used as it stands. Otherwise
                        // a tax-charging customer takes the item's or GL account's default: the
                        // invoicing default for types 0 and 4, and the credit-note default for any
                        // other type. For example, a blank tax code on a type 1 item line for a
                        // taxable customer gives the item's DefaultCreditNoteTaxType code.
                        int iTaxtype = TaxRate.FindByCode(taxType);
                        if (iTaxtype == -1)
                        {
                            // The customer is loaded again from the header's AccountID on every
                            // line that needs the fallback.
                            Customer customer1 = new Customer(so.AccountID);
                            if (customer1.ChargeTax)
                            {
                                if (type == "0")
                                {
                                    InventoryItem inventoryitem1 = new InventoryItem(productCode);
                                    if ((doctype == "0") || (doctype == "4"))
                                        taxType = inventoryitem1.DefaultInvoicingTaxType.Code;
                                    else
                                        taxType = inventoryitem1.DefaultCreditNoteTaxType.Code;
                                }
                                else
                                {
                                    GLAccount glaccount1 = GLAccount.GetByCode(productCode);
                                    if ((doctype == "0") || (doctype == "4"))
                                        taxType = glaccount1.DefaultInvoicingTaxType.Code;
                                    else
                                        taxType = glaccount1.DefaultCreditNoteTaxType.Code;
                                }
                            }
                            else
                            {
                                taxType = "7"; // No Tax
                            }
                            taxrate = new TaxRate(taxType);
                        }
                        else
                        {
                            taxrate = new TaxRate(taxType);
                        }


                        // Inventory lines are attached to so.Detail only at the end of the row,
                        // after every field is set. A GL line is attached inside the else branch,
                        // right after its SDK item and tax mode are set, and filled in after that.
                        if (type == "0")
                        {
                            Log("Adding line with Item Code: " + productCode, Color.Gray);
                            line1.InventoryItem = new InventoryItem(productCode);
                            if (description2.Trim() == string.Empty) description2 = line1.InventoryItem.Description;
                        }
                        else
                        {
                            Log("Adding line with GL Account: " + productCode, Color.Gray);
                            // A GL line still needs an inventory item on the detail. The SDK
                            // service item created at the top of the method fills that place, and
                            // the GL account is set on the same line.
                            line1.InventoryItem = new InventoryItem("SDK");
                            try
                            {
                                line1.TaxMode = ((taxMode == "1") ? TaxMode.Inclusive : TaxMode.Exclusive);
                                so.Detail.Add(line1);
                            }
                            catch (Exception ex)
                            {
                                // A failure to add the line is shown in a message box, even though
                                // the rest of the import writes to the log. The GL line is then
                                // still filled in below but is never attached to the document, so
                                // the document counts as failed.
                                MessageBoxShow(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error, blnScheduledRun);
                                failures++;
                            }
                            // GLAccount is set after the line is already in Detail. An unknown
                            // code that makes GetByCode throw goes to the outer catch and fails
                            // the whole document.
                            line1.GLAccount = GLAccount.GetByCode(productCode);
                            if (description2.Trim() == string.Empty) description2 = line1.GLAccount.Description;
                        }
                        line1.Description = description2;

                        if (warehouseCode != string.Empty) line1.Warehouse = Warehouse.GetByCode(warehouseCode);
                        
                        try
                        {
                            // The header code is looked up first, and a non-blank line code
                            // replaces that result. Header P1 (ID 5) with a blank line code gives
                            // 5. A line code that is not found gives -1, so ProjectID is left
                            // unset and the header project is lost too. With both codes blank the
                            // value stays 0, which is not -1, so ProjectID is set to 0.
                            int lineProject = 0;
                            if (projectCode != "")
                            {
                                lineProject = Project.FindByCode(projectCode);
                            }

                            if (lineProjectCode != "")
                            {
                                lineProject = Project.FindByCode(lineProjectCode);
                            }

                            if (lineProject != -1)
                            {
                                line1.ProjectID = lineProject;
                            }
                        }
                        catch(Exception ex)
                        {
                            // Only this exact message text is tolerated. It covers companies that
                            // post projects per document, and every other exception is rethrown
                            // and fails the document.
                            if (ex.Message != "Cannot set project per line when company defaults are setup to post project per document")
                                throw;
                        }

                        if (type == "0")
                        {
                            // Serials are added only to inventory lines. The blank entries left by
                            // an empty column or a doubled ';' are skipped.
                            foreach (string serial in Serials) { if (serial.Trim() != string.Empty) line1.SerialNumbers.Add(serial); }
                        }

                        // Quantity is required. A blank or non-numeric value throws here and fails
                        // the whole document. Double.Parse uses the current culture.
                        line1.Quantity = Double.Parse(quantity);
                        // A document state other than "0" forces the quantity to process to the
                        // full quantity, even when the user declined to confirm maximums.
                        if (confirmMaximum || docState != "0")
                            line1.ToProcess = Double.Parse(quantity);
                        // The TaxRate built above is applied only when the resolved code is not
                        // empty.
                        if (taxType != string.Empty) line1.TaxType = taxrate;
                        // A blank unit cost falls back to the item's cost, replaced by the
                        // warehouse cost when the item is warehouse-tracked and a warehouse was
                        // given. GL lines use 0. The cost is turned into text here and parsed back
                        // in the switch below.
                        if (unitcost.Trim() == string.Empty)
                        {
                            if (type == "0")
                            {
                                unitcost = line1.InventoryItem.UnitCost.ToString();
                                if (line1.InventoryItem.IsWarehouseTracked && line1.Warehouse != null)
                                {
                                    WarehouseContext whcontext = new WarehouseContext(line1.InventoryItem, line1.Warehouse);
                                    unitcost = whcontext.UnitCost.ToString();
                                }
                            }
                            else
                            {
                                unitcost = "0";
                            }
                        }

                        // A blank unit price falls back to the item's default selling price on
                        // inventory lines, and to 0 on GL lines.
                        if (unitprice.Trim() == "")
                        {
                            if (type == "0")
                                unitprice = line1.InventoryItem.DefaultSellingPrice.ToString();
                            else
                                unitprice = "0";
                        }

                        // A blank discount becomes "0", so the next line always parses. For
                        // example, "12.5" gives 12.5 percent.
                        if (discountPercentage.Trim() == "") discountPercentage = "0";
                        line1.DiscountPercent = (discountPercentage.Trim() == "" ? 0.0 : double.Parse(discountPercentage));
                        line1.TaxMode = ((taxMode == "1") ? TaxMode.Inclusive : TaxMode.Exclusive);

                        // Sales orders (type 4) keep a unit cost of 0 whatever the file says.
                        // Invoices, credit notes and every other type, quotes included, get the
                        // parsed cost. All types get the parsed price.
                        switch (doctype)
                        {
                            case "0": line1.UnitSellingPrice = Double.Parse(unitprice); line1.UnitCostPrice = Double.Parse(unitcost); break;
                            case "1": line1.UnitSellingPrice = Double.Parse(unitprice); line1.UnitCostPrice = Double.Parse(unitcost); break;
                            case "4": line1.UnitSellingPrice = Double.Parse(unitprice); line1.UnitCostPrice = 0; break;
                            default: line1.UnitSellingPrice = Double.Parse(unitprice); line1.UnitCostPrice = Double.Parse(unitcost); break;
                        }

                        // Job and lot are matched by code or by description through filter strings
                        // with their quotes doubled. Each is applied only when a positive key
                        // comes back, so an unmatched value leaves it unset.
                        int iJOBKey = JobCard.Find("cJobCode = '" + jobCode.Replace("'", "''") + "'");
                        if (iJOBKey > 0) line1.JobID = iJOBKey;
                        line1.Note = notes;
                        int iLotKey = Lot.Find("cLotDescription = '" + lotno.Replace("'", "''") + "'");
                        if (iLotKey > 0) line1.Lot = new Lot(iLotKey);

                        if (lineUserFields.Trim() != string.Empty)
                        {
                            // Line user fields use the same name=value;name=value format and split
                            // rules as the header. They go straight into the line's UserFields
                            // whatever the version.
                            foreach (var item in LineUF) { string fn = item.Split('=')[0]; string fv = item.Split('=')[1]; line1.UserFields[fn] = fv; }
                        }

                        // The line rep column wins over the header rep. With both blank, no
                        // representative is set on the line.
                        if (lineRepCode != "" || repCode != "")
                            line1.Representative = lineRepCode != "" ? new SalesRepresentative(lineRepCode) : new SalesRepresentative(repCode);

                        if (type == "0") so.Detail.Add(line1);
                    }
                    // The second Save writes the detail lines added above onto the header record
                    // created by the first Save.
                    so.Save();

                    // With auto-numbering off, the saved record gets the file's document number
                    // written straight into InvNum, whatever generateDocNumber was set to.
                    if (!Defaults.Inventory.AutoNumbering.IsEnabled)
                    {
                        string strSQLInvNumber = $"UPDATE InvNum SET InvNumber = '{invoiceNumber.Replace("'", "''")}' WHERE AutoIndex = {so.LongID} ";
                        DatabaseContext.ExecuteCommandNonQuery(strSQLInvNumber);
                    }

                    Log("Document Saved...", Color.Green);

                    // Quotes (type 6) are never processed. With processing off they also get no
                    // DocType update, because the switch in the else branch has no case for them.
                    if (process && doctype != "6")
                    {
                        Log("Processing Document...", Color.Gray);
                        bool blnOnHold = so.Customer.IsOnHold; // put back by the catches below when processing fails
                        switch (doctype)
                        {
                            case "0":
                                // A customer on hold cannot be processed. The hold is lifted, the
                                // document is processed, and the hold is put back. If Process
                                // throws, the catch puts the hold back and counts the failure.
                                so.Save();
                                try
                                {
                                    if (so.Customer.IsOnHold)
                                    {
                                        so.Customer.IsOnHold = false;
                                        so.Customer.Save();

                                        // An InvNumber taken from the file (generate flag "0") is
                                        // passed to Process. When it is empty, Process is called
                                        // with no number.
                                        string invNumber = so.RawFieldData["InvNumber"].ToString();
                                        if (invNumber == string.Empty)
                                            so.Process();
                                        else
                                            so.Process(invNumber);

                                        // The hold is put back only after Process returns. If
                                        // Process throws, the catch puts it back from blnOnHold
                                        // instead.
                                        so.Customer.IsOnHold = true;
                                        so.Customer.Save();
                                    }
                                    else
                                    {
                                        string invNumber = so.RawFieldData["InvNumber"].ToString();
                                        if (invNumber == string.Empty)
                                            so.Process();
                                        else
                                            so.Process(invNumber);

                                    }
                                    // Logs the InvNumber the order holds after processing.
                                    Log(so.RawFieldData["InvNumber"].ToString(), Color.Black);
                                }
                                catch (Exception ex)
                                {
                                    Log(ex.Message, Color.Red);
                                    failures++; // counted as a failure, so the run is rolled back rather than committed unprocessed
                                    if (blnOnHold) { so.Customer.IsOnHold = true; so.Customer.Save(); }
                                }

                                // After processing, the rows are retagged as an invoice ('Inv') in
                                // InvNum, PostST, PostAR and PostGL. The PostGL update matches on
                                // the order-style 'OInv' ID and the document's InvNumber. These
                                // updates run even if processing failed; the counted failure then
                                // rolls them back with the run.
                                string strSQl = "update InvNum set DocType = 0 where AutoIndex = " + so.LongID.ToString();
                                DatabaseContext.ExecuteCommandScalar(strSQl);
                                strSQl = "update PostST set [Id] = 'Inv' WHERE InvNumKey = " + so.LongID.ToString();
                                DatabaseContext.ExecuteCommandScalar(strSQl);
                                strSQl = "update PostGL set [Id] = 'Inv' WHERE [Id] = 'OInv' AND Reference = '" + so.RawFieldData["InvNumber"]?.ToString().Replace("'", "''") + "' ";
                                DatabaseContext.ExecuteCommandScalar(strSQl);
                                strSQl = "update PostAR set [Id] = 'Inv' WHERE InvNumKey = " + so.LongID.ToString();
                                DatabaseContext.ExecuteCommandScalar(strSQl);
                                break;
                            case "1":
                                try
                                {
                                    // The saved record is reopened by LongID as a CreditNote and
                                    // saved again, so processing runs on the credit-note object
                                    // and not on the SalesOrder.
                                    CreditNote creditNote = new CreditNote(so.LongID);
                                    creditNote.Save();
                                    // The number given to Process is read from the SalesOrder
                                    // object, not from the reopened credit note.
                                    string invNumber = so.RawFieldData["InvNumber"].ToString();
                                    if (creditNote.Customer.IsOnHold)
                                    {
                                        creditNote.Customer.IsOnHold = false;
                                        creditNote.Customer.Save();
                                        Log("Customer [" + creditNote.Customer.Code + "] taken off-hold.", Color.Black);

                                        if (invNumber == string.Empty) creditNote.Process();
                                        else
                                            creditNote.Process(invNumber);

                                        creditNote.Customer.IsOnHold = true;
                                        creditNote.Customer.Save();
                                        Log("Customer [" + creditNote.Customer.Code + "] put back onhold.", Color.Black);
                                    }
                                    else
                                    {
                                        if (invNumber == string.Empty) creditNote.Process();
                                        else
                                            creditNote.Process(invNumber);
                                    }

                                    //Update delivery note number value
                                    string strSQlReference = $"UPDATE InvNum SET DeliveryNote = '{strDeliveryNoteNumber.Replace("'", "''")}' WHERE AutoIndex = {creditNote.LongID} ";
                                    // Both statements are sent in one call. InvNum.DeliveryNote
                                    // and PostAR.cReference2 both receive the cReference2 value
                                    // from the document's first row.
                                    strSQlReference += $"UPDATE PostAR SET cReference2 = '{strDeliveryNoteNumber.Replace("'", "''")}' WHERE InvNumKey = {creditNote.LongID} ";
                                    DatabaseContext.ExecuteCommandScalar(strSQlReference);
                                }
                                catch (Exception ex)
                                {
                                    Log(ex.Message, Color.Red);
                                    failures++; // counted as a failure, so the run is rolled back rather than committed unprocessed
                                    if (blnOnHold) { so.Customer.IsOnHold = true; so.Customer.Save(); }
                                }

                                break;
                            case "4":
                                try
                                {
                                    // Sales orders are processed through the same SalesOrder
                                    // object. Unlike invoices, no InvNum or posting rows are
                                    // retagged afterwards.
                                    string invNumber = so.RawFieldData["InvNumber"].ToString();
                                    if (so.Customer.IsOnHold)
                                    {
                                        so.Customer.IsOnHold = false;
                                        so.Customer.Save();

                                        if (invNumber == string.Empty)
                                            so.Process();
                                        else
                                            so.Process(invNumber);

                                        so.Customer.IsOnHold = true;
                                        so.Customer.Save();
                                    }
                                    else
                                    {
                                        if (invNumber == string.Empty)
                                            so.Process();
                                        else
                                            so.Process(invNumber);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log(ex.Message, Color.Red);
                                    failures++; // counted as a failure, so the run is rolled back rather than committed unprocessed
                                    if (blnOnHold) { so.Customer.IsOnHold = true; so.Customer.Save(); }
                                }

                                break;
                        }

                        // After any processing attempt, including a failed one, the number stored
                        // in InvNum is read back and logged.
                        if (so != null && so.LongID > 0)
                        {
                            string selectSQL = "SELECT InvNumber FROM InvNum WHERE AutoIndex = " + so.LongID.ToString();
                            string InvNumber = DatabaseContext.ExecuteCommandScalar(selectSQL).ToString();
                            Log("Document Processed with invoice number: " + InvNumber, Color.Green);
                        }
                    }
                    else
                    {
                        // Without processing, type 0 is written as DocType 0 directly into InvNum,
                        // because it was never set in RawFieldData. Type 1 is written as 1 again,
                        // and type 4 keeps the type it was saved with.
                        switch (doctype)
                        {
                            case "0": Log("Updating document type to invoice", Color.Gray); DatabaseContext.ExecuteCommandScalar("update InvNum set DocType = 0 where AutoIndex = " + so.LongID.ToString()); break;
                            case "1": Log("Updating document type to credit note", Color.Gray); DatabaseContext.ExecuteCommandScalar("update InvNum set DocType = 1 where AutoIndex = " + so.LongID.ToString()); break;
                            case "4": Log("Updating document type to sales order (not needed)", Color.Gray); break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any error not handled inside the document, such as a bad date, an absent
                    // column, an unknown account or a failed Save, is logged here and counted, and
                    // the loop moves on.
                    Log(ex.Message, Color.Red);
                    failures++;
                }

                // An empty white log line separates one document from the next.
                Log("", Color.White);
                i++;
            }


            // The supplier loop runs even when the customer loop ended early through the branch
            // break. It shares the same failure count and progress bar.
            Log($"Importing {linesSupplier.Count} Supplier Documents...", Color.Blue);
            // j is advanced after the try/catch, as in the customer loop, so a failing supplier
            // document does not stop the rest.
            int j = 0;
            while (j < linesSupplier.Count)
            {
                try
                {
                    int line = 0;
                    txtLeftOF.Text = (j + 1).ToString();
                    txtLineLeftOF.Text = line.ToString();
                    Application.DoEvents();

                    Log("Starting to import document: " + linesSupplier[j], Color.Blue);
                    // Uses the same key match as the customer loop, and its first returned row
                    // supplies the header.
                    DataRow[] currentRows = dtMain.Select("[3] + '||' + [4] = '" + linesSupplier[j] + "'");

                    string branch = currentRows[0]["Branch"].ToString();
                    if (toolStripBranch.Visible)
                    {
                        // Branch handling matches the customer loop. Here the break leaves only
                        // the supplier loop, and the raised failure count still makes the
                        // end-of-run check throw.
                        int branchID = Pastel.Evolution.Branch.FindByCode(branch);
                        if (branchID == -1)
                        {
                            MessageBoxShow("Unable to find branch with code: " + branch + "\r\nImport Aborted.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error, blnScheduledRun);
                            failures++; break; // counted as a failure, so the run is rolled back rather than committed half done
                        }
                        string strSQLBranch = "SELECT cValue FROM _etblSystem WHERE cIdentity = 'CompanyBranchID' ";
                        string currentBranch = DatabaseContext.ExecuteCommandScalar(strSQLBranch).ToString();
                        if (currentBranch == "0")
                        {
                            if (!blnChangingBranchContextShown)
                            {
                                Log("Changing Branch Context To ID = " + branchID.ToString(), Color.Gray);
                                blnChangingBranchContextShown = true;
                            }
                            DatabaseContext.SetBranchContext(branchID);
                        }
                    }

                    // Header values use the same column positions as customer documents. In
                    // addition, the supplier invoice number is read from the named column
                    // "Supplier Invoice No".
                    string doctype = currentRows[0][0].ToString();
                    string docState = currentRows[0][1].ToString();
                    string invoiceNumber = currentRows[0][3].ToString();
                    string generateDocNumber = currentRows[0][2].ToString();
                    string account = currentRows[0][4].ToString();
                    string description = currentRows[0][6].ToString();
                    string date = currentRows[0][7].ToString();
                    string taxMode = currentRows[0][8].ToString();
                    string address1 = currentRows[0][9].ToString();
                    string address2 = currentRows[0][10].ToString();
                    string address3 = currentRows[0][11].ToString();
                    string address4 = currentRows[0][12].ToString();
                    string address5 = currentRows[0][13].ToString();
                    string address6 = currentRows[0][14].ToString();
                    string paddress1 = currentRows[0][15].ToString();
                    string paddress2 = currentRows[0][16].ToString();
                    string paddress3 = currentRows[0][17].ToString();
                    string paddress4 = currentRows[0][18].ToString();
                    string paddress5 = currentRows[0][19].ToString();
                    string paddress6 = currentRows[0][20].ToString();
                    string repCode = currentRows[0][21].ToString();
                    string projectCode = currentRows[0][22].ToString();
                    string orderNo = currentRows[0][23].ToString();
                    string externalOrderNo = currentRows[0][24].ToString();
                    string taxNumber = currentRows[0][28].ToString();
                    string strExchangeRate = (currentRows[0]["45"].ToString().Trim() == "" ? "1" : currentRows[0]["45"].ToString().Trim());
                    string orderStatus = currentRows[0]["51"].ToString();
                    string userFields = currentRows[0][39].ToString();
                    string[] UF = userFields.Split(';');
                    string supplierInvoiceNumber = currentRows[0]["Supplier Invoice No"].ToString();

                    // A blank description is replaced by a name for type 2, 3 or 5.
                    if (description.Trim() == string.Empty)
                    {
                        switch (doctype)
                        {
                            case "2": description = "Goods Received Voucher"; break;
                            case "3": description = "Return To Supplier"; break;
                            case "5": description = "Purchase Order"; break;
                            default: description = "Unknown"; break;
                        }
                    }

                    Log("Creating Supplier Document Header...", Color.Gray);
                    if (orderNo.Trim() == "")
                        Log("Document: [" + invoiceNumber + "] Account: [" + account + "]", Color.Gray);
                    else
                        Log("Document: [" + invoiceNumber + "] Account: [" + account + "] Order Num: [" + orderNo + "]", Color.Gray);

                    // A single PurchaseOrder object carries GRVs, returns and purchase orders.
                    // RawFieldData["DocType"] and, for returns, reopening the record as
                    // ReturnToSupplier select the type.
                    PurchaseOrder po = new PurchaseOrder();
                    po.Supplier = Supplier.GetByCode(account);
                    if (orderStatus.Trim() != string.Empty) po.OrderStatusID = OrderStatus.Find("StatusDescrip = '" + orderStatus.Replace("'", "''") + "'");
                    
                    // The rate is applied only for a foreign-currency supplier. strExchangeRate
                    // was already set to "1" when the column was blank, and it is parsed with the
                    // current culture.
                    if (po.Supplier.IsForeignCurrencyAccount) 
                    {
                        if (strExchangeRate == "")
                            strExchangeRate = "1";
                        po.ExchangeRate = Double.Parse(strExchangeRate); 
                    }
                    if (address1.Trim() == string.Empty && address2.Trim() == string.Empty &&
                       address3.Trim() == string.Empty && address4.Trim() == string.Empty &&
                       address5.Trim() == string.Empty)
                    {
                        address1 = po.Supplier.PhysicalAddress.Line1;
                        address2 = po.Supplier.PhysicalAddress.Line2;
                        address3 = po.Supplier.PhysicalAddress.Line3;
                        address4 = po.Supplier.PhysicalAddress.Line4;
                        address5 = po.Supplier.PhysicalAddress.Line5;
                    }
                    po.RawFieldData["Address1"] = address1;
                    po.RawFieldData["Address2"] = address2;
                    po.RawFieldData["Address3"] = address3;
                    po.RawFieldData["Address4"] = address4;
                    po.RawFieldData["Address5"] = address5;
                    po.RawFieldData["Address6"] = address6;

                    if (paddress1.Trim() == string.Empty && paddress2.Trim() == string.Empty &&
                        paddress3.Trim() == string.Empty && paddress4.Trim() == string.Empty &&
                        paddress5.Trim() == string.Empty)
                    {
                        paddress1 = po.Supplier.PostalAddress.Line1;
                        paddress2 = po.Supplier.PostalAddress.Line2;
                        paddress3 = po.Supplier.PostalAddress.Line3;
                        paddress4 = po.Supplier.PostalAddress.Line4;
                        paddress5 = po.Supplier.PostalAddress.Line5;
                    }
                    po.RawFieldData["PAddress1"] = paddress1;
                    po.RawFieldData["PAddress2"] = paddress2;
                    po.RawFieldData["PAddress3"] = paddress3;
                    po.RawFieldData["PAddress4"] = paddress4;
                    po.RawFieldData["PAddress5"] = paddress5;
                    po.RawFieldData["PAddress6"] = paddress6;

                    // Generate flag "0" stores the file's number as InvNumber, which later decides
                    // which Process overload is called.
                    if (generateDocNumber == "0")
                    {
                        po.OrderNo = orderNo;
                        po.RawFieldData["InvNumber"] = invoiceNumber;
                    }
                    else
                    {
                        po.OrderNo = orderNo;
                    }
                    // Type 2 leaves DocType at the value a new PurchaseOrder starts with. Types 3
                    // and 5 write their own number.
                    if (int.Parse(doctype) != 2) po.RawFieldData["DocType"] = int.Parse(doctype);
                    po.Description = description;

                    po.InvoiceDate = DateTime.ParseExact(date, DateFormat, CultureInfo.InvariantCulture);
                    po.OrderDate = DateTime.ParseExact(date, DateFormat, CultureInfo.InvariantCulture);
                    po.DeliveryDate = DateTime.ParseExact(date, DateFormat, CultureInfo.InvariantCulture);
                    po.DueDate = DateTime.ParseExact(date, DateFormat, CultureInfo.InvariantCulture);
                    po.SupplierInvoiceNo = supplierInvoiceNumber;
                    po.TaxMode = ((taxMode == "1") ? TaxMode.Inclusive : TaxMode.Exclusive);
                    // No representative is set on a supplier header. repCode is used only as the
                    // fallback for line representatives.
                    if (Project.FindByCode(projectCode) != -1) po.ProjectID = Project.FindByCode(projectCode);
                    po.ExternalOrderNo = externalOrderNo;
                    po.TaxNumber = taxNumber;
                    // User fields follow the same version split as customers: raw fields before
                    // Save below version 9, and link rows written after Save from version 9.
                    if (EvolutionVersion < 9 && userFields.Trim() != string.Empty)
                    {
                        for (int i1 = 0; i1 < UF.Length; i1++)
                        {
                            string fieldname = UF[i1].Split('=')[0];
                            string fieldValue = UF[i1].Split('=')[1];
                            po.RawFieldData[fieldname] = fieldValue;
                        }
                    }
                    // This Save creates the header and gives po the LongID used by the user-field
                    // SQL. The lines are written by the Save after the row loop.
                    po.Save();
                    if (EvolutionVersion >= 9 && userFields.Trim() != string.Empty)
                    {
                        for (int i1 = 0; i1 < UF.Length; i1++)
                        {
                            string fieldname = UF[i1].Split('=')[0];
                            string fieldValue = UF[i1].Split('=')[1].Replace("'", "''");
                            string Sql = "SELECT idUserDict FROM _rtblUserDict WHERE cTableName = 'InvNum' AND cFieldName = '" + fieldname.Replace("'", "''") + "' ";
                            string UserDictID = DatabaseContext.ExecuteCommandScalar(Sql).ToString();
                            long InvNumID = po.LongID;
                            Sql = $@"IF NOT EXISTS (SELECT 1 FROM _etblUserHistLink WHERE TableID = {InvNumID} AND UserDictID = {UserDictID}) 
                                                     BEGIN
                                                        INSERT INTO _etblUserHistLink (UserDictID, TableID, UserValue, LastModifiedDate) 
                                                        VALUES  ({UserDictID}, {InvNumID}, '{fieldValue}', GETDATE())
                                                     END
                                                     ELSE
                                                     BEGIN
                                                        UPDATE _etblUserHistLink
                                                        SET UserValue = '{fieldValue}',
                                                            LastModifiedDate = GETDATE()
                                                        WHERE TableID = {InvNumID} 
                                                          AND UserDictID = {UserDictID}
                                                     END ";
                            DatabaseContext.ExecuteCommandScalar(Sql);
                        }
                    }

                    foreach (DataRow row in currentRows)
                    {
                        txtLineRightOF.Text = currentRows.Length.ToString();
                        line = line + 1;
                        txtLineLeftOF.Text = line.ToString();
                        progressBar1.Value = (progressBar1.Value + 1);

                        Application.DoEvents();

                        string warehouseCode = row[29].ToString();
                        string productCode = row[30].ToString();
                        string description2 = row[31].ToString();
                        string quantity = row[32].ToString();
                        // No unit price column is read for supplier lines. Both prices on the line
                        // come from the unit cost.
                        string discountPercentage = row[34].ToString();
                        string tax = row[35].ToString();
                        string jobCode = row[36].ToString();
                        string notes = row[37].ToString();
                        string unitcost = row[38].ToString();
                        string type = row[40].ToString(); if (type == string.Empty) type = "0";
                        string lotno = row[41].ToString();
                        string serialnumbers = row[42].ToString();
                        string[] Serials = serialnumbers.Split(';');
                        string lineUserFields = row[43].ToString();
                        string[] LineUF = lineUserFields.Split(';');
                        string lineRepCode = row["Line Rep Code"].ToString();
                        string lineProjectCode = row["Line Project Code"].ToString();

                        OrderDetail line1 = new OrderDetail();
                      
                        //Preparing taxtype to use in detail lines

                        string taxType = tax;
                        TaxRate taxrate;
                        // A tax code that TaxRate.FindByCode finds is used as it stands. Otherwise
                        // a tax-charging supplier takes the item's or GL account's GRV default for
                        // types 2 and 5, and its return-to-supplier default for type 3. If that
                        // default is null, an exception naming the code fails the document. A
                        // supplier that does not charge tax gets code "7".
                        int iTaxtype = TaxRate.FindByCode(taxType);
                        if (iTaxtype == -1)
                        {
                            Supplier supplier = new Supplier(po.AccountID);
                            if (supplier.ChargeTax)
                            {
                                if (type == "0")
                                {
                                    InventoryItem inventoryitem1 = InventoryItem.GetByCode(productCode);
                                    if (doctype == "2" || doctype == "5")
                                    {
                                        if (inventoryitem1.DefaultGoodsReceivedTaxType != null)
                                            taxType = inventoryitem1.DefaultGoodsReceivedTaxType.Code;
                                        else
                                            throw new Exception("Please supply a valid GRV tax type for the item: [" + inventoryitem1.Code + "]");
                                    }
                                    else
                                    {
                                        if (inventoryitem1.DefaultReturnToSupplierTaxType != null)
                                            taxType = inventoryitem1.DefaultReturnToSupplierTaxType.Code;
                                        else
                                            throw new Exception("Please supply a valid RTS tax type for the item: [" + inventoryitem1.Code + "]");
                                    }
                                }
                                else
                                {
                                    GLAccount glaccount1 = GLAccount.GetByCode(productCode);
                                    if (doctype == "2" || doctype == "5")
                                    {
                                        if (glaccount1.DefaultGoodsReceivedTaxType != null)
                                            taxType = glaccount1.DefaultGoodsReceivedTaxType.Code;
                                        else
                                            throw new Exception("Please supply a valid GRV tax type for the GL account: [" + glaccount1.Code + "]");
                                    }
                                    else
                                    {
                                        if (glaccount1.DefaultReturnToSupplierTaxType != null)
                                            taxType = glaccount1.DefaultReturnToSupplierTaxType.Code;
                                        else
                                            throw new Exception("Please supply a valid RTS tax type for the GL account: [" + glaccount1.Code + "]");
                                    }
                                }
                            }
                            else
                            {
                                taxType = "7"; // No Tax
                            }
                            taxrate = new TaxRate(taxType);
                        }
                        else
                        {
                            taxrate = new TaxRate(taxType);
                        }


                        // Uses the same project rule as customer lines. A non-blank line code
                        // replaces the header result, -1 leaves ProjectID unset, and 0 is set when
                        // both codes are blank.
                        try
                        {
                            int lineProject = 0;
                            if (projectCode != "")
                            {
                                lineProject = Project.FindByCode(projectCode);
                            }

                            if (lineProjectCode != "")
                            {
                                lineProject = Project.FindByCode(lineProjectCode);
                            }

                            if (lineProject != -1)
                            {
                                line1.ProjectID = lineProject;
                            }
                        }
                        catch (Exception ex)
                        {
                            if (ex.Message != "Cannot set project per line when company defaults are setup to post project per document")
                                throw;
                        }

                        line1.TaxMode = ((taxMode == "1") ? TaxMode.Inclusive : TaxMode.Exclusive);
                        // Every supplier line, inventory or GL, is attached to po.Detail here,
                        // before its item or account is set, and is then filled in.
                        po.Detail.Add(line1);

                        if (type == "0")
                        {
                            Log("Adding line with Item Code: " + productCode, Color.Gray);
                            line1.InventoryItem = InventoryItem.GetByCode(productCode);
                            if (description2.Trim() == string.Empty) description2 = line1.InventoryItem.Description;
                        }
                        else
                        {
                            Log("Adding line with GL Account: " + productCode, Color.Gray);
                            // For GL lines the account is set as OverrideStockAccount, which also
                            // supplies the fallback description. It is then set as GLAccount on
                            // the SDK item. Any error from that assignment is swallowed, which
                            // leaves the line with only the override account.
                            line1.OverrideStockAccount = GLAccount.GetByCode(productCode);
                            if (description2.Trim() == string.Empty) description2 = line1.OverrideStockAccount.Description;
                            //need to set the invenotry item first annot set gl on stock item lines
                            line1.InventoryItem = new InventoryItem("SDK");
                            try
                            {
                                line1.GLAccount = GLAccount.GetByCode(productCode);
                            }
                            catch { }
                        }
                        line1.Description = description2;
                        if (warehouseCode != string.Empty) line1.Warehouse = Warehouse.GetByCode(warehouseCode);

                        if (type == "0")
                        {
                            foreach (string serial in Serials) { if (serial.Trim() != string.Empty) line1.SerialNumbers.Add(serial); }
                        }

                        line1.Quantity = Double.Parse(quantity);
                        // Only confirmMaximum sets the quantity to process. Unlike customer
                        // documents, the state in column 1 has no effect here.
                        if (confirmMaximum)
                            line1.ToProcess = Double.Parse(quantity);
                        if (taxType != string.Empty) line1.TaxType = taxrate;
                        line1.DiscountPercent = (discountPercentage.Trim() == "" ? 0 : double.Parse(discountPercentage));

                        int iJOBKey = JobCard.Find("cJobCode = '" + jobCode.Replace("'", "''") + "'");
                        if (iJOBKey > 0) line1.JobID = iJOBKey;
                        line1.Note = notes;

                        // A blank unit cost falls back to the line item's cost, or to the
                        // warehouse cost when the item is tracked and a warehouse is set. GL lines
                        // carry the SDK item, so they take the SDK item's cost.
                        if (unitcost.Trim() == string.Empty)
                        {
                            unitcost = line1.InventoryItem.UnitCost.ToString();
                            if (line1.InventoryItem.IsWarehouseTracked && line1.Warehouse != null)
                            {
                                WarehouseContext whcontext = new WarehouseContext(line1.InventoryItem, line1.Warehouse);
                                unitcost = whcontext.UnitCost.ToString();
                            }
                        }

                        // The selling price is set equal to the cost, so a cost of 12.50 gives
                        // 12.50 for both prices.
                        line1.UnitCostPrice = Double.Parse(unitcost);
                        line1.UnitSellingPrice = Double.Parse(unitcost);
                        int iLotKey = Lot.Find("cLotDescription = '" + lotno.Replace("'", "''") + "'");
                        if (iLotKey > 0) line1.Lot = new Lot(iLotKey);
                        if (lineUserFields.Trim() != string.Empty)
                        {

                            foreach (var item in LineUF) 
                            { 
                                string fn = item.Split('=')[0]; 
                                string fv = item.Split('=')[1]; 
                                line1.UserFields[fn] = fv; 
                            }
                        }
                            if (lineRepCode != "" || repCode != "")
                            line1.Representative = lineRepCode != "" ? new SalesRepresentative(lineRepCode) : new SalesRepresentative(repCode);
                    }

                    // A single Save after the loop writes all supplier detail lines onto the
                    // header.
                    po.Save();
                 
                    // Processing depends on the process flag. Types 2 and 5 also need the "Process
                    // Supplier Documents" setting under "Open File" in config. Without that
                    // setting they stay saved but unprocessed, with no log line and no failure.
                    // Type 3 does not check the setting.
                    if (process)
                    {
                        switch (doctype)
                        {
                            case "2":
                                if (!config.ReadValue<bool>("Open File", "Process Supplier Documents"))
                                {
                                    break;  
                                }
                                Log("We will be processing this GRV because you selected to process supplier documents...", Color.Gray);
                                try
                                {
                                    string invNumber = po.RawFieldData["InvNumber"].ToString();
                                    if (invNumber == string.Empty)
                                        po.Process();
                                    else
                                        po.Process(invNumber);

                                    // After a successful Process the GRV is retagged: DocType 2 in
                                    // InvNum, 'Grv' in PostST and PostAP by document key, and
                                    // PostGL rows moved from 'OGrv' to 'Grv' by matching
                                    // InvNumber. These updates are inside the try, so they run
                                    // only when Process succeeds.
                                    string strSQl = "update InvNum set DocType = 2 where AutoIndex = " + po.LongID.ToString();
                                    DatabaseContext.ExecuteCommandScalar(strSQl);
                                    strSQl = "update PostST set [Id] = 'Grv' WHERE InvNumKey = " + po.LongID.ToString();
                                    DatabaseContext.ExecuteCommandScalar(strSQl);
                                    strSQl = "update PostGL set [Id] = 'Grv' WHERE [Id] = 'OGrv' AND Reference = '" + po.RawFieldData["InvNumber"]?.ToString().Replace("'", "''") + "' ";
                                    DatabaseContext.ExecuteCommandScalar(strSQl);
                                    strSQl = "update PostAP set [Id] = 'Grv' WHERE InvNumKey = " + po.LongID.ToString();
                                    DatabaseContext.ExecuteCommandScalar(strSQl);
                                    Log("GRV Processed Successfully", Color.Green);
                                }
                                catch (Exception ex)
                                {
                                    Log(ex.Message, Color.Red);
                                    failures++; // counted as a failure, so the run is rolled back rather than committed unprocessed
                                }

                                break;
                            case "3":
                            
                                // The return is reopened by LongID as a ReturnToSupplier and saved
                                // before processing. This load and Save sit outside the inner try,
                                // so an error there reaches the outer catch and is counted there.
                                ReturnToSupplier returnToSupplier = new ReturnToSupplier(po.LongID);
                                returnToSupplier.Save();
                                try {
                                    string invNumber = returnToSupplier.RawFieldData["InvNumber"].ToString();
                                    if (invNumber == string.Empty)
                                        returnToSupplier.Process();
                                    else
                                        returnToSupplier.Process(invNumber);
                                }
                                catch (Exception ex)
                                {
                                    Log(ex.Message, Color.Red);
                                    failures++; // counted as a failure, so the run is rolled back rather than committed unprocessed
                                }

                                break;
                            case "5":
                                if (!config.ReadValue<bool>("Open File", "Process Supplier Documents"))
                                {
                                    break;
                                }
                                    Log("We will be processing this PO because you selected to process supplier documents...", Color.Gray);

                                try
                                {
                                    // Purchase orders are processed in place with the file number
                                    // when one was stored. No posting rows are retagged for them.
                                    string invNumber = po.RawFieldData["InvNumber"].ToString();
                                    if (invNumber == string.Empty)
                                        po.Process();
                                    else
                                        po.Process(invNumber);

                                    Log("PO Processed Successfully", Color.Green);
                                }
                                catch (Exception ex)
                                {
                                    Log(ex.Message, Color.Red);
                                    failures++; // counted as a failure, so the run is rolled back rather than committed unprocessed
                                }

                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log(ex.Message, Color.Red);
                    failures++;
                }

                Log("", Color.White);
                j++;
            }

            // cmdImport is disabled before the failure check, so it ends disabled both on success
            // and when the method throws.
            cmdImport.Enabled = false;

            // The count is every increment from both loops, and one document can add more than
            // one. For example, a GL line that fails to attach and a later processing error on the
            // same document give [2].
            if (failures > 0)
                throw new Exception($"[{failures}] errors occured ALL transactions will be rolled back");

            // The completion box and the closing log lines are reached only when no failure was
            // counted. Scheduled runs skip the box.
            if (!blnScheduledRun) MessageBox.Show("Document Import Complete", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);

            Log("Document Import Completed.", Color.Black);
            txtProgress.Text = "Import complete.";
        }
    }
}
