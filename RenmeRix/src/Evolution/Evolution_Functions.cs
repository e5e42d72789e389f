/*
 * Reads the registration row of the common database into static fields and decodes a day count
 * from the stored registration code. It also wraps two tables as records read and written through
 * the FieldData base. LoadRegistration must run before DecodeExpiryDate, because the decoding
 * reads the code that the load stores. All registration values are static, so the whole process
 * shares one set. Account and AssetLocation load a single row in their constructors and throw when
 * exactly one row does not match; an asset location can also start empty and be saved.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using RenmeRix.Evolution;

namespace RenmeRix.Evolution
{
    /// <summary>
    /// Tools for handling Evolution registration data.
    /// </summary>
    public static class RegistrationUtil
    {
        /// <summary>
        /// Expiry date for a registration.
        /// </summary>
        public static DateTime ExpiryDate { get; private set; }

        public static string FServerCheckDigit { get; private set; }

        public static int ServerID { get; private set; }

        public static int Databases { get; private set; }

        public static int Spare { get; private set; }

        public static string CompanyName { get; private set; }

        public static int PINNumber { get; private set; }

        public static object FModulesRegistered { get; private set; }

        public static DateTime FExpiryDate { get; private set; }

        public static int NumUsers { get; private set; }

        public static string RegistrationCode { get; private set; }

        public static int FServerLoginDate { get; private set; }

        public static int ServerLoginDate { get; private set; }

        public static string ServerCheckDigit { get; private set; }

        /// <summary>
        /// The id column and the table name of the registration table, used together by the query
        /// and the id read in LoadRegistration.
        /// </summary>
        private static string RegCodeidField { get { return "idRegCode11"; } }

        private static string RegCodeTableName { get { return "_btblRegCode11"; } }

        public static string CommonDatabaseName { get; private set; }

        public static string CommonSQLServerName { get; private set; }

        /// <summary>
        /// Clears the values that LoadRegistration fills, so a failed load leaves blanks rather
        /// than the previous read. When the common connection is open, it also records its database
        /// name and the name the server reports for itself; when the connection is closed, those
        /// two keep their earlier values.
        /// </summary>
        private static void Reset()
        {
            CompanyName = "";
            PINNumber = 0;
            FModulesRegistered = null;
            FExpiryDate = DateTime.Now;
            NumUsers = 0;
            RegistrationCode = ""; ;
            FServerLoginDate = 0;
            Trunc(DateTime.Now);
            FServerCheckDigit = "";
            ServerID = 0;
            Databases = 0;
            Spare = 0;

            if (DatabaseContext.CommonDBConnection.State == System.Data.ConnectionState.Open)
            {
                CommonDatabaseName = DatabaseContext.CommonDBConnection.Database;
                // @@ServerName is the server's own name, which can differ from the data source
                // text used to connect.
                CommonSQLServerName = (string)DatabaseContext.ExecuteCommandScalar(DatabaseContext.CommonDBConnection, null, "select @@ServerName");
                return;
            }
        }

        /// <summary>
        /// Reads one row of the registration table. It returns false when there is no row, when
        /// dLastLogin is null, or when a column cast fails; fields assigned before the failure stay
        /// set. The query itself runs before the try, so an exception from it is not caught here.
        /// </summary>
        public static bool LoadRegistration()
        {
            Reset();
            DataRow result = DatabaseContext.ExecuteCommandSingleRow(DatabaseContext.CommonDBConnection, null,
                String.Format("select * from {0}", RegCodeTableName));
            try
            {
                if (result == null)
                    throw new Exception("The registration record could not be found.");

                if (result["dLastLogin"] == DBNull.Value)
                    throw new Exception("Please log in using this common database to register it.");

                ServerID = (int)result[RegCodeidField];
                CompanyName = (string)result["cCompanyName"];
                RegistrationCode = (string)result["cRegCode"];
                // dLastLogin holds a whole day count, turned into a date only for the log line;
                // for example, 2 gives two days after the base day.
                ServerLoginDate = (int)result["dLastLogin"];
                ServerCheckDigit = (string)result["cValidate"];

                Log.Write(String.Format("You last logged into this common database on: {0:yyyy/MM/dd}", RegistrationUtil.IntToDate(ServerLoginDate)));

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Example: 1 gives the day after the base and −1 the day before; the time of day is always
        /// midnight.
        /// </summary>
        private static DateTime IntToDate(int days)
        {
            // Returns a DateTime representing 00:00:00 on the day that is the given number of days after
            // 30/12/1899. The day count can be positive or negative - using negative day counts it is
            // possible to step backwards from 30/12/1899 as far back as the year 1.
            DateTime d = new DateTime(1899, 12, 30); //0
            return d.AddDays(days);
        }

        /// <summary>
        /// Parses the digits without any prefix. Example: "1F" gives 31 and "ffff" gives 65535. A
        /// non-hex character throws FormatException.
        /// </summary>
        private static int HexStrToInt(string input)
        {
            return Int32.Parse(input, System.Globalization.NumberStyles.HexNumber);
        }

        /// <summary>
        /// The inverse of IntToDate in whole days, ignoring the time of day. Example: two days and
        /// six hours after the base give 2. Because Days truncates toward zero, six hours before
        /// the base gives 0.
        /// </summary>
        private static int Trunc(DateTime date)
        {
            DateTime d = new DateTime(1899, 12, 30); //0;
            return date.Subtract(d).Days;
        }

        /// <summary>
        /// Produces lower-case digits padded on the left and never truncated. Example: (10, 1)
        /// gives "a" and (10, 3) gives "00a", but 255 with length 1 gives "ff" and −1 gives
        /// "ffffffff".
        /// </summary>
        private static string IntToHex(int number, int length)
        {
            var result = Convert.ToString(number, 16);
            return result.PadLeft(length, '0');
        }

        /// <summary>
        /// Returns −1 when the character is absent.
        /// </summary>
        private static int Pos(char c, string input)
        {
            // Counterpart of the "Pos" function in Delphi, but zero-based:
            // in Delphi, strings are indexed starting at 1!
            return input.IndexOf(c);
        }

        /// <summary>
        /// Sixteen characters, so each index from 0 to 15 maps to exactly one hex digit.
        /// </summary>
        private static string RegAlphabet
        {
            get
            {
                return "JT5YC1SM9K4EHLXZ";
            }
        }

        /// <summary>
        /// Replaces each character with its index in RegAlphabet, written as one hex digit, so four
        /// input characters give four digits.
        /// </summary>
        internal static string RandomCharsToHexStr(string RandChars)
        {
            string HexChars = "";
            for (int i = 0; i < RandChars.Length; i++)
            {
                // A character missing from the alphabet gives index −1, which formats as eight f
                // digits, so the result then grows longer than one digit per character.
                HexChars += IntToHex(Pos(RandChars[i], RegAlphabet), 1);
            }
            return HexChars;
        }

        /// <summary>
        /// Takes a 1-based start position. Example: Copy("ABCDEF", 2, 3) gives "BCD". It throws
        /// ArgumentOutOfRangeException when the input is too short.
        /// </summary>
        private static string Copy(string input, int start, int length)
        {
            return input.Substring(start - 1, length);
        }

        private static string RegistrationCodeNoSep { get { return GetRegistrationCodeNoSep(); } }

        /// <summary>
        /// Removes every hyphen, so "AB-CD" becomes "ABCD". Before the first Reset,
        /// RegistrationCode is null and this call throws.
        /// </summary>
        internal static string GetRegistrationCodeNoSep()
        {
            return RegistrationCode.Replace("-", "");
        }

        /// <summary>
        /// Takes the four characters starting at the 21st of the hyphen-free code and maps them to
        /// four hex digits. Those digits are read as a day count from the base, so the digits
        /// "0010" give 16 days. A code shorter than 24 characters throws from Copy. The catch
        /// rethrows, so the method either returns true or throws.
        /// </summary>
        public static bool DecodeExpiryDate()
        {
            try
            {
                Log.Write("Part0: " + RegistrationCodeNoSep);
                string Part1 = Copy(RegistrationCodeNoSep, 21, 4);
                Log.Write("Part1: " + Part1);
                string Part2 = RandomCharsToHexStr(Part1);
                Log.Write("Part2: " + Part2);
                int Part3 = HexStrToInt(Part2);
                Log.Write(String.Format("Part3: {0}", Part3));
                ExpiryDate = IntToDate(Part3);

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }

    /// <summary>
    /// Represents an Evolution Account Record
    /// </summary>
    public class Account : FieldData
    {
        
        /// <summary>
        /// Id
        /// </summary>
        public int Id
        {
            get
            {
                // AccountLink is the table's key column.
                return GetField<int>("AccountLink");
            }
            set
            {
                SetField("AccountLink", value);
            }
        }

        /// <summary>
        /// Sales Tax Type
        /// </summary>
        public TaxType InvTaxType
        {
            get
            {
                // Wraps the stored id in a new TaxType on every read. The setter stores only
                // value.Id, so a null value throws.
                return new TaxType(GetField<int>("iTaxTypeINVID"));
            }
            set
            {
                SetField("iTaxTypeINVID", value.Id);
            }
        }

        /// <summary>
        /// Exactly one matching row is required; no row or more than one throws, with the id in the
        /// message.
        /// </summary>
        public Account(int id)
        {
            DataTable t = DatabaseContext.ExecuteCommandDataTable(
                @"SELECT *
                        FROM Accounts
                        WHERE AccountLink = '" + id.ToString() + @"' ");

            if ((t != null) && (t.Rows.Count == 1))
            {
                RawFieldData = t.Rows[0];
                return;
            }
            throw new Exception("Unable to find Account with Id = '" + id.ToString() + "'");
        }
    }

    /// <summary>
    /// A fixed-asset location record over _btblFALocation; its properties read and write named
    /// columns of RawFieldData through the FieldData base.
    /// </summary>
    public class AssetLocation : FieldData
    {

        /// <summary>
        /// Id
        /// </summary>
        public int Id
        {
            get
            {
                return GetField<int>("idLocationNo");
            }
            set
            {
                SetField("idLocationNo", value);
            }
        }

        /// <summary>
        /// Code
        /// </summary>
        public string Code
        {
            get
            {
                return GetField<string>("cLocationCode");
            }
            set
            {
                SetField("cLocationCode", value);
            }
        }

        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get
            {
                return GetField<string>("cLocationDesc");
            }
            set
            {
                SetField("cLocationDesc", value);
            }
        }

        /// <summary>
        /// Create a new instance of a object
        /// </summary>
        public AssetLocation()
        {
            // Starts from an empty row for the table, so properties can be set before Save writes
            // it.
            RawFieldData = NewRawFieldData("_btblFALocation");
        }

        /// <summary>
        /// Create a new instance of an object from the Asset Location Code
        /// </summary>
        /// <param name="code">Unique code to Identify the object</param>
        public AssetLocation(string code)
        {
            // The code goes through SqlQuote, so an apostrophe in it is doubled inside the
            // literal.
            DataTable t = DatabaseContext.ExecuteCommandDataTable(
                @"SELECT idLocationNo, cLocationCode, cLocationDesc, _btblFALocation_iBranchID, _btblFALocation_dCreatedDate, _btblFALocation_dModifiedDate, _btblFALocation_iCreatedBranchID, _btblFALocation_iModifiedBranchID, _btblFALocation_iCreatedAgentID, _btblFALocation_iModifiedAgentID, _btblFALocation_iChangeSetID FROM _btblFALocation WHERE cLocationCode = '" + SqlQuote(code) + "' ");

            // Exactly one row is required; no row or a duplicated code throws.
            if ((t != null) && (t.Rows.Count == 1))
            {
                RawFieldData = t.Rows[0];
                return;
            }
            throw new Exception("Unable to find asset location with code '" + code + "'");
        }

        /// <summary>
        /// Create a new instance of an object from it's Id
        /// </summary>
        /// <param name="id">Unique identifier for the object</param>
        public AssetLocation(int id)
        {
            // Same column list as the lookup by code, so the two constructors produce the same
            // fields.
            DataTable t = DatabaseContext.ExecuteCommandDataTable(
                @"SELECT idLocationNo, cLocationCode, cLocationDesc, _btblFALocation_iBranchID, _btblFALocation_dCreatedDate, _btblFALocation_dModifiedDate, _btblFALocation_iCreatedBranchID, _btblFALocation_iModifiedBranchID, _btblFALocation_iCreatedAgentID, _btblFALocation_iModifiedAgentID, _btblFALocation_iChangeSetID FROM _btblFALocation WHERE idLocationNo = '" + id.ToString() + "' ");

            if ((t != null) && (t.Rows.Count == 1))
            {
                RawFieldData = t.Rows[0];
                return;
            }
            throw new Exception("Unable to find asset location with id '" + id.ToString() + "'");
        }

        /// <summary>
        /// Behaves like the code constructor, so it throws rather than returning null when the code
        /// is not found.
        /// </summary>
        public static AssetLocation GetByCode(string code)
        {
            return new AssetLocation(code);
        }

        /// <summary>
        /// Returns the unique Id for the Asset Location Code
        /// </summary>
        /// <param name="code">The unique Asset Location Code</param>
        /// <returns>the Asset Location Unique Id or -1 if not found</returns>
        public static int FastFindIdByCode(string code)
        {
            // IsNull turns "no matching row" into −1, so a missing code never throws here; if
            // several rows match, the server rejects the subquery.
            return DatabaseContext.ExecuteCommand<int>(
                @"SELECT IsNull((SELECT idLocationNo 
                                          FROM _btblFALocation 
                                          WHERE cLocationCode = '" + SqlQuote(code) + @"'), -1) ");
        }

        /// <summary>
        /// Escapes a value for use inside a quoted SQL string literal.
        /// </summary>
        private static string SqlQuote(string value)
        {
            // Null becomes an empty string, and each apostrophe is doubled; example: A'B becomes
            // A''B.
            return (value ?? "").Replace("'", "''");
        }

        public void Save()
        {
            // Hands the table name and its key column to the base SaveToDB, which writes
            // RawFieldData.
            SaveToDB("_btblFALocation", "idLocationNo");
        }

    }
}
