// A small replacement of the score server (see README), not SQL Server: it speaks the part of SQL Server's wire protocol
// (TDS 7.4) that System.Data.SqlClient uses for DataAccess.Connector, on 127.0.0.1 only, and hands every statement to SQLite.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
    public class ScoreServer : IDisposable
    {
        // Latin1 collation, code page 1252
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        readonly TcpListener listener;
        readonly string connection;

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>Serves the scores kept in the SQLite file, making the table of scores.sql when the file has none.</summary>
        public ScoreServer(int port, string databaseFile)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            connection = new SqliteConnectionStringBuilder { DataSource = databaseFile }.ToString();
            using (var db = new SqliteConnection(connection))
            {
                db.Open();
                var exists = db.CreateCommand();
                exists.CommandText = "SELECT count(*) FROM sqlite_master WHERE name = 'scores'";
                if ((long)exists.ExecuteScalar() == 0)
                {
                    var create = db.CreateCommand();
                    using (var schema = new StreamReader(typeof(ScoreServer).Assembly.GetManifestResourceStream("scores.sql")))
                        create.CommandText = Regex.Replace(schema.ReadToEnd(), @"INT\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
                    create.ExecuteNonQuery();
                }
            }
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            using (var server = new ScoreServer(args.Length > 0 ? int.Parse(args[0]) : 1433, args.Length > 1 ? args[1] : "scores.db"))
            {
                Console.WriteLine($"Score server stand-in listening on 127.0.0.1,{server.Port}");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose() => listener.Stop();

        void Accept()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            using (var db = new SqliteConnection(connection))
            {
                db.Open();
                int packetSize = 4096;
                try
                {
                    while (true)
                    {
                        var (type, message) = Receive(stream);
                        var reply = new BinaryWriter(new MemoryStream());
                        switch (type)
                        {
                            case 0x12: // PRELOGIN: version 11.0, encryption not supported
                                reply.Write(new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 11, 0, 0, 0, 0, 0, 2 });
                                break;
                            case 0x10: // LOGIN7
                                // Any login is accepted without checking user or password, unlike
                                // SQL Server, which authenticates it; only the packet size the
                                // client asks for is kept.
                                packetSize = BitConverter.ToInt32(message, 8);
                                reply.Write(new byte[] { 0xE3, 8, 0, 7, 5 });
                                reply.Write(Collation);
                                reply.Write((byte)0);
                                var name = Encoding.Unicode.GetBytes("ScoreServer");
                                reply.Write((byte)0xAD);
                                reply.Write((ushort)(10 + name.Length));
                                reply.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte)(name.Length / 2) });
                                reply.Write(name);
                                reply.Write(new byte[] { 11, 0, 0, 0 });
                                Done(reply, 0, 0);
                                break;
                            case 0x01: // SQL batch
                                var skip = BitConverter.ToInt32(message, 0);
                                Execute(db, Encoding.Unicode.GetString(message, skip, message.Length - skip), new List<(string, object)>(), reply);
                                break;
                            case 0x03: // RPC: sp_executesql
                                var parameters = ReadParameters(message);
                                // Whatever procedure the RPC names, its first parameter is run as
                                // the statement and the declarations are skipped; SQL Server would
                                // run the named procedure.
                                Execute(db, (string)parameters[0].Item2, parameters.Skip(2).ToList(), reply);
                                break;
                            case 0x06: // attention
                                Done(reply, 0x20, 0);
                                break;
                        }
                        Send(stream, ((MemoryStream)reply.BaseStream).ToArray(), packetSize);
                    }
                }
                catch (Exception e) when (e is IOException || e is EndOfStreamException) { }
            }
        }

        static (int, byte[]) Receive(Stream stream)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            do
            {
                stream.ReadExactly(header);
                var body = new byte[(header[2] << 8 | header[3]) - 8];
                stream.ReadExactly(body);
                message.Write(body);
            } while ((header[1] & 0x01) == 0);
            return (header[0], message.ToArray());
        }

        static void Send(Stream stream, byte[] data, int packetSize)
        {
            int offset = 0;
            byte id = 1;
            do
            {
                int length = Math.Min(packetSize - 8, data.Length - offset);
                bool last = offset + length == data.Length;
                // The SPID field of each packet header is always 0, where SQL Server puts the
                // session's id.
                stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, id++, 0 });
                stream.Write(data, offset, length);
                offset += length;
            } while (offset < data.Length);
        }

        /// <summary>The parameters of an RPC, in order: the statement, its declarations, then the named values.</summary>
        static List<(string, object)> ReadParameters(byte[] m)
        {
            int p = BitConverter.ToInt32(m, 0);
            int procName = BitConverter.ToUInt16(m, p);
            p += (procName == 0xFFFF ? 4 : 2 + procName * 2) + 2;
            var parameters = new List<(string, object)>();
            while (p < m.Length)
            {
                var name = Encoding.Unicode.GetString(m, p + 1, m[p] * 2);
                p += 1 + m[p] * 2 + 1;
                var type = m[p++];
                object value = null;
                if (type == 0x26) // INTN
                {
                    int length = m[++p];
                    long number = 0;
                    for (int i = length - 1; i >= 0; i--) number = number << 8 | m[p + 1 + i];
                    if (length > 0) value = number;
                    p += 1 + length;
                }
                else // NVARCHAR (0xE7) or VARCHAR (0xA7): max length, collation, length, bytes
                {
                    int length = BitConverter.ToUInt16(m, p + 7);
                    p += 9;
                    if (length != 0xFFFF)
                    {
                        value = (type == 0xE7 ? Encoding.Unicode : Encoding.GetEncoding(1252)).GetString(m, p, length);
                        p += length;
                    }
                }
                parameters.Add((name, value));
            }
            return parameters;
        }

        /// <summary>Runs the statement on SQLite, TOP n made LIMIT n, and writes its rows and count, or its error.</summary>
        static void Execute(SqliteConnection db, string sql, List<(string, object)> parameters, BinaryWriter reply)
        {
            var result = new BinaryWriter(new MemoryStream());
            try
            {
                var command = db.CreateCommand();
                command.CommandText = Regex.Replace(sql, @"\bTOP\s+(\d+)\s+(.*)$", "$2 LIMIT $1", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                foreach (var (name, value) in parameters) command.Parameters.AddWithValue(name, value ?? DBNull.Value);
                using (var reader = command.ExecuteReader())
                {
                    long rows = 0;
                    var integer = Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetDataTypeName(i).ToUpperInvariant().Contains("INT")).ToArray();
                    if (reader.FieldCount > 0)
                    {
                        result.Write((byte)0x81);
                        result.Write((ushort)reader.FieldCount);
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            result.Write(0u);
                            result.Write((ushort)1); // nullable
                            // Every integer column goes out as an 8-byte INTN and every other
                            // column as NVARCHAR(8000), unlike SQL Server, which describes each
                            // column by its own type.
                            if (integer[i]) result.Write(new byte[] { 0x26, 8 });
                            else { result.Write((byte)0xE7); result.Write((ushort)8000); result.Write(Collation); }
                            var name = Encoding.Unicode.GetBytes(reader.GetName(i));
                            result.Write((byte)(name.Length / 2));
                            result.Write(name);
                        }
                        while (reader.Read())
                        {
                            rows++;
                            result.Write((byte)0xD1);
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (reader.IsDBNull(i)) { if (integer[i]) result.Write((byte)0); else result.Write((ushort)0xFFFF); }
                                else if (integer[i]) { result.Write((byte)8); result.Write(reader.GetInt64(i)); }
                                else
                                {
                                    var text = Encoding.Unicode.GetBytes(reader.GetString(i));
                                    result.Write((ushort)text.Length);
                                    result.Write(text);
                                }
                            }
                        }
                    }
                    Done(result, 0x10, reader.FieldCount > 0 ? rows : reader.RecordsAffected);
                }
                reply.Write(((MemoryStream)result.BaseStream).ToArray());
            }
            catch (SqliteException e)
            {
                var text = Encoding.Unicode.GetBytes(e.Message);
                reply.Write((byte)0xAA);
                reply.Write((ushort)(14 + text.Length));
                // Every SQLite error is sent as error number 50000 with class 16, unlike SQL
                // Server, which gives each error its own number and severity.
                reply.Write(50000);
                reply.Write(new byte[] { 1, 16 }); // state, class
                reply.Write((ushort)(text.Length / 2));
                reply.Write(text);
                reply.Write(new byte[] { 0, 0 }); // server and procedure names
                reply.Write(0);
                Done(reply, 0x02, 0);
            }
        }

        static void Done(BinaryWriter w, ushort status, long count)
        {
            w.Write((byte)0xFD);
            w.Write(status);
            w.Write((ushort)0);
            w.Write(count);
        }
    }
}
