// Stands in for the accounting system's SDK: inventory items, warehouses, stock quantities and costs,
// inventory adjustments, lots and serial numbers.
using System;

namespace Pastel.Evolution
{
    public class InventoryItem : BusinessObject
    {
        public InventoryItem() : base("StkItem", "StockLink") { }
        public InventoryItem(string code) : base("StkItem", "StockLink", "Code", code) { }
        public InventoryItem(int id) : base("StkItem", "StockLink", "StockLink", id) { }

        public static int FindByCode(string code) => FindByCode("StkItem", "StockLink", "Code", code);
        public static InventoryItem GetByCode(string code) => FindByCode(code) is int id && id != -1 ? new InventoryItem(id) : null;

        public string Code { get => Get<string>("Code"); set => Set("Code", value); }
        public string Description { get => Get<string>("Description_1"); set => Set("Description_1", value); }
        public string Description_2 { get => Get<string>("Description_2"); set => Set("Description_2", value); }
        public bool IsWarehouseTracked { get => Get<bool>("WhseItem"); set => Set("WhseItem", value); }
        public bool IsServiceItem { get => Get<bool>("ServiceItem"); set => Set("ServiceItem", value); }
        public bool AllowNegativeStock { get => Get<bool>("bAllowNegStock"); set => Set("bAllowNegStock", value); }
        public bool IsSerialTracked => Get<bool>("SerialItem");
        public InventoryGroup Group => new InventoryGroup(Get<string>("ItemGroup"));
        /// <summary>The group's stock account, 0 for an item without a group.</summary>
        internal int StockAccountID => Get<string>("ItemGroup") == "" ? 0 : Group.StockAccountID;

