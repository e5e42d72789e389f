// Stands in for SQL Server's databases and query processor: one SQLite file per database in the data folder;
// each batch is parsed with ScriptDom, control flow runs here, single statements go to SQLite via Render.cs.
using System.Globalization;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

class TsqlError : Exception { public int Number; public TsqlError(int n, string m) : base(m) => Number = n; }
class Result { public string[] Names; public string[] Decl; public List<object[]> Rows; public long Count; }
class Db { public string Name; public SqliteConnection C; }
class ReturnSignal : Exception { public object Value; }
class LoopSignal : Exception { public bool Break; }

static class Engine
{
    public static string DataDir;
    static readonly Dictionary<string, Db> dbs = new(StringComparer.OrdinalIgnoreCase);

    public static void Init(string dir) { DataDir = dir; Directory.CreateDirectory(dir); }

    public static List<string> Names() { lock (dbs) return
        new[] { "master" }.Concat(Directory.GetFiles(DataDir, "*.db").Select(Path.GetFileNameWithoutExtension)
            .Where(n => !n.Equals("master", StringComparison.OrdinalIgnoreCase))).Concat(dbs.Keys).Distinct(StringComparer.OrdinalIgnoreCase).ToList(); }

    /// <summary>
    /// A database not yet in the data folder is created on first open, including by USE, and is
    /// loaded from the setup scripts beside the program. SQL Server instead rejects USE of an
    /// unknown database, and CREATE DATABASE on an existing name fails there rather than just
    /// opening it.
    /// </summary>
    public static Db Open(string name)
    {
        lock (dbs)
        {
            if (dbs.TryGetValue(name, out var d)) return d;
            var file = Directory.GetFiles(DataDir, "*.db").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals(name, StringComparison.OrdinalIgnoreCase));
            bool fresh = file == null;
            d = new Db { Name = fresh ? name : Path.GetFileNameWithoutExtension(file), C = new SqliteConnection("Data Source=" + (file ?? Path.Combine(DataDir, name + ".db"))) };
            d.C.Open();
            Render.Setup(d.C);
            dbs[name] = d;
            if (fresh && !name.Equals("master", StringComparison.OrdinalIgnoreCase))
                foreach (var script in new[] { "evolution.sql", "procedures.sql" })
                {
                    var path = Path.Combine(AppContext.BaseDirectory, script);
                    if (File.Exists(path)) new Session { Db = d }.Run(File.ReadAllText(path), null, new List<Result>());
                }
            return d;
        }
    }
}

/// <summary>A client connection's state: database, transaction (an SQLite savepoint), variables, cursors.</summary>
class Session
{
    static int ids;
    public readonly int Id = Interlocked.Increment(ref ids);
    public Db Db;
    Db txDb;
    Dictionary<string, object> vars = new();
    Dictionary<string, string> types = new();
    Dictionary<string, (SelectStatement sel, List<object[]> rows, int pos)> cursors = new(StringComparer.OrdinalIgnoreCase);
    List<Result> output;
    TSqlFragment current;

    public void Use(string name) => Db = Engine.Open(name);

    public void Begin() { lock (Db) { if (txDb == null) { txDb = Db; Exec("SAVEPOINT tx" + Id, null); } } }

    public void End(bool commit)
    {
        var d = txDb; if (d == null) return;
        lock (d)
        {
            txDb = null;
            try { if (!commit) Exec("ROLLBACK TO tx" + Id, null, d); Exec("RELEASE tx" + Id, null, d); } catch (TsqlError) { }
        }
    }

    public void Run(string sql, Dictionary<string, object> args, List<Result> o)
    {
        var script = (TSqlScript)new TSql160Parser(true).Parse(new StringReader(sql), out var errs);
        if (errs.Count > 0) throw new TsqlError(102, errs[0].Message);
        lock (Db)
        {
            Reset(o, args);
            // All batches of the text share one set of variables, and a RETURN skips every
            // remaining batch. SQL Server scopes variables to one batch, and there RETURN ends
            // only that batch.
            try { foreach (var b in script.Batches) foreach (var st in b.Statements) Do(st); }
            catch (ReturnSignal) { }
        }
    }

    public object Call(string proc, List<(string, object)> args, List<Result> o)
    {
        lock (Db) { Reset(o, null); return Proc(proc, args); }
    }

