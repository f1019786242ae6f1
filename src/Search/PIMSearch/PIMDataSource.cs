using System;
using System.Text.RegularExpressions;
using System.Text;
using System.Threading;
using SyriFen.Application;
using SyriFen.Contacts;
using SyriFen.Services;
using SyriFen.Utilities;
using SyriFen.Search.Engine;

namespace SyriFen.Search.PIMSearch {
	///<summary>
	/// This class represents a datasource for a PIM system. A PIM
	/// system is a type of database that has emails, phone numbers, and other
	/// objects that have to do with personal information management.
	///</summary>
	public abstract class PIMDataSource : IDataSource, IContactDataSource {
		protected string lastError = "";

		/// <summary>
		/// Default constructor
		/// </summary>
		protected PIMDataSource() {
		}

		/// <summary>
		/// Returns the next contact in the PIM data source or null when all of the 
		/// contacts have been read.
		///</summary>
		public abstract PIMContact GetNextContact();
		public abstract PIMContact GetContactByID(string id);
		
		/// <summary>
		/// Initializes the PIM data source so it can provide the rest of the IDataSource services
		///</summary>
		public abstract bool Init();
		
		/// <summary>
		/// Show a contact in the PIM data source
		///</summary>
		public abstract bool ShowContact(string Id);
		

		public virtual bool AllowConcurrentAccess {
			get { return true; }
		}

		public string LastError {
			get {
				return lastError;
			}
		}
		
		/// <summary>
		/// Initializes the data source; the folders are not used
		/// </summary>
		public bool Init(string[] folders) {
			return Init();
		}

		/// <summary>
		/// Default implementation that sets the thread's apartment state and calls Init()
		/// </summary>
		public virtual bool InitSTA(string[] folders) {
			try {
				// thread's state has to be set before any COM objects are touched
				System.Threading.Thread.CurrentThread.SetApartmentState(ApartmentState.STA);
				return Init();
			} catch (Exception exc) {
				Log.LogError("PIMDataSource", "Unable to index PIM", exc);
				ActionListService actionListService = (ActionListService) App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
				// A failure is logged and shown to the user, and the method returns false.
				actionListService.ExecuteAction("ShowMessage", this, "errorlowercase","erroruppercase","unabletoindexpim", exc.ToString());
				return false;
			}
		}

		protected virtual bool PIMInstalled() {
			return false;
		}

		/// <summary>
		/// This function strips out anything not 0-9 from the phone number string
		/// </summary>
		/// <param name="number">the phone number to clean up</param>
		/// <returns>a clean phone number, or null</returns>
		public static string SanitizeNumber(string number) {
			if (number == null)
				return null;

			// Preserve any phone numbers with non numeric characters (like SIP numbers)
			Match m = Regex.Match(number, @"^((sip:)?)(.*[A-Za-z@;].*)");

			// Remove any number that is not numeric
			if (!m.Success) {
				// Otherwise every non-digit is dropped, e.g. "+1 (555) 123" gives "1555123"; an
				// empty result gives null.
				number = Regex.Replace(number, @"\D", "");
			} else {
				//strip out sip: and return.
				if (number.StartsWith("sip:"))
					return number.Substring(4);
				else
					return number;
			}

			if (number.Length <= 0)
				return null;

			return number;
		}

		/// <summary>
		/// Writes null-separated "*name" and value pairs, ending with an extra null; the name
		/// fields must not be null.
		/// </summary>
		public static string SerializeContact(ref IContact contact) {
			if (contact == null)
				return "";

			StringBuilder buf = new StringBuilder();
			if (contact.FirstName.Length > 0) {
				buf.Append("*firstname\0");
				buf.Append(contact.FirstName);
				buf.Append("\0");
			}

			if (contact.MiddleName.Length > 0) {
				buf.Append("*middlename\0");
				buf.Append(contact.MiddleName);
				buf.Append("\0");
			}

			if (contact.LastName.Length > 0) {
				buf.Append("*lastname\0");
				buf.Append(contact.LastName);
				buf.Append("\0");
			}

			if (contact.CompanyName.Length > 0) {
				buf.Append("*companyname\0");
				buf.Append(contact.CompanyName);
				buf.Append("\0");
			}

            IEmail[] emails = contact.Emails; 
            IPhone[] phones = contact.Phones; 
            IPresenceContact[] messengers = contact.Messengers; 
            
            int number = 0;

            // The phones array must not be null. The test uses the sanitized number, but the
            // original text is written.
            foreach (IPhone p in phones) {
                string sanitized = PIMDataSource.SanitizeNumber(p.Number);
                if (sanitized != null && sanitized.Length > 0) {
                    buf.Append("*phone");
                    buf.Append(number++);
                    buf.Append("\0");
                    buf.Append(p.Number);
                    buf.Append("\0");
                }
            }

            // E-mails and messenger logins with '@' share one counter, e.g. email0, email1,
            // email2.
            number = 0;
            if (emails != null) {
                foreach (IEmail email in emails) {
					if (email.Email != null && email.Email.Length > 0) {
						buf.Append("*email");
						buf.Append(number++);
						buf.Append("\0");
						buf.Append(email.Email);
						buf.Append("\0");
					}
                }
            }
			if (messengers != null) {
				foreach (IPresenceContact m in messengers) {
					if (m.LoginName != null && m.LoginName.IndexOf("@") >= 0) {
						buf.Append("*email");
						buf.Append(number++);
						buf.Append("\0");
						buf.Append(m.LoginName);
						buf.Append("\0");
					}
				}
			}

			buf.Append("\0");

			return buf.ToString();
		}

