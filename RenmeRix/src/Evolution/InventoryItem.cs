/*
 * Wraps one row of the StkItem table: each property reads or writes a named column through the
 * GetField and SetField methods inherited from FieldData, and the constructors fill RawFieldData
 * either from an existing row, found by Code or StockLink, or with a new blank StkItem row.
 * Pricing members read and upsert rows in _etblPriceListPrices for this item, keyed by price list,
 * item id and warehouse id. Warehouse members query WhseStk, and a lazily created
 * WarehouseContextCollection, cached in warehouseData, holds per-warehouse data. Save writes the
 * item row first and then saves each warehouse context, so the contexts can link to the item's id.
 */
using System;
using System.Data;

namespace RenmeRix.Evolution
{
    // Purpose: write to StkItem table ---> Inventory
    public class InventoryItem : FieldData
    {
        // What does the inventory item this represent?
        public int Id { get => GetField<int>("StockLink"); set => SetField("StockLink", value); }

        // What is the inventory item code?
        public string Code { get => GetField<string>("Code"); set => SetField("Code", value); }

        // What is the description of this inventory item?
        public string Description { get => GetField<string>("Description_1"); set => SetField("Description_1", value); }

        // Is there any extended description?
        public string cExtDescription { get => GetField<string>("cExtDescription"); set => SetField("cExtDescription", value); }

        // Does this inventory item have a barcode? 
        public string Barcode { get => GetField<string>("Bar_Code"); set => SetField("Bar_Code", value); }

        // What is the simple code of this inventory item?
        public string SimpleCode { get => GetField<string>("cSimpleCode"); set => SetField("cSimpleCode", value); }

        // What is the average unit cost of an item?
        public double AveUCst { get => GetField<double>("AveUCst"); set => SetField("AveUCst", value); }

        // What is the latest unit cost of an item?
        public double LatUCst { get => GetField<double>("LatUCst"); set => SetField("LatUCst", value); }

        // What is the lowest unit cost of an item?
        public double LowUCst { get => GetField<double>("LowUCst"); set => SetField("LowUCst", value); }

        // What is the highest unit cost of an item?
        public double HigUCst { get => GetField<double>("HigUCst"); set => SetField("HigUCst", value); }

        // What is the standard unit cost of an item?
        public double StdUCst { get => GetField<double>("StdUCst"); set => SetField("StdUCst", value); }

        // What is the quantity of the item that we currently have on hand?
        public double QtyOnHand { get => GetField<double>("Qty_On_Hand"); set => SetField("Qty_On_Hand", value); }

        // Is this inventory item a service item?
        public bool IsServiceItem { get => GetField<bool>("ServiceItem"); set => SetField("ServiceItem", value); }

        // Is the item active?
        public bool IsItemActive { get => GetField<bool>("ItemActive"); set => SetField("ItemActive", value); }

        // What is the reserved quantity?
        public double ReservedQty { get => GetField<double>("ReservedQty"); set => SetField("ReservedQty", value); }

        // What is the quantity on purchase order?
        public double QtyOnPurchaseOrder { get => GetField<double>("QtyOnPO"); }

        // What is the quantity on sales order?
        public double QtyOnSalesOrder { get => GetField<double>("QtyOnSO"); }

        // Is the item warehouse tracked?
        public bool IsWhseItem { get => GetField<bool>("WhseItem"); set => SetField("WhseItem", value); }

        // Is this a serial item?
        public bool IsSerialItem { get => GetField<bool>("SerialItem"); set => SetField("SerialItem", value); }

        // Is this a lot item?
        public bool IsLotItem { get => GetField<bool>("bLotItem"); set => SetField("bLotItem", value); }

        // Does this item allow duplicate serial numbers?
        public bool AllowDuplicateSerialNumbers { get => GetField<bool>("DuplicateSN"); set => SetField("DuplicateSN", value); }

        // Does this item use strict serial number tracking?
        public bool UseStrictSnTracking { get => GetField<bool>("StrictSN"); set => SetField("StrictSN", value); }

        // What is the quantity allocated to job that is currently assigned to this item?
        public double JobQty { get => GetField<double>("JobQty"); set => SetField("JobQty", value); }

