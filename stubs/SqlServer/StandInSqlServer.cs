// STAND-IN FOR SQL SERVER, not SQL Server itself: no SQL Server can run on these machines, so this
// small server lets the DAL run and be tested here. It listens on 127.0.0.1 only, speaks the part of
// TDS 7.4 that System.Data.SqlClient sends for the DAL, and hands the SQL, with a few T-SQL rewrites,
// to SQLite: one database file per database name, made from the schema file on first use, and one
// SQLite connection per client connection. Every row and count comes from SQLite.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public sealed class StandInSqlServer : IDisposable
    {
        const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        static readonly DateTime BaseDate = new DateTime(1900, 1, 1);
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        // T-SQL that SQLite does not take, and what it becomes there.
        static readonly (string From, string To)[] Rewrites =
        {
            (@"\bN'", "'"),
            (@"\bdbo\.", ""),
            (@"\bISNULL\s*\(", "IFNULL("),
            (@"\bSCOPE_IDENTITY\s*\(\s*\)", "last_insert_rowid()"),
            (@"\bINT\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY"),
            (@"\bNVARCHAR\s*\(\s*MAX\s*\)", "NVARCHAR"),
            (@"\bINFORMATION_SCHEMA\.COLUMNS\b", "(SELECT m.name AS TABLE_NAME, p.name AS COLUMN_NAME FROM sqlite_master m, pragma_table_info(m.name) p WHERE m.type = 'table')"),
            // "a JOIN b JOIN c ON x ON y": for inner joins the same as "a JOIN b JOIN c ON x AND y".
            (@"\bON\b((?:(?!\b(?:JOIN|WHERE|ON)\b).)*)\bON\b", "ON$1AND"),
        };

        readonly TcpListener listener;
        readonly string schemaFile;
        readonly string folder = Directory.CreateTempSubdirectory("sqlserver-standin").FullName;
        readonly HashSet<string> madeDatabases = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        readonly ConcurrentDictionary<string, string> procedures = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Starts listening on 127.0.0.1 at the port (0 picks a free one).</summary>
        public StandInSqlServer(int port, string schemaFile)
        {
            this.schemaFile = schemaFile;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(Accept);
        }

        public int Port { get; }

        public static void Main(string[] args)
        {
            using var server = new StandInSqlServer(int.Parse(args[0]), args[1]);
            Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1,{server.Port}");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Dispose()
        {
            // Deleting the folder removes every database file, and procedures were held only in
            // memory, so nothing outlasts this object, unlike SQL Server, which keeps its
            // databases and procedures.
            listener.Stop();
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() =>
                {
                    using var session = new Session(this, client);
                    session.Run();
                });
            }
        }

        sealed class Session : IDisposable
        {
            readonly StandInSqlServer server;
            readonly TcpClient client;
            readonly NetworkStream stream;
            SqliteConnection db;
            string database, loginDatabase;
            long transaction;

            public Session(StandInSqlServer server, TcpClient client)
            {
                this.server = server;
                this.client = client;
                stream = client.GetStream();
            }

            public void Dispose()
            {
                db?.Dispose();
                client.Dispose();
            }

            public void Run()
            {
                while (Receive(out byte type, out byte status, out byte[] p))
                {
                    var w = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                    try
                    {
                        // A pooled connection taken again: back to the login's database, with no
                        // transaction left open.
                        if ((status & 0x08) != 0)
                        {
                            EndTransaction("ROLLBACK");
                            if (database != loginDatabase)
                                Use(loginDatabase);
                        }

                        switch (type)
                        {
                            case 0x12: w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 2 }); break;
                            case 0x10: Login(w, p); break;
                            case 0x01: Batch(w, Encoding.Unicode.GetString(p, BitConverter.ToInt32(p, 0), p.Length - BitConverter.ToInt32(p, 0))); break;
                            case 0x03: Rpc(w, p); break;
                            case 0x0E: TransactionRequest(w, p); break;
                            case 0x06: Done(w, 0x20, 0); break;
                            default: throw new NotSupportedException($"TDS packet type 0x{type:X2}");
                        }
                    }
                    catch (Exception e)
                    {
                        Error(w, e.Message);
                    }

                    Send(((MemoryStream)w.BaseStream).ToArray());
                }
            }

            bool Receive(out byte type, out byte status, out byte[] payload)
            {
                var message = new MemoryStream();
                var header = new byte[8];
                type = status = 0;
                payload = null;
                try
                {
                    for (bool first = true; ; first = false)
                    {
                        stream.ReadExactly(header);
                        if (first)
                        {
                            type = header[0];
                            status = header[1];
                        }

                        var body = new byte[((header[2] << 8) | header[3]) - 8];
                        stream.ReadExactly(body);
                        message.Write(body);
                        if ((header[1] & 0x01) != 0)
                            break;
                    }
                }
                catch (IOException)
                {
                    return false;
                }

                payload = message.ToArray();
                return true;
            }

            void Send(byte[] data)
            {
                const int Room = 4096 - 8;
                for (int offset = 0, id = 1; ; id++)
                {
                    int n = Math.Min(Room, data.Length - offset);
                    bool last = offset + n == data.Length;
                    stream.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, (byte)id, 0 });
                    stream.Write(data, offset, n);
                    offset += n;
                    if (last)
                        return;
                }
            }

            /// <summary>
            /// The login's user name and password are never read, so any credentials are accepted,
            /// where SQL Server refuses a login it cannot authenticate.
            /// </summary>
            void Login(BinaryWriter w, byte[] p)
            {
                int offset = BitConverter.ToUInt16(p, 68), length = BitConverter.ToUInt16(p, 70);
                loginDatabase = length == 0 ? "master" : Encoding.Unicode.GetString(p, offset, length * 2);
                Use(loginDatabase);
                EnvChange(w, 1, Chars(loginDatabase), Chars("master"));
                EnvChange(w, 7, Bytes(Collation), Bytes());
                var name = Chars("SQL Server stand-in");
                w.Write((byte)0xAD);
                w.Write((ushort)(1 + 4 + name.Length + 4));
                w.Write(new byte[] { 1, 0x74, 0, 0, 4 });
                w.Write(name);
                w.Write(new byte[] { 16, 0, 0, 0 });
                Done(w, 0, 0);
            }

            void Use(string name)
            {
                // Unpooled, so that closing it also ends a transaction left open there.
                db?.Dispose();
                db = new SqliteConnection("Pooling=False;Data Source=" + Path.Combine(server.folder, name + ".db"));
                db.Open();
                db.CreateFunction("NEWID", () => Guid.NewGuid().ToString());
                database = name;
                transaction = 0;
                lock (server.madeDatabases)
                {
                    // Any database name is accepted and made from the schema file the first time
                    // it is used, whereas SQL Server fails a login or USE that names a database it
                    // does not have.
                    if (server.madeDatabases.Add(name))
                    {
                        var sink = new BinaryWriter(Stream.Null);
                        foreach (var batch in Regex.Split(File.ReadAllText(server.schemaFile), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Where(b => b.Trim() != ""))
                            Execute(sink, batch, new List<(string, object)>());
                    }
                }
            }

            void Batch(BinaryWriter w, string sql)
            {
                // USE is recognised only when it is the whole batch; in a longer batch it is
                // passed on with the rest of the SQL, while SQL Server switches database partway
                // through a batch.
                var use = Regex.Match(sql, @"^\s*use\s+\[?([^\]\s;]+)\]?\s*;?\s*$", RegexOptions.IgnoreCase);
                if (!use.Success)
                {
                    Execute(w, sql, new List<(string, object)>());
                    return;
                }

                string old = database;
                Use(use.Groups[1].Value);
                EnvChange(w, 1, Chars(database), Chars(old));
                Done(w, 0, 0);
            }

            void Rpc(BinaryWriter w, byte[] p)
            {
                int i = BitConverter.ToInt32(p, 0);
                int nameLength = BitConverter.ToUInt16(p, i);
                string procedure = null;
                i += 2;
                if (nameLength == 0xFFFF)
                {
                    if (BitConverter.ToUInt16(p, i) != 10)
                        throw new NotSupportedException("only sp_executesql is served among the system procedures");
                    i += 2;
                }
                else
                {
                    procedure = Encoding.Unicode.GetString(p, i, nameLength * 2);
                    i += nameLength * 2;
                }

                i += 2;
                var parameters = new List<(string Name, object Value)>();
                while (i < p.Length)
                {
                    string name = Encoding.Unicode.GetString(p, i + 1, p[i] * 2);
                    i += 1 + p[i] * 2 + 1;
                    parameters.Add((name, ReadValue(p, ref i)));
                }

                if (procedure == null)
                    Execute(w, (string)parameters[0].Value, parameters.Skip(2).ToList());
                else if (server.procedures.TryGetValue(database + "." + procedure, out var body))
                    Execute(w, body, parameters);
                else
                    throw new InvalidOperationException($"Could not find stored procedure '{procedure}'.");
            }

            static object ReadValue(byte[] p, ref int i)
            {
                byte type = p[i++];
                if (type == 0xE7 || type == 0x63)
                {
                    bool text = type == 0x63;
                    bool plp = !text && BitConverter.ToUInt16(p, i) == 0xFFFF;
                    i += (text ? 4 : 2) + Collation.Length;
                    var bytes = new MemoryStream();
                    if (plp)
                    {
                        bool isNull = BitConverter.ToInt64(p, i) == -1;
                        i += 8;
                        if (isNull)
                            return DBNull.Value;
                        for (int n; (n = BitConverter.ToInt32(p, i)) != 0; i += n)
                            bytes.Write(p, i += 4, n);
                        i += 4;
                    }
                    else
                    {
                        int n = text ? BitConverter.ToInt32(p, i) : BitConverter.ToUInt16(p, i);
                        i += text ? 4 : 2;
                        if (n == (text ? -1 : 0xFFFF))
                            return DBNull.Value;
                        bytes.Write(p, i, n);
                        i += n;
                    }

                    return Encoding.Unicode.GetString(bytes.ToArray());
                }

                int length = p[++i];
                var v = p.AsSpan(++i, length);
                i += length;
                if (length == 0)
                    return DBNull.Value;
                switch (type)
                {
                    case 0x26: return length == 1 ? v[0] : length == 2 ? BitConverter.ToInt16(v) : length == 4 ? BitConverter.ToInt32(v) : BitConverter.ToInt64(v);
                    case 0x24: return new Guid(v).ToString();
                    case 0x68: return v[0] != 0;
                    case 0x6F:
                        return BaseDate.AddDays(BitConverter.ToInt32(v)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(v.Slice(4)) * 10 / 3.0))
                            .ToString(DateFormat, CultureInfo.InvariantCulture);
                    default: throw new NotSupportedException($"parameter type 0x{type:X2}");
                }
            }

            void TransactionRequest(BinaryWriter w, byte[] p)
            {
                var descriptor = Bytes(BitConverter.GetBytes(transaction));
                // Requests other than the three handled below get only a DONE and change nothing,
                // and the isolation level of a begin request is not read, so every transaction is
                // a plain SQLite BEGIN; SQL Server acts on those requests and applies the
                // requested level.
                switch (BitConverter.ToUInt16(p, BitConverter.ToInt32(p, 0)))
                {
                    case 5:
                        NonQuery("BEGIN");
                        transaction = Environment.TickCount64;
                        EnvChange(w, 8, Bytes(BitConverter.GetBytes(transaction)), Bytes());
                        break;
                    case 7:
                        EndTransaction("COMMIT");
                        EnvChange(w, 9, Bytes(), descriptor);
                        break;
                    case 8:
                        EndTransaction("ROLLBACK");
                        EnvChange(w, 10, Bytes(), descriptor);
                        break;
                }

                Done(w, 0, 0);
            }

            void EndTransaction(string sql)
            {
                if (transaction != 0)
                    NonQuery(sql);
                transaction = 0;
            }

            void NonQuery(string sql)
            {
                using var command = db.CreateCommand();
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }

            void Execute(BinaryWriter w, string sql, List<(string Name, object Value)> parameters)
            {
                var procedure = Regex.Match(sql, @"^\s*CREATE\s+PROC(?:EDURE)?\s+(?:dbo\.)?(\w+).*?\bAS\b(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                if (procedure.Success)
                {
                    // The text after AS is kept unparsed, with its parameter list and defaults
                    // dropped, and a second CREATE of the same name replaces the first, where SQL
                    // Server parses the procedure and refuses to create a name that already
                    // exists.
                    server.procedures[database + "." + procedure.Groups[1].Value] = procedure.Groups[2].Value;
                    Done(w, 0, 0);
                    return;
                }

                using var command = db.CreateCommand();
                command.CommandText = Rewrites.Aggregate(sql, (s, r) => Regex.Replace(s, r.From, r.To, RegexOptions.IgnoreCase | RegexOptions.Singleline));
                foreach (var (name, value) in parameters)
                    command.Parameters.AddWithValue(name, value);
                using var reader = command.ExecuteReader();
                do
                {
                    if (reader.FieldCount > 0)
                        ResultSet(w, reader);
                }
                while (reader.NextResult());
                Done(w, reader.RecordsAffected < 0 ? 0 : 0x10, Math.Max(reader.RecordsAffected, 0));
            }

            static void ResultSet(BinaryWriter w, SqliteDataReader reader)
            {
                // A column's TDS type comes from its declared SQL type, or, for an expression, from
                // the storage class of its first value.
                var types = new string[reader.FieldCount];
                var rows = new List<object[]>();
                for (bool more = reader.Read(); ; more = reader.Read())
                {
                    if (rows.Count == 0)
                        for (int c = 0; c < types.Length; c++)
                            types[c] = reader.GetDataTypeName(c).ToUpperInvariant();
                    if (!more)
                        break;
                    var row = new object[types.Length];
                    reader.GetValues(row);
                    rows.Add(row);
                }

                w.Write((byte)0x81);
                w.Write((ushort)types.Length);
                for (int c = 0; c < types.Length; c++)
                {
                    w.Write(0);
                    w.Write((ushort)1);
                    w.Write(TypeInfo(types[c]));
                    string name = reader.GetName(c);
                    w.Write(Chars(name.Length > 128 ? "" : name));
                }

                foreach (var row in rows)
                {
                    w.Write((byte)0xD1);
                    for (int c = 0; c < types.Length; c++)
                        WriteValue(w, types[c], row[c]);
                }

                Done(w, 0x11, rows.Count);
            }

            /// <summary>
            /// Types not listed here, such as NVARCHAR(10), BIGINT or FLOAT, all reach the client
            /// as nvarchar(max), whereas SQL Server reports each column's own type and length.
            /// </summary>
            static byte[] TypeInfo(string type) => type switch
            {
                "UNIQUEIDENTIFIER" => new byte[] { 0x24, 16 },
                "DATETIME" => new byte[] { 0x6F, 8 },
                "BIT" => new byte[] { 0x68, 1 },
                "TINYINT" => new byte[] { 0x26, 1 },
                "INT" or "INTEGER" => new byte[] { 0x26, 4 },
                _ => new byte[] { 0xE7, 0xFF, 0xFF }.Concat(Collation).ToArray(),
            };

            static void WriteValue(BinaryWriter w, string type, object value)
            {
                if (value is DBNull)
                {
                    // NULL: the PLP null length for nvarchar(max), a zero length for the others.
                    if (TypeInfo(type)[0] == 0xE7)
                        w.Write(-1L);
                    else
                        w.Write((byte)0);
                    return;
                }

                switch (type)
                {
                    case "UNIQUEIDENTIFIER":
                        w.Write((byte)16);
                        w.Write(Guid.Parse(value.ToString()).ToByteArray());
                        break;
                    case "DATETIME":
                        var date = DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);
                        w.Write((byte)8);
                        w.Write((date.Date - BaseDate).Days);
                        w.Write((uint)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
                        break;
                    case "BIT":
                        w.Write((byte)1);
                        w.Write((byte)(Convert.ToInt64(value) != 0 ? 1 : 0));
                        break;
                    case "TINYINT":
                        w.Write((byte)1);
                        w.Write(Convert.ToByte(value));
                        break;
                    case "INT":
                    case "INTEGER":
                        w.Write((byte)4);
                        w.Write(Convert.ToInt32(value));
                        break;
                    default:
                        // nvarchar(max) travels as PLP: total length, one chunk, terminator.
                        var bytes = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                        w.Write((long)bytes.Length);
                        if (bytes.Length > 0)
                        {
                            w.Write(bytes.Length);
                            w.Write(bytes);
                        }

                        w.Write(0);
                        break;
                }
            }

            static void Done(BinaryWriter w, int status, long count)
            {
                w.Write((byte)0xFD);
                w.Write((ushort)status);
                w.Write((ushort)0);
                w.Write(count);
            }

            static void Error(BinaryWriter w, string message)
            {
                var text = Encoding.Unicode.GetBytes(message);
                w.Write((byte)0xAA);
                w.Write((ushort)(4 + 1 + 1 + 2 + text.Length + 1 + 1 + 4));
                // Every failure raised by this server goes out as error 50000, state 1, severity
                // 16, with the exception's message, so SqlException.Number is 50000 for all of
                // them, whereas SQL Server gives each error its own number and severity.
                w.Write(50000);
                w.Write((byte)1);
                w.Write((byte)16);
                w.Write((ushort)message.Length);
                w.Write(text);
                w.Write((byte)0);
                w.Write((byte)0);
                w.Write(1);
                Done(w, 0x02, 0);
            }

            static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
            {
                w.Write((byte)0xE3);
                w.Write((ushort)(1 + newValue.Length + oldValue.Length));
                w.Write(type);
                w.Write(newValue);
                w.Write(oldValue);
            }

            static byte[] Chars(string s) => new[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();

            static byte[] Bytes(params byte[] b) => new[] { (byte)b.Length }.Concat(b).ToArray();
        }
    }
}
