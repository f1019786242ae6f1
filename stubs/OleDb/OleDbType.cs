// Stand-in for System.Data.OleDb.OleDbType: the OLE DB type codes the code passes.
namespace Stubs.OleDb
{
	public enum OleDbType
	{
		Integer = 3
	}
}
