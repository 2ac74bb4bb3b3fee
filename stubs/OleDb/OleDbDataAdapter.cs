// Stand-in for System.Data.OleDb.OleDbDataAdapter and OleDbCommandBuilder (Jet OLE DB provider, see
// OleDbConnection.cs). Fill, FillSchema and Update are the framework's DbDataAdapter working through the
// stand-in commands; the builder is the framework's DbCommandBuilder with Jet's ? markers and [] quoting.
using System.Data.Common;

namespace System.Data.OleDb
{
	public sealed class OleDbDataAdapter : DbDataAdapter
	{
		public OleDbDataAdapter() { }

		public OleDbDataAdapter(OleDbCommand selectCommand)
		{
			SelectCommand = selectCommand;
		}

		public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
			: this(new OleDbCommand(selectCommandText, selectConnection)) { }

		public new OleDbCommand SelectCommand
		{
			get { return (OleDbCommand)base.SelectCommand; }
			set { base.SelectCommand = value; }
		}

		public new OleDbCommand InsertCommand
		{
			get { return (OleDbCommand)base.InsertCommand; }
			set { base.InsertCommand = value; }
		}

		public new OleDbCommand UpdateCommand
		{
			get { return (OleDbCommand)base.UpdateCommand; }
			set { base.UpdateCommand = value; }
		}

		public new OleDbCommand DeleteCommand
		{
			get { return (OleDbCommand)base.DeleteCommand; }
			set { base.DeleteCommand = value; }
		}
	}

	/// <summary>
	/// The client takes the commands from Get…Command and sets them on the adapter itself, so no row-updating
	/// hook is installed. UPDATE and DELETE find the row by its primary key alone.
	/// </summary>
	public sealed class OleDbCommandBuilder : DbCommandBuilder
	{
		public OleDbCommandBuilder(OleDbDataAdapter adapter)
		{
			QuotePrefix = "[";
			QuoteSuffix = "]";
			ConflictOption = ConflictOption.OverwriteChanges;
			DataAdapter = adapter;
		}

		public new OleDbCommand GetInsertCommand() { return (OleDbCommand)base.GetInsertCommand(); }
		public new OleDbCommand GetUpdateCommand() { return (OleDbCommand)base.GetUpdateCommand(); }
		public new OleDbCommand GetDeleteCommand() { return (OleDbCommand)base.GetDeleteCommand(); }

		protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause) { }
		protected override string GetParameterName(int parameterOrdinal) { return "p" + parameterOrdinal; }
		protected override string GetParameterName(string parameterName) { return parameterName; }
		protected override string GetParameterPlaceholder(int parameterOrdinal) { return "?"; }
		protected override void SetRowUpdatingHandler(DbDataAdapter adapter) { }
	}
}
