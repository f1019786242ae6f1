/*
 * Hooks into the Act application to mirror its contacts, and its companies without contacts, to
 * another window over WM_COPYDATA. On load it opens a hidden inbound window. After logon it adds
 * an export menu command, caches a snapshot of every entity by ID, and watches the current contact
 * and company for field edits. A tracked field change replaces the cached snapshot and sends it as
 * XML with message id 0; the export command sends a picked list, and a view change sends an empty
 * id 1 message. Incoming messages with id 0 or 1 open a contact or an activity by GUID text.
 */
using System;
using System.Collections;
using Act.UI;
using Act.UI.Core;
using Act.Framework.Contacts;
using Act.Framework.Activities;
using Act.Framework.Companies;
using Act.Framework.Entities;
using Act.Framework.MutableEntities;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Text;

namespace EvnoLia
{	
	/// <summary>
	/// Carries one received WM_COPYDATA payload: the sender's dwData as MessageID and the copied
	/// bytes.
	/// </summary>
	internal class IPCMessageEventArgs : System.EventArgs
	{
		private byte[] message = null;
		private int messageID = -1;

		public IPCMessageEventArgs(int messageID, ref byte[] msg)
		{
			this.messageID = messageID;
			this.message = msg;
		}

		public byte[] MessageData 
		{
			get { return this.message; }
		}

		public int MessageID
		{
			get { return this.messageID; }
		}
	}

	/// <summary>
	/// Owns a hidden native window, captioned with the name given to the constructor, that pumps
	/// its own message loop on a background thread. Initialize creates the window and blocks until
	/// its handle exists. Incoming payloads are raised through MessageReceived on that thread.
	/// SendMessage copies bytes to another window found by caption. Close posts WM_CLOSE to end the
	/// loop and then joins the thread.
	/// </summary>
	internal class WMCOPYDATA
	{
		private AutoResetEvent windowCreatedSignal;
		private FormX fx = null;
		private String name = null;

		public delegate int EventHandler(Object sender, IPCMessageEventArgs e);
		private EventHandler messageReceived;
		private bool initialized;
		private Object syncobject = new Object();

		public event EventHandler MessageReceived {
			[MethodImpl(MethodImplOptions.Synchronized)] add{
				this.messageReceived += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)] remove{
				this.messageReceived -= value;
			}
		}

		public WMCOPYDATA(String name)
		{
			this.name	= name;
			this.windowCreatedSignal = new AutoResetEvent(false);
		}

		private bool Initialized 
		{
			get
			{
				bool returnVal;
				lock(syncobject)
				{
					returnVal = initialized;
				}
				return returnVal;
			}

			set
			{
				lock(syncobject)
				{
					initialized = value;
				}
			}
		}

		private Thread tWindow = null;
		/// <summary>
		/// Returns false without creating anything if this instance is already initialized, or if a
		/// top-level window already has this caption. Otherwise it waits on windowCreatedSignal,
		/// which windowThread sets right after CreateHandle, so fx exists before the caller can
		/// send.
		/// </summary>
		public bool Initialize()
		{
			if(Initialized)
			{
				return false;
			}

			IntPtr IHWND;
			
			IHWND =  FormX.FindWindow(null, this.name);
			if (!IHWND.Equals(IntPtr.Zero))
			{
				return false;
			}
			
			this.tWindow = new Thread(new ThreadStart(this.windowThread));
			this.tWindow.IsBackground = true;
			this.tWindow.Start();

			this.windowCreatedSignal.WaitOne();
			Initialized = true;
			return true;
		}

		public void Close()
		{
			if(!Initialized)
			{
				return;
			}

			IntPtr IHWND = FormX.FindWindow(null,name);
			if(IHWND.Equals(IntPtr.Zero))
			{
				return;
			}
			
			
			// The message is posted rather than sent, so it is handled on the window thread, where
			// WndProc calls Application.ExitThread. Join then waits for windowThread to return.
			FormX.PostMessage(IHWND,FormX.WM_CLOSE,0,0);
			
			if(tWindow != null)
			{
				tWindow.Join();
				tWindow = null;
			}
			Initialized = false;
		}

