// Stand-in for the ADOX catalog (ADO Extensions COM interop), over the Jet stand-in of stubs/OleDb:
// creates database files and describes their tables.
using Stubs.OleDb;

namespace ADOX
{
	public class Catalog
	{
		public object ActiveConnection { get; set; }

		public object Create(string connectionString)
		{
			JetFile.Create(connectionString);
			ADODB.Connection connection = new ADODB.Connection();
			connection.Open(connectionString, "", "", 0);
			ActiveConnection = connection;
			return connection;
		}

		public Tables Tables
		{
			get { return new Tables(((ADODB.Connection)ActiveConnection).Inner); }
		}
	}
}