    void Reset(List<Result> o, Dictionary<string, object> args)
    {
        output = o; cursors.Clear(); types.Clear();
        vars = args ?? new Dictionary<string, object>();
        vars["@__fetch_status"] = -1L; vars["@__rowcount"] = 0L; vars["@__errmsg"] = null; vars["@__errnum"] = 0L;
        vars["@__servername"] = Environment.MachineName; vars["@__trancount"] = txDb != null ? 1L : 0L;
    }

    /// <summary>
    /// OUTPUT parameters are not written back to the caller, and a parameter with neither an
    /// argument nor a default gets NULL. SQL Server returns OUTPUT values and rejects such a call
    /// with error 201. sp_refreshview does nothing here.
    /// </summary>
    object Proc(string name, List<(string name, object value)> args)
    {
        if (name.StartsWith("sp_refreshview", StringComparison.OrdinalIgnoreCase)) return 0L;
        string body = null;
        try { body = Scalar("SELECT body FROM __procs WHERE name = @n", new() { ["@n"] = name }) as string; } catch (TsqlError) { }
        if (body == null) throw new TsqlError(2812, $"Could not find stored procedure '{name}'.");
        var cp = (CreateProcedureStatement)((TSqlScript)new TSql160Parser(true).Parse(new StringReader(body), out _)).Batches[0].Statements[0];
        var saved = (vars, types);
        var nv = new Dictionary<string, object>(vars.Where(kv => kv.Key.StartsWith("@__")));
        for (int i = 0; i < cp.Parameters.Count; i++)
        {
            var p = cp.Parameters[i]; var key = Render.VarName(p.VariableName.Value);
            int at = args.FindIndex(a => a.name != null && Render.VarName(a.name) == key);
            if (at < 0 && i < args.Count && string.IsNullOrEmpty(args[i].name)) at = i;
            nv[key] = at >= 0 ? args[at].value : p.Value != null ? Eval(p.Value) : null;
        }
        vars = nv; types = new();
        try { foreach (var st in cp.StatementList.Statements) Do(st); return 0L; }
        catch (ReturnSignal r) { return r.Value ?? 0L; }
        finally { (vars, types) = saved; }
    }

