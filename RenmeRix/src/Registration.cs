/*
 * Reads a product's license key from a local license file or from a SQL Server table, rebuilds the
 * end date embedded in the key, and returns the number of days left, logging progress along the
 * way. DaysLeft is the main path. It picks the source by whether a connection string was given,
 * uses the two private SQL helpers in the database case, and then splits the key on dashes to get
 * the date parts. Register opens a modal registration form for the same program code and
 * connection string. The class also holds character-substitution routines for machine names, a
 * helper that formats a date into dash-separated parts, and web-service endpoint and binding
 * settings.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.ServiceModel;
using System.Windows.Forms;

namespace RenmeRix
{
    /// <summary>
    /// Designed for Registration of products
    /// </summary>
    public class Registration
    {
        /// <summary>
        /// Logged by both failure paths of DaysLeft; one of them appends the exception message
        /// after a vertical bar.
        /// </summary>
        private const string EXPIRED = "License key has expired, please register before you can continue using this product";
        private static string MONTHLYEMAILADDRESS => "monthly@vendor.example";

        /// <summary>
        /// Runs a query on a newly opened connection and returns all rows of the result in a fresh
        /// DataTable. A null parameter array is allowed, and the command then runs with no
        /// parameters.
        /// </summary>
        private static DataTable ExecuteCommandDataTable(string sql, string strConnectionString, params SqlParameter[] parameters)
        {
            using (SqlCommand cmd = new SqlCommand(sql))
            {
                if (parameters != null)
                    cmd.Parameters.AddRange(parameters);
                SqlConnection sqlConn = new SqlConnection(strConnectionString);
                sqlConn.Open();
                cmd.Connection = sqlConn;
                // The adapter fills the table from the command, which already has its open
                // connection attached.
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                DataTable dtbl = new DataTable();
                da.Fill(dtbl);
                return dtbl;
            }
        }
        /// <summary>
        /// Runs a statement that returns no rows. The default empty connection string cannot be
        /// opened, so callers must pass a real one, as DaysLeft does.
        /// </summary>
        private static void ExecuteCommandNonQuery(string sql, string strConnectionString = "")
        {
            using (SqlCommand cmd = new SqlCommand(sql))
            {
                SqlConnection sqlConn = new SqlConnection(strConnectionString);
                sqlConn.Open();
                cmd.Connection = sqlConn;
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Shows the registration form modally, so the call returns only once the user closes it.
        /// </summary>
        public static void Register(string shortProgramCode, string connectionString = "")
        {
            var frmRegistration = new frmRegistration(shortProgramCode, connectionString);
            frmRegistration.ShowDialog();
        }
        /// <summary>
        /// Built from this machine's name through MachineNameCrypto.Encrypt and recomputed on each
        /// read.
        /// </summary>
        public static string GetAuthCode => MachineNameCrypto.Encrypt(Environment.MachineName);

        /// <summary>
        /// Decrypt string text. Only to be used within this library and/or with correct data
        /// </summary>
        public static string MachineNameDecrypt(string machineNameToDecrypt)
        {
            // Runs as a chain of whole-string replacements, so order matters. Uppercase letters
            // are first turned into lowercase ones, and only afterwards are lowercase f to o
            // turned into digits. That second pass also acts on letters made by the first, so an
            // input A becomes l and then 7.
            machineNameToDecrypt = machineNameToDecrypt.Replace('A', 'l');
            machineNameToDecrypt = machineNameToDecrypt.Replace('B', 'k');
            machineNameToDecrypt = machineNameToDecrypt.Replace('C', 'j');
            machineNameToDecrypt = machineNameToDecrypt.Replace('D', 'h');
            machineNameToDecrypt = machineNameToDecrypt.Replace('E', 'p');
            machineNameToDecrypt = machineNameToDecrypt.Replace('F', 'o');
            machineNameToDecrypt = machineNameToDecrypt.Replace('G', 'i');
            machineNameToDecrypt = machineNameToDecrypt.Replace('H', 'u');
            machineNameToDecrypt = machineNameToDecrypt.Replace('I', 'y');
            machineNameToDecrypt = machineNameToDecrypt.Replace('J', 'm');
            machineNameToDecrypt = machineNameToDecrypt.Replace('K', 'n');
            machineNameToDecrypt = machineNameToDecrypt.Replace('L', 'b');
            machineNameToDecrypt = machineNameToDecrypt.Replace('M', 'v');
            machineNameToDecrypt = machineNameToDecrypt.Replace('N', 'c');
            machineNameToDecrypt = machineNameToDecrypt.Replace('O', 'x');
            machineNameToDecrypt = machineNameToDecrypt.Replace('P', 'z');
            machineNameToDecrypt = machineNameToDecrypt.Replace('Q', 'g');
            machineNameToDecrypt = machineNameToDecrypt.Replace('R', 'f');
            machineNameToDecrypt = machineNameToDecrypt.Replace('S', 'd');
            machineNameToDecrypt = machineNameToDecrypt.Replace('T', 's');
            machineNameToDecrypt = machineNameToDecrypt.Replace('U', 'a');
            machineNameToDecrypt = machineNameToDecrypt.Replace('V', 't');
            machineNameToDecrypt = machineNameToDecrypt.Replace('W', 'r');
            machineNameToDecrypt = machineNameToDecrypt.Replace('X', 'e');
            machineNameToDecrypt = machineNameToDecrypt.Replace('Y', 'w');
            machineNameToDecrypt = machineNameToDecrypt.Replace('Z', 'q');

            machineNameToDecrypt = machineNameToDecrypt.Replace('o', '0');
            machineNameToDecrypt = machineNameToDecrypt.Replace('n', '9');
            machineNameToDecrypt = machineNameToDecrypt.Replace('m', '8');
            machineNameToDecrypt = machineNameToDecrypt.Replace('l', '7');
            machineNameToDecrypt = machineNameToDecrypt.Replace('k', '6');
            machineNameToDecrypt = machineNameToDecrypt.Replace('j', '5');
            machineNameToDecrypt = machineNameToDecrypt.Replace('i', '4');
            machineNameToDecrypt = machineNameToDecrypt.Replace('h', '3');
            machineNameToDecrypt = machineNameToDecrypt.Replace('g', '2');
            machineNameToDecrypt = machineNameToDecrypt.Replace('f', '1');

            // A star is turned into an underscore before a percent sign becomes a star, so stars
            // produced by the second step are not turned into underscores; each at sign then
            // becomes a dash.
            machineNameToDecrypt = machineNameToDecrypt.Replace('*', '_');
            machineNameToDecrypt = machineNameToDecrypt.Replace('%', '*');
            return machineNameToDecrypt.Replace("@", "-");
        }
        /// <summary>
        /// Picks the local web-service address when the upper-cased machine name equals the named
        /// development machine, and the remote server address otherwise. A new EndpointAddress is
        /// built on each read.
        /// </summary>
        private System.ServiceModel.EndpointAddress endPointAddress => new System.ServiceModel.EndpointAddress(new Uri(Environment.MachineName.ToUpper() == "DEV-PC" ? "http://localhost/License_WebService/Service.asmx" : "http://203.0.113.45/License/Service.asmx"));
        /// <summary>
        /// Both limits are set to int.MaxValue. In the default buffered transfer mode the binding
        /// requires MaxBufferSize to equal MaxReceivedMessageSize.
        /// </summary>
        private BasicHttpBinding httpBinding => new BasicHttpBinding { MaxReceivedMessageSize = 2147483647, MaxBufferSize = int.MaxValue };

        /// <summary>
        /// Get the days left for this product's license to expire
        /// </summary>
        /// <param name="shortProgramCode">Code to access and verify license</param>
        /// <param name="connectionString">If left blank, the license file will be read for 'Key' under the shortProgramCode setting group</param>
        /// <param name="showLogging">Show actions to the log</param>
        public static int DaysLeft(string shortProgramCode, string connectionString = "", bool showLogging = true)
        {
            string appDir = AppDomain.CurrentDomain.BaseDirectory;
            // Without a connection string, the license file must exist in the application base
            // directory, or 0 is returned at once with no logging. This check runs before the
            // desktop redirection below.
            if (connectionString == "" && !System.IO.File.Exists(Path.Combine(appDir, "License.db")))
                return 0;

            var init = Initialize.Instance;
            DateTime currentDate = DateTime.MinValue;


            if (showLogging)
            {
                Log.Write("Verifying Registration...", Color.Blue, "DaysLeft");
                Log.Write("Please email any registration queries to [registrations@vendor.example]", Color.Black, "DaysLeft");
            }

            string key = string.Empty;

            if (connectionString == "") //use license file if connection string is empty
            {
                try
                {
                    string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    // BaseDirectory ends with a separator, so its last character is dropped before
                    // the comparison. When the program runs from the desktop, the license file is
                    // read from a folder named after the product under the roaming
                    // application-data folder, which is created if missing.
                    if (appDir.Substring(0, appDir.Length - 1) == desktopPath)
                    {
                        appDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName);
                        Directory.CreateDirectory(appDir);
                    }

                    ConfigFile cf;
                    cf = new ConfigFile(Path.Combine(appDir, "License.db"));

                    // Reads the Key value from the section named by the program code and passes it
                    // through Encryption.UnprotectPassword before it is parsed below.
                    key = RenmeRix.Encryption.UnprotectPassword(cf.ReadValue(shortProgramCode, "Key"));

                }
                catch (Exception ex)
                {
                    // Matches the exception message text exactly to log a connection hint; any
                    // other failure is logged in full, and both cases report 0 days.
                    if (ex.Message == "Unable to connect to the remote server")
                    {
                        Log.Write("Unable to connect to licensing server for GetSerial method, please ensure your internet is working.",
                            Color.Red, "DaysLeft");
                    }
                    else
                    {
                        Log.Write(ex, "DaysLeft");
                    }
                    return 0;
                }
            }
            else //sql server is used if connection string is not empty
            {
                // Creates the license table only if it does not exist yet, so the SELECT that
                // follows also works on a fresh database.
                ExecuteCommandNonQuery(@"IF NOT EXISTS (SELECT 1 FROM sys.tables WHERE name = '_idife')
                               BEGIN
                                 CREATE TABLE [dbo].[_idife](
                                 	[ProductName] [varchar](50) NULL,
                                 	[Serial] [varchar](100) NULL
                                 ) ON [PRIMARY]
                               END ", connectionString);

                // The program code is sent as a parameter. A null code becomes DBNull, and since
                // NULL never compares equal in SQL, it matches no row.
                DataTable dt_lic = ExecuteCommandDataTable("SELECT * FROM _idife WHERE ProductName = @ProductName", connectionString,
                    new SqlParameter("@ProductName", (object)shortProgramCode ?? DBNull.Value));
                // Only exactly one matching row is used. No row, or duplicate rows, leave the key
                // empty, which fails the parsing below and yields 0.
                if (dt_lic != null && dt_lic.Rows.Count == 1)
                {
                    key = dt_lic.Rows[0]["Serial"].ToString();
                }
            }
            try
            {

                string[] arrDateTime;
                // Splitting an empty key gives one empty part, so reading part 7 throws, and the
                // inner catch logs the expiry message and returns 0.
                arrDateTime = key.Split('-');
                try
                {
                    // Reads part 7 only to require at least eight dash-separated parts; parts 1, 3
                    // and 5 hold the day, year and month.
                    string test = arrDateTime[7];
                    int intYear = int.Parse(arrDateTime[3]);
                    int intMonth = int.Parse(arrDateTime[5]);
                    int intDay = int.Parse(arrDateTime[1]);

                    // Both dates are at midnight, so the difference is in whole days. An end date
                    // ten days ahead gives 10, today gives 0 and yesterday gives -1, and negative
                    // values are returned as they are.
                    DateTime dt1 = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day); //today
                    // A month or day out of range, like an unparsable number above, throws and
                    // lands in the catch below, giving 0.
                    DateTime dt2 = new DateTime(intYear, intMonth, intDay); //end
                    TimeSpan diff = dt2.Subtract(dt1);

                    bool expired = diff <= TimeSpan.FromDays(0);

                    // The message is red when 30 or fewer days remain, which includes past end
                    // dates.
                    if (showLogging)
                        Log.Write("License expires in: " + diff.Days.ToString() + " days", diff.Days <= 30 ? Color.Red : Color.Green, "DaysLeft");


                    return diff.Days;

                }
                catch (System.Exception ex)
                {
                    Log.Write(EXPIRED + "|" + ex.Message, Color.Red, "DaysLeft");
                    return 0;
                }
            }
            catch (Exception ex)
            {
                Log.Write(EXPIRED, Color.Red, "DaysLeft");
                Log.Write(ex.Message, Color.Gray, "DaysLeft");
                return 0;
            }

        }
        /// <summary>
        /// Formats a date as day, fixed text, year, fixed text and month, joined by dashes into
        /// five parts. The table maps months 1 to 12 onto the same numbers as strings, so June
        /// gives 6 as the last part.
        /// </summary>
        private string GetSerialDateTimeFromExpDate(DateTime dt)
        {
            string[] monthAsConst = new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12" };
            string retVal;

            retVal = dt.Day.ToString() + "-3nf9-" + dt.Year.ToString() + "-38nndo-" + monthAsConst[dt.Month - 1];
            return retVal;
        }
        private string MachineNameEncrypt(string TOEnc)
        {
            // Lowercases first so the letter replacements only see lowercase input. A star becomes
            // a percent sign before an underscore becomes a star, so the two stay distinct.
            TOEnc = TOEnc.ToLower();
            TOEnc = TOEnc.Replace('*', '%');
            TOEnc = TOEnc.Replace('_', '*');
            // Letters become uppercase letters before digits become lowercase f to o, so the digit
            // output is not remapped. For example pc-01 becomes EN-01 and then EN-of, while dashes
            // and other characters pass through unchanged.
            TOEnc = TOEnc.Replace('q', 'Z');
            TOEnc = TOEnc.Replace('w', 'Y');
            TOEnc = TOEnc.Replace('e', 'X');
            TOEnc = TOEnc.Replace('r', 'W');
            TOEnc = TOEnc.Replace('t', 'V');
            TOEnc = TOEnc.Replace('a', 'U');
            TOEnc = TOEnc.Replace('s', 'T');
            TOEnc = TOEnc.Replace('d', 'S');
            TOEnc = TOEnc.Replace('f', 'R');
            TOEnc = TOEnc.Replace('g', 'Q');
            TOEnc = TOEnc.Replace('z', 'P');
            TOEnc = TOEnc.Replace('x', 'O');
            TOEnc = TOEnc.Replace('c', 'N');
            TOEnc = TOEnc.Replace('v', 'M');
            TOEnc = TOEnc.Replace('b', 'L');
            TOEnc = TOEnc.Replace('n', 'K');
            TOEnc = TOEnc.Replace('m', 'J');
            TOEnc = TOEnc.Replace('y', 'I');
            TOEnc = TOEnc.Replace('u', 'H');
            TOEnc = TOEnc.Replace('i', 'G');
            TOEnc = TOEnc.Replace('o', 'F');
            TOEnc = TOEnc.Replace('p', 'E');
            TOEnc = TOEnc.Replace('h', 'D');
            TOEnc = TOEnc.Replace('j', 'C');
            TOEnc = TOEnc.Replace('k', 'B');
            TOEnc = TOEnc.Replace('l', 'A');

            TOEnc = TOEnc.Replace('1', 'f');
            TOEnc = TOEnc.Replace('2', 'g');
            TOEnc = TOEnc.Replace('3', 'h');
            TOEnc = TOEnc.Replace('4', 'i');
            TOEnc = TOEnc.Replace('5', 'j');
            TOEnc = TOEnc.Replace('6', 'k');
            TOEnc = TOEnc.Replace('7', 'l');
            TOEnc = TOEnc.Replace('8', 'm');
            TOEnc = TOEnc.Replace('9', 'n');
            TOEnc = TOEnc.Replace('0', 'o');
            return TOEnc;
        }
    }
}
