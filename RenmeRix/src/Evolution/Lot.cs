/*
 * Represents one lot in _etblLotTracking, tied to a stock item through iStockID. The lot row is
 * loaded by code, by code and item, or started blank. The quantity properties do not come from
 * that row. Each read runs a fresh SUM over _etblLotTrackingQty for this lot's id, so values are
 * never cached. Save requires a code and a linked item before writing.
 */
using System;
using System.Data;

namespace RenmeRix.Evolution
{
    public class Lot : FieldData
    {
        
		#region Attributes
        

        /// <summary>
        /// Read-only here. It stays 0 until a row with an id is loaded, and the quantity properties
        /// use 0 to skip their queries.
        /// </summary>
        public int Id
        {
            get { return GetField<int>("idLotTracking"); }
        }
        
        
        public string Code
        {
            get { return GetField<string>("cLotDescription"); }
            set { SetField("cLotDescription", value); }
        }

        public int InventoryItemId
        {
            get { return GetField<int>("iStockID"); }
            set { SetField("iStockID", value); }
        }

        /// <summary>
        /// Every read builds a new InventoryItem from iStockID. The setter stores only the Id, and
        /// a null value throws.
        /// </summary>
        public InventoryItem InventoryItem
        {
            get { return new InventoryItem(GetField<int>("iStockID")); }
            set { SetField("iStockID", value.Id); }
        }

        public DateTime ExpiryDate
        {
            get { return GetField<DateTime>("dExpiryDate"); }
            set { SetField("dExpiryDate", value); }
        }

       
		#endregion

		#region Methods
        public double QtyFree
        {
            get
            {
                // A service item reports Int32.MaxValue so that quantity checks always pass, and
                // the stock tables are not queried.
                if (this.InventoryItem.IsServiceItem)
                {
                    return Int32.MaxValue;
                }
                else
                {
                    // Two separate queries, each summing across every quantity row of the lot. For
                    // example, on-hand rows of 10 and 5 with 3 reserved give 15 - 3 = 12.
                    return this.QtyOnHand - this.QtyReserved;
                }
            }
        }

        public double QtyOnHand
        {
            get
            {
                // A lot that has no id yet has no quantity rows, so 0 is returned without a
                // database call.
                if (this.Id == 0)
                {
                    return 0;
                }

                // IsNull makes a lot with no quantity rows return 0 and not a database null.
                return DatabaseContext.ExecuteCommand<double>(string.Format(
                    "SELECT IsNull(SUM(fQtyOnHand), 0)  " +
                       "\r\n                             FROM _etblLotTrackingQty" +
                       "\r\n                             WHERE iLotTrackingID = {0} ", Id));
            }
        }

        public double QtyReserved
        {
            get
            {
                if (this.Id == 0)
                {
                    return 0;
                }
                // Same pattern as QtyOnHand, but over fQtyReserved.
                return DatabaseContext.ExecuteCommand<double>(string.Format(
                    "SELECT IsNull(SUM(fQtyReserved), 0) " +
                       "\r\n                             FROM _etblLotTrackingQty" +
                       "\r\n                             WHERE iLotTrackingID = {0} ", Id));
            }
        }

        public double QtyWIP
        {
            get
            {
                if (this.Id == 0)
                {
                    return 0;
                }
                // Adds job-costing WIP and manufacturing WIP per row before summing. A row where
                // either column is null contributes nothing.
                return DatabaseContext.ExecuteCommand<double>(string.Format(
                    "SELECT IsNull(SUM(fQtyJCWIP + fQtyMFWIP), 0) " +
                       "\r\n                             FROM _etblLotTrackingQty" +
                       "\r\n                             WHERE iLotTrackingID = {0} ", Id));
            }
        }


        public Lot()
        {
            RawFieldData = NewRawFieldData("_etblLotTracking");
        }

        public Lot(string code)
        {
            // Matches on description alone. If the same lot code exists for two items, both rows
            // come back and this throws, so use an overload that takes the stock item.
            DataTable dt = DatabaseContext.ExecuteCommandDataTable("SELECT * FROM _etblLotTracking WHERE cLotDescription = '" + (code ?? "").Replace("'", "''") + "' ");

            if (dt != null && dt.Rows.Count == 1) RawFieldData = dt.Rows[0];
            else throw new Exception("Unable to find lot with code '" + code + "'");
        }

        public Lot(string code, int stockId)
        {
            // Narrows the match to one stock item by iStockID.
            DataTable dt = DatabaseContext.ExecuteCommandDataTable("SELECT * FROM _etblLotTracking WHERE cLotDescription = '" + (code ?? "").Replace("'", "''") + "' AND iStockID = " + stockId.ToString());

            if (dt != null && dt.Rows.Count == 1) RawFieldData = dt.Rows[0];
            else throw new Exception("Unable to find lot with code '" + code + "' and stockId = " + stockId.ToString());
        }

        public Lot(string code, InventoryItem stockItem)
        {
            // Same as the stockId overload, except that the error message shows the item code.
            DataTable dt = DatabaseContext.ExecuteCommandDataTable("SELECT * FROM _etblLotTracking WHERE cLotDescription = '" + (code ?? "").Replace("'", "''") + "' AND iStockID = " + stockItem.Id.ToString());

            if (dt != null && dt.Rows.Count == 1) RawFieldData = dt.Rows[0];
            else throw new Exception("Unable to find lot with code '" + code + "' and inventory code = '" + stockItem.Code + "'");
        }

        public static Lot GetByCode(string code)
        {
            return new Lot(code);
        }

        public void Save()
        {
            // Checked first, so a lot with neither a code nor an item reports the missing code.
            if (this.Code.Trim() == "")
            {
                throw new Exception("A lot requires a code.");
            }
            // An item id of 0 means no item has been linked.
            if (this.InventoryItemId == 0)
            {
                throw new Exception("The lot '" + this.Code + "' is not linked to an inventory item.");
            }
            SaveToDB("_etblLotTracking", "idLotTracking");

        }
        #endregion
    } //Lot
} //RenmeRix.Evolution
