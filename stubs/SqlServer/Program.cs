// Stands in for Microsoft SQL Server, which can't be had here; not part of the product.
// Listens on 127.0.0.1, speaks the part of TDS 7.4 that Mono's System.Data.SqlClient uses
// (PRELOGIN, LOGIN7, SQL batches, sp_executesql RPCs) and runs each statement on one SQLite file.
// Usage: dotnet SqlServer.dll <database file> <schema .sql file> <port>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStub
{
    static class Program
    {
        static string connectionString;

        static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: SqlServer <database file> <schema .sql file> <port>");
                return 2;
            }
            string dbPath = Path.GetFullPath(args[0]);
            int port = int.Parse(args[2], CultureInfo.InvariantCulture);
            connectionString = new SqliteConnectionStringBuilder { DataSource = dbPath, Pooling = false }.ToString();

            if (!File.Exists(dbPath))
            {
                try
                {
                    CreateDatabase(File.ReadAllText(args[1]));
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("schema " + args[1] + ": " + e.Message);
                    foreach (string f in new[] { dbPath, dbPath + "-wal", dbPath + "-shm" })
                        if (File.Exists(f)) File.Delete(f);
                    return 1;
                }
            }

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.Out.WriteLine("listening on 127.0.0.1:" + port);
            Console.Out.Flush();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                client.NoDelay = true;
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        static SqliteConnection Open()
        {
            var db = new SqliteConnection(connectionString);
            db.Open();
            using (var cmd = db.CreateCommand())
            {
                // Writers on other connections wait up to 5 seconds for SQLite's database-wide
                // lock and then fail; SQL Server locks at a finer grain and by default waits
                // without a time limit.
                cmd.CommandText = "PRAGMA busy_timeout=5000";
                cmd.ExecuteNonQuery();
            }
            return db;
        }

        static void CreateDatabase(string script)
        {
            using (var db = Open())
            {
                using (var cmd = db.CreateCommand())
                {
                    cmd.CommandText = "PRAGMA journal_mode=WAL";
                    cmd.ExecuteNonQuery();
                }
                using (var tx = db.BeginTransaction())
                {
                    foreach (string stmt in Dialect.Split(script))
                    {
                        string backup;
                        string sql = Dialect.Translate(stmt, out backup);
                        if (sql.Trim().Length == 0) continue;
                        using (var cmd = db.CreateCommand())
                        {
                            cmd.Transaction = tx;
                            cmd.CommandText = sql;
                            try { cmd.ExecuteNonQuery(); }
                            catch (SqliteException e) { throw new Exception(e.Message + " in: " + sql.Trim(), e); }
                        }
                    }
                    tx.Commit();
                }
            }
        }

        // One thread per client connection, with its own SQLite connection.
        static void Serve(TcpClient client)
        {
            SqliteConnection db = null;
            try
            {
                using (client)
                {
                    Stream s = client.GetStream();
                    while (true)
                    {
                        int type;
                        byte[] msg = ReadMessage(s, out type);
                        if (msg == null) break;
                        byte[] reply;
                        switch (type)
                        {
                            case 0x12: reply = PreloginReply(); break;
                            // LOGIN7 is accepted without reading its user name or password, and
                            // the reply is fixed; SQL Server checks the login and can refuse it.
                            case 0x10:
                                if (db == null) db = Open();
                                reply = LoginReply();
                                break;
                            case 0x01: reply = Batch(db, msg); break;
                            case 0x03: reply = Rpc(db, msg); break;
                            // An attention is answered at once, because each request has already
                            // run to completion before its reply was sent, so nothing is
                            // cancelled; SQL Server stops the request that is running.
                            case 0x06:
                                var w = new TdsWriter();
                                w.Done(0x0020, 0, false);
                                reply = w.ToArray();
                                break;
                            // Any other request type, a transaction-manager request among them,
                            // gets an error reply, whereas SQL Server would carry it out.
                            default:
                                reply = ErrorReply("unsupported TDS message type 0x" + type.ToString("X2"));
                                break;
                        }
                        WriteMessage(s, reply);
                    }
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (Exception e) { Console.Error.WriteLine(e); }
            finally
            {
                if (db != null) db.Dispose();
            }
        }

        // Reads packets until EOM; returns the payload, or null when the client has gone.
        static byte[] ReadMessage(Stream s, out int type)
        {
            type = 0;
            var payload = new MemoryStream();
            var header = new byte[8];
            while (true)
            {
                if (!ReadFully(s, header, 8)) return null;
                type = header[0];
                int length = (header[2] << 8) | header[3];
                var body = new byte[Math.Max(0, length - 8)];
                if (!ReadFully(s, body, body.Length)) return null;
                payload.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0) return payload.ToArray();
            }
        }

        static bool ReadFully(Stream s, byte[] buf, int count)
        {
            int got = 0;
            while (got < count)
            {
                int n = s.Read(buf, got, count - got);
                if (n <= 0) return false;
                got += n;
            }
            return true;
        }

        static void WriteMessage(Stream s, byte[] data)
        {
            // Replies always go out in packets of at most 4096 bytes, whatever size the client's
            // LOGIN7 asked for; SQL Server settles a packet size and reports it to the client.
            const int max = 4096 - 8;
            int off = 0, id = 1;
            do
            {
                int n = Math.Min(max, data.Length - off);
                bool last = off + n >= data.Length;
                var packet = new byte[n + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                packet[6] = (byte)id++;
                Buffer.BlockCopy(data, off, packet, 8, n);
                s.Write(packet, 0, packet.Length);
                off += n;
            } while (off < data.Length);
            s.Flush();
        }

        static byte[] PreloginReply()
        {
            // VERSION (6 bytes) and ENCRYPTION = ENCRYPT_NOT_SUP.
            return new byte[] {
                0x00, 0x00, 0x0B, 0x00, 0x06,
                0x01, 0x00, 0x11, 0x00, 0x01,
                0xFF,
                0x0B, 0x00, 0x0B, 0xB8, 0x00, 0x00,
                0x02 };
        }

        static byte[] LoginReply()
        {
            var w = new TdsWriter();
            w.U8(0xE3); w.U16(8); w.U8(7); w.U8(5); w.Bytes(TdsWriter.Collation); w.U8(0);
            string prog = "Microsoft SQL Server";
            w.U8(0xAD); w.U16(1 + 4 + 1 + prog.Length * 2 + 4);
            w.U8(1);
            w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.BVarChar(prog);
            w.Bytes(new byte[] { 11, 0, 0x0B, 0xB8 });
            w.Done(0, 0, false);
            return w.ToArray();
        }

        static byte[] ErrorReply(string message)
        {
            var w = new TdsWriter();
            w.Error(message);
            w.Done(0x0002, 0, false);
            return w.ToArray();
        }

        static byte[] Batch(SqliteConnection db, byte[] msg)
        {
            int headers = BitConverter.ToInt32(msg, 0);
            string sql = Encoding.Unicode.GetString(msg, headers, msg.Length - headers);
            return Run(db, sql, new List<KeyValuePair<string, object>>());
        }

        static byte[] Rpc(SqliteConnection db, byte[] msg)
        {
            string sql;
            var ps = new List<KeyValuePair<string, object>>();
            try
            {
                var r = new TdsReader(msg);
                int headers = r.I32();
                r.Skip(headers - 4);
                int nameLength = r.U16();
                if (nameLength == 0xFFFF)
                {
                    int id = r.U16();
                    if (id != 10) throw new NotSupportedException("only sp_executesql is supported (procedure id " + id + ")");
                }
                else
                {
                    string name = r.Ucs2(nameLength * 2);
                    if (!name.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase))
                        throw new NotSupportedException("only sp_executesql is supported (" + name + ")");
                }
                r.U16();
                var values = new List<KeyValuePair<string, object>>();
                while (!r.End)
                {
                    string name = r.Ucs2(r.U8() * 2);
                    // The status byte is skipped, so output parameters never get values back; SQL
                    // Server returns them after the statement.
                    r.U8();
                    values.Add(new KeyValuePair<string, object>(name, ReadValue(r)));
                }
                if (values.Count == 0) throw new NotSupportedException("sp_executesql without a statement");
                sql = (string)values[0].Value ?? "";
                // The declaration string in the second value is skipped, so parameters bind with
                // the types they were sent as, whereas SQL Server converts them to the declared
                // types.
                for (int i = 2; i < values.Count; i++) ps.Add(values[i]);
            }
            catch (Exception e)
            {
                return ErrorReply(e.Message);
            }
            return Run(db, sql, ps);
        }

        // One RPC parameter value: TYPE_INFO then the value, for the types the client sends.
        static object ReadValue(TdsReader r)
        {
            int type = r.U8();
            int len;
            switch (type)
            {
                case 0x26: // INTN
                    r.U8();
                    len = r.U8();
                    if (len == 0) return null;
                    if (len == 1) return (long)r.U8();
                    if (len == 2) return (long)(short)r.U16();
                    if (len == 4) return (long)r.I32();
                    return r.I64();
                case 0x68: // BITN
                    r.U8();
                    len = r.U8();
                    if (len == 0) return null;
                    return (long)r.U8();
                case 0x6D: // FLTN
                    r.U8();
                    len = r.U8();
                    if (len == 0) return null;
                    if (len == 4) return (double)BitConverter.ToSingle(r.Bytes(4), 0);
                    return BitConverter.ToDouble(r.Bytes(8), 0);
                case 0x6F: // DATETIMN
                    r.U8();
                    len = r.U8();
                    if (len == 0) return null;
                    if (len == 4)
                    {
                        int days4 = r.U16(), minutes = r.U16();
                        return new DateTime(1900, 1, 1).AddDays(days4).AddMinutes(minutes);
                    }
                    int days = r.I32();
                    long ticks = (uint)r.I32();
                    return new DateTime(1900, 1, 1).AddDays(days).AddTicks((ticks * 10000000L + 150) / 300);
                case 0x28: // DATEN
                    len = r.U8();
                    if (len == 0) return null;
                    return new DateTime(1, 1, 1).AddDays(r.Uint(3));
                case 0x2A: // DATETIME2N
                    {
                        int scale = r.U8();
                        len = r.U8();
                        if (len == 0) return null;
                        long time = r.Uint(len - 3);
                        for (int i = scale; i < 7; i++) time *= 10;
                        return new DateTime(1, 1, 1).AddDays(r.Uint(3)).AddTicks(time);
                    }
                case 0xE7: // NVARCHAR
                case 0xEF: // NCHAR
                    {
                        int max = r.U16();
                        r.Skip(5);
                        if (max == 0xFFFF) return r.Plp();
                        len = r.U16();
                        if (len == 0xFFFF) return null;
                        return r.Ucs2(len);
                    }
                case 0x63: // NTEXT
                    {
                        r.I32();
                        r.Skip(5);
                        int n = r.I32();
                        if (n == -1) return null;
                        return r.Ucs2(n);
                    }
                default:
                    throw new NotSupportedException("unsupported parameter type 0x" + type.ToString("X2"));
            }
        }

        // Runs the statements of a batch in order; stops at the first error.
        static byte[] Run(SqliteConnection db, string sql, List<KeyValuePair<string, object>> ps)
        {
            var w = new TdsWriter();
            List<string> stmts = Dialect.Split(sql);
            for (int i = 0; i < stmts.Count; i++)
            {
                bool more = i < stmts.Count - 1;
                try
                {
                    RunOne(db, stmts[i], ps, w, more);
                }
                catch (Exception e)
                {
                    // SQL Server goes on with the rest of a batch after most statement-level
                    // errors; here the first error ends it.
                    w.Error(e.Message);
                    w.Done(0x0002, 0, false);
                    return w.ToArray();
                }
            }
            if (stmts.Count == 0) w.Done(0, 0, false);
            return w.ToArray();
        }

        static void RunOne(SqliteConnection db, string stmt, List<KeyValuePair<string, object>> ps, TdsWriter w, bool more)
        {
            string backup;
            string sql = Dialect.Translate(stmt, out backup);
            if (sql.Trim().Length == 0)
            {
                w.Done(0, 0, more);
                return;
            }
            if (backup != null)
            {
                string path = backup.StartsWith("@") ? Param(ps, backup) as string
                    : backup.StartsWith("'") ? backup.Substring(1, backup.Length - 2).Replace("''", "'") : null;
                // An existing backup file is deleted because VACUUM INTO fails on a file that
                // already holds data; SQL Server's default is to append a new backup set to the
                // file.
                if (path != null && File.Exists(path)) File.Delete(path);
            }

            var names = new List<string>();
            var decls = new List<string>();
            var rows = new List<object[]>();
            int changed = -1;
            using (var cmd = db.CreateCommand())
            {
                cmd.CommandText = sql;
                foreach (var p in ps) cmd.Parameters.AddWithValue(p.Key, Bindable(p.Value));
                using (var rd = cmd.ExecuteReader())
                {
                    if (rd.FieldCount > 0)
                    {
                        for (int i = 0; i < rd.FieldCount; i++)
                        {
                            names.Add(rd.GetName(i));
                            decls.Add(rd.GetDataTypeName(i));
                        }
                        while (rd.Read())
                        {
                            var row = new object[rd.FieldCount];
                            rd.GetValues(row);
                            rows.Add(row);
                        }
                    }
                    else
                    {
                        string first = sql.TrimStart().Split(new[] { ' ', '\t', '\r', '\n', '(' }, 2)[0].ToUpperInvariant();
                        if (first == "INSERT" || first == "UPDATE" || first == "DELETE" || first == "REPLACE")
                            changed = rd.RecordsAffected;
                    }
                }
            }

            if (names.Count == 0)
            {
                if (changed >= 0) w.Done(0x0010, changed, more);
                else w.Done(0, 0, more);
                return;
            }
            var kinds = new Kind[names.Count];
            for (int i = 0; i < kinds.Length; i++) kinds[i] = ColumnKind(decls[i], rows, i);
            w.ColMetadata(names, kinds);
            foreach (var row in rows) w.Row(row, kinds);
            w.Done(0x0010, rows.Count, more, 0xC1);
        }

        static object Param(List<KeyValuePair<string, object>> ps, string name)
        {
            foreach (var p in ps)
                if (string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)) return p.Value;
            return null;
        }

        static object Bindable(object v)
        {
            if (v == null) return DBNull.Value;
            // Date parameters are stored as DateFormat text, so the columns hold strings, whereas
            // SQL Server stores them in its date types.
            if (v is DateTime) return ((DateTime)v).ToString(Dialect.DateFormat, CultureInfo.InvariantCulture);
            return v;
        }

        // The declared type wins when every value fits it; otherwise the values decide.
        static Kind ColumnKind(string decl, List<object[]> rows, int col)
        {
            // Column types are guessed from SQLite's declared type and the values, so a BIT column
            // comes back as int and a DECIMAL as int or float; SQL Server reports each column's
            // declared type.
            string d = (decl ?? "").ToUpperInvariant();
            bool any = false, ints = true, small = true, nums = true, dates = true;
            foreach (var row in rows)
            {
                object v = row[col];
                if (v == null || v is DBNull) continue;
                any = true;
                if (v is long)
                {
                    long l = (long)v;
                    if (l < int.MinValue || l > int.MaxValue) small = false;
                }
                else ints = false;
                if (!(v is long || v is double)) nums = false;
                DateTime dt;
                if (!(v is string && ParseDate((string)v, out dt))) dates = false;
            }
            if (d.Contains("INT") && ints) return small ? Kind.Int : Kind.Long;
            if ((d.Contains("DATE") || d.Contains("TIME")) && dates) return Kind.Date;
            if (d.Contains("CHAR") || d.Contains("TEXT") || d.Contains("CLOB")) return Kind.Text;
            if ((d.Contains("REAL") || d.Contains("FLOA") || d.Contains("DOUB")) && nums) return Kind.Float;
            if (any && ints) return small ? Kind.Int : Kind.Long;
            if (any && nums) return Kind.Float;
            return Kind.Text;
        }

        static readonly string[] DateFormats = {
            Dialect.DateFormat, "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd",
            "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm:ss.FFFFFFF" };

        public static bool ParseDate(string s, out DateTime dt)
        {
            if (DateTime.TryParseExact(s, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)) return true;
            if (Dialect.TryDateTime(s, out dt)) return true;
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);
        }
    }

    enum Kind { Int, Long, Float, Date, Text }

    class TdsReader
    {
        readonly byte[] b;
        int p;
        public TdsReader(byte[] data) { b = data; }
        public bool End { get { return p >= b.Length; } }
        public void Skip(int n) { p += n; }
        void Need(int n) { if (n < 0 || p + n > b.Length) throw new InvalidDataException("truncated TDS message"); }
        public int U8() { Need(1); return b[p++]; }
        public int U16() { Need(2); int v = b[p] | (b[p + 1] << 8); p += 2; return v; }
        public int I32() { Need(4); int v = BitConverter.ToInt32(b, p); p += 4; return v; }
        public long I64() { Need(8); long v = BitConverter.ToInt64(b, p); p += 8; return v; }
        public long Uint(int n) { Need(n); long v = 0; for (int i = n - 1; i >= 0; i--) v = (v << 8) | b[p + i]; p += n; return v; }
        public byte[] Bytes(int n) { Need(n); var r = new byte[n]; Buffer.BlockCopy(b, p, r, 0, n); p += n; return r; }
        public string Ucs2(int byteCount) { Need(byteCount); string s = Encoding.Unicode.GetString(b, p, byteCount); p += byteCount; return s; }

        // Partially length-prefixed string: u64 total, then u32-prefixed chunks up to a zero length.
        public string Plp()
        {
            long total = I64();
            if (total == -1) return null;
            var ms = new MemoryStream();
            while (true)
            {
                int n = I32();
                if (n == 0) break;
                ms.Write(Bytes(n), 0, n);
            }
            return Encoding.Unicode.GetString(ms.ToArray());
        }
    }

    class TdsWriter
    {
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        readonly MemoryStream ms = new MemoryStream();

        public byte[] ToArray() { return ms.ToArray(); }
        public void U8(int v) { ms.WriteByte((byte)v); }
        public void U16(int v) { U8(v); U8(v >> 8); }
        public void I32(int v) { U16(v); U16(v >> 16); }
        public void I64(long v) { I32((int)v); I32((int)(v >> 32)); }
        public void Bytes(byte[] b) { ms.Write(b, 0, b.Length); }
        public void BVarChar(string s) { U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        // curCmd 0xC1 (SELECT) keeps a result's row count out of the client's RecordsAffected.
        public void Done(int status, long count, bool more, int curCmd = 0)
        {
            U8(0xFD);
            U16(status | (more ? 0x0001 : 0));
            U16(curCmd);
            I64(count);
        }

        public void Error(string message)
        {
            string server = "SqlServer";
            U8(0xAA);
            U16(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4);
            // Every error carries number 50000, severity 16 and state 1, so a client testing
            // SqlException.Number cannot tell errors apart; SQL Server sends each error's own
            // number.
            I32(50000);
            U8(1);
            U8(16);
            U16(message.Length);
            Bytes(Encoding.Unicode.GetBytes(message));
            BVarChar(server);
            U8(0);
            I32(1);
        }

        public void ColMetadata(List<string> names, Kind[] kinds)
        {
            U8(0x81);
            U16(names.Count);
            for (int i = 0; i < names.Count; i++)
            {
                I32(0);
                U16(0x0009);
                switch (kinds[i])
                {
                    case Kind.Int: U8(0x26); U8(4); break;
                    case Kind.Long: U8(0x26); U8(8); break;
                    case Kind.Float: U8(0x6D); U8(8); break;
                    case Kind.Date: U8(0x6F); U8(8); break;
                    // Every text column is described as NVARCHAR(MAX) with one fixed collation,
                    // whatever its declared length; SQL Server reports the real length and
                    // collation.
                    default: U8(0xE7); U16(0xFFFF); Bytes(Collation); break;
                }
                string name = names[i] ?? "";
                BVarChar(name.Length > 128 ? name.Substring(0, 128) : name);
            }
        }

        public void Row(object[] row, Kind[] kinds)
        {
            U8(0xD1);
            for (int i = 0; i < row.Length; i++)
            {
                object v = row[i];
                DateTime dt = default(DateTime);
                bool isNull = v == null || v is DBNull
                    || (kinds[i] == Kind.Date && !Program.ParseDate(v as string ?? "", out dt));
                switch (kinds[i])
                {
                    case Kind.Int:
                        if (isNull) { U8(0); break; }
                        U8(4); I32((int)(long)v);
                        break;
                    case Kind.Long:
                        if (isNull) { U8(0); break; }
                        U8(8); I64((long)v);
                        break;
                    case Kind.Float:
                        if (isNull) { U8(0); break; }
                        U8(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(v, CultureInfo.InvariantCulture)));
                        break;
                    case Kind.Date:
                        if (isNull) { U8(0); break; }
                        U8(8); DateTimeValue(dt);
                        break;
                    default:
                        if (isNull) { I64(-1); break; }
                        string s = v as string;
                        if (s == null) s = v is byte[] ? Encoding.UTF8.GetString((byte[])v) : Convert.ToString(v, CultureInfo.InvariantCulture);
                        byte[] data = Encoding.Unicode.GetBytes(s);
                        I64(data.Length);
                        if (data.Length > 0) { I32(data.Length); Bytes(data); }
                        I32(0);
                        break;
                }
            }
        }

        // DATETIME: days since 1900-01-01, then 1/300 s since midnight.
        void DateTimeValue(DateTime dt)
        {
            int days = (int)(dt.Date - new DateTime(1900, 1, 1)).TotalDays;
            long ticks = (dt.TimeOfDay.Ticks * 300 + 5000000) / 10000000;
            if (ticks >= 300L * 86400) { days++; ticks = 0; }
            I32(days);
            I32((int)ticks);
        }
    }
}
