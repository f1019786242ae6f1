using System;
using System.Collections;
using System.Data.SqlClient;
using System.IO;
using System.Threading;
using SyriFen.Application;
using SyriFen.Contacts;
using SyriFen.Search.Engine;
using SyriFen.Search.PIMSearch;

namespace SyriFen.Search.KMSearch
{
	/// <summary>
	/// Performs indexing of Outlook folder data and local files
	/// </summary>
	public class KMIndex
	{
		#region Public Members

		public event EventHandler KMSettingsChanged;
		public event EventHandler KMNameDisplayFormatChanged;

		#endregion

		#region Private Members

		private KMIndexSettings kmIndexSettings;
		private readonly PIMIndex pimIndex;
		private readonly ContactManager contactManager;
		private bool cancelIndexing;
		private readonly DtsSearchEngine isd;
		private NameDisplayFormat nameDisplayFormat;
		private KMToDisplayNameDelegate toDisplayNameDelegate;
		private long timerPeriod = 1800000; // 30 minutes
		private Timer autoIndexTimer;
		private static readonly char[] punctuations = {' ', '!', '\"', '#', '$', '&', '\'', '\\', '(', ')', '*', '+', ',', '.', '/', ':', ';', '<', '=', '>', '?', '[', ']', '^', '`', '{', '|', '}', '~'};
		public static readonly string RecursiveDirective = "<+>";

		/// <summary>
		/// Initializes a <see cref="KMIndex"/> object
		/// </summary>
		/// <param name="settings">Indexing properties</param>
		/// <param name="pimIndex">PIM index</param>
		/// <param name="contactManager">Contact manager</param>
		public KMIndex(KMIndexSettings settings, PIMIndex pimIndex, ContactManager contactManager)
		{
			// --- Create Indexing Search Driver object.
			this.isd = new DtsSearchEngine();
			this.kmIndexSettings = settings;
			this.pimIndex = pimIndex;
			this.contactManager = contactManager;

			// --- Initialize the Indexing Search Driver.
			this.isd.Init();

			// --- Register indexers.
			this.isd.RegisterDataSourceFactory(FileSystemDataSource.DataSourceTypeID, new FileSystemDataSourceFactory());
			this.isd.RegisterDataSourceFactory(OutlookDataSource.DataSourceTypeID, new OutlookDataSourceFactory());

			this.isd.IndexingComplete += new IndexingCompleteEventHandler(OnIndexFinished);
			this.isd.InitSearchThreadCallBack = new InitSearchThreadHandler(InitSearchThread);

			Document.InitTable();
		}

		/// <summary>
		/// De-initializes the <see cref="KMIndex"/> object.
		/// </summary>
		~KMIndex()
		{
			// --- Unregister indexers.
			this.isd.UnregisterDataSourceFactory(FileSystemDataSource.DataSourceTypeID);
			this.isd.UnregisterDataSourceFactory(OutlookDataSource.DataSourceTypeID);

			// --- Cleanup the Indexing Search Driver.			
			this.isd.Shutdown();
		}

