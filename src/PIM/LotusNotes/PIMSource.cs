using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;
using SyriFen.Application;
using SyriFen.PIM.BaseClasses;
using Domino;

namespace SyriFen.PIM.LotusNotes
{
    /// <summary>
    /// LotusNotesPIMSource class represents access to Lotus Notes Integration PIM provider.
    /// It is singleton class.
    /// </summary>
    internal class PIMSource : BasePIMSource, ILotusNotesPIMSource, ILotusNotesPIMApplication
    {
        /// <summary>
        /// Definite lotus notes extention manager dll for detecting lotus plugin.
        /// </summary>
        private const string LotusNotesExtensionManagerDll = "nextda.dll";
        /// <summary>
        /// The single shared instance of this class.
        /// </summary>
        public static readonly PIMSource Instance = new PIMSource();

        /// <summary>Lotus Notes Session</summary>
        private NotesSession session;
        /// <summary>Lotus Notes password.</summary>
        private string password;
        /// <summary>Using of this object is need for testing purposes.</summary>
        private readonly INotesSessionProvider notesSessionProv;
        /// <summary>A flag to indicate an openess of the Lotus Notes.</summary>
        private bool open;
        /// <summary>Represents root folder for Lotus Notes items.</summary>
        private readonly SimpleFolder rootFolder;
        /// <summary>synchronize object.</summary>
        private readonly object syncObj;
        /// <summary>
        /// Locked databases.
        /// </summary>
        private readonly ArrayList databases;
        /// <summary>
        /// Log level for Lotus Notes.
        /// </summary>
        private string logLevel;
        /// <summary>
        /// Retrieves a string from the specified section of an initialization file.
        /// </summary>
        /// <param name="section">Specifies the name of the section in the initialization file.</param>
        /// <param name="key">Specifies the name of the item to be retrieved.</param>
        /// <param name="def">A default value for value. Must not be null.</param>
        /// <param name="retVal">Contains the value which should be retrieved.</param>
        /// <param name="size">Defines a size of retVal.</param>
        /// <param name="filePath">Specifies the path of the Windows configuration file.</param>
        /// <returns>Number of characters copied to the buffer, not including the terminating null character.</returns>
		[DllImport("kernel32")]
		private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

		/// <summary>
		/// Implements base class method that checks whether Lotus Notes is installed.
		/// </summary>
		/// <returns>true if the Lotus Notes is installed, otherwise returns false.</returns>
		protected override bool CheckIfInstalled()
		{
			// The registry read behind the provider can raise SecurityException for users without
			// HKLM read access; that case is reported as not installed rather than failing.
			try
			{
				return notesSessionProv.IsInstalled;
			}
			catch (System.Security.SecurityException)
			{
				Log.LogWarning("PIM", "Current user does not have read access to the Local Machine registry hive.");
				return false;
			}
		}
		
		/// <summary>
		/// Throws GeneralFailureException exception with provided message.
		/// </summary>
        /// <param name="msg">Message for exception.</param>
		/// <exception cref="GeneralFailureException">GeneralFailureException with provided message.</exception>
		private static void Throw(string msg)
		{
			throw new GeneralFailureException(msg);
		}
		
		/// <summary>
		/// Initializes a new instance of the LotusNotesPIMSource class.
		/// A default constructor.
		/// </summary>
		public PIMSource()
		{
			rootFolder = new SimpleFolder();
			password = null;
			notesSessionProv = new RealNotesSession();
			syncObj = new object();
			databases = new ArrayList();
        }

        /// <summary>
        /// Initializes a new instance of the LotusNotesPIMSource class using notesSession as a Lotus Notes Session.
        /// A constructor for testing and internal purposes.
        /// </summary>
        /// <param name="notesSession">A notesSession as INotesSessionProvider object.</param>
        public PIMSource(INotesSessionProvider notesSession): this()
		{
			// The injected provider replaces the one set by the default constructor, and the
			// source is marked installed so Startup does not depend on a real Notes install.
			notesSessionProv = notesSession;
            IsInstalled = true;
		}

        /// <summary>
        /// Gets the version of the Lotus Notes assigned to this PIM.
        /// </summary>
        /// <returns>a string value indicates a version of the Lotus Notes.</returns>
        public string GetAppVersion()
        {
            string res;
            // Only the first related product found is used; if none is installed the version is an
            // empty string.
            string[] lkbProductCodes = { "{5BA7CD07-4D6C-4D16-B1A6-2B50DD5F17AD}", "{D8641E4B-77AF-4EAC-9137-8D4DCB1478E2}" };
            foreach (string prod in MsiTools.GetRelatedProducts(lkbProductCodes))
            {
                res = MsiTools.GetProductVersion(prod);
                return res;
            }

            return string.Empty;
        }
        
