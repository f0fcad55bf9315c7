// Part of a stand-in for SQL Server (for tests and local runs, not the real product): the TDS 7.4 front end.
// It listens on 127.0.0.1, speaks the part of the protocol System.Data.SqlClient uses and hands every
// request to an ISqlSession (one per client connection).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    public sealed class TdsServer : IDisposable
    {
        const int PacketSize = 4096;
        static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };   // Chinese_PRC_CI_AS
        static readonly DateTime Epoch = new DateTime(1900, 1, 1);

        readonly Func<ISqlSession> sessionFactory;
        readonly int requestedPort;
        readonly List<TcpClient> clients = new List<TcpClient>();
        TcpListener listener;
        volatile bool stopped;

        public TdsServer(Func<ISqlSession> sessionFactory, int port)
        {
            this.sessionFactory = sessionFactory;
            requestedPort = port;
        }

        /// <summary>The bound port, valid after Start.</summary>
        public int Port { get; private set; }

        public void Start()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            listener = new TcpListener(IPAddress.Loopback, requestedPort);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "tds-accept" }.Start();
        }

        public void Dispose()
        {
            stopped = true;
            listener?.Stop();
            lock (clients)
            {
                foreach (TcpClient client in clients) client.Close();
                clients.Clear();
            }
        }

        void AcceptLoop()
        {
            while (!stopped)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                lock (clients)
                {
                    if (stopped) { client.Close(); return; }
                    clients.Add(client);
                }
                new Thread(() => Serve(client)) { IsBackground = true, Name = "tds-connection" }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            client.NoDelay = true;
            var connection = new Connection(sessionFactory, client.GetStream());
            try { connection.Run(); }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { }
            catch (Exception e) { if (!stopped) Console.Error.WriteLine("TDS connection failed: " + e); }
            finally
            {
                connection.Close();
                lock (clients) clients.Remove(client);
                client.Close();
            }
        }

        /// <summary>One client connection: reads request messages, runs them, writes the buffered answer.</summary>
        sealed class Connection : IResultSink
        {
            readonly Func<ISqlSession> sessionFactory;
            readonly Stream stream;
            readonly MemoryStream buffer = new MemoryStream();
            readonly BinaryWriter w;
            ISqlSession session;
            bool inRpc;
            IReadOnlyList<RpcParameter> rpcParameters;
            byte[] transactionDescriptor = new byte[8];
            long transactionCount;
            byte packetId;

            public Connection(Func<ISqlSession> sessionFactory, Stream stream)
            {
                this.sessionFactory = sessionFactory;
                this.stream = stream;
                w = new BinaryWriter(buffer, Encoding.Unicode);
            }

            public void Close()
            {
                session?.Dispose();
                session = null;
            }

            public void Run()
            {
                while (true)
                {
                    byte status;
                    byte type;
                    byte[] message = ReadMessage(out type, out status);
                    if (message == null) return;
                    switch (type)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: Login(message); break;
                        case 0x01: case 0x03: case 0x0E: Request(type, status, message); break;
                        // An attention gets only an acknowledging DONE. Each request is run and
                        // answered before the next message is read, so there is nothing left to
                        // cancel, while SQL Server stops the request in progress.
                        case 0x06: Done(0xFD, 0x20, 0, 0); break;
                        default: throw new IOException("unexpected TDS packet type " + type);
                    }
                    Send();
                }
            }

            // ---- framing ----

            byte[] ReadMessage(out byte type, out byte status)
            {
                type = 0;
                status = 0;
                var message = new MemoryStream();
                var header = new byte[8];
                for (bool first = true; ; first = false)
                {
                    int got = ReadFully(header);
                    if (got == 0 && first) return null;
                    if (got < 8) throw new IOException("connection closed inside a packet");
                    if (first) { type = header[0]; status = header[1]; }
                    int length = header[2] << 8 | header[3];
                    if (length < 8) throw new IOException("bad TDS packet length");
                    var body = new byte[length - 8];
                    if (ReadFully(body) < body.Length) throw new IOException("connection closed inside a packet");
                    message.Write(body, 0, body.Length);
                    if ((header[1] & 0x01) != 0) return message.ToArray();
                }
            }

            int ReadFully(byte[] target)
            {
                int total = 0;
                while (total < target.Length)
                {
                    int n = stream.Read(target, total, target.Length - total);
                    if (n == 0) break;
                    total += n;
                }
                return total;
            }

            void Send()
            {
                byte[] data = buffer.ToArray();
                buffer.SetLength(0);
                var packets = new MemoryStream();
                int offset = 0;
                do
                {
                    int n = Math.Min(PacketSize - 8, data.Length - offset);
                    bool last = offset + n == data.Length;
                    packets.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, ++packetId, 0 }, 0, 8);
                    packets.Write(data, offset, n);
                    offset += n;
                } while (offset < data.Length);
                stream.Write(packets.GetBuffer(), 0, (int)packets.Length);
            }

            // ---- login ----

            void PreLogin()
            {
                // option table (token, BE offset, BE length), then the data: VERSION, ENCRYPTION=NOT_SUP, INSTOPT, THREADID, MARS
                byte[][] options = { new byte[] { 0x0F, 0x00, 0x07, 0xD0, 0x00, 0x00 }, new byte[] { 0x02 }, new byte[] { 0x00 }, new byte[4], new byte[] { 0x00 } };
                // The client's prelogin message is not read at all, so every client gets the same
                // answer, whereas SQL Server answers according to the encryption and other options
                // the client sends.
                int offset = options.Length * 5 + 1;
                for (int i = 0; i < options.Length; i++)
                {
                    w.Write(new byte[] { (byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length });
                    offset += options[i].Length;
                }
                w.Write((byte)0xFF);
                foreach (byte[] option in options) w.Write(option);
            }

            void Login(byte[] login)
            {
                // Only the database name is read from the login record; user name and password are
                // never looked at, so every login succeeds, unlike SQL Server, which answers bad
                // credentials with an error instead of a LOGINACK.
                int databaseOffset = BinaryPrimitives.ReadUInt16LittleEndian(login.AsSpan(68));
                int databaseLength = BinaryPrimitives.ReadUInt16LittleEndian(login.AsSpan(70));
                string database = Encoding.Unicode.GetString(login, databaseOffset, databaseLength * 2);
                session?.Dispose();
                session = sessionFactory();
                // The database named in the login is reported as current without any check that it
                // exists, whereas SQL Server fails the login when it cannot open the requested
                // database.
                EnvChange(1, database.Length > 0 ? database : "master", "master");
                w.Write((byte)0xE3); w.Write((ushort)8); w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0);
                w.Write((byte)0xAD);
                long start = BeginLength();
                w.Write((byte)1);
                w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                BVarChar("Microsoft SQL Server");
                w.Write(new byte[] { 0x0F, 0x00, 0x07, 0xD0 });
                EndLength(start);
                // The packet size is fixed at 4096 whatever size the client asked for in its login
                // record, while SQL Server grants the requested size within its configured limits.
                EnvChange(4, PacketSize.ToString(CultureInfo.InvariantCulture), PacketSize.ToString(CultureInfo.InvariantCulture));
                Done(0xFD, 0, 0, 0);
            }

            void EnvChange(byte type, string newValue, string oldValue)
            {
                w.Write((byte)0xE3);
                long start = BeginLength();
                w.Write(type);
                BVarChar(newValue);
                BVarChar(oldValue);
                EndLength(start);
            }

            // ---- requests ----

            void Request(byte type, byte status, byte[] message)
            {
                inRpc = type == 0x03;
                try
                {
                    if (session == null) throw new IOException("request before login");
                    if ((status & 0x08) != 0) session.Reset();
                    var r = new Reader(message);
                    // The ALL_HEADERS block, which carries the client's transaction descriptor, is
                    // skipped without being read, so requests are not tied to the transaction the
                    // client names, as they are in SQL Server.
                    r.Pos = (int)r.U32();   // skip ALL_HEADERS
                    if (type == 0x01)
                    {
                        session.ExecuteBatch(r.Chars((message.Length - r.Pos) / 2), this);
                        Done(0xFD, 0, 0, 0);
                    }
                    else if (type == 0x0E) Transaction(r);
                    else Rpcs(r);
                }
                catch (IOException) { throw; }
                catch (Exception e)
                {
                    Error(e);
                    Done((byte)(inRpc ? 0xFE : 0xFD), 0x02, 0, 0);
                }
            }

            void Transaction(Reader r)
            {
                int request = r.U16();
                byte change;
                // The isolation level and transaction name that follow a begin request are left
                // unread, whereas SQL Server applies them; other requests SQL Server supports,
                // such as save points, end in the error below.
                if (request == 5) { session.BeginTransaction(); change = 8; }
                else if (request == 7) { session.CommitTransaction(); change = 9; }
                else if (request == 8) { session.RollbackTransaction(); change = 10; }
                else throw new SqlErrorException("The stand-in does not support transaction manager request " + request + ".");
                w.Write((byte)0xE3); w.Write((ushort)11); w.Write(change);
                if (request == 5)
                {
                    transactionDescriptor = BitConverter.GetBytes(++transactionCount);
                    w.Write((byte)8); w.Write(transactionDescriptor); w.Write((byte)0);
                }
                else
                {
                    w.Write((byte)0); w.Write((byte)8); w.Write(transactionDescriptor);
                }
                Done(0xFD, 0, 0, 0);
            }

            /// <summary>One or more RPCs (separated by BatchFlag 0xFF or NoExecFlag 0xFE), each answered up to its DONEPROC.</summary>
            void Rpcs(Reader r)
            {
                while (true)
                {
                    int nameLength = r.U16();
                    string name;
                    if (nameLength == 0xFFFF)
                    {
                        int procId = r.U16();
                        // Only special procedure id 10 is mapped to its name. SQL Server also
                        // defines ids for procedures such as sp_prepare and sp_execute, which
                        // reach the session here under the made-up sp_procid_ name.
                        name = procId == 10 ? "sp_executesql" : "sp_procid_" + procId;
                    }
                    else name = r.Chars(nameLength);
                    r.U16();   // option flags
                    var parameters = new List<RpcParameter>();
                    while (!r.AtEnd && r.Peek != 0xFF && r.Peek != 0xFE) parameters.Add(ReadParameter(r));
                    if (!r.AtEnd) r.Pos++;
                    bool last = r.AtEnd;
                    ushort status = (ushort)(last ? 0 : 0x01);
                    try
                    {
                        rpcParameters = parameters;
                        session.ExecuteRpc(name, parameters, this);
                    }
                    catch (Exception e)
                    {
                        Error(e);
                        status |= 0x02;
                    }
                    Done(0xFE, status, 0, 0);
                    if (last) return;
                }
            }

            static RpcParameter ReadParameter(Reader r)
            {
                var p = new RpcParameter { Name = r.Chars(r.U8()) };
                p.IsOutput = (r.U8() & 0x01) != 0;
                byte type = r.U8();
                int length;
                switch (type)
                {
                    case 0x26:   // INTN
                        p.Type = new SqlType(r.U8() == 8 ? SqlKind.BigInt : SqlKind.Int);
                        length = r.U8();
                        if (length == 1) p.Value = (int)r.U8();
                        else if (length == 2) p.Value = (int)(short)r.U16();
                        else if (length == 4) p.Value = (int)r.U32();
                        else if (length == 8) p.Value = (long)r.U64();
                        break;
                    case 0x68:   // BITN
                        r.U8();
                        p.Type = new SqlType(SqlKind.Bit);
                        if (r.U8() != 0) p.Value = r.U8() != 0;
                        break;
                    case 0x6A: case 0x6C:   // DECIMALN, NUMERICN
                        r.U8();
                        byte precision = r.U8(), scale = r.U8();
                        p.Type = new SqlType(SqlKind.Decimal, 0, precision, scale);
                        length = r.U8();
                        if (length > 0)
                        {
                            bool positive = r.U8() != 0;
                            var magnitude = new byte[16];
                            Buffer.BlockCopy(r.Bytes(length - 1), 0, magnitude, 0, length - 1);
                            var bits = new int[4];
                            Buffer.BlockCopy(magnitude, 0, bits, 0, 16);
                            p.Value = new SqlDecimal(38, scale, positive, bits).Value;
                        }
                        break;
                    case 0x6E:   // MONEYN
                        r.U8();
                        p.Type = new SqlType(SqlKind.Decimal, 0, 19, 4);
                        length = r.U8();
                        if (length == 4) p.Value = (int)r.U32() / 10000m;
                        else if (length == 8) { long high = (int)r.U32(); p.Value = (high << 32 | r.U32()) / 10000m; }
                        break;
                    case 0x6D:   // FLTN
                        r.U8();
                        p.Type = new SqlType(SqlKind.Float);
                        length = r.U8();
                        if (length == 4) p.Value = (double)BitConverter.Int32BitsToSingle((int)r.U32());
                        else if (length == 8) p.Value = BitConverter.Int64BitsToDouble((long)r.U64());
                        break;
                    case 0x6F:   // DATETIMN: days since 1900 and 1/300 s, or (smalldatetime) days and minutes
                        r.U8();
                        p.Type = new SqlType(SqlKind.DateTime);
                        length = r.U8();
                        if (length == 4) p.Value = Epoch.AddDays(r.U16()).AddMinutes(r.U16());
                        else if (length == 8)
                        {
                            DateTime day = Epoch.AddDays((int)r.U32());
                            p.Value = day.AddTicks((long)(r.U32() * 10 / 3.0 + 0.5) * TimeSpan.TicksPerMillisecond);
                        }
                        break;
                    case 0x24:   // GUID, passed on as text
                        r.U8();
                        p.Type = new SqlType(SqlKind.NVarChar, 36);
                        if (r.U8() == 16) p.Value = new Guid(r.Bytes(16)).ToString();
                        break;
                    case 0xE7: case 0xEF: case 0xA7: case 0xAF:   // NVARCHAR, NCHAR, BIGVARCHAR, BIGCHAR
                    {
                        int max = r.U16();
                        byte[] collation = r.Bytes(5);
                        bool unicode = type == 0xE7 || type == 0xEF;
                        p.Type = new SqlType(SqlKind.NVarChar, max == 0xFFFF ? -1 : unicode ? max / 2 : max);
                        byte[] bytes = max == 0xFFFF ? ReadPlp(r) : ReadShortBytes(r);
                        if (bytes != null) p.Value = (unicode ? Encoding.Unicode : CodePage(collation)).GetString(bytes);
                        break;
                    }
                    case 0xA5: case 0xAD:   // BIGVARBINARY, BIGBINARY
                    {
                        int max = r.U16();
                        p.Type = new SqlType(SqlKind.VarBinary, max == 0xFFFF ? -1 : max);
                        p.Value = max == 0xFFFF ? ReadPlp(r) : ReadShortBytes(r);
                        break;
                    }
                    case 0x22: case 0x23: case 0x63:   // IMAGE, TEXT, NTEXT: LONG max length [collation], LONG length + data
                    {
                        r.U32();
                        byte[] collation = type == 0x22 ? null : r.Bytes(5);
                        uint size = r.U32();
                        byte[] bytes = size == 0xFFFFFFFF ? null : r.Bytes((int)size);
                        p.Type = new SqlType(type == 0x22 ? SqlKind.VarBinary : SqlKind.NVarChar, -1);
                        if (type == 0x22 || bytes == null) p.Value = bytes;
                        else p.Value = (type == 0x63 ? Encoding.Unicode : CodePage(collation)).GetString(bytes);
                        break;
                    }
                    default:
                        // Date, time, datetime2, datetimeoffset, xml and table-valued parameters
                        // all fall through to here and fail, although SQL Server accepts each of
                        // them.
                        throw new SqlErrorException("The stand-in does not accept parameters of TDS type 0x" + type.ToString("X2") + " (" + p.Name + ").");
                }
                return p;
            }

            static byte[] ReadShortBytes(Reader r)
            {
                int length = r.U16();
                return length == 0xFFFF ? null : r.Bytes(length);
            }

            static byte[] ReadPlp(Reader r)
            {
                if (r.U64() == ulong.MaxValue) return null;
                var data = new MemoryStream();
                for (uint chunk = r.U32(); chunk != 0; chunk = r.U32()) data.Write(r.Bytes((int)chunk), 0, (int)chunk);
                return data.ToArray();
            }

            static Encoding CodePage(byte[] collation)
            {
                int lcid = collation[0] | collation[1] << 8 | (collation[2] & 0x0F) << 16;
                try { return Encoding.GetEncoding(CultureInfo.GetCultureInfo(lcid).TextInfo.ANSICodePage); }
                catch (CultureNotFoundException) { return Encoding.GetEncoding(936); }
            }

            // ---- answers (IResultSink) ----

            public void ResultSet(IReadOnlyList<ResultColumn> columns, IReadOnlyList<object[]> rows, bool browseInfo)
            {
                var formats = new Format[columns.Count];
                var tables = new List<string>();
                w.Write((byte)0x81);
                w.Write((ushort)columns.Count);
                for (int i = 0; i < columns.Count; i++)
                {
                    ResultColumn column = columns[i];
                    var values = new List<object>();
                    foreach (object[] row in rows) values.Add(row[i]);
                    formats[i] = new Format(column.Type, values);
                    ushort flags = 0x0001;   // nullable
                    if (column.IsIdentity) flags |= 0x0010;
                    else if (browseInfo && column.BaseColumn != null) flags |= 0x0004;   // updateable: read/write
                    w.Write(0u);
                    w.Write(flags);
                    TypeInfo(formats[i]);
                    BVarChar(column.Name ?? "");
                    if (column.BaseTable != null && !tables.Contains(column.BaseTable)) tables.Add(column.BaseTable);
                }
                if (browseInfo)
                {
                    w.Write((byte)0xA4);   // TABNAME: per table NumParts + US_VARCHAR parts
                    long start = BeginLength();
                    foreach (string table in tables)
                    {
                        w.Write((byte)1);
                        w.Write((ushort)table.Length);
                        w.Write(Encoding.Unicode.GetBytes(table));
                    }
                    EndLength(start);
                    w.Write((byte)0xA5);   // COLINFO: ColNum, TableNum, Status [, base column name]
                    start = BeginLength();
                    for (int i = 0; i < columns.Count; i++)
                    {
                        ResultColumn column = columns[i];
                        bool expression = column.BaseColumn == null || column.BaseTable == null;
                        bool differentName = !expression && column.BaseColumn != column.Name;
                        byte status = (byte)((expression ? 0x04 : 0) | (column.IsKey ? 0x08 : 0) | (differentName ? 0x20 : 0));
                        w.Write((byte)(i + 1));
                        w.Write((byte)(expression ? 0 : tables.IndexOf(column.BaseTable) + 1));
                        w.Write(status);
                        if (differentName) BVarChar(column.BaseColumn);
                    }
                    EndLength(start);
                }
                foreach (object[] row in rows)
                {
                    w.Write((byte)0xD1);
                    for (int i = 0; i < columns.Count; i++) Value(formats[i], row[i]);
                }
                Done((byte)(inRpc ? 0xFF : 0xFD), 0x11, 0xC1, rows.Count);
            }

            public void RowsAffected(long count)
            {
                Done((byte)(inRpc ? 0xFF : 0xFD), 0x11, 0xC5, count);
            }

            public void ReturnStatus(int status)
            {
                w.Write((byte)0x79);
                w.Write(status);
            }

            public void ReturnValue(string name, SqlType type, object value)
            {
                if (!name.StartsWith("@")) name = "@" + name;
                int ordinal = 0;
                for (int i = 0; rpcParameters != null && i < rpcParameters.Count; i++)
                {
                    if (string.Equals(rpcParameters[i].Name, name, StringComparison.OrdinalIgnoreCase)) ordinal = i;
                }
                var format = new Format(type, new[] { value });
                w.Write((byte)0xAC);
                w.Write((ushort)ordinal);
                BVarChar(name);
                w.Write((byte)0x01);
                w.Write(0u);
                w.Write((ushort)0x0001);
                TypeInfo(format);
                Value(format, value);
            }

            void Error(Exception e)
            {
                var error = e as SqlErrorException ?? new SqlErrorException(e.Message);
                string message = error.Message.Length > 4000 ? error.Message.Substring(0, 4000) : error.Message;
                w.Write((byte)0xAA);
                long start = BeginLength();
                w.Write(error.Number);
                w.Write(error.State);
                w.Write(error.Class);
                w.Write((ushort)message.Length);
                w.Write(Encoding.Unicode.GetBytes(message));
                BVarChar("127.0.0.1");
                BVarChar(error.ProcName ?? "");
                w.Write(error.LineNumber);
                EndLength(start);
            }

            void Done(byte token, ushort status, ushort command, long count)
            {
                w.Write(token);
                w.Write(status);
                w.Write(command);
                w.Write(count);
            }

            // ---- value encoding ----

            /// <summary>How a column or output value goes on the wire.</summary>
            sealed class Format
            {
                public readonly SqlKind Kind;
                public readonly bool Plp;
                public readonly byte Precision;
                public readonly byte Scale;

                public Format(SqlType type, IEnumerable<object> values)
                {
                    Kind = type.Kind;
                    Precision = type.Precision;
                    Scale = type.Scale;
                    if (Kind == SqlKind.NVarChar || Kind == SqlKind.VarBinary)
                    {
                        int limit = Kind == SqlKind.NVarChar ? 4000 : 8000;
                        Plp = type.Length < 0 || type.Length > limit;
                        foreach (object value in values)
                        {
                            if (value is string text && text.Length > limit || value is byte[] bytes && bytes.Length > limit) Plp = true;
                        }
                    }
                    else if (Kind == SqlKind.Decimal && Precision == 0)
                    {
                        // no declared precision (computed value): widest precision, the largest scale among the values
                        Precision = 38;
                        foreach (object value in values)
                        {
                            if (value is decimal d) Scale = Math.Max(Scale, (byte)(decimal.GetBits(d)[3] >> 16 & 0xFF));
                        }
                    }
                }

                public int DecimalLength => Precision <= 9 ? 5 : Precision <= 19 ? 9 : Precision <= 28 ? 13 : 17;
            }

            void TypeInfo(Format f)
            {
                switch (f.Kind)
                {
                    case SqlKind.Int: w.Write(new byte[] { 0x26, 4 }); break;
                    case SqlKind.BigInt: w.Write(new byte[] { 0x26, 8 }); break;
                    case SqlKind.Bit: w.Write(new byte[] { 0x68, 1 }); break;
                    case SqlKind.Float: w.Write(new byte[] { 0x6D, 8 }); break;
                    case SqlKind.DateTime: w.Write(new byte[] { 0x6F, 8 }); break;
                    case SqlKind.Decimal: w.Write(new byte[] { 0x6A, (byte)f.DecimalLength, f.Precision, f.Scale }); break;
                    case SqlKind.NVarChar:
                        w.Write((byte)0xE7);
                        // Strings that are not PLP are always declared with a maximum of 8000
                        // bytes and the fixed collation, not with the column's real length and
                        // collation as SQL Server sends them.
                        w.Write((ushort)(f.Plp ? 0xFFFF : 8000));
                        w.Write(Collation);
                        break;
                    case SqlKind.VarBinary:
                        w.Write((byte)0xA5);
                        w.Write((ushort)(f.Plp ? 0xFFFF : 8000));
                        break;
                }
            }

            void Value(Format f, object value)
            {
                if (value == null || value is DBNull)
                {
                    if (f.Plp) w.Write(ulong.MaxValue);
                    else if (f.Kind == SqlKind.NVarChar || f.Kind == SqlKind.VarBinary) w.Write((ushort)0xFFFF);
                    else w.Write((byte)0);
                    return;
                }
                CultureInfo invariant = CultureInfo.InvariantCulture;
                switch (f.Kind)
                {
                    case SqlKind.Int: w.Write((byte)4); w.Write(Convert.ToInt32(value, invariant)); break;
                    case SqlKind.BigInt: w.Write((byte)8); w.Write(Convert.ToInt64(value, invariant)); break;
                    case SqlKind.Bit: w.Write((byte)1); w.Write((byte)(Convert.ToBoolean(value, invariant) ? 1 : 0)); break;
                    case SqlKind.Float: w.Write((byte)8); w.Write(Convert.ToDouble(value, invariant)); break;
                    case SqlKind.DateTime:
                    {
                        DateTime time = Convert.ToDateTime(value, invariant);
                        int days = (time.Date - Epoch).Days;
                        long ticks = (long)Math.Round(time.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                        if (ticks >= 300L * 86400) { days++; ticks = 0; }
                        w.Write((byte)8); w.Write(days); w.Write((uint)ticks);
                        break;
                    }
                    case SqlKind.Decimal:
                    {
                        SqlDecimal d = SqlDecimal.ConvertToPrecScale(new SqlDecimal(Convert.ToDecimal(value, invariant)), f.Precision, f.Scale);
                        int[] data = d.Data;
                        w.Write((byte)f.DecimalLength);
                        w.Write((byte)(d.IsPositive ? 1 : 0));
                        for (int i = 0; i < (f.DecimalLength - 1) / 4; i++) w.Write(data[i]);
                        break;
                    }
                    case SqlKind.NVarChar:
                    case SqlKind.VarBinary:
                    {
                        byte[] bytes = f.Kind == SqlKind.VarBinary ? (byte[])value : Encoding.Unicode.GetBytes(Convert.ToString(value, invariant));
                        if (!f.Plp) { w.Write((ushort)bytes.Length); w.Write(bytes); break; }
                        w.Write((ulong)bytes.Length);
                        if (bytes.Length > 0) { w.Write(bytes.Length); w.Write(bytes); }
                        w.Write(0);
                        break;
                    }
                }
            }

            // ---- writer helpers ----

            void BVarChar(string text)
            {
                w.Write((byte)text.Length);
                w.Write(Encoding.Unicode.GetBytes(text));
            }

            long BeginLength()
            {
                long start = buffer.Position;
                w.Write((ushort)0);
                return start;
            }

            void EndLength(long start)
            {
                long end = buffer.Position;
                buffer.Position = start;
                w.Write((ushort)(end - start - 2));
                buffer.Position = end;
            }
        }

        /// <summary>Little-endian reader over a request message.</summary>
        sealed class Reader
        {
            readonly byte[] data;
            public int Pos;

            public Reader(byte[] data) { this.data = data; }

            public bool AtEnd => Pos >= data.Length;
            public byte Peek => data[Pos];
            public byte U8() => data[Pos++];
            public ushort U16() { Pos += 2; return BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(Pos - 2)); }
            public uint U32() { Pos += 4; return BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(Pos - 4)); }
            public ulong U64() { Pos += 8; return BinaryPrimitives.ReadUInt64LittleEndian(data.AsSpan(Pos - 8)); }
            public byte[] Bytes(int count) { byte[] result = data.AsSpan(Pos, count).ToArray(); Pos += count; return result; }
            public string Chars(int count) { string result = Encoding.Unicode.GetString(data, Pos, count * 2); Pos += count * 2; return result; }
        }
    }
}
