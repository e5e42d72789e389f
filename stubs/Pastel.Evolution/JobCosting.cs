// Stands in for the accounting system's SDK: job cards (JobCards) with their lines (JobCardLines).
using System;
using System.Collections.Generic;
using System.Data;

namespace Pastel.Evolution
{
    /// <summary>How a job's lines find their GL accounts (JobCards.iPostingMethod).</summary>
    public enum JobPostingMethod { JobLineAccountLinks = 2 }

    public class JobCard : BusinessObject
    {
        public enum JobStatus { Active = 1 }

        public JobCard() : base("JobCards", "idJobCard") { UserFields = new FieldCollection(RawFieldData); }

        public JobCard(int id) : base("JobCards", "idJobCard", "idJobCard", id)
        {
            UserFields = new FieldCollection(RawFieldData);
            foreach (DataRow line in Db.Table("SELECT idJobCardLine FROM JobCardLines WHERE iJobCardID = @p0 ORDER BY iLineNo", id).Rows)
                Detail.Add(new JobDetail(Db.Get<int>(line, "idJobCardLine")));
        }

        public static int FindByCode(string code) => FindByCode("JobCards", "idJobCard", "cJobCode", code);
        public static int Find(string where) => Find("JobCards", "idJobCard", where);

        public List<JobDetail> Detail { get; } = new List<JobDetail>();
        public FieldCollection UserFields { get; }
        public string Code { get => Get<string>("cJobCode"); set => Set("cJobCode", value); }
        public string Description { get => Get<string>("cDescription"); set => Set("cDescription", value); }
        public Customer Account
        {
            get => Get<int>("iClientID") is int id && id > 0 ? new Customer(id) : null;
            set => Set("iClientID", value?.LongID ?? 0);
        }
        public DateTime Started { get => Get<DateTime>("dStarted"); set => Set("dStarted", value); }
        public DateTime CompletionDate { get => Get<DateTime>("dCompletionDate"); set => Set("dCompletionDate", value); }
        public DateTime DeliveryDate { get => Get<DateTime>("dDeliveryDate"); set => Set("dDeliveryDate", value); }
        public DateTime ClosingDate { get => Get<DateTime>("dClosingDate"); set => Set("dClosingDate", value); }
        public Address DeliverTo { get => new Address(RawFieldData, "Address"); set => value.CopyTo(RawFieldData, "Address"); }
        public Address InvoiceTo { get => new Address(RawFieldData, "PAddress"); set => value.CopyTo(RawFieldData, "PAddress"); }
        public string Narration { get => Get<string>("cNarration"); set => Set("cNarration", value); }
        public string ExtOrderNo { get => Get<string>("cExtOrderNo"); set => Set("cExtOrderNo", value); }
        public JobPostingMethod PostingMethod { get => (JobPostingMethod)Get<int>("iPostingMethod"); set => Set("iPostingMethod", (int)value); }
        public bool Active { get => Get<bool>("bActive"); set => Set("bActive", value); }

        /// <summary>Saves the job, then each of its lines in order.</summary>
        public override void Save()
        {
            if (Code.Trim() == "") throw new Exception("A job card needs a code");
            base.Save();
            for (int i = 0; i < Detail.Count; i++)
            {
                Detail[i].RawFieldData["iJobCardID"] = (int)LongID;
                Detail[i].RawFieldData["iLineNo"] = i + 1;
                Detail[i].Save();
            }
        }
    }

    public class JobDetail : BusinessObject
    {
        /// <summary>The module a job line comes from (JobCardLines.iModule and TrCodes.iModule).</summary>
        public enum TransactionSource { Sales, Payables, GeneralLedger, Payroll }

        private InventoryItem item;
        private Warehouse warehouse;

        public JobDetail() : base("JobCardLines", "idJobCardLine") { UserFields = new FieldCollection(RawFieldData); }
        internal JobDetail(int id) : base("JobCardLines", "idJobCardLine", "idJobCardLine", id) { UserFields = new FieldCollection(RawFieldData); }

        public FieldCollection UserFields { get; }
        public JobCard.JobStatus Status { get => (JobCard.JobStatus)Get<int>("iStatus"); set => Set("iStatus", (int)value); }
        public Project Project { set => Set("iProjectID", value?.LongID ?? 0); }
        public string Description { get => Get<string>("cDescription"); set => Set("cDescription", value); }
        public string Reference { get => Get<string>("cReference"); set => Set("cReference", value); }
        public double DiscountPercent { get => Get<double>("fDiscountPercent"); set => Set("fDiscountPercent", value); }
        public TaxRate SalesTaxRate { get => TaxRate.ById(Get<int>("iSalesTaxID")); set => Set("iSalesTaxID", value?.LongID ?? 0); }
        public TaxRate PurchasesTaxRate { get => TaxRate.ById(Get<int>("iPurchasesTaxID")); set => Set("iPurchasesTaxID", value?.LongID ?? 0); }
        public JobTransactionCode TransactionCode
        {
            set { Set("iTrCodeID", value?.LongID ?? 0); Set("iModule", (int)(value?.Source ?? 0)); }
        }
        public InventoryItem InventoryItem { get => item; set { item = value; Set("iStockID", value?.LongID ?? 0); } }
        public Warehouse Warehouse { get => warehouse; set { warehouse = value; Set("iWarehouseID", value?.LongID ?? 0); } }
        /// <summary>The worker of a payroll line.</summary>
        public Worker Account { set => Set("iWorkerID", value?.LongID ?? 0); }
        public double Quantity { get => Get<double>("fQuantity"); set => Set("fQuantity", value); }
        public double UnitSellingPrice { get => Get<double>("fUnitSellingPrice"); set => Set("fUnitSellingPrice", value); }
        public double BudgetUnitSellingPrice { get => Get<double>("fBudgetUnitSellingPrice"); set => Set("fBudgetUnitSellingPrice", value); }
        public double BudgetUnitCostPrice { get => Get<double>("fBudgetUnitCostPrice"); set => Set("fBudgetUnitCostPrice", value); }
    }

    /// <summary>A transaction code of the module that a job line comes from.</summary>
    public class JobTransactionCode : TransactionCode
    {
        public JobTransactionCode(JobDetail.TransactionSource source, string code) : base((int)source, code) { Source = source; }

        internal JobDetail.TransactionSource Source { get; }
    }
}