        /// <summary>Quantity on hand less reserved, over all warehouses, as stored now.</summary>
        public double QtyFree => Convert.ToDouble(Db.Scalar("SELECT Qty_On_Hand - ReservedQty FROM StkItem WHERE StockLink = @p0", LongID) ?? 0.0);
        /// <summary>The item's average cost; with cost per warehouse, its stock's value over its quantity in the warehouses (while it has stock).</summary>
        public double UnitCost => (Stock.CostPerWarehouse ? Db.Scalar(@"SELECT SUM(Q.QtyOnHand * C.AverageCost) / SUM(Q.QtyOnHand) FROM _etblStockQtys Q
            INNER JOIN _etblStockCosts C ON C.StockID = Q.StockID AND C.WhseID = Q.WhseID WHERE Q.StockID = @p0 AND Q.QtyOnHand > 0", LongID) : null) is object c
            ? Convert.ToDouble(c) : Stock.Cost(LongID, 0) ?? 0;
        /// <summary>The item's excl. price on the default price list.</summary>
        public double DefaultSellingPrice => Convert.ToDouble(Db.Scalar(
            "SELECT P.fExclPrice FROM _etblPriceListPrices P INNER JOIN _etblPriceListName N ON P.iPriceListNameID = N.IDPriceListName WHERE N.bDefault = 1 AND P.iStockID = @p0 AND P.iWarehouseID = 0",
            LongID) ?? 0.0);
        public TaxRate DefaultInvoicingTaxType => TaxCode("TTI");
        public TaxRate DefaultCreditNoteTaxType => TaxCode("TTC");
        public TaxRate DefaultGoodsReceivedTaxType => TaxCode("TTG");
        public TaxRate DefaultReturnToSupplierTaxType => TaxCode("TTR");
        private TaxRate TaxCode(string column) => Get<string>(column) == "" ? null : TaxRate.GetByCode(Get<string>(column));

        /// <summary>A new item gets its cost row (cost 0); a new warehouse item is also placed in every warehouse that takes new stock.</summary>
        public override void Save()
        {
            bool isNew = LongID == 0;
            base.Save();
            if (isNew)
                Db.Exec("INSERT INTO _etblStockCosts (StockID, WhseID) VALUES (@p0, 0)", LongID);
            if (isNew && IsWarehouseTracked)
                Db.Exec("INSERT INTO _etblStockDetails (StockID, WhseID, AllowNegStock) SELECT @p0, WhseLink, @p1 FROM WhseMst WHERE bAddNewStock = 1",
                        LongID, AllowNegativeStock);
        }
    }

    /// <summary>An inventory group; its stock account is where the group's stock is valued.</summary>
    public class InventoryGroup : BusinessObject
    {
        internal InventoryGroup(string code) : base("GrpTbl", "idGrpTbl", "StGroup", code) { }

        public int StockAccountID => Get<int>("StockAccLink");
    }

    public class Warehouse : BusinessObject
    {
        public Warehouse() : base("WhseMst", "WhseLink") { }
        public Warehouse(string code) : base("WhseMst", "WhseLink", "Code", code) { }
        internal Warehouse(int id) : base("WhseMst", "WhseLink", "WhseLink", id) { }

        public static int FindByCode(string code) => FindByCode("WhseMst", "WhseLink", "Code", code);
        public static Warehouse GetByCode(string code) => FindByCode(code) is int id && id != -1 ? new Warehouse(id) : null;

        public string Code { get => Get<string>("Code"); set => Set("Code", value); }
        /// <summary>Whether new warehouse items are placed in this warehouse.</summary>
        public bool AddNewStock { get => Get<bool>("bAddNewStock"); set => Set("bAddNewStock", value); }
    }

    /// <summary>An item in a warehouse; LongID is -1 when the item is not in that warehouse.</summary>
    public class WarehouseContext
    {
        private readonly InventoryItem item;
        private readonly int whseId;

        public WarehouseContext(InventoryItem item, Warehouse warehouse)
        {
            this.item = item;
            whseId = (int)warehouse.LongID;
            LongID = Db.Id("SELECT idStockDetails FROM _etblStockDetails WHERE StockID = @p0 AND WhseID = @p1", item.LongID, whseId);
        }

        public long LongID { get; }
        /// <summary>Quantity on hand less reserved in the warehouse (for an item kept without warehouses, the item's own).</summary>
        public double QtyFree => Convert.ToDouble(Db.Scalar("SELECT QtyOnHand - QtyReserved FROM _etblStockQtys WHERE StockID = @p0 AND WhseID = @p1",
                                                           item.LongID, item.IsWarehouseTracked ? whseId : 0) ?? 0.0);
        /// <summary>The warehouse's average cost, else the item's.</summary>
        public double UnitCost => Stock.Cost(item.LongID, whseId) ?? item.UnitCost;
    }

    public enum InventoryOperation { Increase, Decrease }

    /// <summary>An inventory adjustment: posted as a stock movement with its stock and GL rows.</summary>
    public class InventoryTransaction
    {
        public InventoryItem InventoryItem { get; set; }
        public Warehouse Warehouse { get; set; }
        public DateTime Date { get; set; } = DateTime.Today;
        public double Quantity { get; set; }
        public TransactionCode TransactionCode { get; set; }
        public InventoryOperation Operation { get; set; }
        public GLAccount OverrideDebitAccount { get; set; }
        public GLAccount OverrideCreditAccount { get; set; }
        public string Reference { get; set; }
        public string ExtOrderNo { get; set; }

        /// <summary>
        /// Moves the quantity in or out at the current cost and writes the PostST row and the two PostGL rows:
        /// the stock account against the transaction code's account, unless overridden.
        /// </summary>
        public void Post()
        {
            if (InventoryItem == null || TransactionCode == null) throw new Exception("An inventory transaction needs an item and a transaction code");
            if (Quantity <= 0) throw new Exception("The quantity of an inventory transaction must be more than 0");
            bool increase = Operation == InventoryOperation.Increase;
            string description = TransactionCode.Code + " " + InventoryItem.Code;
            double cost = Stock.Move(InventoryItem, Warehouse, increase ? Quantity : -Quantity, null, Date, "ADJ", TransactionCode.ID,
                                     Reference, ExtOrderNo, description, 0, 0);
            int stockAccount = InventoryItem.StockAccountID;
            int debit = (int)(OverrideDebitAccount?.LongID ?? (increase ? stockAccount : TransactionCode.GLAccountID));
            int credit = (int)(OverrideCreditAccount?.LongID ?? (increase ? TransactionCode.GLAccountID : stockAccount));
            Stock.PostGL(debit, Date, "ADJ", TransactionCode.ID, Reference, description, Quantity * cost, 0, 0, 0);
            Stock.PostGL(credit, Date, "ADJ", TransactionCode.ID, Reference, description, 0, Quantity * cost, 0, 0);
        }
    }

    /// <summary>A transaction code (TrCodes): its short code and the GL account it posts against.</summary>
    public class TransactionCode : BusinessObject
    {
        public TransactionCode(int id) : base("TrCodes", "idTrCodes", "idTrCodes", id) { }
        /// <summary>The code of the module (TrCodes.iModule); throws when the module has no such code.</summary>
        protected TransactionCode(int module, string code)
            : this(Db.Id("SELECT idTrCodes FROM TrCodes WHERE Code = @p0 AND iModule = @p1", code ?? "", module) is int id && id != -1 ? id
                   : throw new Exception($"Transaction code '{code}' of module {module} not found")) { }

        public string Code => Get<string>("Code");
        internal int ID => (int)LongID;
        internal int GLAccountID => Get<int>("iGLAccountID");
    }

    public class Lot : BusinessObject
    {
        public Lot(int id) : base("_etblLotTracking", "idLotTracking", "idLotTracking", id) { }

        public static int Find(int stockItemId, string lotNo) =>
            Db.Id("SELECT idLotTracking FROM _etblLotTracking WHERE iStockID = @p0 AND cLotDescription = @p1", stockItemId, lotNo ?? "");
        public static int Find(string where) => Find("_etblLotTracking", "idLotTracking", where);
    }

    public static class SerialNumber
    {
        /// <summary>The first serial number the SQL condition selects (columns SNStockLink, SerialNumber, CurrentLoc 1 in stock / 2 sold / 3 returned, CurrentAccLink), or -1.</summary>
        public static int Find(string where) => Db.Id("SELECT idSerialNumber FROM SerialNumbers WHERE " + where);
    }

    /// <summary>Stock quantities, costs and the stock and GL posting rows.</summary>
    internal static class Stock
    {
        internal static double? Cost(long stockId, int whseId) =>
            Db.Scalar("SELECT AverageCost FROM _etblStockCosts WHERE StockID = @p0 AND WhseID = @p1", stockId, whseId) is object c ? Convert.ToDouble(c) : (double?)null;

        /// <summary>StDfTbl.bCostPerWarehouse: warehouse items keep a cost row per warehouse, else each item one with WhseID 0.</summary>
        internal static bool CostPerWarehouse => Convert.ToBoolean(Db.Scalar("SELECT bCostPerWarehouse FROM StDfTbl") ?? false);

        /// <summary>
        /// Adds the signed quantity to the item in the warehouse (refusing negative stock unless allowed), averages an incoming
        /// unit cost into the item's cost (with cost per warehouse, the warehouse's), writes the PostST row and returns the unit
        /// cost the movement was valued at.
        /// </summary>
        internal static double Move(InventoryItem item, Warehouse warehouse, double qty, double? incomingCost, DateTime date, string id, int trCodeId,
                                    string reference, string orderNo, string description, long invNumKey, int projectId)
        {
            int whseId = 0;
            if (item.IsWarehouseTracked)
            {
                if (warehouse == null) throw new Exception($"Item '{item.Code}' needs a warehouse");
                whseId = (int)warehouse.LongID;
                if (new WarehouseContext(item, warehouse).LongID == -1)
                    throw new Exception($"Item '{item.Code}' does not exist in warehouse '{warehouse.Code}'");
            }
            // With cost per warehouse a warehouse item is costed in the warehouse, which until it has a cost row has the item's own cost.
            int costWhseId = whseId != 0 && CostPerWarehouse ? whseId : 0;
            double? whseCost = Cost(item.LongID, costWhseId);
            double cost = whseCost ?? Cost(item.LongID, 0) ?? 0;
            if (!item.IsServiceItem)
            {
                double onHand = Convert.ToDouble(Db.Scalar("SELECT QtyOnHand FROM _etblStockQtys WHERE StockID = @p0 AND WhseID = @p1", item.LongID, whseId) ?? 0.0);
                bool allowNegative = item.AllowNegativeStock || Convert.ToBoolean(Db.Scalar(
                    "SELECT AllowNegStock FROM _etblStockDetails WHERE StockID = @p0 AND WhseID = @p1", item.LongID, whseId) ?? false);
                if (onHand + qty < 0 && !allowNegative)
                    throw new Exception($"Insufficient quantity on hand of item '{item.Code}': {onHand} available, {-qty} needed");
                if (Db.Exec("UPDATE _etblStockQtys SET QtyOnHand = QtyOnHand + @p2 WHERE StockID = @p0 AND WhseID = @p1", item.LongID, whseId, qty) == 0)
                    Db.Exec("INSERT INTO _etblStockQtys (StockID, WhseID, QtyOnHand) VALUES (@p0, @p1, @p2)", item.LongID, whseId, qty);
                double itemQty = Convert.ToDouble(Db.Scalar("SELECT Qty_On_Hand FROM StkItem WHERE StockLink = @p0", item.LongID));
                Db.Exec("UPDATE StkItem SET Qty_On_Hand = Qty_On_Hand + @p1 WHERE StockLink = @p0", item.LongID, qty);
                if (incomingCost is double unitCost && qty > 0)
                {
                    double held = costWhseId == 0 ? itemQty : onHand;
                    cost = held + qty > 0 && held > 0 ? (held * cost + qty * unitCost) / (held + qty) : unitCost;
                    if (Db.Exec("UPDATE _etblStockCosts SET AverageCost = @p1, LatestCost = @p2 WHERE StockID = @p0 AND WhseID = @p3", item.LongID, cost, unitCost, costWhseId) == 0)
                        Db.Exec("INSERT INTO _etblStockCosts (StockID, WhseID, AverageCost, LatestCost) VALUES (@p0, @p3, @p1, @p2)", item.LongID, cost, unitCost, costWhseId);
                    cost = unitCost;
                }
                else if (whseCost == null && costWhseId != 0 && qty > 0)
                    Db.Exec("INSERT INTO _etblStockCosts (StockID, WhseID, AverageCost) VALUES (@p0, @p1, @p2)", item.LongID, costWhseId, cost);
            }
            Db.Exec(@"INSERT INTO PostST (AccountLink, WarehouseID, TxDate, Id, TrCodeID, Reference, Order_No, Description, Quantity, Cost, Debit, Credit, InvNumKey, ProjectID)
                      VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13)",
                    item.LongID, whseId, date, id, trCodeId, reference, orderNo, description, Math.Abs(qty), cost,
                    qty > 0 ? qty * cost : 0, qty < 0 ? -qty * cost : 0, invNumKey, projectId);
            return cost;
        }

        internal static void PostGL(int account, DateTime date, string id, int trCodeId, string reference, string description, double debit, double credit,
                                    long invNumKey, int projectId) =>
            Db.Exec(@"INSERT INTO PostGL (AccountLink, TxDate, Id, TrCodeID, Reference, Description, Debit, Credit, InvNumKey, ProjectID)
                      VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
                    account, date, id, trCodeId, reference, description, debit, credit, invNumKey, projectId);
    }
}