		/// <summary>
		/// Checks whether an extension is installed for the Lotus Notes by check path to the installaton of Lotus Notes.
		/// </summary>
		/// <returns>true if the extension is installed, otherwise false.</returns>
		public bool IsExtensionInstalled()
		{
            string sLotusNotesPath = string.Empty;
			// The Notes install folder comes from the App Paths entry for notes.exe; a missing key
			// or Path value leaves no folder, and the method returns false.
			RegistryKey LotusRegKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\notes.exe");
			if (LotusRegKey != null)
			{
				sLotusNotesPath = LotusRegKey.GetValue("Path") as string;
				// A trailing separator is added so the file names below can be appended directly.
				if (sLotusNotesPath != null && !sLotusNotesPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
					sLotusNotesPath += Path.DirectorySeparatorChar;
			}

			if (sLotusNotesPath != null && sLotusNotesPath.Length != 0 && File.Exists(sLotusNotesPath + LotusNotesExtensionManagerDll))
			{
				StringBuilder extManagerKeyBuilder = new StringBuilder(255);
				// The 255-character buffer limits how much of EXTMGR_ADDINS is read; a longer
				// value is cut off and later entries are not seen.
				PIMSource.GetPrivateProfileString("Notes", "EXTMGR_ADDINS", string.Empty, extManagerKeyBuilder, extManagerKeyBuilder.Capacity, sLotusNotesPath + "notes.ini");
				// Entries are comma-separated with optional spaces, so "a.dll , nextda.dll" splits
				// into two exact names. The match is case-sensitive.
				string[] extensions = Regex.Split(extManagerKeyBuilder.ToString(), @"\s*,\s*");
				if (System.Array.IndexOf(extensions, LotusNotesExtensionManagerDll) >= 0)
					return true;
			}

			return false;
		}
		
		/// <summary>
        /// Gets an instance of this
		/// </summary>
        /// <value>this as ILotusNotesPIMApplication</value>
		public ILotusNotesPIMApplication Application
		{
			get
			{
				return this;
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether the Lotus Notes is opened.
		/// </summary>
		/// <value>true if the Lotus Notes was successfully opened using <c>Open</c>, otherwise false.</value>
		public override bool IsOpen
		{ 
			get
			{
				return open;
			}
		}
		
		/// <summary>
		/// Gets a value representing a display name of the source.
		/// </summary>
        /// <value>the constant value Constants.FolderName.</value>
		public override string DisplayName
		{
			get
			{
				return Constants.FolderName;
			}
		}
		
        /// <summary>
        /// Gets a object by the specified well-known object.
        /// </summary>
        /// <param name="obj">Well-known object, specifing a PIM folder.</param>
        /// <returns>a instance of the <c>SimpleFolder</c> class is user want to get a RootFolder.</returns>
		public override object GetObject(WellKnownObject obj)
		{
			if (WellKnownObject.RootFolder == obj)
				return rootFolder;
			// Any other well-known object returns the boxed value false, not null, so callers must
			// check the type rather than test for null.
			return false;
		}
		
		/// <summary>
		/// Gets the category of the application represented by this source.
		/// </summary>
		/// <value>ApplicationCategory.PersonalInformationManager constant.</value>
		public override ApplicationCategory Category
		{
			get
			{
				return ApplicationCategory.PersonalInformationManager;
			}
		}
		
        /// <summary>
        /// Checks whether the specified well-known object is identified by the source.
        /// </summary>
        /// <param name="obj">the well-known object to check for.</param>
        /// <returns>true if the specific well-known object is identified by the source, otherwise false.</returns>
		public override bool HasObject(WellKnownObject obj)
		{
			return WellKnownObject.RootFolder == obj;
		}
		
        /// <summary>
        /// Checks whether an object can be identified by the specified data object.
        /// </summary>
        /// <param name="obj">A potential representation of an object as a data object.</param>
        /// <returns>true if the specific data object is identified by the source, otherwise false.</returns>
		public override bool HasObject(IDataObject obj)
		{
			return Tools.IsDataForMe(obj);
		}
		
        /// <summary>
        /// Gets a name of the source.
        /// </summary>
        /// <value>the constant value "lotusnotes".</value>
		public override string Name
		{
			get
			{
				return "lotusnotes";
			}
		}
		
		/// <summary>
		/// Restricted. Gets a configuration of the source. The LotusNotes"Password" parameter is set.
		/// </summary>
		/// <value>an instance of the <c>PIMConfig</c> class if the source or null.</value>
		public override PIMConfig Configuration
		{
			get
			{
				lock (syncObj)
				{	
					PIMConfig config = new PIMConfig();
					config["Password"].Data = password;
					config["Password"].Encrypt = true;

					return config;
				}
			}
			set
			{
				lock (syncObj)
				{
					// The password is read only by InitializeSession, so changing it while open
					// would have no effect until the next session; this is refused instead.
					if (open)
						Throw("Configuration cannot be applied while open.");

					if (value == null)
						throw new ArgumentNullException("value");

					password = (string)value["Password"].Data;
				}
			}
		}

        /// <summary>
        /// Closes source and frees up any resources held by the object.
        /// </summary>
		public override void Close()
		{
			lock (syncObj)
			{
				if (!open)
					return;

				// The flag is cleared before Cleanup because Cleanup does nothing while open is
				// true.
				open = false;

                LotusNotesEventListener.Instance.Stop();

                Cleanup();
			}
		}

        /// <summary>
        /// Cleans up resources.
        /// </summary>
        private void Cleanup()
        {
            // Open always calls Cleanup in its finally block; this guard keeps a successful Open
            // from discarding its own folders and session. Only a failed Startup reaches the
            // cleanup below.
            if (open)
                return;

            try
            {
                try
                {
                    rootFolder.Folders.Clear();
                    rootFolder.Items.Clear();

                    // Dropping the database list forces GetObject and GetDocument to find nothing
                    // until the next Open fills it again.
                    databases.Clear();

                    if (session != null)
                        session.SetEnvironmentVar("converter_log_level", logLevel, true);
                }
                catch { }
            }
            finally
            {
                session = null;

                // Collecting and waiting for finalizers releases the COM wrappers of the dropped
                // session and databases now, rather than at some later collection.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// Gets a PIM item from Lotus Notes that corresponds to a specified path string.
        /// The path named id get from Path item in the PIMID object.
        /// </summary>
        /// <param name="id">the path to the object in the format of "/folder/subfolder/item"</param>
        /// <returns>a PIM object converted into an appropriate PIM type.</returns>
        public override object GetObject(string id)
		{
			if (id is null)
				throw new ArgumentNullException("id");

            lock (syncObj)
            {
                if (!open)
                    return null;

                object res = null;
                if (id.Length > 0)
                {
                    // For "/Folder/Sub/ABC", the parts are "", "Folder", "Sub", "ABC": the
                    // identity is "ABC" and the folder path is "/Folder/Sub/". An empty id returns
                    // null.
                    string[] strs = id.Split('/');
                    string folders = JoinFirstElements(strs);
                    string identity = strs[strs.Length - 1];
                    NotesDocument doc = Tools.GetDocument(identity, databases);
                    res = ItemFactory.Create(doc, folders);

                    if (res is null)
                        res = RecursiveFindFolder(rootFolder, identity);
                }

                return res;
            }
		}

        /// <summary>
        /// Gets a document from Lotus Notes database that corresponds to a specified rport document ID.
        /// </summary>
        /// <param name="id">the document ID in the format of "/folder/subfolder/item" to the document.</param>
        /// <param name="recreateSession">a flag to indicate whether to recreate the Lotus Notes session.</param>
        /// <returns>a document from Lotus Notes database.</returns>
        internal NotesDocument GetDocument(string id, bool recreateSession)
        {
            if (id is null || id.Length == 0)
                throw new ArgumentNullException("id");

            // The open flag, a recreated session and the lookup share the lock that Close takes.
            NotesDocument doc;
            lock (syncObj)
            {
                if (!open)
                    return null;

                if (recreateSession)
                    RecreateSession();

                string[] strs = id.Split('/');
                string identity = strs[strs.Length - 1];
                doc = Tools.GetDocument(identity, databases);
            }

            return doc;
        }
        
        /// <summary>
        /// Initializes a Lotus Notes session. Required in two cases: before startup and before each transfer operation.
        /// </summary>
        private void InitializeSession()
        {
            session = notesSessionProv.Session;

            if (password != null && password.Length > 0)
            {
                // An empty password is treated as no password, so Notes handles authentication
                // itself.
                session.Initialize(password);
            }
            else
            {
                session.Initialize(null);
            }
        }
		
        /// <summary>
        /// Reinitialize local database objects.
        /// </summary>
		internal void RecreateSession()
		{
			try
			{
                InitializeSession();

				ArrayList bases = new ArrayList();
				foreach (NotesDatabase olddb in databases)
				{
					// Database handles from the previous session are not reused. Each one is
					// reopened by server and file path in the new session, and any that can no
					// longer be found are dropped.
					NotesDatabase newdb = session.GetDatabase(olddb.Server, olddb.FilePath, false);
					if (newdb != null)
					{
						bases.Add(newdb);
						if (!newdb.IsOpen)
							newdb.Open();
					}
				}
				// The list is replaced only after every reopen succeeds; on an exception the old
				// handles stay in place.
				databases.Clear();
				databases.AddRange(bases);
			}
			catch (COMException ex)
			{
				Log.LogException("PIM", ex);
				throw new GeneralFailureException("Could not initialize Notes.", ex);
            }
			catch (Exception ex)
			{
				Log.LogException("PIMSource", ex);
				throw new GeneralFailureException("Could not initialize Notes.", ex);
			}
		}

        /// <summary>
        /// Recursively searches a folder with a specified identity.
        /// </summary>
        /// <param name="folder">A search result holder.</param>
        /// <param name="id">The identity for the searching folder.</param>
        /// <returns>a folder or null.</returns>
        private static object RecursiveFindFolder(IFolder folder, string id)
        {
            if (id is null || folder is null)
                return null;

            // The first pass matches by name only, depth first; the second pass, by ID suffix,
            // runs only when no name matches anywhere in the tree.
            if (id == folder.Name)
                return folder;

            foreach (IFolder f in folder.Folders)
            {
                if (id == f.Name)
                    return f;
                object ret = RecursiveFindFolder(f, id);
                if (ret != null)
                    return ret;
            }

            // EndsWith gives suffix matches, so a short id can match the wrong folder whose ID
            // happens to end the same way.
            if (folder.ID.EndsWith(id))
                return folder;

            foreach (IFolder f in folder.Folders)
                if (f.ID.EndsWith(id))
                    return f;
                else
                {
                    object ret = RecursiveFindFolder(f, id);
                    if (ret != null)
                        return ret;
                }

            return null;
        }

        /// <summary>
        /// Joins the strings elements as path without the last element.
        /// Returns an empty string when there are fewer than three elements.
        /// </summary>
        /// <param name="strs">A Strings array.</param>
        /// <returns>a string - result of joining the strs when strs.Length greater than 2.</returns>
        private static string JoinFirstElements(string[] strs)
        {
            // Fewer than three parts (for example "/ABC") gives an empty folder path. Otherwise
            // every part except the last is joined, each followed by '/', so a leading '/' is
            // kept.
            if (strs != null && strs.Length > 2)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < strs.Length - 1; i++)
                {
                    string s = strs[i];
                    sb.Append(s);
                    sb.Append('/');
                }

                return sb.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets a corespondent PIM object from Lotus Notes that corresponds to a data object 
        /// in the appropriate format. Used to unpacks an item information from OLE DnD clipboard.
        /// </summary>
        /// <param name="data">a data object.</param>
        /// <returns>a PIM object in the appropriate format.</returns>
        public override object GetObject(IDataObject data)
		{
            if (Tools.IsDataForMe(data))
                return Tools.GetSelectedItems(data, databases);
            return null;
		}
		
        /// <summary>
        /// Open the Lotus Notes source. Precedes all other transfer operations.
        /// </summary>
		public override void Open()
		{
			lock (syncObj)
			{	
				try
				{
                    Startup();

                    // The event listener starts only after a successful Startup; if Startup
                    // throws, open stays false and Cleanup resets the state.
                    if (open)
                        LotusNotesEventListener.Instance.Start();
                }
				finally
				{
                    Cleanup();                    
				}
			}
		}
		
        /// <summary>
        /// Gets a value indicating whether the source is the Default Mailer.
        /// </summary>
        /// <value>true if Lotus Notes is default mail handler, otherwise false.</value>
		public override bool IsDefaultMailer
		{
			get
			{
				return CommonTools.IsDefaultApp("Mail", "Lotus Notes");
			}
		}
		
        /// <summary>
        /// Gets a value indicating if the source is the Default Contact List.
        /// </summary>
        /// <value>true if Lotus Notes is default contact list, otherwise false.</value>
		public override bool IsDefaultContactList
		{
			get
			{
				return CommonTools.IsDefaultApp("Contacts", "Lotus Notes");
			}
		}
		
        /// <summary>
        /// Open the Lotus Notes source. Precedes all other transfer operations.
        /// This function can set parameters to export data from databases.
        /// </summary>
        private void Startup()
		{
			if (open)
				return;
			
			if (!IsInstalled)
				throw new GeneralFailureException("Lotus Notes is not installed!");

			rootFolder.Name = DisplayName;

			try
			{             
                InitializeSession();

				if (session.UserNameObject == null)
					Log.LogError("PIM", "NotesSession's UserNameObject is null. A problem has occurred in Lotus Notes Integration period. Information from Lotus Notes may not be available.");

				if (session.AddressBooks == null)
					Log.LogError("PIM", "NotesSession's AddressBooks is null. A problem has occurred in Lotus Notes Integration period. Information from Lotus Notes may not be available.");

				// The user's current log level is saved before it is forced to "10", so Cleanup
				// can restore it.
				logLevel = session.GetEnvironmentString("converter_log_level", true);
				session.SetEnvironmentVar("converter_log_level", "10", true);

				Constants.SetVersion(session);
				Log.LogInfo("PIM", Constants.NotesVersion);

				// Address books share the same database list, and GetObject and GetDocument search
				// that list.
				rootFolder.Folders.Add(new AddressBookRootFolder(rootFolder, session, databases));

				Log.LogInfo("PIM", "The Lotus Notes is ready for the integration.");
				// Set last, so a failure in any earlier step leaves the source closed and lets
				// Cleanup run.
				open = true;
			}
			catch (COMException ex)
			{
				Log.LogException("PIM", ex);
				throw new GeneralFailureException("Could not initialize Notes.", ex);
            }
			catch (Exception ex)
			{
				Log.LogException("PIMSource", ex);
				throw new GeneralFailureException("Could not initialize Notes.", ex);
			}
		}
    }


    /// <summary>
    /// NotesSession default realization.
    /// </summary>
    internal class RealNotesSession : INotesSessionProvider
    {
        /// <summary>
        /// Gets the new Notes session.
        /// </summary>
        /// <value>NotesSession object.</value>
        /// <exception cref="GeneralFailureException">GeneralFailureException if nlsxbe.dll is not available.</exception>
        public NotesSession Session
        {
            get
            {
                try
                {
                    // If creation fails for any reason, nlsxbe.dll is registered once and creation
                    // is tried again. A second failure, including a missing registry key, becomes
                    // GeneralFailureException.
                    return new NotesSessionClass();
                }
                catch
                {
                    try
                    {
                        RegisterNotes();
                        return new NotesSessionClass();
                    }
                    catch 
                    {
                        throw new GeneralFailureException("nlsxbe.dll not available or not registered.");
                    }
                }
            }
        }

        /// <summary>
        /// Gets value indicating whether Lotus Notes is installed.
        /// </summary>
        /// <value>true if the Notes is installed, otherwise false.</value>
        public bool IsInstalled
        {
            get
            {
                return Tools.IsRun();
            }
        }

        /// <summary>
        /// A static method that registers the NLSXBE dll.
        /// </summary>
        /// <exception cref="InvalidOperationException">The exception that is thrown when an invalidate operation was performed.</exception>
        /// <exception cref="Win32Exception">The exception that is thrown when a call to a Win32 API function fails.</exception>
        private static void RegisterNotes()
        {
            Log.LogWarning("PIM", "Problem creating a new notes session. Possibly the nlsxbe.dll is not registered. Registering dll.");
            RegistryKey LotusRegKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\notes.exe");
            // Throws if the App Paths key or its Path value is missing; the Session getter catches
            // this.
            String LotusNotesPath = LotusRegKey.GetValue("Path").ToString();
            if (!LotusNotesPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                LotusNotesPath += Path.DirectorySeparatorChar;

            // The DLL path is quoted so spaces in the install folder survive; /s suppresses
            // regsvr32 dialogs.
            string arg = "\"" + LotusNotesPath + "nlsxbe.dll\" /s";

            ProcessStartInfo psi = new ProcessStartInfo("regsvr32.exe", arg);
            Process regsvr = new Process();
            regsvr.StartInfo = psi;
            if (regsvr.Start())
            {
                // Pending UI messages are processed once before the blocking wait; WaitForExit has
                // no timeout.
                System.Windows.Forms.Application.DoEvents();
                regsvr.WaitForExit();
            }
        }
    }

    internal class ScheduleItem : BaseScheduleItem
    {
        private readonly IFolder parent;
        private readonly bool deleted;
        private readonly string name;
        private readonly Domino.NotesDocument document;

        public ScheduleItem(NotesDocument doc, IFolder parent, bool deleted)
        {
            document = doc;
            this.deleted = deleted;
            this.parent = parent;

            Content = Tools.GetItemValue(doc, "Body");
            Date = Tools.StringToDate(Tools.GetItemValue(doc, "CalendarDateTime"));
            Subject = Tools.GetItemValue(doc, "Subject");
            ID = PIMID.BuildID("lotusnotes", "ScheduleEntry/" + Tools.GetID(doc));

            Recipients = Tools.GetRecipients(doc, "AssignedTo");

            name = Subject;
        }

        public override bool Deleted
        {
            // Always false, even when the item was created with deleted set; deletion is only
            // visible through Exists.
            get { return false; }
        }

        public override IFolder Folder
        {
            get { return parent; }
        }

        public override bool Exists
        {
            get { return !deleted; }
        }

        public override bool Display()
        {
            if (document != null)
                System.Diagnostics.Process.Start("rundll32.exe", "url.dll,FileProtocolHandler " + document.NotesURL);
            return document != null;
        }

        public override string Name
        {
            get { return name; }
        }
    }

    internal class ScheduleItemFolder : BaseFolder
    {
        private readonly FolderScope scope;
        private readonly ItemCollection items;
        private readonly string name;
        private readonly IFolder parent;

        public ScheduleItemFolder(NotesDatabase db, IFolder parent)
        {
            name = FolderType.Schedule + "-" + Tools.GetDbTitle(db);
            this.parent = parent;

            try
            {
                scope = db.IsPrivateAddressBook ? FolderScope.Personal : FolderScope.Global;

                NotesView view = db.GetView("($ToDo)");
                items = new ItemCollection(view, this, typeof(ScheduleItem));

                // The first nine characters of the view's Notes URL are dropped before building
                // the ID.
                ID = PIMID.BuildID("lotusnotes", view.NotesURL.Substring(9));
            }
            catch (COMException ex)
            {
                Log.LogError("PIM", "Could not initialize a schedule folder.", ex);
                throw;
            }
			catch (Exception ex)
			{
				Log.LogException("ScheduleItemFolder", ex);
				throw;
			}
        }

        public override bool Available
        {
            get { return true; }
        }

        public override bool Exists
        {
            get { return true; }
        }

        public override ICollection Folders
        {
            get { return new IFolder[] { }; }
        }

        public override FolderScope FolderScope
        {
            get { return scope; }
        }

        public override FolderType FolderType
        {
            get { return FolderType.Schedule; }
        }

        public override ICollection Items
        {
            get { return items; }
        }

        public override bool Leaf
        {
            get { return true; }
        }

        public override string Name
        {
            get { return name; }
        }

        public override IFolder Parent
        {
            get { return parent; }
        }
    }

    internal class ScheduleRootFolder : BaseFolder
    {
        private readonly ArrayList folders;
        private readonly IFolder parent;

        public ScheduleRootFolder(IFolder p)
        {
            parent = p;
            folders = new ArrayList();

            ID = PIMID.BuildID("lotusnotes", "Schedules");
        }

        public void AddFolder(IFolder folder)
        {
            folders.Add(folder);
        }

        public override bool Available
        {
            get { return true; }
        }

        public override FolderScope FolderScope
        {
            get { return FolderScope.Global; }
        }

        public override ICollection Folders
        {
            get { return folders.ToArray(); }
        }

        public override ICollection Items
        {
            get { return new Domino.IItem[] { }; }
        }

        public override bool Exists
        {
            get { return true; }
        }

        public override IFolder Parent
        {
            get { return parent; }
        }

        public override FolderType FolderType
        {
            get { return FolderType.Schedule; }
        }

        public override bool Leaf
        {
            // A schedule root with no added folders reports itself as a leaf.
            get { return folders.Count == 0; }
        }

        public override string Name
        {
            get { return "Schedules"; }
        }
    }
}
