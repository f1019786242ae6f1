using System;
using System.Collections;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using Domino;
using SyriFen.Application;
using Microsoft.Win32;

namespace SyriFen.PIM.DragAndDrop
{
	/// <summary>
	/// This class facilitates the drag and
	/// drop with Lotus Notes 6 and 5
	/// </summary>
	internal class LotusNotes
	{
		#region Private Fields

		// A reference to the Notes Session
		private static NotesSession m_session;

		#endregion

		#region Public Methods

		/// <summary>
		/// The session is static, so each new instance replaces the session used by all instances
		/// and GetContactInfo.
		/// </summary>
		public LotusNotes(string password)
		{
			// A password that fails initialization is only logged; the session is kept anyway.
			m_session = getSession();
			if(m_session != null)
			{
				LotusNotes.initialize(m_session, password);
			}
		}

		/// <summary>
		/// This method tests to see if the env is setup
		/// </summary>
		/// <param name="password">
		/// The password to use to login to lotus notes
		/// </param>
		/// <returns></returns>
		public static bool Test(string password)
		{
			if(!Installed())
			{
				return false;
			}
			NotesSession session = getSession();
			if(session == null)
			{
				return false;
			}
			return LotusNotes.initialize(session, password);
		}

		#endregion
		#region Private/Internal Methods

		// Get the notes session
		private static NotesSession getSession()
		{
			// Creating the session fails when the Notes COM library is not registered.
			try
			{
				return new NotesSession();
			}
			catch
			{
				Log.LogWarning("DragAndDrop.LotusNotes", "Problem creating a new notes session. Possibly the nlsxbe.dll is not registered. Registering dll and trying again.");
				// Had a problem creating the new session
				// Let's see if they just need to run the regsvr32, if they need it
				RegistryKey reg = Registry.LocalMachine;
				// Assumes the Notes App Paths key and its Path value exist; either missing throws
				// here.
				reg = reg.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\notes.exe");
				string path = reg.GetValue("Path").ToString();
				if(!path.EndsWith("\\"))
				{
					path += "\\";
				}
				// Runs regsvr32 silently on nlsxbe.dll in the Notes folder, then retries once.
				string parms = "\"" + path + "nlsxbe.dll\" /s";
				ProcessStartInfo si = new ProcessStartInfo("regsvr32.exe", parms);
				Process p = new Process();
				p.StartInfo = si;
				if(p.Start())
				{
					// Lets the UI process pending messages before blocking until regsvr32
					// finishes.
					System.Windows.Forms.Application.DoEvents();
					p.WaitForExit();
				}
				// they may have to reboot, but for now lets try again
				try
				{
					return new NotesSession();
				}
				catch
				{
					// A second failure is reported as a general failure rather than retried.
					throw new GeneralFailureException("nlsxbe.dll not available or not registered.");
				}
			}
		}

