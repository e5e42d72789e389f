// Stands in for the accounting system's SDK: sales and purchase documents (InvNum with its
// _btblInvoiceLines), saved with their lines and processed into stock, GL and account postings.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Pastel.Evolution
{
    /// <summary>
    /// A document in InvNum. DocType: 0 invoice, 1 credit note, 2 goods received, 3 return to supplier, 4 sales order,
    /// 5 purchase order; DocState: 1 open, 3 partly processed, 4 processed.
    /// </summary>
    public abstract class OrderDocument : BusinessObject
    {
        public List<OrderDetail> Detail { get; } = new List<OrderDetail>();

        protected OrderDocument(int newDocType) : base("InvNum", "AutoIndex") { Set("DocType", newDocType); }

        protected OrderDocument(long id, int docType) : base("InvNum", "AutoIndex", "AutoIndex", id)
        {
            if (Get<int>("DocType") != docType) throw new Exception($"Document {id} is not a {GetType().Name}");
            foreach (DataRow line in Db.Table("SELECT idInvoiceLines FROM _btblInvoiceLines WHERE iInvoiceID = @p0 ORDER BY iLineID", id).Rows)
                Detail.Add(new OrderDetail(Db.Get<int>(line, "idInvoiceLines")));
        }

        public int AccountID => Get<int>("AccountID");
        public int OrderStatusID { get => Get<int>("iOrderStatusID"); set => Set("iOrderStatusID", value); }
        public double ExchangeRate { get => Get<double>("fExchangeRate"); set => Set("fExchangeRate", value); }
        public string OrderNo { get => Get<string>("OrderNum"); set => Set("OrderNum", value); }
        public string Description { get => Get<string>("Description"); set => Set("Description", value); }
        public string ExternalOrderNo { get => Get<string>("ExtOrderNum"); set => Set("ExtOrderNum", value); }
        public string TaxNumber { get => Get<string>("cTaxNumber"); set => Set("cTaxNumber", value); }
        public DateTime InvoiceDate { get => Get<DateTime>("InvDate"); set => Set("InvDate", value); }
        public DateTime OrderDate { get => Get<DateTime>("OrderDate"); set => Set("OrderDate", value); }
        public DateTime DeliveryDate { get => Get<DateTime>("DeliveryDate"); set => Set("DeliveryDate", value); }
        public DateTime DueDate { get => Get<DateTime>("DueDate"); set => Set("DueDate", value); }
        public TaxMode TaxMode { get => Get<bool>("TaxInclusive") ? TaxMode.Inclusive : TaxMode.Exclusive; set => Set("TaxInclusive", value == TaxMode.Inclusive); }
        public int ProjectID { get => Get<int>("ProjectID"); set => Set("ProjectID", value); }

        protected void SetAccount(TradingAccount account)
        {
            Set("AccountID", account?.LongID ?? 0);
            Set("cAccountName", account?.Description);
        }

        /// <summary>Saves the header with its totals, then each line in order.</summary>
        public override void Save()
        {
            if (LongID == 0 && DatabaseContext.BranchContext != 0) Set("iBranchID", DatabaseContext.BranchContext);
            double excl = 0, tax = 0;
            foreach (OrderDetail line in Detail)
            {
                line.Amounts(line.Quantity, out double e, out double t);
                excl += e;
                tax += t;
            }
            Set("InvTotExcl", excl);
            Set("InvTotTax", tax);
            Set("InvTotIncl", excl + tax);
            base.Save();
            for (int i = 0; i < Detail.Count; i++) Detail[i].SaveLine(LongID, i + 1);
        }

        public void Process() => Process(null);

        /// <summary>
        /// Processes each line's ToProcess quantity: stock moves (PostST), serial numbers and lots, one PostGL row per line
        /// (the line's GL account, else the item group's stock account), and one PostAR/PostAP row for the document,
        /// all with Id by type (OInv, Inv, Crn, OGrv, Grv, Rts) and Reference = InvNumber (the given number, else one made from the id).
        /// </summary>
        public void Process(string invNumber)
        {
            int docType = Get<int>("DocType");
            string[] ids = { "Inv", "Crn", "Grv", "Rts", "OInv", "OGrv" };
            if (docType < 0 || docType > 5) throw new Exception($"A document of type {docType} cannot be processed");
            string id = ids[docType];
            int sign = docType == 0 || docType == 3 || docType == 4 ? -1 : 1;
            bool customer = docType == 0 || docType == 1 || docType == 4;
            TradingAccount account = customer ? (TradingAccount)new Customer(AccountID) : new Supplier(AccountID);
            if (customer && account.IsOnHold) throw new Exception($"Customer '{account.Code}' is on hold");
            if (!string.IsNullOrEmpty(invNumber)) Set("InvNumber", invNumber);
            Save();
            if (Get<string>("InvNumber") == "") Set("InvNumber", id.TrimStart('O').ToUpperInvariant() + LongID.ToString("0000000"));
            string reference = Get<string>("InvNumber");
            DateTime date = InvoiceDate == default(DateTime) ? DateTime.Today : InvoiceDate;
            double total = 0;
            foreach (OrderDetail line in Detail)
            {
                double qty = line.ToProcess;
                if (qty <= 0) continue;
                line.Amounts(qty, out double excl, out double tax);
                total += excl + tax;
                GLAccount glAccount = line.GLAccount ?? line.OverrideStockAccount;
                long account1;
                double amount;
                if (glAccount != null)
                {
                    account1 = glAccount.LongID;
                    amount = excl;
                }
                else
                {
                    InventoryItem item = line.InventoryItem ?? throw new Exception($"Line {line.Description} has no item or GL account");
                    double cost = Stock.Move(item, line.Warehouse, sign * qty, sign > 0 && !customer ? line.UnitCostPrice : (double?)null,
                                             date, id, 0, reference, OrderNo, line.Description, LongID, line.ProjectID);
                    int whseId = item.IsWarehouseTracked ? (int)line.Warehouse.LongID : 0;
                    foreach (string serial in line.SerialNumbers) MoveSerial(item, serial, docType, sign, whseId);
                    if (line.Lot != null && Db.Exec("UPDATE _etblLotTrackingQty SET fQtyOnHand = fQtyOnHand + @p2 WHERE iLotTrackingID = @p0 AND iWarehouseID = @p1",
                                                     line.Lot.LongID, whseId, sign * qty) == 0)
                        Db.Exec("INSERT INTO _etblLotTrackingQty (iLotTrackingID, iWarehouseID, fQtyOnHand) VALUES (@p0, @p1, @p2)", line.Lot.LongID, whseId, sign * qty);
                    account1 = item.StockAccountID;
                    amount = qty * cost;
                }
                Stock.PostGL((int)account1, date, id, 0, reference, line.Description, sign > 0 ? amount : 0, sign < 0 ? amount : 0, LongID, line.ProjectID);
                line.MarkProcessed(qty);
            }
            Db.Exec($@"INSERT INTO {(customer ? "PostAR" : "PostAP")} (AccountLink, TxDate, Id, Reference, Description, Debit, Credit, Outstanding, InvNumKey)
                       VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                    AccountID, date, id, reference, Description, sign < 0 ? total : 0, sign > 0 ? total : 0, total, LongID);
            Set("DocState", Detail.All(l => l.QtyProcessed >= l.Quantity) ? 4 : 3);
            Save();
        }

        /// <summary>Serial numbers: 1 in stock (CurrentAccLink = warehouse), 2 sold, 3 returned (CurrentAccLink = the account); goods received adds them.</summary>
        private void MoveSerial(InventoryItem item, string serial, int docType, int sign, int whseId)
        {
            bool received = docType == 2 || docType == 5;
            string from = received ? "<> 1" : docType == 1 ? "= 2" : "= 1";
            int to = sign > 0 ? 1 : docType == 3 ? 3 : 2;
            if (Db.Exec($"UPDATE SerialNumbers SET CurrentLoc = @p2, CurrentAccLink = @p3 WHERE SNStockLink = @p0 AND SerialNumber = @p1 AND CurrentLoc {from}",
                        item.LongID, serial, to, to == 1 ? whseId : AccountID) > 0) return;
            if (!received || Db.Id("SELECT idSerialNumber FROM SerialNumbers WHERE SNStockLink = @p0 AND SerialNumber = @p1", item.LongID, serial) != -1)
                throw new Exception($"Serial number '{serial}' of item '{item.Code}' is not available for this document");
            Db.Exec("INSERT INTO SerialNumbers (SNStockLink, SerialNumber, CurrentLoc, CurrentAccLink) VALUES (@p0, @p1, 1, @p2)", item.LongID, serial, whseId);
        }
    }

    public abstract class CustomerDocument : OrderDocument
    {
        private Customer customer;
        protected CustomerDocument(int newDocType) : base(newDocType) { }
        protected CustomerDocument(long id, int docType) : base(id, docType) { }

        public Customer Customer
        {
            get => customer ?? (customer = AccountID > 0 ? new Customer(AccountID) : null);
            set { customer = value; SetAccount(value); }
        }
    }

    public abstract class SupplierDocument : OrderDocument
    {
        private Supplier supplier;
        protected SupplierDocument(int newDocType) : base(newDocType) { }
        protected SupplierDocument(long id, int docType) : base(id, docType) { }

        public Supplier Supplier
        {
            get => supplier ?? (supplier = AccountID > 0 ? new Supplier(AccountID) : null);
            set { supplier = value; SetAccount(value); }
        }
    }

    public class SalesOrder : CustomerDocument
    {
        public SalesOrder() : base(4) { }

        public SalesRepresentative Representative
        {
            get => Get<int>("DocRepID") is int id && id > 0 ? new SalesRepresentative(id) : null;
            set => Set("DocRepID", value?.LongID ?? 0);
        }
    }

    public class CreditNote : CustomerDocument
    {
        public CreditNote(long id) : base(id, 1) { }
    }

    public class PurchaseOrder : SupplierDocument
    {
        public PurchaseOrder() : base(5) { }

        public string SupplierInvoiceNo { get => Get<string>("cSupplierInvoiceNo"); set => Set("cSupplierInvoiceNo", value); }
    }

    public class ReturnToSupplier : SupplierDocument
    {
        public ReturnToSupplier(long id) : base(id, 3) { }
    }

    /// <summary>A document line: an inventory item, or a GL account (carried with a placeholder item).</summary>
    public class OrderDetail : BusinessObject
    {
        private InventoryItem item;
        private GLAccount glAccount, stockAccount;
        private Warehouse warehouse;
        private Lot lot;

        public OrderDetail() : base("_btblInvoiceLines", "idInvoiceLines") { UserFields = new FieldCollection(RawFieldData); }

        internal OrderDetail(int id) : base("_btblInvoiceLines", "idInvoiceLines", "idInvoiceLines", id)
        {
            UserFields = new FieldCollection(RawFieldData);
            foreach (DataRow row in Db.Table("SELECT cSerialNumber FROM _btblInvoiceSerialNos WHERE iInvoiceLineID = @p0", id).Rows)
                SerialNumbers.Add(Db.Get<string>(row, "cSerialNumber"));
        }

        public FieldCollection UserFields { get; }
        public List<string> SerialNumbers { get; } = new List<string>();

        private T Ref<T>(string column, Func<int, T> load) where T : class => Get<int>(column) is int id && id > 0 ? load(id) : null;

        public InventoryItem InventoryItem
        {
            get => item ?? (item = Ref("iStockCodeID", id => new InventoryItem(id)));
            set { item = value; Set("iStockCodeID", value?.LongID ?? 0); }
        }
        public GLAccount GLAccount
        {
            get => glAccount ?? (glAccount = Ref("iLedgerAccountID", id => new GLAccount(id)));
            set { glAccount = value; Set("iLedgerAccountID", value?.LongID ?? 0); }
        }
        /// <summary>The GL account that a purchase line posts to instead of the item's stock account.</summary>
        public GLAccount OverrideStockAccount
        {
            get => stockAccount ?? (stockAccount = Ref("iStockAccountID", id => new GLAccount(id)));
            set { stockAccount = value; Set("iStockAccountID", value?.LongID ?? 0); }
        }
        public Warehouse Warehouse
        {
            get => warehouse ?? (warehouse = Ref("iWarehouseID", id => new Warehouse(id)));
            set { warehouse = value; Set("iWarehouseID", value?.LongID ?? 0); }
        }
        public Lot Lot
        {
            get => lot ?? (lot = Ref("iLotID", id => new Lot(id)));
            set { lot = value; Set("iLotID", value?.LongID ?? 0); }
        }
        public SalesRepresentative Representative
        {
            get => Ref("iSalesRepID", id => new SalesRepresentative(id));
            set => Set("iSalesRepID", value?.LongID ?? 0);
        }
        public TaxRate TaxType
        {
            get => TaxRate.ById(Get<int>("iTaxTypeID"));
            set { Set("iTaxTypeID", value?.LongID ?? 0); Set("fTaxRate", value?.Rate ?? 0); }
        }
        public TaxMode TaxMode { get => Get<bool>("bTaxInclusive") ? TaxMode.Inclusive : TaxMode.Exclusive; set => Set("bTaxInclusive", value == TaxMode.Inclusive); }
        public string Description { get => Get<string>("cDescription"); set => Set("cDescription", value); }
        public string Note { get => Get<string>("cLineNotes"); set => Set("cLineNotes", value); }
        public double Quantity { get => Get<double>("fQuantity"); set => Set("fQuantity", value); }
        /// <summary>The quantity the next Process posts.</summary>
        public double ToProcess { get => Get<double>("fQtyToProcess"); set => Set("fQtyToProcess", value); }
        public double DiscountPercent { get => Get<double>("fLineDiscount"); set => Set("fLineDiscount", value); }
        public double UnitSellingPrice { get => Get<double>("fUnitPriceExcl"); set => Set("fUnitPriceExcl", value); }
        public double UnitCostPrice { get => Get<double>("fUnitCost"); set => Set("fUnitCost", value); }
        public int JobID { get => Get<int>("iJobID"); set => Set("iJobID", value); }

        /// <summary>Refused when the company posts projects per document (StDfTbl.bProjectPerLine off).</summary>
        public int ProjectID
        {
            get => Get<int>("iLineProjectID");
            set
            {
                if (value > 0 && !Convert.ToBoolean(Db.Scalar("SELECT bProjectPerLine FROM StDfTbl") ?? true))
                    throw new Exception("Cannot set project per line when company defaults are setup to post project per document");
                Set("iLineProjectID", value);
            }
        }

        internal double QtyProcessed => Get<double>("fQtyProcessed");

        /// <summary>The excl. amount and tax of the quantity at the line's price, discount, tax rate and tax mode.</summary>
        internal void Amounts(double qty, out double excl, out double tax)
        {
            double gross = qty * UnitSellingPrice * (1 - DiscountPercent / 100), rate = Get<double>("fTaxRate") / 100;
            excl = TaxMode == TaxMode.Inclusive ? gross / (1 + rate) : gross;
            tax = TaxMode == TaxMode.Inclusive ? gross - excl : gross * rate;
        }

        internal void MarkProcessed(double qty)
        {
            Set("fQtyProcessed", QtyProcessed + qty);
            Set("fQtyToProcess", 0);
        }

        internal void SaveLine(long invoiceId, int lineNo)
        {
            Set("iInvoiceID", invoiceId);
            Set("iLineID", lineNo);
            Save();
            Db.Exec("DELETE FROM _btblInvoiceSerialNos WHERE iInvoiceLineID = @p0", LongID);
            foreach (string serial in SerialNumbers)
                Db.Exec("INSERT INTO _btblInvoiceSerialNos (iInvoiceLineID, cSerialNumber) VALUES (@p0, @p1)", LongID, serial);
        }
    }
}
