/*
 * Loads the sales-order defaults row, the single OrdersDf row with iModule = 0, and derives the
 * next order number from its prefix, counter and padding. UpdateNextOrderNum increments the
 * counter in the database only. The loaded row keeps the old value, so a fresh OrderDefaults is
 * needed to see the new number.
 */
using System;
using System.Data;

namespace RenmeRix.Evolution
{
    public class OrderDefaults : FieldData
    {
        public int Id
        {
            get { return GetField<int>("DefaultCounter"); }
            set { SetField("DefaultCounter", value); }
        }

        public string SalesOrderPrefix
        {
            get { return GetField<string>("OrderPrefix"); }
            set { SetField("OrderPrefix", value); }
        }

        public int SalesOrderNextNo
        {
            get { return GetField<int>("NextCustNo"); }
            set { SetField("NextCustNo", value); }
        }

        public int SalesOrderPadding
        {
            get { return GetField<int>("CNoPadLgth"); }
            set { SetField("CNoPadLgth", value); }
        }

        public string NextOrderNumber
        {
            // The counter is left-padded with zeros to SalesOrderPadding digits. For example, "SO"
            // with 42 and padding 5 gives "SO00042". A number longer than the padding is not
            // truncated, and a negative padding throws.
            get { return SalesOrderPrefix + SalesOrderNextNo.ToString().PadLeft(SalesOrderPadding, '0'); }
        }
    
        public void UpdateNextOrderNum()
        {
            // Increments the stored counter directly with a single UPDATE, and IsNull makes a null
            // counter become 1. It does not change this instance's SalesOrderNextNo.
            DatabaseContext.ExecuteCommandNonQuery(
                  "UPDATE D"
                + "\r\n                           SET D.NextCustNo = IsNull(NextCustNo, 0) + 1"
                + "\r\n                           FROM OrdersDf D"
                + "\r\n                           WHERE iModule = 0 ");
        }

        public TransactionCode TransactionCode
        {
            // Builds a new TransactionCode from TrCodeID on every read. The setter stores only the
            // Id.
            get { return new TransactionCode(GetField<int>("TrCodeID")); }
            set { SetField("TrCodeID", value.Id); }
        }
        
        
        public OrderDefaults()
        {
            DataTable dt = DatabaseContext.ExecuteCommandDataTable(
                  "SELECT *"
                + "\r\n                        FROM OrdersDf"
                + "\r\n                        WHERE iModule = 0");
            // Throws unless exactly one iModule 0 row exists.
            if (dt != null && dt.Rows.Count == 1) RawFieldData = dt.Rows[0];
            else throw new Exception("Unable to load customer order defaults");
        }
    }
} //RenmeRix.Evolution
