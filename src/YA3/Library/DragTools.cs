/*
 * Static helpers that pull phone numbers, contacts or a call log entry out of drag-and-drop data.
 * Each method checks the data formats in its own fixed order, and the first format present decides
 * the result. The formats range from application types such as contact drag data, call log entries
 * and contact tree rows, through objects the PIM view can read and registered drag sources, down
 * to a plain string that parses as a phone number. When nothing usable is found, the methods
 * return an empty list, an empty array or null.
 */
using System;
using System.Collections;
using System.Windows.Forms;


using SyriFen.PIM;
using SyriFen.Contacts;
using SyriFen.PIM.OutlookEx;

using SyriFen.PIM.DragAndDrop;
using SyriFen.Application;

using SyriFen.YA3.Calllog;

using SyriFen.YA3.Shutters.ContactShutter;
using SyriFen.PIMFramework.Services;
using SyriFen.Text;


namespace SyriFen.YA3.Library
{
    public class DragTools
    {
        /// <summary>
        /// The contact and call log formats are checked by type, while the contact tree row format
        /// is checked by its full type name string.
        /// </summary>
        private static readonly System.Type theContactType = typeof(SyriFen.PIM.DragAndDrop.ContactDragData);
        private static readonly string rowDataTypeName = typeof(PCLRowData).FullName;
        private static readonly System.Type theCallLogType2 = typeof(CallLogEntry2);

        // Private Constructor to prevent new instance from being created. We just want the static methods here.
        private DragTools() { }

		// returns false if and only if there was an error parsing the contact information
		private static bool GetNumbersFromFramework(IList phones, IDataObject dragdata)
		{
			// Every phone of each contact the PIM view reads is added to the list. A single
			// contact is wrapped in a one-element array so that both cases share the same loop.
			// The view is disposed whether or not reading throws.
			try
			{
				PIMView view = new PIMView();

				object o;
				try
				{
					o = view.GetObject(dragdata);
				}
				catch (ProfileException)
				{
					// A profile error shows the synchronizer's message and returns false without
					// logging. Other exceptions are logged and then fall through to the count
					// check.
					PIMSynchronizerService.ShowProfileException();
					return false;
				}
				finally
				{
					view.Dispose();
				}

				if (o is IContact)
				{
					o = new object[] { o };
				}
				if (o is ICollection)
				{
					foreach (object o2 in (ICollection)o)
					{
						if (o2 is IContact)
						{
                    				IContact pimContact = (IContact)o2;
        							foreach (IPhone phone in pimContact.Phones)
								{
									phones.Add(phone);
								}
						}
					}
				}
			}
			catch (Exception ex)
			{
                Log.LogException("DragTools", ex);
			}
			// The result is true only when the list holds at least one phone, so contacts without
			// phones also yield false.
			return phones.Count > 0;
		}

		/// <summary>
		/// The formats are tried in this order: contact drag data, call log entry, contact tree
		/// row, PIM view objects, drag source, and finally a string. The drag source and string
		/// branches run only when the PIM view path produced no phones.
		/// </summary>
		public static ArrayList NumbersFromDragEventArgs(DragEventArgs e)
		{
			ArrayList result = new ArrayList(0);
			if (e.Data.GetDataPresent(theContactType))
			{
				ContactDragData data = (SyriFen.PIM.DragAndDrop.ContactDragData)e.Data.GetData(theContactType);

				foreach (DragDataItem item in data.GetNumbers())
				{
					result.Add(new Phone(item.ItemLabel, item.ItemValue));
				}
			}
			else if (e.Data.GetDataPresent(theCallLogType2))
			{
				ICallLogEntry2 entry = (ICallLogEntry2)e.Data.GetData(theCallLogType2);
				result.Add(new Phone(string.Empty, entry.DialableNumber));
			}
			else if (e.Data.GetDataPresent(rowDataTypeName, false))
			{
				PCLRowData rowData = e.Data.GetData(rowDataTypeName) as PCLRowData;
				if (rowData != null && rowData.IsContact && rowData.Data != null)
				{
					ContactTreeContactItem item = rowData.Data as ContactTreeContactItem;
					if (item != null)
					{
						IContact pimContact = item.pimContact;
						foreach (IPhone phone in pimContact.Phones)
						{	
							// Only phones that implement ICloneable are added, each one as its
							// clone. Phones that cannot be cloned are skipped.
							ICloneable clone = phone as ICloneable;
							if (clone != null)
							{
								result.Add(clone.Clone() as IPhone);
							}
						}
					}
				}
			}
			else if (!GetNumbersFromFramework(result, e.Data))
            {
				// check if it is from PCL
                IDragSource source = PIM.DragAndDrop.DragSourceManager.GetSourceFromEvent(e);
                // HandleDragEnter runs before GetData so that the source has generated its rows.
                if (source != null)
                {
                    // generate data
                    source.HandleDragEnter();
                    IList rows = source.GetDataFormat().GetData();
                    // A drag of two or more rows gives no numbers here.
                    if (rows.Count == 1)
                    {
                        ContactDragData data = (SyriFen.PIM.DragAndDrop.ContactDragData)rows[0];
                        foreach (DragDataItem item in data.GetNumbers())
                        {
                            result.Add(new Phone(item.ItemLabel, item.ItemValue));
                        }
                    }
                }
                else
                {
                    // check if it is a phone number
                    string phonenumber = (string)e.Data.GetData(typeof(string));
                    // A string that parses as a phone number becomes a single phone labelled
                    // "phone". An unparseable string adds nothing.
                    if (PhoneParser.IsValidPhone(phonenumber))
                    {
                        result.Add(new Phone("phone", phonenumber));
                    }
                }
			}

			return result;
		}

