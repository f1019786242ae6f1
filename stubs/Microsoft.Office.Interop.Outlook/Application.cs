// Stand-in for Microsoft.Office.Interop.Outlook.Application (Outlook automation). Outlook cannot run
// here; every Application shares one MAPI NameSpace, the Outlook store, whose folders and recipients
// a test or the host fills. The store is read once from the data file DataFile
// (~/.config/Microsoft/Outlook/outlook.txt under Mono): each "[appointment]" is a calendar item with
// the lines Subject=, Start=, End= (dates or times of today, as DateTime.Parse reads them in the
// invariant culture) and BusyStatus= (olFree, olTentative, olBusy, olOutOfOffice); "[profile]" lines
// Name= are the MAPI profiles. Lines starting with '#' are comments. The "[contact]" sections are the
// contacts of the MAPI store, which the stand-in of Outlook's MAPI provider (stubs/Win32/mapi.c) reads.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	public class Application
	{
		private static readonly NameSpace mapi = new NameSpace();
		private static readonly Explorer explorer = new Explorer();

		public static readonly string DataFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "Outlook", "outlook.txt");

		static Application()
		{
			if (!File.Exists(DataFile))
				return;
			string section = string.Empty;
			AppointmentItem appointment = null;
			foreach (string raw in File.ReadAllLines(DataFile))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					section = line.Substring(1, line.Length - 2).Trim().ToLowerInvariant();
					appointment = null;
					if (section == "appointment")
					{
						appointment = new AppointmentItem();
						mapi.GetDefaultFolder(OlDefaultFolders.olFolderCalendar).Items.Add(appointment);
					}
					continue;
				}
				int split = line.IndexOf('=');
				if (split < 0)
					continue;
				string name = line.Substring(0, split).Trim().ToLowerInvariant();
				string value = line.Substring(split + 1).Trim();
				if (appointment != null)
				{
					switch (name)
					{
						case "subject": appointment.Subject = value; break;
						case "start": appointment.Start = DateTime.Parse(value, CultureInfo.InvariantCulture); break;
						case "end": appointment.End = DateTime.Parse(value, CultureInfo.InvariantCulture); break;
						case "busystatus": appointment.BusyStatus = (OlBusyStatus)Enum.Parse(typeof(OlBusyStatus), value, true); break;
					}
				}
				else if (section == "profile" && name == "name")
					mapi.Profiles.Add(value);
			}
		}

		/// <summary>
		/// The store shared by every Application, as the one running Outlook is.
		/// </summary>
		public static NameSpace Store
		{
			get { return mapi; }
		}

		/// <summary>
		/// The one Outlook window, shared by every Application as the store is.
		/// </summary>
		public Explorer ActiveExplorer()
		{
			return explorer;
		}

		public NameSpace GetNamespace(string Type)
		{
			if (!string.Equals(Type, "MAPI", StringComparison.OrdinalIgnoreCase))
				throw new COMException("Unknown namespace " + Type);
			return mapi;
		}
	}
}