    void Do(TSqlStatement st)
    {
        current = st;
        switch (st)
        {
            case DeclareVariableStatement d:
                foreach (var e in d.Declarations)
                {
                    var k = Render.VarName(e.VariableName.Value);
                    types[k] = Render.DeclType(e.DataType);
                    vars[k] = e.Value != null ? Coerce(Eval(e.Value), types[k]) : null;
                }
                break;
            case SetVariableStatement sv:
                Set(sv.Variable.Name, Eval(sv.Expression));
                break;
            case SelectStatement sel when sel.QueryExpression is QuerySpecification qs && qs.SelectElements.OfType<SelectSetVariable>().Any():
                var res = Query(Render.Of(sel));
                if (res.Rows.Count > 0)
                    for (int i = 0; i < qs.SelectElements.Count; i++)
                        Set(((SelectSetVariable)qs.SelectElements[i]).Variable.Name, res.Rows[^1][i]);
                vars["@__rowcount"] = (long)res.Rows.Count;
                break;
            case SelectStatement sel:
                var r = Query(Render.Of(sel));
                r.Count = r.Rows.Count; output.Add(r);
                vars["@__rowcount"] = r.Count;
                break;
            case IfStatement i:
                if (Truth(i.Predicate)) Do(i.ThenStatement); else if (i.ElseStatement != null) Do(i.ElseStatement);
                break;
            case BeginEndBlockStatement be:
                foreach (var s in be.StatementList.Statements) Do(s);
                break;
            case WhileStatement w:
                while (Truth(w.Predicate))
                    try { Do(w.Statement); } catch (LoopSignal l) { if (l.Break) break; }
                break;
            case BreakStatement: throw new LoopSignal { Break = true };
            case ContinueStatement: throw new LoopSignal();
            case TryCatchStatement tc:
                try { foreach (var s in tc.TryStatements.Statements) Do(s); }
                catch (TsqlError e)
                {
                    vars["@__errmsg"] = e.Message; vars["@__errnum"] = (long)e.Number;
                    foreach (var s in tc.CatchStatements.Statements) Do(s);
                }
                break;
            case DeclareCursorStatement dc:
                cursors[dc.Name.Value] = (dc.CursorDefinition.Select, null, 0);
                break;
            case OpenCursorStatement oc:
                var cur = cursors[oc.Cursor.Name.Value];
                // The rows are fixed when the cursor is opened, as with a STATIC cursor.
                cursors[oc.Cursor.Name.Value] = (cur.sel, Query(Render.Of(cur.sel)).Rows, 0);
                break;
            case FetchCursorStatement fc:
                var c = cursors[fc.Cursor.Name.Value];
                if (c.rows != null && c.pos < c.rows.Count)
                {
                    // Every FETCH takes the next row, whatever direction it names.
                    for (int j = 0; j < fc.IntoVariables.Count; j++) Set(fc.IntoVariables[j].Name, c.rows[c.pos][j]);
                    cursors[fc.Cursor.Name.Value] = (c.sel, c.rows, c.pos + 1);
                    vars["@__fetch_status"] = 0L;
                }
                else vars["@__fetch_status"] = -1L;
                break;
            // PRINT sends no message, and SET options have no effect.
            case CloseCursorStatement: case DeallocateCursorStatement: case PrintStatement: case SetOnOffStatement:
            case BeginTransactionStatement: case CommitTransactionStatement: // a batch runs whole under the database's lock
                break;
            case ReturnStatement rs:
                throw new ReturnSignal { Value = rs.Expression != null ? Eval(rs.Expression) : null };
            case ExecuteStatement ex:
                var pr = (ExecutableProcedureReference)ex.ExecuteSpecification.ExecutableEntity;
                var ret = Proc(pr.ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value,
                    pr.Parameters.Select(p => (p.Variable?.Name, Eval(p.ParameterValue))).ToList());
                if (ex.ExecuteSpecification.Variable != null) Set(ex.ExecuteSpecification.Variable.Name, ret);
                break;
            case CreateProcedureStatement cp:
                Exec("CREATE TABLE IF NOT EXISTS __procs (name TEXT PRIMARY KEY COLLATE NOCASE, body TEXT)", null);
                // Creating a procedure that already exists replaces it, where SQL Server fails
                // with error 2714.
                Exec("INSERT OR REPLACE INTO __procs VALUES (@n, @b)", new() { ["@n"] = cp.ProcedureReference.Name.BaseIdentifier.Value, ["@b"] = Render.Text(cp) });
                break;
            case CreateTriggerStatement tr:
                // An AFTER trigger; SQLite runs it once per row, so the body's `inserted` is that row (NEW) as a one-row table.
                var on = tr.TriggerObject.Name.BaseIdentifier.Value;
                var row = "(SELECT " + string.Join(", ", Query($"SELECT name FROM pragma_table_info('{on}')").Rows.Select(x => $"NEW.[{x[0]}] AS [{x[0]}]")) + ")";
                for (int t = tr.FirstTokenIndex; t <= tr.LastTokenIndex; t++)
                    if (tr.ScriptTokenStream[t].Text.Equals("inserted", StringComparison.OrdinalIgnoreCase)) tr.ScriptTokenStream[t].Text = row;
                // RAISERROR in a trigger becomes RAISE(ABORT), which undoes the triggering
                // statement; in SQL Server, RAISERROR alone does not roll it back.
                var body = string.Concat(tr.StatementList.Statements.Select(s => (s is RaiseErrorStatement re ? $"SELECT RAISE(ABORT, {Render.Of(re.FirstParameter)})" : Render.Of(s)).Trim().TrimEnd(';') + "; "));
                foreach (var a in tr.TriggerActions)
                    Exec($"CREATE TRIGGER [{tr.Name.BaseIdentifier.Value}_{a.TriggerActionType}] AFTER {a.TriggerActionType} ON [{on}] BEGIN {body}END", null);
                break;
            case CreateDatabaseStatement cd:
                Engine.Open(cd.DatabaseName.Value);
                break;
            case AlterTableAddTableElementStatement at:
                foreach (var col in at.Definition.ColumnDefinitions)
                    Exec($"ALTER TABLE [{at.SchemaObjectName.BaseIdentifier.Value}] ADD COLUMN {Render.Column(col, true)}", null);
                break;
            case BackupDatabaseStatement bd:
                // BACKUP writes an SQLite copy of the database and replaces any file at the path,
                // where SQL Server by default appends a backup set to an existing file.
                var path = ((string)Eval(bd.Devices[0].PhysicalDevice)).Replace('\\', '/');
                var dir = Path.GetDirectoryName(Path.GetFullPath(path));
                try { Directory.CreateDirectory(dir); File.Delete(path); }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { throw new TsqlError(3201, $"Cannot open backup device '{path}'. {e.Message}"); }
                using (var dest = new SqliteConnection("Data Source=" + path))
                {
                    dest.Open(); Engine.Open(bd.DatabaseName.Value).C.BackupDatabase(dest);
                }
                SqliteConnection.ClearAllPools();
                break;
            default:
                long n = Exec(st is CreateTableStatement ct ? Render.CreateTable(ct) : Render.Of(st), vars);
                if (st is DataModificationStatement) { output.Add(new Result { Count = n }); vars["@__rowcount"] = n; }
                break;
        }
    }

