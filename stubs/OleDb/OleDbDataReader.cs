// Stand-in for System.Data.OleDb.OleDbDataReader (Jet OLE DB provider, see OleDbConnection.cs): reads a
// SQLite result, giving each column the CLR type Jet would, by its declared type (table in OleDbConnection.cs).
using System.Collections;
using System.Data.Common;
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbDataReader : DbDataReader
	{
		private readonly SqliteCommand _command;
		private readonly SqliteDataReader _reader;
		private readonly Type[] _types;

		internal OleDbDataReader(SqliteCommand command, CommandBehavior behavior)
		{
			_command = command;
			_reader = command.ExecuteReader(behavior);
			_types = new Type[_reader.FieldCount];
			for (int i = 0; i < _types.Length; i++)
			{
				_types[i] = ClrType(_reader.GetDataTypeName(i));
				if (_types[i] == null)
				{
					Type stored = _reader.GetFieldType(i);
					_types[i] = stored == typeof(long) || stored == typeof(double) ? typeof(double)
						: stored == typeof(byte[]) ? typeof(byte[]) : typeof(string);
				}
			}
		}

		// The CLR type of a declared column type, or null for other names and expressions.
		private static Type ClrType(string declared)
		{
			switch (declared.Split('(', ' ')[0].ToUpperInvariant())
			{
				case "INTEGER": case "INT": case "LONG": case "COUNTER": case "AUTOINCREMENT": return typeof(int);
				case "SMALLINT": case "SHORT": return typeof(short);
				case "TINYINT": case "BYTE": return typeof(byte);
				case "BIGINT": return typeof(long);
				case "BIT": case "BOOLEAN": case "YESNO": case "LOGICAL": return typeof(bool);
				case "DATETIME": case "DATE": case "TIME": return typeof(DateTime);
				case "CURRENCY": case "MONEY": case "DECIMAL": case "NUMERIC": return typeof(decimal);
				case "DOUBLE": case "FLOAT": case "REAL": return typeof(double);
				case "TEXT": case "VARCHAR": case "CHAR": case "MEMO": case "LONGTEXT": return typeof(string);
				case "BLOB": case "VARBINARY": case "BINARY": case "IMAGE": case "LONGBINARY": case "OLEOBJECT": return typeof(byte[]);
				default: return null;
			}
		}

		public override object GetValue(int ordinal)
		{
			object value = _reader.GetValue(ordinal);
			if (value is DBNull || value.GetType() == _types[ordinal]) return value;
			return Convert.ChangeType(value, _types[ordinal], CultureInfo.InvariantCulture);
		}

		public override int GetValues(object[] values)
		{
			int count = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < count; i++) values[i] = GetValue(i);
			return count;
		}

		/// <summary>The SQLite schema with each column's DataType as this reader gives it (FillSchema, the command builder).</summary>
		public override DataTable GetSchemaTable()
		{
			DataTable schema = _reader.GetSchemaTable();
			for (int i = 0; i < _types.Length; i++) schema.Rows[i]["DataType"] = _types[i];
			return schema;
		}

		public override void Close()
		{
			_reader.Close();
			_command.Dispose();
		}

		public override Type GetFieldType(int ordinal) { return _types[ordinal]; }
		public override bool Read() { return _reader.Read(); }
		public override bool NextResult() { return _reader.NextResult(); }
		public override int FieldCount { get { return _types.Length; } }
		public override int Depth { get { return 0; } }
		public override bool HasRows { get { return _reader.HasRows; } }
		public override bool IsClosed { get { return _reader.IsClosed; } }
		public override int RecordsAffected { get { return _reader.RecordsAffected; } }
		public override object this[int ordinal] { get { return GetValue(ordinal); } }
		public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
		public override string GetName(int ordinal) { return _reader.GetName(ordinal); }
		public override int GetOrdinal(string name) { return _reader.GetOrdinal(name); }
		public override string GetDataTypeName(int ordinal) { return _reader.GetDataTypeName(ordinal); }
		public override bool IsDBNull(int ordinal) { return _reader.IsDBNull(ordinal); }
		public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
		public override bool GetBoolean(int ordinal) { return (bool)GetValue(ordinal); }
		public override byte GetByte(int ordinal) { return (byte)GetValue(ordinal); }
		public override char GetChar(int ordinal) { return (char)GetValue(ordinal); }
		public override DateTime GetDateTime(int ordinal) { return (DateTime)GetValue(ordinal); }
		public override decimal GetDecimal(int ordinal) { return (decimal)GetValue(ordinal); }
		public override double GetDouble(int ordinal) { return (double)GetValue(ordinal); }
		/// <summary>
		/// No column gets Single here (REAL gives Double), so this unboxing cast throws
		/// InvalidCastException on any value; the framework's reader returns a Jet SINGLE column as
		/// Single.
		/// </summary>
		public override float GetFloat(int ordinal) { return (float)GetValue(ordinal); }
		public override Guid GetGuid(int ordinal) { return (Guid)GetValue(ordinal); }
		public override short GetInt16(int ordinal) { return (short)GetValue(ordinal); }
		public override int GetInt32(int ordinal) { return (int)GetValue(ordinal); }
		public override long GetInt64(int ordinal) { return (long)GetValue(ordinal); }
		public override string GetString(int ordinal) { return (string)GetValue(ordinal); }

		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			return _reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
		}

		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			return _reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
		}
	}
}
