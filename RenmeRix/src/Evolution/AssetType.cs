/*
 * Loads, creates and saves fixed-asset type rows in _btblFAAssetType through the FieldData base
 * class. Each instance holds one table row in RawFieldData. A new instance starts from a blank
 * row, and the two lookup constructors fill it from the database by code or by id. The properties
 * read and write columns of that row, and Save writes the row back keyed on idAssetTypeNo.
 * FastFindIdByCode returns only the id, without building an object.
 */
using System;
using System.Data;

namespace RenmeRix.Evolution
{
    public class AssetType : FieldData
    {
		#region Attributes
        

        public int Id
        {
            get { return GetField<int>("idAssetTypeNo"); }
            set { SetField("idAssetTypeNo", value); }
        }
        
        
        public string Code
        {
            get { return GetField<string>("cAssetTypeCode"); }
            set { SetField("cAssetTypeCode", value); }
        }
        
        
        public string Description
        {
            get { return GetField<string>("cAssetTypeDesc"); }
            set { SetField("cAssetTypeDesc", value); }
        }
        #endregion

        #region Methods
        public AssetType()
        {
            // Starts from a blank row shaped like _btblFAAssetType, so the properties can be set
            // before the first Save.
            RawFieldData = NewRawFieldData("_btblFAAssetType");
        }

        public AssetType(string assetTypeCode)
        {
            // Single quotes in the code are doubled so that the value stays inside the quoted SQL
            // literal; a null code is searched as an empty string.
            DataTable dt = DatabaseContext.ExecuteCommandDataTable("SELECT "
                + " idAssetTypeNo"
                + ", cAssetTypeCode"
                + ", cAssetTypeDesc"
                + ", iDepreciationNo"
                + ", iTaxDepreciationNo"
                + ", fRevaluationIndex"
                + ", fInsuranceIndex"
                + ", iGLAccountNo"
                + ", fInsuranceCostFactor"
                + ", fResidualFactor"
                + ", iCreditGLAccountID"
                + ", iAssetGLAccountID"
                + ", _btblFAAssetType_iBranchID"
                + ", _btblFAAssetType_dCreatedDate"
                + ", _btblFAAssetType_dModifiedDate"
                + ", _btblFAAssetType_iCreatedBranchID"
                + ", _btblFAAssetType_iModifiedBranchID"
                + ", _btblFAAssetType_iCreatedAgentID"
                + ", _btblFAAssetType_iModifiedAgentID"
                + ", _btblFAAssetType_iChangeSetID"
                + " FROM _btblFAAssetType WHERE cAssetTypeCode = '" + (assetTypeCode ?? "").Replace("'", "''") + "' ");
            // Exactly one row must match. No match, a duplicate code or a null table all throw, so
            // the instance never holds a partial row.
            if (dt != null && dt.Rows.Count == 1) RawFieldData = dt.Rows[0];
            else throw new Exception("Unable to find asset type with code '" + assetTypeCode + "'");
        }

        public AssetType(int assetTypeId)
        {
            DataTable dt = DatabaseContext.ExecuteCommandDataTable("SELECT "
                + " idAssetTypeNo"
                + ", cAssetTypeCode"
                + ", cAssetTypeDesc"
                + ", iDepreciationNo"
                + ", iTaxDepreciationNo"
                + ", fRevaluationIndex"
                + ", fInsuranceIndex"
                + ", iGLAccountNo"
                + ", fInsuranceCostFactor"
                + ", fResidualFactor"
                + ", iCreditGLAccountID"
                + ", iAssetGLAccountID"
                + ", _btblFAAssetType_iBranchID"
                + ", _btblFAAssetType_dCreatedDate"
                + ", _btblFAAssetType_dModifiedDate"
                + ", _btblFAAssetType_iCreatedBranchID"
                + ", _btblFAAssetType_iModifiedBranchID"
                + ", _btblFAAssetType_iCreatedAgentID"
                + ", _btblFAAssetType_iModifiedAgentID"
                + ", _btblFAAssetType_iChangeSetID"
                + " FROM _btblFAAssetType WHERE idAssetTypeNo = '" + assetTypeId.ToString() + "' ");
            // Any row count other than one throws, as in the code lookup.
            if (dt != null && dt.Rows.Count == 1) RawFieldData = dt.Rows[0];
            else throw new Exception("Unable to find asset type with id '" + assetTypeId.ToString() + "'");
        }

        /// <summary>
        /// Same as calling the code constructor, so it also throws when there is not exactly one
        /// match.
        /// </summary>
        public static AssetType GetByCode(string assetTypeCode)
        {
            return new AssetType(assetTypeCode);
        }

        public static int FastFindIdByCode(string code)
        {
            // IsNull turns "no matching row" into -1, so callers test for -1 instead of catching
            // an exception. For example, code "VEH" with no row gives -1. If more than one row
            // matched, the scalar subquery would fail on the server.
            return DatabaseContext.ExecuteCommand<int>(
                  "SELECT IsNull((SELECT idAssetTypeNo \r\n"
                + "                                          FROM _btblFAAssetType \r\n"
                + "                                          WHERE cAssetTypeCode = '" + (code ?? "").Replace("'", "''") + "'), -1) ");
        }

        public void Save()
        {
            // idAssetTypeNo is passed as the key column of the row to write.
            SaveToDB("_btblFAAssetType", "idAssetTypeNo");
        }
        #endregion
    } //AssetType
} //RenmeRix.Evolution
