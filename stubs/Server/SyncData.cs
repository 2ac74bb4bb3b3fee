// Stand-in for the simulation server's data sync (../shared/notes/protocol-db.md §3; the client's side is
// Common/SyncDatabase.cs): SimServer hands each SyncDatabase request (32856) to Answer(). Request:
// String1 the table, String2 the newest sync time of the client's rows ("" for none), Int1 how many
// rows of the table the client holds for the account. Reply 32857:
//   Int3 -1         nothing newer: the table is up to date (it also ends the pages of M00)
//   Int0 0          Bytes0 the newer rows, a DataSet serialized by BinaryFormatter and packed with
//                   zlib, Int1 its unpacked size; M00 comes in pages of PageSize rows (rows of one
//                   sync time stay together), the client asking again after each page; String0 ""
//                   (else the client first deletes its rows whose sync time is String0, column String1)
//   Int3 -2 too     the client's rows are not the server's older rows (its count differs): it
//                   deletes its rows of the table and takes all of them
//   Int0 1          an error (String0 says which)
// The rows are in the client's own schema (003_SydeliaSimTradeV4Client/db/schema.sql, copied beside
// the program) filled from syncdata.sql and then each area's syncdata-<area>.sql, in an in-memory SQLite database (Db; the other requests'
// answers may write to it). A table holds the rows whose {T}01 is the account id, but A04 (the
// account's row and the institutions, A0402 > 2) and B02, B04, B11 (shared). Each column has the
// CLR type the client's Jet stand-in gives it (stubs/OleDb), so the client can copy ItemArray.
// A table can be made to fail, from the server's command line or by setting the fields:
//   --sync-fail TABLE   answers that table with an error
//   --sync-mute TABLE   gives that table no answer (the client waits for it)
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Mono.Data.Sqlite;
using Sydelia.March.Message.Binary;

namespace Sydelia.StandInServer
{
	public class SyncData
	{
		public const int PageSize = 3;
		// The synced tables and, after each, its sync time column (Common/SyncDatabase.cs).
		private const string Tables = " A04 A0440 A08 A0806R A09 A0902R A10 A1016 A11 A1110R M00 M0017 M01 M0112 M02 M0203 C02 C0220 B04 B0425 R01 R0110 B11 B1109 B02 B0219 ";

		public readonly DbConnection Db = new SqliteConnection("Data Source=:memory:");
		public string FailTable = "", MuteTable = "";

		public SyncData()
		{
			string folder = Path.GetDirectoryName(typeof(SyncData).Assembly.Location);
			Db.Open();
			string[] areas = Directory.GetFiles(folder, "syncdata-*.sql");
			Array.Sort(areas, StringComparer.Ordinal);
			foreach (string file in new string[] { "schema.sql", "syncdata.sql" }.Concat(areas))
			{
				using (SqliteCommand command = new SqliteCommand(File.ReadAllText(Path.Combine(folder, file)), (SqliteConnection)Db))
					command.ExecuteNonQuery();
			}
			string[] args = Environment.GetCommandLineArgs();
			for (int i = 1; i + 1 < args.Length; i++)
			{
				if (args[i] == "--sync-fail")
					FailTable = args[i + 1];
				if (args[i] == "--sync-mute")
					MuteTable = args[i + 1];
			}
		}

