/*
 * Expands a bill of material from the Evolution company database into an in-memory table of
 * component lines and then posts the stock movements that manufacture it. Each constructor stores
 * a master code and quantity and calls Initialize, which sets up the BomComponents schema and
 * reads once whether costs are kept per warehouse; that flag picks both the SQL variant and how
 * new costs are written. PopulateBomComponents runs a recursive query, drops duplicate lines, and
 * uses ProductionQty to scale each line by the quantities of every assembly above it. Manufacture
 * calls PopulateBomComponents, then inside one database transaction issues raw components, builds
 * assemblies bottom-up while rolling their average cost, and commits or rolls back, reporting
 * through ErrorMessage.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using Pastel.Evolution;
using App = RenmeRix;
using System.Windows.Forms;
using System.Drawing;

namespace BOM_Management
{
    /// <summary>
    /// Holds one BOM master code and quantity, its expanded component table, and the outcome of the
    /// last Manufacture call.
    /// </summary>
    public class BOM
    {
        /// <summary>
        /// Set in Initialize from the company defaults table; true when costs are held per
        /// warehouse. It selects the cost source in the expansion query, which free quantity serves
        /// as the opening balance, and how many _etblStockCosts rows receive a new average cost.
        /// </summary>
        private bool CostPerWarehouse;
        /// <summary>
        /// Bom Code (aka BomStockCode)
        /// This is the external code associated with the Bill of Material
        /// </summary>
        public string BomStockCode { get; private set; }
		/// <summary>
		/// The transaction date to be associated with this BOM.
		/// </summary>
        public DateTime TxDate { get; set; }
		/// <summary>
		/// Warehouse Code where the final bom items will be placed
		/// </summary>
        public string ToWarehouse { get; set; }
        /// <summary>
        /// This is the number of BOMs to be processed.
        /// Therefore a decimal value would indicate that if an item is required x2 per BOM, 
        /// then the drawn down qty would be x2 the decimal value.
        /// </summary>
        public double QtyToManufacture;
        /// <summary>
        /// The expanded bom component items (requirements) to be processed
        /// </summary>
		public DataTable BomComponents;
        /// <summary>
        /// Address any error message that has been encountered.
        /// </summary>
        public string ErrorMessage { get; private set; }
        /// <summary>
        /// Reads BomItemCode and QtyToManufacture from the row; the quantity is parsed from its
        /// string form with the current culture, so a value that does not parse throws here.
        /// </summary>
        public BOM(DataRow dr)
        {
            BomStockCode = dr["BomItemCode"].ToString();
            QtyToManufacture = Double.Parse(dr["QtyToManufacture"].ToString());
            Initialize();
        }
        /// <summary>
        /// Both constructors end in Initialize, so the table schema and the costing mode are set
        /// before any other member is used.
        /// </summary>
        public BOM(string bomMasterCode, double qtyToManufacture)
        {
            this.BomStockCode = bomMasterCode;
            this.QtyToManufacture = qtyToManufacture;
            Initialize();
        }
        /// <summary>
        /// Creates an empty BomComponents with the columns PopulateBomComponents fills and
        /// Manufacture reads, then queries the costing mode.
        /// </summary>
        private void Initialize()
        {
            this.BomComponents = new DataTable();
            // Level is 0 for the master row and grows by one per nesting depth returned by the
            // recursive query.
            BomComponents.Columns.Add("Level", typeof(int));
            BomComponents.Columns.Add("ItemCode");
            BomComponents.Columns.Add("DrawFromWarehouse");
            BomComponents.Columns.Add("UnitCost", typeof(double));
            BomComponents.Columns.Add("ProductionQty", typeof(double));
            BomComponents.Columns.Add("QtyToManufacture", typeof(double));
            // ParentId holds the stock link of the item the line belongs to, 0 for the master row;
            // Manufacture matches it against ItemID to find an assembly's children.
            BomComponents.Columns.Add("ParentId", typeof(int));
            // Manuf. Cost is filled only for lines whose BomCode is neither C nor B and stays
            // DBNull for assembly rows.
            BomComponents.Columns.Add("Manuf. Cost", typeof(double));
            BomComponents.Columns.Add("BomCode");
            BomComponents.Columns.Add("ItemID", typeof(int));
            // Processed tracks which assembly lines Manufacture has already built.
            BomComponents.Columns.Add("Processed", typeof(bool));

            // The CASE reduces the flag to 1 or 0, so comparing the scalar's string form with "1"
            // gives the boolean.
            this.CostPerWarehouse = DatabaseContext.ExecuteCommandScalar("SELECT CASE WHEN S.bCostPerWarehouse = 1 THEN 1 ELSE 0 END FROM StDfTbl S").ToString() == "1";
            App.Log.Write($"We are using {(this.CostPerWarehouse ? "cost per warehouse" : "cost per item")}", "Initialize");
        }
        /// <summary>
        /// Rebuilds BomComponents from the database for BomStockCode and QtyToManufacture. Earlier
        /// rows are cleared first, so calling it again gives the same table rather than duplicates.
        /// </summary>
        public void PopulateBomComponents()
        {
            this.BomComponents?.Clear();
            // Single quotes are doubled because the code is spliced into a SQL string literal
            // below. A null code concatenates as an empty literal, matches no BomMast row, and
            // leaves the table empty.
            string safeBomStockCode = BomStockCode?.Replace("'", "''");
            // Bill of Material code parent (which we refer to [i.e. our grand parent]) and component parent stock link statements have
            // aliases: K for component parent and L for master parent
            // This is to account for where child items have a Bom defined but the item using the id is actually
            // the parent (e.g. anchor part has a child with children with child being a Bom)
            string cte = @"DECLARE @BomStockCode varchar(100) = '" + safeBomStockCode + @"';
                         WITH cte AS
                         (  
	                         SELECT S.Code AS [ComponentCode], M.BomStockCode AS [ParentCode], S.Description_1 AS [ComponentDescription], 
                                 CASE WHEN C.DefaultWhseID = -1 THEN '' ELSE (SELECT W.Code FROM WhseMst W WHERE W.WhseLink = C.DefaultWhseID) END AS [Default Warehouse], 
	                             IsNull(CASE WHEN S.iItemCostingMethod = 1 THEN K.LatestCost ELSE K.AverageCost END, 0) AS UnitCost,
		                         IsNull(S.BomCode, '') AS BomCode, C.ProductionQty, C.ComponentStockLink AS [ComponentStockLink], M.BomStockLink AS [ParentStockLink], C.ComponentIndex, 1 as [Level]
	                         FROM BomMast M INNER JOIN BomComp C
		                             ON M.BomID = C.BomMasterKey
		                             INNER JOIN StkItem S
		                             ON C.ComponentStockLink = S.StockLink	
		                             LEFT JOIN _etblStockCosts K
		                             ON S.StockLink = K.StockID
		                             --AND K.WhseID = C.DefaultWhseID --(This join results in too many 0 UnitCost column results)
	                         WHERE M.BomStockCode = @BomStockCode
	                         UNION ALL
	                         SELECT S.Code, M.BomStockCode, S.Description_1, 
                                     CASE WHEN C.DefaultWhseID = -1 THEN '' ELSE (SELECT W.Code FROM WhseMst W WHERE W.WhseLink = C.DefaultWhseID) END AS [Default Warehouse], 
		                             CASE WHEN S.iItemCostingMethod = 1 THEN K.LatestCost ELSE K.AverageCost END AS UnitCost,
		                             IsNull(S.BomCode, '') AS BomCode, C.ProductionQty, C.ComponentStockLink, M.BomStockLink, C.ComponentIndex, X.[Level] + 1
	                         FROM BomMast M INNER JOIN BomComp C
		                             ON M.BomID = C.BomMasterKey		
		                             INNER JOIN StkItem S
		                             ON C.ComponentStockLink = S.StockLink		
		                             INNER JOIN _etblStockCosts K
		                             ON S.StockLink = K.StockID
		                             --AND K.WhseID = C.DefaultWhseID
	                                     JOIN cte X ON X.ComponentStockLink = M.BomStockLink
                         )
                         SELECT M.BomStockCode AS [ComponentCode], '' AS [ParentCode], S.Description_1 AS [ComponentDescription], '' AS [Default Warehouse], 
	                             CASE WHEN S.iItemCostingMethod = 1 THEN K.LatestCost ELSE K.AverageCost END AS UnitCost, 
		                         S.BomCode, 1 AS ProductionQty, M.BomStockLink AS [ComponentStockLink], 0 AS [ParentStockLink], 0 AS ComponentIndex,  0 as [Level]
                         FROM BomMast M INNER JOIN StkItem S
					                             ON M.BomStockLink = S.StockLink
				                             LEFT JOIN _etblStockCosts K
				 	                             ON S.StockLink = K.StockID					    
                         WHERE M.BomStockCode = @BomStockCode
                         UNION ALL
                         SELECT *
                         FROM cte
                         ORDER BY ParentStockLink, ComponentIndex, [Level] ";
            // The default query costs items from _etblStockCosts, taking LatestCost when
            // iItemCostingMethod is 1 and AverageCost otherwise; the per-warehouse query below
            // replaces it and takes fAverageCost from WhseStk for the component's default
            // warehouse. Both return the master as a level 0 row with ParentStockLink 0,
            // ProductionQty 1 and ComponentIndex 0, followed by every recursive component line,
            // ordered by ParentStockLink, ComponentIndex and Level.
            if (this.CostPerWarehouse)
            {
                // Column names and order match the default query, so the loop below reads the
                // result the same way in either mode.
                cte = @"DECLARE @BomStockCode varchar(100) = '" + safeBomStockCode + @"';
                         WITH cte AS
                         (  
	                         SELECT S.Code AS [ComponentCode], M.BomStockCode AS [ParentCode], S.Description_1 AS [ComponentDescription], 
                                    CASE WHEN C.DefaultWhseID = -1 THEN '' ELSE (SELECT W.Code FROM WhseMst W WHERE W.WhseLink = C.DefaultWhseID) END AS [Default Warehouse], 
	                                (SELECT fAverageCost FROM WhseStk WHERE WHStockLink = C.ComponentStockLink AND WHWhseID = C.DefaultWhseID) AS UnitCost,
		                            IsNull(S.BomCode, '') AS BomCode, C.ProductionQty, C.ComponentStockLink AS [ComponentStockLink], M.BomStockLink AS [ParentStockLink], C.ComponentIndex, 1 as [Level]
	                         FROM BomMast M INNER JOIN BomComp C
		                            ON M.BomID = C.BomMasterKey
		                            INNER JOIN StkItem S
		                            ON C.ComponentStockLink = S.StockLink				   
	                         WHERE M.BomStockCode = @BomStockCode
	                         UNION ALL
	                         SELECT S.Code, M.BomStockCode, S.Description_1, 
                                    CASE WHEN C.DefaultWhseID = -1 THEN '' ELSE (SELECT W.Code FROM WhseMst W WHERE W.WhseLink = C.DefaultWhseID) END AS [Default Warehouse], 
		                            (SELECT fAverageCost FROM WhseStk WHERE WHStockLink = C.ComponentStockLink AND WHWhseID = C.DefaultWhseID) AS UnitCost,
		                            IsNull(S.BomCode, '') AS BomCode, C.ProductionQty, C.ComponentStockLink, M.BomStockLink, C.ComponentIndex, X.[Level] + 1
	                         FROM BomMast M INNER JOIN BomComp C
		                            ON M.BomID = C.BomMasterKey		
		                            INNER JOIN StkItem S
		                            ON C.ComponentStockLink = S.StockLink		
	                                  JOIN cte X ON X.ComponentStockLink = M.BomStockLink
                         )
                         SELECT M.BomStockCode AS [ComponentCode], '' AS [ParentCode], S.Description_1 AS [ComponentDescription], '' AS [Default Warehouse], 
	                             (SELECT DISTINCT K.fAverageCost FROM WhseStk K INNER JOIN BomComp C ON M.BomID = C.BomMasterKey WHERE K.WHStockLink = S.StockLink AND K.WHWhseID = C.DefaultWhseID) AS UnitCost,
		                         S.BomCode, 1 AS ProductionQty, M.BomStockLink AS [ComponentStockLink], 0 AS [ParentStockLink], 0 AS ComponentIndex,  0 as [Level]
                         FROM BomMast M INNER JOIN StkItem S
					                            ON M.BomStockLink = S.StockLink			       
                         WHERE M.BomStockCode = @BomStockCode
                         UNION ALL
                         SELECT *
                         FROM cte
                         ORDER BY ParentStockLink, ComponentIndex, [Level] ";
            }

            // Evolution provides the means of expanding the bill of material for us...
            DataTable componentData = DatabaseContext.ExecuteCommandDataTable(cte);
            // No rows means the code matched no BomMast row; BomComponents stays empty, and
            // Manufacture then posts nothing but still reports Success.
            if (componentData.Rows.Count == 0) return;

            // A sub-assembly under several parents is expanded once per parent; its own lines are kept once.
            var bomLines = new System.Collections.Generic.HashSet<string>();
            foreach (DataRow dr in componentData.Rows)
            {
                if (!bomLines.Add($"{dr["ParentStockLink"]} {dr["ComponentIndex"]}")) continue;
                DataRow nDr = BomComponents.NewRow();
                nDr["BomCode"] = dr["BomCode"].ToString();
                nDr["Processed"] = false;
                // Values are parsed from their string form with the current culture; a NULL
                // ProductionQty or Level becomes an empty string and makes the parse throw.
                double productionQty = double.Parse(dr["ProductionQty"].ToString());
                int Level = int.Parse(dr["Level"].ToString());
                int ParentStockLink = int.Parse(dr["ParentStockLink"].ToString());
                nDr["Level"] = Level;
                // The column was added as ItemID; DataRow name lookup falls back to a
                // case-insensitive match, so ItemId reaches the same column, as ParentId and
                // ParentID do elsewhere.
                nDr["ItemId"] = int.Parse(dr["ComponentStockLink"].ToString());
                nDr["ItemCode"] = dr["ComponentCode"].ToString();
                nDr["DrawFromWarehouse"] = dr["Default Warehouse"].ToString();
                // A NULL UnitCost (no cost row) counts as 0, as the first level's IsNull does.
                double unitCost = dr.IsNull("UnitCost") ? 0 : double.Parse(dr["UnitCost"].ToString());
                nDr["UnitCost"] = unitCost;
                nDr["ProductionQty"] = productionQty;
                nDr["ParentId"] = ParentStockLink;
                // ProductionQty returns how many of the parent item the whole run needs, so the
                // per-parent quantity times that gives the total draw. Example: master quantity 3,
                // a sub-assembly line of quantity 2, and a component of quantity 4 inside it give
                // 2 × 3 = 6 sub-assemblies and 4 × 6 = 24 of the component.
                double actualProductionQty = productionQty * ProductionQty(componentData, ParentStockLink, QtyToManufacture);
                // Must ensure that the final item in the list will be scaled by QtyToManufactured, but the rest only by
                // the actual production qty, hence, multiply by QtyToManufacture below...
                nDr["QtyToManufacture"] = (ParentStockLink == 0) ? QtyToManufacture : actualProductionQty;
                // C and B mark assembly lines, whose cost Manufacture rolls up from their
                // children, so only other lines get a manufacture cost here. Example: 24 units at
                // a unit cost of 1.5 give 36.
                if (dr["BomCode"].ToString() != "C" && dr["BomCode"].ToString() != "B")
                {
                    nDr["Manuf. Cost"] = actualProductionQty * unitCost;
                }
                BomComponents.Rows.Add(nDr);
            }
        }
        /// <summary>
        /// Returns the number of parentId items the whole run needs by walking up through assembly
        /// rows and multiplying their ProductionQty into total until parentId is 0. Example with
        /// master 10 at quantity 3 and sub-assembly 20 at quantity 2: the call for 20 finds row
        /// 10→20 and multiplies 2, then the call for 10 finds the master row, whose parent is 0,
        /// and multiplies 3, returning 6.
        /// </summary>
        private double ProductionQty(DataTable dt, int parentId, double bomQty, double total = 1)
        {
            if (parentId == 0) return total;

            // Only rows where parentId itself appears as a component with BomCode C or B match;
            // the level 0 master row matches only when the master's own BomCode is C or B.
            string filter = $"ComponentStockLink = {parentId} AND BomCode IN ('C', 'B') ";
            // If a stock item appears as an assembly in more than one place, the chains of its
            // distinct BOM lines are added up. If no assembly row matches, result is null and the
            // next line throws.
            return dt.Select(filter).GroupBy(r => $"{r["ParentStockLink"]} {r["ComponentIndex"]}").Select(g => g.First()).DefaultIfEmpty().Sum(result =>
            {
                int grandParentId = result.Field<int>("ParentStockLink");
                // The master row's own ProductionQty is 1, so at the top QtyToManufacture is used
                // as the multiplier instead.
                var multiplier = (grandParentId == 0) ? QtyToManufacture : result.Field<double>("ProductionQty");
                return ProductionQty(dt, grandParentId, bomQty, multiplier * total);
            });
        }
		
        /// <summary>
        /// transactionCodeId is used for every posting. The stock account of parentItemId's item group
        /// becomes the debit account for the component issues. Errors are not rethrown; callers
        /// must read ErrorMessage.
        /// </summary>
        public void Manufacture(bool validateOnly, int transactionCodeId, int parentItemId)
        {
            // The expansion runs before the try block, so an exception from the query or the row
            // parsing reaches the caller rather than ErrorMessage, and no transaction has been
            // started yet.
            PopulateBomComponents();
            // Now I have the items involved, all I have to do is add the totals...

            try
            {
                // Every posting and cost update below shares this transaction, so one failure
                // undoes them all and validateOnly can roll back a complete run.
                DatabaseContext.BeginTran();
                App.Log.NewLine();
                App.Log.Write($"{(validateOnly ? "Validating" : "Processing")} BOM: {BomStockCode}", "Manufacture");
                // All postings of one run share this reference: BOM followed by a year-to-second
                // stamp of the local time.
                string refx = String.Format("BOM{0:yyyyMMddHHmmss}", DateTime.Now);
                // First pass: issue every non-assembly line out of its default warehouse,
                // including the master row when its BomCode is neither C nor B.
                foreach (DataRow dr in BomComponents.Select("BomCode NOT IN ('C', 'B')"))
                {
                    string itemCode = dr.Field<string>("ItemCode");
                    string warehouseCode = dr.Field<string>("DrawFromWarehouse");
                    double unitCost = dr.Field<double>("UnitCost");
                    double qtyToManufacture = dr.Field<double>("QtyToManufacture");

                    App.Log.Write($"Adjusting {itemCode} in warehouse {warehouseCode} and qty {qtyToManufacture} out of stock...", "Manufacture");
                    InventoryItem item = new InventoryItem(itemCode);
                    Warehouse warehouse = new Warehouse(warehouseCode);
                    WarehouseContext itemWh = new WarehouseContext(item, warehouse);
                    // A shortfall stops the whole run unless the item permits negative stock or is
                    // a service item; the throw lands in the catch below, which rolls back issues
                    // already posted.
                    if (itemWh.QtyFree < qtyToManufacture && !item.AllowNegativeStock && !item.IsServiceItem)
                    {
                        throw new Exception($"Insufficient quantity on hand of item: {itemCode} in warehouse {warehouseCode}. Requested: {qtyToManufacture} Available: {itemWh.QtyFree}");
                    }

                    InventoryTransaction transaction = new InventoryTransaction();
                    transaction.InventoryItem = item;
                    transaction.Warehouse = warehouse;

                    transaction.Date = this.TxDate;
                    transaction.Quantity = qtyToManufacture;
                    transaction.TransactionCode = new TransactionCode(transactionCodeId);
                    transaction.Operation = InventoryOperation.Decrease;

                    // The debit side of every issue goes to the stock account of parentItemId's
                    // item group, whichever assembly the component sits under.
                    InventoryItem parentItem = new InventoryItem(parentItemId);
                    App.Log.Write($"Over-riding Debit account ID to: [{parentItem.Group.StockAccountID}]", "Manufacture");
                    transaction.OverrideDebitAccount = new GLAccount(parentItem.Group.StockAccountID);

                    transaction.Reference = refx;
                    transaction.ExtOrderNo = $"Component [{itemCode}] Out of Stock";
                    transaction.Post();
                }

                // Processed is reset so the build loop starts with every assembly line pending.
                foreach (DataRow dr in this.BomComponents.Rows)
                {
                    dr["Processed"] = false;
                }
                // Assemblies are built bottom-up: each pass handles only C and B lines that have
                // no pending C or B children, and the loop repeats until none remain.
                while (BomComponents.Select("BomCode IN ('C', 'B') AND Processed = 'False'").Length != 0)
                {
                    // Now add the stock going IN to the BOM and add these transactions...
                    foreach (DataRow dr in BomComponents.Select("BomCode IN ('C', 'B') AND Processed = 'False'"))
                    {
                        int itemId = int.Parse(dr["ItemID"].ToString());
                        // SELECT * FROM BomComponents WHERE ParentId = @ItemId AND BomCode IN ('C', 'B') AND Processed = 0
                        if (BomComponents.Select($"ParentID = {itemId} AND BomCode IN ('C', 'B') AND Processed = 'False'").Length == 0)
                        {
                            // SELECT @UnitCost = SUM(UnitCost * ProductionQty) FROM BomComponents WHERE ParentId = @ItemId
                            string itemCode = dr["ItemCode"].ToString();
                            // Every assembly, at any level, is received into and issued from
                            // ToWarehouse rather than its own default warehouse.
                            string warehouseCode = ToWarehouse;
                            int parentId = int.Parse(dr["ParentId"].ToString());

                            InventoryItem item = new InventoryItem(itemCode);
                            Warehouse warehouse = new Warehouse(warehouseCode);
                            WarehouseContext itemWh = new WarehouseContext(item, warehouse);
                            // Read before the receipt is posted, so it is the opening balance for
                            // the average-cost blend.
                            double qtyBoF = this.CostPerWarehouse ? itemWh.QtyFree : item.QtyFree;
                            double itemUnitCost = double.Parse(dr["UnitCost"].ToString());
                            // Per-unit cost of the assembly: each child line's UnitCost times its
                            // per-parent ProductionQty. Example: children 2 × 3.00 and 1 × 4.00
                            // give 10.00. Children that are assemblies already carry the new
                            // average written on an earlier pass.
                            double bomItemUnitCost = BomComponents.AsEnumerable().Where(i => i.Field<int>("ParentID") == itemId).Sum(i => i.Field<double>("UnitCost") * i.Field<double>("ProductionQty"));
                            double qtyToManufacture = dr.Field<double>("QtyToManufacture");

                            App.Log.Write($"Processing Bom Item: {itemCode}", "Manufacture");

                            InventoryTransaction transaction = new InventoryTransaction();
                            transaction.InventoryItem = item;
                            // Both the debit and credit overrides on the receipt point to the
                            // assembly's own group stock account.
                            transaction.OverrideDebitAccount = new GLAccount(item.Group.StockAccountID);
                            App.Log.Write($"Items Unit Cost is now: {transaction.InventoryItem.UnitCost}", "Manufacture");
                            transaction.Warehouse = new Warehouse(warehouseCode);

                            transaction.Date = this.TxDate;
                            transaction.Quantity = qtyToManufacture;
                            transaction.TransactionCode = new TransactionCode(transactionCodeId);
                            App.Log.Write($"Using Transaction Code: {transaction.TransactionCode.Code}", "Manufacture");
                            transaction.Operation = InventoryOperation.Increase;
                            App.Log.Write($"Over-riding Credit account ID to: [{item.Group.StockAccountID}]", "Manufacture");
                            transaction.OverrideCreditAccount = new GLAccount(item.Group.StockAccountID);

                            transaction.ExtOrderNo = $"Increase {itemCode}";
                            transaction.Reference = refx;
                            transaction.Post();

                            App.Log.Write("BOM Costs detailed", "Manufacture");
                            foreach (DataRow i in BomComponents.AsEnumerable().Where(i => i.Field<int>("ParentID") == itemId))
                            {
                                App.Log.Write($"Item: [{i.Field<string>("ItemCode")}] Line Total = {i.Field<double>("UnitCost") * i.Field<double>("ProductionQty")}", "Manufacture");
                            }
                            App.Log.Write($"Qty Before   = {qtyBoF} [{(this.CostPerWarehouse ? "in warehouse" : "of item (accross all warehouses)")}]", "Manufacture");
                            App.Log.Write($"Qty After    = {qtyToManufacture}", "Manufacture");
                            double curTotal = qtyBoF * itemUnitCost;
                            App.Log.Write($"Total Before {qtyBoF} * {itemUnitCost} = {curTotal}", "Manufacture");
                            double totalAfter = qtyToManufacture * bomItemUnitCost;
                            App.Log.Write($"Total After  {qtyToManufacture} * {bomItemUnitCost} = {totalAfter}", "Manufacture");
                            // Weighted average of stock on hand and the new receipt; a zero
                            // combined quantity divides by 1 instead. Example: 10 on hand at 5.00
                            // (50) plus 6 built at 8.00 (48) gives 98 / 16 = 6.125.
                            double aveUnitCost = (totalAfter + curTotal) / ((qtyToManufacture + qtyBoF) == 0 ? 1 : (qtyToManufacture + qtyBoF));
                            App.Log.Write($"Old AveUCst  = {itemUnitCost}", "Manufacture");
                            App.Log.Write($"New AveUCst ({totalAfter + curTotal})/({((qtyToManufacture + qtyBoF) == 0 ? 1 : (qtyToManufacture + qtyBoF))}) = {aveUnitCost}", "Manufacture");

                            // Invariant culture keeps a "." decimal separator in the SQL text
                            // whatever the machine's culture.
                            string sqlUnitCost = aveUnitCost.ToString(CultureInfo.InvariantCulture);
                            // The stored AverageCost is aveUnitCost, the value the in-memory
                            // row keeps. In per-warehouse mode only the
                            // ToWarehouse row is updated; otherwise every warehouse row of the
                            // item is updated.
                            if (this.CostPerWarehouse)
                            {
                                string sql = $"UPDATE _etblStockCosts SET AverageCost = {sqlUnitCost} WHERE StockID = {item.LongID} AND WhseID = {warehouse.LongID} ";
                                DatabaseContext.ExecuteCommandNonQuery(sql);
                                App.Log.Write($"Updated StkItems & Warehouse AverageCost to: {aveUnitCost}", "Manufacture");
                            }
                            else
                            {
                                string sql = $"UPDATE _etblStockCosts SET AverageCost = {sqlUnitCost} WHERE StockID = {item.LongID} ";
                                DatabaseContext.ExecuteCommandNonQuery(sql);
                                App.Log.Write($"Updated _etblStockCosts AverageCost to: {aveUnitCost}", "Manufacture");
                            }
                            // The row's UnitCost now holds the new average, which the parent's
                            // child-cost sum picks up when its own turn comes.
                            dr["UnitCost"] = aveUnitCost;

                            // A sub-assembly is received and then issued out again in the same
                            // quantity because it is consumed into its parent; only the top
                            // assembly remains in stock.
                            if (parentId != 0) // Not top level
                            {
                                App.Log.Write("Not yet at top level of BOM, adjust the current BOM we manufactured out of stock...", "Manufacture");
                                transaction = new InventoryTransaction();
                                transaction.InventoryItem = item;
                                App.Log.Write($"Items Unit Cost is now: {transaction.InventoryItem.UnitCost}", "Manufacture");
                                transaction.Warehouse = new Warehouse(warehouseCode);

                                transaction.Date = this.TxDate;
                                transaction.Quantity = qtyToManufacture;
                                transaction.TransactionCode = new TransactionCode(transactionCodeId);
                                transaction.Operation = InventoryOperation.Decrease;

                                App.Log.Write($"Over-riding Debit account ID to: [{item.Group.StockAccountID}]", "Manufacture");
                                transaction.OverrideDebitAccount = new GLAccount(item.Group.StockAccountID);

                                transaction.Reference = refx;
                                transaction.ExtOrderNo = $"Decrease {itemCode}";
                                transaction.Post();
                            }
                            else
                            {
                                App.Log.Write("Top level of BOM, no further adjustments to be made.", "Manufacture");
                            }
                            // Marking the row done lets its parent pass the pending-children check
                            // on a later pass of the while loop.
                            dr["Processed"] = true;
                        }
                    }
                }
                // Validation runs every posting and cost update and then rolls them all back, so
                // it reports the same errors a real run would.
                if(validateOnly)
                    DatabaseContext.RollbackTran();
                else 
                    DatabaseContext.CommitTran();
                ErrorMessage = "Success";
                App.Log.Write(ErrorMessage, Color.Green, "Manufacture", "", false);
            }
            catch (Exception ex)
            {
                // Rollback is attempted only while a transaction is pending; the message is then
                // stored for the caller rather than thrown.
                if (DatabaseContext.IsTransactionPending)
                    DatabaseContext.RollbackTran();
                ErrorMessage = ex.Message;
                App.Log.Write($"Error: {ErrorMessage}", Color.Red, "Manufacture", "", false);
            }

        }
    }
}
