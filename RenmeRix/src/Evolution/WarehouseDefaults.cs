using System;
using System.Data;
using System.Linq;

namespace RenmeRix.Evolution
{
    /// <summary>
    /// Class to represent the Warehouse Defaults
    /// </summary>
    public class WarehouseDefaults : FieldData
    {
        // Properties
        /// <summary>
        /// Id of the warehouse defaults record
        /// </summary>
        public int Id
        {
            get { return this.GetField<int>("IDWhDefaults"); }
            set { this.SetField("IDWhDefaults", value); }
        }

        /// <summary>
        /// Prefix of the IBT number
        /// </summary>
        public string IBTPrefix
        {
            get { return this.GetField<string>("cIBTNumPrefix"); }
            set { this.SetField("cIBTNumPrefix", value); }
        }

        /// <summary>
        /// Next IBT number, taken from the reference counter
        /// </summary>
        public int IBTNextNo
        {
            get { return DatabaseContext.ExecuteCommand<int>(@"DECLARE @result int
                            exec @result = _rspRefGetNext;1 'NextWHIBTNo', 0
                            SELECT @result "); }
        }

        /// <summary>
        /// Pad length of the IBT number
        /// </summary>
        public int IBTPadding
        {
            get { return this.GetField<int>("iIBTNumPadLength"); }
            set { this.SetField("iIBTNumPadLength", value); }
        }

        /// <summary>
        /// Next full IBT number, prefixed and padded
        /// </summary>
        public string NextIBTNumber
        {
            get { return IBTPrefix + IBTNextNo.ToString().PadLeft(IBTPadding, '0'); }
        }

        // Constructor
        /// <summary>
        /// Loads the warehouse defaults from the database
        /// </summary>
        public WarehouseDefaults()
            : base()
        {
            DataTable results = DatabaseContext.ExecuteCommandDataTable(@"SELECT *
                        FROM _etblWhDefaults ");
            if (results != null && results.Rows.Count == 1)
            {
                this.RawFieldData = results.Rows[0];
            }
            else
            {
                throw new Exception("Unable to load warehouse defaults");
            }
        }
    }
}
