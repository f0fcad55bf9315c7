// Stand-in for SQL Server (not the real product): the database. It keeps the data in one in-memory SQLite
// database and the catalog of what T-SQL defines on top of it (identity columns, procedures, functions).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn
{
    sealed class ProcInfo
    {
        public string Name;
        public IList<ProcedureParameter> Parameters;
        public IList<TSqlStatement> Body;
        public SqlType ReturnType;
    }

    public sealed class Engine
    {
        internal readonly SqliteConnection Db;
        internal readonly object Sync = new object();
        internal Session TxOwner;
        internal Session CurrentSession;
        readonly Dictionary<string, ProcInfo> procedures = new Dictionary<string, ProcInfo>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, ProcInfo> functions = new Dictionary<string, ProcInfo>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, List<ProcInfo>> insertTriggers = new Dictionary<string, List<ProcInfo>>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, string> identities = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Dictionary<string, SqlType>> columnCache = new Dictionary<string, Dictionary<string, SqlType>>(StringComparer.OrdinalIgnoreCase);
        readonly ConditionalWeakTable<TSqlFragment, Translation> translations = new ConditionalWeakTable<TSqlFragment, Translation>();

        public Engine()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Db = new SqliteConnection("Data Source=:memory:");
            Db.Open();
            Execute("PRAGMA foreign_keys = ON");
            Functions.Register(Db, this);
        }

        /// <summary>Runs a script file (batches separated by GO lines); throws at the first error.</summary>
        public void LoadScript(string text)
        {
            using (var session = new Session(this))
                session.ExecuteBatch(text, NullSink.Instance);
        }

        public ISqlSession OpenSession()
        {
            return new Session(this);
        }

        internal static TSqlScript Parse(string sql)
        {
            IList<ParseError> errors;
            var script = (TSqlScript)new TSql160Parser(false).Parse(new StringReader(sql), out errors);
            if (errors.Count > 0)
                throw new SqlErrorException(errors[0].Message, 102, 15, errors[0].Line);
            return script;
        }

        internal Translation Translate(TSqlFragment fragment, Func<string, SqlType> variableType)
        {
            Translation t;
            if (!translations.TryGetValue(fragment, out t))
            {
                t = Translator.Translate(this, fragment, variableType);
                translations.AddOrUpdate(fragment, t);
            }
            return t;
        }

        internal void Execute(string sql)
        {
            using (var cmd = Db.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        // ---------------------------------------------------------------- catalog

        internal Dictionary<string, SqlType> GetColumnTypes(string table)
        {
            Dictionary<string, SqlType> columns;
            if (columnCache.TryGetValue(table, out columns))
                return columns;
            columns = new Dictionary<string, SqlType>(StringComparer.OrdinalIgnoreCase);
            using (var cmd = Db.CreateCommand())
            {
                cmd.CommandText = "PRAGMA " + (table.StartsWith("#", StringComparison.Ordinal) ? "temp." : "") + "table_info(" + Translator.Bracket(table) + ")";
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        columns[r.GetString(1)] = Values.FromDeclType(r.IsDBNull(2) ? "" : r.GetString(2));
            }
            if (columns.Count == 0)
                return null;
            if (!table.Equals("inserted", StringComparison.OrdinalIgnoreCase))
                columnCache[table] = columns;
            return columns;
        }

        internal bool IsIdentity(string table, string column)
        {
            string id;
            return table != null && identities.TryGetValue(table, out id) && id.Equals(column, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The AFTER INSERT triggers of a table (the only triggers the stand-in runs).</summary>
        internal List<ProcInfo> InsertTriggers(string table)
        {
            List<ProcInfo> list;
            return table != null && insertTriggers.TryGetValue(table, out list) ? list : null;
        }

        internal void CreateTrigger(TriggerStatementBody t)
        {
            if (t.TriggerType == TriggerType.InsteadOf || t.TriggerActions.Any(a => a.TriggerActionType != TriggerActionType.Insert))
                throw new SqlErrorException("Only AFTER INSERT triggers are supported by this stand-in.");
            string table = t.TriggerObject.Name.BaseIdentifier.Value;
            List<ProcInfo> list;
            if (!insertTriggers.TryGetValue(table, out list))
                insertTriggers[table] = list = new List<ProcInfo>();
            list.Add(new ProcInfo { Name = t.Name.BaseIdentifier.Value, Parameters = new List<ProcedureParameter>(), Body = t.StatementList.Statements });
        }

        internal bool HasIdentity(string table)
        {
            return identities.ContainsKey(table);
        }

        internal ProcInfo FindProcedure(string name)
        {
            ProcInfo p;
            return procedures.TryGetValue(name, out p) ? p : null;
        }

        internal ProcInfo FindFunction(string name)
        {
            ProcInfo p;
            return functions.TryGetValue(name, out p) ? p : null;
        }

        internal object ObjectId(string name)
        {
            if (name == null)
                return null;
            name = name.Split('.').Last().Trim('[', ']');
            // The id is derived from a hash of the lower-cased name rather than read from a
            // catalog, and comes back as a long; SQL Server's OBJECT_ID returns an int catalog id.
            if (procedures.ContainsKey(name) || functions.ContainsKey(name))
                return (long)(name.ToLowerInvariant().GetHashCode() & 0x7fffffff);
            using (var cmd = Db.CreateCommand())
            {
                cmd.CommandText = "SELECT count(*) FROM sqlite_master WHERE type IN ('table','view') AND name=@n COLLATE NOCASE";
                cmd.Parameters.AddWithValue("@n", name);
                return (long)cmd.ExecuteScalar() > 0 ? (object)(long)(name.ToLowerInvariant().GetHashCode() & 0x7fffffff) : null;
            }
        }

        void Changed()
        {
            columnCache.Clear();
        }

        internal void CreateTable(CreateTableStatement ct)
        {
            string name = ct.SchemaObjectName.BaseIdentifier.Value;
            if (ct.Definition == null)
                throw new SqlErrorException("CREATE TABLE ... AS SELECT is not supported by this stand-in.");
            var columns = ct.Definition.ColumnDefinitions;
            var identity = columns.FirstOrDefault(c => c.IdentityOptions != null);
            var defs = new List<string>();
            var coerce = new List<string>();
            foreach (var c in columns)
            {
                string col = Translator.Bracket(c.ColumnIdentifier.Value);
                if (c.ComputedColumnExpression != null)
                    throw new SqlErrorException("Computed columns are not supported by this stand-in.");
                if (c == identity)
                {
                    // The identity column always becomes an INTEGER primary key here, whatever its
                    // declared type, and any other declared primary key turns into UNIQUE; SQL
                    // Server keeps the declared type and key.
                    defs.Add(col + " INTEGER PRIMARY KEY AUTOINCREMENT");
                    continue;
                }
                string decl;
                var type = Values.FromReference(c.DataType, out decl);
                var sb = new StringBuilder(col).Append(' ').Append(decl);
                if (type.Kind == SqlKind.NVarChar)
                    sb.Append(" COLLATE CI");
                else if (type.Kind != SqlKind.VarBinary)
                    coerce.Add(col + "=tsql_coerce('" + decl + "'," + col + ")");
                // Column CHECK constraints are skipped, and a foreign key keeps only ON UPDATE
                // CASCADE, dropping ON DELETE and other update actions; SQL Server enforces and
                // applies all of these.
                foreach (var constraint in c.Constraints)
                {
                    if (constraint is NullableConstraintDefinition n && !n.Nullable)
                        sb.Append(" NOT NULL");
                    else if (constraint is UniqueConstraintDefinition u)
                        sb.Append(u.IsPrimaryKey && identity == null ? " PRIMARY KEY" : " UNIQUE");
                    else if (constraint is ForeignKeyConstraintDefinition fk)
                        sb.Append(" REFERENCES " + Translator.Bracket(fk.ReferenceTableName.BaseIdentifier.Value) + "(" + Translator.Bracket(fk.ReferencedTableColumns[0].Value) + ")"
                            + (fk.UpdateAction == DeleteUpdateAction.Cascade ? " ON UPDATE CASCADE" : ""));
                }
                if (c.DefaultConstraint != null)
                    sb.Append(" DEFAULT (").Append(Translate(c.DefaultConstraint.Expression, v => null).Sql).Append(')');
                defs.Add(sb.ToString());
            }
            foreach (var constraint in ct.Definition.TableConstraints)
            {
                var u = constraint as UniqueConstraintDefinition;
                // Table-level FOREIGN KEY and CHECK constraints are skipped here, while SQL Server
                // enforces them; only PRIMARY KEY and UNIQUE are kept.
                if (u == null)
                    continue;
                string cols = string.Join(",", u.Columns.Select(x => Translator.Bracket(x.Column.MultiPartIdentifier.Identifiers.Last().Value)));
                if (u.IsPrimaryKey && identity != null && u.Columns.Count == 1 && u.Columns[0].Column.MultiPartIdentifier.Identifiers.Last().Value.Equals(identity.ColumnIdentifier.Value, StringComparison.OrdinalIgnoreCase))
                    continue;
                defs.Add((u.IsPrimaryKey && identity == null ? "PRIMARY KEY (" : "UNIQUE (") + cols + ")");
            }
            bool temp = name.StartsWith("#", StringComparison.Ordinal);
            string table = Translator.Bracket(name);
            Execute("CREATE " + (temp ? "TEMP " : "") + "TABLE " + table + " (" + string.Join(", ", defs) + ")");
            if (identity != null)
            {
                identities[name] = identity.ColumnIdentifier.Value;
                // Only the seed is read: IDENTITY(100,5) stores 99 in sqlite_sequence so the first
                // row gets 100, but later rows step by one, not by the declared increment as in
                // SQL Server.
                var seed = identity.IdentityOptions.IdentitySeed as Literal;
                long start;
                if (seed != null && long.TryParse(seed.Value, out start) && start != 1)
                    Execute("INSERT INTO sqlite_sequence(name, seq) VALUES (" + Translator.Quote(name) + "," + (start - 1) + ")");
            }
            if (coerce.Count > 0)
            {
                string set = "UPDATE " + table + " SET " + string.Join(",", coerce) + " WHERE rowid=NEW.rowid; END";
                string prefix = (temp ? "TEMP " : "") + "TRIGGER " + Translator.Bracket("__coerce_i_" + name);
                Execute("CREATE " + prefix + " AFTER INSERT ON " + table + " BEGIN " + set);
                Execute("CREATE " + (temp ? "TEMP " : "") + "TRIGGER " + Translator.Bracket("__coerce_u_" + name) + " AFTER UPDATE ON " + table + " BEGIN " + set);
            }
            Changed();
        }

        internal void CreateView(CreateViewStatement cv, Func<string, SqlType> variableType)
        {
            string name = cv.SchemaObjectName.BaseIdentifier.Value;
            string columns = cv.Columns.Count > 0 ? "(" + string.Join(",", cv.Columns.Select(c => Translator.Bracket(c.Value))) + ")" : "";
            Execute("CREATE VIEW " + Translator.Bracket(name) + columns + " AS " + Translate(cv.SelectStatement, variableType).Sql);
            Changed();
        }

        internal void CreateProcedure(ProcedureStatementBody p)
        {
            string name = p.ProcedureReference.Name.BaseIdentifier.Value;
            if (p is CreateProcedureStatement && procedures.ContainsKey(name))
                throw new SqlErrorException("There is already an object named '" + name + "' in the database.", 2714);
            procedures[name] = new ProcInfo { Name = name, Parameters = p.Parameters, Body = p.StatementList != null ? p.StatementList.Statements : new List<TSqlStatement>() };
        }

        internal void CreateFunction(FunctionStatementBody f)
        {
            // CREATE and ALTER both replace an existing function here, while SQL Server's CREATE
            // FUNCTION fails with error 2714 on an existing name.
            string name = f.Name.BaseIdentifier.Value;
            var scalar = f.ReturnType as ScalarFunctionReturnType;
            if (scalar == null || f.StatementList == null)
                throw new SqlErrorException("Only scalar functions with a body are supported by this stand-in.");
            var info = new ProcInfo { Name = name, Parameters = f.Parameters, Body = f.StatementList.Statements, ReturnType = Values.FromReference(scalar.DataType) };
            functions[name] = info;
            Db.CreateFunction(name, (object[] args) => CallFunction(info, args), false);
        }

        object CallFunction(ProcInfo f, object[] args)
        {
            var session = CurrentSession ?? new Session(this);
            object v = session.CallFunction(f, args.Select(a => a is DBNull ? null : a).ToArray());
            return v ?? DBNull.Value;
        }

        internal void Drop(TSqlStatement st)
        {
            switch (st)
            {
                case DropTableStatement dt:
                    foreach (var o in dt.Objects)
                    {
                        Execute("DROP TABLE " + (dt.IsIfExists ? "IF EXISTS " : "") + Translator.Bracket(o.BaseIdentifier.Value));
                        identities.Remove(o.BaseIdentifier.Value);
                    }
                    break;
                case DropViewStatement dv:
                    foreach (var o in dv.Objects)
                        Execute("DROP VIEW " + (dv.IsIfExists ? "IF EXISTS " : "") + Translator.Bracket(o.BaseIdentifier.Value));
                    break;
                case DropProcedureStatement dp:
                    foreach (var o in dp.Objects)
                        if (!procedures.Remove(o.BaseIdentifier.Value) && !dp.IsIfExists)
                            throw new SqlErrorException("Cannot drop the procedure '" + o.BaseIdentifier.Value + "', because it does not exist.", 3701);
                    break;
                case DropFunctionStatement df:
                    // Dropping a missing function is ignored even without IF EXISTS, while SQL
                    // Server raises error 3701.
                    foreach (var o in df.Objects)
                        functions.Remove(o.BaseIdentifier.Value);
                    break;
            }
            Changed();
        }
    }

    sealed class NullSink : IResultSink
    {
        public static readonly NullSink Instance = new NullSink();
        public void ResultSet(IReadOnlyList<ResultColumn> columns, IReadOnlyList<object[]> rows, bool browseInfo) { }
        public void RowsAffected(long count) { }
        public void ReturnStatus(int status) { }
        public void ReturnValue(string name, SqlType type, object value) { }
    }
}
