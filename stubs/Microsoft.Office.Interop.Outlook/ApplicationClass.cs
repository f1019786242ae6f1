// Stand-in for Microsoft.Office.Interop.Outlook.ApplicationClass, the class of the Outlook application.
namespace Microsoft.Office.Interop.Outlook
{
	public class ApplicationClass : Application
	{
	}
}
