// Stand-in for the ADODB connection (ADO COM interop), over the Jet stand-in of stubs/OleDb: the
// connection an ADOX catalog reads the database file through.
using Mono.Data.Sqlite;
using Stubs.OleDb;

namespace ADODB
{
	public class Connection
	{
		private SqliteConnection inner;

		internal SqliteConnection Inner
		{
			get { return inner; }
		}

		public void Open(string connectionString, string userId, string password, int options)
		{
			inner = JetFile.Open(connectionString);
		}

		public void Close()
		{
			if (inner != null)
			{
				inner.Dispose();
				inner = null;
			}
		}
	}
}