		/// <summary>
		/// Returns -1 if the window is not created yet, the data is null, or the destination
		/// caption is null or empty. Otherwise it returns FormX.SendMessage's result.
		/// </summary>
		public int SendMessage(int messageID, ref byte[] messageData, String destWindowName)
		{
			if(fx == null) 
			{
				return -1;
			}

			if(messageData == null) 
			{
				return -1;
			}
			
			if(destWindowName == null) 
			{
				return -1;
			}
			
			if(destWindowName.Length == 0)
			{
				return -1;
			}

			return fx.SendMessage(messageID, ref messageData, destWindowName);
		}

		public String WindowName 
		{
			get { return this.name; } 
		}

		/// <summary>
		/// The handle is created on this thread so that Application.Run here pumps its messages
		/// into WndProc.
		/// </summary>
		private void windowThread()
		{
			CreateParams p = new CreateParams();
			p.Caption = this.name;

			this.fx = new FormX();
			this.fx.parent = this;
			this.fx.CreateHandle(p);
				
			this.windowCreatedSignal.Set();
			Application.Run();
		}


		/// <summary>
		/// Called from WndProc, so handlers run on the window thread; the delegate itself is passed
		/// as sender.
		/// </summary>
		internal void fire(int messageID, ref byte[] messageData)
		{
			if(this.messageReceived != null) 
			{
				this.messageReceived(this.messageReceived, new IPCMessageEventArgs(messageID, ref messageData));
			}
		}

		internal void ApplicationExitThread()
		{
			Application.ExitThread();
		}

		/// <summary>
		/// Hidden NativeWindow that decodes WM_COPYDATA into bytes for its parent and ends the
		/// thread's loop on WM_CLOSE.
		/// </summary>
		private class FormX : NativeWindow
		{
			private const int WM_COPYDATA = 0x004a;
			public const int WM_CLOSE = 0x0010;

			[DllImport("user32.dll", EntryPoint="FindWindow")] 
			public static extern IntPtr FindWindow(string classname, string title);

			[DllImport("user32.dll", EntryPoint="PostMessage", CharSet=CharSet.Auto)]
			public static extern bool PostMessage(IntPtr hwnd, int message,int wParam, int lParam);

			[StructLayout(LayoutKind.Sequential)]
				public struct COPYDATASTRUCT
			{ 
				public int dwData;
				public int cbData;
				public IntPtr lpData;
			}
			[DllImport("user32.dll", EntryPoint="SendMessage")]
				private  static extern int SendMessage(IntPtr hWnd, uint Msg, uint wParam, ref COPYDATASTRUCT lParam);

			[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
				protected override void WndProc(ref Message m)
			{
				if(WM_COPYDATA == m.Msg)
				{
					COPYDATASTRUCT cds = (COPYDATASTRUCT) m.GetLParam(typeof(COPYDATASTRUCT));
					int nID = cds.dwData;

					// The bytes are copied out during the call, because the sender's buffer is
					// only valid while the message is being processed.
					byte[] arr = new byte[cds.cbData];
					Marshal.Copy(cds.lpData, arr, 0, cds.cbData);

					this.parent.fire(nID, ref arr);
				}
				else if(WM_CLOSE == m.Msg)
				{
					this.parent.ApplicationExitThread();
				}
				base.WndProc(ref m);
			}

			public int SendMessage(int messageID, ref byte[] messageData, string destWindowName)
			{
				IntPtr IHWND = FindWindow(null, destWindowName);
				if (IHWND.Equals(IntPtr.Zero))
				{
					return -1;
				}

				COPYDATASTRUCT cds;

				cds.dwData = messageID;

				// The payload is copied to an unmanaged block so lpData holds a fixed pointer.
				// SendMessage blocks until the receiver returns, after which the block is freed.
				// For a 40-byte message, 40 bytes are allocated and cbData is 40.
				IntPtr pMsg = System.Runtime.InteropServices.Marshal.AllocHGlobal(messageData.Length); 
				System.Runtime.InteropServices.Marshal.Copy(messageData, 0, pMsg, messageData.Length); 
				cds.lpData = pMsg; 
				cds.cbData = messageData.Length; 
				
				// wParam carries this window's handle as the sender; the receiver's return value
				// is passed back, or -1 if no window has the caption.
				int retVal = SendMessage(IHWND, (uint)WM_COPYDATA, (uint)(int)this.Handle, ref cds);			

				System.Runtime.InteropServices.Marshal.FreeHGlobal(pMsg);
				return retVal;
			}

			internal WMCOPYDATA parent;
		}
	}

