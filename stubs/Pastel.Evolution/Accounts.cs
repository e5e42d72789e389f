// Stands in for the accounting system's SDK: customers, suppliers, the general ledger, tax rates,
// projects, representatives, branches, agents, workers and the company defaults.
using System;
using System.Data;

namespace Pastel.Evolution
{
    /// <summary>A customer (Client) or supplier (Vendor) account.</summary>
    public abstract class TradingAccount : BusinessObject
    {
        protected TradingAccount(string table) : base(table, "DCLink") { }
        protected TradingAccount(string table, string column, object value) : base(table, "DCLink", column, value) { }

        public string Code { get => Get<string>("Account"); set => Set("Account", value); }
        public string Description { get => Get<string>("Name"); set => Set("Name", value); }
        public string Title { get => Get<string>("Title"); set => Set("Title", value); }
        public string TaxNumber { get => Get<string>("Tax_Number"); set => Set("Tax_Number", value); }
        public Address PhysicalAddress => new Address(RawFieldData, "Physical");
        public Address PostalAddress => new Address(RawFieldData, "Post");
        public bool IsForeignCurrencyAccount => Get<bool>("bForCurAcc");
        public bool ChargeTax => Get<bool>("bChargeTax");
        public bool IsOnHold { get => Get<bool>("On_Hold"); set => Set("On_Hold", value); }
    }

    public class Customer : TradingAccount
    {
        public Customer() : base("Client") { }
        public Customer(int id) : base("Client", "DCLink", id) { }
        public Customer(string code) : base("Client", "Account", code) { }

        public static Customer GetByCode(string code) => FindByCode("Client", "DCLink", "Account", code) is int id && id != -1 ? new Customer(id) : null;
        /// <summary>The first customer the SQL condition selects, or null.</summary>
        public static Customer Get(string where) => Find("Client", "DCLink", where) is int id && id != -1 ? new Customer(id) : null;

        public Address DefaultDeliveryAddress => PhysicalAddress;
        public bool CheckTerms { get => Get<bool>("bCheckTerms"); set => Set("bCheckTerms", value); }
        public bool IsCashDebtor { get => Get<bool>("bCashAccount"); set => Set("bCashAccount", value); }
    }

    public class Supplier : TradingAccount
    {
        public Supplier() : base("Vendor") { }
        public Supplier(int id) : base("Vendor", "DCLink", id) { }

        public static Supplier GetByCode(string code) => FindByCode("Vendor", "DCLink", "Account", code) is int id && id != -1 ? new Supplier(id) : null;
    }

    public class GLAccount : BusinessObject
    {
        public GLAccount(int id) : base("Accounts", "AccountLink", "AccountLink", id) { }
        public GLAccount(string code) : base("Accounts", "AccountLink", "Master_Sub_Account", code) { }

        public static GLAccount GetByCode(string code) => FindByCode("Accounts", "AccountLink", "Master_Sub_Account", code) is int id && id != -1 ? new GLAccount(id) : null;
        public static int Find(string where) => Find("Accounts", "AccountLink", where);

        public string Code => Get<string>("Master_Sub_Account");
        public string Description => Get<string>("Description");
        public bool AllowOnSalesDocuments => Get<bool>("bAllowOnSales");
        public bool AllowOnPurchasesDocuments => Get<bool>("bAllowOnPurchases");
        public TaxRate DefaultInvoicingTaxType => TaxRate.ById(Get<int>("iTaxTypeINVID"));
        public TaxRate DefaultCreditNoteTaxType => TaxRate.ById(Get<int>("iTaxTypeCRNID"));
        public TaxRate DefaultGoodsReceivedTaxType => TaxRate.ById(Get<int>("iTaxTypeGRVID"));
        public TaxRate DefaultReturnToSupplierTaxType => TaxRate.ById(Get<int>("iTaxTypeRTSID"));
    }

    public class TaxRate : BusinessObject
    {
        internal TaxRate(int id) : base("TaxRate", "idTaxRate", "idTaxRate", id) { }
        public TaxRate(string code) : base("TaxRate", "idTaxRate", "Code", code) { }

