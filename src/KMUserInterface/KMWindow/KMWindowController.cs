/*
 * Runs the knowledge management windows as a singleton service that does nothing unless the
 * KnowledgeManagement feature is enabled. Initialize starts auto-indexing, looks up the contacts
 * service and registers the "ShowKMWindow" action; Shutdown undoes this and closes every open
 * window. The action handler checks its argument and passes the contact to DoShow on the main UI
 * thread. DoShow opens one window per contact key or brings an existing one forward. The windows
 * share a key map, a list in opening order and a stack of freed IDs, all guarded by locking the
 * instance.
 */
using System;
using System.Collections;

using SyriFen.Framework;
using SyriFen.BootStrapper;
using SyriFen.KMCore;
using SyriFen.Contacts;
using SyriFen.Search.KMSearch;
using SyriFen.Search.PIMSearch;

namespace SyriFen.KMUserInterface.KMWindow
{
	[Prerequisite("SyriFen.Contacts.ContactsService")]
	[Prerequisite("SyriFen.KMCore.KMService")]
	[Prerequisite("SyriFen.Framework.ActionListService")]
	[Bootable(BootableType.DockingManager)]
	[MainUIThreadMember]
	public class KMWindowController : StandardService, IBootable
	{
		private static KMWindowController instance = null;

		private ActionListService actionlistservice = null;
		private ContactsService pimService = null;

		/// <summary>
		/// Maps the string from ContactKey to the open KMWindow for that contact.
		/// </summary>
		private Hashtable mapContactToWindow=new System.Collections.Hashtable();
		/// <summary>
		/// Holds the IDs of closed windows so DoShow can reuse them before making new ones.
		/// </summary>
		private Stack windowStack=new System.Collections.Stack();
		/// <summary>
		/// Open windows in the order they were opened; GetLastKMWindow reads its tail.
		/// </summary>
		private ArrayList windowList=new ArrayList();

		private KMWindowController() {
			started = false;
		}

		public static KMWindowController Instance {
			get
			{
				// Created lazily on first access; the constructor only clears the started flag.
				if (instance == null) {
					instance = new KMWindowController();
				}
				return instance;
			}
		}

		public string ID {
			get { return "Knowledge Management Window Controller"; }
		}

		public void Initialize() {
			if (!App.FeatureTable[(int)SyriFen.YA3.YAFeature.KnowledgeManagement].Enabled) return;

			KMIndex kmindex;

			lock(this) {
				// A second Initialize without a Shutdown in between throws rather than registering
				// the action twice.
				if (!started) {
					kmindex=((KMService)App.ServiceRegistry.Lookup(typeof(KMService).FullName)).KMIndex;
					kmindex.StartAutoIndexing();

					actionlistservice = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
					actionlistservice.RegisterAction("ShowKMWindow",new ActionListService.ActionHandler(ShowKMWindowActionHandler),App.MainUIThread.SynchronizingObject);

					pimService = (ContactsService)App.ServiceRegistry.Lookup(typeof(ContactsService).FullName);

					started=true;
				} else {
					throw new ApplicationException("KMWindowController object already initialized");
				}
			}
		}

		public void Shutdown() {
			if (!App.FeatureTable[(int)SyriFen.YA3.YAFeature.KnowledgeManagement].Enabled) return;

			KMIndex kmindex;

			lock(this) {
				if (started) {
					kmindex=((KMService)App.ServiceRegistry.Lookup(typeof(KMService).FullName)).KMIndex;
					kmindex.StopAutoIndexing();

                    // Iterates over a copy of the map's values, and the Closed handler is detached
                    // before Close, so OnKMWindowClosed does not push IDs or edit the collections
                    // during the loop; they are cleared right after.
                    ArrayList windows = new ArrayList(mapContactToWindow.Values);
                    foreach (KMWindow window in windows)
                    {
                        if (window != null)
                        {
                            window.Closed -= new EventHandler(OnKMWindowClosed);
                            window.Close();
                        }
                    }
					mapContactToWindow.Clear();
					windowList.Clear();
					windowStack.Clear();

					actionlistservice.UnregisterAction("ShowKMWindow");

					started=false;
				}
			}
		}

