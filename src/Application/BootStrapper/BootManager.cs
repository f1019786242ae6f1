namespace SyriFen.Application.BootStrapper
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Windows.Forms;
	using System.Reflection;

	using SyriFen.Diagnostics;
	using SyriFen.Utilities;

	/// <summary>
	/// Summary description for BootManager.
	/// </summary>
	public class BootManager
	{	
		#region Constructors

		public BootManager()
		{
			// Reset creates the registration and booted lists, so it must run before anything is
			// registered.
			Reset();
		}

		public BootManager(SyriFen.Library.UIThread uiThread)
		{
			Reset();
			this.uiThread = uiThread;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Indicates whether to cancel the process of
		/// booting
		/// </summary>
		public bool CancelBooting
		{
			get
			{
				bool retval;
				lock (cancelBootingLock)
				{
					retval = cancelBooting;
				}
				return retval;
			}
			set
			{
				lock (cancelBootingLock)
				{
					cancelBooting = value;
				}
			}
		}

		/// <summary>
		/// Logs the time of each bootable part; only takes effect the next
		/// time Booting is called.
		/// </summary>
		public bool LogBootingTimes
		{
			get
			{
				return logBootingTimes;
			}
			set
			{
				logBootingTimes = value;
			}
		}

		public SyriFen.Library.UIThread UIThread
		{
			get
			{
				return uiThread;
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Reports progress of bootables booting
		/// </summary>
		public event BootingProgressEventHandler Progress;
		
		/// <summary>
		/// Notifies the subscribers of the Progress event
		/// </summary>
		/// <param name="args"></param>
		protected virtual void OnProgress(BootingProgressEventArgs args) 
		{
			Events.Raise(Progress, this, args);
		}

		#endregion

		#region Methods

		public void RegisterBootable(Type type)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}

			// NOTE: many of these checks are redundant as they would be checked
			// by RegisterType, but we want to check them before hand so that people doing boottime
			// registration code don't get hit by problems that they get caught only at the last minute
			// when the boot manager actually starts booting

			// Check that we have the right interface
			if (type.GetInterface(typeof(BootStrapper.IBootable).FullName) == null)
			{
				// This check also runs when the type is registered, but failing here shows the
				// error at registration time instead of during Boot.
				throw new ArgumentException(ResourceHelper.GetString("InvalidOperationException.NonBootableTypeCannotBeRegistered"));
			}

			if (booted)
			{
				throw new InvalidOperationException(ResourceHelper.GetString("InvalidOperationException.CannotCallRegisterBootablesAfterBoot"));
			}

			// Ok, all check done, simply call the implementation method.
			RegisterType(type);
		}

		public void RegisterBootables(Assembly assembly)
		{
			if (booted)
			{
				throw new InvalidOperationException(ResourceHelper.GetString("InvalidOperationException.CannotCallRegisterAssemblyAfterBoot"));
			}

			RegisterBootablesInAssembly(assembly);
		}

		/// <summary>
		/// Finds all the services and modules in a given
		/// file and loads it into the registeredServices
		/// and registeredModules collections
		/// </summary>
		/// <param name="fileFullName"></param>
		public void RegisterBootables(string fileFullName)
		{
			if (booted)
			{
				throw new InvalidOperationException(ResourceHelper.GetString("InvalidOperationException.CannotCallRegisterBootablesAfterBoot"));
			}

			RegisterBootablesInFile(fileFullName);
		}

		/// <summary>
		/// Finds all the services and modules in a given
		/// directory and loads it into the registeredServices
		/// and registeredModules collections
		/// </summary>
		/// <param name="path"></param>
		public void RegisterBootablesInDirectory(string path)
		{
			if (booted)
			{
				throw new InvalidOperationException(ResourceHelper.GetString("InvalidOperationException.CannotCallRegisterBootablesAfterBoot"));
			}

			DirectoryInfo dirInfo;
			FileInfo[] files = null;
			try
			{
				dirInfo = new DirectoryInfo(path);
				// Only the top directory is searched; subdirectories are not scanned.
				files = dirInfo.GetFiles("*.dll");
			}
			catch (Exception ex)
			{
				throw new BootManagerException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
					ResourceHelper.GetString("BootManagerException.CannotReadFilesInDirectory")
					,path), ex);
			}

			foreach (FileInfo fInfo in files)
			{
				// The first file that fails to load aborts the whole scan with
				// BootManagerException, so later files are not registered.
				RegisterBootablesInFile(fInfo);
			}
		}
		
		/// <summary>
		/// Boots the registered services and modules, with the services
		/// ordered by their prerequisites
		/// </summary>
		public void Boot()
		{
			if (booted)
			{
				throw new InvalidOperationException(ResourceHelper.GetString("InvalidOperationException.CannotCallBootWhileBooted"));
			}

			try 
			{
			    // Initialize to not cancelled
				CancelBooting = false;

				// Verify prerequisite configurations first
				VerifyPrerequisitesForEntries(this.registeredModules, this.registeredServices);

				// Sort all the services according to prerequisites
				SortEntriesByPrerequisites(this.registeredServices);

				// Sort all the modules according to name
				registeredModules.Sort(new EntryNameComparator());

				// Now, actually boot the services
				Boot(this.registeredServices, BootableType.Service, ref bootedServices);

				// Now boot the modules that need the services
				Boot(this.registeredModules, BootableType.Module, ref bootedModules);

				// note that we have been booted
				booted = true;
			} 
			catch 
			{
				// if there is any exception while booting try to shutdown what
				// had booted
				ShutdownImpl();
				// After a failure, Reset also drops every registration, so callers must register
				// again before they retry.
				Reset();
				throw;
			}
			// A cancel that arrives mid-boot still leaves booted set to true, so Shutdown can tear
			// down what already started.
			if (CancelBooting)
			{
				Shutdown();
			}
		}

		/// <summary>
		/// Shutdown all bootables
		/// </summary>
		public void Shutdown()
		{
			if (!booted)
			{
				throw new InvalidOperationException(ResourceHelper.GetString("InvalidOperationException.CannotCallShutdownIfNotBooted"));
			}

			ShutdownImpl();
			
			Reset();
		}

		#endregion

		#region Virtual Functions

		/// <summary>
		/// Finds all the services and modules in a given
		/// file and loads it into the registeredServices
		/// and registeredModules collections.
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		private void RegisterBootablesInFile(string path)
		{
			FileInfo fileInfo = null;
			try
			{
				fileInfo = new FileInfo(path);
			}
			catch (Exception ex)
			{
				throw new BootManagerException(string.Format(System.Globalization.CultureInfo.CurrentCulture, 
					ResourceHelper.GetString("BootManagerException.FailedToOpenFile")
					,path), ex);
			}

			RegisterBootablesInFile(fileInfo);
		}

		/// <summary>
		/// Finds all the services and modules in a given
		/// file and loads it into the registeredServices
		/// and registeredModules collections.
		/// </summary>
		/// <param name="fileInfo"></param>
		/// <returns></returns>
		private void RegisterBootablesInFile(FileInfo fileInfo)
		{
			Assembly assembly = null;

			try
			{
				// LoadFrom loads the assembly into the process, and it cannot be unloaded even if
				// registration fails.
				assembly = Assembly.LoadFrom(fileInfo.FullName);

				RegisterBootablesInAssembly(assembly);
			}
			catch (Exception ex)
			{
				throw new BootManagerException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
					ResourceHelper.GetString("BootManagerException.FailedToRegisterBootables")
					, fileInfo.FullName), ex);
			}
		}

		/// <summary>
		/// Builds the collections of regular services and modules
		/// from the given assembly
		/// </summary>
		/// <param name="assembly"></param>
		private void RegisterBootablesInAssembly(Assembly assembly)
		{
			foreach (Type type in assembly.GetExportedTypes())
			{
				// The interface is matched by its full name string.
				if (type.GetInterface("SyriFen.Application.BootStrapper.IBootable") != null)
				{
					RegisterType(type);
				}
			}
		}

		/// <summary>
		/// Adds a particular type to the registered services and modules list
		/// appropriately.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		private void RegisterType(Type type)
		{
			// Find the list of attributes for this item
			object[] attributes = type.GetCustomAttributes(false);
			BootableAttribute bootableAttribute = null;
			ArrayList prerequisites = new ArrayList();
			bool mainThreadMember = false;

			foreach (object attribute in attributes)
			{
				// Only the first BootableAttribute is kept. Once it is found, later attributes are
				// checked only as UI-thread or prerequisite markers.
				if (bootableAttribute == null)
				{
					bootableAttribute = attribute as BootableAttribute;
					if (bootableAttribute != null)
					{
						continue;
					}
				}

				UIThreadMemberAttribute uimAttribute = attribute as UIThreadMemberAttribute;
				if (uimAttribute != null)
				{
					mainThreadMember = true;
				}
				else
				{
					PrerequisiteAttribute prereqAttrib = attribute as PrerequisiteAttribute;
					if (prereqAttrib != null)
					{
						prerequisites.Add(prereqAttrib.Prerequisite);
					}
				}
			}

			// throw exception if bootable attribute is missing
			if (bootableAttribute == null)
			{
				throw new BootManagerException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
					ResourceHelper.GetString("BootManagerException.MissingBootableAttribute")
					, type.FullName));
			}

            // Else, add this to registeredServices or registeredModules
            Entry newEntry = new Entry(type.Assembly, type.FullName, (string[])prerequisites.ToArray(typeof(string)), mainThreadMember);

            switch (bootableAttribute.Type)
            {
                case BootableType.Service:
                    registeredServices.Add(newEntry);
                    break;
                case BootableType.Module:
                    registeredModules.Add(newEntry);
                    break;
                default:
                    // The message always names Module, whatever the actual bootable type is.
                    throw new BootManagerException(ResourceHelper.GetString("BootManagerException.UnknownBootableType") + BootableType.Module.ToString());
            }
		}

		#endregion

		#region Private Functions

		/// <summary>
		/// Boostrap the list of services
		/// </summary>
		private void Boot(ArrayList entries, BootableType bootableType, ref ArrayList bootables)
		{
			if (CancelBooting)
			{
				return;
			}

			Stopwatch stopwatch = null;

			if (LogBootingTimes)
			{
				stopwatch = new Stopwatch();
			}

			bootables.Clear();
			// This list is filled in place, so ShutdownImpl can tear down exactly the bootables
			// that finished initializing.
			bootables.Capacity = entries.Count;

			BootPhase bootPhaseBegin = BootPhase.ServicesBegin;
			BootPhase bootPhaseEnd = BootPhase.ServicesBegin;

			switch (bootableType)
			{
					// start bootstrapping servics
				case BootableType.Service:
					bootPhaseBegin = BootPhase.ServicesBegin;
					bootPhaseEnd = BootPhase.ServicesEnd;
					break;
				case BootableType.Module:
					bootPhaseBegin = BootPhase.ModulesBegin;
					bootPhaseEnd = BootPhase.ModulesEnd;
					break;
			}

			OnProgress(new BootingProgressEventArgs(
				bootableType, BootAction.Initialize, bootPhaseBegin, ""));

			if (CancelBooting)
			{
				return;
			}

			for (int i = 0; i < entries.Count; i++)
			{
				if (LogBootingTimes)
				{
					stopwatch.MarkStart();
				}

				Entry entry = (Entry) entries[i];
				
				// create the instance
				IBootable bootableInstance = (IBootable) entry.Assembly.CreateInstance(entry.Name);

				OnProgress(new BootingProgressEventArgs(bootableType, BootAction.Initialize, 
					BootPhase.Begin, bootableInstance.Id));

				// do we need to cancel this right off the bat?
				if (CancelBooting)
				{
					break;
				}

				try
				{	
					if (entry.MainUIThreadMember)
					{
						if (this.UIThread == null)
						{
							throw new BootManagerException("UIThread must be specified if there are bootables that specify UIThreadMemberAttribute");
						}

						// invoke main thread member
						this.UIThread.Execute(new MethodInvoker(bootableInstance.Initialize));
					}
					else
					{
						// if no UI do it normally
						bootableInstance.Initialize();
					}
				}
				catch (Exception ex)
				{
					// The exception lists the bootables that already started; these are torn down
					// by the catch block in the public Boot.
					ArrayList alreadyBootedBootables = new ArrayList(bootedModules.Count + bootedServices.Count);

					// first add the names of the services
					foreach (IBootable service in bootedServices)
					{
						alreadyBootedBootables.Add(service.Id);
					}

					// now add the names of the modules
					foreach (IBootable module in bootedModules)
					{
						alreadyBootedBootables.Add(module.Id);
					}

					throw new BootManagerException(alreadyBootedBootables,string.Format(System.Globalization.CultureInfo.CurrentCulture,
						ResourceHelper.GetString("BootManagerException.FailedToBoot")
						, bootableInstance.Id), ex);
				}

				// add it to the booted services and setups collection
				bootables.Add(bootableInstance);

				OnProgress(new BootingProgressEventArgs(bootableType, BootAction.Initialize, 
					BootPhase.End, bootableInstance.Id));

				if (LogBootingTimes)
				{
					stopwatch.MarkStop();

					Log.LogInfo("BootStrapper", "Booting " + entry.Name + " took " 
						 + stopwatch.Duration + " seconds.");
				}

				// Check whether we need to end our loop early
				if (CancelBooting)
				{
					break;
				}
			}

			OnProgress(new BootingProgressEventArgs(bootableType, 
				BootAction.Initialize, bootPhaseEnd, ""));
		}

		/// <summary>
		/// Resets the instance fields to our "new" state. Useful when we
		/// use Shutdown() and also during consruction.
		/// </summary>
		private void Reset()
		{
			this.booted = false;
			this.CancelBooting = false;
			this.registeredServices = new ArrayList();
			this.registeredModules = new ArrayList();
			this.bootedServices = new ArrayList();
			this.bootedModules = new ArrayList();
		}

		private void ShutdownImpl()
		{
			// reverse the arrays that hold the bootedContent so that 
			// we can tear down the boot in the correct order
			this.bootedServices.Reverse();
			this.bootedModules.Reverse();
					
			// Teardown in the correct order, first the modules and then the services
			Shutdown(this.bootedModules, BootableType.Module);
			Shutdown(this.bootedServices, BootableType.Service);
		}

		/// <summary>
		/// Shuts down the loaded modules and services when the 
		/// Shutdown method is called
		/// </summary>
		private void Shutdown(ArrayList bootables, BootableType bootableType)
		{
			Stopwatch stopwatch = null;

			if (this.LogBootingTimes)
			{
				stopwatch = new Stopwatch();
			}

			BootPhase bootPhaseBegin = BootPhase.ServicesBegin;
			BootPhase bootPhaseEnd = BootPhase.ServicesBegin;

			switch (bootableType)
			{
					// start bootstrapping servics
				case BootableType.Service:
					bootPhaseBegin = BootPhase.ServicesBegin;
					bootPhaseEnd = BootPhase.ServicesEnd;
					break;
				case BootableType.Module:
					bootPhaseBegin = BootPhase.ModulesBegin;
					bootPhaseEnd = BootPhase.ModulesEnd;
					break;
			}

			this.OnProgress(new BootingProgressEventArgs(
				bootableType, BootAction.Shutdown, bootPhaseBegin, ""));

			foreach (object bootable in bootables)
			{
				IBootable bootableInstance = bootable as IBootable;
				if (bootableInstance != null)
				{
					if (this.LogBootingTimes)
					{
						stopwatch.MarkStart();
					}

					// Each shutdown is isolated, so one failing bootable does not stop the rest
					// from being torn down.
					try
					{
						this.OnProgress(new BootingProgressEventArgs(bootableType, BootAction.Shutdown,
							BootPhase.Begin, bootableInstance.Id));
						
						// Check if there are any attributes
						object[] attributes = bootableInstance.GetType().
							GetCustomAttributes(typeof(UIThreadMemberAttribute), true);

						try
						{
							if (attributes.Length == 1)
							{
								// If no UIThread was given, this throws, and the outer catch logs
								// it.
								this.UIThread.Execute(new MethodInvoker(bootableInstance.Shutdown));
							}
							else
							{
								bootableInstance.Shutdown();
							}
						}
						catch (Exception ex)
						{
							Log.LogError("BootManager", "Failed to shutdown " 
								+ Enum.GetName(typeof(BootableType), bootableType) + " " 
								+ bootableInstance.ToString(), ex);
						}

						this.OnProgress(new BootingProgressEventArgs(bootableType, BootAction.Shutdown,
							BootPhase.End, bootableInstance.Id));

						if (this.LogBootingTimes)
						{
							stopwatch.MarkStop();
							Log.LogInfo("BootStrapper", "Shutting Down " + bootableInstance.Id + " took " + stopwatch.Duration + " seconds.");
						}
					}
					catch (Exception ex)
					{
						Log.LogError("BootManager", "Unexpected Error during while shutting down " 
							+ Enum.GetName(typeof(BootableType), bootableType) + " " 
							+ bootableInstance.ToString(), ex);
					}
				}
			}

			this.OnProgress(new BootingProgressEventArgs(bootableType, 
				BootAction.Shutdown, bootPhaseEnd, ""));
		}

			/// <summary>
		/// Used to check malformed entries before we even start booting
		/// </summary>
		private static void VerifyPrerequisitesForEntries(ArrayList registeredModules, ArrayList registeredServices)
		{
			// first copy all the services into a hashtable so we can easily access them
			Hashtable serviceHashtable = new Hashtable(registeredServices.Count);

			foreach (Entry entry in registeredServices)
			{
				// Duplicate service names make Hashtable.Add throw ArgumentException.
				serviceHashtable.Add(entry.Name, entry);
			}
			
			foreach (Entry entry in registeredModules)
			{
				string[] prerequisites = entry.Prerequisites;
				// check if the prerequisites exist within serviceHashtable
				foreach (string prerequisite in prerequisites)
				{
					// Ok, does the prerequisite exist in our service hashtable?
					if (!serviceHashtable.ContainsKey(prerequisite))
					{
						throw new BootManagerException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
							ResourceHelper.GetString("BootManagerException.MissingPrerequisiteService")
							, entry.Name
							, prerequisite));
					}
				}
			}
		}

		/// <summary>
		/// Helper function to sort the entries by their priority order.
		/// We were given the items we need to sort, we build a hashtable
		/// of entries for faster lookup, and then run through the entire table 
		/// sorting the items as necessary.
		/// </summary>
		/// <param name="entries"></param>
		private static void SortEntriesByPrerequisites(ArrayList entries)
		{
			// Construct a hashtable on the items.
			Hashtable entryTable = new Hashtable(entries.Count);

			foreach (Entry entry in entries)
			{
				entryTable.Add(entry.Name, entry);
			}

			// Each entry's order is raised to one more than the largest order among its
			// prerequisites. Example: C needs B and B needs A, so A gets 0, B gets 1 and C gets 2.
			bool foundDependentChange = true;

			// Whenever we find that we had to update an item's Order
			// because it had a lower priority than in element, we loop thru the entire list again.
			while (foundDependentChange)
			{
				foundDependentChange = false;

				// Check against each collection and their prerequisites
				IDictionaryEnumerator hashEnum = entryTable.GetEnumerator();
				while (hashEnum.MoveNext())
				{
					Entry entry = (Entry) hashEnum.Value;
					string[] prerequisites = entry.Prerequisites;
					foreach (string prerequisite in prerequisites)
					{
                        string name = prerequisite;

                        // Loop to prerequisites, flagging even processing
                        Entry prerequisiteEntry = (Entry)entryTable[name];

                        // What do we do if we find a non existing prerequisite?
                        if (prerequisiteEntry == null)
                        {
                            throw new BootManagerException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                 ResourceHelper.GetString("BootManagerException.MissingPrerequisite")
                                 , entry.Name
                                 , name));
                        }

                        // If the object has a lower order than its prerequiste,
                        // we need to adjust the object's order to a higher order
                        if (entry.Order <= prerequisiteEntry.Order)
                        {
                            // Yep, found a lower, override the value
                            entry.Order = prerequisiteEntry.Order + 1;

                            // Infinite loop detection, we check the new adjusted value
                            // if it is greater than our capacity of entries
                            if (entry.Order >= entries.Count)
                            {
                                throw new BootManagerException(ResourceHelper.GetString("BootManagerException.CycleDetected"));
                            }

                            foundDependentChange = true;
                        }
					}
				}
			}

			// We are done, so simply rebuild the array list using the hash table values
			entries.Sort(new EntryOrderComparator());
		}

		/// <summary>
		/// IComparer implementation to compare hte services based on its mOrder property.
		/// Usually used with Arraylists
		/// </summary>
		private class EntryOrderComparator : IComparer
		{
			public int Compare(object a, object b)
			{
				Entry ab = a as Entry;
				Entry bb = b as Entry;
				
				if (ab.Order == bb.Order)
				{
					// fallback to name comparison if the order is the same
					return ab.Name.CompareTo(bb.Name);
				}
				else
				{
					// normal order comparison
					return ab.Order - bb.Order;
				}
			}
		}

		/// <summary>
		/// IComparer implementation to compare hte strings of the bootable names rather
		/// than the Order property of the bootable
		/// </summary>
		private class EntryNameComparator : IComparer
		{
			public int Compare(object a, object b)
			{
				Entry ab = a as Entry;
				Entry bb = b as Entry;
				
				return ab.Name.CompareTo(bb.Name);
			}
		}

		/// <summary>
		/// Small internal helper class for store service information along 
		/// with its prereqs
		/// </summary>
		private class Entry
		{
			private int order;

			public Entry(Assembly assembly, string name, string[] dep, bool mainUIThreadMember)
			{
				// 0 means no prerequisite has yet raised this entry's rank.
				this.Order = 0;
				this.Assembly = assembly;
				this.Name = name;
				this.Prerequisites = dep;
				this.MainUIThreadMember = mainUIThreadMember;
			}

			public int Order
			{
				get
				{
					return order;
				}
				set
				{
					order = value;
				}
			}

			public readonly Assembly  Assembly;
			public readonly string    Name;
			public readonly string[]  Prerequisites;
			public readonly bool      MainUIThreadMember;
		}

		#endregion

		#region Fields

		private bool booted;
		private bool logBootingTimes;
		private SyriFen.Library.UIThread uiThread;

		private ArrayList registeredServices;
		private ArrayList registeredModules;
		
		private ArrayList bootedServices;
		private ArrayList bootedModules;

		// If true, we'll not boot any more services from our services list
		private bool cancelBooting;

		// Objects used in Synchronized locks
		private object cancelBootingLock = new object();

		#endregion
	}
}
