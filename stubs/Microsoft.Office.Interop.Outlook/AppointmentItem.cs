// Stand-in for Microsoft.Office.Interop.Outlook.AppointmentItem (Outlook automation): one calendar
// entry; Save raises ItemChange on the folder that holds it.
using System;

namespace Microsoft.Office.Interop.Outlook
{
	public class AppointmentItem
	{
		public AppointmentItem()
		{
			Subject = string.Empty;
			BusyStatus = OlBusyStatus.olBusy;
		}

		internal Items Folder { get; set; }

		public string Subject { get; set; }

		public DateTime Start { get; set; }

		public DateTime End { get; set; }

		public OlBusyStatus BusyStatus { get; set; }

		public void Save()
		{
			if (Folder != null)
				Folder.OnItemChange(this);
		}
	}
}
