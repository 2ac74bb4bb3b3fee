// Stand-in for the Jet OLE DB provider (Provider=Microsoft.Jet.OLEDB.4.0) behind System.Data.OleDb, which
// Mono does not implement ("OleDb is not implemented"). Compiled into the client and the logger; a source type wins over
// the framework's (warning CS0436). Only the members the client uses, handing on to SQLite through
// Mono.Data.Sqlite. The Jet SQL dialect is rewritten for SQLite in JetSql.cs.
//
// What the database file (the schema writer) must follow:
// - File: the connection string's "Data Source" is the SQLite file, relative to the current directory as
//   with Jet. It must exist: Open fails on a missing file, as Jet does. Other keys (Provider, ...) are ignored.
// - Column types: the reader gives each column the CLR type Jet would, by the type name declared in the schema:
//     INTEGER, INT, LONG, COUNTER, AUTOINCREMENT -> Int32     SMALLINT, SHORT -> Int16     TINYINT, BYTE -> Byte
//     BIGINT -> Int64                                       BIT, BOOLEAN, YESNO, LOGICAL -> Boolean
//     DATETIME, DATE, TIME -> DateTime                      CURRENCY, MONEY, DECIMAL, NUMERIC -> Decimal
//     DOUBLE, FLOAT, REAL -> Double                         TEXT, VARCHAR(n), CHAR(n), MEMO, LONGTEXT -> String
//     BLOB, VARBINARY, BINARY, IMAGE, LONGBINARY, OLEOBJECT -> Byte[]
//   Expressions and columns of other types: by the first row's stored value: a number -> Double, text -> String,
//   a blob -> Byte[]. Write text columns as TEXT or VARCHAR(n) (SQLite gives MEMO numeric affinity).
// - Dates are kept as text 'yyyy-MM-dd HH:mm:ss[.fff]' (what a Date parameter writes), so they compare in order.
// - Text comparison is case-insensitive in Jet. Nothing is rewritten for it: declare text columns
//   COLLATE NOCASE so that =, <>, IN, ORDER BY and DISTINCT ignore case (LIKE already does for ASCII).
// - Tables that are filled with FillSchema and updated through OleDbCommandBuilder need a PRIMARY KEY.
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbConnection : DbConnection
	{
		private string _connectionString = "";

		internal SqliteConnection Inner;

		public OleDbConnection() { }

		public OleDbConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public override string ConnectionString
		{
			get { return _connectionString; }
			set { _connectionString = value ?? ""; }
		}

		/// <summary>The "Data Source" of the connection string: the database file.</summary>
		public override string DataSource
		{
			get
			{
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
				builder.ConnectionString = _connectionString;
				object file;
				return builder.TryGetValue("Data Source", out file) ? ((string)file).Replace('\\', Path.DirectorySeparatorChar) : "";
			}
		}

		public override string Database { get { return ""; } }

		public override string ServerVersion { get { return Inner.ServerVersion; } }

		public override ConnectionState State { get { return Inner == null ? ConnectionState.Closed : Inner.State; } }

		public override void Open()
		{
			if (State == ConnectionState.Open) throw new InvalidOperationException("The connection is already open.");
			SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
			builder.DataSource = DataSource;
			builder.FailIfMissing = true;
			Inner = new SqliteConnection(builder.ToString());
			Inner.Open();
		}

		public override void Close()
		{
			if (Inner != null)
			{
				Inner.Dispose();
				Inner = null;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) Close();
			base.Dispose(disposing);
		}

		public new OleDbCommand CreateCommand()
		{
			return new OleDbCommand(null, this);
		}

		protected override DbCommand CreateDbCommand()
		{
			return CreateCommand();
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			return Inner.BeginTransaction(isolationLevel);
		}

		public override void ChangeDatabase(string databaseName)
		{
			throw new NotSupportedException();
		}
	}
}
