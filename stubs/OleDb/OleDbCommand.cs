// Stand-in for System.Data.OleDb.OleDbCommand (Jet OLE DB provider, see OleDbConnection.cs): runs the
// command's Jet SQL on SQLite. Parameters are bound by position, as OLE DB does: the n-th marker
// (? or @name) in the text takes the n-th parameter, whatever its name.
using System.Data.Common;
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbCommand : DbCommand
	{
		private readonly OleDbParameterCollection _parameters = new OleDbParameterCollection();

		public OleDbCommand() : this(null, null) { }

		public OleDbCommand(string cmdText) : this(cmdText, null) { }

		public OleDbCommand(string cmdText, OleDbConnection connection)
		{
			CommandText = cmdText;
			Connection = connection;
			CommandTimeout = 30;
			CommandType = CommandType.Text;
			UpdatedRowSource = UpdateRowSource.Both;
		}

		public override string CommandText { get; set; }
		public override int CommandTimeout { get; set; }
		public override CommandType CommandType { get; set; }
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }
		public new OleDbConnection Connection { get; set; }
		public new OleDbParameterCollection Parameters { get { return _parameters; } }

		protected override DbConnection DbConnection
		{
			get { return Connection; }
			set { Connection = (OleDbConnection)value; }
		}

		protected override DbParameterCollection DbParameterCollection { get { return _parameters; } }

		protected override DbTransaction DbTransaction { get; set; }

		public override void Cancel() { }

		public override void Prepare() { }

		protected override DbParameter CreateDbParameter()
		{
			return new OleDbParameter();
		}

		public override int ExecuteNonQuery()
		{
			using (SqliteCommand command = ToSqlite())
			{
				return command.ExecuteNonQuery();
			}
		}

		public override object ExecuteScalar()
		{
			using (DbDataReader reader = ExecuteDbDataReader(CommandBehavior.Default))
			{
				return reader.Read() ? reader.GetValue(0) : null;
			}
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			return new OleDbDataReader(ToSqlite(), behavior);
		}

		// The SQLite command: the text rewritten from Jet, its markers named @p0, @p1, ... in order.
		private SqliteCommand ToSqlite()
		{
			object[] values = new object[_parameters.Count];
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = _parameters[i].BoundValue();
				// A date is kept as text 'yyyy-MM-dd HH:mm:ss[.fff]' (OleDbConnection.cs), so that dates compare in order.
				if (values[i] is DateTime)
					values[i] = ((DateTime)values[i]).ToString(((DateTime)values[i]).Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
			}
			int markers;
			SqliteCommand command = new SqliteCommand(JetSql.ToSqlite(CommandText, values, out markers),
				Connection == null ? null : Connection.Inner);
			command.CommandTimeout = CommandTimeout;
			for (int i = 0; i < markers; i++)
				command.Parameters.AddWithValue("@p" + i, values[i]);
			return command;
		}
	}
}
