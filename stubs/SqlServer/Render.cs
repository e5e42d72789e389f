// Stands in for SQL Server's T-SQL dialect: rewrites one parsed T-SQL statement into SQLite SQL
// (TOP, ISNULL, GETDATE, DATEDIFF, LEN, CHARINDEX, LEFT/RIGHT, CAST/CONVERT, string +, N'', dbo., sys.*, IDENTITY,
// UPDATE ... FROM) and gives each SQLite connection the functions and catalog views that this needs.
using System.Globalization;
using System.Text;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

class Render
{
    public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
    readonly IList<TSqlParserToken> T;
    readonly Dictionary<int, List<TSqlFragment>> special = new();

    Render(TSqlFragment f)
    {
        T = f.ScriptTokenStream;
        f.Accept(new Collector(this));
    }

    class Collector : TSqlFragmentVisitor
    {
        readonly Render r;
        public Collector(Render r) => this.r = r;
        public override void Visit(TSqlFragment n)
        {
            if (n is FunctionCall || n is LeftFunctionCall || n is RightFunctionCall || n is CastCall || n is ConvertCall
                || n is ParameterlessCall || n is GlobalVariableExpression || n is SelectSetVariable || n is AssignmentSetClause
                || n is BinaryExpression { BinaryExpressionType: BinaryExpressionType.Add }
                || n is QuerySpecification { TopRowFilter: not null } || n is SelectScalarExpression { ColumnName: null, Expression: not ColumnReferenceExpression } || n is UpdateSpecification { FromClause: not null })
            {
                if (!r.special.TryGetValue(n.FirstTokenIndex, out var l)) r.special[n.FirstTokenIndex] = l = new();
                l.Add(n);
            }
        }
    }

    public static string Of(TSqlFragment f) => new Render(f).R(f);
    public static string Text(TSqlFragment f) => string.Concat(f.ScriptTokenStream.Skip(f.FirstTokenIndex).Take(f.LastTokenIndex - f.FirstTokenIndex + 1).Select(t => t.Text));
    public static string VarName(string n) => "@" + new string(n.TrimStart('@').ToLowerInvariant().Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());

    readonly HashSet<TSqlFragment> active = new();
    string R(TSqlFragment f)
    {
        active.Add(f);
        try { return Custom(f) ?? Tok(f.FirstTokenIndex, f.LastTokenIndex, f); } finally { active.Remove(f); }
    }
    string Args(IEnumerable<TSqlFragment> a) => string.Join(", ", a.Select(R));

    string Tok(int a, int b, TSqlFragment owner, int skipFrom = -1, int skipTo = -1)
    {
        var sb = new StringBuilder();
        for (int i = a; i <= b; i++)
        {
            if (i >= skipFrom && i <= skipTo) continue;
            if (special.TryGetValue(i, out var list))
            {
                TSqlFragment best = null;
                foreach (var n in list)
                    if (!active.Contains(n) && n.LastTokenIndex <= b && (best == null || n.LastTokenIndex > best.LastTokenIndex)) best = n;
                if (best != null) { sb.Append(R(best)); i = best.LastTokenIndex; continue; }
            }
            var t = T[i];
            if (i > a && char.IsLetter(t.Text[0]) && T[i - 1].TokenType is TSqlTokenType.Integer or TSqlTokenType.Numeric or TSqlTokenType.Real) sb.Append(' ');
            switch (t.TokenType)
            {
                case TSqlTokenType.UnicodeStringLiteral: sb.Append(t.Text[1..]); break;
                case TSqlTokenType.Variable: sb.Append(VarName(t.Text)); break;
                case TSqlTokenType.Identifier: case TSqlTokenType.QuotedIdentifier:
                    var name = t.Text.Trim('[', ']').ToLowerInvariant();
                    int next = i + 1;
                    while (next <= b && T[next].TokenType == TSqlTokenType.WhiteSpace) next++;
                    if ((name == "dbo" || name == "sys") && next <= b && T[next].TokenType == TSqlTokenType.Dot)
                    {
                        if (name == "sys") sb.Append("sys_");
                        i = next;
                        while (i + 1 <= b && T[i + 1].TokenType == TSqlTokenType.WhiteSpace) i++;
                        break;
                    }
                    sb.Append(t.Text);
                    break;
                default: sb.Append(t.Text); break;
            }
        }
        return sb.ToString();
    }