        public static int FindByCode(string code) => FindByCode("TaxRate", "idTaxRate", "Code", code);
        public static TaxRate GetByCode(string code) => FindByCode(code) is int id && id != -1 ? new TaxRate(id) : null;
        internal static TaxRate ById(int id) => id > 0 ? new TaxRate(id) : null;

        public string Code => Get<string>("Code");
        /// <summary>The rate as a percentage.</summary>
        internal double Rate => Get<double>("TaxRate");
    }

    public enum TaxMode { Exclusive, Inclusive }

    public class Project : BusinessObject
    {
        public Project() : base("Project", "ProjectLink") { }
        private Project(int id) : base("Project", "ProjectLink", "ProjectLink", id) { }

        public static int FindByCode(string code) => FindByCode("Project", "ProjectLink", "ProjectCode", code);
        public static Project GetByCode(string code) => FindByCode(code) is int id && id != -1 ? new Project(id) : null;

        public string Code { get => Get<string>("ProjectCode"); set => Set("ProjectCode", value); }
        public string Description { get => Get<string>("ProjectName"); set => Set("ProjectName", value); }
    }

    public class SalesRepresentative : BusinessObject
    {
        public SalesRepresentative() : base("SalesRep", "idSalesRep") { }
        public SalesRepresentative(string code) : base("SalesRep", "idSalesRep", "Code", code) { }
        internal SalesRepresentative(int id) : base("SalesRep", "idSalesRep", "idSalesRep", id) { }

        public static int FindByCode(string code) => FindByCode("SalesRep", "idSalesRep", "Code", code);
        public static SalesRepresentative GetByCode(string code) => FindByCode(code) is int id && id != -1 ? new SalesRepresentative(id) : null;

        public string Code { get => Get<string>("Code"); set => Set("Code", value); }
        public string Description { get => Get<string>("Name"); set => Set("Name", value); }
    }

    public static class Branch
    {
        public static int FindByCode(string code) => Db.Id("SELECT idBranch FROM _etblBranch WHERE cBranchCode = @p0", code ?? "");
    }

    public static class DeliveryMethod
    {
        public static int Find(string where) => Db.Id("SELECT idDeliveryMethod FROM DeliveryMethods WHERE " + where);
    }

    public static class OrderStatus
    {
        public static int Find(string where) => Db.Id("SELECT idOrderStatus FROM OrderStatuses WHERE " + where);
    }

    /// <summary>A user of the accounting system, by name.</summary>
    public class Agent : BusinessObject
    {
        public Agent(string name) : base("Agents", "idAgents", "cAgentName", name) { }
        internal Agent(int id) : base("Agents", "idAgents", "idAgents", id) { }

        public string DisplayName => Get<string>("cDisplayName") is string name && name != "" ? name : Get<string>("cAgentName");
    }

    /// <summary>A worker whose time is booked on job lines.</summary>
    public class Worker : BusinessObject
    {
        public Worker(string code) : base("_smtblWorker", "AutoIdx", "cCode", code) { }
    }

    public static class Defaults
    {
        /// <summary>The id of the GL period holding the date; throws when there is none, or when it is blocked and blocked periods are refused.</summary>
        public static int? GetGLPeriod(DateTime date, bool refuseBlocked)
        {
            DataTable period = Db.Table("SELECT idPeriod, bBlocked FROM _etblPeriod WHERE dPeriodStart <= @p0 AND dPeriodEnd >= @p0", date);
            if (period.Rows.Count == 0) throw new Exception($"No GL period holds {date:yyyy-MM-dd}");
            if (refuseBlocked && Db.Get<bool>(period.Rows[0], "bBlocked")) throw new Exception($"The GL period of {date:yyyy-MM-dd} is blocked");
            return Db.Get<int>(period.Rows[0], "idPeriod");
        }

        public static class Inventory
        {
            public static class AutoNumbering
            {
                public static bool IsEnabled => Convert.ToBoolean(Db.Scalar("SELECT bInvAutoNumber FROM StDfTbl") ?? false);
            }
        }
    }
}
