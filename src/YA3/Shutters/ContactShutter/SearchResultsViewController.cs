/*
 * Drives the contact list when it shows search results instead of a group tree. A search by name
 * tokens or by contact filter queries the PIM service and merges the hits into a SortedList keyed
 * by name. The hits are copied into rowData, which is then sorted by label before the view is
 * redrawn. Each search suspends view updates and resets the view first, and resumes updates only
 * after rowData is rebuilt. The most recent search is kept so that deleting contacts can run it
 * again.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

using SyriFen.Library;

using SyriFen.Framework;

using SyriFen.Contacts;

using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Controls.ListViewControl;
using NameDisplayFormat = SyriFen.Search.NameDisplayFormat;

namespace SyriFen.YA3.Shutters.ContactShutter
{
	/// <summary>
	/// Summary description for SearchResultsViewController.
	/// </summary>
	public class SearchResultsViewController : ContactListViewController, IDisposable
	{
		#region IComparer Members

		/// <summary>
		/// Orders rows by Label with string.CompareTo, which is culture-sensitive. Update applies
		/// it on every refresh, so the SortedList key order is only an intermediate order.
		/// </summary>
		private class RowComparator : IComparer
		{
			public int Compare(object a, object b)
			{
				PCLRowData aData = a as PCLRowData;
				PCLRowData bData = b as PCLRowData;
				return aData.Label.CompareTo(bData.Label);
			}
		}

		#endregion

		#region Private Data

		private string[] searchTokens;
		/// <summary>
		/// Set by DoSearch(IContactFilter) and cleared by DoSearch(string[]), so whenever it is
		/// non-null it belongs to the most recent search. A filter search leaves searchTokens in
		/// place, which is why DeleteContacts checks this field first.
		/// </summary>
		private IContactFilter lastSearchFilter;
		private bool disposed;

		#endregion

		#region Initialization

		public SearchResultsViewController()
		{
			ViewType = ViewType.Search;
		}

		/// <summary>
		/// The search view is a flat list, so no tree root is created.
		/// </summary>
		protected override SyriFen.Controls.ListViewControl.ListViewTree CreateTreeRoot()
		{
			return null;
		}
		
		/// <summary>
		/// Drops all rows and resets the top row, the group count, the selection and the focus.
		/// Both DoSearch overloads call it before querying.
		/// </summary>
		public override void InitializeView()
		{
			rowData = new ArrayList();
			TopRow = 0;
			NumberOfUserCreatedGroups = 0;

			ClearSelected();
			ClearFocused();
		}

		public override void Update()
		{
			rowData.Sort(new RowComparator());
			UpdateView();
		}

		#endregion

		#region Add/Delete/Move

		public override void AddGroup(IGroup parent)
		{
			// It is not possible to add a group in search
		}

		public override void DeleteGroup(IGroup group)
		{
			// It is not possible to delete a group in search 
		}

		public override void DeleteContacts(Hashtable groupsToContacts)
		{
			// After the base removes the contacts, the most recent search runs again so that the
			// removed contacts leave the result rows.
			base.DeleteContacts (groupsToContacts);

			// after this delete take into account the deleted search results too
			if (lastSearchFilter != null)
				DoSearch (lastSearchFilter);
			else if (searchTokens != null)
				DoSearch (searchTokens);
		}

		public override void CopyContactsToGroup(IContact[] contacts, IGroup destPimGroup)
		{
			// A null target falls back to the personal root group before the base copy runs.
			if (destPimGroup == null)
			{
				destPimGroup = RootGroupPersonal;
			}
			base.CopyContactsToGroup (contacts, destPimGroup);
		}

		public override void MoveContactsToGroup(Hashtable groupsToContacts, IGroup destGroup)
		{
		}

		#endregion

		#region Public Members

		public int TotalContacts
		{
			get
			{
				return rowData.Count;
			}
		}

		/// <summary>
		/// Preform a name based search on the Pim
		/// </summary>
		/// <param name="nameTokens">the name tokens to search for</param>
		public void DoSearch(string[] nameTokens)
		{
			DisableViewUpdates();
			InitializeView();

			searchTokens = nameTokens;
			lastSearchFilter = null;

			IContact[] foundContacts = null;

			try
			{
				// An empty array, or a single empty token, means there is no name criterion, so
				// all contacts are fetched with a null filter.
				if ((nameTokens.Length == 0) || ((nameTokens.Length == 1) && (nameTokens[0].Length == 0)))
				{
                    foundContacts = pimService.GetContacts(null);
				}
				else
				{
                    foundContacts = pimService.GetContactsByNameTokens(nameTokens);
				}
			}
			catch
			{
				// A failed service call leaves an empty result instead of throwing, so the phone
				// fallback and the refresh in finally still run.
				foundContacts = new IContact[0];
			}
			finally
			{
                // If one single token and nothing has been found -> try a search on contained phone numbers
                if ((nameTokens != null) && (nameTokens.Length == 1))
                {
                    // The phone fallback runs only when exactly one token found nothing and that
                    // token passes IsNumeric. Input of six or more characters is cut to its last
                    // six behind a wildcard, so "0301234567" becomes "*234567". Shorter input such
                    // as "1234" is passed on unchanged.
                    if ((foundContacts == null) || (foundContacts.Length == 0))
                    {
                        string phoneNumberPattern = nameTokens[0];
                        // if only numeric -> try search for contact by number
                        if (IsNumeric(phoneNumberPattern))
                        {
                            IContactFilter phoneFilter = new ContactFilter();
                            phoneFilter.Contact = new Contact();
                            if (phoneNumberPattern.Length >= 6)
                            {
                                phoneNumberPattern = "*" + phoneNumberPattern.Substring(phoneNumberPattern.Length - 6);
                            }
                            Phone[] phones = new Phone[] { new Phone("", phoneNumberPattern) };
                            phoneFilter.Contact.Phones = phones;
                            foundContacts = pimService.GetContacts(phoneFilter);
                        }
                    }
                }


				// If the service returned null, rowData stays the empty list set by
				// InitializeView.
				if ( foundContacts != null )
				{
					SortedList sortedlist = new SortedList (foundContacts.Length);
					UpdateFoundList(ref sortedlist, foundContacts);
					rowData = new ArrayList (sortedlist.GetValueList());
				}
				// This runs in finally, so updates are re-enabled and the rows redrawn even after
				// a caught error.
				EnableViewUpdates();
				Update();
			}
		}
        
		public void DoSearch(IContactFilter searchFilter)
		{
			DisableViewUpdates();
			InitializeView();

			lastSearchFilter = searchFilter;

			// The caller's filter object is changed here and below, and that same object is the
			// one stored as lastSearchFilter.
			searchFilter.Ascending = true;

			IContact[] foundContacts = pimService.GetContacts(searchFilter);
            
			// Create the collection of rowData based on the sorted list
			SortedList sortedlist = new SortedList (foundContacts.Length);
			// Hits from both queries go into one SortedList, so a contact returned by both queries
			// appears only once.
			UpdateFoundList(ref sortedlist, foundContacts);
            
			// search for first name only in last name and last name in first name in case no first name has been given
			if ( searchFilter.Contact.FirstName.Length == 0 && searchFilter.Contact.LastName != "*" )
			{
				// With no first name given, a second query tries the last name as a first name:
				// LastName "Lee" becomes FirstName "Lee" with an empty LastName. A LastName of "*"
				// skips the second query in both branches.
				searchFilter.Contact.FirstName = searchFilter.Contact.LastName;
				searchFilter.Contact.LastName  = "";
				foundContacts = pimService.GetContacts(searchFilter);
				UpdateFoundList(ref sortedlist, foundContacts);
			}
			// search for first/last name reversed in case a first name has been given
			else if ( searchFilter.Contact.FirstName.Length != 0 && searchFilter.Contact.LastName != "*" )
			{
				// With both names given, the second query swaps them, so "Ann"/"Lee" also finds
				// contacts stored as "Lee"/"Ann".
				string tmp = searchFilter.Contact.FirstName;
				searchFilter.Contact.FirstName = searchFilter.Contact.LastName;
				searchFilter.Contact.LastName  = tmp;
				foundContacts = pimService.GetContacts(searchFilter);
				UpdateFoundList(ref sortedlist, foundContacts);
			}
			
			// The row list is a separate copy of the sorted list's values.
			this.rowData = new ArrayList(sortedlist.GetValueList()); 
			EnableViewUpdates();
			Update();
		}

		/// <summary>
		/// Clear the search results
		/// </summary>
		public void ClearSearch()
		{
			// Empties the rows but keeps the saved search, the selection and the focus.
			rowData = new ArrayList();
			Update();
		}
		
		#endregion

		#region Public IDisposable Impl

		public override void Dispose()
		{
			if (!disposed) 
			{
				disposed = true;
			}
			// Always call base.Dispose()
			base.Dispose();				
		}
		
		#endregion

		#region Static Helpers

		/// <summary>
		/// Adds each contact as a level-1 PCLRowData marked as a search result. Its key is the
		/// contact's names in the default name order plus a counter. With FirstMiddleLast,
		/// Ann/""/Lee starts at "AnnLee0", and while that key is taken the counter rises to
		/// "AnnLee1" and so on. If any taken key already holds an equal contact, the new contact is
		/// not added.
		/// </summary>
		static void UpdateFoundList(ref SortedList sortedlist, System.Collections.Generic.IEnumerable<IContact> contacts)
		{
			foreach (IContact contact in contacts)
			{
                int duplicates = 0;
				ContactTreeContactItem cd = new ContactTreeContactItem (null, contact);
				cd.level = 1;
				bool bReplaceEntry = false;
				AppSettingsService appsettings = (AppSettingsService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName); 
				string key = "";
                if (appsettings.DefaultNameFormat == NameDisplayFormat.FirstMiddleLast)
                    key = contact.FirstName + contact.MiddleName + contact.LastName + duplicates.ToString();
                else
                    key = contact.LastName + contact.FirstName + contact.MiddleName + duplicates.ToString();
                            
                while(sortedlist.Contains(key))
                {
                    PCLRowData orgdata = sortedlist[key] as PCLRowData;
                    if ( orgdata != null )
                    {
                        ContactTreeContactItem orgcontact = orgdata.Data as ContactTreeContactItem;
                        if ( orgcontact != null && cd.pimContact.Equals(orgcontact.pimContact) )
                        {
                            bReplaceEntry = true;
                        }
                    }
                    duplicates++;
                    if (appsettings.DefaultNameFormat == NameDisplayFormat.FirstMiddleLast)
                        key = contact.FirstName + contact.MiddleName + contact.LastName + duplicates.ToString();
                    else if (appsettings.DefaultNameFormat == NameDisplayFormat.LastFirstMiddle)
                        key = contact.LastName + contact.FirstName + contact.MiddleName + duplicates.ToString();
                    else
                        key = "";
                }

				if (!bReplaceEntry)
				{
					PCLRowData item = new PCLRowData (cd);
					item.IsSearchResult = true;
					sortedlist.Add (key, item);
				}
			}
		}

		#endregion
        #region Private Static Helpers
        
        /// <summary>
        /// Matches one or more digits, optionally followed by a single '#': "12345" and "12345#"
        /// match, but "123-45" does not.
        /// </summary>
        private static readonly Regex _isNumeric = new Regex(@"^\d+[#]?$");

        private static bool IsNumeric (string num)
        {
            return _isNumeric.Match (num).Success;
        }
        #endregion
    }
}