    string Custom(TSqlFragment f)
    {
        switch (f)
        {
            case FunctionCall fc when fc.CallTarget == null && fc.OverClause == null:
                var p = fc.Parameters;
                switch (fc.FunctionName.Value.ToLowerInvariant())
                {
                    case "isnull": return $"ifnull({Args(p)})";
                    // SYSDATETIME gives the same local-time text with milliseconds as GETDATE
                    // here, while in SQL Server it returns datetime2 with 100-nanosecond
                    // precision.
                    case "getdate": case "sysdatetime": return "t_getdate()";
                    case "len": return $"t_len({Args(p)})";
                    case "charindex": return $"t_charindex({Args(p)})";
                    case "substring": return $"substr({Args(p)})";
                    case "datediff": return $"t_datediff('{Text(p[0]).Trim('\'').ToLowerInvariant()}', {R(p[1])}, {R(p[2])})";
                    // IDENT_CURRENT's table argument is dropped and this connection's last rowid
                    // is returned. SQL Server gives that table's last identity from any session.
                    case "scope_identity": case "ident_current": return "last_insert_rowid()";
                    case "error_message": return "@__errmsg";
                    case "error_number": return "@__errnum";
                    // NEWID gives 32 hex digits without hyphens here, unlike the hyphenated
                    // uniqueidentifier that SQL Server returns.
                    case "newid": return "lower(hex(randomblob(16)))";
                }
                return null;
            case LeftFunctionCall l: return $"t_left({Args(l.Parameters)})";
            case RightFunctionCall rf: return $"t_right({Args(rf.Parameters)})";
            case CastCall c: return Cast(R(c.Parameter), c.DataType);
            case ConvertCall cv: return Cast(R(cv.Parameter), cv.DataType);
            case ParameterlessCall pc: return pc.ParameterlessCallType == ParameterlessCallType.CurrentTimestamp ? "t_getdate()" : null;
            case GlobalVariableExpression g:
                return g.Name.ToLowerInvariant() switch
                {
                    "@@identity" => "last_insert_rowid()", "@@rowcount" => "@__rowcount", "@@fetch_status" => "@__fetch_status",
                    "@@servername" => "@__servername", "@@trancount" => "@__trancount", "@@error" => "@__errnum", _ => "'16.0'"
                };
            case SelectSetVariable ssv: return R(ssv.Expression);
            case SelectScalarExpression sse: return R(sse.Expression) + " AS \"\"";
            case BinaryExpression { BinaryExpressionType: BinaryExpressionType.Add } be: return $"t_add({R(be.FirstExpression)}, {R(be.SecondExpression)})";
            case QuerySpecification qs:
                // TOP becomes LIMIT. PERCENT and WITH TIES are not applied here, though SQL Server
                // applies them.
                return Tok(qs.FirstTokenIndex, qs.LastTokenIndex, qs, qs.TopRowFilter.FirstTokenIndex, qs.TopRowFilter.LastTokenIndex) + " LIMIT " + R(qs.TopRowFilter.Expression);
            case AssignmentSetClause a when a.Column != null:
                return $"[{a.Column.MultiPartIdentifier.Identifiers[^1].Value}] = {R(a.NewValue)}";
            case UpdateSpecification us when us.Target is NamedTableReference target:
                var sets = Args(us.SetClauses);
                var where = us.WhereClause != null ? " " + R(us.WhereClause) : "";
                var tname = target.SchemaObject.BaseIdentifier.Value;
                if (us.FromClause.TableReferences.Count == 1 && us.FromClause.TableReferences[0] is NamedTableReference only
                    && (string.Equals(only.Alias?.Value, tname, StringComparison.OrdinalIgnoreCase) || string.Equals(only.SchemaObject.BaseIdentifier.Value, tname, StringComparison.OrdinalIgnoreCase)))
                    return $"UPDATE [{only.SchemaObject.BaseIdentifier.Value}] AS [{only.Alias?.Value ?? tname}] SET {sets}{where}";
                return $"UPDATE [{tname}] SET {sets} FROM {Args(us.FromClause.TableReferences)}{where}";
        }
        return null;
    }

