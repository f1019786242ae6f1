using System;

using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;

namespace SyriFen.DesktopAssistant.PIM
{
	/// <summary>
	/// Opening and releasing Outlook's calendar for the advisory.
	/// </summary>
	public partial class OutlookAdvisoryManager
	{
		/// <summary>
		/// Opens the default calendar folder and listens to its appointments and to changes of the
		/// system clock. Returns false, with nothing held, when Outlook cannot be reached.
		/// </summary>
		private bool InitOutlook()
		{
			try
			{
				outlookApp = new Microsoft.Office.Interop.Outlook.Application();
				outlookNS = outlookApp.GetNamespace("MAPI");
				theCalender = outlookNS.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
				theOutlookAppointments = theCalender.Items;

				theOutlookAppointments.ItemAdd += new ItemsEvents_ItemAddEventHandler(OnOutlookAppointmentsItemAdd);
				theOutlookAppointments.ItemChange += new ItemsEvents_ItemChangeEventHandler(OnOutlookAppointmentsChange);
				theOutlookAppointments.ItemRemove += new ItemsEvents_ItemRemoveEventHandler(OnOutlookAppointmentsItemRemove);
				SystemEvents.TimeChanged += new EventHandler(SystemEvents_TimeChanged);

				return true;
			}
			catch (System.Exception e)
			{
				SyriFen.Application.Log.LogException("OutlookAdvisoryManager", e);
				CleanOutlook();
				return false;
			}
		}

		/// <summary>
		/// Stops listening and drops the references to Outlook.
		/// </summary>
		private void CleanOutlook()
		{
			SystemEvents.TimeChanged -= new EventHandler(SystemEvents_TimeChanged);

			if (theOutlookAppointments != null)
			{
				theOutlookAppointments.ItemAdd -= new ItemsEvents_ItemAddEventHandler(OnOutlookAppointmentsItemAdd);
				theOutlookAppointments.ItemChange -= new ItemsEvents_ItemChangeEventHandler(OnOutlookAppointmentsChange);
				theOutlookAppointments.ItemRemove -= new ItemsEvents_ItemRemoveEventHandler(OnOutlookAppointmentsItemRemove);
			}

			theOutlookAppointments = null;
			theCalender = null;
			outlookNS = null;
			outlookApp = null;
		}
	}
}
