// Stand-in for SQL Server (not the real product): T-SQL's scalar functions and its case-insensitive
// collation, registered on the SQLite connection that holds the data.
using System;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    static class Functions
    {
        static readonly CompareInfo Chinese = CultureInfo.GetCultureInfo("zh-CN").CompareInfo;
        const CompareOptions CaseInsensitive = CompareOptions.IgnoreCase | CompareOptions.IgnoreWidth | CompareOptions.IgnoreKanaType;

        /// <summary>Text comparison under Chinese_PRC_CI_AS: case-insensitive, trailing spaces ignored.</summary>
        public static int CompareText(string a, string b)
        {
            return Chinese.Compare(a.TrimEnd(' '), b.TrimEnd(' '), CaseInsensitive);
        }

        static object N(object v)
        {
            return v is DBNull ? null : v;
        }

        static string S(object v)
        {
            v = N(v);
            return v == null ? null : Values.ToText(v, null, -1);
        }

        static long L(object v)
        {
            return (long)Values.ConvertTo(N(v), new SqlType(SqlKind.BigInt));
        }

        static DateTime? D(object v)
        {
            DateTime d;
            v = N(v);
            if (v == null)
                return null;
            if (Values.TryParseDate(v, out d))
                return d;
            throw new SqlErrorException("Conversion failed when converting date and/or time from character string.", 241);
        }

        public static void Register(SqliteConnection db, Engine engine)
        {
            db.CreateCollation("CI", CompareText);
            db.CreateFunction("tsql_getdate", () => Values.FormatDate(DateTime.Now), false);
            db.CreateFunction("tsql_newid", () => Guid.NewGuid().ToString().ToUpperInvariant(), false);
            db.CreateFunction("tsql_add", (object a, object b) => Add(N(a), N(b)));
            db.CreateFunction("tsql_convert", (object[] args) => Values.ConvertTo(N(args[1]), Values.FromDeclType(S(args[0])),
                args.Length > 3 ? Values.FromDeclType(S(args[3])) : null, args.Length > 2 && N(args[2]) != null ? (int)L(args[2]) : -1,
                args.Length > 4 && L(args[4]) == 1));
            db.CreateFunction("tsql_coerce", (object t, object v) => Values.ConvertTo(N(v), Values.FromDeclType(S(t))));
            db.CreateFunction("tsql_todt", (object v) => N(v) == null ? null : Values.ConvertTo(N(v), new SqlType(SqlKind.DateTime)));
            db.CreateFunction("tsql_len", (object v) => N(v) == null ? null : (object)(long)S(v).TrimEnd(' ').Length);
            // Text counts two bytes per character whatever its declared type, as nvarchar does,
            // while SQL Server counts varchar at one byte per character.
            db.CreateFunction("tsql_datalength", (object v) => N(v) == null ? null : (object)(long)(v is byte[] b ? b.Length : S(v).Length * 2));
            db.CreateFunction("tsql_left", (object v, object n) => N(v) == null || N(n) == null ? null : Left(S(v), L(n)));
            db.CreateFunction("tsql_right", (object v, object n) => N(v) == null || N(n) == null ? null : Right(S(v), L(n)));
            db.CreateFunction("tsql_substring", (object v, object s, object n) => N(v) == null || N(s) == null || N(n) == null ? null : Substring(S(v), L(s), L(n)));
            db.CreateFunction("tsql_charindex", (object[] a) => N(a[0]) == null || N(a[1]) == null ? null
                : (object)(long)(Chinese.IndexOf(S(a[1]), S(a[0]), (int)Math.Min(S(a[1]).Length, Math.Max(0, a.Length > 2 ? L(a[2]) - 1 : 0)), CaseInsensitive) + 1));
            db.CreateFunction("tsql_replace", (object v, object f, object r) => N(v) == null || N(f) == null || N(r) == null ? null
                : (S(f).Length == 0 ? S(v) : S(v).Replace(S(f), S(r), StringComparison.OrdinalIgnoreCase)));
            // A negative count gives an empty string here, where SQL Server's REPLICATE returns
            // NULL.
            db.CreateFunction("tsql_replicate", (object v, object n) => N(v) == null || N(n) == null ? null : string.Concat(System.Linq.Enumerable.Repeat(S(v), (int)Math.Max(0, L(n)))));
            // A negative length gives an empty string here, where SQL Server's SPACE returns NULL.
            db.CreateFunction("tsql_space", (object n) => N(n) == null ? null : new string(' ', (int)Math.Max(0, L(n))));
            db.CreateFunction("tsql_reverse", (object v) => N(v) == null ? null : new string(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Reverse(S(v)))));
            db.CreateFunction("tsql_stuff", (object v, object s, object n, object r) => N(v) == null ? null : Stuff(S(v), (int)L(s), (int)L(n), S(r) ?? ""));
            db.CreateFunction("tsql_round", (object[] a) => N(a[0]) == null ? null : Round(N(a[0]), a.Length > 1 ? (int)L(a[1]) : 0, a.Length > 2 && L(a[2]) != 0));
            // Text counts as numeric only when it parses as an invariant floating-point number, so
            // a lone sign or a currency symbol gives 0 here, while SQL Server's ISNUMERIC returns
            // 1 for such text.
            db.CreateFunction("tsql_isnumeric", (object v) => N(v) is long || N(v) is double ? 1L : (S(v) != null && S(v).Trim().Length > 0 && double.TryParse(S(v), NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? 1L : 0L));
            db.CreateFunction("tsql_isdate", (object v) => N(v) is string s && s.Trim().Length > 0 && Values.TryParseDate(s, out _) ? 1L : 0L);
            db.CreateFunction("tsql_dateadd", (object p, object n, object d) => N(n) == null || D(d) == null ? null : Values.FormatDate(DateAdd(S(p), L(n), D(d).Value)));
            db.CreateFunction("tsql_datediff", (object p, object a, object b) => D(a) == null || D(b) == null ? null : (object)DateDiff(S(p), D(a).Value, D(b).Value));
            db.CreateFunction("tsql_datepart", (object p, object d) => D(d) == null ? null : (object)DatePart(S(p), D(d).Value));
            db.CreateFunction("tsql_datename", (object p, object d) => D(d) == null ? null : DateName(S(p), D(d).Value));
            db.CreateFunction("tsql_object_id", (object name) => engine.ObjectId(S(name)), false);
            db.CreateFunction("tsql_floor", (object v) => N(v) is double d ? (object)Math.Floor(d) : N(v));
            db.CreateFunction("tsql_ceiling", (object v) => N(v) is double d ? (object)Math.Ceiling(d) : N(v));
        }

        static object Add(object a, object b)
        {
            if (a == null || b == null)
                return null;
            if (a is string sa && b is string sb)
                return sa + sb;
            if (a is byte[] || b is byte[])
                return S(a) + S(b);
            DateTime d;
            if (a is string da && (b is long || b is double) && Values.IsCanonicalDate(da) && Values.TryParseDate(da, out d))
                return Values.FormatDate(d.AddDays(Convert.ToDouble(b)));
            double x = Convert.ToDouble(a is string s1 ? Values.ConvertTo(s1, new SqlType(SqlKind.Float)) : a, CultureInfo.InvariantCulture);
            double y = Convert.ToDouble(b is string s2 ? Values.ConvertTo(s2, new SqlType(SqlKind.Float)) : b, CultureInfo.InvariantCulture);
            if (!(a is double) && !(b is double) && x == Math.Floor(x) && y == Math.Floor(y))
                return (long)(x + y);
            return x + y;
        }

        static string Left(string s, long n)
        {
            if (n < 0)
                throw new SqlErrorException("Invalid length parameter passed to the left function.", 536);
            return n >= s.Length ? s : s.Substring(0, (int)n);
        }

        static string Right(string s, long n)
        {
            if (n < 0)
                throw new SqlErrorException("Invalid length parameter passed to the right function.", 536);
            return n >= s.Length ? s : s.Substring(s.Length - (int)n);
        }

        static string Substring(string s, long start, long length)
        {
            if (length < 0)
                throw new SqlErrorException("Invalid length parameter passed to the substring function.", 537);
            long end = start + length;
            start = Math.Max(start, 1);
            end = Math.Min(end, s.Length + 1);
            return end <= start ? "" : s.Substring((int)start - 1, (int)(end - start));
        }

        static string Stuff(string s, int start, int length, string repl)
        {
            if (start < 1 || start > s.Length || length < 0)
                return null;
            return s.Substring(0, start - 1) + repl + s.Substring(Math.Min(s.Length, start - 1 + length));
        }

        static object Round(object v, int digits, bool truncate)
        {
            if (v is long l)
            {
                if (digits >= 0)
                    return l;
                double p = Math.Pow(10, -digits);
                return (long)((truncate ? Math.Truncate(l / p) : Math.Round(l / p, MidpointRounding.AwayFromZero)) * p);
            }
            double d = Convert.ToDouble(Values.ConvertTo(v, new SqlType(SqlKind.Float)), CultureInfo.InvariantCulture);
            if (digits >= 0)
                return truncate ? Math.Truncate(d * Math.Pow(10, digits)) / Math.Pow(10, digits) : Math.Round(d, Math.Min(digits, 15), MidpointRounding.AwayFromZero);
            double q = Math.Pow(10, -digits);
            return (truncate ? Math.Truncate(d / q) : Math.Round(d / q, MidpointRounding.AwayFromZero)) * q;
        }

        static string Part(string p)
        {
            switch (p.ToLowerInvariant())
            {
                // Only these names are known, so microsecond, nanosecond and iso_week raise error
                // 155 here, though SQL Server accepts them.
                case "year": case "yy": case "yyyy": return "year";
                case "quarter": case "qq": case "q": return "quarter";
                case "month": case "mm": case "m": return "month";
                case "dayofyear": case "dy": case "y": return "dayofyear";
                case "day": case "dd": case "d": return "day";
                case "week": case "wk": case "ww": return "week";
                case "weekday": case "dw": case "w": return "weekday";
                case "hour": case "hh": return "hour";
                case "minute": case "mi": case "n": return "minute";
                case "second": case "ss": case "s": return "second";
                case "millisecond": case "ms": return "millisecond";
                default: throw new SqlErrorException("'" + p + "' is not a recognized datepart option.", 155);
            }
        }

        static DateTime DateAdd(string part, long n, DateTime d)
        {
            switch (Part(part))
            {
                case "year": return d.AddYears((int)n);
                case "quarter": return d.AddMonths((int)n * 3);
                case "month": return d.AddMonths((int)n);
                case "week": return d.AddDays(n * 7);
                case "hour": return d.AddHours(n);
                case "minute": return d.AddMinutes(n);
                case "second": return d.AddSeconds(n);
                case "millisecond": return d.AddMilliseconds(n);
                default: return d.AddDays(n);
            }
        }

        static long DateDiff(string part, DateTime a, DateTime b)
        {
            switch (Part(part))
            {
                case "year": return b.Year - a.Year;
                case "quarter": return (b.Year * 4 + (b.Month - 1) / 3) - (a.Year * 4 + (a.Month - 1) / 3);
                case "month": return (b.Year * 12 + b.Month) - (a.Year * 12 + a.Month);
                case "week": return (long)((b.Date.AddDays(-(int)b.DayOfWeek) - a.Date.AddDays(-(int)a.DayOfWeek)).TotalDays / 7);
                case "hour": return (long)(Trunc(b, TimeSpan.TicksPerHour) - Trunc(a, TimeSpan.TicksPerHour)).TotalHours;
                case "minute": return (long)(Trunc(b, TimeSpan.TicksPerMinute) - Trunc(a, TimeSpan.TicksPerMinute)).TotalMinutes;
                case "second": return (long)(Trunc(b, TimeSpan.TicksPerSecond) - Trunc(a, TimeSpan.TicksPerSecond)).TotalSeconds;
                case "millisecond": return (long)(b - a).TotalMilliseconds;
                default: return (long)(b.Date - a.Date).TotalDays;
            }
        }

        static DateTime Trunc(DateTime d, long ticks)
        {
            return new DateTime(d.Ticks - d.Ticks % ticks);
        }

        static long DatePart(string part, DateTime d)
        {
            switch (Part(part))
            {
                case "year": return d.Year;
                case "quarter": return (d.Month - 1) / 3 + 1;
                case "month": return d.Month;
                case "dayofyear": return d.DayOfYear;
                case "week": return (d.DayOfYear + (int)new DateTime(d.Year, 1, 1).DayOfWeek - 1) / 7 + 1;
                // Sunday is always 1, as with DATEFIRST 7, whereas SQL Server shifts weekday and
                // week numbers with SET DATEFIRST.
                case "weekday": return (int)d.DayOfWeek + 1;
                case "hour": return d.Hour;
                case "minute": return d.Minute;
                case "second": return d.Second;
                case "millisecond": return d.Millisecond;
                default: return d.Day;
            }
        }

        static string DateName(string part, DateTime d)
        {
            switch (Part(part))
            {
                case "month": return d.ToString("MMMM", CultureInfo.InvariantCulture);
                case "weekday": return d.DayOfWeek.ToString();
                default: return DatePart(part, d).ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
