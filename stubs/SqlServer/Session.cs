// Stand-in for SQL Server (not the real product): one client connection. It carries out T-SQL control flow,
// variables, procedures, functions and transactions itself and hands each query to SQLite.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn
{
    sealed class Variable
    {
        public SqlType Type;
        public object Value;
    }

    /// <summary>What a batch, a dynamic SQL text, a procedure or a function runs in.</summary>
    sealed class Frame
    {
        public IResultSink Sink;
        public string ProcName = "";
        public int Depth;
        public Dictionary<string, Variable> Variables = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
        public long RowCount;
        public object ScopeIdentity;
        public SqlErrorException Caught;
        public object ReturnValue;

        public SqlType TypeOf(string name)
        {
            Variable v;
            return Variables.TryGetValue(name.TrimStart('@'), out v) ? v.Type : null;
        }
    }

    enum Flow { Next, Break, Continue, Return }

    /// <summary>An argument of a procedure call.</summary>
    sealed class Argument
    {
        public string Name;
        public object Value;
        public bool IsDefault;
        public bool IsOutput;
        public Action<object, SqlType> SetOutput;
    }

    sealed class Session : ISqlSession
    {
        readonly Engine engine;
        int tranCount;
        bool noCount, fmtOnly, noBrowseTable;
        object identity;

        public Session(Engine engine)
        {
            this.engine = engine;
        }

        // ---------------------------------------------------------------- requests

        void Run(Action action)
        {
            lock (engine.Sync)
            {
                DateTime deadline = DateTime.UtcNow.AddSeconds(30);
                // While another session holds an open transaction, every request of this one
                // waits, reads included, and fails with error 1222 after 30 seconds; SQL Server
                // locks rows and pages and by default waits with no time limit.
                while (engine.TxOwner != null && engine.TxOwner != this)
                {
                    TimeSpan left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(engine.Sync, left) && engine.TxOwner != null && engine.TxOwner != this)
                        throw new SqlErrorException("Lock request time out period exceeded.", 1222);
                }
                var previous = engine.CurrentSession;
                engine.CurrentSession = this;
                try
                {
                    action();
                }
                finally
                {
                    engine.CurrentSession = previous;
                    engine.TxOwner = tranCount > 0 ? this : null;
                    Monitor.PulseAll(engine.Sync);
                }
            }
        }

        public void ExecuteBatch(string sql, IResultSink sink)
        {
            Run(() =>
            {
                var script = Engine.Parse(sql);
                // One frame serves every batch of the request, so variables declared before a GO
                // stay visible after it; SQL Server scopes variables to one batch and rejects GO
                // inside a request.
                var frame = new Frame { Sink = sink };
                foreach (var batch in script.Batches)
                    ExecList(batch.Statements, frame);
            });
        }

        public void ExecuteRpc(string procName, IReadOnlyList<RpcParameter> parameters, IResultSink sink)
        {
            Run(() =>
            {
                var outputs = new List<Action>();
                var args = parameters.Select(p => new Argument
                {
                    Name = string.IsNullOrEmpty(p.Name) ? null : p.Name,
                    Value = Values.FromClr(p.Value),
                    IsOutput = p.IsOutput,
                    SetOutput = p.IsOutput ? (v, t) => outputs.Add(() => sink.ReturnValue(p.Name, t, Values.ToClr(v, t))) : (Action<object, SqlType>)null,
                }).ToList();
                sink.ReturnStatus(CallProcedure(procName, args, new Frame { Sink = sink }));
                outputs.ForEach(o => o());
            });
        }

        public void BeginTransaction()
        {
            Run(Begin);
        }

        public void CommitTransaction()
        {
            Run(Commit);
        }

        public void RollbackTransaction()
        {
            Run(Rollback);
        }

        public void Reset()
        {
            Run(() =>
            {
                if (tranCount > 0)
                {
                    tranCount = 0;
                    engine.Execute("ROLLBACK");
                }
                noCount = fmtOnly = noBrowseTable = false;
                identity = null;
            });
        }

        public void Dispose()
        {
            Reset();
        }

        void Begin()
        {
            if (tranCount == 0)
                engine.Execute("BEGIN");
            tranCount++;
        }

        void Commit()
        {
            if (tranCount == 0)
                throw new SqlErrorException("The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3902);
            if (--tranCount == 0)
                engine.Execute("COMMIT");
        }

        void Rollback()
        {
            if (tranCount == 0)
                throw new SqlErrorException("The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.", 3903);
            tranCount = 0;
            engine.Execute("ROLLBACK");
        }

        // ---------------------------------------------------------------- statements

        Flow ExecList(IList<TSqlStatement> statements, Frame f)
        {
            foreach (var st in statements)
            {
                // The first error ends the whole request, while in SQL Server errors such as
                // constraint violations end only their statement and the batch goes on unless
                // XACT_ABORT is on.
                var flow = Exec(st, f);
                if (flow != Flow.Next)
                    return flow;
            }
            return Flow.Next;
        }

        Flow Exec(TSqlStatement st, Frame f)
        {
            try
            {
                return ExecCore(st, f);
            }
            catch (SqliteException ex)
            {
                throw Located(ToSqlError(ex), st, f);
            }
            catch (SqlErrorException ex)
            {
                throw Located(ex, st, f);
            }
        }

        static SqlErrorException Located(SqlErrorException ex, TSqlStatement st, Frame f)
        {
            if (ex.LineNumber <= 1 && ex.ProcName.Length == 0)
            {
                ex.LineNumber = st.StartLine;
                ex.ProcName = f.ProcName;
            }
            return ex;
        }

        static SqlErrorException ToSqlError(SqliteException ex)
        {
            string m = ex.Message;
            int q = m.IndexOf('\'');
            if (q >= 0 && m.EndsWith("'.", StringComparison.Ordinal))
                m = m.Substring(q + 1, m.Length - q - 3);
            string rest;
            if (Starts(m, "UNIQUE constraint failed: ", out rest))
                return new SqlErrorException("Violation of UNIQUE KEY constraint. Cannot insert duplicate key in object 'dbo." + rest.Split('.')[0] + "'.", 2627, 14);
            if (Starts(m, "NOT NULL constraint failed: ", out rest))
                return new SqlErrorException("Cannot insert the value NULL into column '" + rest.Split('.').Last() + "', table 'Member.dbo." + rest.Split('.')[0] + "'; column does not allow nulls.", 515);
            if (m.StartsWith("FOREIGN KEY constraint failed", StringComparison.Ordinal))
                return new SqlErrorException("The statement conflicted with a FOREIGN KEY constraint.", 547);
            if (Starts(m, "no such table: ", out rest))
                return new SqlErrorException("Invalid object name '" + rest + "'.", 208);
            if (Starts(m, "no such column: ", out rest))
                return new SqlErrorException("Invalid column name '" + rest.Split('.').Last() + "'.", 207);
            if (Starts(m, "no such function: ", out rest))
                return new SqlErrorException("'" + rest + "' is not a recognized built-in function name.", 195, 15);
            return new SqlErrorException(m, 50000);
        }

        static bool Starts(string m, string prefix, out string rest)
        {
            rest = m.StartsWith(prefix, StringComparison.Ordinal) ? m.Substring(prefix.Length) : null;
            return rest != null;
        }

        Flow ExecCore(TSqlStatement st, Frame f)
        {
            switch (st)
            {
                case DeclareVariableStatement d:
                    foreach (var e in d.Declarations)
                    {
                        var type = Values.FromReference(e.DataType);
                        // Each DECLARE that runs replaces the variable, so one without a value
                        // resets it to NULL in a loop and a repeated name just overwrites; in SQL
                        // Server such a DECLARE keeps the previous value and a second declaration
                        // of a name is error 134.
                        f.Variables[e.VariableName.Value.TrimStart('@')] = new Variable { Type = type, Value = e.Value != null ? Values.ConvertTo(Eval(e.Value, f), type) : null };
                    }
                    return Flow.Next;
                case SetVariableStatement s:
                    if (s.Expression == null)
                        throw new SqlErrorException("This SET form is not supported by this stand-in.");
                    Assign(f, s.Variable.Name, s.AssignmentKind, Eval(s.Expression, f));
                    return Flow.Next;
                case SelectStatement sel:
                    if (sel.Into != null)
                        throw new SqlErrorException("SELECT ... INTO is not supported by this stand-in.");
                    RunSelect(sel, f);
                    return Flow.Next;
                case InsertStatement _:
                case UpdateStatement _:
                case DeleteStatement _:
                    RunChange(st, f);
                    return Flow.Next;
                case IfStatement i:
                    if (EvalBool(i.Predicate, f))
                        return Exec(i.ThenStatement, f);
                    return i.ElseStatement != null ? Exec(i.ElseStatement, f) : Flow.Next;
                case WhileStatement w:
                    while (EvalBool(w.Predicate, f))
                    {
                        var flow = Exec(w.Statement, f);
                        if (flow == Flow.Break)
                            break;
                        if (flow == Flow.Return)
                            return flow;
                    }
                    return Flow.Next;
                case BeginEndBlockStatement b:
                    return ExecList(b.StatementList.Statements, f);
                case TryCatchStatement tc:
                    // Every SqlErrorException is caught here, including invalid object name 208;
                    // SQL Server does not catch such name resolution errors in a CATCH at the same
                    // level.
                    try
                    {
                        return ExecList(tc.TryStatements.Statements, f);
                    }
                    catch (SqlErrorException ex)
                    {
                        var saved = f.Caught;
                        f.Caught = ex;
                        try
                        {
                            return ExecList(tc.CatchStatements.Statements, f);
                        }
                        finally
                        {
                            f.Caught = saved;
                        }
                    }
                case ReturnStatement r:
                    f.ReturnValue = r.Expression != null ? Eval(r.Expression, f) : null;
                    return Flow.Return;
                case BreakStatement _:
                    return Flow.Break;
                case ContinueStatement _:
                    return Flow.Continue;
                case BeginTransactionStatement _:
                    Begin();
                    return Flow.Next;
                case CommitTransactionStatement _:
                    Commit();
                    return Flow.Next;
                case RollbackTransactionStatement _:
                    // Any ROLLBACK, including one naming a savepoint, undoes the whole transaction
                    // and sets the count to zero, while SQL Server rolls back only to the
                    // savepoint and keeps @@TRANCOUNT.
                    Rollback();
                    return Flow.Next;
                case ExecuteStatement e:
                    RunExecute(e, f);
                    return Flow.Next;
                case CreateTableStatement ct:
                    engine.CreateTable(ct);
                    return Flow.Next;
                case CreateViewStatement cv:
                    engine.CreateView(cv, f.TypeOf);
                    return Flow.Next;
                case ProcedureStatementBody p:
                    engine.CreateProcedure(p);
                    return Flow.Next;
                case TriggerStatementBody tr:
                    engine.CreateTrigger(tr);
                    return Flow.Next;
                case FunctionStatementBody fn:
                    engine.CreateFunction(fn);
                    return Flow.Next;
                case DropObjectsStatement drop:
                    engine.Drop(drop);
                    return Flow.Next;
                case PredicateSetStatement ps:
                    if ((ps.Options & SetOptions.NoCount) != 0) noCount = ps.IsOn;
                    if ((ps.Options & SetOptions.FmtOnly) != 0) fmtOnly = ps.IsOn;
                    if ((ps.Options & SetOptions.NoBrowsetable) != 0) noBrowseTable = ps.IsOn;
                    return Flow.Next;
                case RaiseErrorStatement re:
                    int severity = (int)(long)Values.ConvertTo(Eval(re.SecondParameter, f), new SqlType(SqlKind.Int));
                    string message = Format(Values.ToText(Eval(re.FirstParameter, f), null, -1), re.OptionalParameters.Select(p => Eval(p, f)).ToList());
                    // Severity 10 or lower sends nothing to the client here; SQL Server returns it
                    // as an informational message.
                    if (severity > 10)
                        throw new SqlErrorException(message, 50000, (byte)Math.Min(severity, 25));
                    return Flow.Next;
                case ThrowStatement th:
                    if (th.Message == null)
                        throw f.Caught ?? new SqlErrorException("THROW without parameters must be inside a CATCH block.", 10704);
                    // The number is not checked, whereas SQL Server requires THROW numbers of
                    // 50000 or above.
                    throw new SqlErrorException(Values.ToText(Eval(th.Message, f), null, -1), (int)(long)Values.ConvertTo(Eval(th.ErrorNumber, f), new SqlType(SqlKind.Int)));
                // These are accepted and do nothing, so PRINT sends no message and USE, isolation
                // levels and other SET options have no effect, unlike SQL Server.
                case SetOnOffStatement _:
                case SetTransactionIsolationLevelStatement _:
                case UseStatement _:
                case PrintStatement _:
                case SaveTransactionStatement _:
                    return Flow.Next;
                default:
                    throw new SqlErrorException("The statement " + st.GetType().Name + " is not supported by this stand-in.");
            }
        }

        static string Format(string message, List<object> args)
        {
            int n = 0;
            // Flags and width digits are matched but dropped, and only s, d, i and u are replaced,
            // while SQL Server's RAISERROR applies width and flags and also formats o, x and X.
            return System.Text.RegularExpressions.Regex.Replace(message, "%[-+ 0#]*\\d*[sdiu]", m => n < args.Count ? Values.ToText(args[n++], null, -1) ?? "(null)" : m.Value);
        }

        void Assign(Frame f, string name, AssignmentKind kind, object value)
        {
            Variable v;
            if (!f.Variables.TryGetValue(name.TrimStart('@'), out v))
                throw new SqlErrorException("Must declare the scalar variable \"" + name + "\".", 137);
            if (kind != AssignmentKind.Equals)
            {
                if (v.Value == null || value == null)
                    value = null;
                else if (kind == AssignmentKind.AddEquals && (v.Value is string || value is string))
                    value = Values.ToText(v.Value, v.Type, -1) + Values.ToText(value, null, -1);
                else
                {
                    double a = Convert.ToDouble(Values.ConvertTo(v.Value, new SqlType(SqlKind.Float)), CultureInfo.InvariantCulture);
                    double b = Convert.ToDouble(Values.ConvertTo(value, new SqlType(SqlKind.Float)), CultureInfo.InvariantCulture);
                    value = kind == AssignmentKind.AddEquals ? a + b : kind == AssignmentKind.SubtractEquals ? a - b : kind == AssignmentKind.MultiplyEquals ? a * b : a / b;
                }
            }
            v.Value = Values.ConvertTo(value, v.Type);
        }

        // ---------------------------------------------------------------- queries

        Translation Translate(TSqlFragment fragment, Frame f)
        {
            return engine.Translate(fragment, f.TypeOf);
        }

        SqliteCommand Prepare(Translation t, Frame f, string sql = null)
        {
            var cmd = engine.Db.CreateCommand();
            cmd.CommandText = sql ?? t.Sql;
            foreach (string p in t.Params)
                cmd.Parameters.AddWithValue(p, ParameterValue(p, f) ?? DBNull.Value);
            return cmd;
        }

        object ParameterValue(string p, Frame f)
        {
            string name = p.Substring(3);
            if (p.StartsWith("@v_", StringComparison.Ordinal))
            {
                Variable v;
                if (!f.Variables.TryGetValue(name, out v))
                    throw new SqlErrorException("Must declare the scalar variable \"@" + name + "\".", 137);
                return v.Value;
            }
            var e = f.Caught;
            switch (name)
            {
                case "identity": return identity;
                case "scope_identity": return f.ScopeIdentity;
                case "rowcount": return f.RowCount;
                // Always 0 here; SQL Server gives the error number of the last statement.
                case "error": return 0L;
                case "trancount": return (long)tranCount;
                // Every session reports the same fixed value, while SQL Server gives each session
                // its own.
                case "spid": return 51L;
                case "servername": return Environment.MachineName;
                case "version": return "SQL Server stand-in";
                case "error_message": return e == null ? null : e.Message;
                case "error_number": return e == null ? null : (object)(long)e.Number;
                case "error_severity": return e == null ? null : (object)(long)e.Class;
                case "error_state": return e == null ? null : (object)(long)e.State;
                case "error_line": return e == null ? null : (object)(long)e.LineNumber;
                case "error_procedure": return e == null ? null : e.ProcName;
                default: throw new SqlErrorException("@@" + name + " is not supported by this stand-in.");
            }
        }

        object Eval(ScalarExpression e, Frame f)
        {
            switch (e)
            {
                case null:
                case NullLiteral _:
                    return null;
                case StringLiteral s:
                    return s.Value;
                case IntegerLiteral i:
                    long l;
                    return long.TryParse(i.Value, out l) ? (object)l : double.Parse(i.Value, CultureInfo.InvariantCulture);
                case VariableReference v:
                    return ParameterValue("@v_" + v.Name.TrimStart('@'), f);
                case UnaryExpression u when u.UnaryExpressionType == UnaryExpressionType.Negative && u.Expression is IntegerLiteral:
                    return -(long)Eval(u.Expression, f);
            }
            var t = Translate(e, f);
            using (var cmd = Prepare(t, f, "SELECT " + t.Sql))
            {
                object v = cmd.ExecuteScalar();
                return v is DBNull ? null : v;
            }
        }

        bool EvalBool(BooleanExpression e, Frame f)
        {
            var t = Translate(e, f);
            using (var cmd = Prepare(t, f, "SELECT CASE WHEN " + t.Sql + " THEN 1 ELSE 0 END"))
                return (long)cmd.ExecuteScalar() == 1;
        }

        void RunSelect(SelectStatement sel, Frame f)
        {
            var t = Translate(sel, f);
            using (var cmd = Prepare(t, f))
            using (var r = cmd.ExecuteReader())
            {
                if (t.Assignments.Count > 0)
                {
                    long n = 0;
                    while (r.Read())
                    {
                        n++;
                        for (int i = 0; i < t.Assignments.Count; i++)
                            Assign(f, t.Assignments[i].Variable.Name, t.Assignments[i].AssignmentKind, r.IsDBNull(i) ? null : r.GetValue(i));
                    }
                    f.RowCount = n;
                    return;
                }
                var schema = r.GetSchemaTable();
                var columns = new List<ResultColumn>();
                for (int i = 0; i < r.FieldCount; i++)
                {
                    var row = schema.Rows[i];
                    string baseTable = row["BaseTableName"] as string, baseColumn = row["BaseColumnName"] as string;
                    string name = r.GetName(i);
                    SqlType type = null, inferred;
                    if (!string.IsNullOrEmpty(baseTable))
                    {
                        var cols = engine.GetColumnTypes(baseTable);
                        if (cols != null)
                            cols.TryGetValue(baseColumn, out type);
                    }
                    else
                    {
                        baseTable = baseColumn = null;
                        if (t.Types.TryGetValue(name, out inferred))
                            type = inferred;
                    }
                    columns.Add(new ResultColumn
                    {
                        Name = name.StartsWith("__noname", StringComparison.Ordinal) ? "" : name,
                        Type = type,
                        BaseTable = baseTable,
                        BaseColumn = baseColumn,
                        IsKey = row["IsKey"] is bool k && k,
                        IsIdentity = engine.IsIdentity(baseTable, baseColumn),
                    });
                }
                var rows = new List<object[]>();
                while (!fmtOnly && r.Read())
                {
                    var values = new object[r.FieldCount];
                    for (int i = 0; i < values.Length; i++)
                        values[i] = r.IsDBNull(i) ? null : r.GetValue(i);
                    rows.Add(values);
                }
                for (int i = 0; i < columns.Count; i++)
                {
                    var c = columns[i];
                    if (c.Type == null || rows.Any(v => !Values.Fits(v[i], c.Type)))
                        c.Type = Values.FromValues(rows.Select(v => v[i]));
                    foreach (var v in rows)
                        v[i] = Values.ToClr(v[i], c.Type);
                }
                f.RowCount = rows.Count;
                f.Sink.ResultSet(columns, rows, noBrowseTable);
            }
        }

        void RunChange(TSqlStatement st, Frame f)
        {
            if (fmtOnly)
                return;
            var t = Translate(st, f);
            var triggers = engine.InsertTriggers(t.InsertTable);
            string table = t.InsertTable != null ? Translator.Bracket(t.InsertTable) : null;
            object lastRow = triggers != null ? Scalar("SELECT ifnull(max(rowid),0) FROM " + table) : null;
            int n;
            using (var cmd = Prepare(t, f))
                n = cmd.ExecuteNonQuery();
            if (t.InsertTable != null && n > 0 && engine.HasIdentity(t.InsertTable))
                identity = f.ScopeIdentity = Scalar("SELECT last_insert_rowid()");
            // Triggers run only when at least one row changed and see only an [inserted] table,
            // never a deleted one; SQL Server fires AFTER triggers once per statement even when no
            // row is affected.
            if (triggers != null && n > 0)
            {
                engine.Execute("CREATE TEMP TABLE [inserted] AS SELECT * FROM " + table + " WHERE rowid > " + lastRow);
                try
                {
                    foreach (var trigger in triggers)
                        ExecList(trigger.Body, new Frame { Sink = f.Sink, ProcName = trigger.Name, Depth = f.Depth + 1 });
                }
                finally
                {
                    engine.Execute("DROP TABLE temp.[inserted]");
                }
            }
            f.RowCount = n;
            if (!noCount)
                f.Sink.RowsAffected(n);
        }

        object Scalar(string sql)
        {
            using (var cmd = engine.Db.CreateCommand())
            {
                cmd.CommandText = sql;
                return cmd.ExecuteScalar();
            }
        }

        // ---------------------------------------------------------------- procedures, dynamic SQL, functions

        object ArgumentValue(ScalarExpression e, Frame f)
        {
            if (e is IdentifierLiteral id)
                return id.Value;
            if (e is ColumnReferenceExpression c && c.MultiPartIdentifier != null && c.MultiPartIdentifier.Count == 1)
                return c.MultiPartIdentifier.Identifiers[0].Value;
            return Eval(e, f);
        }

        void RunExecute(ExecuteStatement e, Frame f)
        {
            var spec = e.ExecuteSpecification;
            if (spec.ExecutableEntity is ExecutableStringList list)
            {
                string sql = string.Concat(list.Strings.Select(s => Values.ToText(Eval(s, f), null, -1)));
                RunDynamic(sql, f, new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase));
                return;
            }
            var proc = (ExecutableProcedureReference)spec.ExecutableEntity;
            string name = proc.ProcedureReference.ProcedureVariable != null
                ? Values.ToText(Eval(proc.ProcedureReference.ProcedureVariable, f), null, -1)
                : proc.ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value;
            var args = proc.Parameters.Select(p => new Argument
            {
                Name = p.Variable != null ? p.Variable.Name : null,
                IsDefault = p.ParameterValue is DefaultLiteral,
                Value = p.ParameterValue is DefaultLiteral ? null : ArgumentValue(p.ParameterValue, f),
                IsOutput = p.IsOutput,
                SetOutput = p.IsOutput && p.ParameterValue is VariableReference vr ? (v, t) => Assign(f, vr.Name, AssignmentKind.Equals, v) : (Action<object, SqlType>)null,
            }).ToList();
            int status = CallProcedure(name, args, f);
            if (spec.Variable != null)
                Assign(f, spec.Variable.Name, AssignmentKind.Equals, (long)status);
        }

        void RunDynamic(string sql, Frame caller, Dictionary<string, Variable> variables)
        {
            var frame = new Frame { Sink = caller.Sink, ProcName = caller.ProcName, Depth = caller.Depth + 1, Variables = variables };
            foreach (var batch in Engine.Parse(sql).Batches)
                ExecList(batch.Statements, frame);
        }

        /// <summary>Binds arguments to declared parameters (positional first, then by name) as variables of a new frame.</summary>
        Dictionary<string, Variable> Bind(string name, IList<ProcedureParameter> parameters, List<Argument> args, Frame frame, List<KeyValuePair<Argument, Variable>> outputs)
        {
            var bound = new Dictionary<string, Argument>(StringComparer.OrdinalIgnoreCase);
            int position = 0;
            // Positional and named arguments may come in any order here, while SQL Server rejects
            // a positional argument after a named one.
            foreach (var a in args)
            {
                if (a.Name == null)
                {
                    if (position >= parameters.Count)
                        throw new SqlErrorException("Procedure or function " + name + " has too many arguments specified.", 8144);
                    bound[parameters[position++].VariableName.Value] = a;
                }
                else
                {
                    string key = a.Name.StartsWith("@", StringComparison.Ordinal) ? a.Name : "@" + a.Name;
                    if (!parameters.Any(p => p.VariableName.Value.Equals(key, StringComparison.OrdinalIgnoreCase)))
                        throw new SqlErrorException(key + " is not a parameter for procedure " + name + ".", 8145);
                    bound[key] = a;
                }
            }
            foreach (var p in parameters)
            {
                var type = Values.FromReference(p.DataType);
                Argument a;
                object value;
                string pname = p.VariableName.Value;
                if (bound.TryGetValue(pname, out a) && !a.IsDefault)
                    value = Values.ConvertTo(a.Value, type);
                else if (p.Value != null)
                    value = Values.ConvertTo(Eval(p.Value, frame), type);
                else
                    throw new SqlErrorException("Procedure or function '" + name + "' expects parameter '" + pname + "', which was not supplied.", 201);
                var v = new Variable { Type = type, Value = value };
                frame.Variables[pname.TrimStart('@')] = v;
                if (a != null && a.IsOutput)
                {
                    if (p.Modifier != ParameterModifier.Output)
                        throw new SqlErrorException("The formal parameter \"" + pname + "\" was not declared as an OUTPUT parameter, but the actual parameter passed in requested output.", 8162);
                    outputs.Add(new KeyValuePair<Argument, Variable>(a, v));
                }
            }
            return frame.Variables;
        }

        static void SetOutputs(List<KeyValuePair<Argument, Variable>> outputs)
        {
            foreach (var o in outputs)
                if (o.Key.SetOutput != null)
                    o.Key.SetOutput(o.Value.Value, o.Value.Type);
        }

        int CallProcedure(string name, List<Argument> args, Frame caller)
        {
            if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                return ExecuteSql(args, caller);
            var proc = engine.FindProcedure(name);
            if (proc == null)
                throw new SqlErrorException("Could not find stored procedure '" + name + "'.", 2812);
            if (caller.Depth >= 32)
                throw new SqlErrorException("Maximum stored procedure, function, trigger, or view nesting level exceeded (limit 32).", 217);
            var frame = new Frame { Sink = caller.Sink, ProcName = proc.Name, Depth = caller.Depth + 1 };
            var outputs = new List<KeyValuePair<Argument, Variable>>();
            Bind(proc.Name, proc.Parameters, args, frame, outputs);
            bool savedNoCount = noCount;
            try
            {
                ExecList(proc.Body, frame);
            }
            finally
            {
                noCount = savedNoCount;
            }
            SetOutputs(outputs);
            return frame.ReturnValue == null ? 0 : (int)(long)Values.ConvertTo(frame.ReturnValue, new SqlType(SqlKind.Int));
        }

        int ExecuteSql(List<Argument> args, Frame caller)
        {
            if (args.Count == 0)
                throw new SqlErrorException("Procedure expects parameter '@statement', which was not supplied.", 201);
            string sql = Values.ToText(args[0].Value, null, -1);
            int skip = 1;
            string declarations = "";
            if (args.Count > 1 && (args[1].Name == null || args[1].Name.Equals("@params", StringComparison.OrdinalIgnoreCase)))
            {
                declarations = Values.ToText(args[1].Value, null, -1);
                skip = 2;
            }
            IList<ProcedureParameter> parameters = new List<ProcedureParameter>();
            if (!string.IsNullOrWhiteSpace(declarations))
            {
                var create = (CreateProcedureStatement)Engine.Parse("CREATE PROCEDURE __sp_executesql " + declarations + " AS RETURN").Batches[0].Statements[0];
                parameters = create.Parameters;
            }
            var frame = new Frame { Sink = caller.Sink, ProcName = caller.ProcName, Depth = caller.Depth + 1 };
            var outputs = new List<KeyValuePair<Argument, Variable>>();
            Bind("sp_executesql", parameters, args.Skip(skip).ToList(), frame, outputs);
            RunDynamic(sql, frame, frame.Variables);
            SetOutputs(outputs);
            return 0;
        }

        internal object CallFunction(ProcInfo fn, object[] args)
        {
            // Each function call starts at depth 1 and may run any statement, so nesting through
            // functions is not held to 32 and an INSERT or procedure call inside a function goes
            // ahead, where SQL Server rejects both.
            var frame = new Frame { Sink = NullSink.Instance, ProcName = fn.Name, Depth = 1 };
            Bind(fn.Name, fn.Parameters, args.Select(a => new Argument { Value = a }).ToList(), frame, new List<KeyValuePair<Argument, Variable>>());
            ExecList(fn.Body, frame);
            return Values.ConvertTo(frame.ReturnValue, fn.ReturnType);
        }
    }
}
