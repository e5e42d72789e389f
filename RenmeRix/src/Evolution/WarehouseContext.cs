using System;
using System.Data;
using System.Linq;

namespace RenmeRix.Evolution
{
    /// <summary>
    /// Class to represent a Warehouse Stock Join Record
    /// </summary>
    public class WarehouseContext : FieldData
    {
        // Properties
        /// <summary>
        /// Id of the warehouse stock join
        /// </summary>
        public int Id
        {
            get { return this.GetField<int>("idWhseStk"); }
            set { this.SetField("idWhseStk", value); }
        }

        /// <summary>
        /// Id of the warehouse stock join
        /// </summary>
        public long LongId
        {
            get { return this.GetField<long>("idWhseStk"); }
            set { this.SetField("idWhseStk", value); }
        }

        /// <summary>
        /// InventoryItem entity, representing the inventory item.
        /// </summary>
        public InventoryItem InventoryItem
        {
            get
            {
                return new InventoryItem(this.GetField<int>("WHStockLink"));
            }
            set
            {
                this.SetField("WHStockLink", value.Id);
            }
        }

        /// <summary>
        /// Warehouse entity, representing the warehouse.
        /// </summary>
        public Warehouse Warehouse
        {
            get
            {
                return new Warehouse(this.GetField<int>("WHWhseID"));
            }
            set
            {
                this.SetField("WHWhseID", value.Id);
            }
        }

        // Constructor
        /// <summary>
        /// Empty constructor.  Auto populates with default values
        /// </summary>
        private WarehouseContext()
            : base()
        {
            this.RawFieldData = NewRawFieldData("WhseStk");
        }

        /// <summary>
        /// Entity constructor.  Takes an inventory item and a warehouse ID as parameters.
        /// </summary>
        /// <param name="item">Inventory item to link</param>
        /// <param name="warehouseId">Record ID of the warehouse to link</param>
        public WarehouseContext(InventoryItem item, int warehouseId)
            : base()
        {
            this.RawFieldData = NewRawFieldData("WhseStk");
            this.InventoryItem = item;
            this.Warehouse = new Warehouse(warehouseId);
        }

        /// <summary>
        /// Entity constructor.  Takes an inventory item and a warehouse as parameters.
        /// </summary>
        /// <param name="item">Inventory item to link</param>
        /// <param name="warehouse">Warehouse to link</param>
        public WarehouseContext(InventoryItem item, Warehouse warehouse)
            : base()
        {
            this.RawFieldData = NewRawFieldData("WhseStk");
            this.InventoryItem = item;
            this.Warehouse = warehouse;
        }

        /// <summary>
        /// Entity constructor.  Takes a record ID as a parameter.
        /// </summary>
        /// <param name="id">Record ID of warehouse stock join to load from database</param>
        public WarehouseContext(long id)
            : base()
        {
            DataTable results = DatabaseContext.ExecuteCommandDataTable(@"SELECT *
                        FROM WhseStk
                        WHERE IdWhseStk = '" + id.ToString() + @"' ");
            if (results != null && results.Rows.Count == 1)
            {
                this.RawFieldData = results.Rows[0];
            }
            else
            {
                throw new Exception("Unable to find inventory pack with Id = '" + id.ToString() + "'");
            }
        }

        // Methods
        /// <summary>
        /// Save the warehouse stock join data to the database
        /// </summary>
        public void Save()
        {
            this.SaveToDB("WhseStk", "IdWhseStk");
        }
    }
}
