// Stand-in for ADOX.Table: one table; renaming it renames it in the database.
using Mono.Data.Sqlite;

namespace ADOX
{
	public class Table
	{
		private readonly SqliteConnection connection;
		private string name;

		internal Table(SqliteConnection connection, string name)
		{
			this.connection = connection;
			this.name = name;
		}

		public string Name
		{
			get { return name; }
			set
			{
				using (SqliteCommand command = new SqliteCommand("ALTER TABLE [" + name + "] RENAME TO [" + value + "]", connection))
					command.ExecuteNonQuery();
				name = value;
			}
		}

		public Columns Columns
		{
			get { return new Columns(connection, name); }
		}
	}
}
