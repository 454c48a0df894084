// Stands in for SQL Server: a small TDS 7.4 listener on 127.0.0.1 that answers what SqlClient sends for the
// DAL's calls and does the real work in SQLite. Usage: SqlServer <port> <database script>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

class SqlError : Exception
{
    public int Number;
    public SqlError(int number, string message) : base(message) { Number = number; }
}

class Proc
{
    public string Name, Body;
    public List<string> Params;
}

class Table
{
    public List<(string Name, char Kind, byte Precision, byte Scale)> Columns = new List<(string, char, byte, byte)>();
    public List<object[]> Rows = new List<object[]>();
}

static class Program
{
    static readonly SqliteConnection Db = new SqliteConnection("Data Source=:memory:");
    static readonly Dictionary<string, Proc> Procs = new Dictionary<string, Proc>(StringComparer.OrdinalIgnoreCase);
    static readonly CultureInfo Us = CultureInfo.GetCultureInfo("en-US");
    static readonly DateTime Epoch = new DateTime(1900, 1, 1);
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // SQL_Latin1_General_CP1_CI_AS

    static void Main(string[] args)
    {
        Db.Open();
        foreach (var batch in Regex.Split(File.ReadAllText(args[1]), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
        {
            var m = Regex.Match(batch, @"\bcreate\s+proc(?:edure)?\s+(?:dbo\.)?(\w+)(.*?)\bas\b(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (m.Success)
                Procs[m.Groups[1].Value] = new Proc { Name = m.Groups[1].Value, Body = m.Groups[3].Value, Params = Regex.Matches(m.Groups[2].Value, @"@\w+").Select(p => p.Value).ToList() };
            else if (batch.Trim().Length > 0)
                Exec(batch, new Dictionary<string, object>());
        }
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient client)
    {
        using var stream = client.GetStream();
        try
        {
            while (true)
            {
                var (type, msg) = Receive(stream);
                var ms = new MemoryStream();
                var w = new BinaryWriter(ms);
                // Every connection shares one in-memory SQLite connection under this lock, so
                // requests run one at a time. SQL Server runs sessions concurrently.
                lock (Db)
                {
                    if (type == 0x12) PreLogin(w);
                    else if (type == 0x10) Login(w);
                    else if (type == 0x01) Batch(w, msg);
                    else if (type == 0x03) Rpc(w, msg);
                    else Done(w, 0xFD, 0x20, 0, 0);   // ATTENTION acknowledged
                }
                Send(stream, ms.ToArray());
            }
        }
        catch (IOException) { }
        client.Close();
    }

    // A message is one or more packets: an 8-byte header (type, status, big-endian length, ...) and data, the last with status bit 1.
    static (byte, byte[]) Receive(Stream s)
    {
        var data = new MemoryStream();
        var header = new byte[8];
        do
        {
            s.ReadExactly(header);
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            s.ReadExactly(body);
            data.Write(body);
        } while ((header[1] & 1) == 0);
        return (header[0], data.ToArray());
    }

    static void Send(Stream s, byte[] data)
    {
        int offset = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(4088, data.Length - offset);
            bool last = offset + n == data.Length;
            s.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, id++, 0 });
            s.Write(data, offset, n);
            offset += n;
        } while (offset < data.Length);
    }

    static void PreLogin(BinaryWriter w)
    {
        // VERSION, ENCRYPTION (2: not supported), INSTOPT, MARS (off)
        byte[] tokens = { 0, 1, 2, 4 };
        byte[][] values = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
        int offset = tokens.Length * 5 + 1;
        for (int i = 0; i < tokens.Length; i++)
        {
            w.Write(tokens[i]);
            w.Write(new byte[] { (byte)(offset >> 8), (byte)offset, 0, (byte)values[i].Length });
            offset += values[i].Length;
        }
        w.Write((byte)0xFF);
        foreach (var v in values) w.Write(v);
    }

    /// <summary>
    /// Accepts any login without reading the message, so user name, password and database are never
    /// checked, unlike SQL Server.
    /// </summary>
    static void Login(BinaryWriter w)
    {
        w.Write((byte)0xE3);   // ENVCHANGE: the default collation
        w.Write((ushort)8);
        w.Write((byte)7);
        w.Write((byte)5);
        w.Write(Collation);
        w.Write((byte)0);
        string name = "SQL Server stand-in";
        w.Write((byte)0xAD);   // LOGINACK for TDS 7.4
        w.Write((ushort)(10 + name.Length * 2));
        w.Write((byte)1);
        w.Write(new byte[] { 0x74, 0, 0, 4 });
        BVarChar(w, name);
        w.Write(new byte[] { 16, 0, 0, 0 });
        Done(w, 0xFD, 0, 0, 0);
    }

