/*
 * Wraps one row of _smtblServiceAsset as a FieldData record. A new instance stamps its creation
 * and purchase dates with the current time. The int and string constructors load a row by AutoIdx
 * or by cCode, and throw unless exactly one row matches. Most linked records have a plain int id
 * property and an object property. Each object getter builds a new object from the stored id on
 * every read, so each access is another lookup. Each object setter stores only the object's Id.
 * The usage-units and lifespan setters each write both of those columns. Save writes the row
 * through SaveToDB keyed on AutoIdx.
 */
using System;

namespace RenmeRix.Evolution
{
    // Purpose: this is the asset entity class. 
    public class ServiceAsset : FieldData
    {
        // Link to new service asset.
        public ServiceAsset()
        {
            RawFieldData = NewRawFieldData("_smtblServiceAsset");
            // CreationDate has a private setter, so this constructor is the only place it is
            // assigned. Both date setters store text in dd MMM yyyy form, which drops the time of
            // day, and the month abbreviation follows the current culture.
            CreationDate = DateTime.Now;
            PurchaseDate = DateTime.Now;
        }

        // Link to existing service asset.
        public ServiceAsset(int id)
        {
            // The id is embedded as a quoted literal; zero matches and several matches both throw
            // below.
            var dt = DatabaseContext.ExecuteCommandDataTable("SELECT * FROM _smtblServiceAsset WHERE AutoIdx = '" + id.ToString() + "' ");

            if (dt != null && dt.Rows.Count == 1)
            {
                RawFieldData = dt.Rows[0];
            }

            else
                throw new Exception("Unable to find service asset with id '" + id.ToString() + "'");
        }

        // Link to existing service asset based on code.
        public ServiceAsset(string code)
        {
            // The code is quote-doubled by EscapeSql before it is placed in the literal, and
            // exactly one row must match.
            var dt = DatabaseContext.ExecuteCommandDataTable("SELECT * FROM _smtblServiceAsset WHERE cCode = '" + EscapeSql(code) + "' ");

            if (dt != null && dt.Rows.Count == 1)
            {
                RawFieldData = dt.Rows[0];
            }

            else
                throw new Exception("Unable to find service asset with code '" + code + "'");
        }

        private static string EscapeSql(string value)
        {
            // For example, O'Neil becomes O''Neil. Null stays null, which string concatenation
            // turns into an empty literal.
            return value == null ? null : value.Replace("'", "''");
        }

        // Unique id.
        public int Id { get => GetField<int>("AutoIdx"); set => SetField("AutoIdx", value); }

        // Asset code
        public string Code { get => GetField<string>("cCode"); set => SetField("cCode", value); }

        // Asset description.
        public string Description { get => GetField<string>("cDescription"); set => SetField("cDescription", value); }

        // Is the asset currently active?
        public bool Active { get => GetField<bool>("bActive"); set => SetField("bActive", value); }

        // Asset Inventory Id
        public int InventoryId { get => GetField<int>("iStockID"); set => SetField("iStockID", value); }

        // Asset Inventory Item
        public InventoryItem InventoryItem { get => new InventoryItem(GetField<int>("iStockID")); set => SetField("iStockID", value.Id); }

        // Serial number for the asset.
        public string Serial { get => GetField<string>("cSerialNo"); set => SetField("cSerialNo", value); }

        // Asset class id.
        public int ClassId { get => GetField<int>("cClassID"); set => SetField("cClassID", value); }

        // Asset class.
        public ServiceClass Class
        {
            // Builds a new ServiceClass from the stored id on every read, so two reads give two
            // separate objects and two lookups.
            get => new ServiceClass(GetField<int>("cClassID"));
            set
            {
                // A null value leaves cClassID unchanged instead of clearing it; set ClassId
                // directly to store a different id. The other object setters that check for null
                // behave the same way.
                if (value != null)
                {
                    SetField("cClassID", value.Id);
                }
            }
        }

        // Asset make id.
        public int MakeId { get => GetField<int>("cMakeID"); set => SetField("cMakeID", value); }

        // Asset make.
        public ServiceMake Make
        {
            // Like Class, this is rebuilt from cMakeID on each read; the make and the model are
            // stored as independent ids and are not checked against each other here.
            get => new ServiceMake(GetField<int>("cMakeID"));
            set
            {
                if (value != null)
                {
                    SetField("cMakeID", value.Id);
                } 
            }
        }

        // Asset model id.
        public int ModelId { get => GetField<int>("cModelID"); set => SetField("cModelID", value); }

        // Asset model.

        public ServiceModel Model
        {
            get => new ServiceModel(GetField<int>("cModelID"));
            set
            {
                if (value != null)
                {
                    SetField("cModelID", value.Id);
                }
            }
        }

        // Asset service area id
        public int ServiceAreaId { get => GetField<int>("iAreaId"); set => SetField("iAreaId", value); }
 
        // Asset service area

        public ServiceArea ServiceArea
        {
            get => new ServiceArea(GetField<int>("iAreaId"));
            set
            {
                if (value != null)
                {
                    SetField("iAreaId", value.Id);
                }
            }
        }

        // Usage of the asset.
        public double Usage { get => GetField<double>("fUsageUnits"); set => SetField("fUsageUnits", value); }

        // Asset usage units id
        public int UsageUnitsId
        {
            get => GetField<int>("iUsageUnitsId");
            set
            {
                // The same value is also written to the lifespan column. For example, setting 5
                // here writes 5 to both iUsageUnitsId and iLifespanId.
                SetField("iUsageUnitsId", value);
                SetField("iLifespanId", value);
            }
        }

