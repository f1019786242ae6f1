// Stand-in for System.Data.OleDb.OleDbParameter: a value bound by position, as OLE DB binds "?".
using System;
using System.Data;
using System.Data.Common;

namespace Stubs.OleDb
{
	public sealed class OleDbParameter : DbParameter
	{
		private string name = string.Empty;
		private string sourceColumn = string.Empty;

		public OleDbParameter()
		{
		}

		public OleDbParameter(string name, object value)
		{
			ParameterName = name;
			Value = value;
		}

		public OleDbParameter(string name, OleDbType type)
		{
			ParameterName = name;
			OleDbType = type;
		}

		public OleDbType OleDbType { get; set; }
		public override DbType DbType { get; set; }
		public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
		public override bool IsNullable { get; set; }
		public override int Size { get; set; }
		public override bool SourceColumnNullMapping { get; set; }
		public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
		public override object Value { get; set; }

		public override string ParameterName
		{
			get { return name; }
			set { name = value ?? string.Empty; }
		}

		public override string SourceColumn
		{
			get { return sourceColumn; }
			set { sourceColumn = value ?? string.Empty; }
		}

		public override void ResetDbType()
		{
			DbType = DbType.Object;
		}
	}
}
