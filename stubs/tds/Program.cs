// Stand-in for SQL Server: serves the TDS messages that Mono's System.Data.SqlClient sends
// (prelogin without encryption, login, SQL batches) and hands each batch to PostgreSQL after
// rewriting what T-SQL spells differently. One connection at a time; each connection's batches
// run in one PostgreSQL transaction, committed when the client closes the connection and rolled
// back when a statement failed.
// Usage: tds <port> <Npgsql connection string>
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
while (true)
{
    using var client = listener.AcceptTcpClient();
    using var pg = new NpgsqlConnection(args[1]);
    NpgsqlTransaction tx = null;
    bool failed = false;
    try
    {
        var stream = client.GetStream();
        while (true)
        {
            var (type, body) = Tds.ReadMessage(stream);
            var reply = new MemoryStream();
            var w = new BinaryWriter(reply, Encoding.Unicode);
            if (type == 0x12)
            {
                // PRELOGIN: VERSION, then ENCRYPTION = 2 (not supported).
                w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 15, 0, 0, 0, 0, 0, 2 });
            }
            else if (type == 0x10)
            {
                pg.Open();
                tx = pg.BeginTransaction();
                // LOGINACK: interface 1, TDS 7.4, program name, version; then DONE.
                var name = "tds-pg";
                w.Write((byte)0xAD);
                w.Write((ushort)(10 + 2 * name.Length));
                w.Write(new byte[] { 1, 0x74, 0, 0, 4 });
                Tds.BVarChar(w, name);
                w.Write(new byte[] { 15, 0, 0, 0 });
                Tds.Done(w, 0, 0, 0);
            }
            else if (type == 0x01)
            {
                // SQL batch: skip ALL_HEADERS, the text is UTF-16LE.
                int headers = BitConverter.ToInt32(body, 0);
                var sql = Tds.ToPostgres(Encoding.Unicode.GetString(body, headers, body.Length - headers));
                try
                {
                    using var cmd = new NpgsqlCommand(sql, pg, tx);
                    using var rd = cmd.ExecuteReader();
                    do
                    {
                        if (rd.FieldCount > 0) Tds.ResultSet(w, rd);
                    } while (rd.NextResult());
                    int count = rd.RecordsAffected;
                    Tds.Done(w, count >= 0 ? 0x10 : 0, 0xC3, Math.Max(count, 0));
                }
                catch (PostgresException ex)
                {
                    failed = true;
                    Tds.Error(w, ex.MessageText);
                }
            }
            else
            {
                throw new InvalidDataException($"TDS message type {type} is not served");
            }
            Tds.WriteMessage(stream, reply.ToArray());
        }
    }
    catch (Exception ex) when (ex is EndOfStreamException || ex is IOException)
    {
        // The client closed the connection.
    }
    if (tx != null)
    {
        if (failed) tx.Rollback(); else tx.Commit();
    }
}

static class Tds
{
    public static (byte, byte[]) ReadMessage(Stream s)
    {
        var body = new MemoryStream();
        byte[] header = new byte[8];
        do
        {
            s.ReadExactly(header);
            byte[] data = new byte[(header[2] << 8 | header[3]) - 8];
            s.ReadExactly(data);
            body.Write(data);
        } while ((header[1] & 0x01) == 0);
        return (header[0], body.ToArray());
    }

    // Replies go out as tabular-result packets of at most 4096 bytes, the last one marked end of message.
    public static void WriteMessage(Stream s, byte[] data)
    {
        byte id = 1;
        int off = 0;
        do
        {
            int n = Math.Min(4088, data.Length - off);
            bool last = off + n == data.Length;
            s.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, id++, 0 });
            s.Write(data, off, n);
            off += n;
        } while (off < data.Length);
    }

    // [name] becomes "name"; "update T set … from T inner join X on C" becomes "update T set … from X where C".
    public static string ToPostgres(string sql)
    {
        sql = Regex.Replace(sql, @"\[([^\]]*)\]", "\"$1\"");
        return Regex.Replace(sql, @"(update\s+(\S+)\s+set\s.*?\sfrom)\s+\2\s+inner\s+join\s+(\S+)\s+on\s", "$1 $3 where ",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);
    }

    public static void BVarChar(BinaryWriter w, string s)
    {
        w.Write((byte)s.Length);
        w.Write(Encoding.Unicode.GetBytes(s));
    }

    public static void Done(BinaryWriter w, int status, int command, long count)
    {
        w.Write((byte)0xFD);
        w.Write((ushort)status);
        w.Write((ushort)command);
        w.Write(count);
    }

    public static void Error(BinaryWriter w, string message)
    {
        byte[] text = Encoding.Unicode.GetBytes(message);
        w.Write((byte)0xAA);
        w.Write((ushort)(4 + 1 + 1 + 2 + text.Length + 1 + 1 + 4));
        w.Write(50000);
        w.Write((byte)1);
        w.Write((byte)16);
        w.Write((ushort)message.Length);
        w.Write(text);
        w.Write((byte)0);
        w.Write((byte)0);
        w.Write(0);
        Done(w, 0x02, 0, 0);
    }

    // Integer columns go out as INTN, everything else as NVARCHAR text; the set ends with DONE (more, count, SELECT).
    public static void ResultSet(BinaryWriter w, NpgsqlDataReader rd)
    {
        w.Write((byte)0x81);
        w.Write((ushort)rd.FieldCount);
        int[] sizes = new int[rd.FieldCount];
        for (int i = 0; i < rd.FieldCount; i++)
        {
            w.Write(0);
            w.Write((ushort)1);
            int size = sizes[i] = IntSize(rd.GetFieldType(i));
            if (size > 0) w.Write(new byte[] { 0x26, (byte)size });
            else w.Write(new byte[] { 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34 });
            BVarChar(w, rd.GetName(i));
        }
        long rows = 0;
        while (rd.Read())
        {
            rows++;
            w.Write((byte)0xD1);
            for (int i = 0; i < rd.FieldCount; i++)
            {
                int size = sizes[i];
                if (rd.IsDBNull(i))
                {
                    if (size > 0) w.Write((byte)0); else w.Write((ushort)0xFFFF);
                }
                else if (size > 0)
                {
                    w.Write((byte)size);
                    if (size == 4) w.Write(Convert.ToInt32(rd.GetValue(i))); else w.Write(rd.GetInt64(i));
                }
                else
                {
                    object v = rd.GetValue(i);
                    string s = v is DateOnly d ? d.ToString("yyyy-MM-dd") : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
                    byte[] text = Encoding.Unicode.GetBytes(s);
                    w.Write((ushort)text.Length);
                    w.Write(text);
                }
            }
        }
        Done(w, 0x11, 0xC1, rows);
    }

    static int IntSize(Type t)
    {
        return t == typeof(long) ? 8 : t == typeof(int) || t == typeof(short) ? 4 : 0;
    }
}