		// The reply to the request of the account user, or null for none.
		public CommonMessage Answer(CommonMessage request, string user)
		{
			string table = request.String1;
			CommonMessage reply = new CommonMessage(32857);
			int at = Tables.IndexOf(" " + table + " ");
			if (table == MuteTable)
			{
				Console.WriteLine("sync: {0} {1}: no answer", user, table);
				return null;
			}
			if (table == FailTable || table == null || table.Length != 3 || at < 0)
			{
				Console.WriteLine("sync: {0} {1}: error", user, table);
				reply.Int0 = 1;
				reply.String0 = "不能同步表 " + table;
				return reply;
			}
			string column = Tables.Substring(at + 5).Split(' ')[0];
			string newest = request.String2 == "" ? "" : DateTime.Parse(request.String2, CultureInfo.InvariantCulture).ToString("yyyy-MM-dd HH:mm:ss.fff");
			string owner = table == "A04" ? "(A0401 = @user OR A0402 > 2)" : table[0] == 'B' ? "1 = 1" : table + "01 = @user";

			lock (Db)
			{
				// The client's rows must be the server's rows up to its newest time; if not, it gets all.
				bool replace;
				using (SqliteCommand count = Query("SELECT COUNT(*) FROM " + table + " WHERE " + table + "01 = @user AND " + column + " <= @time", user, newest))
					replace = Convert.ToInt32(count.ExecuteScalar()) != request.Int1;
				if (replace)
					newest = "";
				DataTable rows = new DataTable(table);
				using (SqliteCommand select = Query("SELECT * FROM " + table + " WHERE " + owner + " AND " + column + " > @time ORDER BY " + column, user, newest))
				using (SqliteDataReader reader = select.ExecuteReader())
				{
					for (int i = 0; i < reader.FieldCount; i++)
						rows.Columns.Add(reader.GetName(i), ClrType(reader.GetDataTypeName(i)));
					int sync = reader.GetOrdinal(column);
					object[] values = new object[reader.FieldCount];
					while (reader.Read())
					{
						for (int i = 0; i < values.Length; i++)
							values[i] = reader.IsDBNull(i) ? DBNull.Value : Convert.ChangeType(reader.GetValue(i), rows.Columns[i].DataType, CultureInfo.InvariantCulture);
						if (table == "M00" && rows.Rows.Count >= PageSize && !values[sync].Equals(rows.Rows[rows.Rows.Count - 1][sync]))
							break;
						rows.Rows.Add(values);
					}
				}
				Console.WriteLine("sync: {0} {1} since '{2}': {3} rows{4}", user, table, newest, rows.Rows.Count, replace ? ", replacing" : "");
				if (rows.Rows.Count == 0 && !replace)
				{
					reply.Int3 = -1;
					return reply;
				}
				DataSet set = new DataSet();
				set.Tables.Add(rows);
				MemoryStream serialized = new MemoryStream();
				new BinaryFormatter().Serialize(serialized, set);
				reply.Bytes0 = Zlib(serialized.ToArray());
				reply.Int1 = (int)serialized.Length;
				reply.Int3 = replace ? -2 : 0;
				reply.String0 = "";
				return reply;
			}
		}

		private SqliteCommand Query(string sql, string user, string time)
		{
			SqliteCommand command = new SqliteCommand(sql, (SqliteConnection)Db);
			command.Parameters.AddWithValue("@user", user);
			command.Parameters.AddWithValue("@time", time);
			return command;
		}

		// The CLR type of a schema.sql column type, as stubs/OleDb/OleDbDataReader.cs gives it.
		private static Type ClrType(string declared)
		{
			switch (declared)
			{
				case "INTEGER": return typeof(int);
				case "DOUBLE": return typeof(double);
				case "DATETIME": return typeof(DateTime);
				case "BLOB": return typeof(byte[]);
				default: return typeof(string);
			}
		}

		// The zlib format (RFC 1950) that the client's uncompress reads: header, deflate, Adler-32.
		private static byte[] Zlib(byte[] data)
		{
			MemoryStream packed = new MemoryStream();
			packed.WriteByte(0x78);
			packed.WriteByte(0x9C);
			using (DeflateStream deflate = new DeflateStream(packed, CompressionMode.Compress, true))
				deflate.Write(data, 0, data.Length);
			uint a = 1, b = 0;
			foreach (byte x in data)
			{
				a = (a + x) % 65521;
				b = (b + a) % 65521;
			}
			packed.Write(new byte[] { (byte)(b >> 8), (byte)b, (byte)(a >> 8), (byte)a }, 0, 4);
			return packed.ToArray();
		}
	}
}
