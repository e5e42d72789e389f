/*
 * Maps stock group rows in GrpTbl. idGrpTbl is the id, StGroup the code and Description the text.
 * A group can be loaded by code or by id, or started from a blank row. There is no Save here, so
 * changes stay in memory.
 */
using System;
using System.Data;

namespace RenmeRix.Evolution
{
    public class InventoryGroup : FieldData
    {
        
		#region Attributes
        

        public int Id
        {
            get { return GetField<int>("idGrpTbl"); }
            set { SetField("idGrpTbl", value); }
        }
        
        
        public string Code
        {
            get { return GetField<string>("StGroup"); }
            set { SetField("StGroup", value); }
        }
        
        
        public string Description
        {
            get { return GetField<string>("Description"); }
            set { SetField("Description", value); }
        }
		#endregion

		#region Methods
        public InventoryGroup(string code)
        {
            // StGroup must match exactly one row. Quotes are doubled and null becomes empty.
            DataTable dt = DatabaseContext.ExecuteCommandDataTable(
                  "SELECT *"
                + "\r\n                        FROM GrpTbl"
                + "\r\n                        WHERE StGroup = '" + (code ?? "").Replace("'", "''") + "' ");
            if (dt != null && dt.Rows.Count == 1) RawFieldData = dt.Rows[0];
            else throw new Exception("Unable to find inventory group with code '" + code + "'");
        }
        
        public InventoryGroup()
        {
            // Blank GrpTbl-shaped row for building a group in memory.
            RawFieldData = NewRawFieldData("GrpTbl");
        }

        public InventoryGroup(int id)
        {
            DataTable dt = DatabaseContext.ExecuteCommandDataTable(
                  "SELECT *"
                + "\r\n                        FROM GrpTbl"
                + "\r\n                        WHERE idGrpTbl = '" + id.ToString() + "' ");
            // Throws unless the id returns exactly one row.
            if (dt != null && dt.Rows.Count == 1) RawFieldData = dt.Rows[0];
            else throw new Exception("Unable to find inventory group with Id = '" + id.ToString() + "'");
        }

        /// <summary>
        /// Same as the code constructor, including its exception when nothing matches.
        /// </summary>
        public static InventoryGroup GetByCode(string code)
        {
            return new InventoryGroup(code);
        }

        #endregion
    } //InventoryGroup
} //RenmeRix.Evolution
