/*
 * Runs contact imports as a bootable service. Show opens a single importer form, or an error
 * dialog when no mail application is installed, and wires the form's start and stop events. Start
 * saves the chosen folder tree, queues the resolved folders in a ContactIterator and drains them
 * on a background thread, which collects address book items and hands them to ContactImportChecker
 * under the personal contacts group. Stop sets a lock-guarded cancel flag, joins that thread,
 * detaches from the checker, disposes the iterator and closes the form. Initialize must run first,
 * because it resolves the contacts and store services and sets the static instance.
 */
using System;
using SyriFen.BootStrapper;
using SyriFen.Framework;
using App = SyriFen.Framework.App;
using SyriFen.Library;
using SyriFen.Application;
using SyriFen.PIM;
using SyriFen.Contacts;
using SyriFen.DesktopAssistant.PIM;
using System.Windows.Forms;
using System.Threading;
using System.Collections;
using SyriFen.YA3.Shutters.ContactShutter;
using SyriFen.YA3.ContactImportCheckerService;

namespace SyriFen.YA3.Services
{
	[Prerequisite("SyriFen.Contacts.ContactsService")]
    [Prerequisite("SyriFen.Framework.StoreService")]
    [Bootable(BootableType.Service)]
	public class ContactImporterService : StandardService, IBootable
	{

		#region Fields

		/// <summary>
		/// Guards only the cancel flag, which the import thread polls while other threads set it.
		/// </summary>
		private readonly Object sync = new Object();
		private const String SettingsID = "ContactImport.TreeInfo";

		/// <summary>
		/// Non-null while an importer form is open. OnFormClosing clears it, which lets the next
		/// Show create a new form instead of reactivating this one.
		/// </summary>
		private ContactImporterForm form;
		private ContactIterator iterator;
		private Thread thread;
		private bool cancel;
		private Form errorDialog;

		private ContactsService contactsService;
		private SyriFen.Framework.StoreService storeService;

		/// <summary>
		/// Set by Initialize and cleared by Shutdown. Powerup throws while it is set, so
		/// GetInstance reaches at most one started service.
		/// </summary>
		private static ContactImporterService instance;

		/// <summary>
		/// Matches form.SetInfo, so the import thread can post status text to the form through
		/// Events.FireAsync.
		/// </summary>
		private delegate void SetInfoHandler(String str);


		#endregion

		#region Constructors

		public ContactImporterService()
		{
		}

		#endregion

		#region IBootable Members

		public override bool Powerup(FastBootManager mgr)
		{
			if (instance != null)
			{
				throw new ApplicationException(instance.GetType().FullName + " is already started");
			}

			((IBootable)this).Initialize();

			return true;
		}

		#region Private Thread-Use

		/// <summary>
		/// Both reads and writes take the lock, so the import thread sees a cancel requested from
		/// another thread.
		/// </summary>
		private bool Cancel
		{
			get
			{
				bool flag;
				lock (sync)
				{
					flag = cancel;
				}
				return flag;
			}
			set
			{
				lock (sync)
				{
					cancel = value;
				}
			}
		}

		private TreeInfo GetLocations()
		{
			SyriFen.Library.Store store = (SyriFen.Library.Store)this.storeService;
			// Reads the same store key that SetLocations writes, so the tree saved by one Start is
			// the tree passed to the next new form.
			return (TreeInfo) store[SettingsID];
		}

		private void SetLocations(TreeInfo treeInfo)
		{
			SyriFen.Library.Store store = (SyriFen.Library.Store)this.storeService;
			store[SettingsID] = treeInfo;
		}

        private void HideImportContactsForm()
        {
            try
            {
                if (form != null)
                {
                    // Invoke runs Hide on the thread that owns the form. Any exception is logged
                    // rather than passed back to the checker that raised the event.
                    form.Invoke((MethodInvoker)form.Hide);
                }
            }
            catch (Exception ex)
            {
                Log.LogException("ContactImporterService", ex);
            }
        }

		/// <summary>
		/// Runs on the thread created by Start. It first sets the thread's language so localized
		/// strings resolve. It then dequeues until the iterator returns null or Cancel becomes
		/// true, keeping IAddressBookItem objects and posting each IFolder's name as progress; an
		/// object that is both is handled both ways. When not cancelled, it uses the first root
		/// subgroup named PersonalContactsRootName; if none matches, nothing is saved. Any
		/// exception ends the run and is logged.
		/// </summary>
		private void DoImporting()
		{
			try
			{
                LanguageService service = (LanguageService)App.ServiceRegistry.Lookup(typeof(LanguageService).FullName);
                service.SetCurrentLanguageOnThread(System.Threading.Thread.CurrentThread);
                ArrayList pimObjects = new ArrayList();
                while (!Cancel)
                {
					Object process = iterator.Dequeue();

					if (process == null)
					{
						// Done.
						break;
					}

                    IAddressBookItem addressBookItem = process as IAddressBookItem;
                    if (addressBookItem != null)
                    {
                        pimObjects.Add(addressBookItem);
                    }

                    IFolder folder = process as IFolder;
                    if (folder != null)
                    {
                        Events.FireAsync(new SetInfoHandler(form.SetInfo),
                            folder.Name);
                    }
				}

                if (!Cancel)
                {
                    IGroup group = new Group(contactsService.RootGroupID);
                    foreach (IGroup subGroup in contactsService.GetGroups(group))
                    {
                        if (subGroup.Name == Globals.PersonalContactsRootName)
                        {
                            Events.FireAsync(new SetInfoHandler(form.SetInfo), LocalizationHelper.LoadString("rs_saving", ResourceHelper.GetResourceManager()));
                            // These handlers are attached before ProcessImports so the checker can
                            // hide the form and end the import through Stop. Stop removes both
                            // handlers again.
                            ContactImportChecker.Instance.hideImportContactsFormDelegate += new ContactImportChecker.OperationCompleteDelegate(HideImportContactsForm);
                            ContactImportChecker.Instance.endImportProcess += new EventHandler(Stop);
                            ContactImportChecker.Instance.ProcessImports(ContactShutterUtilities.ConvertAddressBookItemsToContacts(pimObjects), subGroup, false);
                            break;
                        }
                    }
                }
			}
			catch(Exception exc)
			{
				Log.LogException("ContactImporterService", exc);
			}
		}
		#endregion

