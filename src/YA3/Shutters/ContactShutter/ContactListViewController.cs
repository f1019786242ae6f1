/*
 * Controls a contact list view and the add and edit windows opened from it. The constructor finds
 * the contact and display-settings services, then finds or creates the personal and corporate root
 * groups. These roots are kept in static fields that all instances share. It then subscribes to
 * store changes. Add and edit requests reuse or open a ContactInformationWindow, registered in a
 * shared key-to-window table. The window's ContactCreated event returns to OnContactCreated, which
 * creates or updates the contact. Closing the window removes its table entry. Group, contact and
 * drag operations pass straight to the contacts service.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using SyriFen.Contacts;
using SyriFen.Search;
using SyriFen.Search.PIMSearch;
using SyriFen.YA3.Services;
using SyriFen.Framework;
using App = SyriFen.Framework.App;
using SyriFen.Application;
using SyriFen.Library;
using SyriFen.Controls;
using SyriFen.Controls.ListViewControl;
using SyriFen.YA3.Services.DialService;
using SyriFen.PIM;
using SyriFen.DesktopAssistant;
using SyriFen.PIMFramework.Services;

namespace SyriFen.YA3.Shutters.ContactShutter
{
	public partial class ContactListViewController : ListViewTreeViewController, IDisposable
	{

		#region Constants

		/// <summary>
		/// Table key for the one blank "new contact" window. AddContact uses it when no initial
		/// contact is given, so repeated requests bring back the same window.
		/// </summary>
		const string newContactKey = "new Contact";

		#endregion

		#region Variables

		/// <summary>
		/// Every group and contact change goes through this service. It is resolved in the
		/// constructor, which throws if it is missing.
		/// </summary>
		protected ContactsService pimService;
		protected ContactDisplaySettingsService contactdisplayservice;

		protected bool contactAdded = false;//Used to prevent selecting the row being edited after apply is clicked

		/// <summary>
		/// Shared by all controller instances. It maps a key from ContactKey (or newContactKey) to
		/// the open window for it, so AddContact and EditContact reuse a window instead of opening
		/// a second one. Entries are added when a window is created and removed when it closes.
		/// </summary>
		protected static Hashtable mapContactToWindow = Hashtable.Synchronized(new Hashtable());

		/// <summary>
		/// Static, so the most recently constructed controller sets these for every instance. The
		/// personal root is the default parent for new contacts and groups.
		/// </summary>
		public static IGroup RootGroupPersonal = null;
		public static IGroup RootGroupCorporate = null;

        protected MessageBoxForm messageBox;
		public int NumberOfUserCreatedGroups;
		public ContactShutter ContactShutter;
		public ViewType ViewType;

        #endregion

        #region Constructors / Initializers

        /// <summary>
        /// Fails with ApplicationException if either the contacts service or the display-settings
        /// service is not registered. Event handlers are attached only after both root groups are
        /// known.
        /// </summary>
        public ContactListViewController()
		{
			pimService = App.ServiceRegistry.Lookup(typeof(ContactsService).FullName) as ContactsService;
			if (pimService == null)
			{
				throw new ApplicationException("Could not find ContactsService.");
            }

			contactdisplayservice = App.ServiceRegistry.Lookup(typeof(ContactDisplaySettingsService).FullName) as ContactDisplaySettingsService;
			if (contactdisplayservice == null)
			{
				throw new ApplicationException("Could not find ContactDisplaySettingsService.");
			}

			OfflineService offlineService = App.ServiceRegistry.Lookup(typeof(OfflineService).FullName) as OfflineService;
			// Decides below whether a missing corporate root is created locally or waited for.
			bool offline = offlineService.GetOffline();

			// GetGroups(null) returns the top-level groups, and the roots are recognised by name.
			IGroup[] rootGroups = pimService.GetGroups(null);
			foreach (IGroup rootGroup in rootGroups)
			{
				if (rootGroup.Name == Globals.PersonalContactsRootName)
					RootGroupPersonal = rootGroup;

				if (rootGroup.Name == Globals.CorporateContactsRootName)
					RootGroupCorporate = rootGroup;
			}

			//Personal contacts
			if( RootGroupPersonal == null )
			{
				// With no personal root, one is created at top level (null parent), and the group
				// returned by the service is the one stored.
				IGroup group = new Group(Globals.PersonalContactsRootName);
				group.GroupType = GroupType.Personal;
				RootGroupPersonal = pimService.CreateGroup(group, null, OperationContext.DontCare);
			}

			//Corporate contacts
			while (RootGroupCorporate == null)
			{
				// While online, this polls the top-level groups every 500 ms until the corporate
				// root appears, and the constructor blocks until then.
				rootGroups = pimService.GetGroups(null);
				foreach (IGroup rootGroup in rootGroups)
				{
					if (rootGroup.Name == Globals.CorporateContactsRootName)
					{
						RootGroupCorporate = rootGroup;
						break;
					}
				}

				// Offline, the loop always ends after one pass, even if no group was found; the
				// group created then becomes RootGroupCorporate.
				if (offline)
				{
					// If we're offline then we just create an empty group for the corp contacts.
					if (RootGroupCorporate == null)
					{
						IGroup group = new Group(Globals.CorporateContactsRootName);
						group.GroupType = GroupType.Corporate;
						RootGroupCorporate = pimService.CreateGroup(group, null, OperationContext.DontCare);
					}
					break;
				}

				// We wait for the group to be made and the contacts inserted.
				if (RootGroupCorporate == null)
					Thread.Sleep(500);
			}

            // Dispose removes both of these handlers again.
            pimService.PIMChanged += new PIMChangedEventHandler(OnPIMChanged);
			pimService.OnForceUpdate += new EventHandler(OnPimServiceForceUpdate);
		}

		/// <summary>
		/// Builds the table key for a contact's window. PIM-backed contacts use their PIM id or
		/// foreign key. Unsaved contacts (ID -1) use their non-empty first, middle and last names
		/// and company, each followed by '^'; for example, first "Ann" and last "Lee" give
		/// "Ann^Lee^". If every part is empty, a new GUID is used, so such contacts never share a
		/// window. All other contacts use their decimal ID.
		/// </summary>
		static string ContactKey(IContact contact)
		{
			PIMContact pimContact = contact as PIMContact;
			if (pimContact != null)
				return pimContact.PimID;

			if (contact.ContactType == ContactType.PIM)
				return contact.ForeignKey;

			if (contact.ID == -1)
			{
				string result = string.Empty;

				if (contact.FirstName != null && contact.FirstName.Length > 0)
					result += contact.FirstName + "^";

				if (contact.MiddleName != null && contact.MiddleName.Length > 0)
					result += contact.MiddleName + "^";

				if (contact.LastName != null && contact.LastName.Length > 0)
					result += contact.LastName + "^";

				if (contact.CompanyName != null && contact.CompanyName.Length > 0)
					result += contact.CompanyName + "^";
				
				if (result == string.Empty)
					result = System.Guid.NewGuid().ToString();
				
				return result;
			}

			return Convert.ToString( contact.ID, 10 );
		}

		/// <summary>
		/// The values are copied to a list first because each Close raises Closing. Its handler
		/// removes the entry from the table while the loop is still running.
		/// </summary>
		internal static void CleanupContactInformationWindows()
		{
			System.Collections.ArrayList arrayList = new System.Collections.ArrayList(mapContactToWindow.Values);
						
			foreach (ContactInformationWindow window in arrayList)
			{
				window.Close();
			}
		}

		#endregion

		/// <summary>
		/// Detaches this controller's handlers from a closing window and removes its table entry,
		/// using the key stored in the window's Tag. Passing a new delegate to -= works because
		/// delegates compare equal by target and method.
		/// </summary>
		void DestroyContactAddOrEditWindow( object sender )
		{
			ContactInformationWindow contactInformationWindow = (ContactInformationWindow) sender;

			if( contactInformationWindow != null )
			{
				lock( mapContactToWindow )
				{
					contactInformationWindow.ContactCreated -= new EventHandler( this.OnContactCreated );
					contactInformationWindow.Closing -= new System.ComponentModel.CancelEventHandler( this.OnContactAddOrEditWindowClosing );

					string contactKey = (string)contactInformationWindow.Tag;
					mapContactToWindow.Remove( contactKey );
				}

				GC.Collect();
			}
		}

		void OnContactAddOrEditWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			DestroyContactAddOrEditWindow( sender );
		}

		/// <summary>
		/// Raised when the user applies a window, and EditMode chooses between update and create.
		/// In edit mode, a PIM-backed contact is first synced into the PIM item found by its
		/// ForeignKey, then updated in the store. In add mode, the target is the group held in
		/// UserData. PIM contacts are imported from their PIM item, and others are created
		/// directly. Display settings are saved in both modes.
		/// </summary>
		protected virtual void OnContactCreated( object sender, EventArgs args )
		{
			ContactInformationWindow window = sender as ContactInformationWindow;

			IContact contact = window.Contact;

			if (window.EditMode == true)
			{
				contactAdded = false;
				// Push the changes from the contact into the PIM object.
				if (contact.ContactType == ContactType.PIM)
				{
					// Disposed in finally so it is released even if the sync throws. Errors are
					// only logged, and the store update below still runs.
					PIMView pimView = new PIMView();
					try
					{
						IAddressBookItem addressBookItem = pimView.GetObject(contact.ForeignKey) as IAddressBookItem;
						if (addressBookItem != null)
							PIMSynchronizerService.SyncContact(contact, (IContact) addressBookItem);
					}
					catch (Exception err) 
					{
						Log.LogException("ContactCreated-SyncContact", err);
					}
					finally
					{
						pimView.Dispose();
					}
				}
			
				pimService.UpdateContact( contact, OperationContext.DontCare );
			}
			else
			{
				contactAdded = true;
				IGroup group = window.UserData as IGroup;
				// If the parent was null, or was deleted while the window was open, the contact
				// goes under the personal root.
				if( group == null )
				{
					group = RootGroupPersonal;
				}

				if( pimService.Groups.Contains( group ) == false )
				{
					group = RootGroupPersonal;
				}


				if (contact.ContactType == ContactType.PIM)
				{
					PIMView pimView = new PIMView();
					try
					{
						IContact contactToInsert = pimView.GetObject(contact.ForeignKey) as IContact;
						if (contactToInsert != null)
							PIMSynchronizerService.ImportContacts(new ArrayList { contactToInsert }, group);
					}
					catch (Exception err)
					{
						Log.LogException("ContactCreated-ImportContacts", err);
					}
					finally
					{
						pimView.Dispose();
					}
				}
				else
				{
					pimService.CreateContact(window.Contact, group,
						OperationContext.DontCare);
				}
			}

			// Set the contact display settings.
			contactdisplayservice.SetSettings( window.Contact, window.ContactDisplaySettings );
		}


		/// <summary>
		/// Recursively copies a group under destGroup. It creates a group with the same name and
		/// the destination's type, adds the contacts the service returns for the source group, then
		/// copies each child group under the new one. For example, copying A{B{C}} into D yields
		/// D/A, D/A/B and D/A/B/C.
		/// </summary>
		void CopyGroupToGroupImpl( IGroup group, IGroup destGroup )
		{
			IGroup ng = new Group( group.Name );
			ng.GroupType = destGroup.GroupType;
			// The group returned by CreateGroup replaces ng and becomes the parent for the added
			// contacts and the child copies.
			ng = pimService.CreateGroup( ng, destGroup, OperationContext.DontCare );

			IContactFilter filter = new ContactFilter();
			// The filter matches on a group built from the source group's ID alone.
			filter.Group = (IGroup) new Group( group.ID );

			IContact[] contactsInGroup = pimService.GetContacts( filter );
			if( contactsInGroup != null && contactsInGroup.Length > 0 )
			{
				pimService.AddContactsToGroup( contactsInGroup, ng, OperationContext.DontCare );
			}

			IGroup[] groups = pimService.GetGroups( group );
			foreach( IGroup tempGroup in groups )
			{
				CopyGroupToGroupImpl( tempGroup, ng );
			}
		}


		protected virtual void CopyGroupToGroup( IGroup group, IGroup destGroup )
		{
			CopyGroupToGroupImpl( group, destGroup );
		}

		protected virtual void MoveGroupToGroup( IGroup group, IGroup destGroup)
		{
			pimService.MoveGroup( group, destGroup, OperationContext.DontCare );
		}

		protected virtual string GetNewGroupName()
		{
			return LocalizationHelper.LoadString("newgroup", ResourceHelper.GetResourceManager());
		}

		#region Interaction Methods

        /// <summary>
        /// Rebuilds rowData with one PCLRowData per node, starting at displayRootBranchNode and
        /// following the next links. An empty display tree gives no rows.
        /// </summary>
        public override void BuildRowDataArray()
        {
            // Build the data array
            ClearRowData();

            ListViewTreeNode rootBranchNode = theTree.displayRootBranchNode;
            while (rootBranchNode != null)
            {
                rowData.Add(new PCLRowData(rootBranchNode));
                rootBranchNode = rootBranchNode.next;
            }
        }

		public virtual void InitializeView()
		{
		}

		/// <summary>
		/// Empty hook for derived views. OnPimServiceForceUpdate runs it on the main UI thread.
		/// </summary>
		public virtual void Update()
		{
		}

		public virtual void UpdateGroup( IGroup group )
		{
			if( group != null )
			{
				pimService.UpdateGroup( group, OperationContext.DontCare );
			}
		}

		/// <summary>
		/// After the group is destroyed, contacts that now belong to no group are deleted as well.
		/// </summary>
		public virtual void DeleteGroup( IGroup group )
		{
			pimService.DestroyGroup( group, OperationContext.DontCare );
			pimService.DeleteContactsWithNoParents();
        }

        /// <summary>
        /// Opens, or brings forward, the add window for a contact; a null initialContactInfo means
        /// a blank new contact. An existing window under the same key is reused as it is, so the
        /// parent and contact from the first call are kept.
        /// </summary>
        public virtual void AddContact(IContact initialContactInfo, IGroup parent)
		{
			ContactInformationWindow window = null;

			String contactKey;
			// If the initial contact info is null, then we are going to be creating a new contact.  To prevent multiple
			// "New Contact" windows we cache a window against a special key value.
			if (initialContactInfo == null)
				contactKey = newContactKey;
			else
				contactKey = ContactKey(initialContactInfo);

			if( mapContactToWindow[ contactKey ] != null )
				window = (ContactInformationWindow) mapContactToWindow[ contactKey ];

			if( window == null )
			{
				window = new ContactInformationWindow();
				window.ContactCreated += new EventHandler( OnContactCreated );
				window.Closing += new System.ComponentModel.CancelEventHandler( OnContactAddOrEditWindowClosing );

				IContact initialContact = null;
				if( initialContactInfo != null )
				{
					initialContact = (IContact) initialContactInfo;
				}

				// The window is registered and tagged with its key before it is shown, so its
				// Closing handler can find and remove the entry.
				mapContactToWindow[ contactKey ] = window;

				window.Tag = contactKey;

				// Add windows always open in the personal view. The parent is kept in UserData for
				// OnContactCreated to read.
				window.SetContactAndViewType( initialContact, ViewType.Personal );
				window.UserData = parent;
				window.EditMode = false;
			}

			if( window.WindowState == FormWindowState.Minimized )
				window.WindowState = FormWindowState.Normal;

			// Setting TopMost to true for the duration of Show brings the window in front of other
			// windows. The saved value is then restored.
			bool savedTopMost = window.TopMost;

			window.TopMost = true;
			window.Show();
			window.TopMost = savedTopMost;
		}

		public virtual void AddGroup(IGroup parent)
		{
			// Named with the localized default group name. It goes under parent, or under the
			// personal root when parent is null.
			IGroup group = new Group( GetNewGroupName() );
			group.GroupType = GroupType.Personal;

			if( parent != null )
			{
				pimService.CreateGroup( group, parent, OperationContext.DontCare );
			}
			else
			{
				pimService.CreateGroup( group, RootGroupPersonal, OperationContext.DontCare );
			}
		}

		public virtual void ConfirmDeleteGroup(IGroup group)
		{
            this.ContactShutter.DisplayGroupDeleteConfirmation(group);
        }



		/// <summary>
		/// A contact missing from the in-memory store gets a warning through ActionListService, if
		/// that service is registered, and no window. Otherwise the window under the contact's key
		/// is reused, or a new one is opened. Corporate controllers open the corporate view. Search
		/// results open a roamable contact as personal only if it is in a personal group.
		/// Everything else opens as personal.
		/// </summary>
		public virtual void EditContact(IContact contact)
		{
			if (pimService.GetContactsByIdsFromMem(new int[] {contact.ID}).Length == 0)
			{
				ActionListService action_list_service = App.ServiceRegistry.Lookup(typeof(ActionListService).FullName) as ActionListService;
				if (action_list_service != null)
				{
					// The contact's display name is appended to the message key passed to
					// ShowMessage.
					action_list_service.ExecuteAction("ShowMessage", this, "warninglowercase", "warninguppercase", "contactdoesnotexist%%" + contactdisplayservice.DisplayName(contact));
				}
				return;
			}

			string contactKey = ContactKey(contact);

			ContactInformationWindow window = (ContactInformationWindow) mapContactToWindow[ contactKey ];
			if (window == null)
			{
				window = new ContactInformationWindow();
				window.ContactCreated		+= new EventHandler( OnContactCreated );
				window.Closing				+= new System.ComponentModel.CancelEventHandler( OnContactAddOrEditWindowClosing );

        mapContactToWindow[ contactKey ] = window;
				window.Tag = contactKey;

				var viewType = ViewType.Personal;
				if (this is CorporateListViewController)
					viewType = ViewType.Corporate;
				else if (this is SearchResultsViewController)
				{
					if (contact.ContactType == ContactType.Roamable)
						viewType = pimService.IsContactInPersonalGroup(contact) ? ViewType.Personal : ViewType.Corporate;
					else
						viewType = ViewType.Personal;
				}
        
        window.SetContactAndViewType(contact, viewType);
				window.EditMode = true;
			}
		  else if (this is PCLViewController)
			{
				// A reused window opened earlier from the corporate view switches to the personal
				// view when the contact is edited from this list.
				if (window.SourceView == ViewType.Corporate)
				{
					window.SetContactAndViewType(contact, ViewType.Personal);
					window.EditMode = true;
				}
			}
			else if (this is SearchResultsViewController)
			{
				// From search results, only a roamable contact in a personal group switches a
				// corporate-view window to personal.
				if (window.SourceView == ViewType.Corporate && contact.ContactType == ContactType.Roamable && pimService.IsContactInPersonalGroup(contact))
				{
					window.SetContactAndViewType(contact, ViewType.Personal);
					window.EditMode = true;
				}
			}

			if( window.WindowState == FormWindowState.Minimized )
				window.WindowState = FormWindowState.Normal;

			window.Activate();
			window.Show();
		}

		public virtual void ConfirmDeleteContacts(Hashtable groupsToContacts)
		{
            this.ContactShutter.DisplayContactsDeleteConfirmation(groupsToContacts);
		}

		/// <summary>
		/// groupsToContacts maps each IGroup to an ArrayList of its IContacts. Contacts are removed
		/// from each listed group, and then only contacts left in no group are deleted. A contact
		/// removed from one group but still in another is kept.
		/// </summary>
		public virtual void DeleteContacts(Hashtable groupsToContacts)
		{
            foreach (IGroup group in groupsToContacts.Keys)
			{
				IContact[] contactsToRemove = (IContact[]) ((ArrayList)groupsToContacts[ group ]).ToArray(typeof(IContact));
				pimService.RemoveContactsFromGroup( contactsToRemove, group, OperationContext.DontCare );
			}
				
			pimService.DeleteContactsWithNoParents();
		}

        public virtual void CopyContactsToGroup( IContact[] contacts, IGroup group )
        {
            pimService.AddContactsToGroup( contacts, group, OperationContext.DontCare );
        }

        public virtual void MoveContactsToGroup( Hashtable groupsToContacts, IGroup destGroup )
        {
            foreach (IGroup group in groupsToContacts.Keys)
            {
                // Same map shape as in DeleteContacts, and each group's contacts move from that
                // group to destGroup.
                IContact[] contacts = (IContact[])((ArrayList)groupsToContacts[group]).ToArray(typeof(IContact));
                pimService.MoveContacts(contacts, group, destGroup, OperationContext.DontCare);
            }
        }

		/// <summary>
		/// Returns the index of the first row whose contact is the same object, by reference
		/// comparison through the interface, or -1 if there is none.
		/// </summary>
		public int FindFirstRowContaining( IContact contact )
		{
			for(int i = 0; i < RowData.Count; ++i )
			{
				PCLRowData rowData = RowData[i] as PCLRowData;
				IContact tempContact = rowData.GetContact();
				if( tempContact == contact )
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Acts only when exactly one row is selected, it is a PCLRowData, and its contact has a
		/// default phone. When PrepareToDial returns true, the user may edit the number in a dialog
		/// before Dial. Otherwise the prepared request is dialed as it is.
		/// </summary>
		public virtual void DialSelectedRow()
		{
			List<IRowData> selectedRows = GetSelectedRows();
			if( selectedRows.Count == 1 )
			{
				if( !( selectedRows[0] is PCLRowData ) )
					return;

				PCLRowData rowItem = selectedRows[0] as PCLRowData;
				if( rowItem != null )
				{
					IContact contact = rowItem.GetContact();
					if( contact == null || contact.DefaultPhone == null )
						return;

					DialService dialService = App.ServiceRegistry.Lookup(typeof(DialService).FullName) as DialService;
					IDialHandler editedDialRequest;
					if (dialService.PrepareToDial(contact, out editedDialRequest))
					{
						editedDialRequest.EditedNumber = dialService.ShowEditPhoneDialog(editedDialRequest.EditedNumber);
					}
					dialService.Dial(editedDialRequest);
				}
			}
		}

		#endregion

		#region IDisposable Members
		private bool disposed = false;
		/// <summary>
		/// The disposed flag makes the unsubscribing happen once, while base.Dispose runs on every
		/// call.
		/// </summary>
		public override void Dispose()
		{
			if( !disposed )
			{
				disposed = true;
				pimService.OnForceUpdate -= new EventHandler(OnPimServiceForceUpdate);
				pimService.PIMChanged -= new PIMChangedEventHandler(OnPIMChanged);
			}
			
			base.Dispose();
		}

		#endregion

		#region IDropListener Members

		/// <summary>
		/// Drags over the list, on a row or below the rows, reach the handlers below with the row
		/// under the pointer (null below the last row).
		/// </summary>
		public override void AddView(IListView aView)
		{
			base.AddView(aView);
			aView.Control.DragEnter += new DragEventHandler(OnViewDragEnter);
			aView.Control.DragDrop += new DragEventHandler(OnViewDragDrop);
			aView.Control.DragLeave += new EventHandler(OnViewDragLeave);
		}

		/// <summary>
		/// Sets Copy and returns true only for a file drop onto a contact row whose item can be
		/// chatted to, and not when the data holds a WAB object. Returns false otherwise, leaving
		/// the effect unchanged. HandleDragDrop repeats these checks without the WAB test.
		/// </summary>
		public virtual bool HandleDragEnter(DragEventArgs e, PCLRowData theRowData)
		{
			bool dropEventHandled = false;

			if (theRowData != null && theRowData.Data != null &&
				theRowData.IsContact == true)
			{
				if (e.Data.GetDataPresent(DataFormats.FileDrop))
				{
					if (!PIM.PIMSources.WAB.HasObject(e.Data))
					{
						ContactTreeContactItem contactItem = theRowData.Data as ContactTreeContactItem;
						if (contactItem.CanChatToThisContact)
						{
							e.Effect = DragDropEffects.Copy;
							dropEventHandled = true;
        }
			}
				}
			}

			return dropEventHandled;
		}
		
		public virtual bool HandleDragDrop(DragEventArgs e, PCLRowData theRowData)
		{
			bool dropEventHandled = false;

			if (theRowData != null && theRowData.Data != null &&
				theRowData.IsContact == true)
			{
				if (e.Data.GetDataPresent(DataFormats.FileDrop))
				{
					ContactTreeContactItem contactItem = theRowData.Data as ContactTreeContactItem;
					if (contactItem.CanChatToThisContact)
					{
						e.Effect = DragDropEffects.Copy;
						dropEventHandled = true;
					}
				}
			}

			return dropEventHandled;
		}

		public virtual void HandleDragLeave()
		{
		}
		#endregion

        #region Event Handlers

        private void OnPimServiceForceUpdate(object sender, EventArgs e)
		{
			// Update runs through App.MainUIThread, so the view refresh happens on the main UI
			// thread whatever thread raised the event.
			App.MainUIThread.Execute( new MethodInvoker( Update ) );
		}

		/// <summary>
		/// Drag coordinates arrive in screen space and are converted to the view's client space
		/// before the row lookup. Returns null below the last row or for a row that is not a
		/// PCLRowData.
		/// </summary>
		private PCLRowData RowAt(DragEventArgs e)
		{
			System.Drawing.Point point = View.Control.PointToClient(new System.Drawing.Point(e.X, e.Y));
			return View.GetRow(point.X, point.Y) as PCLRowData;
		}

		private void OnViewDragEnter(object sender, DragEventArgs e)
		{
			HandleDragEnter(e, RowAt(e));
		}

		private void OnViewDragDrop(object sender, DragEventArgs e)
		{
			HandleDragDrop(e, RowAt(e));
		}

		private void OnViewDragLeave(object sender, EventArgs e)
		{
			HandleDragLeave();
		}
		#endregion
	}
}
