// Stands in for the accounting system's SDK: the connection and transaction context that every
// business object and ExecuteCommand* call runs on.
using System.Data;
using System.Data.SqlClient;

namespace Pastel.Evolution
{
    /// <summary>The company and common connections, and the one transaction that all work joins while it is pending.</summary>
    public static class DatabaseContext
    {
        internal static SqlTransaction DBTransaction;
        internal static int BranchContext;
        internal static string LicenseSerialNumber, LicenseAuthKey;

        public static SqlConnection DBConnection { get; private set; }
        public static SqlConnection CommonDBConnection { get; private set; }

        /// <summary>The database version this SDK works with, "major.minor.build.revision".</summary>
        public static string CompatibleDatabaseVersion => "11.0.0.0";

        public static bool IsConnectionOpen => DBConnection?.State == ConnectionState.Open;
        public static bool IsTransactionPending => DBTransaction?.Connection != null;

        public static void CreateConnection(string connectionString)
        {
            DBTransaction = null;
            DBConnection?.Dispose();
            DBConnection = new SqlConnection(connectionString);
            DBConnection.Open();
        }

        public static void CreateCommonDBConnection(string connectionString)
        {
            CommonDBConnection?.Dispose();
            CommonDBConnection = new SqlConnection(connectionString);
            CommonDBConnection.Open();
        }

        /// <summary>Keeps the licence values; nothing here checks them.</summary>
        public static void SetLicense(string serialNumber, string authKey)
        {
            LicenseSerialNumber = serialNumber;
            LicenseAuthKey = authKey;
        }

        /// <summary>New documents are written for this branch.</summary>
        public static void SetBranchContext(int branchId) => BranchContext = branchId;

        /// <summary>Starts the transaction; while one is pending the call joins it.</summary>
        public static void BeginTran()
        {
            if (!IsTransactionPending)
                DBTransaction = DBConnection.BeginTransaction();
        }

        public static void CommitTran()
        {
            if (IsTransactionPending) DBTransaction.Commit();
            DBTransaction = null;
        }

        public static void RollbackTran()
        {
            if (IsTransactionPending) DBTransaction.Rollback();
            DBTransaction = null;
        }

        /// <summary>The first column of the first row; null for no row or a NULL value.</summary>
        public static object ExecuteCommandScalar(string sql) => Db.Scalar(sql);

        public static int ExecuteCommandNonQuery(string sql) => Db.Exec(sql);

        public static DataTable ExecuteCommandDataTable(string sql) => Db.Table(sql);

        /// <summary>The first row, or null when there is none.</summary>
        public static DataRow ExecuteCommandSingleRow(string sql)
        {
            DataTable table = Db.Table(sql);
            return table.Rows.Count == 0 ? null : table.Rows[0];
        }
    }
}