	internal class ContactUpdatedEventArgs
	{
		public ContactUpdatedEventArgs(Contact contact)
		{
			this.contact = contact;
		}

		private Contact contact;
		public Contact Contact {
			get {
				return contact;
			}
		}
	}

	public class Plugin : IPlugin
	{				
		private ActApplication actApp;
		private WMCOPYDATA channel;
		/// <summary>
		/// Maps each record ID to the Contact or Company snapshot last loaded or sent; the change
		/// handlers compare against it.
		/// </summary>
		private Hashtable entityTable;
		private string menuText;
		private string toolTipText;
		private Act.Framework.Contacts.Contact me;
        /// <summary>
        /// The contact whose FieldChanged event has OnContactChanged attached, kept so the handler
        /// can be detached before moving to another contact.
        /// </summary>
        private Act.Framework.Contacts.Contact lastCurrent;		
		
		#region IPlugin Members
		
		/// <summary>
		/// If Initialize returns false because the caption is taken, this instance has no window,
		/// and its SendMessage returns -1.
		/// </summary>
		public void OnLoad(ActApplication app)
		{
			this.entityTable = new Hashtable();
			this.actApp = app;
			this.actApp.AfterLogon += new EventHandler(this.AfterLogon);
			this.actApp.BeforeLogoff += new EventHandler(this.BeforeLogoff);	
			actApp.CurrentViewChanged += new EventHandler(CurrentViewChanged);
			this.channel = new WMCOPYDATA(PConstants.InboundChannelName);
			this.channel.Initialize();			

			this.channel.MessageReceived += new WMCOPYDATA.EventHandler(OnChannelMessageReceived);			
		}
		
		public void OnUnLoad()
		{
			actApp.AfterLogon -= new EventHandler(AfterLogon);
			actApp.BeforeLogoff -= new EventHandler(BeforeLogoff);
            if (lastCurrent != null)
            {
                lastCurrent.Fields.FieldChanged -= new Act.Framework.MutableEntities.MutableEntity.FieldCollection.FieldChangedHandler(OnContactChanged);
                lastCurrent = null;
            }
            actApp.CurrentContactChanged -= new EventHandler(OnCurrentContactChanged); channel.MessageReceived-= new WMCOPYDATA.EventHandler(OnChannelMessageReceived);
			this.channel.Close();
		}
		#endregion

		private void BeforeLogoff(object Sender, EventArgs e)
		{
			RemoveMenuItem(PConstants.ExportURN);
		}

