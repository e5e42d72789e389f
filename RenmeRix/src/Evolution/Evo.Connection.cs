/*
 * The Evolution company databases registered on this computer, as the Evolution client records
 * them in the Windows registry (under Mono, the emulated registry in ~/.mono/registry).
 * What the setup (installer, run script or test) must write, all string values, passwords plain:
 *   HKCU\Software\Softline\Evolution\Companies\<any name>  one subkey per company database, with
 *       EvoDBServer, EvoDBName, EvoDBUser, EvoDBPassword,
 *       CommonDBServer, CommonDBName, CommonDBUser, CommonDBPassword
 *       (an empty or missing user means Windows authentication);
 *   HKCU\Software\Softline\Evolution\Common\CurrentLogin   SERVER and DATABASE: the company last
 *       logged into (beside AGENT, which DatabaseContext.CurrentAgentName reads).
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Win32;

namespace RenmeRix.Evolution.Evo
{
    public class Connection
    {
        private const string CompaniesKey = @"Software\Softline\Evolution\Companies";
        private const string CurrentLoginKey = @"Software\Softline\Evolution\Common\CurrentLogin";
        private static readonly string[] Columns = { "EvoDBServer", "EvoDBName", "EvoDBUser", "EvoDBPassword", "CommonDBServer", "CommonDBName", "CommonDBUser", "CommonDBPassword" };
        private readonly bool log;

        /// <summary>Company database connection string</summary>
        public string ConnectionString { get; }
        /// <summary>Common database connection string</summary>
        public string CommonConnectionStr { get; }

        /// <summary>The last logged-in company (CurrentLogin SERVER/DATABASE) among the registered ones; both strings stay null when there is none.</summary>
        public Connection(bool log)
        {
            this.log = log;
            using (RegistryKey current = Registry.CurrentUser.OpenSubKey(CurrentLoginKey))
            {
                string server = current?.GetValue("SERVER") as string, database = current?.GetValue("DATABASE") as string;
                if (server == null || database == null)
                    return;
                foreach (DataRow row in DtSqlServersList.Rows)
                    if (string.Equals((string)row["EvoDBServer"], server, StringComparison.OrdinalIgnoreCase)
                        && string.Equals((string)row["EvoDBName"], database, StringComparison.OrdinalIgnoreCase))
                    {
                        ConnectionString = Build(row, "EvoDB");
                        CommonConnectionStr = Build(row, "CommonDB");
                        return;
                    }
            }
        }

        /// <summary>The databases named in the settings file (after its LoadConfigInformation).</summary>
        public Connection(ConfigFile configFile)
        {
            ConnectionString = configFile.EvolutionConnectionString.ConnectionString;
            CommonConnectionStr = configFile.CommonConnectionString.ConnectionString;
        }

        /// <summary>One row per registered company database, with the columns EvoDB* and CommonDB* (Server, Name, User, Password).</summary>
        public DataTable DtSqlServersList
        {
            get
            {
                DataTable table = new DataTable("SqlServers");
                foreach (string column in Columns)
                    table.Columns.Add(column, typeof(string));
                using (RegistryKey companies = Registry.CurrentUser.OpenSubKey(CompaniesKey))
                {
                    if (companies == null)
                        throw new Exception(@"No Evolution company databases are registered (HKEY_CURRENT_USER\" + CompaniesKey + " not found)");
                    foreach (string name in companies.GetSubKeyNames())
                        using (RegistryKey company = companies.OpenSubKey(name))
                        {
                            DataRow row = table.NewRow();
                            foreach (string column in Columns)
                                row[column] = Convert.ToString(company.GetValue(column));
                            table.Rows.Add(row);
                            if (log)
                                Log.Write("Registered Evolution database [" + row["EvoDBServer"] + "\\" + row["EvoDBName"] + "]", "DtSqlServersList", "");
                        }
                }
                return table;
            }
        }

        private static string Build(DataRow row, string prefix)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder
            {
                DataSource = (string)row[prefix + "Server"],
                InitialCatalog = (string)row[prefix + "Name"]
            };
            if (((string)row[prefix + "User"]).Trim() == "")
                builder.IntegratedSecurity = true;
            else
            {
                builder.UserID = (string)row[prefix + "User"];
                builder.Password = (string)row[prefix + "Password"];
            }
            return builder.ConnectionString;
        }
    }
}