    void Set(string name, object v)
    {
        var k = Render.VarName(name);
        vars[k] = Coerce(v, types.GetValueOrDefault(k));
    }

    static object Coerce(object v, string type)
    {
        if (v == null || type == null) return v;
        try
        {
            switch (Types.Kind(type))
            {
                // Integer types are kept as 64-bit numbers without range checks. A bit variable
                // can therefore hold 5, where SQL Server stores 1, and an int can pass 2147483647,
                // where SQL Server fails with error 8115. Decimal and money become double.
                case 'i': case 'b': case 's': case 't': case 'x': return v is string s ? long.Parse(s.Trim(), CultureInfo.InvariantCulture) : Convert.ToInt64(v is double d ? Math.Truncate(d) : v);
                case 'f': case 'd': return Convert.ToDouble(v, CultureInfo.InvariantCulture);
                case 'S': return Convert.ToString(v, CultureInfo.InvariantCulture);
            }
        }
        catch (FormatException) { throw new TsqlError(245, $"Conversion failed when converting the value '{v}' to data type {type}."); }
        return v;
    }

    object Eval(ScalarExpression e) => Scalar("SELECT " + Render.Of(e), vars);
    bool Truth(BooleanExpression p) => Convert.ToInt64(Scalar($"SELECT CASE WHEN {Render.Of(p)} THEN 1 ELSE 0 END", vars)) == 1;
    object Scalar(string sql, Dictionary<string, object> ps) { var r = Query(sql, ps); return r.Rows.Count > 0 ? r.Rows[0][0] : null; }

