/*
 * Runs an integration test against a separate SQL Server process that the test launches locally.
 * SqlStandIn finds the built server DLL relative to the test output folder and starts it with
 * dotnet on a free port with a fresh temporary data folder. Its constructor then blocks until that
 * port accepts TCP connections. xUnit shares one instance across the "SqlServer" collection and
 * disposes it at the end, which kills the process and deletes its data. The test connects
 * DatabaseContext to a new database and checks rollback and commit.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RenmeRix;
using RenmeRix.Evolution;
using Xunit;

// Log and the DatabaseContexts are static, so test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in (stubs/SqlServer, built by the solution) on a free port with a temporary
    /// data folder, and stops it at the end. Share it through the "SqlServer" collection.
    /// </summary>
    public class SqlStandIn : IDisposable
    {
        private readonly Process process;
        public int Port { get; }
        public string DataDir { get; }

        public SqlStandIn()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
            // The configuration name is the folder above the output folder. For a base directory
            // of .../tests/bin/Debug/net10.0/, trimming the slash makes GetDirectoryName return
            // .../tests/bin/Debug, so config is "Debug".
            string config = Path.GetFileName(Path.GetDirectoryName(baseDir));
            // The four ".." steps climb from the output folder past the configuration folder, bin
            // and the test project, reaching the folder that holds stubs.
            string dll = Path.GetFullPath(Path.Combine(baseDir, "..", "..", "..", "..", "stubs", "SqlServer", "bin", config, "net10.0", "SqlServer.dll"));
            if (!System.IO.File.Exists(dll))
                throw new FileNotFoundException("Build stubs/SqlServer first (the solution builds it).", dll);
            Port = LocalServer.FreePort();
            DataDir = Path.Combine(Path.GetTempPath(), "sqlstandin-" + Guid.NewGuid().ToString("N"));
            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port {Port} --data \"{DataDir}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // Standard output is read and thrown away so the redirected pipe keeps draining, while
            // stderr is forwarded with a prefix.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) Console.Error.WriteLine("[SqlServer] " + e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Polls the port every 100 ms. Once 300 retries have passed or the process has exited,
            // the filter stops matching and the SocketException escapes the constructor, so
            // startup fails after about 30 seconds at most.
            for (int i = 0; ; i++)
            {
                try { using (new TcpClient("127.0.0.1", Port)) break; }
                catch (SocketException) when (i < 300 && !process.HasExited) { Thread.Sleep(100); }
            }
        }

        /// <summary>Connection string for a database of the stand-in (a new name is made from evolution.sql).</summary>
        public SqlConnectionStringBuilder Builder(string database) => new SqlConnectionStringBuilder
        {
            DataSource = "127.0.0.1," + Port,
            InitialCatalog = database,
            UserID = "sa",
            Password = "sa"
        };

        public void Dispose()
        {
            RenmeRix.Evolution.DatabaseContext.DBConnection?.Close(); // later tests log to the box and file only
            // Kill throws InvalidOperationException if the process has already exited. That
            // exception is ignored so disposal still reaches the cleanup steps.
            try { process.Kill(); process.WaitForExit(5000); } catch (InvalidOperationException) { }
            process.Dispose();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// xUnit builds one SqlStandIn for the test classes in this collection and disposes it after
    /// they finish.
    /// </summary>
    [CollectionDefinition("SqlServer")]
    public class SqlServerCollection : ICollectionFixture<SqlStandIn> { }

    [Collection("SqlServer")]
    public class SqlServerStandInTests
    {
        private readonly SqlStandIn server;
        public SqlServerStandInTests(SqlStandIn server) => this.server = server;

        /// <summary>
        /// A new GUID-based database name on each call keeps each test's tables apart on the shared
        /// server.
        /// </summary>
        private void Connect() => DatabaseContext.CreateConnection("127.0.0.1," + server.Port, "Co" + Guid.NewGuid().ToString("N"), "sa", "sa", false);

        [Fact]
        public void Transaction_RollbackDropsRow_CommitKeepsParameterisedRow()
        {
            Connect();
            DatabaseContext.ExecuteCommandNonQuery("CREATE TABLE [dbo].[zTest]([id] [int] IDENTITY(1,1) NOT NULL, [Name] [varchar](max) NULL, [Amount] [float] NULL) ON [PRIMARY]");
            // The first pass inserts "dropped" and rolls it back, and the second inserts "kept"
            // and commits it, so exactly one row should remain.
            foreach (bool commit in new[] { false, true })
            {
                DatabaseContext.BeginTran();
                var cmd = new SqlCommand("INSERT INTO zTest (Name, Amount) VALUES (@name, @amount)");
                cmd.Parameters.AddWithValue("@name", commit ? "kept" : "dropped");
                cmd.Parameters.AddWithValue("@amount", 2.5);
                Assert.Equal(1, DatabaseContext.ExecuteCommandNonQuery(cmd));
                if (commit) DatabaseContext.CommitTran(); else DatabaseContext.RollbackTran();
            }
            var table = DatabaseContext.ExecuteCommandDataTable("SELECT Name, Amount FROM zTest");
            Assert.Equal(1, table.Rows.Count);
            Assert.Equal("kept", table.Rows[0]["Name"]);
            Assert.Equal(2.5, table.Rows[0]["Amount"]);
        }

    }
}