		/// <summary>
		/// Reads the menu text and tooltip from HKLM under MenuSubKey, using DefaultMenuText for
		/// both when the key is absent. When the key exists, both values must be present, since
		/// ToString is called on what GetValue returns.
		/// </summary>
		private void AfterLogon(object Sender, EventArgs e)
		{
			RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine;
			hklm = hklm.OpenSubKey(PConstants.MenuSubKey);
			this.menuText = (hklm != null) ? hklm.GetValue(PConstants.MenuTextKey).ToString() : PConstants.DefaultMenuText;
			this.toolTipText = (hklm != null) ? hklm.GetValue(PConstants.MenuToolTipKey).ToString() : PConstants.DefaultMenuText;

			AddMenuItem(PConstants.ExportURN, this.menuText, this.toolTipText, new CommandHandler(this.ExportContacts), true);
			actApp.CurrentContactChanged += new EventHandler(OnCurrentContactChanged);
			actApp.CurrentCompanyChanged += new EventHandler(OnCurrentCompanyChanged);
			this.me = this.actApp.ActFramework.Contacts.GetMyRecord();
			PopulateEntityTable();
		}

		/// <summary>
		/// Stores a Contact for every contact, and a Company only for companies with no contacts of
		/// any kind, each under its record ID.
		/// </summary>
		private void PopulateEntityTable()
		{
			IList contacts = this.actApp.ActFramework.Contacts.GetContacts(null);
			for (int i = 0; i < contacts.Count; i++) 
			{
				Act.Framework.Contacts.Contact ct = (Act.Framework.Contacts.Contact)contacts[i];
				entityTable[ct.ID] = new Contact(ct, this.actApp.ActFramework);
			}
			
			IList companies = this.actApp.ActFramework.Companies.GetCompanies(null);
			for (int i = 0; i < companies.Count; i++) 
			{
				Act.Framework.Companies.Company co = (Act.Framework.Companies.Company)companies[i];
				if (!HasContacts(co)) 
				{
					entityTable[co.ID] = new Company(co, this.actApp.ActFramework);
				}
			}
		}

		/// <summary>
		/// Checks direct, linked and static contacts; any non-zero count makes this true.
		/// </summary>
		private static bool HasContacts(Act.Framework.Companies.Company company)
		{
			return company.GetContacts(null).Count != 0 || company.GetLinkedContacts(null).Count != 0 || company.GetStaticContacts(null).Count != 0;
		}

		private void AddMenuItem(string urn, string mText, string tooltipText, 
			CommandHandler handler, bool separator)
		{
			if(MenuItemExists(urn))
			{
				//Alread there so lets remove it.
				RemoveMenuItem(urn);
			}

			CommandBar cb = GetConnectedMenu();
			
			CommandBarControl loc = cb.ControlCollection[GetParentControlURN(urn)];
            
			CommandBarButton c = new CommandBarButton(mText, 
				tooltipText, 
				null,
				urn,
				null,
				null);
			c.DisplayStyle = CommandBarControl.ItemDisplayStyle.TextOnly;
			c.HasSeparator = separator;
			RegisterType regType = RegisterType.ReplaceHandler;
			this.actApp.RegisterCommand(urn, new CommandHandler(handler.Invoke), regType);
			loc.AddSubItem(c, 1);
		}

		private bool MenuItemExists(string urn)
		{
			CommandBar connMenu = GetConnectedMenu();
			return (connMenu.ControlCollection[urn] != null) ? true : false;			
		}
		
		private void RemoveMenuItem(string urn)
		{	
			this.actApp.RevokeCommand(urn);
			CommandBar cb = GetConnectedMenu();
			CommandBarControl c = cb.ControlCollection[urn];
			string parentURN = GetParentControlURN(urn);
			cb.ControlCollection[parentURN].RemoveSubItem(c);
		}

		private CommandBar GetConnectedMenu()
		{
			CommandBars cBars = this.actApp.Explorer.CommandBarCollection;
			return cBars[PConstants.ConnectedMenus];
		}

		/// <summary>
		/// Cuts at the last slash. A URN with no slash makes LastIndexOf return -1, and Substring
		/// then throws.
		/// </summary>
		private string GetParentControlURN(string urn)
		{
			return urn.Substring(0, urn.LastIndexOf("/"));
		}

