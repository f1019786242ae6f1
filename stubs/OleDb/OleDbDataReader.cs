// Stand-in for System.Data.OleDb.OleDbDataReader: reads the rows of a SQLite query and hands values
// over in Jet's types (32-bit integers).
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace Stubs.OleDb
{
	public sealed class OleDbDataReader : DbDataReader
	{
		private readonly SqliteCommand command;
		private readonly SqliteDataReader inner;
		private readonly OleDbConnection closeWith;

		internal OleDbDataReader(SqliteCommand command, SqliteDataReader inner, OleDbConnection closeWith)
		{
			this.command = command;
			this.inner = inner;
			this.closeWith = closeWith;
		}

		public override int Depth
		{
			get { return inner.Depth; }
		}

		public override int FieldCount
		{
			get { return inner.FieldCount; }
		}

		public override bool HasRows
		{
			get { return inner.HasRows; }
		}

		public override bool IsClosed
		{
			get { return inner.IsClosed; }
		}

		public override int RecordsAffected
		{
			get { return inner.RecordsAffected; }
		}

		public override object this[int ordinal]
		{
			get { return GetValue(ordinal); }
		}

		public override object this[string name]
		{
			get { return GetValue(GetOrdinal(name)); }
		}

		public override void Close()
		{
			inner.Close();
			command.Dispose();
			if (closeWith != null)
				closeWith.Close();
		}

		public override bool Read()
		{
			return inner.Read();
		}

		public override bool NextResult()
		{
			return inner.NextResult();
		}

		public override DataTable GetSchemaTable()
		{
			DataTable schema = inner.GetSchemaTable();
			foreach (DataRow row in schema.Rows)
			{
				if ((Type)row["DataType"] == typeof(long))
					row["DataType"] = typeof(int);
			}
			return schema;
		}

		public override string GetName(int ordinal)
		{
			return inner.GetName(ordinal);
		}

		public override int GetOrdinal(string name)
		{
			return inner.GetOrdinal(name);
		}

		public override string GetDataTypeName(int ordinal)
		{
			return inner.GetDataTypeName(ordinal);
		}

		public override Type GetFieldType(int ordinal)
		{
			Type type = inner.GetFieldType(ordinal);
			return type == typeof(long) ? typeof(int) : type;
		}

		public override object GetValue(int ordinal)
		{
			object value = JetFile.ToJet(inner.GetValue(ordinal));
			if (value is int && GetFieldType(ordinal) == typeof(bool))
				return (int)value != 0;
			return value;
		}

		public override int GetValues(object[] values)
		{
			int n = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < n; i++)
				values[i] = GetValue(i);
			return n;
		}

		public override bool IsDBNull(int ordinal)
		{
			return inner.IsDBNull(ordinal);
		}

		public override bool GetBoolean(int ordinal)
		{
			return Convert.ToBoolean(GetValue(ordinal));
		}

		public override byte GetByte(int ordinal)
		{
			return Convert.ToByte(GetValue(ordinal));
		}

		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			return inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
		}

		public override char GetChar(int ordinal)
		{
			return Convert.ToChar(GetValue(ordinal));
		}

		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			return inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
		}

		public override DateTime GetDateTime(int ordinal)
		{
			return inner.GetDateTime(ordinal);
		}

		public override decimal GetDecimal(int ordinal)
		{
			return Convert.ToDecimal(GetValue(ordinal));
		}

		public override double GetDouble(int ordinal)
		{
			return Convert.ToDouble(GetValue(ordinal));
		}

		public override float GetFloat(int ordinal)
		{
			return Convert.ToSingle(GetValue(ordinal));
		}

		public override Guid GetGuid(int ordinal)
		{
			return inner.GetGuid(ordinal);
		}

		public override short GetInt16(int ordinal)
		{
			return Convert.ToInt16(GetValue(ordinal));
		}

		public override int GetInt32(int ordinal)
		{
			return Convert.ToInt32(GetValue(ordinal));
		}

		public override long GetInt64(int ordinal)
		{
			return Convert.ToInt64(GetValue(ordinal));
		}

		public override string GetString(int ordinal)
		{
			return Convert.ToString(GetValue(ordinal));
		}

		public override IEnumerator GetEnumerator()
		{
			return new DbEnumerator(this);
		}
	}
}