		private void ShowKMWindowActionHandler(object initiator, params object[] args) {
			// Takes exactly one argument: a null argument is ignored, and a non-contact argument
			// or any other count throws ArgumentException.
			if (args.Length==1)  {
				IContact contact;
				object arg1=args[0];

				if (args[0]!=null && !(arg1 is IContact)) throw new ArgumentException("ShowKMWindow Action: invalid argument 0 (expected contact).");

				contact=(IContact)arg1;
				if (contact==null) return;

				App.MainUIThread.Execute(new MyDelegate(DoShow), new object[] {contact});
			} else {
				throw new ArgumentException("ShowKMWindow Action: wrong number of arguments.");
			}
		}

		private delegate void MyDelegate(IContact c);

		/// <summary>
		/// A PIMContact gives its PimID, another PIM-type contact its ForeignKey, and any other
		/// contact its ID in base 10.
		/// </summary>
		private string ContactKey(IContact contact) {
			SyriFen.Search.PIMSearch.PIMContact pimc=contact as SyriFen.Search.PIMSearch.PIMContact;
			if (pimc!=null) return pimc.PimID;
			if (contact.ContactType==ContactType.PIM) return contact.ForeignKey;
			return Convert.ToString(contact.ID, 10);
		}

        private IContact GetImportedContact(PIMContact pim_contact)
        {
            // Finds an imported contact whose ForeignKey equals the PIM ID and returns the first
            // match, or null if there is none.
            IContactFilter filter = new ContactFilter();
            IContact contact = new Contact();
            contact.ForeignKey = pim_contact.PimID;
            filter.Contact = contact;
            
            IContact[] contacts = pimService.GetContacts(filter);
            if (contacts == null || contacts.GetLength(0) == 0)
                return null;
            
            return contacts[0];
        }

		private void DoShow(IContact contact) {
			lock(this) {
				string key=ContactKey(contact);
				KMWindow kmwindow=(KMWindow)mapContactToWindow[key];

                if (kmwindow == null)
                {
                    PIMContact pim_contact = contact as PIMContact;
                    if (pim_contact != null)
                    {
                        IContact imported_contact = GetImportedContact(pim_contact);
                        if (imported_contact != null)
                        {
                            contact = imported_contact;
                        }
                    }
                }

				if (kmwindow==null) {
					int uid;

					// With no freed IDs, the next ID is the number of open windows. With windows 0
					// and 1 open, a new window gets 2; if window 0 then closes, 0 is pushed and
					// the next new window reuses it.
					if (windowStack.Count==0) {
						uid=mapContactToWindow.Count;
					} else {
						uid=(int)windowStack.Pop();
					}

					kmwindow=new KMWindow(contact, uid);

					mapContactToWindow[key]=kmwindow;

					windowList.Add(kmwindow);

					kmwindow.Closed += new EventHandler(OnKMWindowClosed);
					kmwindow.Show();
				} else {
					// An existing window is restored from minimized and activated instead of
					// opening a duplicate.
					if (kmwindow.WindowState==System.Windows.Forms.FormWindowState.Minimized) {
						kmwindow.WindowState=System.Windows.Forms.FormWindowState.Normal;
					}
					kmwindow.Activate();
				}
			}
		}

		private void OnKMWindowClosed(object sender,EventArgs e) {
			lock(this) {
				KMWindow closed_window=sender as KMWindow;

				// Returns the window's ID to the stack for reuse and drops the window from the map
				// and list.
				windowStack.Push(closed_window.ID);

				mapContactToWindow.Remove(ContactKey(closed_window.Contact as Contact));
				windowList.Remove(closed_window);

				closed_window.Closed -= new EventHandler(OnKMWindowClosed);
			}
		}

		public KMWindow GetLastKMWindow()
		{
			lock( this )
			{
				if( windowList.Count == 0 )
					return null;

				return windowList[ windowList.Count - 1 ] as KMWindow;
			}

		}

	}
}