        // Is this item a commission item?
        public bool CommissionItem { get => GetField<bool>("bCommissionItem"); set => SetField("bCommissionItem", value); }

        // What is the manufacture process quantity?
        public double ManufactureProcessQty { get => GetField<double>("MFPQty"); set => SetField("MFPQty", value); }

        // Is this a lot item?
        public bool LotItem { get => GetField<bool>("bLotItem"); set => SetField("bLotItem", value); }

        // Does the lot item expire?
        public bool LotMustExpire { get => GetField<bool>("bLotMustExpire"); set => SetField("bLotMustExpire", value); }

        /// <summary>
        /// Holds the costing method as the raw integer stored in iItemCostingMethod; no mapping to
        /// named methods is done here.
        /// </summary>
        public int ItemCostingMethodId { get => GetField<int>("iItemCostingMethod"); set => SetField("iItemCostingMethod", value); }

        public double LastGrvCost { get => GetField<double>("fItemLastGRVCost"); set => SetField("fItemLastGRVCost", value); }

        public int EuCommodityId { get => GetField<int>("iEUCommodityID"); set => SetField("iEUCommodityID", value); }

        public int EuSupplementaryUnitId { get => GetField<int>("iEUSupplementaryUnitID"); set => SetField("iEUSupplementaryUnitID", value); }

        public double NetMass { get => GetField<double>("fNetMass"); set => SetField("fNetMass", value); }

        public bool AllowNegativeStock { get => GetField<bool>("bAllowNegStock"); set => SetField("bAllowNegStock", value); }

        /// <summary>
        /// Read-only: a stored branch id of 0 yields a Branch built with no id, and any other value
        /// loads the Branch with that id.
        /// </summary>
        public Branch Branch
        {
            get
            {
                // The column is read once for the test and again for the constructor argument.
                if (GetField<int>("StkItem_iBranchID") == 0)
                    return new Branch();
                else
                    return new Branch(GetField<int>("StkItem_iBranchID"));
            }
        }

        /// <summary>
        /// Each read builds a new InventoryGroup from the stored ItemGroup code, so changes made to
        /// the returned object are not written back; the setter stores only value.Code, and a null
        /// value throws a NullReferenceException.
        /// </summary>
        public InventoryGroup InventoryGroup
        {
            get => new InventoryGroup(GetField<string>("ItemGroup"));
            set => SetField("ItemGroup", value.Code);
        }

        /// <summary>
        /// Same pattern as InventoryGroup, but keyed by the integer iBinLocationID and the bin
        /// location's Id.
        /// </summary>
        public BinLocation BinLocation
        {
            get => new BinLocation(GetField<int>("iBinLocationID"));
            set => SetField("iBinLocationID", value.Id);
        }

        /// <summary>
        /// Stores only the pack code in the Pack column and rebuilds a PackCode from it on every
        /// read.
        /// </summary>
        public PackCode PackCode
        {
            get => new PackCode(GetField<string>("Pack"));
            set => SetField("Pack", value.Code);
        }

        /// <summary>
        /// Each of the four tax type properties maps to its own code column: TTI for invoices, TTC
        /// for credit notes, TTG for GRVs and TTR for returns. Each stores only the TaxType code
        /// and returns a new TaxType on every read.
        /// </summary>
        public TaxType TaxTypeInvoice
        {
            get => new TaxType(GetField<string>("TTI"));
            set => SetField("TTI", value.Code);
        }
        public TaxType TaxTypeCRN
        {
            get => new TaxType(GetField<string>("TTC"));
            set => SetField("TTC", value.Code);
        }
        public TaxType TaxTypeGRV
        {
            get => new TaxType(GetField<string>("TTG"));
            set => SetField("TTG", value.Code);
        }
        public TaxType TaxTypeRTS
        {
            get => new TaxType(GetField<string>("TTR"));
            set => SetField("TTR", value.Code);
        }

        public string cModel
        {
            get => GetField<string>("cModel");
            set => SetField("cModel", value);
        }

        public string cRevision
        {
            get => GetField<string>("cRevision");
            set => SetField("cRevision", value);
        }

        public string cComponent
        {
            get => GetField<string>("cComponent");
            set => SetField("cComponent", value);
        }

