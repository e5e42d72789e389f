/*
 * Validates the cells of an imported document grid (gridView1) and reports each failure through
 * ErrorFunction with the cell's RowCellStyleEventArgs. Each Check method reads the display text of
 * other cells in the same row by column field name. It then checks the value against lookup
 * classes such as SalesRepresentative, Project and InventoryItem, against cached tables
 * (dtStockInfo, dtWhseInfo, dtWhseStkInfo), or against _rtblUserDict through SQL. RunChecks visits
 * every column and row and hands a synthetic event per cell to CheckCells. The checks share the
 * Loaded flag, usedSerialNumbersInThisImportDocument, ChecksDone and InvalidDocumentNumbers.
 * CheckWarehouse returns a nullable warehouse link of the type CheckItemBelongsToWarehouse takes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Data;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Filtering;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid.ViewInfo;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Card.ViewInfo;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using System.IO;
using Pastel.Evolution;
using RenmeRix;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Document_Import
{
    /// <summary>
    /// Main form.
    /// </summary>
    public partial class frmMain : DevExpress.XtraEditors.XtraForm
    {
        #region Checking Methods
        /// <summary>
        /// Checks the sales rep.
        /// </summary>
        /// <param name="e">The <see cref="RowCellStyleEventArgs"/> instance containing the event data.</param>
        /// <param name="columnName">Name of the column.</param>
        private void CheckSalesRep(RowCellStyleEventArgs e, string columnName)
        {
            // The rep code is read from the column named by the caller, so the same check serves
            // both the header rep column and the "Line Rep Code" column.
            string repCode = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns[columnName]);
            // A blank or whitespace-only code is allowed and skips both checks below.
            if (repCode.Trim() == "") return;

            // The two checks are independent, so an unknown code in the line column can report
            // both messages for one cell.
            if (SalesRepresentative.FindByCode(repCode) == -1)
            {
                ErrorFunction("Invalid Sales Rep Code; ", e);
            }

            // Even a valid code in "Line Rep Code" is rejected when PostRepsPerLine is false;
            // header rep columns are not subject to this flag.
            if (columnName == "Line Rep Code" && !PostRepsPerLine)
            {
                ErrorFunction("System is not cofigured to accept reps per line; ", e);
            }
        }

        /// <summary>
        /// Checks the project code.
        /// </summary>
        /// <param name="e">The <see cref="RowCellStyleEventArgs"/> instance containing the event data.</param>
        /// <param name="columnName">Name of the column.</param>
        private void CheckProjectCode(RowCellStyleEventArgs e, string columnName)
        {
            // Same pattern as CheckSalesRep: the column comes from the caller, and blank text
            // means no project was given.
            string projectCode = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns[columnName]);
            if (projectCode.Trim() == "") return;

            if (Project.FindByCode(projectCode) == -1)
            {
                ErrorFunction("Invalid Project Code; ", e);
            }

            // A line-level project code needs PostProjectsPerLine; this runs after the lookup, so
            // both messages can appear together.
            if(columnName == "Line Project Code" && !PostProjectsPerLine)
            {
                ErrorFunction("System is not cofigured to accept projects per line; ", e);
            }
        }

        /// <summary>
        /// Checks if value is a valid double.
        /// </summary>
        /// <param name="e">The <see cref="RowCellStyleEventArgs"/> instance containing the event data.</param>
        /// <param name="message">The message.</param>
        private void CheckDouble(RowCellStyleEventArgs e, string message, bool treatBlankAsZero = false)
        {
            try
            {
                // The cell is found through the event's own column field name, so this check
                // validates whichever column it is called for.
                string txt = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns[e.Column.FieldName]);
                if (treatBlankAsZero)
                {
                    // With treatBlankAsZero, an empty or whitespace cell is read as "0" and
                    // passes; without it, blank text makes double.Parse throw and is reported.
                    if (txt.Trim() == "") txt = "0";
                }
                // double.Parse uses the current culture, so the accepted decimal separator follows
                // the machine settings, e.g. "1,5" versus "1.5".
                double d = double.Parse(txt);
                // double.Parse can accept the culture's NaN symbol, so NaN is rejected explicitly;
                // the thrown exception reaches the same catch and message as a parse failure.
                if (double.IsNaN(d))
                {
                    throw new Exception("NaN not allowed");
                }
            }
            catch (Exception)
            {
                // Any parse failure or NaN ends here with the caller's message.
                ErrorFunction(message, e);
            }
        }

        /// <summary>
        /// Checks if value is a valid 0 or 1.
        /// </summary>
        /// <param name="e">The <see cref="RowCellStyleEventArgs"/> instance containing the event data.</param>
        /// <param name="message">The message.</param>
        private void CheckBool(RowCellStyleEventArgs e, string message)
        {
            string txt = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns[e.Column.FieldName]);
            // Only the exact texts "0" and "1" pass; "true", " 1" or "1.0" are reported.
            if (txt != "0" && txt != "1")
                ErrorFunction(message, e);
        }

        /// <summary>
        /// Checks the tax rate.
        /// </summary>
        /// <param name="e">The <see cref="RowCellStyleEventArgs"/> instance containing the event data.</param>
        private void CheckTaxRate(RowCellStyleEventArgs e)
        {
            // Column "35" is read as the tax code whichever column triggered the check.
            string taxCode = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["35"]);
            // Only an exactly empty text skips the lookup; whitespace is passed to
            // TaxRate.FindByCode.
            if (taxCode == string.Empty) return;
            if (TaxRate.FindByCode(taxCode) == -1)
            {
                ErrorFunction("Invalid Tax Rate Code; ", e);
            }
        }

        /// <summary>
        /// Checks the job code.
        /// </summary>
        /// <param name="e">The <see cref="RowCellStyleEventArgs"/> instance containing the event data.</param>
        private void CheckJobCode(RowCellStyleEventArgs e)
        {
            // Column "36" is read as the job code; like the tax check, only exactly empty text is
            // skipped.
            string jobCode = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["36"]);
            if (jobCode == string.Empty) return;
            if (JobCard.FindByCode(jobCode) == -1)
            {
                ErrorFunction("Invalid Job Code; ", e);
            }
        }
        /// <summary>
        /// Gets the date format.
        /// </summary>
        /// <value>The date format.</value>
        private string DateFormat
        {
            get
            {
                // The format is re-read from the "Open File" section of config on every access, so
                // a change in config applies to the next check.
                return config.ReadValue("Open File","Date Format");
            }
        }

        /// <summary>
        /// Checks the period.
        /// </summary>
        /// <param name="e">The <see cref="RowCellStyleEventArgs"/> instance containing the event data.</param>
        private void CheckPeriod(RowCellStyleEventArgs e)
        {
            // Column "7" holds the date text that selects the GL period.
            string period = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["7"]);
            try
            {
                // The text must match DateFormat exactly under the invariant culture, e.g. with
                // "yyyy/MM/dd" the text "2020-01-31" fails. Any exception from the parse or from
                // GetGLPeriod leads to the same message.
                Defaults.GetGLPeriod(DateTime.ParseExact(period, DateFormat, System.Globalization.CultureInfo.InvariantCulture), true);
            }
            catch
            {
                ErrorFunction("Invalid/Blocked Period; or your date format is not [" + DateFormat + "] ", e);
                return;
            }
        }

        /// <summary>
        /// Checks the inventory item.
        /// </summary>
        /// <param name="e">The <see cref="RowCellStyleEventArgs"/> instance containing the event data.</param>
        private void CheckInventoryItem(RowCellStyleEventArgs e)
        {
            // Column "30" is read as the item code.
            string itemCode = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["30"]);
            if (!InventoryItemExist(itemCode))
            {
                ErrorFunction("Invalid Item Code [" + itemCode +"]", e);
            }
            else
            {
                // Reaching this branch means InventoryItemExist accepted the code, and Rows[0]
                // relies on the filtered stock table holding a row for it.
                DataTable m = dtStockInfo.FilterByColumn("Code", itemCode);
                // ItemActive may come through as a number or a boolean, so both the "0" and
                // "False" texts count as inactive.
                if (m.Rows[0]["ItemActive"].ToString() == "0" || m.Rows[0]["ItemActive"].ToString()=="False")
                {
                    ErrorFunction("Item [" + itemCode + "] is inactive; ", e);
                }
            }
        }

        /// <summary>
        /// Checks the warehouse.
        /// </summary>
        /// <param name="e">The <see cref="RowCellStyleEventArgs"/> instance containing the event data.</param>
        /// <returns>Warehouse LinkID</returns>
        private int? CheckWarehouse(RowCellStyleEventArgs e)
        {
            // Column "0" is the document type and column "29" the warehouse code.
            string docType = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["0"]);
            string whse = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["29"]);
            // A blank warehouse returns null with no error; callers then get no warehouse link.
            if (whse.Trim() == "") return null;
            DataTable m = dtWhseInfo.FilterByColumn("Code", whse);
            if (m.Rows.Count == 0)
            {
                ErrorFunction("Invalid Warehouse Code; ", e);
                return null;
            }
            else
            {
                // The sell and buy permission flags are checked only when the code matches exactly
                // one row; with several rows, no flags are checked and the first row's link is
                // returned.
                if (m.Rows.Count == 1)
                {
                    // Types 0, 1 and 4 are sales documents (invoice, credit, sales order in
                    // UDFPrefix), and they need selling to be allowed from the warehouse. Only a
                    // flag text of "0" blocks it.
                    if ((docType=="0" || docType == "1" || docType == "4") && m.Rows[0]["bAllowToSellFrom"].ToString()=="0")
                    {
                        ErrorFunction("You are not permitted to sell from the warehouse [" + whse + "]", e);
                    }

                        // Types 2, 3 and 5 are purchase documents (goods received, returns,
                        // purchase order) and need buying into the warehouse to be allowed.
                        if ((docType == "2" || docType == "3" || docType == "5") && m.Rows[0]["bAllowToBuyInto"].ToString() == "0")
                    {
                        ErrorFunction("You are not permitted to buy into the warehouse [" + whse + "]", e);
                    }
                }
                // The link is returned even after a permission error, so the caller can still run
                // per-warehouse checks.
                return int.Parse(m.Rows[0]["WhseLink"].ToString());
            }
        }

        /// <summary>
        /// Checks the item belongs to warehouse.
        /// </summary>
        /// <param name="e">The <see cref="RowCellStyleEventArgs"/> instance containing the event data.</param>
        /// <param name="whseLink">The warehouse unique identifier.</param>
        private void CheckItemBelongsToWarehouse(RowCellStyleEventArgs e, int? whseLink)
        {
            // Column "1" supplies the document state used below to skip the quantity check.
            string docType = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["0"]);
            string docState = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["1"]);
            string itemCode = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["30"]);
            if (itemCode.Trim() == "") return;
            InventoryItem item = InventoryItem.GetByCode(itemCode);
            // An unknown item is left to CheckInventoryItem and is not reported here.
            if (item == null) return;
            int whseLinkLocal = whseLink ?? default(int);//In case whseLink is null
            // With a null link the filter looks for warehouse 0. The quoted values rely on
            // DataTable.Select converting them to the column types.
            DataRow[] drWhseStk = dtWhseStkInfo.Select("WHWhseID = '" + whseLinkLocal + "' AND WHStockLink = '" + item.LongID + "'");
            // Untracked items, or tracked items with no matching row, get an empty table, so
            // dtWhseStk.Rows[0] below is only read when a row exists.
            DataTable dtWhseStk = item.IsWarehouseTracked && drWhseStk.Length > 0 ? drWhseStk.CopyToDataTable() : new DataTable();

            // A warehouse-tracked item must have a row for this warehouse in dtWhseStkInfo.
            if (item.IsWarehouseTracked && dtWhseStk.Rows.Count == 0)
            {
                ErrorFunction("Item not found in warehouse; ", e);
            }
            else
            {
                // The returns below skip the quantity test in this order: service items, untracked
                // items, doc types 1 and 5, warehouses allowing negative stock, then document
                // state "0".
                if (item.IsServiceItem) return;
                if (!item.IsWarehouseTracked) return;
                //In credit notes and purchase orders negative QOH can be created
                if (docType == "1" || docType == "5") return;
                // Negative stock is allowed unless the flag reads "0" or "False"; in that case the
                // quantity must be covered.
                if (dtWhseStk.Rows[0]["bWHAllowNegStock"].ToString()!="0" && dtWhseStk.Rows[0]["bWHAllowNegStock"].ToString()!="False") return;
                if (docState == "0") return;

                Double TotalQtyOnHand = Double.Parse(dtWhseStk.Rows[0]["QtyOnHand"].ToString());
                // The needed quantity is parsed from the displayed text of column "32"; a
                // non-numeric value is left to the quantity check of column "32".
                if (!Double.TryParse(gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["32"]), out Double Needed)) return;

                // Example: QtyOnHand 5 and a needed quantity of "8" give the message "Insufficient
                // quantity on hand; [5], needed [8]". Equal amounts pass.
                if (TotalQtyOnHand < Needed)
                {
                    ErrorFunction($"Insufficient quantity on hand; [{TotalQtyOnHand}], needed [{Needed}] ", e);
                }
            }
        }

        /// <summary>
        /// Checks the GL account.
        /// </summary>
        /// <param name="e">The <see cref="RowCellStyleEventArgs"/> instance containing the event data.</param>
        private void CheckGLAccount(RowCellStyleEventArgs e)
        {
            // On GL lines, column "30" holds a GL account code rather than an item code.
            string glCode = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["30"]);
            GLAccount g = GLAccount.GetByCode(glCode);
            if (g == null)
            {
                ErrorFunction("Invalid GL Item Code; ", e);
            }
            else
            {
                // Purchase documents (2, 3, 5) need the purchases flag, all others the sales flag.
                string docType = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["0"]);
                if (docType == "2" || docType == "3" || docType == "5" ? !g.AllowOnPurchasesDocuments : !g.AllowOnSalesDocuments)
                {
                    ErrorFunction("GL Item Not Permitted for use on Sales/Purchase Documents; ", e);
                }
            }
        }

        /// <summary>
        /// Checks the serial no.
        /// </summary>
        /// <param name="e">The <see cref="RowCellStyleEventArgs"/> instance containing the event data.</param>
        private void CheckSerialNo(RowCellStyleEventArgs e)
        {
            // Column "29" is the warehouse, "30" the item and "0" the document type; the serial
            // list itself comes from column "42".
            string whse = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["29"]);
            string itemCode = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["30"]);
            string docType = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["0"]);
            // Unknown items and items without serial tracking get no serial checks.
            InventoryItem item = InventoryItem.GetByCode(itemCode);
            if (item != null)
            {
                if (!item.IsSerialTracked)
                    return;

                string serialNumbersLine = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["42"]);

                if (serialNumbersLine.Trim() == string.Empty)
                {
                    ErrorFunction("No serial numbers were specified for item; ", e);
                    return;
                }

                // Serials are separated by ';' and kept as written, with no trimming.
                var serialNumbers = serialNumbersLine.Split(';');
                // The count is compared as text with column "32". For example, "A1;A2" gives "2",
                // which matches a quantity shown as "2" but not one shown as "2.00".
                if (serialNumbers.Length.ToString() != gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["32"]))
                {
                    ErrorFunction("Incorrect number of serial number(s) were specified for item; ", e);
                    return;
                }
                 
                // A blank warehouse code is forced to 0 whatever FindByCode returned.
                int warehouseId = Warehouse.FindByCode(whse);
                if (whse.Trim() == "") warehouseId = 0;
                for (int i = 0; i < serialNumbers.Length; i++)
                {
                    string sqlString = "";
                    // Single quotes are doubled only inside the SerialNumber.Find filter; the list
                    // and comparisons below use the raw text.
                    string serialNumberValue = serialNumbers[i].Replace("'", "''");

                    // Types 0 and 4 need the serial at CurrentLoc 1 in the given warehouse. Type 1
                    // needs CurrentLoc 2 with no warehouse filter, and every other type needs
                    // CurrentLoc 1 in any warehouse.
                    if (docType == "0"  || docType == "4")
                    {
                        
                        sqlString = "SNStockLink = " + item.LongID + " AND CurrentAccLink = " + warehouseId + " AND CurrentLoc = 1 AND SerialNumber = '" + serialNumberValue + "'";
                    }
                    else if (docType == "1" )
                    {
                        sqlString = "SNStockLink = " + item.LongID + " AND CurrentLoc = 2 AND SerialNumber = '" + serialNumberValue + "'";
                    }
                    else
                        sqlString = "SNStockLink = " + item.LongID + " AND CurrentLoc = 1 AND SerialNumber = '" + serialNumberValue + "'";

                    int sn = SerialNumber.Find(sqlString);
                    // The branches depend on the Loaded flag. While it is false, each serial is
                    // recorded in usedSerialNumbersInThisImportDocument and repeats are reported.
                    // Once it is true, nothing is added and a serial is reported if the list
                    // already holds it more than once.
                    if (Loaded)
                    {
                        if (sn == -1)
                        {
                            ErrorFunction("Incorrect/Duplicated serial number(s) specified for the current item; ", e);
                        }
                        else
                        {
                            // This counts how many times the serial was recorded while Loaded was
                            // false; one occurrence is normal, and two or more mean it was used
                            // twice in the import.
                            int count = 0;
                            for (int j = 0; j < usedSerialNumbersInThisImportDocument.Count; j++)
                            {
                                if (usedSerialNumbersInThisImportDocument[j].ToString() == serialNumbers[i])
                                    count++;
                            }
                            if(count >1)
                            {
                                ErrorFunction("Incorrect/Duplicated serial number(s) specified for the current item; ", e);
                            }
                        }
                    }
                    else
                    {
                        // The current serial is checked against the list before it is added, so
                        // the first use passes and a second use of the same serial is reported.
                        if (sn == -1 || usedSerialNumbersInThisImportDocument.Contains(serialNumbers[i]))
                        {
                            ErrorFunction("Incorrect/Duplicated serial number(s) specified for the current item; ", e);
                        }
                        // The serial is added even when it failed the check, so later rows still
                        // see it as used.
                        usedSerialNumbersInThisImportDocument.Add(serialNumbers[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the lot no against item.
        /// </summary>
        /// <param name="e">The <see cref="RowCellStyleEventArgs"/> instance containing the event data.</param>
        private void CheckLotNoAgainstItem(RowCellStyleEventArgs e)
        {
            // Column "40" is the line module; when it reads "1" no lot check applies.
            string module = gridView1.GetRowCellDisplayText(e.RowHandle,gridView1.Columns["40"]);
            if (module == "1") return;

            string itemCode = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["30"] );
            string lotNo = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["41"]);
            // An exactly empty lot number is allowed.
            if(lotNo == string.Empty) return ;
            // FindByCode's result is passed to Lot.Find as given, so an unknown item code simply
            // gives an item id with no linked lot.
            int itemId = InventoryItem.FindByCode(itemCode);
            int lot = Lot.Find(itemId, lotNo);
            if (lot == -1)
            {
                // The cell colours are set from Color1 and Color2 before reporting, the same way
                // CheckLineUDFs marks missing line UDFs.
                e.Appearance.BackColor = Color1;
                e.Appearance.BackColor2 = Color2;
                ErrorFunction("Invalid lot or lot not linked to stock item; ", e);
            }

        }

        /// <summary>
        /// Maps a numeric document type to the field-name prefix of its header UDFs in
        /// _rtblUserDict; types 4 and 6 share the sales-order prefix.
        /// </summary>
        private string UDFPrefix(int docType)
        {
            switch (docType)
            {
                case 0: //Invoice
                    return "ucIDInv";
                case 1: //Credit
                    return "ucIDCrn";
                case 2: // Goods or service RCVD
                    return "ucIDGrv";
                case 3: //Returns
                    return "ucIDRts";
                case 6: //Quote: a sales order document
                case 4: //Sales order
                    return "ucIDSOrd";
                case 5: //Puchase order
                    return "ucIDPOrd";
                default:
                    // Only types 0 to 6 are known; the string overload below also throws if the
                    // text is not an integer.
                    throw new ArgumentOutOfRangeException("docType", "Invalid document type.");
            }
        }


        private string UDFPrefix(string docType)
        {
            // int.Parse throws FormatException for non-numeric text before the range check in the
            // int overload is reached.
            int type = int.Parse(docType);
            return UDFPrefix(type);
        }

        /// <summary>
        /// Checks the header UDFs.
        /// </summary>
        /// <param name="e">The <see cref="RowCellStyleEventArgs"/> instance containing the event data.</param>
        private void CheckHeaderUDFs(RowCellStyleEventArgs e)
        {
            string docType = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["0"]);
            // Column "3" is the document number, used only in messages; column "39" holds the
            // header UDFs as "name=value" pairs separated by ';'.
            string docNumber = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["3"]);
            string UDFs = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["39"]);
            if (!int.TryParse(docType, out int knownType) || knownType < 0 || knownType > 6) return; // CheckDocTypes marks an unknown type; UDFPrefix would throw
            // This query lists the header UDFs marked as forced whose names start with the
            // document type's prefix.
            string sql = "SELECT cFieldName, " +
                                "cFieldDescription " +
                         "FROM _rtblUserDict " +
                         "WHERE cTableName = 'InvNum' " +
                           "AND bForceValue = 1 " +
                           "AND (cFieldName LIKE '" + UDFPrefix(docType)+"%') ";
            // Split(')')[0] removes the closing bracket and the text after it, and the clause is
            // then reopened with a second prefix. For doc type "0" the filter becomes (cFieldName
            // LIKE 'ucIDInv%' OR cFieldName LIKE 'ucIDSOrd%'), so forced sales-order fields also
            // apply.
            if (docType == "0" || docType == "1") sql = sql.Split(')')[0] + " OR cFieldName LIKE '" + UDFPrefix(4) + "%')";
            // Goods-received and return documents (types 2 and 3) likewise also take the
            // purchase-order prefix.
            if (docType == "2" || docType == "3") sql = sql.Split(')')[0] + " OR cFieldName LIKE '" + UDFPrefix(5) + "%')";

            var dt = DatabaseContext.ExecuteCommandDataTable(sql);
            if (dt.Rows.Count > 0) //Only forced fields exist; Are they present?
            {
                // An empty UDF column with forced fields reports one message and returns, which
                // also skips the per-entry validation below.
                if (UDFs == string.Empty)
                {
                    ErrorFunction("Some UDFs are forced yet none were supplied; ", e);
                    return;
                }
                foreach (DataRow row in dt.Rows)
                {
                    string udfFieldName = row["cFieldName"].ToString();
                    // A forced name counts as supplied only as the name of one "name=value" entry.
                    if (!Array.Exists(UDFs.Split(';'), u => u.Split('=')[0] == udfFieldName))
                    {
                        ErrorFunction("The Header UDF [" + udfFieldName + "] is forced and must be supplied, [" + docNumber + "] ", e);
                    }
                }
            }
            // Every supplied entry is validated, forced or not, with one query per entry.
            if (UDFs != string.Empty)
            {
                string[] _UDFs = UDFs.Split(';');
                foreach (string u in _UDFs)
                {
                    // An entry must split into exactly two parts, so a value that itself contains
                    // '=' is reported as malformed.
                    if (u.Split('=').Length != 2)
                    {
                        ErrorFunction("UDF incorrectly formed; ", e);
                        continue;
                    }
                    string fieldName = u.Split('=')[0];
                    string fieldValue = u.Split('=')[1];
                    // The name is looked up across all header UDFs; prefixes are not enforced
                    // here, and quotes are doubled for the SQL literal.
                    sql = "SELECT * FROM _rtblUserDict WHERE cTableName = 'InvNum' AND cFieldName = '" + fieldName.Replace("'", "''") + "'";
                    var dtUDF = DatabaseContext.ExecuteCommandDataTable(sql);
                    if (dtUDF.Rows.Count == 0)
                    {
                        ErrorFunction("UDF field name [" + fieldName + "] does not exist in _rtblUserDict; ", e);
                        continue;
                    }
                    else
                    {
                        // Only the first matching dictionary row is used for the type and lookup
                        // options.
                        string fieldType = dtUDF.Rows[0]["iFieldType"].ToString(); //0= text;1=int;2=double;3=datetime;4=bool;5=lookup;
                        string fieldChoice = dtUDF.Rows[0]["cLookupOptions"].ToString();

                        if (fieldType == "1") //Test for int;
                        {
                            try
                            {
                                int.Parse(fieldValue);
                            }
                            catch (Exception)
                            {
                                ErrorFunction("Header UDF field name [" + fieldName + "] is not a valid integer value; ", e);
                                continue;
                            }
                        }
                        if (fieldType == "2") //Test for Double;
                        {
                            try
                            {
                                double.Parse(fieldValue);
                            }
                            catch (Exception)
                            {
                                ErrorFunction("Header UDF field name [" + fieldName + "] is not a valid double value; ", e);
                                continue;
                            }
                        }
                        if (fieldType == "3") //Test for datetime;
                        {
                            try
                            {
                                // DateTime.Parse uses the current culture, unlike CheckPeriod,
                                // which uses the configured exact format.
                                DateTime.Parse(fieldValue);
                            }
                            catch (Exception)
                            {
                                ErrorFunction("Header UDF field name [" + fieldName + "] is not a valid datetime value; ", e);
                            }
                        }
                        if (fieldType == "4") //bool;
                        {
                            // As in CheckBool, only "0" or "1" pass, despite the true/false
                            // wording of the message.
                            if (fieldValue != "0" && fieldValue != "1")
                            {
                                ErrorFunction("Header UDF field name [" + fieldName + "] is not a valid bit (or true/false) value; ", e);
                            }
                        }
                        if (fieldType == "5") //Lookup
                        {
                            // This is a substring test against the whole options text, so a value
                            // that is part of any option passes.
                            if (!fieldChoice.Contains(fieldValue))
                            {
                                ErrorFunction("Header UDF field name [" + fieldName + "] has an invalid lookup value; ", e);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the line UDFs.
        /// </summary>
        /// <param name="e">The <see cref="RowCellStyleEventArgs"/> instance containing the event data.</param>
        private void CheckLineUDFs(RowCellStyleEventArgs e)
        {
            // Column "40" picks the stock or GL family of line UDFs, and column "43" holds the
            // line UDFs.
            string module = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["40"]);
            string UDFs = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["43"]);
            string docType = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["0"]);
            string sql = "";
            // "Inv" is the default, covering type 0 and any type not listed, such as 6.
            string dictionaryCode = "Inv";
            if (docType=="1") dictionaryCode = "Crn";
            if (docType == "2") dictionaryCode = "Grv";
            if (docType == "3") dictionaryCode = "Rts";
            if (docType == "4") dictionaryCode = "SOrd";
            if (docType == "5") dictionaryCode = "POrd";
            // Module "0" adds "TxST" and anything else adds "TxGL". For example, doc type "2" with
            // module "0" gives "GrvTxST", matched anywhere in the field name.
            if (module == "0")dictionaryCode += "TxST";
            else dictionaryCode += "TxGL";

             sql = "SELECT cFieldName, cFieldDescription FROM _rtblUserDict WHERE cTableName = '_btblInvoiceLines' AND bForceValue = 1" +
                                  "AND cFieldName LIKE '%" + dictionaryCode +"%' ";
            var dt = DatabaseContext.ExecuteCommandDataTable(sql);
            if (dt.Rows.Count != 0) // Some UDFs forced
            {
                if (UDFs == string.Empty)
                {
                    // When no line UDFs were supplied at all, the cell is coloured and two
                    // messages follow: the general one and a list such as "[field1];[field2];".
                    e.Appearance.BackColor = Color1;
                    e.Appearance.BackColor2 = Color2;
                    string forcedFields = string.Empty;
                    foreach (DataRow item in dt.Rows)
                    {
                        forcedFields = forcedFields + "[" + item[0].ToString() + "];";
                    }
                    ErrorFunction("Some Line UDFs are forced yet not supplied; ", e);
                    ErrorFunction(forcedFields, e);
                }
                else
                {
                    // Each forced name must match the name part of some supplied entry; values are
                    // validated separately below.
                    foreach (DataRow item in dt.Rows)
                    {
                        string udfFieldName = item["cFieldName"].ToString();
                        if (!Array.Exists(UDFs.Split(';'), u => u.Split('=')[0] == udfFieldName))
                        {
                            ErrorFunction("Line UDF field name [" + udfFieldName + "] is forced, but not supplied; ", e);
                        }

                    }
                }
            }


            // Validation mirrors CheckHeaderUDFs but looks names up among the line-table UDFs.
            if (UDFs != string.Empty)
            {
                string[] _UDFs = UDFs.Split(';');
                foreach (string u in _UDFs)
                {
                    if (u.Split('=').Length != 2)
                    {
                        ErrorFunction("UDF incorrectly formed; Expected [udfFieldName1=value;udfFieldName2=value2;udfFieldName3=value3;] ", e);
                        continue;
                    }
                    string fieldName = u.Split('=')[0];
                    string fieldValue = u.Split('=')[1];
                    // The lookup is by name only, so a line UDF of another document type still
                    // passes this check.
                    sql = "SELECT * FROM _rtblUserDict WHERE cTableName = '_btblInvoiceLines' AND cFieldName = '" + fieldName.Replace("'", "''") + "'";
                    var dtUDF = DatabaseContext.ExecuteCommandDataTable(sql);
                    if (dtUDF.Rows.Count == 0)
                    {
                        ErrorFunction("UDF field name [" + fieldName + "] does not exist; ", e);
                        continue;
                    }
                    else
                    {
                        string fieldType = dtUDF.Rows[0]["iFieldType"].ToString(); //0= text;1=int;2=double;3=datetime;4=bool;5=lookup;
                        string fieldChoice = dtUDF.Rows[0]["cLookupOptions"].ToString();

                        if (fieldType == "1") //Test for int;
                        {
                            try
                            {
                                int.Parse(fieldValue);
                            }
                            catch (Exception)
                            {
                                ErrorFunction("UDF field name [" + fieldName + "] is not a valid integer value; ", e);
                                continue;
                            }
                        }
                        if (fieldType == "2") //Test for Double;
                        {
                            try
                            {
                                double.Parse(fieldValue);
                            }
                            catch (Exception)
                            {
                                ErrorFunction("UDF field name [" + fieldName + "] is not a valid double value; ", e);
                                continue;
                            }
                        }
                        if (fieldType == "3") //Test for datetime;
                        {
                            try
                            {
                                // Parsed with the current culture; any unparsable text is
                                // reported.
                                DateTime.Parse(fieldValue);
                            }
                            catch (Exception)
                            {
                                ErrorFunction("UDF field name [" + fieldName + "] is not a valid datetime value; ", e);
                            }
                        }
                        if (fieldType == "4") //bool;
                        {
                            if (fieldValue != "0" && fieldValue != "1")
                            {
                                ErrorFunction("UDF field name [" + fieldName + "] is not a valid bit (or true/false) value; ", e);
                            }
                        }
                        if (fieldType == "5") //Lookup
                        {
                            // Same substring test against the options text as the header check.
                            if (!fieldChoice.Contains(fieldValue))
                            {
                                ErrorFunction("UDF field name [" + fieldName + "] has an invalid lookup value; ", e);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the order status.
        /// </summary>
        /// <param name="e">The <see cref="RowCellStyleEventArgs"/> instance containing the event data.</param>
        private void CheckOrderStatus(RowCellStyleEventArgs e)
        {
            // Column "51" is matched against order status descriptions; blank or whitespace means
            // no status.
            string orderStatus = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["51"]);
            if(orderStatus.Trim() == string.Empty) return;
            // Quotes are doubled so the description can be used inside the Find filter literal.
            if (OrderStatus.Find("StatusDescrip = '"+ orderStatus.Replace("'", "''") +"'") == -1)
            {
                ErrorFunction("Invalid order status supplied; ", e);
            }
        }

        /// <summary>
        /// Checks the branch code.
        /// </summary>
        /// <param name="e">The <see cref="RowCellStyleEventArgs"/> instance containing the event data.</param>
        private void CheckBranch(RowCellStyleEventArgs e)
        {
            // The branch code comes from the column named "Branch"; blank text is allowed.
            string branchCode = gridView1.GetRowCellDisplayText(e.RowHandle, gridView1.Columns["Branch"]);
            if(branchCode.Trim() == string.Empty) return;
            if (Pastel.Evolution.Branch.FindByCode(branchCode) == -1)
            {
                ErrorFunction("Invalid branch code supplied; ", e);
            }
        }
        #endregion

        /// <summary>
        /// Runs the checks.
        /// </summary>
        private void RunChecks()
        {
            // ChecksDone stays false for the whole pass and is set only after every cell has been
            // visited.
            ChecksDone = false;
            // The list of invalid document numbers is replaced at the start of each run, so
            // results from an earlier run are dropped.
            InvalidDocumentNumbers = new List<string>();

            // The progress bar gets one step per grid column.
            RenmeRix.Extensions.UpdateProgressBarThreadSafe(progressBar1, 1, 1, gridView1.Columns.Count, 1);
    
            for (int i = 0; i < gridView1.Columns.Count; i++)
            {
                GridColumn col = gridView1.Columns[i];
                // Exclude item line number and line type columns
                if (col.Caption == "Line" || col.Caption == "Type")
                    continue;

                Log($"Checking column [{i:00} - {col.Caption}], for errors...", Color.Gray);
                for (int j = 0; j < gridView1.RowCount; j++)
                {
                    // A synthetic event is built for each cell with an empty appearance so
                    // CheckCells can run the same per-cell logic outside of grid painting.
                    RowCellStyleEventArgs e = new RowCellStyleEventArgs(j, col, GridRowCellState.Focused, DevExpress.Utils.AppearanceObject.EmptyAppearance);
                    CheckCells(gridView1, e);
                }

                RenmeRix.Extensions.PerformStepThreadSafe(progressBar1);
                // Pending window messages are processed after each column so the log and progress
                // bar repaint during a long run.
                Application.DoEvents();
            }

            progressBar1.Value = progressBar1.Maximum;
            Application.DoEvents();

            ChecksDone = true;
            // The editor is refreshed and columns re-fitted only after ChecksDone is true, so
            // redrawn cells see the completed state.
            gridView1.RefreshEditor(true);
            gridView1.BestFitColumns();
        }

    }
}