		#region methods that act on incoming messages	
		/// <summary>
		/// id must be GUID text, or new Guid throws. This runs on the inbound window thread, so the
		/// UI work is marshalled through Invoke when InvokeRequired.
		/// </summary>
		private void ShowContact(string id)
		{		
			Guid ident = new Guid(id);
			Guid[] guidArray = new Guid[1];
			guidArray[0] = ident;
			Act.Framework.Contacts.ContactList contactList = this.actApp.ActFramework.Contacts.GetContactsByID(null, guidArray);
				
			if(contactList.Count > 0) 
			{				
				Act.Framework.Contacts.Contact contact = contactList[0];
				if(actApp.InvokeRequired) 
				{
					ShowContactInvoker invoker = new ShowContactInvoker(ShowContactImpl);
					object[] args = new object[1];
					args[0] = contact;
					actApp.Invoke(invoker, args);
				}
				else 
				{
					ShowContactImpl(contact);
				}
			}
		}

		delegate void ShowContactInvoker(Act.Framework.Contacts.Contact c);

		private void ShowContactImpl(Act.Framework.Contacts.Contact c)
		{
			actApp.UIContactManager.ShowContact(c);
			actApp.UIContactManager.ShowDetailView();
			actApp.BringToFront();
		}

		/// <summary>
		/// Searches the user's own activities, responses included, for one whose ActivityId text
		/// equals id. Guid.ToString gives lowercase hyphenated text, so an uppercase id matches
		/// nothing. A match is marked not cleared and opened in the edit dialog through Invoke.
		/// </summary>
		private void ShowActivityItem(string id)
		{
			Act.Framework.Activities.ActivityList list = this.actApp.ActFramework.Activities.GetActivitiesForContact(this.me, Act.Framework.Activities.FirstInstanceRestriction.IncludeResponses);
			Act.Framework.Activities.Activity activity = null;
			for(int i = 0; i < list.Count; i++) 
			{
				Act.Framework.Activities.Activity candidate = list[i];
				Guid activityId = candidate.ActivityId;
				if (activityId.ToString() == id) 
				{
					activity = candidate;
					break;
				}
			}

			if (null != activity) 
			{
				activity.IsCleared = false;
				actApp.Invoke(new EditActivityDelegate(EditActivity), new object[]{activity, false});
			}
		}

		delegate DialogResult EditActivityDelegate(Act.Framework.Activities.Activity act, bool details);

		private DialogResult EditActivity(Act.Framework.Activities.Activity act, bool details)
		{
			return actApp.UIActivityManager.EditActivity(act, details);
		}
		#endregion

		/// <summary>
		/// Export command handler. It shows all contacts, sorted by last name then first name, in a
		/// picker titled with the menu text. On OK with a non-null selection, it sends those
		/// contacts as one message with update='False'.
		/// </summary>
		public void ExportContacts(string command)
		{
			Act.Framework.Contacts.ContactList contacts = this.actApp.ActFramework.Contacts.GetContacts(null);
			Act.Framework.Contacts.ContactFieldDescriptor lastNameCFD = this.actApp.ActFramework.Contacts.GetContactFieldDescriptor(PConstants.LASTNAME, true);
			Act.Framework.Contacts.ContactFieldDescriptor firstNameCFD = this.actApp.ActFramework.Contacts.GetContactFieldDescriptor(PConstants.FIRSTNAME, true);
			Act.Shared.Collections.SortCriteria[] sortCriteria = new Act.Shared.Collections.SortCriteria[]{new Act.Shared.Collections.SortCriteria(lastNameCFD, System.ComponentModel.ListSortDirection.Ascending), new Act.Shared.Collections.SortCriteria(firstNameCFD, System.ComponentModel.ListSortDirection.Ascending)};
			contacts.Sort(sortCriteria);
			Act.UI.Contacts.ContactPickerDialog contactPickerDialog = new Act.UI.Contacts.ContactPickerDialog(this.actApp, contacts, null);

			contactPickerDialog.Text = menuText;

			DialogResult dlgResult = contactPickerDialog.ShowDialog(actApp);
			if (dlgResult != DialogResult.OK) 
			{
				return;
			}

			Act.Framework.Contacts.ContactList contactList = contactPickerDialog.SelectedContacts;
			if (contactList == null) 
			{
				return;
			}
			
			ArrayList theList = new ArrayList();
			foreach (Act.Framework.Contacts.Contact c in contactList)
			{
				theList.Add(new Contact(c, this.actApp.ActFramework));
			}
			SendUpdateMessage(theList, false);
		}