        /// <summary>
        /// Uses the same WhseItem column as IsWhseItem, but this setter refuses any change once the
        /// item has a nonzero Id, so it works only on an item that was never saved.
        /// </summary>
        public bool IsWarehouseTracked
        {
            get { return GetField<bool>("WhseItem"); }
            set
            {
                if (Id != 0)
                    throw new Exception("An existing item's warehouse status may not be altered.");
                else
                    SetField("WhseItem", value);
            }
        }

        /// <summary>
        /// Returns a single cached collection per instance. A saved item (Id &gt; 0) that is not
        /// warehouse-tracked throws, but a new item with Id 0 gets a collection whatever its flag
        /// is.
        /// </summary>
        public WarehouseContextCollection WarehouseContexts
        {
            get
            {
                if (!IsWarehouseTracked && Id > 0)
                    throw new Exception("Inventory item '" + Code + "' is not warehouse-tracked.");

                // Built on first access and passed this item, so later reads return the same
                // collection and any contexts added to it.
                if (warehouseData == null)
                    warehouseData = new WarehouseContextCollection(this);

                return warehouseData;
            }
        }
        private WarehouseContextCollection warehouseData;

        /// <summary>
        /// Doubles each single quote so that a value can sit inside a quoted T-SQL literal, e.g.
        /// O'Neil becomes O''Neil; null passes through as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region Constructors

