/*
 * Maps one row of the _btblFAAsset table onto typed properties and keeps the asset's serial
 * numbers in a list alongside it. The parameterless constructor starts a new record with current
 * dates and one unit. The id and code constructors each read exactly one row and then load every
 * linked serial number by its own id. Properties read and write named columns through GetField and
 * SetField. The navigation properties build a fresh lookup object from the stored id on every
 * read. Save validates the fields, may generate an asset code from the description, writes the
 * asset, and then writes each serial number under the asset's final code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace RenmeRix.Evolution {
    /// <summary>
    /// AutoDual has COM generate a dual interface from the public members, so COM clients can call
    /// these properties and methods directly as well as through late binding.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class FixedAsset : FieldData {
        /// <summary>
        /// Shared by all instances. Every query assigns it just before running it, so it only ever
        /// holds the most recently built statement.
        /// </summary>
        private static string _sql;
        /// <summary>
        /// New, unsaved asset. Every tracked date defaults to the moment of construction and the
        /// unit count to 1. idAssetNo is never set here, so Save treats the asset as new.
        /// </summary>
        public FixedAsset() {
            RawFieldData = NewRawFieldData("_btblFAAsset");
            SetField("dPurchaseDate", DateTime.Now);
            SetField("dDepreciationStartDate", DateTime.Now);
            SetField("dWTStartDate", DateTime.Now);
            SetField("dOriginalWTStartDate", DateTime.Now);
            SetField("dOriginalDeprStartDate", DateTime.Now);
            SetField("fNoOfUnits", 1);
            SetField("_btblFAAsset_dCreatedDate", DateTime.Now);
            SetField("_btblFAAsset_dModifiedDate", DateTime.Now);
            SerialNumbers = new List<SerialNumber>();
        }
        /// <summary>
        /// Loads by primary key. The asset row must be read first, because the serial-number query
        /// below is keyed on the AssetCode taken from that row, not on the id.
        /// </summary>
        public FixedAsset(int id) {
            SerialNumbers = new List<SerialNumber>();
            _sql = @"SELECT idAssetNo, cAssetCode, cTransferInd, iFromAssetNo, dFromTransferDate, iFromTransferPeriodNo, iToAssetNo, 
                            dToTransferDate, iToTransferPeriodNo, cAssetDesc, iAssetTypeNo, iCostCenterNo, iLocationNo, iSupplierNo,
                            iCapexBudgetNo, iCapexOrderNo, fNoOfUnits, dPurchaseDate, dDepreciationStartDate, iDepreciationStartPeriodNo, 
                            dWTStartDate, iWTStartPeriodNo, fPurchaseValue, fRevalueValue, fInsuredValue, fResidualValue, fScrapValue,
                            fDeprPriorYearsTakeOn, fDeprCurrYearTakeOn, fWTPriorYearsTakeOn, fWTCurrYearTakeOn, fSellingPrice, dSellingDate,
                            dReplacementDate, fReplacementCost, iBookOverrideMonths, iTaxOverrideMonths, dLastImportDate, iToAssetNo2,
                            cCurrentInd, cBarCode, dOverrideDate, dOriginalWTStartDate, dOriginalDeprStartDate, iMasterAssetID, cMasterAssetCode,
                            fBookInitialAllowance, fTaxInitialAllowance, bInitialAllowancePosted, fDivAssetBookPriorYearDepr, fDivAssetBookCurrYearDepr,
                            fDivAssetTaxPriorYearDepr, fDivAssetTaxCurrYearDepr, iDivAssetBookBlockPeriods, iDivAssetTaxBlockPeriods, cSellOrScrap,
                            cSellScrapReason, dDivDate, fWTResidualValue, bWTWriteOffAsset, fCGTBaseCost, bCGTRolloverRelief, idFinMethod, fFinRate,
                            fFinResidual, cFinSecurities, fFinPeriod, cFinAccountNumber, cFinWhere, fImpairmentCost, cRevaluationMethod,
                            _btblFAAsset_iBranchID, _btblFAAsset_dCreatedDate, _btblFAAsset_dModifiedDate, _btblFAAsset_iCreatedBranchID,
                            _btblFAAsset_iModifiedBranchID, _btblFAAsset_iCreatedAgentID, _btblFAAsset_iModifiedAgentID, _btblFAAsset_iChangeSetID
                     FROM _btblFAAsset
                     WHERE idAssetNo = '" + id.ToString() + @"' ";
            DataTable results = DatabaseContext.ExecuteCommandDataTable(_sql);
            // Exactly one row is required. Both zero rows and a null table end in the exception
            // below.
            if (results != null && results.Rows.Count == 1) {
                RawFieldData = results.Rows[0];
                _sql = @"SELECT idSerialNo 
                         FROM _btblFAAssetSerialNo 
                         WHERE cAssetCode = '" + EscapeSql(AssetCode) + @"' ";
                DataTable dtSerialNumbers = DatabaseContext.ExecuteCommandDataTable(_sql);
                // An asset with no serial rows keeps the empty list created at the top of the
                // constructor.
                if (dtSerialNumbers != null && dtSerialNumbers.Rows.Count >= 1) {
                    foreach (DataRow drSerialNumber in dtSerialNumbers.Rows) {
                        // Only the id is taken from this query. Each SerialNumber constructor runs
                        // its own query to fetch the full row, so N serial numbers cost N+1 round
                        // trips.
                        SerialNumbers.Add(new SerialNumber(drSerialNumber.Field<int>("idSerialNo")));
                    }
                }
            } else {
                throw new Exception("Failure to find fixed asset with ID = '" + id.ToString() + "' ");
            }
        }
        /// <summary>
        /// Loads by asset code. If two rows share the same code, the Rows.Count check fails and the
        /// constructor throws, just as it does when no row is found.
        /// </summary>
        public FixedAsset(string assetCode) {
            SerialNumbers = new List<SerialNumber>();
            _sql = @"SELECT idAssetNo, cAssetCode, cTransferInd, iFromAssetNo, dFromTransferDate, iFromTransferPeriodNo, iToAssetNo, 
                            dToTransferDate, iToTransferPeriodNo, cAssetDesc, iAssetTypeNo, iCostCenterNo, iLocationNo, iSupplierNo,
                            iCapexBudgetNo, iCapexOrderNo, fNoOfUnits, dPurchaseDate, dDepreciationStartDate, iDepreciationStartPeriodNo, 
                            dWTStartDate, iWTStartPeriodNo, fPurchaseValue, fRevalueValue, fInsuredValue, fResidualValue, fScrapValue,
                            fDeprPriorYearsTakeOn, fDeprCurrYearTakeOn, fWTPriorYearsTakeOn, fWTCurrYearTakeOn, fSellingPrice, dSellingDate,
                            dReplacementDate, fReplacementCost, iBookOverrideMonths, iTaxOverrideMonths, dLastImportDate, iToAssetNo2,
                            cCurrentInd, cBarCode, dOverrideDate, dOriginalWTStartDate, dOriginalDeprStartDate, iMasterAssetID, cMasterAssetCode,
                            fBookInitialAllowance, fTaxInitialAllowance, bInitialAllowancePosted, fDivAssetBookPriorYearDepr, fDivAssetBookCurrYearDepr,
                            fDivAssetTaxPriorYearDepr, fDivAssetTaxCurrYearDepr, iDivAssetBookBlockPeriods, iDivAssetTaxBlockPeriods, cSellOrScrap,
                            cSellScrapReason, dDivDate, fWTResidualValue, bWTWriteOffAsset, fCGTBaseCost, bCGTRolloverRelief, idFinMethod, fFinRate,
                            fFinResidual, cFinSecurities, fFinPeriod, cFinAccountNumber, cFinWhere, fImpairmentCost, cRevaluationMethod,
                            _btblFAAsset_iBranchID, _btblFAAsset_dCreatedDate, _btblFAAsset_dModifiedDate, _btblFAAsset_iCreatedBranchID,
                            _btblFAAsset_iModifiedBranchID, _btblFAAsset_iCreatedAgentID, _btblFAAsset_iModifiedAgentID, _btblFAAsset_iChangeSetID
                     FROM _btblFAAsset
                     WHERE cAssetCode = '" + EscapeSql(assetCode) + @"' ";
            DataTable results = DatabaseContext.ExecuteCommandDataTable(_sql);
            if (results != null && results.Rows.Count == 1) {
                RawFieldData = results.Rows[0];
                // Uses the caller's assetCode parameter directly, since it already matched the
                // row.
                _sql = @"SELECT idSerialNo 
                         FROM _btblFAAssetSerialNo 
                         WHERE cAssetCode = '" + EscapeSql(assetCode) + @"' ";
                DataTable dtSerialNumbers = DatabaseContext.ExecuteCommandDataTable(_sql);
                if (dtSerialNumbers != null && dtSerialNumbers.Rows.Count >= 1) {
                    foreach (DataRow drSerialNumber in dtSerialNumbers.Rows) {
                        SerialNumbers.Add(new SerialNumber(drSerialNumber.Field<int>("idSerialNo")));
                    }
                }
            } else {
                throw new Exception("Failure to find fixed asset with code = '" + assetCode + "' ");
            }
        }
        public int Id {
            get {
                return GetField<int>("idAssetNo");
            }
            set {
                SetField("idAssetNo", value);
            }
        }
        public string AssetCode {
            get {
                return GetField<string>("cAssetCode");
            }
            set {
                SetField("cAssetCode", value);
            }
        }
        public string Description {
            get {
                return GetField<string>("cAssetDesc");
            }
            set {
                SetField("cAssetDesc", value);
            }
        }
        public string Barcode {
            get {
                return GetField<string>("cBarCode");
            }
            set {
                SetField("cBarCode", value);
            }
        }
        public int MasterAssetId {
            get {
                return GetField<int>("iMasterAssetID");
            }
            set {
                SetField("iMasterAssetID", value);
            }
        }
        public double NumberOfUnits {
            get {
                return GetField<double>("fNoOfUnits");
            }
            set {
                SetField("fNoOfUnits", value);
            }
        }
        public int AssetTypeId {
            get {
                return GetField<int>("iAssetTypeNo");
            }
            set {
                SetField("iAssetTypeNo", value);
            }
        }
        /// <summary>
        /// Each get constructs a new AssetType from AssetTypeId, which means a fresh lookup every
        /// time. The setter stores only value.Id, so a null value throws NullReferenceException.
        /// </summary>
        public AssetType AssetType {
            get {
                return new AssetType(AssetTypeId);
            }
            set {
                SetField("iAssetTypeNo", value.Id);
            }
        }
        public int CostCentreId {
            get {
                return GetField<int>("iCostCenterNo");
            }
            set {
                SetField("iCostCenterNo", value);
            }
        }
        public CostCentre CostCentre {
            get {
                return new CostCentre(CostCentreId);
            }
            set {
                SetField("iCostCenterNo", value.Id);
            }
        }
        public int LocationId {
            get {
                return GetField<int>("iLocationNo");
            }
            set {
                SetField("iLocationNo", value);
            }
        }
        public AssetLocation Location {
            get {
                return new AssetLocation(LocationId);
            }
            set {
                SetField("iLocationNo", value.Id);
            }
        }
        public int SupplierId {
            get {
                return GetField<int>("iSupplierNo");
            }
            set {
                SetField("iSupplierNo", value);
            }
        }
        /// <summary>
        /// Reading this property throws whenever SupplierId matches no Vendor row, because the
        /// Supplier(int) constructor requires exactly one row. Use SupplierId when the id alone is
        /// enough.
        /// </summary>
        public Supplier Supplier {
            get {
                return new Supplier(SupplierId);
            }
            set {
                SetField("iSupplierNo", value.Id);
            }
        }
        public int CapexOrderId {
            get {
                return GetField<int>("iCapexOrderNo");
            }
            set {
                SetField("iCapexOrderNo", value);
            }
        }
        public double PurchasePrice {
            get {
                return GetField<double>("fPurchaseValue");
            }
            set {
                SetField("fPurchaseValue", value);
            }
        }
        public double InsuredPrice {
            get {
                return GetField<double>("fInsuredValue");
            }
            set {
                SetField("fInsuredValue", value);
            }
        }
        public double ScrapValue {
            get {
                return GetField<double>("fScrapValue");
            }
            set {
                SetField("fScrapValue", value);
            }
        }
        public DateTime PurchaseDate {
            get {
                return GetField<DateTime>("dPurchaseDate");
            }
            set {
                SetField("dPurchaseDate", value);
            }
        }
        public DateTime ReplacementDate {
            get {
                return GetField<DateTime>("dReplacementDate");
            }
            set {
                SetField("dReplacementDate", value);
            }
        }
        public double ReplacementCost {
            get {
                return GetField<double>("fReplacementCost");
            }
            set {
                SetField("fReplacementCost", value);
            }
        }
        public double BaseCost {
            get {
                return GetField<double>("fCGTBaseCost");
            }
            set {
                SetField("fCGTBaseCost", value);
            }
        }
        public bool RollOverRelief {
            get {
                return GetField<bool>("bCGTRolloverRelief");
            }
            set {
                SetField("bCGTRolloverRelief", value);
            }
        }
        /// <summary>
        /// Saved by Save after the asset row. Each entry is stamped with this asset's code first,
        /// so new or moved serial numbers end up linked to it.
        /// </summary>
        public List<SerialNumber> SerialNumbers;
        /// <summary>
        /// Equivalent to the string constructor, so the same not-found and duplicate rules apply.
        /// </summary>
        public static FixedAsset GetByCode(string assetCode) {
            return new FixedAsset(assetCode);
        }
        /// <summary>
        /// Throws on the first rule it breaks. An empty asset code is accepted only when
        /// auto-numbering is enabled, because Save then generates one. Zero in the type, cost
        /// centre or location id counts as not chosen.
        /// </summary>
        public void ValidateFields() {
            if (!Defaults.FixedAsset.AutoNumber.Enabled && GetField<string>("cAssetCode") == string.Empty) {
                throw new Exception("Unable to save an asset without an asset code defined.");
            }
            if (GetField<string>("cAssetDesc") == string.Empty) {
                throw new Exception("Asset Description is required!");
            }
            if (GetField<int>("iAssetTypeNo") == 0) {
                throw new Exception("Asset Type is required!");
            }
            if (GetField<int>("iCostCenterNo") == 0) {
                throw new Exception("Cost Centre is required!");
            }
            if (GetField<int>("iLocationNo") == 0) {
                throw new Exception("Location is required!");
            }
        }
        /// <summary>
        /// Validation runs before any code is generated, so a new auto-numbered asset passes with
        /// an empty code and receives its code below.
        /// </summary>
        public int Save() {
            int id = GetField<int>("idAssetNo");
            ValidateFields();
            // Only new assets, meaning those with id 0, are numbered. An existing asset keeps its
            // code even when auto-numbering is enabled.
            if (id == 0 && Defaults.FixedAsset.AutoNumber.Enabled) {
                // With auto-numbering on, a caller-supplied code is rejected instead of
                // overwritten.
                if (GetField<string>("cAssetCode") != string.Empty) {
                    throw new Exception("The system is configured to use automatic asset code numbering, you are not permitted to supply an asset code");
                }
                // The prefix is built from the description with spaces removed. Example with
                // AlphaLength 4 and UpperCase on: "Office Desk" becomes "OfficeDesk", then "Offi",
                // then "OFFI".
                string newAutoNumber = GetField<string>("cAssetDesc").Replace(" ", "");
                if (newAutoNumber.Length < Defaults.FixedAsset.AutoNumber.AlphaLength) {
                    throw new Exception("Description field needs to be atleast " + Defaults.FixedAsset.AutoNumber.AlphaLength.ToString() + " characters long as per settings in auto numbering (excluding spaces)");
                }
                newAutoNumber = newAutoNumber.Substring(0, Defaults.FixedAsset.AutoNumber.AlphaLength);
                if (Defaults.FixedAsset.AutoNumber.UpperCase) {
                    newAutoNumber = newAutoNumber.ToUpper();
                }
                try {
                    // For existing codes that start with the prefix and go on with digits only, this
                    // removes the prefix and casts the remainder to int, then takes the largest
                    // value. IsNull turns "no match" into 0. Example: the codes OFFI0003, OFFI0007
                    // and OFFICE give 7.
                    _sql = @"SELECT IsNull((SELECT MAX(CAST(REPLACE(cAssetCode, '" + EscapeSql(newAutoNumber) + @"', '') AS int)) 
                                            FROM _btblFAAsset 
                                            WHERE cAssetCode LIKE '" + EscapeSql(newAutoNumber) + @"%'
                                              AND REPLACE(cAssetCode, '" + EscapeSql(newAutoNumber) + @"', '') NOT LIKE '%[^0-9]%'), 0) ";
                    int nextAutoNumber = DatabaseContext.ExecuteCommand<int>(_sql) + 1;
                    // The counter is left-padded with zeros to fill Length minus AlphaLength
                    // characters. Example: Length 8, AlphaLength 4, counter 8 gives 8-4-1 = 3
                    // zeros, so the code is "OFFI0008".
                    newAutoNumber = newAutoNumber + new String('0', Defaults.FixedAsset.AutoNumber.Length - Defaults.FixedAsset.AutoNumber.AlphaLength - nextAutoNumber.ToString().Length) + nextAutoNumber.ToString();
                } catch (Exception ex) {
                    // Reached if the query throws, or if the zero count above is negative (the
                    // counter has outgrown the code length), because the String constructor then
                    // throws. The asset is not saved, so no code is handed out twice.
                    throw new Exception("Unable to generate the next asset code for prefix '" + newAutoNumber + "': " + ex.Message, ex);
                }
                // The generated code is written to the record before SaveToDB, so the inserted row
                // carries it.
                SetField("cAssetCode", newAutoNumber);
            }
            // The asset row has to be written before the loop below, which reads AssetCode from
            // this object for each serial number.
            SaveToDB("_btblFAAsset", "idAssetNo");
            if (SerialNumbers != null && SerialNumbers.Count >= 1) {
                foreach (SerialNumber serialNumber in SerialNumbers) {
                    // Overwrites whatever code each serial number held, so they all follow this
                    // asset.
                    serialNumber.AssetCode = AssetCode;
                    serialNumber.Save();
                }
            }
            return GetField<int>("idAssetNo");
        }
        /// <summary>
        /// Doubles single quotes so the value can be placed inside a quoted SQL literal. Null
        /// passes through unchanged.
        /// </summary>
        private static string EscapeSql(string value) {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
