/*
 * The INI settings file every program uses: "[Section]" lines and "Key=Value" lines below them,
 * sections and keys compared without case as Win32 INI files are. Every read goes to the disk
 * and every write saves at once, so two instances over one file see each other's changes.
 * The company and common database settings live in the sections "Evolution" and "Common"
 * (Server, Database, User, Password protected with Encryption; no User means Windows login).
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace RenmeRix
{
    public class ConfigFile
    {
        public enum DBtype { Evolution }

        public const string EvolutionSection = "Evolution";
        public const string CommonSection = "Common";
        private const string IgnoreSection = "FileIgnoreList";
        private static readonly object fileLock = new object();

        public string FilePath { get; }
        private readonly StatusStrip statusStrip;
        private readonly ToolStripStatusLabel statusLabel;

        public SqlConnectionStringBuilder EvolutionConnectionString { get; private set; }
        public SqlConnectionStringBuilder CommonConnectionString { get; private set; }
        public bool EvolutionConnectionConnects { get; private set; }
        public bool CommonConnectionConnects { get; private set; }

        /// <summary>Settings.ini beside the program.</summary>
        public ConfigFile() : this(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.ini")) { }

        public ConfigFile(string path) { FilePath = path; }

        /// <summary>The strip's last two items get the server\database and common database once
        /// LoadConfigInformation runs; the label gets whether both connect.</summary>
        public ConfigFile(string path, StatusStrip statusStrip, ToolStripStatusLabel statusLabel) : this(path)
        {
            this.statusStrip = statusStrip;
            this.statusLabel = statusLabel;
        }

        private List<string> ReadLines()
        {
            return System.IO.File.Exists(FilePath) ? System.IO.File.ReadAllLines(FilePath).ToList() : new List<string>();
        }

        private static bool IsSection(string line, out string name)
        {
            string t = line.Trim();
            name = t.Length > 1 && t[0] == '[' && t[t.Length - 1] == ']' ? t.Substring(1, t.Length - 2).Trim() : null;
            return name != null;
        }

        /// <summary>Key/value pairs of one section, in file order.</summary>
        private List<KeyValuePair<string, string>> ReadSection(string section)
        {
            var pairs = new List<KeyValuePair<string, string>>();
            bool inSection = false;
            lock (fileLock)
                foreach (string line in ReadLines())
                {
                    if (IsSection(line, out string name)) { inSection = string.Equals(name, section, StringComparison.OrdinalIgnoreCase); continue; }
                    int eq = line.IndexOf('=');
                    string t = line.TrimStart();
                    if (!inSection || eq < 0 || t.StartsWith(";") || t.StartsWith("#")) continue;
                    pairs.Add(new KeyValuePair<string, string>(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim()));
                }
            return pairs;
        }

        /// <summary>The value, or "" when the section or key is absent.</summary>
        public string ReadValue(string section, string key)
        {
            foreach (var pair in ReadSection(section))
                if (string.Equals(pair.Key, key, StringComparison.OrdinalIgnoreCase)) return pair.Value;
            return "";
        }

        /// <summary>The value converted to T (bool takes True/False or 1/0), or default(T) when
        /// absent or not convertible.</summary>
        public T ReadValue<T>(string section, string key)
        {
            string value = ReadValue(section, key);
            if (value == "") return default(T);
            try
            {
                if (typeof(T) == typeof(bool) && (value == "1" || value == "0")) return (T)(object)(value == "1");
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.CurrentCulture);
            }
            catch (Exception) { return default(T); }
        }

        /// <summary>Sets the value and saves the file at once, adding the section or key when new.</summary>
        public void WriteValue(string section, string key, string value)
        {
            lock (fileLock)
            {
                List<string> lines = ReadLines();
                int sectionLine = -1, lastLine = -1;
                for (int i = 0; i < lines.Count; i++)
                {
                    if (IsSection(lines[i], out string name))
                    {
                        if (sectionLine >= 0) break;
                        if (string.Equals(name, section, StringComparison.OrdinalIgnoreCase)) sectionLine = lastLine = i;
                        continue;
                    }
                    if (sectionLine < 0) continue;
                    int eq = lines[i].IndexOf('=');
                    if (eq >= 0 && string.Equals(lines[i].Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        lines[i] = key + "=" + value;
                        System.IO.File.WriteAllLines(FilePath, lines);
                        return;
                    }
                    if (lines[i].Trim() != "") lastLine = i;
                }
                if (sectionLine < 0)
                {
                    lines.Add("[" + section + "]");
                    lines.Add(key + "=" + value);
                }
                else
                    lines.Insert(lastLine + 1, key + "=" + value);
                string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
                Directory.CreateDirectory(dir);
                System.IO.File.WriteAllLines(FilePath, lines);
            }
        }

        public void AddFileToIgnoreList(string fileName)
        {
            if (!GetFileIgnoreList.Contains(fileName))
                WriteValue(IgnoreSection, "File" + ReadSection(IgnoreSection).Count, fileName);
        }

        /// <summary>Names of the files already dealt with, as AddFileToIgnoreList stored them.</summary>
        public List<string> GetFileIgnoreList => ReadSection(IgnoreSection).Select(p => p.Value).ToList();

        /// <summary>The connection string of a section; a non-empty databaseName replaces the saved database.</summary>
        private SqlConnectionStringBuilder BuildConnection(string section, string databaseName)
        {
            string user = ReadValue(section, "User");
            return ConnectionBuilder(ReadValue(section, "Server"), string.IsNullOrEmpty(databaseName) ? ReadValue(section, "Database") : databaseName,
                user, user == "" ? "" : Encryption.UnprotectPassword(ReadValue(section, "Password")));
        }

        /// <summary>A connection to the database on the server; an empty user means Windows login.</summary>
        public static SqlConnectionStringBuilder ConnectionBuilder(string server, string database, string user, string password)
        {
            var builder = new SqlConnectionStringBuilder { DataSource = server, InitialCatalog = database, TrustServerCertificate = true };
            if (user == "")
                builder.IntegratedSecurity = true;
            else
            {
                builder.UserID = user;
                builder.Password = password;
            }
            return builder;
        }

        public string GetEvolutionConnectionString(string databaseName) => BuildConnection(EvolutionSection, databaseName).ConnectionString;

        public string GetCommonConnectionString(string databaseName) => BuildConnection(CommonSection, databaseName).ConnectionString;

        /// <summary>Saves one database's settings in the section (used by the locate dialog).</summary>
        public void SaveConnection(string section, string server, string database, string user, string password)
        {
            WriteValue(section, "Server", server);
            WriteValue(section, "Database", database);
            WriteValue(section, "User", user);
            WriteValue(section, "Password", user == "" ? "" : Encryption.ProtectPassword(password));
        }

        /// <summary>Builds both connection strings from the file and tries to open each.</summary>
        public void LoadConfigInformation(DBtype dbType, StatusStrip strip)
        {
            strip = strip ?? statusStrip;
            EvolutionConnectionString = BuildConnection(EvolutionSection, "");
            CommonConnectionString = BuildConnection(CommonSection, "");
            EvolutionConnectionConnects = Connects(EvolutionConnectionString.ConnectionString);
            CommonConnectionConnects = Connects(CommonConnectionString.ConnectionString);
            if (strip != null && strip.Items.Count >= 2)
            {
                strip.Items[strip.Items.Count - 1].Text = EvolutionConnectionString.DataSource + "\\" + EvolutionConnectionString.InitialCatalog;
                strip.Items[strip.Items.Count - 2].Text = CommonConnectionString.InitialCatalog;
            }
            if (statusLabel != null)
                statusLabel.Text = EvolutionConnectionConnects && CommonConnectionConnects ? "Connected" : "Not connected";
        }

        /// <summary>True when a connection with this string opens.</summary>
        public static bool Connects(string connectionString)
        {
            try
            {
                using (var con = new SqlConnection(connectionString)) con.Open();
                return true;
            }
            catch (Exception ex)
            {
                Log.Write("Could not connect: " + ex.Message, System.Drawing.Color.Red, "Connects");
                return false;
            }
        }
    }
}