		/// <summary>
		/// Initialize the session with the password
		/// </summary>
		/// <param name="session"></param>
		/// <param name="password"></param>
		private static bool initialize(NotesSession session, string password)
		{
			try
			{
				// An empty password is passed as null so Notes uses its own prompt or current
				// login.
				if(password == null || password.Length == 0)
				{
					session.Initialize(null);
				}
				else
				{
					session.Initialize(password);
				}
			}
			catch(Exception ex)
			{
				Log.LogError("DragAndDrop.LotusNotes", "Couldn't initialize", ex);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns 0 when there is no session or the release string is unrecognised.
		/// </summary>
		public double GetNotesVersion()
		{
			if (LotusNotes.m_session != null)
			{
				string version = LotusNotes.m_session.NotesVersion;
				if(version.IndexOf("Release 5") != -1)
				{
					return 5;
				}
				if(version.IndexOf("Release 6.0") != -1)
				{
					return 6;
				}
				// 6.5.2 must be tested before 6.5, since "Release 6.5" also matches "Release
				// 6.5.2".
				if(version.IndexOf("Release 6.5.2") != -1)
				{
					return 6.52;
				}
				if(version.IndexOf("Release 6.5") != -1)
				{
					return 6.5;
				}
			}
			return 0.0;
		}

		/// <summary>
		/// Determine if the current system has Notes installed
		/// </summary>
		public static bool Installed()
		{
			RegistryKey reg = Registry.LocalMachine;
			reg = reg.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\notes.exe");
			if(reg == null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the first value of a Notes item, or an empty string when it is missing or empty.
		/// </summary>
		private static string getItemValue(NotesDocument doc, string key)
		{
			Array ar = (Array)doc.GetItemValue(key);
			if(ar == null || ar.Length < 1)
			{
				return string.Empty;
			}
			object val = ar.GetValue(0); 
			if(val != null)
			{
				return val.ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Get the full contact information from lotus notes
		/// </summary>
		/// <param name="id">
		/// The id returned from LotusNotesDragFormat that
		/// uniquely idenifies contacts in notes
		/// </param>
		/// <returns></returns>
		public static IList GetContactInfo(string id)
		{
			// Get the important Part of the ID
			// the string is as follows:
			// 0x8 <NOTE c0fe:-630S3D--:-630S3K- af286e SA=(TEMP)/NOTES/ORG> where c0fe:-630S3D--:-630S3K- is the id that we are lookging for
			id = id.Substring(id.LastIndexOf("<NOTE ") + 6);
			// Keeps text up to the first space or '>', so the trailing fields are dropped.
			id = id.Substring(0, id.IndexOfAny(new char[] {' ', '>'}));

			// The String now looks like: c0fe:-630S3D--:-630S3K-
			// The two pair up repeatedly [negative sign|letter][0000]
			// We need to remove the negative signs.
			string delim = ":-";
			// Splits on ':' and on '-', not on the two-character pair, so each sign makes its own
			// part.
			char[] delimC = delim.ToCharArray();
			string[] parts = id.Split(delimC);
			StringBuilder unid = new StringBuilder();
			for(int i = 0; i < parts.Length; i++)
			{
				// Even parts lose their first two characters, odd parts are kept whole, and the
				// result is the document UNID.
				if(( i % 2) == 0)
				{
					unid.Append(parts[i].Length >= 2 ? parts[i].Substring(2) : string.Empty);
				}
				else
				{
					unid.Append(parts[i]);
				}
			}
			// Now we have a UNID that we can pass to Notes to Find the contact
			// First switch to the Main address book
			IList contactDatas = new ArrayList();
			// Every address book is searched; each one holding the UNID adds a contact.
			Array dbs = (Array)LotusNotes.m_session.AddressBooks;
			foreach(NotesDatabase db in dbs)
			{
				db.Open();
				NotesDocument doc = db.GetDocumentByUNID (unid.ToString());
				if (doc != null)
				{
					// Create a new Contact
					string type = getItemValue(doc, "Type");
					// A group returns at once with a single empty marker contact, dropping any
					// contacts found earlier.
					if(type == "Group")
					{
						ContactDragData groupData = new ContactDragData("LotusGroupDrag");
						contactDatas.Add(groupData);
						return contactDatas;
					}
					else
					{
						// Name parts are joined with single spaces, skipping empty ones; the
						// company name stands in when no name is set.
						ContactDragData contactData = new ContactDragData("Link Source Descriptor");
						StringBuilder cname = new StringBuilder();

						// FirstName
						string itemValue = getItemValue(doc, "FirstName");
						if(itemValue.Length > 0)
						{
							cname.Append(itemValue);
						}

						// MiddleInitial
						itemValue = getItemValue(doc, "MiddleInitial");
						if(itemValue.Length > 0)
						{
							if(cname.Length > 0)
							{
								cname.Append(" ");
							}
							cname.Append(itemValue);
						}

						// LastName
						itemValue = getItemValue(doc, "LastName");
						if(itemValue.Length > 0)
						{
							if(cname.Length > 0)
							{
								cname.Append(" ");
							}
							cname.Append(itemValue);
						}

						//Company
						itemValue = getItemValue(doc, "CompanyName");
						if(itemValue.Length > 0)
						{
							contactData.Add(new NameDragDataItem("Company Name", itemValue));
							if(cname.Length == 0)
							{
								cname.Append(itemValue);
							}
						}
						// Contact Title (Full Name)
						contactData.Add(new NameDragDataItem("Name", cname.ToString()));

						// prefer INTERNET Email to MAIL email
						string emailAddress = getItemValue(doc, "InternetAddress");
						if(emailAddress.Length == 0)
						{
							emailAddress = getItemValue(doc, "MailAddress");
						}

						//Email Address
						if(emailAddress.Length != 0)
						{
							contactData.Add(new EmailDragDataItem("Email", emailAddress));
						}
						// Office Phone
						itemValue = getItemValue(doc, "OfficePhoneNumber");
						if(itemValue.Length > 0)
						{
							contactData.Add(new PhoneNumberDragDataItem("Office", itemValue));
						}
						// Home Phone Home
						itemValue = getItemValue(doc, "PhoneNumber");
						if(itemValue.Length > 0)
						{
							contactData.Add(new PhoneNumberDragDataItem("Home", itemValue));
						}
						// Office Fax
						itemValue = getItemValue(doc, "OfficeFAXPhoneNumber");
						if(itemValue.Length > 0)
						{
							contactData.Add(new PhoneNumberDragDataItem("Office Fax", itemValue));
						}
						// Home FAX
						itemValue = getItemValue(doc, "HomeFAXPhoneNumber");
						if(itemValue.Length > 0)
						{
							contactData.Add(new PhoneNumberDragDataItem("Home Fax", itemValue));
						}
						// Mobile Phone
						itemValue = getItemValue(doc, "CellPhoneNumber");
						if(itemValue.Length > 0)
						{
							contactData.Add(new PhoneNumberDragDataItem("Mobile", itemValue));
						}
						// Personal Phone
						itemValue = getItemValue(doc, "PhoneNumber_6");
						if(itemValue.Length > 0)
						{
							contactData.Add(new PhoneNumberDragDataItem("Other", itemValue));
						}
						contactDatas.Add(contactData);
					}
				}
			}
			return contactDatas;
		}
		#endregion
	}
}
