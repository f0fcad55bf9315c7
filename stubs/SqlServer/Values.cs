// Stand-in for SQL Server (not the real product): how T-SQL values and types map onto SQLite values.
// Inside the engine a value is null, long, double, string or byte[] (what SQLite stores);
// datetime values are text "yyyy-MM-dd HH:mm:ss.fff", so that they compare and sort as dates.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn
{
    static class Values
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        static readonly Regex CanonicalDate = new Regex(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}$", RegexOptions.Compiled);
        static readonly DateTime BaseDate = new DateTime(1900, 1, 1);
        static readonly string[] DateFormats =
        {
            DateFormat, "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyyMMdd", "yyyy-MM-ddTHH:mm:ss",
            "yyyy-MM-ddTHH:mm:ss.fff", "yyyy-M-d H:mm:ss", "yyyy-M-d H:mm", "yyyy-M-d", "yyyy/M/d H:mm:ss", "yyyy/M/d H:mm",
            "yyyy/M/d", "yyyy.M.d", "yyyy/M/d H:mm:ss.fff", "yyyy-M-d H:mm:ss.fff", "yyyyMMdd HH:mm:ss",
        };

        public static bool IsCanonicalDate(string s)
        {
            return s.Length == 23 && CanonicalDate.IsMatch(s);
        }

        public static string FormatDate(DateTime d)
        {
            return d.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        public static bool TryParseDate(object v, out DateTime d)
        {
            d = default(DateTime);
            if (v is long || v is double)
            {
                d = BaseDate.AddDays(Convert.ToDouble(v));
                return true;
            }
            string s = v as string;
            if (s == null)
                return false;
            s = s.Trim();
            if (s.Length == 0)
            {
                d = BaseDate;
                return true;
            }
            return DateTime.TryParseExact(s, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out d)
                || DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out d)
                || DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out d);
        }

        public static bool TryParseNumber(string s, out double d, out bool integral)
        {
            s = s.Trim();
            integral = false;
            if (s.Length == 0)
            {
                d = 0;
                integral = true;
                return true;
            }
            if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return false;
            integral = s.IndexOfAny(new[] { '.', 'e', 'E' }) < 0;
            return true;
        }

        /// <summary>CLR value from the client (parameters) to the engine's representation.</summary>
        public static object FromClr(object v)
        {
            switch (v)
            {
                case null: return null;
                case DBNull _: return null;
                case bool b: return b ? 1L : 0L;
                case byte or short or int or long: return Convert.ToInt64(v);
                case decimal m: return m == decimal.Truncate(m) && Math.Abs(m) < long.MaxValue ? (object)(long)m : (double)m;
                case float or double: return Convert.ToDouble(v);
                case DateTime d: return FormatDate(d);
                case Guid g: return g.ToString().ToUpperInvariant();
                case string or byte[]: return v;
                default: return v.ToString();
            }
        }

        static SqlErrorException ConversionError(object v, SqlType t)
        {
            if (t.Kind == SqlKind.DateTime)
                return new SqlErrorException("Conversion failed when converting date and/or time from character string.", 241);
            return new SqlErrorException("Conversion failed when converting the varchar value '" + v + "' to data type " + t.Kind.ToString().ToLowerInvariant() + ".", 245);
        }

        /// <summary>Converts an engine value to a declared type (assignment, parameter, CAST). sourceType tells how a value is written as text.</summary>
        public static object ConvertTo(object v, SqlType t, SqlType sourceType = null, int style = -1, bool tryOnly = false)
        {
            if (v == null)
                return null;
            try
            {
                switch (t.Kind)
                {
                    case SqlKind.Int:
                    case SqlKind.BigInt:
                        // Any long is accepted for int here with no range check. SQL Server raises
                        // an arithmetic overflow error for values outside int, and FromName maps
                        // smallint and tinyint onto this same Int kind, so their narrower ranges
                        // go unchecked too.
                        if (v is long)
                            return v;
                        if (v is double d)
                            return (long)Math.Truncate(d);
                        if (v is string s)
                        {
                            double n; bool integral;
                            // Text with a fraction or exponent, such as '1.5', is truncated to a
                            // whole number here unless the source type is nvarchar. SQL Server
                            // raises conversion error 245 for such a string whatever its source
                            // type.
                            if (TryParseNumber(s, out n, out integral) && (integral || sourceType == null || sourceType.Kind != SqlKind.NVarChar))
                                return (long)Math.Truncate(n);
                        }
                        throw ConversionError(v, t);
                    case SqlKind.Bit:
                        if (v is long l)
                            return l != 0 ? 1L : 0L;
                        if (v is double d2)
                            return d2 != 0 ? 1L : 0L;
                        if (v is string s2)
                        {
                            s2 = s2.Trim();
                            if (s2.Equals("true", StringComparison.OrdinalIgnoreCase)) return 1L;
                            if (s2.Equals("false", StringComparison.OrdinalIgnoreCase)) return 0L;
                            double n2; bool i2;
                            if (TryParseNumber(s2, out n2, out i2)) return n2 != 0 ? 1L : 0L;
                        }
                        throw ConversionError(v, t);
                    case SqlKind.Decimal:
                    case SqlKind.Float:
                        double num;
                        if (v is long l3)
                            return l3;
                        if (v is double d3)
                            num = d3;
                        else if (v is string s3 && TryParseNumber(s3, out num, out _))
                        {
                        }
                        else
                            throw new SqlErrorException("Error converting data type varchar to numeric.", 8114);
                        if (t.Kind == SqlKind.Decimal)
                            num = Math.Round(num, t.Scale, MidpointRounding.AwayFromZero);
                        if (num == Math.Floor(num) && Math.Abs(num) < 9e15)
                            return (long)num;
                        return num;
                    case SqlKind.DateTime:
                        DateTime dt;
                        if (TryParseDate(v, out dt))
                            return FormatDate(dt);
                        throw ConversionError(v, t);
                    case SqlKind.NVarChar:
                        string text = ToText(v, sourceType, style);
                        // Over-long text is always cut silently here. SQL Server does so for CAST
                        // and for variables, but with its default ANSI_WARNINGS it raises a
                        // truncation error when the value is stored into a table column.
                        if (t.Length > 0 && text.Length > t.Length)
                            text = text.Substring(0, t.Length);
                        return text;
                    default:
                        if (v is string s5)
                            return System.Text.Encoding.Unicode.GetBytes(s5);
                        return v;
                }
            }
            catch (SqlErrorException)
            {
                if (tryOnly)
                    return null;
                throw;
            }
        }

        /// <summary>A value as T-SQL writes it as text (CAST/CONVERT to varchar).</summary>
        public static string ToText(object v, SqlType sourceType, int style)
        {
            if (v is string s)
            {
                if (sourceType != null && sourceType.Kind == SqlKind.DateTime || style >= 0 && IsCanonicalDate(s))
                {
                    DateTime d;
                    if (TryParseDate(s, out d))
                        return FormatDateStyle(d, style < 0 ? 0 : style);
                }
                return s;
            }
            if (v is long l)
            {
                if (sourceType != null && sourceType.Kind == SqlKind.Decimal && sourceType.Scale > 0)
                    return l.ToString("F" + sourceType.Scale, CultureInfo.InvariantCulture);
                return l.ToString(CultureInfo.InvariantCulture);
            }
            if (v is double d2)
            {
                if (sourceType != null && sourceType.Kind == SqlKind.Decimal)
                    return d2.ToString("F" + sourceType.Scale, CultureInfo.InvariantCulture);
                // Here a float becomes plain decimal text with up to 12 fraction digits. SQL
                // Server's default style writes at most six significant digits and switches to
                // scientific notation for large values.
                return d2.ToString("0.############", CultureInfo.InvariantCulture);
            }
            if (v is byte[] b)
                return "0x" + BitConverter.ToString(b).Replace("-", "");
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public static string FormatDateStyle(DateTime d, int style)
        {
            var inv = CultureInfo.InvariantCulture;
            switch (style)
            {
                case 1: return d.ToString("MM/dd/yy", inv);
                case 101: return d.ToString("MM/dd/yyyy", inv);
                case 2: return d.ToString("yy.MM.dd", inv);
                case 102: return d.ToString("yyyy.MM.dd", inv);
                case 3: return d.ToString("dd/MM/yy", inv);
                case 103: return d.ToString("dd/MM/yyyy", inv);
                case 104: return d.ToString("dd.MM.yyyy", inv);
                case 105: return d.ToString("dd-MM-yyyy", inv);
                case 8: case 108: return d.ToString("HH:mm:ss", inv);
                case 10: return d.ToString("MM-dd-yy", inv);
                case 110: return d.ToString("MM-dd-yyyy", inv);
                case 11: return d.ToString("yy/MM/dd", inv);
                case 111: return d.ToString("yyyy/MM/dd", inv);
                case 12: return d.ToString("yyMMdd", inv);
                case 112: return d.ToString("yyyyMMdd", inv);
                case 20: case 120: return d.ToString("yyyy-MM-dd HH:mm:ss", inv);
                case 21: case 121: case 25: return d.ToString("yyyy-MM-dd HH:mm:ss.fff", inv);
                case 23: return d.ToString("yyyy-MM-dd", inv);
                case 126: return d.ToString("yyyy-MM-ddTHH:mm:ss.fff", inv);
                // Every style number not listed, valid or not, falls back to the style 0 form
                // here. SQL Server raises an error for a style number it does not define.
                default:
                    string hour = (d.Hour % 12 == 0 ? 12 : d.Hour % 12).ToString(inv);
                    return d.ToString("MMM", inv) + " " + d.Day.ToString(inv).PadLeft(2) + " " + d.Year.ToString(inv) + " "
                        + hour.PadLeft(2) + ":" + d.ToString("mm", inv) + (d.Hour < 12 ? "AM" : "PM");
            }
        }

        /// <summary>Engine value to the CLR value the client receives for a column of type t.</summary>
        public static object ToClr(object v, SqlType t)
        {
            if (v == null || v is DBNull)
                return null;
            switch (t.Kind)
            {
                case SqlKind.Int: return (int)(long)ConvertTo(v, t);
                case SqlKind.BigInt: return (long)ConvertTo(v, t);
                case SqlKind.Bit: return (long)ConvertTo(v, t) != 0;
                case SqlKind.Decimal:
                    object n = ConvertTo(v, t);
                    return n is long l ? (decimal)l : Math.Round((decimal)(double)n, t.Scale, MidpointRounding.AwayFromZero);
                case SqlKind.Float: return Convert.ToDouble(ConvertTo(v, t), CultureInfo.InvariantCulture);
                case SqlKind.DateTime:
                    DateTime d;
                    if (TryParseDate(v, out d)) return d;
                    throw ConversionError(v, t);
                case SqlKind.NVarChar: return ToText(v, null, -1);
                default: return v is byte[] ? v : ConvertTo(v, t);
            }
        }

        /// <summary>Whether a value fits a column type when sent to the client.</summary>
        public static bool Fits(object v, SqlType t)
        {
            try
            {
                ToClr(v, t);
                return true;
            }
            catch (SqlErrorException)
            {
                return false;
            }
        }

        /// <summary>A type from its T-SQL name and arguments, e.g. ("decimal", 18, 2).</summary>
        public static SqlType FromName(string name, int a = -2, int b = 0)
        {
            switch (name.ToLowerInvariant())
            {
                case "int": case "integer": case "smallint": case "tinyint": return new SqlType(SqlKind.Int);
                case "bigint": return new SqlType(SqlKind.BigInt);
                case "bit": return new SqlType(SqlKind.Bit);
                case "decimal": case "numeric": return new SqlType(SqlKind.Decimal, 0, (byte)(a > 0 ? a : 18), (byte)(a > 0 ? b : 0));
                case "money": return new SqlType(SqlKind.Decimal, 0, 19, 4);
                case "smallmoney": return new SqlType(SqlKind.Decimal, 0, 10, 4);
                // Here real becomes a double-precision float. In SQL Server, real is single
                // precision.
                case "float": case "real": case "double": return new SqlType(SqlKind.Float);
                // All of these share one kind and the millisecond text form here. In SQL Server,
                // date keeps no time, time keeps no date, datetime2 and time hold up to
                // 100-nanosecond precision, datetimeoffset carries an offset, and datetime rounds
                // to 1/300 of a second.
                case "datetime": case "smalldatetime": case "date": case "datetime2": case "time": case "datetimeoffset": return new SqlType(SqlKind.DateTime);
                case "image": case "varbinary": case "binary": case "timestamp": case "rowversion": case "blob": return new SqlType(SqlKind.VarBinary, a == -2 ? -1 : a);
                // Fixed-length char and nchar become variable-length text here with no space
                // padding, unlike SQL Server. Without a length, only char gets 1 here while
                // varchar, nchar and nvarchar get 30. SQL Server uses 1 for all four in
                // declarations and 30 only in CAST and CONVERT.
                case "char": case "nchar": case "varchar": case "nvarchar": return new SqlType(SqlKind.NVarChar, a == -2 ? (name.EndsWith("char", StringComparison.OrdinalIgnoreCase) && !name.StartsWith("n", StringComparison.OrdinalIgnoreCase) && name.Length == 4 ? 1 : 30) : a);
                default: return new SqlType(SqlKind.NVarChar, -1);
            }
        }

        /// <summary>A type from SQLite's declared column type (the T-SQL type text written at CREATE TABLE).</summary>
        public static SqlType FromDeclType(string decl)
        {
            if (string.IsNullOrEmpty(decl))
                return null;
            var m = Regex.Match(decl.Trim(), @"^(\w+)\s*(?:\(\s*(-?\w+)\s*(?:,\s*(\d+)\s*)?\))?");
            if (!m.Success)
                return null;
            int a = -2, b = 0;
            if (m.Groups[2].Success)
                a = m.Groups[2].Value.Equals("max", StringComparison.OrdinalIgnoreCase) ? -1 : int.Parse(m.Groups[2].Value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
            if (m.Groups[3].Success)
                b = int.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture);
            return FromName(m.Groups[1].Value, a, b);
        }

        /// <summary>A type from a ScriptDom data type reference, and its T-SQL text for SQLite's declared type.</summary>
        public static SqlType FromReference(DataTypeReference r, out string decl)
        {
            string name = r.Name.BaseIdentifier.Value;
            int a = -2, b = 0;
            var p = r as ParameterizedDataTypeReference;
            if (p != null && p.Parameters.Count > 0)
            {
                a = p.Parameters[0] is MaxLiteral ? -1 : int.Parse(p.Parameters[0].Value, CultureInfo.InvariantCulture);
                if (p.Parameters.Count > 1)
                    b = int.Parse(p.Parameters[1].Value, CultureInfo.InvariantCulture);
            }
            decl = name.ToUpperInvariant() + (a == -2 ? "" : "(" + a.ToString(CultureInfo.InvariantCulture) + (p != null && p.Parameters.Count > 1 ? "," + b.ToString(CultureInfo.InvariantCulture) : "") + ")");
            return FromName(name, a, b);
        }

        public static SqlType FromReference(DataTypeReference r)
        {
            string decl;
            return FromReference(r, out decl);
        }

        /// <summary>The type a column gets from its values when nothing declares one.</summary>
        public static SqlType FromValues(System.Collections.Generic.IEnumerable<object> values)
        {
            bool anyLong = false, anyDouble = false, anyText = false, anyBlob = false, allDates = true, any = false;
            int scale = 0;
            long max = 0;
            foreach (object v in values)
            {
                if (v == null || v is DBNull)
                    continue;
                any = true;
                if (v is long l) { anyLong = true; max = Math.Max(max, Math.Abs(l)); allDates = false; }
                else if (v is double d)
                {
                    anyDouble = true;
                    allDates = false;
                    string s = Math.Round(d, 10).ToString("0.##########", CultureInfo.InvariantCulture);
                    int dot = s.IndexOf('.');
                    if (dot >= 0) scale = Math.Max(scale, s.Length - dot - 1);
                }
                else if (v is string s2) { anyText = true; if (!IsCanonicalDate(s2)) allDates = false; }
                else if (v is byte[]) { anyBlob = true; allDates = false; }
            }
            if (!any)
                return new SqlType(SqlKind.NVarChar, 4000);
            if (anyBlob && !anyText && !anyLong && !anyDouble)
                return new SqlType(SqlKind.VarBinary, -1);
            if (anyText)
                return allDates && !anyLong && !anyDouble ? new SqlType(SqlKind.DateTime) : new SqlType(SqlKind.NVarChar, -1);
            if (anyDouble)
                return new SqlType(SqlKind.Decimal, 0, 38, (byte)Math.Max(2, Math.Min(scale, 10)));
            return max > int.MaxValue ? new SqlType(SqlKind.BigInt) : new SqlType(SqlKind.Int);
        }
    }
}
