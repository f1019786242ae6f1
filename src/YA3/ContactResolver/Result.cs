/*
 * Holds the outcome of resolving one call's number and name against the contact store: the matched
 * contacts, the one picked, its contact type, and any MSN, LCS or WiredRed presence contacts. The
 * display strings are built on first read and cached under a lock on the instance. Setters,
 * ClearComputedFields and app-settings change events clear the cache flags so the next read
 * rebuilds them. When several contacts match, a chooser dialog runs on the main UI thread, and
 * closing it records the pick and asks ContactResolverService to rerun the messenger and WiredRed
 * searches. The constructor subscribes to PIM and settings events, and Dispose removes those
 * subscriptions.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Threading;
using System.Resources;

using SyriFen.Contacts;
using SyriFen.Presence.WiredRedService;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.YA3.Services;

namespace SyriFen.YA3.ContactResolver
{
	public class Result : IDisposable
	{
		/// <summary>
		/// The constructor turns null into an empty string for these four fields, so the Length
		/// checks in the display getters can run without a null test.
		/// </summary>
		private readonly string	number;
		private string          redirectingNumber;
		private string				  name;
		private string			    redirectingName;

		IPresenceContact       msnMessengerContact;
		IPresenceContact       lcsMessengerContact;
		IWiredRedContact       wiredRedContact;

		/// <summary>
		/// Each cached string is paired with a Computed flag. A string is only valid while its flag
		/// is true, and clearing the flag forces a rebuild on the next read.
		/// </summary>
		private string          displayName;
		private bool            displayNameComputed;
		private string          richDisplayName;
		private bool            richDisplayNameComputed;

		private string          displayNumber;
		private bool            displayNumberComputed;

		private string          richDisplayNameNumber;
		private bool            richDisplayNameNumberComputed;

		private bool			    resolved;
		private IContact[]      contacts;
		private IContact        selectedContact;
		private ContactType     contactType;

		/// <summary>
		/// Passed back to ContactResolverService for new searches. MultipleMatches also requires it
		/// to be non-null before the chooser can open.
		/// </summary>
		private readonly Request  request;
		private ContactChooserDialog  contactChooserDialog;
		private readonly ContactsService pimService;
		private readonly ResourceManager resourceManager;
    private readonly AppSettingsService appsettingsservice;
		/// <summary>
		/// Removes the handlers added in the constructor. A new delegate to the same method on the
		/// same instance compares equal, so the removal matches.
		/// </summary>
		public void Dispose()
		{
			pimService.PIMChanged -= new PIMChangedEventHandler( OnPimServicePIMChanged );
      appsettingsservice.Changed -= new AppSettingsService.AppSettingsChangedEventHandler( OnAppSettingsServiceChanged );
		}

		internal Result( string number, string name, string redirectingNumber, string redirectingName, Request request )
		{
			this.number = number ?? String.Empty;
			this.name = name ?? String.Empty;
			this.redirectingNumber = redirectingNumber ?? String.Empty;
			this.redirectingName = redirectingName ?? String.Empty;
			this.request = request;
			resolved = false;
			resourceManager = ResourceHelper.GetResourceManager();
			pimService = ( ContactsService ) App.ServiceRegistry.Lookup( typeof( ContactsService ).FullName );
			pimService.PIMChanged += new PIMChangedEventHandler( OnPimServicePIMChanged );
      appsettingsservice = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
      appsettingsservice.Changed += new AppSettingsService.AppSettingsChangedEventHandler(OnAppSettingsServiceChanged);
		}

		/// <summary>
		/// Returns an empty array instead of null when no contacts were set, so callers can
		/// enumerate without a check. Otherwise the stored array itself is returned.
		/// </summary>
		public IContact[] Contacts
		{
			get
			{
				lock ( this )
				{
					if ( contacts != null )
					{
						return contacts;
					}

					return new IContact[0];
				}
			}
		}

		public ContactType ContactType
		{
			get
			{
				lock ( this )
				{
					return contactType;
				}
			}
		}

		/// <summary>
		/// Precedence is: the selected contact's name from ContactDisplaySettingsService, then a
		/// count message when more than one contact matched, then the switch-supplied name, then
		/// the localized "unknownuppercase" text. The result stays cached until a setter or event
		/// clears displayNameComputed. The thread language is set before any resource lookup.
		/// </summary>
		public string DisplayName
		{
			get
			{
				lock ( this )
				{
					if ( displayNameComputed )
						return displayName;

          LanguageService lang = (LanguageService)App.ServiceRegistry.Lookup(typeof(LanguageService).FullName);
          lang.SetCurrentLanguageOnThread(Thread.CurrentThread);

					StringBuilder sb = new StringBuilder();

					if ( selectedContact != null )
					{
						ContactDisplaySettingsService svc = ( ContactDisplaySettingsService )App.ServiceRegistry.Lookup(typeof( ContactDisplaySettingsService ).FullName );
						sb.Append( svc.DisplayName( selectedContact ) );

						// A contact whose formatted name is empty or whitespace still gets the
						// localized unknown text.
						if ( sb.ToString().Trim().Length == 0 )
						{
							sb.Append( LocalizationHelper.LoadString( "unknownuppercase", ResourceHelper.GetResourceManager() ) );
						}
					}
					else if ( contacts != null && contacts.Length > 1 )
					{
						// The resource key carries the match count. For example, 3 contacts looks
						// up "parensxcontacts%%3".
						sb.Append( LocalizationHelper.LoadString( "parensxcontacts%%" + contacts.Length, resourceManager ) );
					}
					else
					{
						sb.Append( name.Length > 0 ? name : LocalizationHelper.LoadString( "unknownuppercase", ResourceHelper.GetResourceManager() ) );
					}

					displayName = sb.ToString();
					displayNameComputed = true;

					return displayName;
				}
			}
		}


		public string RichDisplayName
		{
			get
			{
				lock ( this )
				{
					if ( richDisplayNameComputed )
						return richDisplayName;

					// Built from DisplayName, so every path that clears displayNameComputed also
					// clears this flag to keep the two in step.
					richDisplayName = StringToRichString( DisplayName );
					richDisplayNameComputed = true;

					return richDisplayName;
				}
			}
		}

		public string RichDisplayNameNumber
		{
			get
			{
				lock ( this )
				{
					if ( richDisplayNameNumberComputed )
						return richDisplayNameNumber;

					// For example, a name "Front desk" and a display number "(100)" give "Front
					// desk (100)" before the rich markers are added.
					richDisplayNameNumber = StringToRichString( DisplayName + " " + DisplayNumber );
					richDisplayNameNumberComputed = true;

					return richDisplayNameNumber;
				}
			}
		}

		/// <summary>
		/// Wraps the number, or the unknown text, in parentheses and appends the localized "from"
		/// word plus the redirecting number when one exists. For example, number 200 redirected
		/// from 300 gives "(200 &lt;from&gt; 300)". The thread language is set even when the cached
		/// value is returned.
		/// </summary>
		public string DisplayNumber
		{
			get
			{
				lock ( this )
				{
          LanguageService lang = (LanguageService)App.ServiceRegistry.Lookup(typeof(LanguageService).FullName);
          lang.SetCurrentLanguageOnThread(Thread.CurrentThread);
					if ( displayNumberComputed )
						return displayNumber;

					StringBuilder sb = new StringBuilder();

					sb.Append( "(" );

					sb.Append( number.Length > 0 ? number : LocalizationHelper.LoadString( "unknownuppercase", resourceManager ) );

					if ( redirectingNumber.Length > 0 )
					{
						sb.Append( ' ' + LocalizationHelper.LoadString( "from", ResourceHelper.GetResourceManager() ) + ' ' );
						sb.Append( redirectingNumber.Length > 0 ? redirectingNumber : LocalizationHelper.LoadString( "unknownuppercase", resourceManager ) );
					}

					sb.Append( ')' );

					displayNumber = sb.ToString();
					displayNumberComputed = true;

					return displayNumber;
				}
			}
		}

		/// <summary>
		/// Marshals the close onto the main UI thread. Any exception is swallowed, so
		/// SetResolved(false) cannot fail because of the dialog.
		/// </summary>
		public void HideContactChooserDialog()
		{
			try
			{
				App.MainUIThread.Execute( new MethodInvoker( HideContactChooserDialogImpl ) );
			}
			catch
			{
			}
		}

		public IPresenceContact MsnMessengerContact
		{
			get
			{
				lock ( this )
				{
					return msnMessengerContact;
				}
			}
		}

		public IPresenceContact LcsMessengerContact
		{
			get
			{
				lock ( this )
				{
					return lcsMessengerContact;
				}
			}
		}

		public IWiredRedContact WiredRedContact
		{
			get
			{
				lock ( this )
				{
					return wiredRedContact;
				}
			}
		}

		/// <summary>
		/// True only while more than one contact matched and none has been chosen. This gates the
		/// chooser dialog and adds the extra markers in StringToRichString.
		/// </summary>
		public bool MultipleMatches
		{
			get
			{
				lock ( this )
				{
					return ( request != null && contacts != null && contacts.Length > 1 && selectedContact == null );
				}
			}
		}

		public string Number
		{
			get
			{
				lock ( this )
				{
					return number ?? "";
				}
			}
		}

		public string RedirectingName
		{
			get
			{
				lock ( this )
				{
					return redirectingName ?? String.Empty;
				}
			}
		}

		public string RedirectingNumber
		{
			get { lock ( this ) { return redirectingNumber ?? String.Empty; } }
		}

		public bool Resolved
		{
			get { lock ( this ) { return resolved; } }
		}

		/// <summary>
		/// The dialog must be created and shown on the main UI thread, so the work is handed to it.
		/// </summary>
		public void ShowContactChooserDialog()
		{
			App.MainUIThread.Execute( new MethodInvoker( ShowContactChooserDialogImpl ) );
		}

		public IContact SelectedContact
		{
			get { lock ( this ) { return selectedContact; } }
		}

		public string SwitchName
		{
			get
			{
				return name ?? string.Empty;
			}
		}

		/// <summary>
		/// Drops all four cached strings. The closed-dialog handler calls this after a contact is
		/// picked.
		/// </summary>
		internal void ClearComputedFields()
		{
			lock ( this )
			{
				displayNumberComputed = false;
				displayNameComputed = false;
				richDisplayNameNumberComputed = false;
				richDisplayNameComputed = false;
			}
		}

		/// <summary>
		/// Only a visible dialog is closed and released.
		/// </summary>
		private void HideContactChooserDialogImpl()
		{
			lock ( this )
			{
				if ( contactChooserDialog != null && contactChooserDialog.Visible )
				{
					contactChooserDialog.Close();
					contactChooserDialog = null;
				}
			}
		}

		/// <summary>
		/// Reuses an existing dialog so repeated calls bring the same window forward. The closed
		/// handler is attached once, when the dialog is created.
		/// </summary>
		private void ShowContactChooserDialogImpl()
		{
			lock ( this )
			{
				if ( !MultipleMatches )
				{
					return;
				}

				if ( contactChooserDialog == null )
				{
					contactChooserDialog = new ContactChooserDialog( Contacts );
					contactChooserDialog.DialogClosed += new ContactChooserDialog.DialogClosedHandler( OnContactChooserDialogClosed );
				}

				contactChooserDialog.Show();
				contactChooserDialog.Activate();
			}
		}

		internal void SetContacts( IContact[] theContacts )
		{
			lock ( this )
			{
				contacts = theContacts;
			}
		}

		internal void SetContactType( ContactType theContactType )
		{
			lock ( this )
			{
				contactType = theContactType;
			}
		}

		internal void SetSelectedContact( IContact theSelectedContact )
		{
			lock ( this )
			{
				selectedContact = theSelectedContact;
			}
		}

		/// <summary>
		/// Stores the contact in the slot that matches its provider. Other providers are ignored,
		/// and no display cache is cleared.
		/// </summary>
		internal void SetMessengerContact( IPresenceContact mc )
		{
			lock (this)
			{
				if ( mc.PresenceProvider == PresenceProvider.MSN )
				{
					msnMessengerContact = mc;
				}
				else if( mc.PresenceProvider == PresenceProvider.LCS )
				{
					lcsMessengerContact = mc;
				}
			}
		}

		internal void SetMessengerContacts( IPresenceContact msnContact, IPresenceContact lcsContact )
		{
			lock ( this )
			{
				msnMessengerContact = msnContact;
				lcsMessengerContact = lcsContact;
			}
		}

		internal void SetWiredRedContact( IWiredRedContact wrc )
		{
			lock (this)
			{
				wiredRedContact = wrc;
			}
		}

		/// <summary>
		/// Marking the result unresolved also dismisses any open chooser.
		/// </summary>
		internal void SetResolved( bool isResolved )
		{
			lock ( this )
			{
				resolved = isResolved;
				if ( !isResolved )
				{
				    HideContactChooserDialog();
				}
			}
		}

		/// <summary>
		/// A null or unchanged name is ignored. A real change clears the three name-based caches,
		/// while displayNumber stays cached because it does not use the name.
		/// </summary>
		internal void SetName( string n )
		{
			lock ( this )
			{
				if ( n == null || name == n )
					return;

				name = n;
				displayNameComputed = false;
				richDisplayNameComputed = false;
				richDisplayNameNumberComputed = false;
			}
		}

		internal void SetRedirectingName( string theRedirectingName )
		{
			lock ( this )
			{
				if ( redirectingName == null || redirectingName == theRedirectingName )
					return;

				redirectingName = theRedirectingName;
			}
		}

		/// <summary>
		/// A null or unchanged value is ignored. A change clears only the caches that include the
		/// number.
		/// </summary>
		internal void SetRedirectingNumber( string theRedirectingNumber )
		{
			lock ( this )
			{
				if ( theRedirectingNumber == null || redirectingNumber == theRedirectingNumber )
					return;

				redirectingNumber = theRedirectingNumber;
				displayNumberComputed = false;
				richDisplayNameNumberComputed = false;
			}
		}

		private string StringToRichString( string str )
		{
			StringBuilder sb = new StringBuilder();

			bool fontChanges = MultipleMatches || ContactType == ContactType.Corporate || ContactType == ContactType.PIM || contactType == ContactType.Global;

			str = str.Replace( @"\", @"\\" );  // needed in the rare case that you have a name with a single backslash

			sb.Append( @"\b" );
			if ( fontChanges )
				sb.Append( @"\u" );
			sb.Append( str );
			if ( fontChanges )
				sb.Append( @"\u" );
			sb.Append( @"\b" );

			return sb.ToString();
		}


		/// <summary>
		/// Detaches from the dialog first, so a later dialog does not call this handler twice. A
		/// null pick leaves the selection unchanged, but the dialog is still disposed and the
		/// resolver service still reruns the searches and notifies clients.
		/// </summary>
		private void OnContactChooserDialogClosed( object sender, IContact theSelectedContact )
		{
			lock ( this )
			{
				ContactChooserDialog dialog = ( ContactChooserDialog )sender;
				dialog.DialogClosed -= new ContactChooserDialog.DialogClosedHandler( OnContactChooserDialogClosed );

				if ( theSelectedContact != null )
				{
					selectedContact = theSelectedContact;
					contactType = selectedContact.ContactType;
					ClearComputedFields();
				}

				contactChooserDialog.Close();
				contactChooserDialog.Dispose();
				contactChooserDialog = null;

				ContactResolverService service = App.ServiceRegistry.Lookup(typeof(ContactResolverService).FullName) as ContactResolverService;
				service.SearchMessenger(request);
				service.SearchWiredRed(request);
				service.NotifyClients(request);
			}
		}

		/// <summary>
		/// If any matched contact's ID appears in the changed IDs, the presence contacts are
		/// cleared and the messenger and WiredRed searches run again for this request.
		/// </summary>
		private void OnPimServicePIMChanged( object sender, PIMChangedEventArgs args )
		{
			bool resolveContactAgain = false;

			if ( Contacts != null )
			{
				// check if our result's contact list is among the contacts in the PIMChangedEventArgs;
				// if yes, we need to perform another IM contact resolution
				for ( int i = 0 ; i < args.IDs.Length ; ++i )
				{
					foreach ( IContact contact in Contacts )
					{
						if ( contact.ID == args.IDs[i] )
						{
							resolveContactAgain = true;
							break;
						}
					}
				}
			}

			if ( resolveContactAgain )
			{
				lock ( this )
				{
					msnMessengerContact = null;
					lcsMessengerContact = null;
					ContactResolverService.Instance.SearchMessenger( request );
					wiredRedContact = null;
					ContactResolverService.Instance.SearchWiredRed( request );
				}
			}
		}

    /// <summary>
    /// Clears the name-based caches so DisplayName is rebuilt with the new settings. displayNumber
    /// is kept.
    /// </summary>
    private void OnAppSettingsServiceChanged(object sender, AppSettingsChangedEventArgs args)
    {
      this.displayNameComputed = false;
      this.richDisplayNameComputed = false;
      this.richDisplayNameNumberComputed = false;
    }

	}
}
