// Stand-in for the Windows-only Jet OLE DB Excel provider (Microsoft.Jet.OLEDB.4.0, "Excel 8.0"):
// only the System.Data.OleDb members the DAL calls. It reads the workbook named by "Data Source="
// with ExcelDataReader and answers "select * from [Sheet$]" as Jet does with HDR=Yes: the first
// row gives the column names, every further non-empty row becomes a DataTable row.
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ExcelDataReader;

namespace System.Data.OleDb
{
    /// <summary>
    /// The error Jet raises when the workbook or the sheet can't be read.
    /// </summary>
    public class OleDbException : DbException
    {
        public OleDbException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    /// <summary>
    /// A connection to one workbook file.
    /// </summary>
    public class OleDbConnection
    {
        public OleDbConnection(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            // Only Data Source is read; Provider and Extended Properties such as HDR are ignored,
            // so the first row always names the columns, unlike Jet with HDR=No.
            DataSource = builder.TryGetValue("Data Source", out object source) ? source.ToString().Trim() : "";
        }

        public string DataSource { get; }

        /// <summary>
        /// Open only checks that the file exists and Close does nothing, while the real
        /// OleDbConnection holds a provider session open until Close.
        /// </summary>
        public void Open()
        {
            if (!File.Exists(DataSource))
                throw new OleDbException("'" + DataSource + "' is not a valid path or the file can't be found.");
        }

        public void Close() { }
    }

    /// <summary>
    /// Runs "select * from [Sheet$]" on the connection's workbook.
    /// </summary>
    public class OleDbDataAdapter
    {
        private static readonly Regex SheetQuery = new Regex(@"^\s*select\s+\*\s+from\s+\[(.+)\$\]\s*;?\s*$", RegexOptions.IgnoreCase);
        private readonly string selectCommandText;
        private readonly OleDbConnection connection;

        static OleDbDataAdapter()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            this.selectCommandText = selectCommandText;
            connection = selectConnection;
        }

        public int Fill(DataTable dataTable)
        {
            Match match = SheetQuery.Match(selectCommandText ?? "");
            if (!match.Success)
                throw new OleDbException("Only 'select * from [Sheet$]' is supported: " + selectCommandText);
            string sheet = match.Groups[1].Value;
            var rows = new List<object[]>();
            try
            {
                using (var stream = File.OpenRead(connection.DataSource))
                using (var reader = ExcelReaderFactory.CreateReader(stream))
                {
                    while (!string.Equals(reader.Name, sheet, StringComparison.OrdinalIgnoreCase))
                        if (!reader.NextResult())
                            throw new OleDbException("The sheet '" + sheet + "$' can't be found in '" + connection.DataSource + "'.");
                    while (reader.Read())
                    {
                        var values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        if (rows.Count == 0 || values.Any(value => value != null && !(value is string text && text.Length == 0)))
                            rows.Add(values);
                    }
                }
            }
            catch (Exception ex) when (!(ex is OleDbException))
            {
                throw new OleDbException(ex.Message, ex);
            }
            if (rows.Count == 0)
                return 0;
            object[] header = rows[0];
            var columns = new DataColumn[header.Length];
            for (int i = 0; i < header.Length; i++)
            {
                string name = Convert.ToString(header[i])?.Trim();
                if (string.IsNullOrEmpty(name))
                    name = "F" + (i + 1);
                // A column's type comes from every data row, falling back to string when types
                // mix; Jet guesses from the first eight rows by default.
                var types = rows.Skip(1).Select(row => i < row.Length ? row[i] : null).Where(value => value != null).Select(value => value.GetType()).Distinct().ToList();
                columns[i] = dataTable.Columns[name] ?? dataTable.Columns.Add(name, types.Count == 1 ? types[0] : typeof(string));
            }
            foreach (object[] values in rows.Skip(1))
            {
                DataRow row = dataTable.NewRow();
                for (int i = 0; i < columns.Length && i < values.Length; i++)
                    row[columns[i]] = values[i] == null ? DBNull.Value : columns[i].DataType == typeof(string) ? Convert.ToString(values[i], Globalization.CultureInfo.InvariantCulture) : values[i];
                dataTable.Rows.Add(row);
            }
            return rows.Count - 1;
        }
    }
}