    string Cast(string v, DataTypeReference dt)
    {
        var t = Types.Kind(DeclType(dt)) switch { 'i' or 'b' or 's' or 't' or 'x' => "INTEGER", 'f' or 'd' => "REAL", 'S' => "TEXT", 'B' => "BLOB", _ => null };
        // Types outside these kinds, such as datetime, are not converted at all, and CONVERT's
        // style argument is ignored, while SQL Server converts and formats the value.
        return t == null ? $"({v})" : $"CAST({v} AS {t})";
    }

    /// <summary>The declared type kept in SQLite: the T-SQL name, with (max) written _max.</summary>
    public static string DeclType(DataTypeReference dt)
    {
        if (dt is SqlDataTypeReference s)
        {
            var n = s.SqlDataTypeOption.ToString().ToLowerInvariant();
            if (s.Parameters.Any(x => x is MaxLiteral)) return n + "_max";
            return s.Parameters.Count == 0 ? n : n + "(" + string.Join(",", s.Parameters.Select(x => x.Value)) + ")";
        }
        return dt?.Name.BaseIdentifier.Value.ToLowerInvariant();
    }

    public static string Column(ColumnDefinition c, bool alter)
    {
        var sb = new StringBuilder($"[{c.ColumnIdentifier.Value}] ");
        // The IDENTITY seed and increment are ignored, so numbering follows SQLite AUTOINCREMENT,
        // while SQL Server honours both.
        if (c.IdentityOptions != null) return sb + "INTEGER PRIMARY KEY AUTOINCREMENT";
        var type = DeclType(c.DataType);
        sb.Append(type);
        if (Types.Kind(type) == 'S') sb.Append(" COLLATE NOCASE");
        foreach (var k in c.Constraints)
            if (k is NullableConstraintDefinition { Nullable: false } && !alter) sb.Append(" NOT NULL");
            else if (k is UniqueConstraintDefinition u) sb.Append(u.IsPrimaryKey ? " PRIMARY KEY" : " UNIQUE");
        if (c.DefaultConstraint != null) sb.Append($" DEFAULT ({Of(c.DefaultConstraint.Expression)})");
        return sb.ToString();
    }

    public static string CreateTable(CreateTableStatement ct)
    {
        var d = ct.Definition;
        var parts = d.ColumnDefinitions.Select(c => Column(c, false)).ToList();
        bool hasIdentity = d.ColumnDefinitions.Any(c => c.IdentityOptions != null);
        foreach (var k in d.TableConstraints.OfType<UniqueConstraintDefinition>())
            if (!(k.IsPrimaryKey && hasIdentity))
                parts.Add((k.IsPrimaryKey ? "PRIMARY KEY (" : "UNIQUE (") + string.Join(", ", k.Columns.Select(x => "[" + x.Column.MultiPartIdentifier.Identifiers[^1].Value + "]")) + ")");
        return $"CREATE TABLE [{ct.SchemaObjectName.BaseIdentifier.Value}] ({string.Join(", ", parts)})";
    }

