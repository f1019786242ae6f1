using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Win32;
using MAPISharp;
using SyriFen.PIM.BaseClasses;

namespace SyriFen.PIM.OutlookEx
{
	/// <summary>
	/// The PIMSource implementation of the Outlook provider, over Extended MAPI. The shared
	/// instance is Instance; TestFacility builds others on a given MAPI system.
	/// </summary>
	internal class PIMSource : BasePIMSource, IOutlookExPIMSource
	{
		private const string RegPath = "SOFTWARE\\Clients\\Mail\\" + "Microsoft Outlook";

		private IMAPISystem system;
		private bool initialized;
		private IMAPISession session;
		private RootFolder addressBook;
		private ArrayList stores = new ArrayList();
		private SimpleFolder rootFolder;
		private string activeProfile;

		private PIMConfig config;
		private FetchMode fetchMode = FetchMode.MultipleComplete;
		private SupportMode supportMode;
		private OutlookDataObjectRenderer renderer;
		private ISyncObjectObserver observer;

		private object sync = new object();

		// factory instance
		public static readonly PIMSource Instance = new PIMSource();

		/// <summary>
		/// The MAPI system (MAPI32.DLL) is created on first use.
		/// </summary>
		public PIMSource()
		{
			observer = new Observer(this);
		}

		public PIMSource(IMAPISystem system) : this()
		{
			this.system = system;
		}

		/// <summary>
		/// Reports a stalled MAPI call: the observer's delay passed while a call was still inside
		/// the MAPI system.
		/// </summary>
		private class Observer : OutlookObserver
		{
			readonly PIMSource source;

			public Observer(PIMSource source)
			{
				this.source = source;
			}

			protected override void OnDelay()
			{
				source.OnSourceNotResponding();
			}
		}

		public event EventHandler SourceNotResponding;

		private void OnSourceNotResponding()
		{
			SyriFen.Utilities.Events.RaiseAsync(SourceNotResponding, this, EventArgs.Empty);
		}

		protected override bool CheckIfInstalled()
		{
			RegistryKey key = Registry.LocalMachine.OpenSubKey(RegPath, false);
			if (key == null)
				return false;
			key.Close();
			return true;
		}

		/// <summary>
		/// Loads and initializes MAPI once; the system then lives as long as the process.
		/// </summary>
		private IMAPISystem GetSystem()
		{
			lock (sync)
			{
				if (system == null)
					system = MAPI.Create();
				if (!initialized)
				{
					system.SetObserver(observer);
					system.Initialize();
					initialized = true;
				}
				return system;
			}
		}

		public override string Name
		{
			get
			{
				return Constants.SourceName;
			}
		}

		public override string DisplayName
		{
			get
			{
				return Constants.FolderName;
			}
		}

		public override ApplicationCategory Category
		{
			get
			{
				return ApplicationCategory.PersonalInformationManager;
			}
		}

		public override bool IsDefaultMailer
		{
			get
			{
				return CommonTools.IsDefaultApp("Mail", Constants.FolderName);
			}
		}

		public override bool IsDefaultContactList
		{
			get
			{
				return CommonTools.IsDefaultApp("Contacts", Constants.FolderName);
			}
		}

		/// <summary>
		/// "Profile" names the profile to log on to (null: the shared session on the default
		/// profile) and "Password" its password.
		/// </summary>
		public override PIMConfig Configuration
		{
			get
			{
				lock (sync)
				{
					if (config == null)
					{
						config = new PIMConfig();
						config["Profile"].Data = null;
						config["Password"].Data = null;
						config["Password"].Encrypt = true;
					}
					return config;
				}
			}
			set
			{
				lock (sync)
				{
					config = value;
				}
			}
		}

		public string ActiveProfile
		{
			get
			{
				lock (sync)
				{
					return activeProfile;
				}
			}
		}

		/// <summary>
		/// The profile of the session other programs share (the one Outlook runs on).
		/// </summary>
		public string SharedProfile
		{
			get
			{
				IMAPISession shared = null;
				try
				{
					shared = OpenSharedSession();
					return Tools.GetProfile(shared);
				}
				catch (MAPIException ex)
				{
					Tools.Log(ex);
				}
				finally
				{
					Tools.Dispose(shared);
				}
				return null;
			}
		}

