/*
 * Represents branches from _etblBranch and provides a shared in-memory Branch.Global. Instances
 * are either the default global placeholder or a row loaded by id. Static helpers list branches
 * with a raw WHERE clause or resolve a code to its id. Id is exposed as a string, and a blank id
 * is reported as "0".
 */
using System;
using System.Data;			

namespace RenmeRix.Evolution
{
    public class Branch : FieldData
    {
        
		#region Constructors
        /// <summary>
        /// Built once by the static constructor, and it is the only instance whose IsGlobal is
        /// true.
        /// </summary>
        public static readonly Branch Global;
        static Branch()
        {
            // The parameterless constructor already fills id 0, "(global)" and "Global". The two
            // assignments below repeat those values, and IsGlobal is the only new setting.
            Global = new Branch();
            Global.Code = "(global)";
            Global.Description = "Global";
            Global.IsGlobal = true;
        }

        /// <summary>
        /// Only the static constructor sets this, so any other new Branch() reports false even
        /// though it has the same global field values.
        /// </summary>
        public bool IsGlobal {get; private set;}

		#endregion

		#region Methods
		public static DataTable List(string criteria)
		{
            // The criteria text is appended after WHERE exactly as given. An empty or
            // whitespace-only criteria lists every branch, and a null criteria throws from Trim.
            string sSql = "SELECT * \r\n" 
                        + "                           FROM _etblBranch ";
			
			if (criteria.Trim() != "")
			{
				sSql += "WHERE " + criteria;
			}

			return DatabaseContext.ExecuteCommandDataTable(sSql);
		}
		#endregion

		#region Properties

       

        public string Id
        {
            // A blank idBranch is reported as "0", the same id the global placeholder uses.
            get { return GetField<string>("idBranch") == "" ? "0" : GetField<string>("idBranch"); }
        }
        	  
        /// <summary>
        /// Duplicate spelling of Id. Both return the same value.
        /// </summary>
        public string ID
        {
            get { return Id; }
        }

        public string Code
        {
            get { return GetField<string>("cBranchCode"); }
            set { SetField("cBranchCode", value); }
        }

        public string Description
        {
            get { return GetField<string>("cBranchDescription"); }
            set { SetField("cBranchDescription", value); }
        }
        #endregion

        public Branch()
        {
            RawFieldData = NewRawFieldData("_etblBranch");
            // Preset so that a fresh instance already looks like the global branch.
            SetField("idBranch", 0);
            SetField("cBranchCode", "(global)");
            SetField("cBranchDescription", "Global");

        }

        public Branch(int id)
        {
            DataTable dt = DatabaseContext.ExecuteCommandDataTable(
                  "SELECT idBranch, cBranchCode, cBranchDescription, bBranchActive, bSyncEnabled, dLastExport, dLastImport, iLastImportSeq, iLastExportSeq, iLastExportChangeSetID, _etblBranch_iBranchID, \r\n"
                + "                           _etblBranch_dCreatedDate, _etblBranch_dModifiedDate, _etblBranch_iCreatedBranchID, _etblBranch_iModifiedBranchID, _etblBranch_iCreatedAgentID, _etblBranch_iModifiedAgentID, _etblBranch_iChangeSetID,\r\n"
                + "                           bIsDCBranch, iDCWarehouseID  \r\n"
                + "                   FROM _etblBranch \r\n"
                + "                   WHERE idBranch = '" + id.ToString() + "' ");
            // The id must match exactly one row. Otherwise this throws.
            if (dt != null && dt.Rows.Count == 1) RawFieldData = dt.Rows[0];
            else throw new Exception("Unable to find branch with id '" + id.ToString() + "'");
        }

        public static int FastFindIdByCode(string code)
        {
            // Returns -1 when no branch has the code. Quotes are doubled and null is searched as
            // empty.
            return DatabaseContext.ExecuteCommand<int>(
                  "SELECT IsNull((SELECT idBranch \r\n"
                + "                                          FROM _etblBranch \r\n"
                + "                                          WHERE cBranchCode = '" + (code ?? "").Replace("'", "''") + "'), -1) ");
        }

        /// <summary>
        /// Thin alias that returns an id, or -1, and not a Branch object.
        /// </summary>
        public static int FindByCode(string code)
        {
            return FastFindIdByCode(code);
        }
    }
}
