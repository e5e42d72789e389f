using System;
using System.Data;
using System.Linq;
using BOM_Management;
using Pastel.Evolution;
using Xunit;

namespace Tests
{
    [Collection("SqlServer")]
    public class BOMTests
    {
        private readonly SqlStandIn server;
        public BOMTests(SqlStandIn server) => this.server = server;

        /// <summary>
        /// A new company: MASTER (1) = 2 x SUB (2) + 1 x RAW1 (3, from W2); SUB = 3 x RAW2 (4, from W1). Stock comes in on a
        /// purchase order: MASTER 5 at 10 into W1, RAW1 10 at 5 into W2 and 10 at 3 into W1, RAW2 20 at 3 into W1 and 20 at 1 into W2;
        /// so the cost per item (in the BOM's warehouse) is MASTER 10 (10), SUB 0 (0), RAW1 4 (5), RAW2 2 (3).
        /// GL accounts: 1 raw stock, 2 finished stock, 3 adjustments (transaction code 1).
        /// </summary>
        private void NewCompany(bool costPerWarehouse = false)
        {
            DatabaseContext.CreateConnection(server.Builder("Bom" + Guid.NewGuid().ToString("N")).ConnectionString);
            DatabaseContext.ExecuteCommandNonQuery(@"
                INSERT INTO WhseMst (Code) VALUES ('W1'), ('W2');
                INSERT INTO Accounts (Master_Sub_Account) VALUES ('RawStock'), ('FinStock'), ('Adjust');
                INSERT INTO GrpTbl (StGroup, StockAccLink) VALUES ('RAW', 1), ('FIN', 2);
                INSERT INTO TrCodes (iModule, Code, iGLAccountID) VALUES (0, 'ADJ', 3);
                INSERT INTO Vendor (Account) VALUES ('SUP');
                INSERT INTO StkItem (Code, ItemGroup, BomCode, WhseItem) VALUES ('MASTER', 'FIN', 'B', 1), ('SUB', 'FIN', 'B', 1), ('RAW1', 'RAW', NULL, 1), ('RAW2', 'RAW', NULL, 1);
                INSERT INTO BomMast (BomStockLink, BomStockCode) VALUES (1, 'MASTER'), (2, 'SUB');
                INSERT INTO BomComp (BomMasterKey, ComponentStockLink, ComponentIndex, ProductionQty, DefaultWhseID) VALUES (1, 2, 1, 2, 1), (1, 3, 2, 1, 2), (2, 4, 1, 3, 1);
                INSERT INTO _etblStockCosts (StockID) VALUES (1), (2), (3), (4);
                INSERT INTO _etblStockDetails (StockID, WhseID) VALUES (1, 1), (2, 1), (3, 2), (3, 1), (4, 1), (4, 2);");
            if (costPerWarehouse) DatabaseContext.ExecuteCommandNonQuery("UPDATE StDfTbl SET bCostPerWarehouse = 1");
            var order = new PurchaseOrder { Supplier = new Supplier(1) };
            foreach (var (code, whse, qty, cost) in new[] { ("MASTER", "W1", 5, 10), ("RAW1", "W2", 10, 5), ("RAW1", "W1", 10, 3), ("RAW2", "W1", 20, 3), ("RAW2", "W2", 20, 1) })
                order.Detail.Add(new OrderDetail { InventoryItem = new InventoryItem(code), Warehouse = new Warehouse(whse), Quantity = qty, ToProcess = qty, UnitCostPrice = cost });
            order.Process();
        }

        private static string Rows(string sql) =>
            string.Join("; ", DatabaseContext.ExecuteCommandDataTable(sql).Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)));

        /// <summary>Quantity and cost of each item, per warehouse quantities, and the number of stock and GL postings.</summary>
        private static string State() =>
            Rows("SELECT Qty_On_Hand, (SELECT AverageCost FROM _etblStockCosts WHERE StockID = StockLink) FROM StkItem ORDER BY StockLink") + " | " +
            Rows("SELECT StockID, WhseID, QtyOnHand FROM _etblStockQtys WHERE QtyOnHand <> 0 ORDER BY StockID, WhseID") + " | " +
            Rows("SELECT (SELECT COUNT(*) FROM PostST), (SELECT COUNT(*) FROM PostGL)");

        private static BOM Run(double qty, bool validateOnly)
        {
            var bom = new BOM("MASTER", qty) { TxDate = new DateTime(2026, 3, 2), ToWarehouse = "W1" };
            bom.Manufacture(validateOnly, 1, 1);
            return bom;
        }

        /// <summary>A new BOM's expansion of MASTER, one row per item as shown.</summary>
        private static string Expand(double qty, Func<DataRow, string> show)
        {
            var bom = new BOM("MASTER", qty);
            bom.PopulateBomComponents();
            return string.Join("; ", bom.BomComponents.Rows.Cast<DataRow>().Select(show));
        }