		public IMAPISession OpenSharedSession()
		{
			return GetSystem().Logon(MAPILogonFlags.OpenSharedSession | MAPILogonFlags.UseDefaultProfile, null, null);
		}

		/// <summary>
		/// Throws ProfileException when session runs on a profile other than the active one.
		/// </summary>
		public void RequireSameProfile(IMAPISession session)
		{
			string profile = Tools.GetProfile(session);
			if (profile != ActiveProfile)
				throw new ProfileException();
		}

		/// <summary>
		/// The profile table carries no password flag, so Password is false for every profile.
		/// </summary>
		public IProfile[] GetProfiles()
		{
			IMAPIProfileAdmin admin = null;
			IMAPITable table = null;
			ArrayList list = new ArrayList();
			try
			{
				admin = GetSystem().AdminProfiles();
				table = admin.GetProfileTable();
				table.SetColumns(new int[] { MAPITag.PR_DISPLAY_NAME, MAPITag.PR_DEFAULT_PROFILE });
				foreach (MAPIRow row in new RowEnumerator(table))
				{
					MAPICell[] cells = row.Cells;
					Tools.Sort(cells);
					string name = (string)Tools.Find(cells, MAPITag.PR_DISPLAY_NAME, null);
					bool def = (bool)Tools.Find(cells, MAPITag.PR_DEFAULT_PROFILE, false);
					if (name != null)
						list.Add(new Profile(name, def, false));
				}
			}
			catch (MAPIException ex)
			{
				Tools.Log(ex);
			}
			finally
			{
				Tools.Dispose(table, admin);
			}
			return (IProfile[])list.ToArray(typeof(IProfile));
		}

		public FetchMode FetchMode
		{
			get { return fetchMode; }
			set { fetchMode = value; }
		}

		public SupportMode SupportMode
		{
			get { return supportMode; }
			set { supportMode = value; }
		}

		public FetchMode GetFetchMode()
		{
			return fetchMode;
		}

		public bool GetSupport(SupportMode mode)
		{
			return (supportMode & mode) != 0;
		}

		/// <summary>
		/// Replaces the observer that reports SourceNotResponding.
		/// </summary>
		public void SetObserver(OutlookObserver observer)
		{
			lock (sync)
			{
				this.observer = observer;
				if (system != null)
					system.SetObserver(observer);
			}
		}

		public void SetRenderer(OutlookDataObjectRenderer renderer)
		{
			this.renderer = renderer;
		}

		/// <summary>
		/// Logs on to the configured profile (or the shared session), then opens the address
		/// book and every store in the store table.
		/// </summary>
		public override void Open()
		{
			lock (sync)
			{
				if (session != null)
					return;

				string profile = Configuration["Profile"].Data as string;
				string password = Configuration["Password"].Data as string;

				try
				{
					if (profile == null)
						session = OpenSharedSession();
					else
						session = GetSystem().Logon(MAPILogonFlags.OpenNewSession | MAPILogonFlags.UseExplicitProfile, profile, password);

					activeProfile = Tools.GetProfile(session);

					rootFolder = new SimpleFolder();
					rootFolder.ID = PIMID.BuildID(Constants.SourceName, "Root");
					rootFolder.Name = DisplayName;

					addressBook = new RootFolder(this, session);
					rootFolder.Folders.Add(addressBook);

					IMAPITable table = null;
					try
					{
						table = session.GetStoreTable();
						table.SetColumns(new int[] { MAPITag.PR_ENTRYID, MAPITag.PR_DISPLAY_NAME, MAPITag.PR_DEFAULT_STORE });
						foreach (MAPIRow row in new RowEnumerator(table))
						{
							MAPICell[] cells = row.Cells;
							Tools.Sort(cells);
							byte[] storeid = (byte[])Tools.Find(cells, MAPITag.PR_ENTRYID, null);
							string name = (string)Tools.Find(cells, MAPITag.PR_DISPLAY_NAME, "");
							bool def = (bool)Tools.Find(cells, MAPITag.PR_DEFAULT_STORE, false);
							if (storeid == null)
								continue;
							RootFolder store = new RootFolder(this, session, storeid, name, def);
							stores.Add(new object[] { storeid, store });
							rootFolder.Folders.Add(store);
						}
					}
					finally
					{
						Tools.Dispose(table);
					}
				}
				catch (MAPIException ex)
				{
					Release();
					throw new GeneralFailureException("Could not open the Outlook provider.", ex);
				}
			}
		}

