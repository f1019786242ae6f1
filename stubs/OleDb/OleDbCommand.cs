// Stand-in for System.Data.OleDb.OleDbCommand (Mono has no OLE DB): runs the program's Jet SQL on
// the SQLite file of its connection, binding the parameters by position as OLE DB does.
using System;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace Stubs.OleDb
{
	public sealed class OleDbCommand : DbCommand, ICloneable
	{
		private readonly OleDbParameterCollection parameters = new OleDbParameterCollection();
		private OleDbConnection connection;
		private string commandText;

		public OleDbCommand()
		{
		}

		public OleDbCommand(string commandText)
		{
			this.commandText = commandText;
		}

		public OleDbCommand(string commandText, OleDbConnection connection)
		{
			this.commandText = commandText;
			this.connection = connection;
		}

		public override string CommandText
		{
			get { return commandText ?? string.Empty; }
			set { commandText = value; }
		}

		public override int CommandTimeout { get; set; } = 30;
		public override CommandType CommandType { get; set; } = CommandType.Text;
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }

		public new OleDbConnection Connection
		{
			get { return connection; }
			set { connection = value; }
		}

		public new OleDbParameterCollection Parameters
		{
			get { return parameters; }
		}

		protected override DbConnection DbConnection
		{
			get { return connection; }
			set { connection = (OleDbConnection)value; }
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get { return parameters; }
		}

		protected override DbTransaction DbTransaction { get; set; }

		public override void Cancel()
		{
		}

		public override void Prepare()
		{
		}

		protected override DbParameter CreateDbParameter()
		{
			return new OleDbParameter();
		}

		public new OleDbDataReader ExecuteReader()
		{
			return ExecuteReader(CommandBehavior.Default);
		}

		public new OleDbDataReader ExecuteReader(CommandBehavior behavior)
		{
			SqliteCommand command = Build();
			try
			{
				return new OleDbDataReader(command, command.ExecuteReader(behavior & ~CommandBehavior.CloseConnection),
					(behavior & CommandBehavior.CloseConnection) != 0 ? connection : null);
			}
			catch (SqliteException e)
			{
				command.Dispose();
				throw new OleDbException(e.Message, e);
			}
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			return ExecuteReader(behavior);
		}

		public override int ExecuteNonQuery()
		{
			using (SqliteCommand command = Build())
			{
				try
				{
					if (JetFile.AlterColumn(connection.Inner, commandText))
						return 0;
					return command.ExecuteNonQuery();
				}
				catch (SqliteException e)
				{
					throw new OleDbException(e.Message, e);
				}
			}
		}

		public override object ExecuteScalar()
		{
			using (SqliteCommand command = Build())
			{
				try
				{
					return JetFile.ToJet(command.ExecuteScalar());
				}
				catch (SqliteException e)
				{
					throw new OleDbException(e.Message, e);
				}
			}
		}

		public object Clone()
		{
			OleDbCommand clone = new OleDbCommand(commandText, connection);
			foreach (OleDbParameter p in parameters.Items)
				clone.Parameters.Add(new OleDbParameter(p.ParameterName, p.Value));
			return clone;
		}

		private SqliteCommand Build()
		{
			if (connection == null)
				throw new InvalidOperationException("ExecuteReader: Connection property has not been initialized.");
			SqliteCommand command = new SqliteCommand(JetFile.Translate(commandText), connection.Inner);
			foreach (OleDbParameter p in parameters.Items)
			{
				SqliteParameter bound = new SqliteParameter();
				bound.Value = JetFile.ToSqlite(p.Value);
				command.Parameters.Add(bound);
			}
			return command;
		}
	}
}
