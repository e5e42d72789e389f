/*
 * Loads and saves cost-centre rows in CostCntr. Counter is the id, CostCode the code and CostName
 * the description. It follows the same pattern as the other master classes: a blank row for new
 * records, lookups by code or id that need exactly one match, an id-only lookup that returns -1
 * when nothing matches, and Save keyed on Counter.
 */
using System;
using System.Data;

namespace RenmeRix.Evolution
{
    public class CostCentre : FieldData
    {
        
				
		#region Properties
       

        public int Id
        {
            get { return GetField<int>("Counter"); }
            set { SetField("Counter", value); }
        }
        
        
        public string Code
        {
            get { return GetField<string>("CostCode"); }
            set { SetField("CostCode", value); }
        }
        
        
        public string Description
        {
            get { return GetField<string>("CostName"); }
            set { SetField("CostName", value); }
        }

        #endregion

		#region Methods
       
        public CostCentre()
        {
            RawFieldData = NewRawFieldData("CostCntr");
        }

        public CostCentre(string code)
        {
            // Quote-doubled code lookup. A null code is searched as empty. Zero or several
            // matching rows throw.
            DataTable dt = DatabaseContext.ExecuteCommandDataTable("SELECT "
                + "Counter, CostCode, CostName, ActiveCenter, iDepartmentID, iGLAccountID, CostCntr_iBranchID, CostCntr_dCreatedDate, CostCntr_dModifiedDate, CostCntr_iCreatedBranchID, CostCntr_iModifiedBranchID, CostCntr_iCreatedAgentID, CostCntr_iModifiedAgentID, CostCntr_iChangeSetID"
                + " FROM CostCntr WHERE CostCode = '" + (code ?? "").Replace("'", "''") + "' ");
            if (dt != null && dt.Rows.Count == 1) RawFieldData = dt.Rows[0];
            else throw new Exception("Unable to find cost centre with code '" + code + "'");
        }

        public CostCentre(int id)
        {
            // Lookup by the Counter key column. It throws unless exactly one row is returned.
            DataTable dt = DatabaseContext.ExecuteCommandDataTable("SELECT "
                + "Counter, CostCode, CostName, ActiveCenter, iDepartmentID, iGLAccountID, CostCntr_iBranchID, CostCntr_dCreatedDate, CostCntr_dModifiedDate, CostCntr_iCreatedBranchID, CostCntr_iModifiedBranchID, CostCntr_iCreatedAgentID, CostCntr_iModifiedAgentID, CostCntr_iChangeSetID"
                + " FROM CostCntr WHERE Counter = '" + id.ToString() + "' ");
            if (dt != null && dt.Rows.Count == 1) RawFieldData = dt.Rows[0];
            else throw new Exception("Unable to find cost centre with id '" + id.ToString() + "'");
        }

        /// <summary>
        /// Delegates to the code constructor, so the parameter is matched against CostCode.
        /// </summary>
        public static CostCentre GetByCode(string code)
        {
            return new CostCentre(code);
        }

        public static int FastFindIdByCode(string code)
        {
            // IsNull yields -1 when no CostCode matches, and no exception is thrown for a missing
            // code.
            return DatabaseContext.ExecuteCommand<int>(
                  "SELECT IsNull((SELECT Counter \r\n"
                + "                                          FROM CostCntr \r\n"
                + "                                          WHERE CostCode = '" + (code ?? "").Replace("'", "''") + "'), -1) ");
        }

        public void Save()
        {
            // Writes this row back with Counter as the key column.
            SaveToDB("CostCntr", "Counter");
        }
		#endregion
    } //CostCentre
} //RenmeRix.Evolution
