// Stand-in for System.Data.OleDb.OleDbDataAdapter: fills and updates DataSets through the Jet stand-in.
using System;
using System.Data;
using System.Data.Common;

namespace Stubs.OleDb
{
	public sealed class OleDbDataAdapter : DbDataAdapter
	{
		public OleDbDataAdapter()
		{
		}

		public OleDbDataAdapter(OleDbCommand selectCommand)
		{
			SelectCommand = selectCommand;
		}

		public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
		{
			SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
		}

		public event EventHandler<RowUpdatingEventArgs> RowUpdating;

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

		protected override void OnRowUpdating(RowUpdatingEventArgs value)
		{
			EventHandler<RowUpdatingEventArgs> handler = RowUpdating;
			if (handler != null)
				handler(this, value);
		}
	}
}