        // Asset usage units.
        public ServiceUnits UsageUnits
        {
            get => new ServiceUnits(GetField<int>("iUsageUnitsId"));
            set
            {
                // A non-null units object writes its Id to both the usage-units and lifespan
                // columns, the same pair that UsageUnitsId writes.
                if (value != null)
                {
                    SetField("iUsageUnitsId", value.Id);
                    SetField("iLifespanId", value.Id);
                }
            }
        }

        // Asset life span id.
        public int LifeSpanId
        {
            get => GetField<int>("iLifeSpanId");
            set
            {
                // This is the reverse coupling: a lifespan id is also written as the usage-units
                // id. Whichever of the four unit setters runs last decides both columns.
                SetField("iLifeSpanId", value);
                SetField("iUsageUnitsId", value);
            }
        }

        // Life span.

        public ServiceUnits LifeSpan
        {
            // Reads the lifespan column, which every unit setter writes together with the
            // usage-units column.
            get => new ServiceUnits(GetField<int>("iLifeSpanId"));
            set
            {
                if (value != null)
                {
                    SetField("iLifeSpanId", value.Id);
                    SetField("iUsageUnitsId", value.Id);
                }
            }
        }

        // Default technician id.

        public int TechnicianId { get => GetField<int>("iDefaultWorkerId"); set => SetField("iDefaultWorkerId", value); }

        // Default technician

        public ServiceTechnician Technician
        {
            get => new ServiceTechnician(GetField<int>("iDefaultWorkerId"));
            set
            {
                if (value != null)
                {
                    SetField("iDefaultWorkerId", value.Id);
                }
            }
        }
        // Asset status id

        public int AssetStatusId { get => GetField<int>("iStatusId"); set => SetField("iStatusId", value); }

        // Asset status.

        public ServiceAssetStatus AssetStatus
        {
            get => new ServiceAssetStatus(GetField<int>("iStatusId"));
            set
            {
                if (value != null)
                {
                    SetField("iStatusId", value.Id);
                }
            }
        }

        // Customer Id

        public int CustomerId { get => GetField<int>("iCustomerId"); set => SetField("iCustomerId", value); }

        // Customer

        public Customer Customer
        {
            // Unlike SalesOrder.Customer, there is no zero check here. The stored id, even 0, goes
            // straight to the Customer constructor on every read.
            get => new Customer(GetField<int>("iCustomerId"));
            set
            {
                if (value != null)
                {
                    SetField("iCustomerId", value.Id);
                } 
            }
        }

        // Billing customer id

        public int BillingCustomerId { get => GetField<int>("iBillingCustomerId"); set => SetField("iBillingCustomerId", value); }

        // Billing customer

        public Customer BillingCustomer
        {
            // The billing customer has its own column, so it can differ from the asset's customer
            // and from the warranty customer.
            get => new Customer(GetField<int>("iBillingCustomerId"));
            set
            {
                if (value != null)
                {
                    SetField("iBillingCustomerId", value.Id);
                }
            }
        }

        // Warrany customer id

        public int WarrantyCustomerId { get => GetField<int>("iWarrantyCustomerId"); set => SetField("iWarrantyCustomerId", value); }

        // Warranty customer.

        public Customer WarrantyCustomer
        {
            get => new Customer(GetField<int>("iWarrantyCustomerId"));
            set
            {
                if (value != null)
                {
                    SetField("iWarrantyCustomerId", value.Id);
                }
            }
        }

        // Rep id.

        public int RepId { get => GetField<int>("iWorkerId"); set => SetField("iWorkerId", value); }

        // Rep.

        public SalesRep Rep
        {
            // The rep is stored in iWorkerId, a separate column from the default technician's
            // iDefaultWorkerId.
            get => new SalesRep(GetField<int>("iWorkerId"));
            set
            {
                if (value != null)
                {
                    SetField("iWorkerId", value.Id);
                } 
            }
        }

        // Asset location

        public string AssetLocation { get => GetField<string>("cLocation"); set => SetField("cLocation", value); }

        // The date when the asset was created

        public DateTime CreationDate { get => GetField<DateTime>("dCreationDate"); private set => SetField("dCreationDate", value.ToString("dd MMM yyyy")); }

        // The date that the asset was purchased

        public DateTime PurchaseDate { get => GetField<DateTime>("dDateOfPurchase"); set => SetField("dDateOfPurchase", value.ToString("dd MMM yyyy")); }

        #region Static Methods
        public static ServiceAsset GetByCode(string code)
        {
            // Delegates to the code constructor, so an unknown code throws rather than returning
            // null.
            return new ServiceAsset(code);
        }

        public static int FastFindIdByCode(string code)
        {
            // Returns -1 when no asset has the code, so callers can test for existence without
            // catching an exception. Only the id is read, not the whole row.
            return DatabaseContext.ExecuteCommand<int>(@"SELECT IsNull((SELECT AutoIdx 
                                       FROM _smtblServiceAsset 
                                       WHERE cCode = '" + EscapeSql(code) + @"'), -1) ");
        }
        #endregion

        public void Save()
        {
            // No linked id is looked up or checked before SaveToDB is called, so the row is
            // written with the ids exactly as they are set.
            SaveToDB("_smtblServiceAsset", "AutoIdx");
        }

    }
}
