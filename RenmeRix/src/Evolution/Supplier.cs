/*
 * Wraps one row of the Vendor table, where DCLink is the numeric key and Account is the supplier's
 * code. A supplier can be loaded in full by code or by id. The static helpers resolve a code to
 * its DCLink without building an object. FixedAsset uses the id constructor for its Supplier
 * property.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Dynamic;
using System.Windows.Forms;

namespace RenmeRix.Evolution {
    public class Supplier : FieldData {
        /// <summary>
        /// Names three Vendor columns: DCLink, Account and Name.
        /// </summary>
        public enum Columns {
            DcLink,
            Account,
            Name
        }
        public int Id {
            get {
                return GetField<int>("DCLink");
            }
            set {
                SetField("DCLink", value);
            }
        }
        /// <summary>
        /// Same DCLink column as Id, so the two properties always agree.
        /// </summary>
        public int ID {
            get {
                return GetField<int>("DCLink");
            }
            set {
                SetField("DCLink", value);
            }
        }
        public string Code {
            get {
                return GetField<string>("Account");
            }
            set {
                SetField("Account", value);
            }
        }
        public string Description {
            get {
                return GetField<string>("Name");
            }
            set {
                SetField("Name", value);
            }
        }
        public string TaxNumber {
            get {
                return GetField<string>("Tax_Number");
            }
            set {
                SetField("Tax_Number", value);
            }
        }
        public bool IsOnHold {
            get {
                return GetField<bool>("On_Hold");
            }
            set {
                SetField("On_Hold", value);
            }
        }
        public bool IsForeignCurrencyAccount {
            get {
                return GetField<bool>("bForCurAcc");
            }
            set {
                SetField("bForCurAcc", value);
            }
        }
        /// <summary>
        /// Empty Vendor record with no DCLink set.
        /// </summary>
        public Supplier() {
            RawFieldData = NewRawFieldData("Vendor");
        }
        /// <summary>
        /// Loads every Vendor column for the given account code. Zero matches, or more than one,
        /// throw.
        /// </summary>
        public Supplier(string code) {
            DataTable results = DatabaseContext.ExecuteCommandDataTable("SELECT * FROM Vendor WHERE Account = '" + EscapeSql(code) + "' ");
            if (results != null && results.Rows.Count == 1) {
                RawFieldData = results.Rows[0];
            } else {
                throw new Exception("Unable to find supplier with code '" + code + "'");
            }
        }
        /// <summary>
        /// Loads by DCLink and requires exactly one row. FixedAsset.Supplier relies on this throw
        /// when the stored id is missing.
        /// </summary>
        public Supplier(int id) {
            DataTable results = DatabaseContext.ExecuteCommandDataTable("SELECT * FROM Vendor WHERE DCLink = '" + id.ToString() + "' ");
            if (results != null && results.Rows.Count == 1) {
                RawFieldData = results.Rows[0];
            } else {
                throw new Exception("Unable to find supplier with id '" + id.ToString() + "'");
            }
        }
        public static Supplier GetByCode(string code) {
            return new Supplier(code);
        }
        /// <summary>
        /// Returns DCLink without loading the row. IsNull maps "no such account" to -1, so callers
        /// test for -1 rather than catching an exception.
        /// </summary>
        public static int FastFindIdByCode(string code) {
            return DatabaseContext.ExecuteCommand<int>(@"SELECT IsNull((SELECT DCLink 
                                                                        FROM Vendor 
                                                                        WHERE Account = '" + EscapeSql(code) + @"'), -1) ");
        }
        /// <summary>
        /// Delegates to FastFindIdByCode, so it has the same -1 result when no supplier is found.
        /// </summary>
        public static int FindByCode(string code) {
            return FastFindIdByCode(code);
        }
        /// <summary>
        /// Doubles single quotes so a code containing an apostrophe stays inside its quoted
        /// literal. Null is returned as null.
        /// </summary>
        private static string EscapeSql(string value) {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