		/// <summary>
		/// A contact tree row gives its underlying contact. Otherwise the PIM view is tried, then a
		/// drag source, then a string phone number. Any exception is logged and the contacts
		/// collected so far are returned.
		/// </summary>
		public static IContact[] ContactsFromDragEventArgs(System.Windows.Forms.DragEventArgs e)
		{            
			ArrayList contacts = new ArrayList();

			try
			{
				if (e.Data.GetDataPresent(rowDataTypeName, false))
				{
					PCLRowData rowData = e.Data.GetData(rowDataTypeName) as PCLRowData;
					if (rowData != null && rowData.IsContact && rowData.Data != null)
					{
						ContactTreeContactItem item = rowData.Data as ContactTreeContactItem;
						if (item != null)
						{
							contacts.Add(item.pimContact);
						}
					}
				}
				else
				{
					PIMView view = new PIMView();

					object o;
					try
					{
						// The view is disposed even when GetObject throws. The exception then
						// reaches the outer catch.
						o = view.GetObject(e.Data);
					}
					finally
					{
						view.Dispose();
					}

					if (o is IContact)
					{
						contacts.Add(o);
					}
					else if (o is ICollection)
					{
						foreach (object o2 in (ICollection)o)
						{
							if (o2 is IContact)
							{
								contacts.Add(o2);
							}
						}
					}
					else
					{
                        // from PCL
                        IDragSource source = PIM.DragAndDrop.DragSourceManager.GetSourceFromEvent(e);
                        if (source != null)
                        {
                            source.HandleDragEnter();
                            IList rows = source.GetDataFormat().GetData();
                            foreach (ContactDragData data in rows)
                            {
                                // Each drag-source row becomes a new contact that carries only the
                                // dragged numbers.
                                IContact c = new Contact();
                                ArrayList numbers = new ArrayList();
                                foreach (DragDataItem item in data.GetNumbers())
                                {
                                    numbers.Add(new Phone(item.ItemLabel, item.ItemValue));
                                }
                                c.Phones = (IPhone[])numbers.ToArray(typeof(IPhone));
                                contacts.Add(c);
                            }
                        }
                        else
                        {
                            // generate a contact from telephone number
                            string phonenumber = (string)e.Data.GetData(typeof(string));
                            if (PhoneParser.IsValidPhone(phonenumber))
                            {
                                // The contact made from a dragged string holds just one phone,
                                // labelled "phone".
                                IContact c = new Contact();
                                c.Phones = new IPhone[] { new Phone("phone", phonenumber) };
                                contacts.Add(c);
                            }
                        }
                    }
                }
			}
			catch (Exception ex)
			{
				SyriFen.Application.Log.LogMsg("DragTools", "DragTools may not support the dragged format, as it has the following exception when parse the data " + ex);
			}
			
			return (IContact[])contacts.ToArray(typeof(IContact)); 
		}

		public static IContact ContactFromDragEventArgs(System.Windows.Forms.DragEventArgs e)
		{			
			IContact pimContact = null;
			// A contact tree row is handled without going through ContactsFromDragEventArgs.
			if (e.Data.GetDataPresent(rowDataTypeName, false))
			{
				PCLRowData rowData = e.Data.GetData(rowDataTypeName) as PCLRowData;
				if (rowData != null && rowData.IsContact && rowData.Data != null)
				{
					ContactTreeContactItem item = rowData.Data as ContactTreeContactItem;
					if (item != null)
					{
						pimContact = item.pimContact;
					}
				}
			}
			else
			{
				// don't put the onus on the receiving code to check type of source
				// e.g. mouse over list item and the CallLogEntry2 is hiding in e.Data
				if (e.Data.GetDataPresent(theCallLogType2) || e.Data.GetDataPresent(theCallLogType2))
				{
					return null;
				}

				// Only the first of several dragged contacts is returned, or null when there are
				// none.
				IContact[] contacts = ContactsFromDragEventArgs(e);
				pimContact = contacts.Length == 0 ? null : contacts[0];
			}

			return pimContact;
		}

		/// <summary>
		/// Returns the dragged call log entry, or null when the data does not carry one.
		/// </summary>
		public static ICallLogEntry2 CallLogEntryFromDragEventArgs(DragEventArgs e)
		{
			if (e.Data.GetDataPresent(theCallLogType2))
			{
				return (ICallLogEntry2)e.Data.GetData(theCallLogType2);
			}
			return null;
		}
	}
}