		public override void Close()
		{
			lock (sync)
			{
				if (session == null)
					return;

				MAPIViewer.Shutdown();
				Release();
			}
		}

		private void Release()
		{
			foreach (object[] entry in stores)
				((RootFolder)entry[1]).Dispose();
			stores.Clear();
			if (addressBook != null)
				addressBook.Dispose();
			Tools.Dispose(session);
			addressBook = null;
			session = null;
			rootFolder = null;
			activeProfile = null;
		}

		public override bool IsOpen
		{
			get
			{
				lock (sync)
				{
					return session != null;
				}
			}
		}

		/// <summary>
		/// The root of the store with this id, or null when it is not open.
		/// </summary>
		public RootFolder GetStore(byte[] storeid)
		{
			lock (sync)
			{
				if (session == null || storeid == null)
					return null;
				foreach (object[] entry in stores)
				{
					if (session.CompareEntryIDs(storeid, (byte[])entry[0]))
						return (RootFolder)entry[1];
				}
			}
			return null;
		}

		/// <summary>
		/// Opens an entry of the session as a folder or an item of the root it belongs to (its
		/// store, or the address book when it has none). open says whether a closed source may be
		/// opened for it; otherwise a closed source gives null.
		/// </summary>
		public object GetObject(byte[] entryid, bool open)
		{
			if (entryid == null)
				return null;

			if (open)
				Open();

			IMAPIProp prop = null;
			try
			{
				IMAPISession s;
				lock (sync)
				{
					s = session;
				}
				if (s == null)
					return null;

				RootFolder root = GetStore(Tools.GetStoreID(s, entryid));
				if (root == null)
					root = addressBook;
				if (root == null)
					return null;

				prop = (IMAPIProp)s.OpenEntry(entryid, typeof(IMAPIProp));
				if (prop is IMAPIContainer)
					return root.GetFolder(entryid);
				return root.GetObject(prop);
			}
			catch (MAPIException ex)
			{
				Tools.Log(ex);
			}
			finally
			{
				Tools.Dispose(prop);
			}
			return null;
		}

		/// <summary>
		/// IDs are "AddressBook", "Store/hex", "Root" or "Type/hex" for folders and items; a
		/// closed source gives null.
		/// </summary>
		public override object GetObject(string id)
		{
			string source, key;
			PIMID.ParseID(id, out source, out key);

			lock (sync)
			{
				if (session == null)
					return null;
				if (key == "Root")
					return rootFolder;
				if (key == "AddressBook")
					return addressBook;
			}

			int slash = key.IndexOf('/');
			if (slash < 0)
				return null;
			string type = key.Substring(0, slash);
			string branch = key.Substring(slash + 1);
			if (branch == "Decoy")
				return null;

			byte[] entryid = Tools.DecodeBinary(branch);
			if (type == "Store")
				return GetStore(entryid);
			return GetObject(entryid, false);
		}

		public override object GetObject(WellKnownObject obj)
		{
			lock (sync)
			{
				if (obj == WellKnownObject.RootFolder)
					return rootFolder;
			}
			return null;
		}

		public override bool HasObject(WellKnownObject obj)
		{
			return obj == WellKnownObject.RootFolder;
		}

		public override object GetObject(IDataObject data)
		{
			OutlookDataObjectRenderer r = renderer;
			if (r == null)
				return null;
			return r.GetObject(this, data);
		}

		public override bool HasObject(IDataObject obj)
		{
			OutlookDataObjectRenderer r = renderer;
			return r != null && r.HasObject(obj);
		}
	}
}
