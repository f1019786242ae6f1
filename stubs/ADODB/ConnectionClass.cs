// Stand-in for ADODB.ConnectionClass, the class of the ADO connection.
namespace ADODB
{
	public class ConnectionClass : Connection
	{
	}
}