		#region Start/Stop event handlers

		/// <summary>
		/// Each start resets the cancel flag, builds a fresh iterator and saves the form's current
		/// tree selection. It then resolves every location through one PIMView, which is disposed
		/// once queuing ends. A location failing with PIMException is logged and skipped, and the
		/// rest still import.
		/// </summary>
		void Start(object sender, EventArgs e)
		{
			Cancel = false;
			iterator = new ContactIterator();
			TreeInfo info = new TreeInfo();
			form.GetTreeInfo(info);
			SetLocations(info);
			using (var addressBookView = new PIMView())
			{
				foreach (ContactLocation cl in PIMTools.ExtractLocations(info))
				{
                    try
                    {
                        // cl.Data carries the NodeInfo whose IsRecursive decides whether
                        // subfolders are queued as well.
                        NodeInfo ni = (NodeInfo)cl.Data;
                        IFolder folder = cl.Resolve(addressBookView);
                        bool recurse = ni.IsRecursive;
                        iterator.AddTask(folder, recurse);
                    }
                    catch (PIMException ex)
                    {
                        Log.LogException("ContactImporterService", ex);
                    }
				}
			}

			thread = new Thread(new ThreadStart(DoImporting));
			// A background thread does not keep the process alive at exit.
			thread.IsBackground = true;
			thread.Start();
		}

        /// <summary>
        /// Called by the form's stop event, the checker's end event and Shutdown. Setting Cancel
        /// makes the import loop exit at its next check, and Join waits for it before the iterator
        /// it reads is disposed. Stop then marks the checker aborted and closes the form, invoking
        /// Close on the form's own thread when needed; OnFormClosing then detaches the form
        /// handlers.
        /// </summary>
        private void Stop(object sender, EventArgs e)
		{
			Cancel = true;
			if (thread != null)
			{
				thread.Join();
				thread = null;
			}

            ContactImportChecker.Instance.hideImportContactsFormDelegate -= new ContactImportChecker.OperationCompleteDelegate(HideImportContactsForm);
            ContactImportChecker.Instance.endImportProcess -= new EventHandler(Stop);
            ContactImportChecker.Instance.IsAborted = true;

			if (iterator != null)
			{
				iterator.Dispose();
				iterator = null;
			}

			if (form != null)
			{
				if (form.InvokeRequired)
				{
					form.Invoke(new MethodInvoker(form.Close));
				} 
				else
				{
					form.Close();
				}
			}
		}

		private void OnFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			form.StartImport -= Start;
			form.StopImport -= Stop;
			form = null;
		}

        public ContactImporterForm Show(bool failSilently)
        {
            // An open form is restored and brought to the front rather than duplicated.
            if (form != null) 
            {
                form.WindowState = FormWindowState.Normal;
                form.Activate();
                return form;
            }

            // If some mail client was installed.
            if (PIMTools.IsSomeApplicationInstalled()) 
            {
                form = new ContactImporterForm(GetLocations());
                form.StartImport += Start;
                form.StopImport += Stop;
                form.Closing += OnFormClosing;
                form.Show();
                form.Activate();
                return form;
            }

            // no mail client installed
            if (!failSilently)
            {
                // The error dialog is reused until it is disposed, so repeated calls focus one
                // dialog. With failSilently set, no dialog appears and the caller just gets null.
                if (errorDialog == null || errorDialog.IsDisposed)
                {
                    ErrorInfo errorInfo = ErrorHandling.GetErrorForErrorCode(ErrorCode.NoApplicationsInstalled, "");
                    errorInfo.HelpString = "ImportPIM.html";
                    errorDialog = errorInfo.ShowForm();
                }
                else
                {
                    errorDialog.Activate();
                }
            }

            return null;
        }

		#endregion

		#endregion

		#region Globally Accessible Static Members

		/// <summary>
		/// Throws InvalidOperationException before Initialize has run or after Shutdown.
		/// </summary>
		public static ContactImporterService GetInstance()
		{
			if (instance == null)
			{
				throw new InvalidOperationException();
			}

			return instance;
		}

		#endregion

		#region IBootable Members

		string IBootable.ID
		{
			get { return "Contact Importer Service"; }
		}

		void IBootable.Initialize()
		{
			contactsService = (ContactsService) App.ServiceRegistry.Lookup(typeof(ContactsService).FullName);
            storeService = (SyriFen.Framework.StoreService)App.ServiceRegistry.Lookup(typeof(SyriFen.Framework.StoreService).FullName);

			instance = this;
		}

		void IBootable.Shutdown()
		{
			// Cancels and joins any running import before the service reference is cleared.
			Stop(this, EventArgs.Empty);

			if (form != null)
			{
				form.Close();
				form = null;
			}

			instance = null;
		}

		#endregion

	}
}