		/// <summary>
		/// Close returns resources used by the iterator.
		///</summary>
		public virtual void Close() {}
		
		
		/// <summary>
		/// Returns the document date
		///</summary>
		public DateTime DocModifiedDate {
			get {
				return m_docModifiedDate;
			}
		}
		
		/// <summary>
		/// Returns the document fields
		///</summary>
		public string DocFields {
			get {
				return m_docFields;
			}
		}
		
		/// <summary>
		/// Returns the document text
		///</summary>
		public string DocText {
			get {
				return m_docText;
			}
		}
		
		/// <summary>
		/// Returns the document name
		///</summary>
		public string DocName {
			get {
				return m_docName;
			}
		}
		
		/// <summary>
		/// Returns the document display name
		///</summary>
		public string DocDisplayName {
			get {
				return m_docDisplayName;
			}
		}
		
		/// <summary>
		/// Returns the document created date
		///</summary>
		public DateTime DocCreatedDate {
			get {
				return m_docCreatedDate;
			}
		}

		private DateTime m_docModifiedDate;
		private DateTime m_docCreatedDate;
		private string m_docFields;
		private string m_docDisplayName;
		private string m_docName;
		private string m_docText;
		
		
		/// <summary>
		/// Get the next document
		/// Returns 0 if a contact was read or could not be fetched, and -1 when there are no more contacts
		///</summary>
		public int GetNextDoc() {
			// A read error returns 0 so indexing goes on with the next contact; only null ends the
			// run.
			IContact contact;
			try {
				contact = this.GetNextContact();
			} catch (Exception exc) {
				Log.LogError("PIMDataSource", "Problem getting contact", exc);
				return 0;
			}

			if (contact == null)
				return -1;

			// The next contact must be a PIMContact, or this throws because the cast gives null.
			m_docName = (contact as PIMContact).PimID;
			m_docCreatedDate  = DateTime.Now;
			m_docModifiedDate = DateTime.Now;
			// The display name is "Last,First" with no space.
			m_docDisplayName  = contact.LastName + "," + contact.FirstName;
			m_docText         = null;
			m_docFields       = SerializeContact(ref contact);
			return 0;
		}

		/// <summary>
		/// Rewind rewinds the document iterators back to the start.
		/// Returns 0 if it succeeds.
		///</summary>
		public virtual int Rewind() {
			// The EmptyProcessWorkingSetSize seems to be the only way to force windows to really
			//   release that memory...
			GCTools.EmptyProcessWorkingSetSize();
			return 0;
		}

		/// <summary>
		/// test code to test data source
		///</summary>
		public virtual bool Test(object dataSourceParameters)	{
			try {
				return Init();
			} catch (Exception exc) {
				Log.LogError("PIMDataSource", "Datasource test failed", exc);
				return false;
			}
		}

		/// <summary>
		/// Given a document ID, returns the <see cref="PIMContact"/> object for the item
		/// </summary>
		/// <param name="id">the ID of the document</param>
		/// <param name="infostr">not used</param>
		/// <returns>a <see cref="PIMContact"/> object, or null if one could not be retrieved</returns>
		public object GetDocumentFromID(string id, string infostr) {
			return GetContactByID(id);
		}

		public object AssociateDocumentToItem(object doc, object item, int score) {
			return doc;
		}

		public virtual void Dispose() {}
	}
}
