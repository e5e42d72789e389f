/*
 * Represents one sales order line in _btblInvoiceLines and validates it against its parent
 * SalesOrder before saving. The related item, warehouse and tax type are stored as ids and rebuilt
 * as new objects on each read, so Save creates several InventoryItem instances. Setting the item
 * or the tax type also copies the related flags or rate into the line. Parent must be set directly
 * or passed to Save, because Save fills iInvoiceID and the default tax type from it.
 */
using System;
using System.Data;

namespace RenmeRix.Evolution
{
    public class OrderDetail : FieldData
    {
        /// <summary>
        /// The document this line belongs to. Save uses it for iInvoiceID, the default tax type and
        /// the currency check.
        /// </summary>
        public SalesOrder Parent;

        public OrderDetail()
        {
            RawFieldData = NewRawFieldData("_btblInvoiceLines");
        }

        public OrderDetail(long id)
        {
            DataTable dt = DatabaseContext.ExecuteCommandDataTable("SELECT * FROM _btblInvoiceLines WHERE idInvoiceLines = " + id.ToString());
            if (dt != null && dt.Rows.Count == 1) RawFieldData = dt.Rows[0];
            else throw new Exception("Unable to find sales order line with id = '" + id.ToString() + "'");
        }

        public InventoryItem InventoryItem
        {
            get
            {
                int itemId = GetField<int>("iStockCodeID");
                // An iStockCodeID of 0 means no item, and null is returned instead of a lookup.
                if (itemId == 0) return null; else return new InventoryItem(itemId);
            }
            set
            {
                // The serial and warehouse flags are copied from the item at assignment time. A
                // null value throws on value.Id.
                SetField("iStockCodeID", value.Id);
                SetField("bIsSerialItem", value.IsSerialItem);
                SetField("bIsWhseItem", value.IsWhseItem);
            }
        }
        public Warehouse Warehouse
        {
            get
            {
                int warehouseId = GetField<int>("iWarehouseID");
                // A warehouse id of 0 is treated as no warehouse, which Save checks against the
                // item's IsWhseItem.
                if (warehouseId == 0) return null; else return new Warehouse(warehouseId);
            }
            set { SetField("iWarehouseID", value.Id); }
        }


        public string Description
        {
            get { return GetField<string>("cDescription"); }
            set { SetField("cDescription", value); }
        }

        public double UnitCostPrice
        {
            get { return GetField<double>("fUnitCost"); }
            set { SetField("fUnitCost", value); }
        }


        public int LineID
        {
            get { return GetField<int>("iLineID"); }
            set { SetField("iLineID", value); }
        }

        public long Id
        {
            // The column is read as int and widened to long.
            get { return GetField<int>("idInvoiceLines"); }
            set { SetField("idInvoiceLines", value); }
        }

        public long ID
        {
            get { return GetField<int>("idInvoiceLines"); }
            set { SetField("idInvoiceLines", value); }
        }

        public string ServiceManagerProjectCode
        {
            set
            {
                try
                {
                    // The project code is compared with leading and trailing spaces removed on
                    // both sides, and quotes are doubled. Any failure, including a null value or a
                    // code no project has, is thrown naming the code; iLineProjectID is left as it was.
                    int projectId = DatabaseContext.ExecuteCommand<int>("SELECT ProjectLink FROM Project WHERE LTRIM(RTRIM(ProjectCode)) = '" + value.Trim().Replace("'", "''") + "'");
                    this.SetField("iLineProjectID", projectId);
                }
                catch (Exception ex)
                {
                    throw new Exception("Unable to find project with code '" + value + "'", ex);
                }
            }
        }

        public int ServiceManagerProjectId
        {
            get
            {
                try
                {
                    // Returns 0 if reading the column throws.
                    return this.GetField<int>("iLineProjectID");
                }
                catch
                {
                    return 0;
                }

            }
        }


        public double Quantity
        {
            get { return GetField<double>("fQuantity"); }
            set
            {
                // Both columns always receive the same value.
                SetField("fQuantity", value);
                SetField("fQuantityUR", value);
            }
        }


        public TaxType TaxType
        {
            get
            {
                int taxTypeId = GetField<int>("iTaxTypeID");
                // A tax type id of 0 counts as unset, and Save then fills it from the parent's
                // defaults.
                if (taxTypeId == 0) return null; else return new TaxType(taxTypeId);
            }
            set
            {
                SetField("iTaxTypeID", value.Id);
                // The rate is copied when the tax type is assigned, so a later change to the tax
                // type's rate is not reflected in this line.
                SetField("fTaxRate", value.TaxRate);
            }
        }

        #region Methods
        public void Save(SalesOrder DocumentLink = null)
        {
            // A passed document replaces any earlier Parent. With neither one set, the save is
            // refused.
            if (DocumentLink != null) this.Parent = DocumentLink;
            if (this.Parent == null)
            {
                throw new Exception("You are unable to save a order detail record without linking it to a document");
            }

            // The line is linked to its document before validation runs. If a later check throws,
            // this field and the default tax type remain changed in memory.
            this.SetField("iInvoiceID", this.Parent.Id);

            if (this.TaxType == null)
            {
                // Falls back along the parent's order defaults to the inventory tax type of the
                // transaction code's tax account.
                this.TaxType = Parent.orderDefaults.TransactionCode.TaxAccount.InvTaxType;
            }

            // Validate Inventory Item.
            if (this.InventoryItem == null)
            {
                throw new Exception("Inventory document detail record requires an item.");
            }

            //Validate Warehouse.            
            if (this.InventoryItem.IsWhseItem)
            {
                // Warehouse-tracked items must have a warehouse, and other items must not have
                // one.
                if (this.Warehouse == null)
                {
                    throw new Exception("No Warehouse specified for Warehouse Item '" + this.InventoryItem.Code + "'");
                }
            }
            else
            {
                if (this.Warehouse != null)
                {
                    throw new Exception("Inventory item '" + this.InventoryItem.Code + "' is not warehouse-tracked.");
                }
            }

            if (this.Description.Trim() == string.Empty)
            {
                // A blank description is filled from the item.
                this.Description = this.InventoryItem.Description;
            }

            if (this.UnitCostPrice == 0)
            {
                // A zero cost is taken to mean unset and is replaced by the item's AveUCst.
                this.UnitCostPrice = this.InventoryItem.AveUCst;
            }

            if (Parent.Customer.IsForeignCurrencyAccount)
            {
                throw new Exception("Foreign Currency Customers not yet supported");
            }
            // Uses the local unit cost rounded to 2 places. Math.Round rounds halves to even, so
            // 2.125 becomes 2.12.
            this.SetField("fUnitCostForeign", System.Math.Round(this.UnitCostPrice, Defaults.CURRENCY_PRECISION));
            SaveToDB("_btblInvoiceLines", "idInvoiceLines");
        }

        #endregion


    } //OrderDetail
} //RenmeRix.Evolution