    static void Batch(BinaryWriter w, byte[] msg)
    {
        int start = BitConverter.ToInt32(msg, 0);   // past ALL_HEADERS
        string sql = Encoding.Unicode.GetString(msg, start, msg.Length - start);
        var name = Regex.Match(sql, @"^\s*(\w+)\s*$");
        try
        {
            // A batch that is nothing but a procedure's name runs that procedure.
            var results = name.Success && Procs.TryGetValue(name.Groups[1].Value, out var proc)
                ? Call(proc, new List<(string, bool, object)>())
                : Exec(sql, new Dictionary<string, object>());
            Results(w, results, 0xFD);
            if (results.Count == 0) Done(w, 0xFD, 0, 0, 0);
        }
        catch (Exception e)
        {
            Error(w, e, "");
            Done(w, 0xFD, 2, 0, 0);
        }
    }

    static void Rpc(BinaryWriter w, byte[] msg)
    {
        string procName = "";
        try
        {
            int p = BitConverter.ToInt32(msg, 0);   // past ALL_HEADERS
            int nameLength = BitConverter.ToUInt16(msg, p);
            p += 2;
            if (nameLength == 0xFFFF)   // a procedure id; SqlClient sends 10, sp_executesql
            {
                // Only procedure id 10 is handled. Any other id becomes a "#" name that then fails
                // with 2812, whereas SQL Server runs its other built-in procedure ids.
                procName = BitConverter.ToUInt16(msg, p) == 10 ? "sp_executesql" : "#" + BitConverter.ToUInt16(msg, p);
                p += 2;
            }
            else
            {
                procName = Encoding.Unicode.GetString(msg, p, nameLength * 2);
                p += nameLength * 2;
            }
            p += 2;   // option flags
            var args = new List<(string Name, bool Default, object Value)>();
            while (p < msg.Length)
            {
                int length = msg[p++];
                string name = Encoding.Unicode.GetString(msg, p, length * 2);
                p += length * 2;
                bool isDefault = (msg[p++] & 2) != 0;   // a null Value is sent as 'default'
                args.Add((name, isDefault, ReadValue(msg, ref p)));
            }
            List<object> results;
            if (procName.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                string sql = (string)args[0].Value, declared = args.Count > 1 ? (string)args[1].Value : "";
                var values = new Dictionary<string, object>();
                foreach (Match d in Regex.Matches(declared, @"@\w+"))
                {
                    var arg = args.Skip(2).FirstOrDefault(a => a.Name.Equals(d.Value, StringComparison.OrdinalIgnoreCase));
                    if (arg.Name == null || arg.Default)
                        throw new SqlError(8178, $"The parameterized query '({declared}){sql}' expects the parameter '{d.Value}', which was not supplied.");
                    values[d.Value] = arg.Value;
                }
                results = Exec(sql, values);
            }
            else if (Procs.TryGetValue(procName, out var proc))
                results = Call(proc, args);
            else
                throw new SqlError(2812, $"Could not find stored procedure '{procName}'.");
            Results(w, results, 0xFF);
            w.Write((byte)0x79);   // RETURNSTATUS 0
            w.Write(0);
            Done(w, 0xFE, 0, 0, 0);
        }
        catch (Exception e)
        {
            Error(w, e, procName);
            Done(w, 0xFE, 2, 0, 0);
        }
    }

    static List<object> Call(Proc proc, List<(string Name, bool Default, object Value)> args)
    {
        foreach (var a in args)
            if (!proc.Params.Contains(a.Name, StringComparer.OrdinalIgnoreCase))
                throw new SqlError(8145, $"{a.Name} is not a parameter for procedure {proc.Name}.");
        var values = new Dictionary<string, object>();
        foreach (var p in proc.Params)
        {
            var arg = args.FirstOrDefault(a => a.Name.Equals(p, StringComparison.OrdinalIgnoreCase));
            // Defaults declared in a procedure are ignored, so every parameter must be sent. SQL
            // Server lets a parameter that has a default be left out.
            if (arg.Name == null || arg.Default)
                throw new SqlError(201, $"Procedure or function '{proc.Name}' expects parameter '{p}', which was not supplied.");
            values[p] = arg.Value;
        }
        return Exec(proc.Body, values);
    }

