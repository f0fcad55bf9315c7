// Stand-in for SQL Server (not the real product): turns one T-SQL query (SELECT, INSERT, UPDATE, DELETE,
// or an expression) into SQLite text. It re-emits the statement's own tokens and replaces the token ranges
// of the nodes where T-SQL and SQLite differ (TOP, CONVERT/CAST, date parts, + on strings, alias = expr,
// DELETE X WHERE, UPDATE ... FROM, schema prefixes, T-SQL function names, datetime comparisons).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn
{
    /// <summary>The SQLite text of a T-SQL query and what is needed to run it.</summary>
    sealed class Translation
    {
        public string Sql;
        /// <summary>SQLite parameter names used: "@v_name" for variables, "@g_name" for @@globals and ERROR_*().</summary>
        public readonly HashSet<string> Params = new HashSet<string>();
        /// <summary>Inferred T-SQL types of the result columns that are expressions, by column name.</summary>
        public readonly Dictionary<string, SqlType> Types = new Dictionary<string, SqlType>(StringComparer.OrdinalIgnoreCase);
        /// <summary>SELECT @v = ...: the variables assigned, in column order.</summary>
        public readonly List<SelectSetVariable> Assignments = new List<SelectSetVariable>();
        /// <summary>INSERT: the target table (for @@IDENTITY).</summary>
        public string InsertTable;
    }

    /// <summary>The tables visible in a query, for resolving column types.</summary>
    sealed class Scope
    {
        public readonly Scope Parent;
        public readonly List<KeyValuePair<string, Dictionary<string, SqlType>>> Sources = new List<KeyValuePair<string, Dictionary<string, SqlType>>>();

        public Scope(Scope parent)
        {
            Parent = parent;
        }

        public SqlType Resolve(IList<Identifier> parts)
        {
            string column = parts[parts.Count - 1].Value;
            string qualifier = parts.Count > 1 ? parts[parts.Count - 2].Value : null;
            for (Scope s = this; s != null; s = s.Parent)
            {
                foreach (var source in s.Sources)
                {
                    if (qualifier != null && !string.Equals(source.Key, qualifier, StringComparison.OrdinalIgnoreCase))
                        continue;
                    SqlType t;
                    if (source.Value != null && source.Value.TryGetValue(column, out t))
                        return t;
                }
            }
            return null;
        }
    }

    sealed class Translator
    {
        sealed class Entry
        {
            public TSqlFragment Node;
            public Scope Scope;
        }

        readonly Engine engine;
        readonly Func<string, SqlType> variableType;
        readonly IList<TSqlParserToken> tokens;
        readonly Dictionary<int, List<Entry>> rewrites = new Dictionary<int, List<Entry>>();
        readonly HashSet<TSqlFragment> active = new HashSet<TSqlFragment>();
        readonly Translation result = new Translation();
        int unnamed;

        Translator(Engine engine, TSqlFragment root, Func<string, SqlType> variableType)
        {
            this.engine = engine;
            this.variableType = variableType;
            tokens = root.ScriptTokenStream;
        }

        public static Translation Translate(Engine engine, TSqlFragment fragment, Func<string, SqlType> variableType)
        {
            var t = new Translator(engine, fragment, variableType);
            var collector = new Collector(t);
            fragment.Accept(collector);
            t.result.Sql = t.Emit(fragment).Trim();
            return t.result;
        }

        public static string Bracket(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        public static string Quote(string s)
        {
            return "'" + s.Replace("'", "''") + "'";
        }

        // ---------------------------------------------------------------- collecting the nodes to rewrite

        sealed class Collector : TSqlFragmentVisitor
        {
            readonly Translator t;
            Scope scope;

            public Collector(Translator t)
            {
                this.t = t;
            }

            void Add(TSqlFragment node)
            {
                List<Entry> list;
                if (!t.rewrites.TryGetValue(node.FirstTokenIndex, out list))
                    t.rewrites[node.FirstTokenIndex] = list = new List<Entry>();
                list.Add(new Entry { Node = node, Scope = scope });
            }

            public override void ExplicitVisit(QuerySpecification node)
            {
                var saved = scope;
                scope = t.MakeScope(node.FromClause, null, saved);
                if (node.TopRowFilter != null)
                    Add(node);
                base.ExplicitVisit(node);
                scope = saved;
            }

            public override void ExplicitVisit(UpdateSpecification node)
            {
                var saved = scope;
                scope = t.MakeScope(node.FromClause, node.Target, saved);
                Add(node);
                base.ExplicitVisit(node);
                scope = saved;
            }

            public override void ExplicitVisit(DeleteSpecification node)
            {
                var saved = scope;
                scope = t.MakeScope(node.FromClause, node.Target, saved);
                Add(node);
                base.ExplicitVisit(node);
                scope = saved;
            }

            public override void ExplicitVisit(InsertSpecification node)
            {
                Add(node);
                base.ExplicitVisit(node);
            }

            public override void ExplicitVisit(BinaryQueryExpression node)
            {
                if (node.FirstQueryExpression is QueryParenthesisExpression)
                    Add(node.FirstQueryExpression);
                if (node.SecondQueryExpression is QueryParenthesisExpression)
                    Add(node.SecondQueryExpression);
                base.ExplicitVisit(node);
            }

            public override void ExplicitVisit(SelectStatement node)
            {
                if (node.QueryExpression is QueryParenthesisExpression)
                    Add(node.QueryExpression);
                base.ExplicitVisit(node);
            }

            public override void Visit(TSqlFragment node)
            {
                switch (node)
                {
                    case FunctionCall _:
                    case LeftFunctionCall _:
                    case RightFunctionCall _:
                    case ConvertCall _:
                    case CastCall _:
                    case TryConvertCall _:
                    case TryCastCall _:
                    case ParameterlessCall _:
                    case NamedTableReference _:
                    case SelectScalarExpression _:
                    case SelectSetVariable _:
                        Add(node);
                        break;
                    case ColumnReferenceExpression c:
                        if (c.MultiPartIdentifier != null && c.MultiPartIdentifier.Count > 2)
                            Add(node);
                        break;
                    case BinaryExpression b:
                        if (b.BinaryExpressionType == BinaryExpressionType.Add && !(IsNumeric(t.InferType(b.FirstExpression, scope)) && IsNumeric(t.InferType(b.SecondExpression, scope))))
                            Add(node);
                        break;
                    case BooleanComparisonExpression cmp:
                        if (t.ComparisonRewrite(cmp.FirstExpression, cmp.SecondExpression, scope) != 0)
                            Add(node);
                        break;
                    case BooleanTernaryExpression between:
                        if (IsDate(t.InferType(between.FirstExpression, scope)))
                            Add(node);
                        break;
                }
            }
        }

        static bool IsNumeric(SqlType t)
        {
            return t != null && (t.Kind == SqlKind.Int || t.Kind == SqlKind.BigInt || t.Kind == SqlKind.Decimal || t.Kind == SqlKind.Float || t.Kind == SqlKind.Bit);
        }

        static bool IsDate(SqlType t)
        {
            return t != null && t.Kind == SqlKind.DateTime;
        }

        static bool IsText(SqlType t)
        {
            return t == null || t.Kind == SqlKind.NVarChar;
        }

        /// <summary>0: none; 1: wrap the second side as datetime; 2: the first; 3: compare as text case-insensitively; 4: second as number; 5: first as number.</summary>
        int ComparisonRewrite(ScalarExpression a, ScalarExpression b, Scope scope)
        {
            SqlType ta = InferType(a, scope), tb = InferType(b, scope);
            if (IsDate(ta) && !IsDate(tb) && !(b is NullLiteral))
                return 1;
            if (IsDate(tb) && !IsDate(ta) && !(a is NullLiteral))
                return 2;
            bool colA = a is ColumnReferenceExpression, colB = b is ColumnReferenceExpression;
            if (IsNumeric(ta) && tb != null && tb.Kind == SqlKind.NVarChar && !colB && !(b is Literal))
                return 4;
            if (IsNumeric(tb) && ta != null && ta.Kind == SqlKind.NVarChar && !colA && !(a is Literal))
                return 5;
            if (IsText(ta) && IsText(tb) && !colA && !colB && !(a is NullLiteral) && !(b is NullLiteral))
                return 3;
            return 0;
        }

        // ---------------------------------------------------------------- scopes and types

        Scope MakeScope(FromClause from, TableReference target, Scope parent)
        {
            var scope = new Scope(parent);
            if (target != null)
                AddSources(target, scope);
            if (from != null)
                foreach (var r in from.TableReferences)
                    AddSources(r, scope);
            return scope;
        }

        void AddSources(TableReference r, Scope scope)
        {
            switch (r)
            {
                case NamedTableReference n:
                    string name = n.SchemaObject.BaseIdentifier.Value;
                    var columns = engine.GetColumnTypes(name);
                    scope.Sources.Add(new KeyValuePair<string, Dictionary<string, SqlType>>(n.Alias != null ? n.Alias.Value : name, columns));
                    if (n.Alias != null)
                        scope.Sources.Add(new KeyValuePair<string, Dictionary<string, SqlType>>(name, null));
                    break;
                case JoinTableReference j:
                    AddSources(j.FirstTableReference, scope);
                    AddSources(j.SecondTableReference, scope);
                    break;
                case JoinParenthesisTableReference p:
                    AddSources(p.Join, scope);
                    break;
                case QueryDerivedTable d:
                    scope.Sources.Add(new KeyValuePair<string, Dictionary<string, SqlType>>(d.Alias != null ? d.Alias.Value : "", QueryColumns(d.QueryExpression, scope.Parent)));
                    break;
            }
        }

        Dictionary<string, SqlType> QueryColumns(QueryExpression q, Scope parent)
        {
            while (q is BinaryQueryExpression bq)
                q = bq.FirstQueryExpression;
            while (q is QueryParenthesisExpression qp)
                q = qp.QueryExpression;
            var result = new Dictionary<string, SqlType>(StringComparer.OrdinalIgnoreCase);
            var spec = q as QuerySpecification;
            if (spec == null)
                return result;
            var scope = MakeScope(spec.FromClause, null, parent);
            foreach (var e in spec.SelectElements)
            {
                if (e is SelectScalarExpression s)
                {
                    string name = s.ColumnName != null ? (s.ColumnName.Identifier != null ? s.ColumnName.Identifier.Value : s.ColumnName.Value)
                        : s.Expression is ColumnReferenceExpression c && c.MultiPartIdentifier != null ? c.MultiPartIdentifier.Identifiers.Last().Value : null;
                    if (name != null)
                        result[name] = InferType(s.Expression, scope);
                }
                else if (e is SelectStarExpression)
                {
                    foreach (var source in scope.Sources)
                        if (source.Value != null)
                            foreach (var kv in source.Value)
                                if (!result.ContainsKey(kv.Key))
                                    result[kv.Key] = kv.Value;
                }
            }
            return result;
        }

        public SqlType InferType(ScalarExpression e, Scope scope)
        {
            switch (e)
            {
                case null: return null;
                case ColumnReferenceExpression c:
                    return c.MultiPartIdentifier == null || scope == null ? null : scope.Resolve(c.MultiPartIdentifier.Identifiers);
                case IntegerLiteral _: return new SqlType(SqlKind.Int);
                case NumericLiteral n:
                    int dot = n.Value.IndexOf('.');
                    return new SqlType(SqlKind.Decimal, 0, 38, (byte)(dot < 0 ? 0 : n.Value.Length - dot - 1));
                case RealLiteral _: return new SqlType(SqlKind.Float);
                case MoneyLiteral _: return new SqlType(SqlKind.Decimal, 0, 19, 4);
                case StringLiteral s: return new SqlType(SqlKind.NVarChar, Math.Max(1, s.Value.Length));
                case BinaryLiteral _: return new SqlType(SqlKind.VarBinary, -1);
                case NullLiteral _: return null;
                case VariableReference v: return variableType(v.Name);
                case GlobalVariableExpression g:
                    return g.Name.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase) ? new SqlType(SqlKind.Decimal, 0, 38, 0) : new SqlType(SqlKind.Int);
                case CastCall cc: return Values.FromReference(cc.DataType);
                case ConvertCall cv: return Values.FromReference(cv.DataType);
                case TryCastCall tc: return Values.FromReference(tc.DataType);
                case TryConvertCall tv: return Values.FromReference(tv.DataType);
                case LeftFunctionCall _:
                case RightFunctionCall _:
                    return new SqlType(SqlKind.NVarChar, 4000);
                case ParameterlessCall p:
                    return p.ParameterlessCallType == ParameterlessCallType.CurrentTimestamp ? new SqlType(SqlKind.DateTime) : new SqlType(SqlKind.NVarChar, 128);
                case ParenthesisExpression pe: return InferType(pe.Expression, scope);
                case UnaryExpression u: return InferType(u.Expression, scope);
                case ScalarSubquery sq:
                    var cols = QueryColumns(sq.QueryExpression, scope);
                    return cols.Count > 0 ? cols.Values.First() : null;
                case CoalesceExpression co:
                    return Highest(co.Expressions.Select(x => InferType(x, scope)));
                case NullIfExpression ni: return InferType(ni.FirstExpression, scope);
                case IIfCall ii: return Highest(new[] { InferType(ii.ThenExpression, scope), InferType(ii.ElseExpression, scope) });
                case SearchedCaseExpression sc:
                    return Highest(sc.WhenClauses.Select(w => InferType(w.ThenExpression, scope)).Append(InferType(sc.ElseExpression, scope)));
                case SimpleCaseExpression sc2:
                    return Highest(sc2.WhenClauses.Select(w => InferType(w.ThenExpression, scope)).Append(InferType(sc2.ElseExpression, scope)));
                case BinaryExpression b:
                    SqlType l = InferType(b.FirstExpression, scope), r = InferType(b.SecondExpression, scope);
                    if (b.BinaryExpressionType == BinaryExpressionType.Add && l != null && r != null && l.Kind == SqlKind.NVarChar && r.Kind == SqlKind.NVarChar)
                        return new SqlType(SqlKind.NVarChar, -1);
                    if (IsDate(l) || IsDate(r))
                        return new SqlType(SqlKind.DateTime);
                    if (l != null && l.Kind == SqlKind.NVarChar) l = r;
                    if (r != null && r.Kind == SqlKind.NVarChar) r = l;
                    if (l == null || r == null)
                        return l ?? r;
                    if (l.Kind == SqlKind.Float || r.Kind == SqlKind.Float)
                        return new SqlType(SqlKind.Float);
                    if (l.Kind == SqlKind.Decimal || r.Kind == SqlKind.Decimal)
                        return new SqlType(SqlKind.Decimal, 0, 38, Math.Max(l.Kind == SqlKind.Decimal ? l.Scale : (byte)0, r.Kind == SqlKind.Decimal ? r.Scale : (byte)0));
                    return l.Kind == SqlKind.BigInt || r.Kind == SqlKind.BigInt ? new SqlType(SqlKind.BigInt) : new SqlType(SqlKind.Int);
                case FunctionCall f:
                    string name = f.FunctionName.Value.ToLowerInvariant();
                    SqlType first = f.Parameters.Count > 0 ? InferType(f.Parameters[0], scope) : null;
                    switch (name)
                    {
                        case "getdate": case "getutcdate": case "sysdatetime": case "dateadd": return new SqlType(SqlKind.DateTime);
                        case "count": case "len": case "charindex": case "datediff": case "datepart": case "year": case "month": case "day":
                        case "datalength": case "isnumeric": case "isdate": case "error_number": case "error_line": case "error_severity":
                        case "error_state": case "row_number": case "rank": case "dense_rank": case "object_id": case "unicode": case "ascii":
                            return new SqlType(SqlKind.Int);
                        case "count_big": return new SqlType(SqlKind.BigInt);
                        case "scope_identity": case "ident_current": return new SqlType(SqlKind.Decimal, 0, 38, 0);
                        case "sum": return first != null && first.Kind == SqlKind.Decimal ? new SqlType(SqlKind.Decimal, 0, 38, first.Scale) : first;
                        case "avg": case "min": case "max": case "abs": case "round": case "floor": case "ceiling":
                            return first;
                        case "isnull":
                            return first ?? (f.Parameters.Count > 1 ? InferType(f.Parameters[1], scope) : null);
                        case "rand": return new SqlType(SqlKind.Float);
                        default:
                            var fn = engine.FindFunction(name);
                            if (fn != null)
                                return fn.ReturnType;
                            return new SqlType(SqlKind.NVarChar, 4000);
                    }
                default:
                    return null;
            }
        }

        static readonly SqlKind[] precedence = { SqlKind.VarBinary, SqlKind.NVarChar, SqlKind.Bit, SqlKind.Int, SqlKind.BigInt, SqlKind.Decimal, SqlKind.Float, SqlKind.DateTime };

        /// <summary>The type of CASE, COALESCE and IIF: that of highest precedence among the results; decimals keep the largest scale, strings the longest length.</summary>
        static SqlType Highest(IEnumerable<SqlType> types)
        {
            SqlType best = null;
            foreach (var t in types.Where(x => x != null))
            {
                if (best == null || Array.IndexOf(precedence, t.Kind) > Array.IndexOf(precedence, best.Kind))
                    best = t;
                else if (t.Kind == best.Kind && t.Kind == SqlKind.Decimal && t.Scale > best.Scale)
                    best = new SqlType(SqlKind.Decimal, 0, 38, t.Scale);
                else if (t.Kind == best.Kind && t.Kind == SqlKind.NVarChar && best.Length != -1 && (t.Length == -1 || t.Length > best.Length))
                    best = t;
            }
            return best;
        }

        static string Decl(SqlType t)
        {
            if (t == null)
                return "";
            switch (t.Kind)
            {
                case SqlKind.Decimal: return "decimal(" + t.Precision + "," + t.Scale + ")";
                case SqlKind.NVarChar: return "nvarchar";
                case SqlKind.VarBinary: return "varbinary";
                default: return t.Kind.ToString().ToLowerInvariant();
            }
        }

        // ---------------------------------------------------------------- emitting

        string Emit(TSqlFragment node)
        {
            return node == null ? "" : EmitRange(node.FirstTokenIndex, node.LastTokenIndex);
        }

        string EmitRange(int first, int last)
        {
            var sb = new StringBuilder();
            int i = first;
            while (i <= last)
            {
                Entry best = null;
                List<Entry> list;
                if (rewrites.TryGetValue(i, out list))
                {
                    foreach (var e in list)
                        if (!active.Contains(e.Node) && e.Node.LastTokenIndex <= last && (best == null || e.Node.LastTokenIndex > best.Node.LastTokenIndex))
                            best = e;
                }
                if (best != null)
                {
                    active.Add(best.Node);
                    string text = Rewrite(best.Node, best.Scope);
                    active.Remove(best.Node);
                    sb.Append(' ').Append(text).Append(' ');
                    i = best.Node.LastTokenIndex + 1;
                    continue;
                }
                sb.Append(Token(i));
                i++;
            }
            return sb.ToString();
        }

        string Token(int i)
        {
            var t = tokens[i];
            switch (t.TokenType)
            {
                case TSqlTokenType.SingleLineComment:
                case TSqlTokenType.MultilineComment:
                case TSqlTokenType.Semicolon:
                    return " ";
                case TSqlTokenType.AsciiStringLiteral:
                case TSqlTokenType.UnicodeStringLiteral:
                    return Quote(LiteralValue(t.Text));
                case TSqlTokenType.Variable:
                    return Param(t.Text);
                case TSqlTokenType.QuotedIdentifier:
                    return t.Text.StartsWith("\"", StringComparison.Ordinal) ? Bracket(t.Text.Substring(1, t.Text.Length - 2).Replace("\"\"", "\"")) : t.Text;
                case TSqlTokenType.Identifier:
                    return t.Text.StartsWith("#", StringComparison.Ordinal) ? Bracket(t.Text) : t.Text;
                case TSqlTokenType.HexLiteral:
                    return "X'" + t.Text.Substring(2) + (t.Text.Length % 2 == 1 ? "0" : "") + "'";
                default:
                    return t.Text;
            }
        }

        static string LiteralValue(string text)
        {
            if (text.StartsWith("N", StringComparison.OrdinalIgnoreCase))
                text = text.Substring(1);
            char q = text[0];
            return text.Substring(1, text.Length - 2).Replace(new string(q, 2), new string(q, 1));
        }

        string Param(string text)
        {
            string p;
            if (text.StartsWith("@@", StringComparison.Ordinal))
                p = "@g_" + text.Substring(2).ToLowerInvariant();
            else
                p = "@v_" + text.Substring(1).ToLowerInvariant();
            result.Params.Add(p);
            return p;
        }

        string Global(string name)
        {
            string p = "@g_" + name;
            result.Params.Add(p);
            return p;
        }

        string Args(IList<ScalarExpression> args, int from = 0)
        {
            return string.Join(",", args.Skip(from).Select(a => Emit(a)));
        }

        string PartName(ScalarExpression e)
        {
            return Quote(string.Concat(Enumerable.Range(e.FirstTokenIndex, e.LastTokenIndex - e.FirstTokenIndex + 1).Select(i => tokens[i].Text)).Trim().Trim('\'', '[', ']'));
        }

        string Rewrite(TSqlFragment node, Scope scope)
        {
            switch (node)
            {
                case FunctionCall f: return RewriteFunction(f, scope);
                case LeftFunctionCall lf: return "tsql_left(" + Args(lf.Parameters) + ")";
                case RightFunctionCall rf: return "tsql_right(" + Args(rf.Parameters) + ")";
                case ConvertCall cv: return ConvertText(cv.DataType, cv.Parameter, cv.Style, false, scope);
                case CastCall cc: return ConvertText(cc.DataType, cc.Parameter, null, false, scope);
                case TryConvertCall tv: return ConvertText(tv.DataType, tv.Parameter, tv.Style, true, scope);
                case TryCastCall tc: return ConvertText(tc.DataType, tc.Parameter, null, true, scope);
                case ParameterlessCall p:
                    // SQL Server's CURRENT_USER, SESSION_USER, USER and SYSTEM_USER report the
                    // caller's login or user. Every parameterless call except CURRENT_TIMESTAMP
                    // becomes the fixed text 'dbo' here, whatever the connection.
                    return p.ParameterlessCallType == ParameterlessCallType.CurrentTimestamp ? "tsql_getdate()" : "'dbo'";
                case NamedTableReference n:
                    return Bracket(n.SchemaObject.BaseIdentifier.Value) + (n.Alias != null ? " AS " + Bracket(n.Alias.Value) : "");
                case ColumnReferenceExpression c:
                    var ids = c.MultiPartIdentifier.Identifiers;
                    return Bracket(ids[ids.Count - 2].Value) + "." + (c.ColumnType == ColumnType.Wildcard ? "*" : Bracket(ids[ids.Count - 1].Value));
                case BinaryExpression b:
                    return "tsql_add(" + Emit(b.FirstExpression) + "," + Emit(b.SecondExpression) + ")";
                case BooleanComparisonExpression cmp:
                    return RewriteComparison(cmp, scope);
                case BooleanTernaryExpression bt:
                    return Emit(bt.FirstExpression) + (bt.TernaryExpressionType == BooleanTernaryExpressionType.NotBetween ? " NOT BETWEEN " : " BETWEEN ")
                        + "tsql_todt(" + Emit(bt.SecondExpression) + ") AND tsql_todt(" + Emit(bt.ThirdExpression) + ")";
                case SelectScalarExpression s: return RewriteSelectElement(s, scope);
                case SelectSetVariable sv:
                    result.Assignments.Add(sv);
                    return Emit(sv.Expression) + " AS [__set" + result.Assignments.Count + "]";
                case QuerySpecification q:
                    var top = q.TopRowFilter;
                    if (top.Percent)
                        throw new SqlErrorException("TOP PERCENT is not supported by this stand-in.", 50000);
                    return EmitRange(q.FirstTokenIndex, top.FirstTokenIndex - 1) + EmitRange(top.LastTokenIndex + 1, q.LastTokenIndex) + " LIMIT " + Emit(top.Expression);
                case QueryParenthesisExpression qp:
                    return "SELECT * FROM (" + Emit(qp.QueryExpression) + ")";
                case InsertSpecification ins: return RewriteInsert(ins);
                case UpdateSpecification up: return RewriteUpdate(up);
                case DeleteSpecification del: return RewriteDelete(del);
                default:
                    throw new InvalidOperationException("no rewrite for " + node.GetType().Name);
            }
        }

        string ConvertText(DataTypeReference type, ScalarExpression value, ScalarExpression style, bool tryOnly, Scope scope)
        {
            string decl;
            Values.FromReference(type, out decl);
            return "tsql_convert(" + Quote(decl) + "," + Emit(value) + "," + (style != null ? Emit(style) : "NULL") + "," + Quote(Decl(InferType(value, scope))) + "," + (tryOnly ? "1" : "0") + ")";
        }

        string RewriteFunction(FunctionCall f, Scope scope)
        {
            string name = f.FunctionName.Value.ToLowerInvariant();
            var a = f.Parameters;
            if (f.CallTarget != null)
                return Bracket(f.FunctionName.Value) + "(" + Args(a) + ")";
            if (f.OverClause != null || f.UniqueRowFilter != UniqueRowFilter.NotSpecified)
                return EmitRange(f.FirstTokenIndex, f.LastTokenIndex);
            switch (name)
            {
                case "getdate": case "getutcdate": case "sysdatetime": case "current_timestamp": return "tsql_getdate()";
                case "newid": return "tsql_newid()";
                case "isnull":
                    SqlType checkType = InferType(a[0], scope), replacementType = a.Count > 1 ? InferType(a[1], scope) : null;
                    if (checkType != null && checkType.Kind == SqlKind.NVarChar && replacementType != null && replacementType.Kind != SqlKind.NVarChar)
                        return "ifnull(" + Emit(a[0]) + ",tsql_convert('nvarchar'," + Emit(a[1]) + ",NULL," + Quote(Decl(replacementType)) + ",0))";
                    return "ifnull(" + Args(a) + ")";
                case "len": case "datalength": case "substring": case "charindex": case "replace": case "replicate": case "space":
                case "reverse": case "stuff": case "round": case "isnumeric": case "isdate": case "floor": case "ceiling": case "object_id":
                    return "tsql_" + name + "(" + Args(a) + ")";
                case "dateadd": case "datediff": case "datepart": case "datename":
                    return "tsql_" + name + "(" + PartName(a[0]) + (a.Count > 1 ? "," + Args(a, 1) : "") + ")";
                case "year": case "month": case "day":
                    return "tsql_datepart('" + name + "'," + Args(a) + ")";
                case "scope_identity": return Global("scope_identity");
                case "error_message": case "error_number": case "error_severity": case "error_state": case "error_line": case "error_procedure":
                    return Global(name);
                case "ascii": return "unicode(" + Args(a) + ")";
                case "count_big": return "count(" + Args(a) + ")";
                // In SQL Server these functions return the current login or user, and
                // USER_NAME(id) looks up the given id. Here every one of them gives the fixed text
                // 'sa', and any argument is dropped.
                case "user_name": case "suser_sname": case "suser_name": case "system_user": return "'sa'";
                case "host_name": return Quote(Environment.MachineName);
                case "db_name": return "'Member'";
                // APP_NAME() in SQL Server returns the application name the client session set. It
                // is always the empty string here.
                case "app_name": return "''";
                case "str": return "tsql_convert('varchar(10)'," + Args(a) + ",NULL,'float',0)";
                // RAND(seed) in SQL Server seeds the generator, so the same seed repeats the same
                // value. The arguments are not emitted here, so a seed has no effect and each call
                // draws from SQLite's random().
                case "rand": return "((random() % 1000000 + 1000000) / 2000000.0)";
                default:
                    var fn = engine.FindFunction(name);
                    if (fn != null)
                        return Bracket(f.FunctionName.Value) + "(" + Args(a) + ")";
                    return EmitRange(f.FirstTokenIndex, f.LastTokenIndex);
            }
        }

        string RewriteComparison(BooleanComparisonExpression cmp, Scope scope)
        {
            string a = Emit(cmp.FirstExpression), b = Emit(cmp.SecondExpression);
            string op = EmitRange(cmp.FirstExpression.LastTokenIndex + 1, cmp.SecondExpression.FirstTokenIndex - 1);
            switch (ComparisonRewrite(cmp.FirstExpression, cmp.SecondExpression, scope))
            {
                case 1: b = "tsql_todt(" + b + ")"; break;
                case 2: a = "tsql_todt(" + a + ")"; break;
                case 3: b = "(" + b + ") COLLATE CI"; break;
                case 4: b = "tsql_coerce('float'," + b + ")"; break;
                case 5: a = "tsql_coerce('float'," + a + ")"; break;
            }
            return a + " " + op + " " + b;
        }

        string RewriteSelectElement(SelectScalarExpression s, Scope scope)
        {
            string alias;
            if (s.ColumnName != null)
                alias = s.ColumnName.Identifier != null ? s.ColumnName.Identifier.Value : s.ColumnName.Value;
            else if (s.Expression is ColumnReferenceExpression c && c.ColumnType != ColumnType.Wildcard)
                return Emit(s.Expression);
            else
                alias = "__noname" + (++unnamed);
            if (scope == null || scope.Parent == null)
            {
                var type = InferType(s.Expression, scope);
                if (type != null && !result.Types.ContainsKey(alias))
                    result.Types[alias] = type;
            }
            return Emit(s.Expression) + " AS " + Bracket(alias);
        }

        static string LastName(ColumnReferenceExpression c)
        {
            return Bracket(c.MultiPartIdentifier.Identifiers.Last().Value);
        }

        string RewriteInsert(InsertSpecification ins)
        {
            var target = ins.Target as NamedTableReference;
            if (target == null)
                throw new SqlErrorException("INSERT into this target is not supported by this stand-in.", 50000);
            result.InsertTable = target.SchemaObject.BaseIdentifier.Value;
            var sb = new StringBuilder("INSERT INTO ").Append(Bracket(result.InsertTable));
            if (ins.Columns.Count > 0)
                sb.Append(" (").Append(string.Join(",", ins.Columns.Select(LastName))).Append(")");
            if (ins.InsertSource is ValuesInsertSource v && v.IsDefaultValues)
                return sb.Append(" DEFAULT VALUES").ToString();
            if (ins.InsertSource is ExecuteInsertSource)
                throw new SqlErrorException("INSERT ... EXEC is not supported by this stand-in.", 50000);
            return sb.Append(' ').Append(Emit(ins.InsertSource)).ToString();
        }

        string SetClauses(UpdateSpecification up, Func<string, string> wrap)
        {
            var parts = new List<string>();
            foreach (var clause in up.SetClauses)
            {
                var a = clause as AssignmentSetClause;
                if (a == null || a.Column == null)
                    throw new SqlErrorException("This SET clause is not supported by this stand-in.", 50000);
                string col = LastName(a.Column), value = Emit(a.NewValue);
                switch (a.AssignmentKind)
                {
                    case AssignmentKind.AddEquals: value = "tsql_add(" + col + "," + value + ")"; break;
                    case AssignmentKind.SubtractEquals: value = col + "-(" + value + ")"; break;
                    case AssignmentKind.MultiplyEquals: value = col + "*(" + value + ")"; break;
                    case AssignmentKind.DivideEquals: value = col + "/(" + value + ")"; break;
                }
                parts.Add(col + "=" + wrap(value));
            }
            return string.Join(", ", parts);
        }

        /// <summary>Finds the FROM item that an UPDATE/DELETE target names: its alias and real table.</summary>
        static bool FindTarget(FromClause from, string name, out string alias, out string table)
        {
            alias = table = null;
            var stack = new Stack<TableReference>(from.TableReferences);
            while (stack.Count > 0)
            {
                var r = stack.Pop();
                if (r is JoinTableReference j) { stack.Push(j.FirstTableReference); stack.Push(j.SecondTableReference); }
                else if (r is JoinParenthesisTableReference p) stack.Push(p.Join);
                else if (r is NamedTableReference n)
                {
                    string real = n.SchemaObject.BaseIdentifier.Value, al = n.Alias != null ? n.Alias.Value : real;
                    if (al.Equals(name, StringComparison.OrdinalIgnoreCase) || n.Alias == null && real.Equals(name, StringComparison.OrdinalIgnoreCase))
                    {
                        alias = al;
                        table = real;
                        return true;
                    }
                }
            }
            return false;
        }

        string RewriteUpdate(UpdateSpecification up)
        {
            var target = up.Target as NamedTableReference;
            if (target == null || up.TopRowFilter != null || up.OutputClause != null)
                throw new SqlErrorException("This UPDATE form is not supported by this stand-in.", 50000);
            string name = target.SchemaObject.BaseIdentifier.Value, alias, table;
            string where = up.WhereClause != null ? Emit(up.WhereClause) : "";
            if (up.FromClause == null || !FindTarget(up.FromClause, name, out alias, out table))
                return "UPDATE " + Emit(target) + " SET " + SetClauses(up, v => v) + " " + (up.FromClause != null ? Emit(up.FromClause) : "") + " " + where;
            string from = Emit(up.FromClause);
            string match = (where.Length > 0 ? where + " AND " : " WHERE ") + Bracket(alias) + ".rowid=[__u].rowid";
            return "UPDATE " + Bracket(table) + " AS [__u] SET " + SetClauses(up, v => "(SELECT " + v + " " + from + " " + match + " LIMIT 1)")
                + " WHERE [__u].rowid IN (SELECT " + Bracket(alias) + ".rowid " + from + " " + where + ")";
        }

        string RewriteDelete(DeleteSpecification del)
        {
            var target = del.Target as NamedTableReference;
            if (target == null || del.TopRowFilter != null || del.OutputClause != null)
                throw new SqlErrorException("This DELETE form is not supported by this stand-in.", 50000);
            string name = target.SchemaObject.BaseIdentifier.Value, alias, table;
            string where = del.WhereClause != null ? Emit(del.WhereClause) : "";
            if (del.FromClause == null)
                return "DELETE FROM " + Emit(target) + " " + where;
            if (!FindTarget(del.FromClause, name, out alias, out table))
            {
                alias = table = name;
                return "DELETE FROM " + Bracket(table) + " WHERE rowid IN (SELECT " + Bracket(table) + ".rowid FROM " + Bracket(table) + ", " + Emit(del.FromClause).Trim().Substring(4) + " " + where + ")";
            }
            return "DELETE FROM " + Bracket(table) + " WHERE rowid IN (SELECT " + Bracket(alias) + ".rowid " + Emit(del.FromClause) + " " + where + ")";
        }
    }
}