		/// <summary>
		/// Wraps each entity's ToXML in &lt;contacts update='True'&gt; or 'False' and
		/// &lt;/contacts&gt;, then sends it as message id 0.
		/// </summary>
		private void SendUpdateMessage(IList list, bool isUpdate)
		{
			string message = PConstants.XMLPrologueStart + isUpdate.ToString() + PConstants.XMLPrologueEnd;
			foreach (BaseEntity c in list) 
			{
                message += c.ToXML();
			}
			message += PConstants.XMLEpilogue;
            this.SendMessageAsync(0, message);
		}

		private delegate int SendMessageDelegate(Int32 messageID, ref byte[] messageData, string destWindowName);

        /// <summary>
        /// ASCII encoding turns characters outside ASCII into '?'. BeginInvoke runs the blocking
        /// native send on a thread-pool thread. The delegate is passed as the state so the callback
        /// can call EndInvoke on it.
        /// </summary>
        private void SendMessageAsync(int cmd, string message)
        {           
            byte[] b = System.Text.Encoding.ASCII.GetBytes(message);
            AsyncCallback c = new AsyncCallback(this.OnSendMessageComplete);
            SendMessageDelegate d = new SendMessageDelegate(this.channel.SendMessage);
            d.BeginInvoke(cmd, ref b, PConstants.OutboundChannelName, c, d);                        
        }

        private void OnSendMessageComplete(IAsyncResult ar)
        {
            SendMessageDelegate d = (SendMessageDelegate) ar.AsyncState;
            byte[] b = null;
            d.EndInvoke(ref b, ar);
        }

