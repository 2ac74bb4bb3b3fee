// Stand-in for System.Data.OleDb.OleDbType, OleDbParameter and OleDbParameterCollection (Jet OLE DB
// provider, see OleDbConnection.cs). A parameter's value is converted to its OleDbType, as OLE DB does.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;

namespace System.Data.OleDb
{
	/// <summary>The OLE DB types the client names (values as in OLE DB).</summary>
	public enum OleDbType
	{
		Integer = 3,
		Date = 7,
		TinyInt = 16,
		BigInt = 20,
		Numeric = 131,
		VarChar = 200,
		LongVarChar = 201,
		VarWChar = 202,
		VarBinary = 204
	}

	public sealed class OleDbParameter : DbParameter
	{
		private OleDbType? _type;

		public OleDbParameter()
		{
			Direction = ParameterDirection.Input;
			SourceVersion = DataRowVersion.Current;
		}

		public OleDbParameter(string name, OleDbType dataType) : this()
		{
			ParameterName = name;
			_type = dataType;
		}

		public OleDbParameter(string name, OleDbType dataType, int size) : this(name, dataType)
		{
			Size = size;
		}

		/// <summary>Unset, the value keeps its own type (AddWithValue, the command builder).</summary>
		public OleDbType OleDbType
		{
			// When unset, this reports VarWChar whatever Value holds, unlike the framework's
			// parameter, which infers the type from Value (Integer for an int).
			get { return _type ?? OleDbType.VarWChar; }
			set { _type = value; }
		}

		/// <summary>
		/// Kept apart from OleDbType: setting it changes neither OleDbType nor the conversion in
		/// BoundValue, whereas the framework's parameter maps each to the other.
		/// </summary>
		public override DbType DbType { get; set; }
		public override ParameterDirection Direction { get; set; }
		public override bool IsNullable { get; set; }
		public override string ParameterName { get; set; }
		public override int Size { get; set; }
		public override string SourceColumn { get; set; }
		public override bool SourceColumnNullMapping { get; set; }
		public override DataRowVersion SourceVersion { get; set; }
		public override object Value { get; set; }

		public override void ResetDbType()
		{
			_type = null;
		}

		// The value to bind: converted to the OleDbType; OLE DB takes no null (it wants DBNull).
		internal object BoundValue()
		{
			if (Value == null) throw new InvalidOperationException("Parameter " + ParameterName + " has no default value.");
			Type type = null;
			switch (_type)
			{
				case OleDbType.Integer: type = typeof(int); break;
				case OleDbType.TinyInt: type = typeof(sbyte); break;
				case OleDbType.BigInt: type = typeof(long); break;
				case OleDbType.Numeric: type = typeof(decimal); break;
				case OleDbType.Date: type = typeof(DateTime); break;
				case OleDbType.VarChar:
				case OleDbType.LongVarChar:
				case OleDbType.VarWChar: type = typeof(string); break;
			}
			if (type == null || Value is DBNull || !(Value is IConvertible)) return Value;
			return Convert.ChangeType(Value, type, CultureInfo.CurrentCulture);
		}
	}

	public sealed class OleDbParameterCollection : DbParameterCollection
	{
		private readonly List<OleDbParameter> _items = new List<OleDbParameter>();

		public new OleDbParameter this[int index]
		{
			get { return _items[index]; }
			set { _items[index] = value; }
		}

		public new OleDbParameter this[string parameterName]
		{
			// A missing name gives index -1, so List throws ArgumentOutOfRangeException here,
			// where the framework's collection throws IndexOutOfRangeException.
			get { return _items[IndexOf(parameterName)]; }
			set { _items[IndexOf(parameterName)] = value; }
		}

		public OleDbParameter Add(OleDbParameter value)
		{
			_items.Add(value);
			return value;
		}

		public OleDbParameter Add(string parameterName, OleDbType oleDbType)
		{
			return Add(new OleDbParameter(parameterName, oleDbType));
		}

		public OleDbParameter Add(string parameterName, OleDbType oleDbType, int size)
		{
			return Add(new OleDbParameter(parameterName, oleDbType, size));
		}

		public OleDbParameter AddWithValue(string parameterName, object value)
		{
			OleDbParameter parameter = Add(new OleDbParameter());
			parameter.ParameterName = parameterName;
			parameter.Value = value;
			return parameter;
		}

		public override int Add(object value)
		{
			Add((OleDbParameter)value);
			return _items.Count - 1;
		}

		public override void AddRange(Array values)
		{
			foreach (object value in values) Add(value);
		}

		public override int Count { get { return _items.Count; } }
		public override bool IsFixedSize { get { return false; } }
		public override bool IsReadOnly { get { return false; } }
		public override bool IsSynchronized { get { return false; } }
		public override object SyncRoot { get { return ((ICollection)_items).SyncRoot; } }

		public override void Clear() { _items.Clear(); }
		public override bool Contains(object value) { return IndexOf(value) >= 0; }
		public override bool Contains(string value) { return IndexOf(value) >= 0; }
		public override void CopyTo(Array array, int index) { ((ICollection)_items).CopyTo(array, index); }
		public override IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
		public override int IndexOf(object value) { return _items.IndexOf(value as OleDbParameter); }

		public override int IndexOf(string parameterName)
		{
			return _items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
		}

		public override void Insert(int index, object value) { _items.Insert(index, (OleDbParameter)value); }
		public override void Remove(object value) { _items.Remove((OleDbParameter)value); }
		public override void RemoveAt(int index) { _items.RemoveAt(index); }
		public override void RemoveAt(string parameterName) { _items.RemoveAt(IndexOf(parameterName)); }
		protected override DbParameter GetParameter(int index) { return _items[index]; }
		protected override DbParameter GetParameter(string parameterName) { return this[parameterName]; }
		protected override void SetParameter(int index, DbParameter value) { _items[index] = (OleDbParameter)value; }
		protected override void SetParameter(string parameterName, DbParameter value) { this[parameterName] = (OleDbParameter)value; }
	}
}