		// --- Auto-Indexing.
		private void AutoIndexTimerCallBack(object o)
		{
			bool ok_to_index_fs = false;
			bool ok_to_index_ol = false;

			try
			{
				// Stops the timer while this run works, so a slow indexing pass cannot overlap the
				// next tick; the finally block re-arms it with the current period.
				this.autoIndexTimer.Change(Timeout.Infinite, this.timerPeriod);

				// A job already running means this tick is skipped and nothing is queued; the next
				// chance comes one period later.
				if (IndexingInProgress())
					return;

				TimeSpan t_fs, t_ol;

				lock (this)
				{
					if (!this.kmIndexSettings.AutoIndexEnabled)
						return;

					// TimeSpan.Days counts whole days only, so with an interval of 1 a source
					// indexed 23 hours ago is not due yet.
					t_fs = DateTime.Now.Subtract(this.kmIndexSettings.fileSystemLastIndexingDate);
					if (t_fs.Days >= this.kmIndexSettings.AutoIndexInterval)
						ok_to_index_fs = true;					

					// Outlook is checked only when installed, so on a machine without Outlook only
					// the file system is ever auto-indexed.
					if (OutlookDataSource.IsInstalled())
					{
						t_ol = DateTime.Now.Subtract(this.kmIndexSettings.outlookLastIndexingDate);
						if (t_ol.Days >= this.kmIndexSettings.AutoIndexInterval)
							ok_to_index_ol = true;
					}
				}
			
				// When both sources are due they go into one Index call, because each Index call
				// cancels any job already running.
				if (ok_to_index_fs && ok_to_index_ol)
				{						
					Log.LogInfo("KMService", "Auto-indexing file path(s) and Outlook folder(s)");
					Index(new string[] {FileSystemDataSource.DataSourceTypeID,
										OutlookDataSource.DataSourceTypeID}, null);
				}
				else if (ok_to_index_fs)
				{
					Log.LogInfo("KMService", "Auto-indexing file path(s) only");
					Index(new string[] {FileSystemDataSource.DataSourceTypeID}, null);
				}
				else if (ok_to_index_ol)
				{
					Log.LogInfo("KMService", "Auto-indexing Outlook folder(s) only");
					Index(new string[] {OutlookDataSource.DataSourceTypeID}, null);
				}
			}
			catch (Exception ex)
			{
				Log.LogError("KMService", "Auto-indexing failed", ex);
			}
			finally
			{
				// Locks on the timer object, the same lock StopAutoIndexing takes, so re-arming
				// cannot slip in between its setting the period to -1 and stopping the timer.
				lock (this.autoIndexTimer)
				{
					// After StopAutoIndexing the period is -1, so this call leaves the timer
					// disabled and does not restart it.
					this.autoIndexTimer.Change(this.timerPeriod, this.timerPeriod);
				}
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Runs on whatever thread the engine raises IndexingComplete on, so the dates are written
		/// under the same lock that the timer callback and the settings property use.
		/// </summary>
		private void OnIndexFinished(object sender, IndexingCompleteEventArgs args)
		{
			// 1) Only record the time if the indexing job was completed successfully.
			// 2) If one job failed, other jobs are still recorded.
			if (args.CompletionCode != IndexingCompletionCode.Finish)
				return;

			lock (this)
			{
				// Each index name gets its own date, so a data source indexed on its own does not
				// reset the other source's schedule.
				foreach (string id in args.IndexNames)
				{
					if (id.Equals(FileSystemDataSource.DataSourceTypeID))
						this.kmIndexSettings.fileSystemLastIndexingDate = DateTime.Now;
					else if (id.Equals(OutlookDataSource.DataSourceTypeID))
						this.kmIndexSettings.outlookLastIndexingDate = DateTime.Now;
				}
			}
		}

		#endregion

		#region Non-Public Methods

		/// <summary>
		/// Gets all keywords from contacts in a <see cref="ArrayList"/> object.
		/// </summary>
		/// <returns></returns>
		private ArrayList GetContactKeyWords()
		{
			ArrayList keywords = new ArrayList(256);
			ContactEnumerator enumerator = new ContactEnumerator(this.pimIndex, this.contactManager);

			// Returns null rather than an empty list when indexing was cancelled or the enumerator
			// could not start.
			if (this.cancelIndexing || !enumerator.Init())
				return null;

			// The cancel flag is checked before each contact, so a cancel stops the enumeration
			// between contacts, never in the middle of one.
			for (IContact contact = null; !this.cancelIndexing && ((contact = enumerator.GetNextContact()) != null);)
			{
				// Bit 0x01 marks a first name and 0x02 a last name; only the two together produce
				// the combined keywords below.
				uint flags = 0x00;

				if ((contact.FirstName != null) && (contact.FirstName.Length > 0))
				{
					flags |= 0x01;	// first name
					AddKeywords(keywords, contact.FirstName.ToLower(), HyphensOptions.Split);
				}

				if ((contact.LastName != null) && (contact.LastName.Length > 0))
				{
					flags |= 0x02;	// last name
					AddKeywords(keywords, contact.LastName.ToLower(), HyphensOptions.Split);
				}

				// Only if both first name and last name are NOT empty, a combination of both
				// first/last and last/first names is added to the index, in the forms
				// "first last" and "last, first".
				if (flags == (0x01 | 0x02))
				{
					// The combined strings are split again by AddKeywords, so "Ann Lee" and "Lee,
					// Ann" both come down to the tokens "ann" and "lee".
					AddKeywords(keywords, (contact.FirstName + " " + contact.LastName).ToLower(), HyphensOptions.Split);
					AddKeywords(keywords, (contact.LastName + ", " + contact.FirstName).ToLower(), HyphensOptions.Split);
				}

				if ((contact.CompanyName != null) && (contact.CompanyName.Length > 0))
				{
					AddKeywords(keywords, contact.CompanyName.ToLower(), HyphensOptions.Split);
				}

				if ((contact.Phones != null) && (contact.Phones.GetLength(0) > 0))
				{
					foreach (IPhone phone in contact.Phones)
					{
						if ((phone.Number != null) && (phone.Number.Length > 0))
						{
							// Phone numbers drop their hyphens instead of splitting on them, so
							// "555-1234" is indexed as "5551234".
							AddKeywords(keywords, phone.Number.ToLower(), HyphensOptions.Remove);
						}
					}
				}

				if ((contact.Emails != null) && (contact.Emails.GetLength(0) > 0))
				{
					foreach (IEmail email in contact.Emails)
					{
						if ((email.Email != null) && (email.Email.Length > 0))
						{
							AddKeywords(keywords, email.Email.ToLower(), HyphensOptions.Remove);
						}
					}
				}

				// Only support AIM and MSN at this time.
				if ((contact.Messengers != null) && (contact.Messengers.GetLength(0) > 0))
				{
					foreach (IPresenceContact messenger in contact.Messengers)
					{
						if ((messenger.LoginName != null) && (messenger.LoginName.Length > 0))
						{
							// Login names from any other presence provider are skipped.
							if ((messenger.PresenceProvider == PresenceProvider.AIM) ||
								(messenger.PresenceProvider == PresenceProvider.MSN))
							{
								AddKeywords(keywords, messenger.LoginName.ToLower(), HyphensOptions.Remove);
							}
						}
					}
				}
			}

			// Not reached when an exception is thrown while contacts are read, so the enumerator
			// is then left open.
			enumerator.Close();
			return keywords;
		}

		/// <summary>
		/// Adds words to keywords
		/// </summary>
		/// <param name="keywords"></param>
		/// <param name="word">Only lowercase characters are to be passed into the method</param>
		private static void AddKeywords(IList keywords, string word, HyphensOptions option)
		{
			// Consecutive separators produce empty tokens, which are skipped below; duplicate
			// keywords are kept as they are.
			string [] tokens = word.Split(punctuations);
			foreach (string token in tokens)
			{
				if (token.Length == 0)
					continue;

				switch (option)
				{
					// "Mary-Ann" gives "mary" and "ann"; RemoveEmptyEntries drops what "--" or a
					// leading or trailing hyphen would leave.
					case HyphensOptions.Split: {string [] parts = token.Split(new char[] {'-'}, StringSplitOptions.RemoveEmptyEntries);
						foreach (string piece in parts)
						{
							keywords.Add(piece);
						} break;}

					// A token made only of hyphens becomes an empty string and is still added.
					case HyphensOptions.Remove: {string nohyphens = token.Replace("-", string.Empty);
						keywords.Add(nohyphens); break;}

					default: {keywords.Add(token); break;}
				}
			}
		}

		private static void InitSearchThread()
		{
			// Reserved
		}

		/// <summary>
		/// Returns the portion of the specified path string containing the path of the
		/// specified file or folder. Using recursive directive, <+>, this function may be
		/// used to retrieve the folder part of a file or path specification.
		/// </summary>
		/// <param name="f">Path to file(s) or folder(s)</param>
		/// <returns></returns>
		public static string FolderPart(string f)
		{
			// "C:\Docs<+>" returns "C:\Docs"; a path without the trailing directive is returned
			// unchanged.
			if (f.EndsWith(KMIndex.RecursiveDirective))
			{
				return (f.Substring(0, f.Length - KMIndex.RecursiveDirective.Length));
			}
			else
				return (f);
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Gets/Sets KM settings
		/// </summary>
		public KMIndexSettings KMIndexSettings
		{
			get
			{				
				lock (this)
				{
					// Callers get a copy, so changes they make cannot bypass the lock or the
					// change event.
					return this.kmIndexSettings.Clone() as KMIndexSettings;
				}
			}
			set
			{
				lock (this)
				{
					// Equals skips index paths and last-indexing dates, so a value that differs
					// only in those raises no event and changes nothing.
					if (this.kmIndexSettings.Equals(value) == false)
					{
						KMIndexSettings k = value.Clone() as KMIndexSettings;
						if (k != null)
						{
							// The index paths and last-run dates are internal and always kept from
							// the current settings, so a caller cannot reset the schedule or move
							// the index.
							k.fileSystemIndexPath = this.kmIndexSettings.fileSystemIndexPath;
							k.outlookIndexPath = this.kmIndexSettings.outlookIndexPath;
							k.fileSystemLastIndexingDate = this.kmIndexSettings.fileSystemLastIndexingDate;
							k.outlookLastIndexingDate = this.kmIndexSettings.outlookLastIndexingDate;

							this.kmIndexSettings = k;
							// Raised while the lock is held, so handlers that reach this object
							// from another thread will wait on them.
							OnKMSettingsChanged(EventArgs.Empty);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets/Sets name display format for machine-generated contacts
		/// </summary>
		public NameDisplayFormat NameDisplayFormat
		{
			get
			{
				return this.nameDisplayFormat;
			}

			set
			{
				// The event fires only on a real change; setting the same format twice raises it
				// once.
				if (this.nameDisplayFormat != value)
				{
					this.nameDisplayFormat = value;
					OnKMNameDisplayFormatChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Indexing complete event
		/// </summary>
		public event IndexingCompleteEventHandler IndexingComplete
		{
			add
			{
				this.isd.IndexingComplete += value;
			}

			remove
			{
				this.isd.IndexingComplete -= value;
			}
		}

		/// <summary>
		/// Indexing progress event
		/// </summary>
		public event IndexingProgressEventHandler IndexingProgress
		{
			add
			{
				this.isd.IndexingProgress += value;
			}

			remove
			{
				this.isd.IndexingProgress -= value;
			}
		}

		/// <summary>
		/// Callback handler for converting search results (contact IDs) to display name
		/// </summary>
		public KMToDisplayNameDelegate KMToDisplayName
		{
			get
			{
				return this.toDisplayNameDelegate;
			}

			set
			{
				// Null is ignored, so once a handler is set it cannot be cleared through this
				// property.
				if (value == null)
					return;

				this.toDisplayNameDelegate = value;
			}
		}

		/// <summary>
		/// Starts auto-indexing
		/// </summary>
		public void StartAutoIndexing()
		{
			// The first tick comes one full period after the start, not at once.
			this.timerPeriod = 1800000; // 30 minutes
			autoIndexTimer = new Timer(new TimerCallback(AutoIndexTimerCallBack), null, this.timerPeriod, this.timerPeriod);
		}

		/// <summary>
		/// Stops auto-indexing
		/// </summary>
		public void StopAutoIndexing()
		{
			lock (this.autoIndexTimer)
			{
				// The period is changed first so that a callback already running re-arms the timer
				// as disabled in its finally block.
				this.timerPeriod = -1;
				this.autoIndexTimer.Change(Timeout.Infinite, Timeout.Infinite);
			}

			if (IndexingInProgress())
				CancelIndexing();
		}
		
		/// <summary>
		/// Produces a single string of keywords that may be used to find a match for
		/// another contact.
		/// </summary>
		/// <param name="contact">Contact</param>
		/// <returns></returns>
		public SearchFilter GetSearchFilter(IContact contact)
		{
			// Count the search fields being used for the search.
			int count = 0;
			// Each field is counted first so the array can be sized exactly; the fill loop below
			// must check the flags in the same order.
			if (this.kmIndexSettings.IndexOnFirstName)
				count++;
			if (this.kmIndexSettings.IndexOnLastName)
				count++;
			if (this.kmIndexSettings.IndexOnFirstNameLastName)
				count++;
			if (this.kmIndexSettings.IndexOnLastNameFirstName)
				count++;
			if (this.kmIndexSettings.IndexOnCompanyName)
				count++;
			if (this.kmIndexSettings.IndexOnPhoneNumber)
				count++;
			if (this.kmIndexSettings.IndexOnEmailAddress)
				count++;
			if (this.kmIndexSettings.IndexOnPersonalEmailAddress)
				count++;
			if (this.kmIndexSettings.IndexOnPersonalPhoneNumber)
				count++;
			if (this.kmIndexSettings.IndexOnMSNID)
				count++;

			// Throw exception if no search field was chosen.
			if (count == 0)
				throw new NoSearchFieldException();

			// Set search field identifiers.
			uint[] fields = new uint[count];
			// Slots 0 to 9 are the field identifiers passed to SearchFilter; their order follows
			// the flag order in the settings.
			count = 0;
			if (this.kmIndexSettings.IndexOnFirstName)
				fields[count++] = (uint)ContactSearchableFields.FirstName;	// first name
			if (this.kmIndexSettings.IndexOnLastName)
				fields[count++] = (uint)ContactSearchableFields.LastName;	// last name
			if (this.kmIndexSettings.IndexOnFirstNameLastName)
				fields[count++] = (uint)ContactSearchableFields.FirstNameLastName;	// first name and last name
			if (this.kmIndexSettings.IndexOnLastNameFirstName)
				fields[count++] = (uint)ContactSearchableFields.LastNameFirstName;	// last name and first name
			if (this.kmIndexSettings.IndexOnCompanyName)
				fields[count++] = (uint)ContactSearchableFields.CompanyName;	// company
			if (this.kmIndexSettings.IndexOnPhoneNumber)
				fields[count++] = (uint)ContactSearchableFields.PhoneNumber;	// phone number (business)
			if (this.kmIndexSettings.IndexOnEmailAddress)
				fields[count++] = (uint)ContactSearchableFields.EmailAddress;	// email address (business)
			if (this.kmIndexSettings.IndexOnPersonalEmailAddress)
				fields[count++] = (uint)ContactSearchableFields.PersonalEmailAddress;	// email address (personal)
			if (this.kmIndexSettings.IndexOnPersonalPhoneNumber)
				fields[count++] = (uint)ContactSearchableFields.PersonalPhoneNumber;	// phone number (personal)
			if (this.kmIndexSettings.IndexOnMSNID)
				fields[count] = (uint)ContactSearchableFields.MSNID;		// MSN ID

			SearchFilter filter = new SearchFilter(contact, fields);
			// Enabled fields can still produce an empty string when the contact has none of them
			// filled in, and that is reported as no search field.
			if (filter.SearchString == string.Empty)
				throw new NoSearchFieldException();

			return filter;
		}

		/// <summary>
		/// Performs a multi-threaded search for a given contact
		/// </summary>
		/// <param name="contact">Contact</param>
		/// <param name="handler">Search complete callback handler</param>
		/// <returns>Search handle</returns>
		public string SearchContact(IContact contact, SearchCompleteHandler handler)
		{
			bool install_ol = OutlookDataSource.IsInstalled();
			// The array size follows whether Outlook is installed, so indexes[1] exists only then.
			IIndexParameters[] indexes = new IIndexParameters[install_ol ? 2 : 1];
			
			string[] fs_paths;
			string[] ol_paths;

			lock (this)
			{
				// The paths are copied under the lock so a settings swap during the search cannot
				// change the list being passed on.
				fs_paths = new string[this.kmIndexSettings.KMFilePaths.Count];
				this.kmIndexSettings.KMFilePaths.CopyTo(fs_paths, 0);

				indexes[0] = new IndexParameters(this.kmIndexSettings.fileSystemIndexPath,
									FileSystemDataSource.DataSourceTypeID,	new FileSystemDataSourceParameters(),
									fs_paths, FileSystemDataSource.supported_extensions);

				if (install_ol)
				{
					ol_paths = new string[this.kmIndexSettings.KMOutlookFolders.Count];
					this.kmIndexSettings.KMOutlookFolders.CopyTo(ol_paths, 0);

					indexes[1] = new IndexParameters(this.kmIndexSettings.outlookIndexPath,
									OutlookDataSource.DataSourceTypeID,	new OutlookDataSourceParameters(),
									ol_paths, null);
				}
			}

			return this.isd.Search(indexes, this.GetSearchFilter(contact), handler);
		}

		/// <summary>
		/// Cancels indexing job(s)
		/// </summary>
		public void CancelIndexing()
		{				
			// The flag is seen by GetContactKeyWords only while the engine's cancel call runs; it
			// is reset afterwards so the next job starts clean.
			this.cancelIndexing = true;
			
			try
			{
				this.isd.CancelIndexing();
			}
			finally
			{
				this.cancelIndexing = false;
			}
		}

		/// <summary>
		/// Indexes file paths
		/// </summary>
		/// <param name="datasource_ids"></param>
		/// <param name="indexSettings">Indexing settings</param>
		/// <returns>Indexing handle</returns>
		public string Index(string[] datasource_ids, KMIndexSettings indexSettings)
		{
			// A null argument means the current settings; the reference is read under the lock,
			// but its contents are read below without it.
			if (indexSettings == null)
				lock (this)
				{
					indexSettings = this.kmIndexSettings;
				}

			// A new job always replaces a running one, so auto-indexing and manual calls never run
			// side by side.
			if (this.isd.IndexingInProgress())
				this.CancelIndexing();

			// Ids that match neither data source leave a null slot in this array.
			IIndexParameters[] indexes = new IIndexParameters[datasource_ids.GetLength(0)];
			
			int i = 0;
			foreach (string id in datasource_ids)
			{
				if (id.Equals(FileSystemDataSource.DataSourceTypeID))
				{
					string[] fs_paths = new string[indexSettings.KMFilePaths.Count];
					indexSettings.KMFilePaths.CopyTo(fs_paths, 0);

					indexes[i] = new IndexParameters(indexSettings.fileSystemIndexPath,
						FileSystemDataSource.DataSourceTypeID,
						new FileSystemDataSourceParameters(), fs_paths, FileSystemDataSource.supported_extensions);
				}
				else if (id.Equals(OutlookDataSource.DataSourceTypeID))
				{
					if (OutlookDataSource.IsInstalled())
					{
						string[] ol_paths = new string[indexSettings.KMOutlookFolders.Count];
						indexSettings.KMOutlookFolders.CopyTo(ol_paths, 0);

						indexes[i] = new IndexParameters(indexSettings.outlookIndexPath,
							OutlookDataSource.DataSourceTypeID,
							new OutlookDataSourceParameters(), ol_paths, null);
					}
					else
					{
						// Without Outlook an empty folder list is still passed, so the Outlook
						// index is rebuilt as empty.
						string[] ol_paths = new string[0];
						indexes[i] = new IndexParameters(indexSettings.outlookIndexPath,
							OutlookDataSource.DataSourceTypeID,
							new OutlookDataSourceParameters(), ol_paths, null);	
					}
				}

				i++;
			}

			// --- PROCESS INDEXES AND START INDEXING --- //
			// Setup a callback that builds the contact keywords for the indexer.
			BuildKeywords bk = new BuildKeywords(this.GetContactKeyWords);
			return this.isd.Index(indexes, bk);
		}

		/// <summary>
		/// Checks if indexing is in progress
		/// </summary>
		/// <returns></returns>
		public bool IndexingInProgress()
		{
			return (this.isd.IndexingInProgress());
		}

		/// <summary>
		/// Cancels searching job
		/// </summary>
		/// <param name="job_id">Job ID</param>
		public void CancelSearching(string job_id)
		{
			this.isd.CancelSearching(job_id);
		}

		#endregion

		#region Event Methods

		private void OnKMSettingsChanged(EventArgs e)
		{
			if (KMSettingsChanged != null)
				KMSettingsChanged(this, e);
		}

		private void OnKMNameDisplayFormatChanged(EventArgs e)
		{
			if (KMNameDisplayFormatChanged != null)
				KMNameDisplayFormatChanged(this, e);
		}

		#endregion
	}
}
