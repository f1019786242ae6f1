// Stand-in for ADOX.Columns: the columns of a table, read from its declaration.
using System.Collections;
using Mono.Data.Sqlite;

namespace ADOX
{
	public class Columns : IEnumerable
	{
		private readonly ArrayList columns = new ArrayList();

		internal Columns(SqliteConnection connection, string table)
		{
			using (SqliteCommand command = new SqliteCommand("PRAGMA table_info([" + table + "])", connection))
			using (SqliteDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
					columns.Add(new Column(reader.GetString(1), reader.IsDBNull(2) ? string.Empty : reader.GetString(2)));
			}
		}

		public Column this[object item]
		{
			get
			{
				foreach (Column column in columns)
				{
					if (string.Compare(column.Name, (string)item, true) == 0)
						return column;
				}
				return null;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return columns.GetEnumerator();
		}
	}
}
