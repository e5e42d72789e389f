/*
 * Wraps one bill-of-materials component row in BomComp. BomMasterKey links it to its parent bill.
 * The row is loaded by BomComponentKey or started blank, edited through the properties and written
 * back by Save. The linked stock item is stored only as an id and is turned into an InventoryItem
 * each time it is read.
 */
using System;
using System.Data;

namespace RenmeRix.Evolution
{
    public class BomComponent : FieldData
    {
		#region Methods

        public BomComponent()
        {
            RawFieldData = NewRawFieldData("BomComp");
        }

        public BomComponent(int id)
        {
            // Looks up by BomComponentKey. Anything other than exactly one row throws.
            DataTable dt = DatabaseContext.ExecuteCommandDataTable(
                  "SELECT *"
                + "\r\n                        FROM BomComp"
                + "\r\n                        WHERE BomComponentKey = '" + id.ToString() + "' ");
            if (dt != null && dt.Rows.Count == 1) RawFieldData = dt.Rows[0];
            else throw new Exception("Unable to find BOM Component with ID '" + id.ToString() + "'");
        }
		#endregion


		#region Properties


        public int Id
        {
            get { return GetField<int>("BomComponentKey"); }
            set { SetField("BomComponentKey", value); }
        }

        public int ParentId
        {
            get { return GetField<int>("BomMasterKey"); }
            set { SetField("BomMasterKey", value); }
        }

        public string Description
        {
            get { return GetField<string>("Description"); }
            set { SetField("Description", value); }
        }

        public InventoryItem InventoryItem
        {
            // Every read builds a new InventoryItem from ComponentStockLink, so changes to a
            // returned item are not kept in this component.
            get { return new InventoryItem(GetField<int>("ComponentStockLink")); }
            // Only the item's Id is stored. A null value throws NullReferenceException.
            set { SetField("ComponentStockLink", value.Id); }
        }

        public int ComponentIndex
        {
            get { return GetField<int>("ComponentIndex"); }
            set { SetField("ComponentIndex", value); }
        }

        public double ProductionQty
        {
            get { return GetField<double>("ProductionQty"); }
            set { SetField("ProductionQty", value); }
        }

        public string UnitOfMeasure
        {
            get { return GetField<string>("UnitOfMeasure"); }
            set { SetField("UnitOfMeasure", value); }
        }

        public double UnitCost
        {
            get { return GetField<double>("UnitCost"); }
            set { SetField("UnitCost", value); }
        }

        /// <summary>
        /// Computed on every read and never stored. For example, UnitCost 2.5 times ProductionQty 4
        /// gives 10.
        /// </summary>
        public double TotalCost
        {
            get { return UnitCost * ProductionQty;}
        }

        public int DefaultWhseId
        {
            get { return GetField<int>("DefaultWhseID"); }
            set { SetField("DefaultWhseID", value); }
        }

        public double BreakAllocCostPerc
        {
            get { return GetField<double>("fBreakAllocCostPerc"); }
            set { SetField("fBreakAllocCostPerc", value); }
        }



		#endregion


       
		#region Methods
        public void Save()
        {
            // BomComponentKey is the key column passed for the write.
            SaveToDB("BomComp", "BomComponentKey");
        }
		#endregion
    } //BomComponent
} //RenmeRix.Evolution
