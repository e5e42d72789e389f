/*
 * The warehouse links (WhseStk rows) of one inventory item; empty for an item not yet saved.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace RenmeRix.Evolution
{
    public class WarehouseContextCollection : List<WarehouseContext>
    {
        public WarehouseContextCollection(InventoryItem item)
        {
            if (item.Id == 0)
                return;
            SqlCommand cmd = new SqlCommand("SELECT IdWhseStk FROM WhseStk WHERE WHStockLink = @id ORDER BY IdWhseStk");
            cmd.Parameters.AddWithValue("@id", item.Id);
            foreach (DataRow row in DatabaseContext.ExecuteCommandDataTable(cmd).Rows)
                Add(new WarehouseContext(Convert.ToInt64(row[0])));
        }
    }
}
