#!/bin/bash
# Starts Job Card Import against the SQL Server stand-in (stubs/SqlServer, already listening on 127.0.0.1:PORT).
# First it does what the accounting system's client would have done on this computer: it registers the company
# database (and its common database) in Mono's emulated registry (~/.mono/registry), marks it as the last login,
# and makes sure both databases exist on the server, so the program's database picker lists it.
# Usage: JobCardImport/run.sh [PORT] [COMPANY DB] [COMMON DB]   (after: dotnet build JobCardImport/JobCardImport.csproj)
set -e
PORT=${1:-1433} DB=${2:-JobCardCo} COMMON=${3:-EvolutionCommon}
DIR=$(cd "$(dirname "$0")" && pwd)/bin/Debug/net48
csharp -r:System.Data -e '
var server = "127.0.0.1,'"$PORT"'";
var k = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Softline\Evolution\Companies\'"$DB"'");
string[] v = { "EvoDBServer", server, "EvoDBName", "'"$DB"'", "EvoDBUser", "sa", "EvoDBPassword", "sa",
    "CommonDBServer", server, "CommonDBName", "'"$COMMON"'", "CommonDBUser", "sa", "CommonDBPassword", "sa" };
for (int i = 0; i < v.Length; i += 2) k.SetValue(v[i], v[i + 1]);
k = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Softline\Evolution\Common\CurrentLogin");
k.SetValue("SERVER", server); k.SetValue("DATABASE", "'"$DB"'"); k.SetValue("AGENT", "Admin");
try {
    foreach (var db in new[] { "'"$DB"'", "'"$COMMON"'" })
        using (var c = new System.Data.SqlClient.SqlConnection("Data Source=" + server + ";Initial Catalog=" + db + ";User ID=sa;Password=sa")) c.Open();
} catch (Exception e) { Console.Error.WriteLine("No SQL Server stand-in answers on " + server + ": " + e.Message); Environment.Exit(1); }
'
cd "$DIR"
export MONO_IOMAP=all
if [ -n "$DISPLAY" ]; then exec mono JobCardImport.exe; else exec xvfb-run -a mono JobCardImport.exe; fi
