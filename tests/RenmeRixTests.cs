/*
 * Tests for the RenmeRix helpers, each one building its own inputs, calling the library and
 * asserting on the result. File tests write under a fresh folder from TempDir, and People supplies
 * a two-row table whose values hold a comma and an apostrophe. Tests that change process-wide
 * state, such as the static flag, the SQLite store or the current directory, put it back in a
 * finally block so later tests see it as before. The process test needs /bin/sh and /proc.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using ClosedXML.Excel;
using Intacct.SDK;
using Intacct.SDK.Functions.Common;
using RenmeRix;
using Xunit;

namespace Tests
{
    public class RenmeRixTests
    {
        /// <summary>
        /// Each call makes a new folder under the system temp path, named with a GUID in "N" form
        /// so runs never share files; the folders are not deleted afterwards.
        /// </summary>
        private static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "rx-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// "Anne, Jr" holds a comma and "O'Brien" an apostrophe, which the CSV and filter tests use
        /// to check quoting and escaping.
        /// </summary>
        private static DataTable People()
        {
            var table = new DataTable("People");
            table.Columns.Add("Name");
            table.Columns.Add("City");
            table.Rows.Add("Anne, Jr", "Cape Town");
            table.Rows.Add("O'Brien", "Auckland");
            return table;
        }

        [Fact]
        public void Maths_TellsNumbersFromText()
        {
            Assert.True(Maths.IsNumeric("12.5"));
            // IsInt accepts a value with spaces around it, but a string of only spaces is not a
            // number.
            Assert.True(Maths.IsInt(" 7 "));
            Assert.False(Maths.IsInt("  "));
            Assert.False(Maths.IsNumeric("abc"));
        }

        // Without a License.db beside the program and no connection string the licence has no days.
        [Fact]
        public void DaysLeft_WithoutLicenceFile_IsZero()
        {
            // This checks the precondition, since a License.db left in the output folder would
            // make the result depend on that file.
            Assert.False(System.IO.File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "License.db")));
            Assert.Equal(0, Registration.DaysLeft("RXTEST", "", false));
        }

        // Values, typed values with defaults, sections without case, the ignore list.
        [Fact]
        public void ConfigFile_ReadsWritesTypedValuesAndIgnoreList()
        {
            string path = Path.Combine(TempDir(), "Settings.ini");
            var config = new ConfigFile(path);
            // Before anything is written, unknown keys read as an empty string and as default(T),
            // so 0 and false.
            Assert.Equal("", config.ReadValue("FTP", "Host"));
            Assert.Equal(0, config.ReadValue<int>("FTP", "Port"));
            Assert.False(config.ReadValue<bool>("Excel", "Close"));

            config.WriteValue("FTP", "Host", "127.0.0.1");
            config.WriteValue("FTP", "Port", "2121");
            config.WriteValue("Excel", "Close", "True");
            // This write uses "Ftp", so the later read of "localhost" through "FTP" shows that the
            // section matched and was overwritten rather than added again.
            config.WriteValue("Ftp", "Host", "localhost");

            var other = new ConfigFile(path);
            Assert.Equal("localhost", other.ReadValue("FTP", "Host"));
            Assert.Equal(2121m, other.ReadValue<decimal>("ftp", "port"));
            Assert.True(other.ReadValue<bool>("Excel", "Close"));
            // "localhost" cannot be parsed as a double, so the typed read falls back to 0.0
            // instead of throwing.
            Assert.Equal(0.0, other.ReadValue<double>("FTP", "Host"));

            other.AddFileToIgnoreList("a=b.csv");
            other.AddFileToIgnoreList("c.csv");
            // The repeated name is not added twice, and the '=' in "a=b.csv" survives, so an entry
            // is not split into key and value.
            other.AddFileToIgnoreList("a=b.csv");
            // The list is read through the first instance after the second one wrote it, so it
            // must come from the file and not from a copy held by the object.
            Assert.Equal(new[] { "a=b.csv", "c.csv" }, config.GetFileIgnoreList);
        }

        // The connection settings read back as a connection string, the password protected in the file.
        [Fact]
        public void ConfigFile_SavedConnectionBuildsConnectionString()
        {
            string path = Path.Combine(TempDir(), "Settings.ini");
            var config = new ConfigFile(path);
            config.SaveConnection(ConfigFile.EvolutionSection, "127.0.0.1,1433", "Co1", "sa", "secret");
            // The raw file text must not contain the plain password.
            Assert.DoesNotContain("secret", System.IO.File.ReadAllText(path));
            var builder = new System.Data.SqlClient.SqlConnectionStringBuilder(config.GetEvolutionConnectionString(""));
            Assert.Equal("Co1", builder.InitialCatalog);
            Assert.Equal("secret", builder.Password);
            // A non-empty database argument replaces the saved catalog, so Co1 becomes Co2.
            Assert.Equal("Co2", new System.Data.SqlClient.SqlConnectionStringBuilder(config.GetEvolutionConnectionString("Co2")).InitialCatalog);
            // Nothing was saved for the common connection, and its string uses integrated
            // security.
            Assert.True(new System.Data.SqlClient.SqlConnectionStringBuilder(config.GetCommonConnectionString("")).IntegratedSecurity);
        }

        [Fact]
        public void Encryption_ProtectsReversibly()
        {
            string protectedText = Encryption.ProtectPassword("p@ss word");
            Assert.NotEqual("p@ss word", protectedText);
            Assert.Equal("p@ss word", Encryption.UnprotectPassword(protectedText));
            // An empty protected value gives an empty password back.
            Assert.Equal("", Encryption.UnprotectPassword(""));
        }

        // CSV written and read back, file archived and moved to Error, gzip.
        [Fact]
        public void File_CsvRoundTripArchiveMoveAndGzip()
        {
            string dir = TempDir();
            string csv = Path.Combine(dir, "people.csv");
            RenmeRix.File.DataTable2CSV(People(), csv, "|", true, true);
            // With the header flag set, the first line becomes the column names. With the
            // delimiter "|", the comma in "Anne, Jr" stays inside the value.
            DataTable read = RenmeRix.File.ReadCSVAsDataTable(csv, "|", true);
            Assert.Equal(new[] { "Name", "City" }, read.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("Anne, Jr", read.Rows[0]["Name"]);
            Assert.Equal("Auckland", read.Rows[1]["City"]);
            // Without the header flag, the header line is read as data, so 2 rows plus the header
            // give 3.
            Assert.Equal(3, RenmeRix.File.ReadCSVAsDataTable(csv, "|", false).Rows.Count);
            var quoted = new DataTable();
            quoted.Columns.Add("Text");
            // This value holds both quotes and the delimiter, so it only reads back whole if the
            // writer quotes and escapes it.
            quoted.Rows.Add("say \"hi\"|now");
            RenmeRix.File.DataTable2CSV(quoted, Path.Combine(dir, "quoted.csv"), "|");
            Assert.Equal("say \"hi\"|now", RenmeRix.File.ReadCSVAsDataTable(Path.Combine(dir, "quoted.csv"), "|", true).Rows[0][0]);
            // Writing into a folder that does not exist must throw.
            Assert.ThrowsAny<Exception>(() => RenmeRix.File.DataTable2CSV(quoted, Path.Combine(dir, "missing", "x.csv"), "|"));

            RenmeRix.File.CompressToGz(csv);
            // CompressToGz writes csv + ".gz" beside the file and leaves the CSV in place, since
            // the CSV is read again for the comparison.
            using (var gz = new GZipStream(System.IO.File.OpenRead(csv + ".gz"), CompressionMode.Decompress))
            using (var reader = new StreamReader(gz))
                Assert.Equal(System.IO.File.ReadAllText(csv), reader.ReadToEnd());

            new FileInfo(csv).MoveToErrorFolder();
            Assert.False(System.IO.File.Exists(csv));
            // The file lands under an Error folder beside it, possibly in a subfolder, with its
            // name prefixed, hence the wildcard and the recursive search.
            Assert.Single(Directory.GetFiles(Path.Combine(dir, "Error"), "*people.csv", SearchOption.AllDirectories));

            string archived = Path.Combine(dir, "rx-archive-" + Guid.NewGuid().ToString("N") + ".txt");
            System.IO.File.WriteAllText(archived, "x");
            RenmeRix.File.Archive(archived);
            Assert.False(System.IO.File.Exists(archived));
            // Archive puts the copy under Archive in the application's startup folder, not beside
            // the source. The test deletes the copy so later runs find exactly one.
            string[] copies = Directory.GetFiles(Path.Combine(System.Windows.Forms.Application.StartupPath, "Archive"), "*" + Path.GetFileName(archived), SearchOption.AllDirectories);
            Assert.Single(copies);
            System.IO.File.Delete(copies[0]);
        }

        // A file moved to Error while its stamped name is taken is still kept there.
        [Fact]
        public void File_MoveToErrorFolder_KeepsTheFileWhenItsStampedNameIsTaken()
        {
            // The month folder uses the "yyyy-MMM" form of the current date, matching where
            // MoveToErrorFolder places files.
            string dir = TempDir(), month = Path.Combine(dir, "Error", DateTime.Now.ToString("yyyy-MMM")), csv = Path.Combine(dir, "a.csv");
            Directory.CreateDirectory(month);
            // This takes the stamped names for now, now + 1 s and now + 2 s, so the name the move
            // would first try is likely already in use.
            for (int s = 0; s < 3; s++)
                System.IO.File.WriteAllText(Path.Combine(month, "[" + DateTime.Now.AddSeconds(s).ToString("yyyy.MM.dd HH.mm.ss") + "] - a.csv"), "old");
            System.IO.File.WriteAllText(csv, "new");
            new FileInfo(csv).MoveToErrorFolder();
            // The old files all hold "old", so finding "new" proves the moved file was kept under
            // some other name.
            Assert.Contains("new", Directory.GetFiles(month).Select(f => System.IO.File.ReadAllText(f)));
        }

        // A DataTable written as xlsx reads back.
        [Fact]
        public void File_DataTableToXlsx_WritesWorkbook()
        {
            string xlsx = Path.Combine(TempDir(), "people.xlsx");
            RenmeRix.File.DataTableToXlsx(People(), xlsx);
            using (var workbook = new XLWorkbook(xlsx))
            {
                Assert.Equal("Name", workbook.Worksheet(1).Cell(1, 1).GetString());
                // Row 1 holds the header, so the second person is in row 3.
                Assert.Equal("O'Brien", workbook.Worksheet(1).Cell(3, 1).GetString());
            }
        }

        // Working days skip weekends and public holidays; day suffixes.
        [Fact]
        public void Extensions_AddWorkingDaysSkipsHolidays()
        {
            // Traced for za: 24 Dec 2025 is a Wednesday, 25 and 26 are holidays and 27 and 28 a
            // weekend, so 29 is day 1 and 30 is day 2.
            var weekend = new List<DayOfWeek> { DayOfWeek.Saturday, DayOfWeek.Sunday };
            // 25 and 26 December are public holidays in South Africa, 27-28 a weekend.
            Assert.Equal(new DateTime(2025, 12, 30), new DateTime(2025, 12, 24).AddWorkingDays(2, weekend, "za"));
            // 6 February (Waitangi Day) is a holiday in New Zealand only.
            Assert.Equal(new DateTime(2026, 2, 9), new DateTime(2026, 2, 5).AddWorkingDays(1, weekend, "nz"));
            // 5 Feb 2026 is a Thursday, so without the NZ holiday the next working day is Friday
            // the 6th.
            Assert.Equal(new DateTime(2026, 2, 6), new DateTime(2026, 2, 5).AddWorkingDays(1, weekend, "za"));
            // An unknown country code is rejected with an ArgumentException.
            Assert.Throws<ArgumentException>(() => DateTime.Today.AddWorkingDays(1, weekend, "xx"));
            // 11, 12 and 13 take "th" although they end in 1, 2 and 3, while 22 takes "nd".
            Assert.Equal("1st 2nd 3rd 4th 11th 12th 13th 22nd", string.Join(" ", new[] { 1, 2, 3, 4, 11, 12, 13, 22 }.Select(d => d + d.GetDaySuffix())));
        }

        // KillProcess ends the started process and the process it started.
        [Fact]
        public void Extensions_KillProcessEndsTheTree()
        {
            // The shell starts sleep in the background, prints its PID and waits, so the shell has
            // a child process to end.
            var psi = new System.Diagnostics.ProcessStartInfo("/bin/sh", "-c \"sleep 60 & echo $!; wait\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (var shell = System.Diagnostics.Process.Start(psi))
            {
                // The first output line is the background sleep's PID.
                int child = int.Parse(shell.StandardOutput.ReadLine());
                Assert.False(RenmeRix.Extensions.HasExited(shell));
                shell.KillProcess();
                Assert.True(shell.WaitForExit(5000));
                // This polls up to 50 × 100 ms, about 5 s, for the child's /proc entry to go away,
                // since the kill may finish after the shell has exited.
                for (int i = 0; i < 50 && Directory.Exists("/proc/" + child); i++) System.Threading.Thread.Sleep(100);
                Assert.False(Directory.Exists("/proc/" + child));
            }
        }

        // Filter, strings, hashes, the AES pair.
        [Fact]
        public void Extensions_FilterStringsAndHashes()
        {
            // The apostrophe in "O'Brien" must not break the filter.
            DataTable filtered = People().FilterByColumn("Name", "O'Brien");
            Assert.Equal("Auckland", filtered.Rows.Cast<DataRow>().Single()["City"]);
            Assert.Single(People().FilterByColumn("City", "Auckland").Rows.Cast<DataRow>());
            // An unknown column gives an empty table instead of an exception.
            Assert.Equal(0, People().FilterByColumn("Missing", "x").Rows.Count);

            Assert.Equal("abc", "abcdef".Left(3));
            Assert.Equal("def", "abcdef".Right(3));
            Assert.Equal("Hello World", "hello world".ToTitleCase());
            // "é" checks that the Base64 pair goes through UTF-8 both ways.
            Assert.Equal("héllo", "héllo".Base64EncodeUTF8().Base64DecodeUTF8());
            // This compares against a fixed digest for "abc" in lowercase hex.
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", RenmeRix.Extensions.SHA256Hash("abc"));
            Assert.Equal("secret", "secret".Encrypt("key").Decrypt("key"));
        }

        // Rounding up leaves a rounded total as it is; down and nearest go to the denominator below or closest.
        [Fact]
        public void Extensions_CalculateEvoRounding()
        {
            // With 0.05 and mode 0 (up), 10.20 is already a multiple and needs 0, while 10.22 goes
            // up to 10.25, a difference of 0.03.
            Assert.Equal((0m, 0.03m), (10.20m.CalculateEvoRounding(0.05m, 0), 10.22m.CalculateEvoRounding(0.05m, 0)));
            // Mode 1 takes 10.22 down to 10.20 (-0.02). Mode 2 takes 10.22 to the nearer 10.20
            // (-0.02) and 10.23 to the nearer 10.25 (+0.02).
            Assert.Equal((-0.02m, -0.02m, 0.02m), (10.22m.CalculateEvoRounding(0.05m, 1), 10.22m.CalculateEvoRounding(0.05m, 2), 10.23m.CalculateEvoRounding(0.05m, 2)));
        }

        // Currency rounding takes a negative midpoint away from zero, as it does a positive one.
        [Fact]
        public void Utils_CurrencyRoundTakesMidpointsAwayFromZero()
        {
            // CurrencyRound is non-public and static, so it is found by reflection on the assembly
            // holding Evolution.Defaults.
            var round = typeof(RenmeRix.Evolution.Defaults).Assembly.GetType("RenmeRix.Evolution.Utils").GetMethod("CurrencyRound", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            Assert.Equal((2.68, -2.68), ((double)round.Invoke(null, new object[] { 2.675 }), (double)round.Invoke(null, new object[] { -2.675 })));
        }

        // A reply written to an HttpListener context reaches the client with its status and body.
        [Fact]
        public void Extensions_SendJSONResponseReachesTheClient()
        {
            string prefix = "http://127.0.0.1:" + LocalServer.FreePort() + "/";
            using (var listener = new System.Net.HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                // GetContext blocks until the request below arrives, so the reply runs on another
                // task.
                var reply = System.Threading.Tasks.Task.Run(() => listener.GetContext().SendJSONResponse(new { Total = 5 }));
                var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(prefix);
                // The 10 s timeouts stop a hung listener from blocking the test forever.
                request.Timeout = request.ReadWriteTimeout = 10000;
                using (var response = request.GetResponse())
                    Assert.Equal("{\"Total\":5}", new StreamReader(response.GetResponseStream()).ReadToEnd());
                // Waiting on the task rethrows any exception the reply raised on the server side.
                reply.Wait();

                // The encrypted reply opens with the shared key, which it does not carry itself.
                reply = System.Threading.Tasks.Task.Run(() => listener.GetContext().SendEncryptedJSONResponse(new { Total = 5 }, "shared"));
                // The SecretKey header must be absent, and the body only reads as the JSON after
                // Decrypt with "shared".
                using (var response = System.Net.WebRequest.Create(prefix).GetResponse())
                    Assert.Equal(((string)null, "{\"Total\":5}"), (response.Headers["SecretKey"], new StreamReader(response.GetResponseStream()).ReadToEnd().Decrypt("shared")));
                reply.Wait();
            }
        }

        [Fact]
        public void ThymeRules_FlagRaisesOnEverySetAndTimeFormat()
        {
            // This records each value the static ValueChanged event passes out.
            var seen = new List<bool>();
            Action<bool> handler = v => seen.Add(v);
            ThymeBool.ValueChanged += handler;
            try
            {
                // Setting false twice must raise the event twice, so the event fires on every set,
                // not only on a change.
                ThymeBool.BlnExportRunning = false;
                ThymeBool.BlnExportRunning = false;
                ThymeBool.BlnExportRunning = true;
            }
            finally { ThymeBool.ValueChanged -= handler; ThymeBool.BlnExportRunning = false; }
            Assert.Equal(new[] { false, false, true }, seen);

            Assert.True(ThymeDate.IsValidHHmmFormat("07:05"));
            Assert.True(ThymeDate.IsValidHHmmFormat("23:59"));
            // A one-digit hour is rejected, "24:00" is out of range, and null returns false
            // instead of throwing.
            Assert.False(ThymeDate.IsValidHHmmFormat("7:05"));
            Assert.False(ThymeDate.IsValidHHmmFormat("24:00"));
            Assert.False(ThymeDate.IsValidHHmmFormat(null));
        }

        // All pages of a query come back through ReadMore.
        [Fact]
        public void Intacct_RunQueryGetAllResults_ReadsEveryPage()
        {
            var records = Enumerable.Range(1, 5).Select(i => new XElement("ITEM", new XElement("ITEMID", "I" + i), new XElement("NAME", "Item " + i)));
            var query = new ReadByQuery();
            query.Fields.Add("ITEMID, NAME");
            // The client gets the five records and 2. Checking all five rows and the last name
            // shows that results past the first response are appended in order.
            DataTable table = query.RunQueryGetAllResults(new OnlineClient(records, 2));
            Assert.Equal(5, table.Rows.Count);
            Assert.Equal("Item 5", table.Rows[4]["NAME"]);
        }

        // Values kept by table, branch and key; a rewrite replaces the value.
        [Fact]
        public void SqLiteDb_WritesAndReadsValues()
        {
            // The store is static, so Close in finally releases it even if an assertion fails.
            SqLiteDb.Initialize("rx-tests");
            try
            {
                SqLiteDb.WriteValue("Settings", "Main", "Count", 41);
                // The second write to the same table, branch and key replaces 41 with 42.
                SqLiteDb.WriteValue("Settings", "Main", "Count", 42);
                SqLiteDb.WriteValue("Settings", "Other", "Count", 7);
                Assert.Equal(42, SqLiteDb.ReadValue<int>("Settings", "Main", "Count"));
                // The "Other" branch keeps its own value, and ReadValueWithCreated hands it back
                // as the string "7".
                Assert.Equal("7", SqLiteDb.ReadValueWithCreated("Settings", "Other", "Count").Value);
            }
            finally { SqLiteDb.Close(); }
        }

        // Dictionary to CSV and back; a delimited string becomes a sorted column.
        [Fact]
        public void ThymeData_ConvertsDictionaryAndDelimitedString()
        {
            string csv = Path.Combine(TempDir(), "d.csv");
            // Entries are written b then a, and read back by key, so the order does not matter.
            ThymeData.Dictionary2Csv(new Dictionary<string, int> { { "b", 2 }, { "a", 1 } }, csv);
            Assert.Equal(2, ThymeData.Csv2Dictionary<string, int>(csv)["b"]);
            // Spaces around the items are trimmed and the rows come out sorted in a column named
            // "Option".
            DataTable options = ThymeData.DelimitedStringToDataTable("pear; apple ;fig", ';');
            Assert.Equal(new[] { "apple", "fig", "pear" }, options.Rows.Cast<DataRow>().Select(r => (string)r["Option"]));
        }

        // The rate of the range holding the date, from the local VATRates.json; 15 % otherwise.
        [Fact]
        public void Vat_RateAtDate_UsesLocalFile()
        {
            string before = Environment.CurrentDirectory;
            // Vat reads VATRates.json through a relative path, so the test switches to a temp
            // folder and restores the old directory in finally.
            Environment.CurrentDirectory = TempDir();
            try
            {
                System.IO.File.WriteAllText("VATRates.json",
                    "[{\"FromDate\":\"2018-04-01T00:00:00\",\"ToDate\":\"2030-12-31T00:00:00\",\"Rate\":16.0}]");
                // Rate 16.0 in the file becomes the multiplier 1.16 for a date inside its range. A
                // 2010 date lies outside any range and gets the 1.15 default. Both checks are to 6
                // decimals.
                Assert.Equal(1.16, Vat.RateAtDate(new DateTime(2025, 1, 1)), 6);
                Assert.Equal(1.15, Vat.RateAtDate(new DateTime(2010, 1, 1)), 6);
            }
            finally { Environment.CurrentDirectory = before; }
        }

        // The library version is the date its file was written.
        [Fact]
        public void VersionInfo_LibraryVersionIsFileDate()
        {
            string dll = typeof(VersionInfo).Assembly.Location;
            // The expected version is the DLL's last write date as "yyyy.MM.dd" followed by ".0".
            Assert.Equal(System.IO.File.GetLastWriteTime(dll).ToString("yyyy.MM.dd") + ".0", VersionInfo.RenmeRixDLL_Version);
        }

        // The machine-name cipher and the Evolution password pair.
        [Fact]
        public void MachineNameCryptoAndEvolutionEncryption()
        {
            string code = MachineNameCrypto.Encrypt("OFFICE-PC");
            Assert.NotEqual("OFFICE-PC", code);
            Assert.Equal("OFFICE-PC", MachineNameCrypto.Decrypt(code));

            string stored = EvolutionEncryption.Encrypt("Evo pass1");
            Assert.Equal("Evo pass1", EvolutionEncryption.Decrypt(stored));
            Assert.True(EvolutionEncryption.ValidatePassword("Evo pass1", stored));
            // Validation is case-sensitive, so "evo pass1" does not match.
            Assert.False(EvolutionEncryption.ValidatePassword("evo pass1", stored));
        }
    }
}
