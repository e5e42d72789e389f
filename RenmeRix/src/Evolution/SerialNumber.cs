/*
 * Maps one row of _btblFAAssetSerialNo, a serial number tied to a fixed asset by its asset code,
 * with unit number, barcode and location. Instances are either created empty or loaded by
 * idSerialNo. FixedAsset creates them while loading and sets their AssetCode before calling Save.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace RenmeRix.Evolution {
    public class SerialNumber : FieldData {
        public int Id {
            get {
                return GetField<int>("idSerialNo");
            }
            set {
                SetField("idSerialNo", value);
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
        public int UnitNo {
            get {
                return GetField<int>("iUnitNo");
            }
            set {
                SetField("iUnitNo", value);
            }
        }
        public string SerialNo {
            get {
                return GetField<string>("cSerialNo");
            }
            set {
                SetField("cSerialNo", value);
            }
        }
        public string Barcode {
            get {
                return GetField<string>("cBarcode");
            }
            set {
                SetField("cBarcode", value);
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
        /// <summary>
        /// Empty record for _btblFAAssetSerialNo. Save treats it as new because idSerialNo is never
        /// set here.
        /// </summary>
        public SerialNumber() {
            RawFieldData = NewRawFieldData("_btblFAAssetSerialNo");
        }
        /// <summary>
        /// Lookup by serial text is blocked because serial numbers can repeat. The Obsolete
        /// attribute warns callers at compile time, and the body always throws at run time.
        /// </summary>
        [Obsolete("SerialNumber(SerialNo) is no longer supported, please use SerialNumber(Id) instead.")]
        public SerialNumber(string serialNo) {
            throw new NotImplementedException("This method is not supported because duplicate serial numbers may exists thus returning the incorrect one");
        }
        /// <summary>
        /// Reads the full row, branch and audit columns included, by primary key. Both FixedAsset
        /// constructors depend on this to fill their serial-number lists.
        /// </summary>
        public SerialNumber(int id) {
            DataTable results = DatabaseContext.ExecuteCommandDataTable(@"SELECT idSerialNo, cAssetCode, iUnitNo, cSerialNo, cBarcode, iLocationNo,
                                                                                     _btblFAAssetSerialNo_iBranchID, _btblFAAssetSerialNo_dCreatedDate, _btblFAAssetSerialNo_dModifiedDate,
                                                                                     _btblFAAssetSerialNo_iCreatedBranchID, _btblFAAssetSerialNo_iModifiedBranchID, _btblFAAssetSerialNo_iCreatedAgentID, 
                                                                                     _btblFAAssetSerialNo_iModifiedAgentID, _btblFAAssetSerialNo_iChangeSetID
                                                                              FROM _btblFAAssetSerialNo
                                                                              WHERE idSerialNo = '" + id.ToString() + @"' ");
            // Exactly one row is required. Otherwise the constructor throws and no object is
            // created.
            if (results != null && results.Rows.Count == 1) {
                RawFieldData = results.Rows[0];
            } else {
                throw new Exception("Unable to find asset type with id '" + id.ToString() + "'");
            }
        }
        /// <summary>
        /// Writes the row through SaveToDB, naming the table and its key column idSerialNo.
        /// </summary>
        public void Save() {
            SaveToDB("_btblFAAssetSerialNo", "idSerialNo");
        }
    }
}