        // Link to existing inventory item based on a code.
        public InventoryItem(string code)
        {
            // Loads every column of the matching row into RawFieldData, so all property getters
            // read from this one row.
            var itemData = DatabaseContext.ExecuteCommandDataTable(@"SELECT *
                    FROM StkItem
                    WHERE Code = '" + EscapeSql(code) + @"' ");

            // A null result, no matching row or more than one row all end in the exception below.
            if (itemData != null && itemData.Rows.Count == 1)
            {
                RawFieldData = itemData.Rows[0];
            }

            else
                throw new Exception("Unable to find inventory item with code '" + code + "'");
        }

        // Link to a new inventory item
        public InventoryItem()
        {
            // Starts from a blank StkItem row that the property setters then fill; Save writes it.
            RawFieldData = NewRawFieldData("StkItem");
        }

        // Link to an existing inventory item based on an id.
        public InventoryItem(int id)
        {
            // The id is written as a quoted literal and compared with the numeric StockLink.
            var itemData = DatabaseContext.ExecuteCommandDataTable(@"SELECT *
                    FROM StkItem
                    WHERE StockLink = '" + id.ToString() + @"' ");

            if (itemData != null && itemData.Rows.Count == 1)
            {
                RawFieldData = itemData.Rows[0];
            }

            else
                throw new Exception("Unable to find inventory item with ID '" + id.ToString() + "'");
        }

        #endregion
        #region Pricing

        /// <summary>
        /// Returns the excluding-VAT price for this item on the named list, using the row with
        /// iWarehouseID 0, the same row UpdatePriceList writes. The inner IsNull turns a null price
        /// into 0 and the outer IsNull turns a missing row into 0, so a missing price reads as 0,
        /// not as an error.
        /// </summary>
        public double PriceList(string name)
        {
            return DatabaseContext.ExecuteCommand<double>(string.Format(@"SELECT IsNull(
	                                    (SELECT IsNull(fExclPrice, 0)
                                        FROM _etblPriceListPrices P INNER JOIN _etblPriceListName N
                                          								ON P.iPriceListNameID = N.IDPriceListName
                                          						INNER JOIN StkItem S
                                          								ON P.iStockID = S.StockLink
                                        WHERE N.cName = '{0}'
                                        AND S.Code = '{1}'
                                        AND P.iWarehouseID = 0), 
                                        0)", EscapeSql(name), EscapeSql(Code)));
        }

        public string DefaultPriceListName
        {
            get
            {
                // TOP 1 with no ORDER BY picks any one list flagged bDefault = 1 if several are
                // flagged.
                return DatabaseContext.ExecuteCommand<string>(@"SELECT TOP 1 cName FROM _etblPriceListName WHERE bDefault = 1 ");

            }
        }

        #endregion

        #region Warehousing
        /// <summary>
        /// Returns 0 when the item has no WhseStk row for the warehouse, as well as when the stored
        /// quantity is null.
        /// </summary>
        public double GetQtyInWarehouse(Warehouse warehouse)
        {
            return DatabaseContext.ExecuteCommand<double>(string.Format(@"SELECT IsNull((SELECT IsNull(WHQtyOnHand, 0.0)
                                        FROM WhseStk K
                                        WHERE K.WHStockLink = {0}
                                          AND K.WHWhseID = {1}), 0) ", Id, warehouse.Id));
        }

        public bool ExistsInWarehouse(Warehouse warehouse)
        {
            // The IF NOT EXISTS block always yields exactly one 0 or 1, which is then compared
            // with 1 to give the bool.
            return DatabaseContext.ExecuteCommand<int>(string.Format(@"IF NOT EXISTS (SELECT IdWhseStk
                         			    FROM WhseStk
                         			    WHERE WHStockLink = {0}
                         			      AND WHWhseID = {1})
                            SELECT 0
                         ELSE
                            SELECT 1 ", Id, warehouse.Id)) == 1;
        }
        #endregion
        /// <summary>
        /// Each get or set first queries the default list's name, then reads or upserts the price,
        /// so every access costs at least two queries; the setter throws if that name is not found.
        /// </summary>
        public double DefaultPriceListExcl
        {
            get
            {
                return PriceList(DefaultPriceListName);
            }
            set
            {
                UpdatePriceList(DefaultPriceListName, value);
            }
        }

        /// <summary>
        /// Resolves the list name to its id and then inserts or updates the item's price row for
        /// warehouse 0. The format arguments fill {0} list id, {1} item id, {2} warehouse 0, {3}
        /// bUseMarkup 0, {4} fMarkupRate 0, {5} excluding price and {6} including price.
        /// </summary>
        public void UpdatePriceList(string priceListName, double priceExcl)
        {
            var priceListData = DatabaseContext.ExecuteCommandDataTable(string.Format(@"SELECT IdPriceListName 
                        FROM _etblPriceListName 
                        WHERE cName = '{0}' ", EscapeSql(priceListName)));

            // Zero or several lists with the name both stop here, before anything is written.
            if (priceListData.Rows.Count != 1)
            {
                throw new Exception("Unable to find price list with name = '" + priceListName + "'");
            }

            // An insert also sets the markup fields and the time stamp, while an update changes
            // only the two prices. If Vat.Rate were 1.15, a priceExcl of 100 would store
            // fInclPrice 115.
            DatabaseContext.ExecuteCommandNonQuery(string.Format(@"IF NOT EXISTS (SELECT 1 FROM _etblPriceListPrices WHERE iPriceListNameID = {0} AND iStockID = {1} AND iWarehouseID = {2})
                    BEGIN
                        INSERT INTO _etblPriceListPrices (iPriceListNameID, iStockID, iWarehouseID, bUseMarkup, fMarkupRate, fExclPrice, fInclPrice, dPLPricesTimeStamp, iMarkupOnCost, _etblPriceListPrices_iBranchID) 
                        VALUES                           ({0}             , {1}     , {2}         , {3}       , {4}        , {5}       , {6}       , GETDATE()         , 0            , 0                             ) 
                    END 
                    ELSE
                    BEGIN
                        UPDATE _etblPriceListPrices
                        SET fExclPrice = {5},
                            fInclPrice = {6}
                        WHERE iPriceListNameID = {0}
                          AND iStockID = {1}
                          AND iWarehouseID = {2}
                    END ",
                    priceListData.Rows[0].Field<int>("IdPriceListName"),
                    this.Id,
                    0,
                    0,
                    0,
                    priceExcl,
                    priceExcl * Vat.Rate));
        }
        /// <summary>
        /// Works like UpdatePriceList, but first resolves a warehouse code through WhseMst, so the
        /// price row is keyed by that warehouse's WhseLink instead of 0.
        /// </summary>
        public void UpdatePriceListWhse(string priceListName, double priceExcl, string strWhseCode)
        {
            string sqlcmd = @"SELECT IdPriceListName 
                        FROM _etblPriceListName 
                        WHERE cName = '{0}' ";

            sqlcmd = string.Format(sqlcmd, EscapeSql(priceListName));
            var priceListData = DatabaseContext.ExecuteCommandDataTable(sqlcmd);
            if (priceListData.Rows.Count != 1)
            {
                throw new Exception("Unable to find price list with name = '" + priceListName + "'");
            }

            sqlcmd = @"SELECT WhseLink 
                        FROM WhseMst 
                        WHERE Code = '{0}' ";
            sqlcmd = string.Format(sqlcmd, EscapeSql(strWhseCode));
            // The throw expression fires when the scalar query returns null. Otherwise the scalar
            // is turned into text and parsed as the integer WhseLink.
            int iWhseLink = int.Parse((DatabaseContext.ExecuteCommandScalar(sqlcmd) ?? throw new Exception("Unable to find warehouse with code '" + strWhseCode + "'")).ToString());

            sqlcmd = @"IF NOT EXISTS (SELECT 1 FROM _etblPriceListPrices WHERE iPriceListNameID = {0} AND iStockID = {1} AND iWarehouseID = {2})
                    BEGIN
                        INSERT INTO _etblPriceListPrices (iPriceListNameID, iStockID, iWarehouseID, bUseMarkup, fMarkupRate, fExclPrice, fInclPrice, dPLPricesTimeStamp, iMarkupOnCost, _etblPriceListPrices_iBranchID) 
                        VALUES                           ({0}             , {1}     , {2}         , {3}       , {4}        , {5}       , {6}       , GETDATE()         , 0            , 0                             ) 
                    END
                    ELSE
                        UPDATE _etblPriceListPrices SET fExclPrice = {5}, fInclPrice = {6} WHERE iPriceListNameID = {0} AND iStockID = {1} AND iWarehouseID = {2} ";
            // Argument order matches the placeholders in the upsert above, with iWhseLink taking
            // {2}.
            sqlcmd = string.Format(sqlcmd, priceListData.Rows[0].Field<int>("IdPriceListName"),
                       this.Id,iWhseLink, 0, 0, priceExcl, priceExcl * Vat.Rate);
            try
            {
                DatabaseContext.ExecuteCommandNonQuery(sqlcmd);
            }
            catch (Exception ex)
            {
                // Rewraps any failure as a plain Exception that carries only the original message.
                throw new Exception(ex.Message);
            }
        }

        #region Static Methods

        /// <summary>
        /// Throws, through the code constructor, when no single row matches, unlike FindByCode,
        /// which returns -1.
        /// </summary>
        public static InventoryItem GetByCode(string code)
        {
            return new InventoryItem(code);
        }
        /// <summary>
        /// The criteria text is appended as a raw WHERE clause. A blank or whitespace-only value
        /// leaves the clause off, and a null value throws when Trim is called.
        /// </summary>
        public static InventoryItem Get(string criteria)
        {
            string selectCommand = @"SELECT StockLink 
                           FROM StkItem ";

            if (criteria.Trim() != "")
                selectCommand += "WHERE " + criteria;

            // The StockLink returned is handed to the id constructor, which loads the full row and
            // throws if no single row matches it.
            return new InventoryItem(DatabaseContext.ExecuteCommand<int>(selectCommand));
        }
        public static int FastFindIdByCode(string code)
        {
            // The outer IsNull turns no matching row into -1, so a caller can test for a missing
            // code without catching an exception.
            return DatabaseContext.ExecuteCommand<int>(@"SELECT IsNull((SELECT StockLink 
                                          FROM StkItem 
                                          WHERE Code = '" + EscapeSql(code) + @"'), -1) ");
        }

        /// <summary>
        /// Returns the same id, or -1, as FastFindIdByCode.
        /// </summary>
        public static int FindByCode(string code)
        {
            return FastFindIdByCode(code);
        }
        #endregion

        /// <summary>
        /// The item row must be written before its warehouse contexts, because each context is
        /// re-linked to this instance below and saved only after that.
        /// </summary>
        public void Save()
        {
            // Writes the StkItem row, using StockLink as the key column.
            SaveToDB("StkItem", "StockLink");
            // Only warehouse-tracked items save their contexts. For those, reading
            // WarehouseContexts creates the collection if no context was ever added.
            if (IsWarehouseTracked)
            foreach (WarehouseContext whc in WarehouseContexts)
            {
                whc.InventoryItem = this; // a link added before the item's first save still holds id 0
                whc.Save();
            }
        }
    }
}