    // Runs T-SQL in SQLite: each result set becomes a Table, and the rows that statements changed a count.
    static List<object> Exec(string sql, Dictionary<string, object> values)
    {
        // The T-SQL goes to SQLite with only these rewrites, so statements SQLite cannot parse
        // fail here even where SQL Server accepts them.
        sql = Regex.Replace(sql, @"\bint\s+identity\s*\(\s*1\s*,\s*1\s*\)\s+primary\s+key", "integer primary key", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\b(decimal|numeric)\s*\(\s*(\d+)\s*,\s*(\d+)\s*\)", "decimal_$2_$3", RegexOptions.IgnoreCase);   // SQLite reports no (p,s)
        // Every quoted literal that looks like a date is rewritten as sortable date text, even
        // where SQL Server would keep it as the string written.
        sql = Regex.Replace(sql, @"'([^']*)'", m => "'" + ToSqlite(m.Groups[1].Value) + "'");
        using var cmd = Db.CreateCommand();
        cmd.CommandText = sql;
        foreach (var v in values)
            cmd.Parameters.AddWithValue(v.Key, v.Value == null ? DBNull.Value : ToSqlite(v.Value));
        var results = new List<object>();
        using var reader = cmd.ExecuteReader();
        do
        {
            if (reader.FieldCount == 0) continue;
            var table = new Table();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                // i: int, b: bit, d: datetime, m: decimal, v: varchar, n: nvarchar (any other type)
                string type = reader.GetDataTypeName(i).ToLowerInvariant();
                var ps = Regex.Match(type, @"^(?:decimal|numeric)(?:_(\d+)_(\d+))?$");
                char kind = type.StartsWith("int") ? 'i' : type == "bit" ? 'b' : type == "datetime" ? 'd' : ps.Success ? 'm' : type == "varchar" ? 'v' : 'n';
                table.Columns.Add((reader.GetName(i), kind, byte.Parse(ps.Groups[1].Success ? ps.Groups[1].Value : "18"), byte.Parse(ps.Groups[2].Success ? ps.Groups[2].Value : "0")));
            }
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                for (int i = 0; i < row.Length; i++) row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                table.Rows.Add(row);
            }
            results.Add(table);
        } while (reader.NextResult());
        if (reader.RecordsAffected >= 0) results.Add(reader.RecordsAffected);
        return results;
    }

    // Dates are kept as sortable text; a string that SQL Server (us_english) would read as a datetime is turned into the same.
    static object ToSqlite(object value)
    {
        if (value is DateTime d) return d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        if (value is string s && Regex.IsMatch(s, @"^\s*\d{1,4}[-/.]\d{1,2}[-/.]\d{1,4}(\s+\d{1,2}:\d{2}(:\d{2}(\.\d+)?)?(\s*[AP]M)?)?\s*$", RegexOptions.IgnoreCase)
            && DateTime.TryParse(s, Us, DateTimeStyles.None, out d))
            return ToSqlite(d);
        return value;
    }

    static object ReadValue(byte[] msg, ref int p)
    {
        byte type = msg[p++];
        if (type == 0xE7)   // NVARCHAR: max length, collation, then a 2-byte length (0xFFFF for null)
        {
            p += 7;
            int n = BitConverter.ToUInt16(msg, p);
            p += 2;
            if (n == 0xFFFF) return null;
            p += n;
            return Encoding.Unicode.GetString(msg, p - n, n);
        }
        byte[] info = { type, msg[p++], 0, 0 };
        if (type == 0x6C)   // NUMERICN, as SqlClient sends a decimal: precision and scale
        {
            info[2] = msg[p++];
            info[3] = msg[p++];
        }
        int length = msg[p++];
        int at = p;
        p += length;
        if (length == 0) return null;
        switch (type)
        {
            case 0x26:   // INTN, as SqlClient sends an int
                return BitConverter.ToInt32(msg, at);
            case 0x6F:   // DATETIMN: days since 1900 and 1/300 seconds
                return Epoch.AddDays(BitConverter.ToInt32(msg, at)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(msg, at + 4) / 0.3));
            case 0x6C:
                var magnitude = new byte[16];
                Array.Copy(msg, at + 1, magnitude, 0, length - 1);
                return new decimal(BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4), BitConverter.ToInt32(magnitude, 8), msg[at] == 0, info[3]);
        }
        // Parameters of any other TDS type are refused here, although SQL Server accepts them.
        throw new SqlError(8009, $"The parameter type 0x{type:X2} is not supported.");
    }

    static void Results(BinaryWriter w, List<object> results, byte doneToken)
    {
        for (int i = 0; i < results.Count; i++)
        {
            ushort more = (ushort)(doneToken == 0xFD && i == results.Count - 1 ? 0 : 1);
            if (results[i] is Table t)
            {
                ColumnMetadata(w, t);
                foreach (var row in t.Rows)
                {
                    w.Write((byte)0xD1);
                    for (int c = 0; c < row.Length; c++) WriteValue(w, t.Columns[c].Kind, t.Columns[c].Scale, row[c]);
                }
                Done(w, doneToken, (ushort)(0x10 | more), 0xC1, t.Rows.Count);
            }
            else
                Done(w, doneToken, (ushort)(0x10 | more), 0xC3, (int)results[i]);
        }
    }

    static void ColumnMetadata(BinaryWriter w, Table t)
    {
        w.Write((byte)0x81);
        w.Write((ushort)t.Columns.Count);
        foreach (var (name, kind, precision, scale) in t.Columns)
        {
            // Every column is reported as nullable, and text columns as 8000 long, rather than
            // with their declared nullability and length.
            w.Write(0);   // user type
            w.Write((ushort)1);   // nullable
            if (kind == 'i') w.Write(new byte[] { 0x26, 4 });
            else if (kind == 'b') w.Write(new byte[] { 0x68, 1 });
            else if (kind == 'd') w.Write(new byte[] { 0x6F, 8 });
            else if (kind == 'm') w.Write(new byte[] { 0x6A, 17, precision, scale });
            else
            {
                w.Write((byte)(kind == 'v' ? 0xA7 : 0xE7));
                w.Write((ushort)8000);
                w.Write(Collation);
            }
            BVarChar(w, name);
        }
    }

    static void WriteValue(BinaryWriter w, char kind, byte scale, object value)
    {
        if (value == null)
        {
            if (kind == 'n' || kind == 'v') w.Write((ushort)0xFFFF);
            else w.Write((byte)0);
        }
        else if (kind == 'n' || kind == 'v')
        {
            var bytes = (kind == 'v' ? Encoding.Latin1 : Encoding.Unicode).GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
            w.Write((ushort)bytes.Length);
            w.Write(bytes);
        }
        else if (kind == 'i')
        {
            w.Write((byte)4);
            w.Write(Convert.ToInt32(value));
        }
        else if (kind == 'b')
        {
            w.Write((byte)1);
            w.Write((byte)(value is string s ? (s.Equals("true", StringComparison.OrdinalIgnoreCase) || s == "1" ? 1 : 0) : Convert.ToInt64(value) != 0 ? 1 : 0));
        }
        else if (kind == 'd')
        {
            var d = DateTime.Parse((string)value, Us);
            w.Write((byte)8);
            w.Write((d.Date - Epoch).Days);
            w.Write((uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3));
        }
        else
        {
            decimal d = Math.Round(Convert.ToDecimal(value, CultureInfo.InvariantCulture), scale);
            var bits = decimal.GetBits(decimal.Truncate(Math.Abs(d) * (decimal)Math.Pow(10, scale)));
            w.Write((byte)17);
            w.Write((byte)(d < 0 ? 0 : 1));
            w.Write(bits[0]);
            w.Write(bits[1]);
            w.Write(bits[2]);
            w.Write(0);
        }
    }

    static void Error(BinaryWriter w, Exception e, string proc)
    {
        string server = "stand-in";
        w.Write((byte)0xAA);
        w.Write((ushort)(14 + (e.Message.Length + server.Length + proc.Length) * 2));
        w.Write(e is SqlError s ? s.Number : 50000);
        w.Write((byte)1);   // state
        w.Write((byte)16);   // class
        w.Write((ushort)e.Message.Length);
        w.Write(Encoding.Unicode.GetBytes(e.Message));
        BVarChar(w, server);
        BVarChar(w, proc);
        w.Write(1);   // line
    }

    static void Done(BinaryWriter w, byte token, ushort status, ushort command, long rows)
    {
        w.Write(token);
        w.Write(status);
        w.Write(command);
        w.Write(rows);
    }

    static void BVarChar(BinaryWriter w, string s)
    {
        w.Write((byte)s.Length);
        w.Write(Encoding.Unicode.GetBytes(s));
    }
}