        [Fact]
        public void Expand_TwoLevelBom_ScalesQuantities_InBothCostModes()
        {
            foreach (bool perWarehouse in new[] { false, true })
            {
                NewCompany(perWarehouse);
                // item, scaled quantity, warehouse drawn from, manufacturing cost (leaf rows only)
                Assert.Equal(perWarehouse ? "MASTER 2  ; SUB 4 W1 ; RAW1 2 W2 10; RAW2 12 W1 36" : "MASTER 2  ; SUB 4 W1 ; RAW1 2 W2 8; RAW2 12 W1 24",
                             Expand(2, r => $"{r["ItemCode"]} {r["QtyToManufacture"]} {r["DrawFromWarehouse"]} {r["Manuf. Cost"]}"));
            }
        }

        [Fact]
        public void Expand_PerWarehouse_LineWithoutDefaultWarehouse_CostsZero()
        {
            NewCompany(true);
            // RAW1's line draws from no default warehouse, so it has no warehouse cost row.
            DatabaseContext.ExecuteCommandNonQuery("UPDATE BomComp SET DefaultWhseID = -1 WHERE ComponentStockLink = 3");
            Assert.Equal("MASTER 10; SUB 0; RAW1 0; RAW2 3", Expand(1, r => $"{r["ItemCode"]} {r["UnitCost"]}"));
        }

        [Fact]
        public void Manufacture_SubAssemblyUnderTwoParents_IsCountedOncePerBomLine()
        {
            NewCompany();
            // MASTER also takes 1 x SUB2 (5), and SUB2 = 1 x SUB.
            DatabaseContext.ExecuteCommandNonQuery(@"
                INSERT INTO StkItem (Code, ItemGroup, BomCode, WhseItem) VALUES ('SUB2', 'FIN', 'B', 1);
                INSERT INTO BomMast (BomStockLink, BomStockCode) VALUES (5, 'SUB2');
                INSERT INTO BomComp (BomMasterKey, ComponentStockLink, ComponentIndex, ProductionQty, DefaultWhseID) VALUES (3, 2, 1, 1, 1), (1, 5, 3, 1, 1);
                INSERT INTO _etblStockCosts (StockID) VALUES (5);
                INSERT INTO _etblStockDetails (StockID, WhseID) VALUES (5, 1);");
            // RAW2: 3 x (2 x 2 SUB under MASTER + 2 SUB under SUB2).
            Assert.Equal("MASTER 2; SUB 4; RAW1 2; SUB2 2; RAW2 18; SUB 2", Expand(2, r => $"{r["ItemCode"]} {r["QtyToManufacture"]}"));
            Assert.Equal("Success", Run(2, false).ErrorMessage);
            // SUB and SUB2 cost 3 x RAW2; MASTER's 5 at 10 plus 2 at 2 x SUB + RAW1 + SUB2 average to 94 / 7.
            Assert.Equal($"MASTER {94.0 / 7}; SUB 6; RAW1 4; SUB2 6; RAW2 2; SUB 6", Expand(1, r => $"{r["ItemCode"]} {r["UnitCost"]}"));
        }

        [Fact]
        public void Manufacture_PostsIssuesAndReceipts_AndStoresTheAverageCost()
        {
            foreach (bool perWarehouse in new[] { false, true })
            {
                NewCompany(perWarehouse);
                Assert.Equal("Success", Run(2, false).ErrorMessage);
                // SUB costs 3 x RAW2; MASTER's 5 at 10 plus 2 at 2 x SUB + RAW1 average to 82 / 7 (per warehouse: 2 x 9 + 5 give 96 / 7),
                // as the next expansion reads them.
                Assert.Equal(perWarehouse ? $"MASTER {96.0 / 7}; SUB 9; RAW1 5; RAW2 3" : $"MASTER {82.0 / 7}; SUB 6; RAW1 4; RAW2 2",
                             Expand(1, r => $"{r["ItemCode"]} {r["UnitCost"]}"));
                if (!perWarehouse) Assert.Equal($"7 {82.0 / 7}; 0 6; 18 4; 28 2 | 1 1 7; 3 1 10; 3 2 8; 4 1 8; 4 2 20 | 10 15", State());
                Assert.Equal("1 1 7; 2 1 0; 3 2 8; 3 1 10; 4 1 8; 4 2 20", Rows("SELECT WHStockLink, WHWhseID, WHQtyOnHand FROM WhseStk ORDER BY IdWhseStk"));
                // The components' value, 2 x RAW1 + 12 x RAW2, leaves the raw stock account for the finished stock account.
                Assert.Equal(perWarehouse ? "46 46" : "32 32",
                             Rows("SELECT SUM(CASE WHEN AccountLink = 1 THEN Credit - Debit END), SUM(CASE WHEN AccountLink = 2 THEN Debit - Credit END) FROM PostGL WHERE Id = 'ADJ'"));
            }
        }

        [Fact]
        public void Manufacture_ValidateOnly_LeavesTheDatabaseAsItWas()
        {
            NewCompany();
            string before = State();
            Assert.Equal("Success", Run(2, true).ErrorMessage);
            Assert.Equal(before, State());
        }

        [Fact]
        public void Manufacture_TooLittleStock_GivesInsufficientQuantity_AndUndoesTheIssues()
        {
            NewCompany();
            string before = State();
            // RAW1 (5 of 10) is issued first, then RAW2 needs 3 x 2 x 5 = 30 of 20.
            Assert.StartsWith("Insufficient quantity on hand of item: RAW2 in warehouse W1", Run(5, false).ErrorMessage);
            Assert.Equal(before, State());
        }
    }
}