		/// <summary>
		/// Runs on the inbound window thread and ignores null or empty payloads. Id 0 opens a
		/// contact and id 1 an activity, each from the payload decoded as ASCII; other ids are
		/// ignored. Always returns 0.
		/// </summary>
		private int OnChannelMessageReceived(object sender, IPCMessageEventArgs e)
		{
			int cmd = e.MessageID;
			byte[] msg = e.MessageData;

			if (msg != null) 
			{
				if (msg.Length > 0) 
				{					
					string s = ASCIIEncoding.ASCII.GetString(msg);
				
					switch (cmd) 
					{
						case 0:
							ShowContact(s);
							break;
						case 1:
							ShowActivityItem(s);
							break;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Builds a fresh snapshot and compares the edited field against the cached one, or against
		/// a NullEntity if uncached. On a difference it caches the snapshot and sends it alone with
		/// update='True'. Example: a mobile number edited from empty to 555 with no cached entry
		/// gives "" != "555", so it is sent.
		/// </summary>
		private void OnContactChanged(string fieldName)
		{
			Act.Framework.Contacts.Contact act = actApp.ApplicationState.CurrentContact;
			Contact newContact = new Contact(act, actApp.ActFramework);
			BaseEntity oldContact;
			if (entityTable.ContainsKey(act.ID))
			{
				oldContact = entityTable[act.ID] as Contact;
			}
			else 
			{
				oldContact = new NullEntity();
			}

			if (EntityChanged(fieldName, newContact, oldContact)) 
			{
				entityTable[act.ID] = newContact;
				Contact[] clist = new Contact[1];
				clist[0] = newContact;
				SendUpdateMessage(clist, true);
			}
			SubscribeToContactChangeEvent();
		}		

		private void OnCurrentContactChanged(object sender, EventArgs e)
		{			
			SubscribeToContactChangeEvent();
		}

		/// <summary>
		/// Maps a field name to the one property it feeds and reports whether that property
		/// differs; unlisted fields, such as the middle name, report no change. Contact and company
		/// names share cases, so TBL_COMPANY.FAX_PHONE and TBL_CONTACT.FAX_PHONE both compare Fax.
		/// </summary>
		private static bool EntityChanged(string fieldName, BaseEntity newContact, BaseEntity oldContact)
		{
			switch (fieldName)
			{
				case PConstants.TOLLFREE_PHONE:
					return (oldContact.TollFree != newContact.TollFree);
				case PConstants.BUSINESS_EMAIL:
					return (oldContact.Email != newContact.Email);
				case PConstants.MOBILE_PHONE:
					return (oldContact.Mobile != newContact.Mobile);
				case PConstants.COMPANY_FAX:
				case PConstants.FAX_PHONE:
					return (oldContact.Fax != newContact.Fax);
				case PConstants.COMPANY_PHONE:
				case PConstants.BUSINESS_PHONE:
					return (oldContact.Phone != newContact.Phone);
				case PConstants.FIRSTNAME:
					return (oldContact.FirstName != newContact.FirstName);
				case PConstants.LASTNAME:
					return (oldContact.LastName != newContact.LastName);
				case PConstants.COMPANYNAME:
					return (oldContact.CompanyName != newContact.CompanyName);
				case PConstants.COMPANY_NAME:
					return (oldContact.CompanyName != newContact.CompanyName);

				default:
					return false;
			}
		}

		/// <summary>
		/// Detaches from the previously watched contact before attaching to the current one,
		/// keeping a single subscription tracked by lastCurrent.
		/// </summary>
		private void SubscribeToContactChangeEvent()
		{
			if (this.lastCurrent != null) 
			{
				this.lastCurrent.Fields.FieldChanged -= new Act.Framework.MutableEntities.MutableEntity.FieldCollection.FieldChangedHandler(OnContactChanged);
			}
			this.lastCurrent = this.actApp.ApplicationState.CurrentContact;
			this.lastCurrent.Fields.FieldChanged += new Act.Framework.MutableEntities.MutableEntity.FieldCollection.FieldChangedHandler(OnContactChanged);			
		}

		private void SubscribeToCompanyChangeEvent()
		{
			this.actApp.ApplicationState.CurrentCompany.Fields.FieldChanged += new Act.Framework.MutableEntities.MutableEntity.FieldCollection.FieldChangedHandler(OnCompanyChanged);
		}

		private void OnCurrentCompanyChanged(object sender, EventArgs e)
		{			
			SubscribeToCompanyChangeEvent();
		}
		
		/// <summary>
		/// Acts only for a company with no contacts, the same companies PopulateEntityTable caches.
		/// It then follows the compare, cache and send steps of OnContactChanged.
		/// </summary>
		private void OnCompanyChanged(string fieldName)
		{
			Act.Framework.Companies.Company act = actApp.ApplicationState.CurrentCompany;
			if (!HasContacts(act))
			{
				Company newCompany = new Company(act, actApp.ActFramework);
				BaseEntity oldCompany;
				if (entityTable.ContainsKey(act.ID))
				{
					oldCompany = entityTable[act.ID] as Company;
				}
				else 
				{
					oldCompany = new NullEntity();
				}

				if (EntityChanged(fieldName, newCompany, oldCompany)) 
				{
					entityTable[act.ID] = newCompany;
					Company[] clist = new Company[1];
					clist[0] = newCompany;
					SendUpdateMessage(clist, true);
				}
			}			
		}

		/// <summary>
		/// An empty string encodes to a zero-length array, so the id 1 message carries cbData 0.
		/// </summary>
		private void CurrentViewChanged(object sender, EventArgs e)
		{
			SendMessageAsync(1, String.Empty);
		}
	}
}