    /// <summary>Functions and catalog views (sys.*) that rewritten statements use.</summary>
    public static void Setup(SqliteConnection c)
    {
        var ci = CultureInfo.InvariantCulture;
        object N(object v) => v is DBNull ? null : v;
        c.CreateFunction("t_getdate", () => DateTime.Now.ToString(DateFormat, ci));
        c.CreateFunction("t_len", (object v) => N(v) == null ? null : (object)(long)Convert.ToString(v, ci).TrimEnd(' ').Length);
        c.CreateFunction("t_left", (object v, long n) => N(v) == null ? null : new string(Convert.ToString(v, ci).Take((int)n).ToArray()));
        c.CreateFunction("t_right", (object v, long n) => { if (N(v) == null) return null; var s = Convert.ToString(v, ci); return s[Math.Max(0, s.Length - (int)n)..]; });
        // The function is registered with two arguments, so CHARINDEX's optional start position,
        // which SQL Server accepts, cannot be passed.
        c.CreateFunction("t_charindex", (object a, object b) => N(a) == null || N(b) == null ? null : (object)(long)(Convert.ToString(b, ci).IndexOf(Convert.ToString(a, ci), StringComparison.OrdinalIgnoreCase) + 1));
        c.CreateFunction("t_add", (object a, object b) =>
        {
            a = N(a); b = N(b);
            if (a == null || b == null) return null;
            bool num(object x) => x is long || x is double;
            if (num(a) && num(b)) return a is long x && b is long y ? x + y : (object)(Convert.ToDouble(a) + Convert.ToDouble(b));
            if (a is string s && b is string t) return s + t;
            if (num(a) && double.TryParse((string)b, NumberStyles.Float, ci, out var db)) return a is long la && db == Math.Floor(db) ? la + (long)db : Convert.ToDouble(a) + db;
            if (num(b) && double.TryParse((string)a, NumberStyles.Float, ci, out var da)) return b is long lb && da == Math.Floor(da) ? lb + (long)da : Convert.ToDouble(b) + da;
            // Here a string that is not a number is concatenated with a number, while SQL Server
            // raises a conversion error instead.
            return Convert.ToString(a, ci) + Convert.ToString(b, ci);
        });
        c.CreateFunction("t_datediff", (string part, object a, object b) =>
        {
            if (N(a) == null || N(b) == null) return null;
            DateTime x = DateTime.Parse(Convert.ToString(a, ci), ci), y = DateTime.Parse(Convert.ToString(b, ci), ci);
            // Hours, minutes and seconds count elapsed time rounded down, so 10:59 to 11:00 gives
            // 0 hours, where SQL Server counts the one crossed boundary. Any other part, such as
            // week or quarter, gives seconds.
            return (object)(part switch
            {
                "year" or "yy" or "yyyy" => (long)(y.Year - x.Year),
                "month" or "mm" or "m" => (y.Year - x.Year) * 12L + y.Month - x.Month,
                "day" or "dd" or "d" => (long)(y.Date - x.Date).TotalDays,
                "hour" or "hh" => (long)Math.Floor((y - x).TotalHours),
                "minute" or "mi" or "n" => (long)Math.Floor((y - x).TotalMinutes),
                _ => (long)Math.Floor((y - x).TotalSeconds)
            });
        });
        using var cmd = c.CreateCommand();
        // object_id here is the object's name rather than an integer as in SQL Server, and
        // sys_databases starts empty.
        cmd.CommandText = @"
CREATE TEMP VIEW sys_objects AS SELECT name COLLATE NOCASE AS name, name COLLATE NOCASE AS object_id, CASE type WHEN 'table' THEN 'U' ELSE 'V' END AS type, 1 AS schema_id
  FROM main.sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%' AND name NOT LIKE '\_\_%' ESCAPE '\';
CREATE TEMP VIEW sys_tables AS SELECT * FROM sys_objects WHERE type = 'U';
CREATE TEMP VIEW sysobjects AS SELECT name, object_id AS id, type AS xtype, type AS type, 1 AS uid FROM sys_objects;
CREATE TEMP VIEW sys_columns AS SELECT m.name COLLATE NOCASE AS object_id, p.name COLLATE NOCASE AS name, p.cid + 1 AS column_id,
  p.pk > 0 AND p.type = 'INTEGER' AND m.sql LIKE '%AUTOINCREMENT%' AS is_identity, 0 AS is_computed
  FROM main.sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type IN ('table', 'view');
CREATE TEMP TABLE sys_databases (name TEXT COLLATE NOCASE, database_id INTEGER);
CREATE TEMP VIEW sys_dm_exec_requests AS SELECT 0 AS percent_complete, 0 AS database_id, '' AS command WHERE 0;";
        cmd.ExecuteNonQuery();
    }
}
