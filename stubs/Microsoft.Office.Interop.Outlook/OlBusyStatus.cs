// Stand-in for Microsoft.Office.Interop.Outlook.OlBusyStatus (Outlook automation).
namespace Microsoft.Office.Interop.Outlook
{
	public enum OlBusyStatus
	{
		olFree = 0,
		olTentative = 1,
		olBusy = 2,
		olOutOfOffice = 3
	}
}