    SqliteCommand Command(string sql, Dictionary<string, object> ps, Db d)
    {
        var cmd = (d ?? Db).C.CreateCommand();
        cmd.CommandText = sql;
        if (sql.Contains("sys_databases"))
        {
            using var u = (d ?? Db).C.CreateCommand();
            // database_id is the name's position in Engine.Names, so only master, as 1, matches
            // SQL Server's numbering.
            u.CommandText = "DELETE FROM temp.sys_databases; " + string.Concat(Engine.Names().Select((n, i) => $"INSERT INTO temp.sys_databases VALUES ('{n.Replace("'", "''")}', {i + 1}); "));
            u.ExecuteNonQuery();
        }
        if (ps != null)
            foreach (var kv in ps)
                cmd.Parameters.AddWithValue(kv.Key, kv.Value switch
                {
                    null => DBNull.Value, bool b => b ? 1L : 0L, decimal m => (double)m,
                    DateTime t => t.ToString(Render.DateFormat), Guid g => g.ToString(), var x => x
                });
        return cmd;
    }

    long Exec(string sql, Dictionary<string, object> ps, Db d = null)
    {
        try { using var cmd = Command(sql, ps, d); return cmd.ExecuteNonQuery(); }
        catch (SqliteException e) { throw Map(e); }
    }

    Result Query(string sql, Dictionary<string, object> ps = null)
    {
        try
        {
            using var cmd = Command(sql, ps ?? vars, null);
            using var r = cmd.ExecuteReader();
            var res = new Result { Names = new string[r.FieldCount], Decl = new string[r.FieldCount], Rows = new() };
            for (int i = 0; i < r.FieldCount; i++)
            {
                res.Names[i] = r.GetName(i);
                try { res.Decl[i] = r.GetDataTypeName(i); } catch (InvalidOperationException) { } // declared type, so an empty result keeps its column types
            }
            while (r.Read())
            {
                var row = new object[r.FieldCount];
                for (int i = 0; i < row.Length; i++)
                {
                    row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
                    if (res.Rows.Count == 0) res.Decl[i] = r.GetDataTypeName(i);
                }
                res.Rows.Add(row);
            }
            return res;
        }
        catch (SqliteException e) { throw Map(e); }
        catch (InvalidOperationException e) when (e.Message.Contains("Must add values")) { throw new TsqlError(137, "Must declare the scalar variable. " + e.Message); }
    }

    static TsqlError Map(SqliteException e)
    {
        var m = e.Message; int at = m.IndexOf(": ", m.IndexOf('\'') + 1);
        string Arg(string p) { int i = m.IndexOf(p); return i < 0 ? null : m[(i + p.Length)..].Trim().TrimEnd('.', '\''); }
        if (Arg("no such table: ") is string t) return new TsqlError(208, $"Invalid object name '{t.Replace("main.", "")}'.");
        if (Arg("no such column: ") is string c) return new TsqlError(207, $"Invalid column name '{c[(c.LastIndexOf('.') + 1)..]}'.");
        if (Arg("duplicate column name: ") is string dc) return new TsqlError(2705, $"Column names in each table must be unique. Column name '{dc}' is specified more than once.");
        if (m.Contains(" already exists")) return new TsqlError(2714, $"There is already an object named '{m[(m.IndexOf("table ") + 6)..m.IndexOf(" already exists")].Trim('[', ']', '"')}' in the database.");
        if (m.Contains("UNIQUE constraint failed")) return new TsqlError(2627, "Violation of PRIMARY KEY constraint. Cannot insert duplicate key. " + m);
        if (m.Contains("NOT NULL constraint failed")) return new TsqlError(515, $"Cannot insert the value NULL into column '{Arg("failed: ")}'; column does not allow nulls.");
        if (m.Contains("syntax error")) return new TsqlError(102, "Incorrect syntax. " + m);
        return new TsqlError(50000, m);
    }
}

/// <summary>TDS column type for a result column: from the declared column type, else from the values.</summary>
static class Types
{
    public static char Kind(string decl)
    {
        var t = (decl ?? "").ToLowerInvariant(); int p = t.IndexOfAny(new[] { '(', '_' }); if (p >= 0) t = t[..p];
        return t switch
        {
            "int" => 'i', "bigint" => 'b', "smallint" => 's', "tinyint" => 't', "bit" => 'x',
            "float" or "real" => 'f', "decimal" or "numeric" or "money" or "smallmoney" => 'd',
            "datetime" or "smalldatetime" or "date" or "datetime2" => 'D',
            "varbinary" or "binary" or "image" => 'B',
            "varchar" or "nvarchar" or "char" or "nchar" or "text" or "ntext" or "uniqueidentifier" => 'S',
            _ => '?'
        };
    }

    public static (char, int) Pick(Result r, int c)
    {
        var d = r.Decl[c] ?? "";
        char k = d is "INTEGER" or "REAL" or "TEXT" or "BLOB" ? '?' : Kind(d);
        var vals = r.Rows.Select(x => x[c]).Where(v => v != null).ToList();
        int scale = d.Contains("money") ? 4 : 0;
        if (k == 'd' && scale == 0)
            foreach (var v in vals) try { scale = Math.Max(scale, Math.Min(10, (decimal.GetBits((decimal)Conv('d', v))[3] >> 16) & 0xFF)); } catch (FormatException) { }
        if (k == '?')
            k = vals.Count == 0 ? (d == "INTEGER" ? 'i' : 'S') : vals.All(v => v is long l && l >= int.MinValue && l <= int.MaxValue) ? 'i' : vals.All(v => v is long) ? 'b'
                : vals.All(v => v is long || v is double) ? 'f' : vals.All(v => v is byte[]) ? 'B'
                : vals.All(v => v is string s && DateTime.TryParseExact(s, new[] { Render.DateFormat, "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, 0, out _)) ? 'D' : 'S';
        try { foreach (var v in vals) Conv(k, v); } catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException) { k = 'S'; }
        return (k, scale);
    }

    public static object Conv(char k, object v)
    {
        if (v == null) return null;
        var ci = CultureInfo.InvariantCulture;
        switch (k)
        {
            case 'i': case 'b': case 's': case 't': case 'x':
                var l = v is string s ? long.Parse(s, ci) : v is double d ? (d == Math.Floor(d) ? (long)d : throw new FormatException()) : (long)v;
                long _ = k == 'i' ? checked((int)l) : k == 's' ? checked((short)l) : k == 't' ? checked((byte)l) : l;
                return l;
            case 'f': return Convert.ToDouble(v, ci);
            case 'd': return Convert.ToDecimal(v, ci);
            case 'D': return v is string ds ? DateTime.Parse(ds, ci) : throw new FormatException();
            case 'B': return (byte[])v;
            default: return v is byte[] bs ? Convert.ToBase64String(bs) : v is double dd ? dd.ToString(ci) : v.ToString();
        }
    }
}
