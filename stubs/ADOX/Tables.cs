// Stand-in for ADOX.Tables: the tables of the catalog's database.
using System.Collections;
using Mono.Data.Sqlite;

namespace ADOX
{
	public class Tables : IEnumerable
	{
		private readonly SqliteConnection connection;

		internal Tables(SqliteConnection connection)
		{
			this.connection = connection;
		}

		public Table this[object item]
		{
			get
			{
				foreach (Table table in this)
				{
					if (string.Compare(table.Name, (string)item, true) == 0)
						return table;
				}
				return null;
			}
		}

		public IEnumerator GetEnumerator()
		{
			ArrayList tables = new ArrayList();
			using (SqliteCommand command = new SqliteCommand("SELECT name FROM sqlite_master WHERE type='table'", connection))
			using (SqliteDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
					tables.Add(new Table(connection, reader.GetString(0)));
			}
			return tables.GetEnumerator();
		}
	}
}
