using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;


namespace SyriFen.BootStrapper
{
   
    /// <summary>
	/// The type of the specific bootable item, controlling which helper type should be used to register it.
	/// </summary>
    public enum BootableType
    {
        Service,
        DockingManager,
        PropertySheetManager,
        Module
    }

    public enum BootPhaseType
    {
        /// <summary>
        /// Singals the start of the collection.
        /// </summary>
        ServicesBegin,
        /// <summary>
        /// Signals the end of the collection.
        /// </summary>
        ServicesEnd,
        /// <summary>
        /// Singals the start of the collection.
        /// </summary>
        DockingManagersBegin,
        /// <summary>
        /// Signals the end of the collection.
        /// </summary>
        DockingManagersEnd,
        /// <summary>
        /// Singals the start of the collection.
        /// </summary>
        PropertySheetManagersBegin,
        /// <summary>
        /// Signals the end of the collection.
        /// </summary>
        PropertySheetManagersEnd,
        /// <summary>
        /// Singals the start of the collection.
        /// </summary>
        ModulesBegin,
        /// <summary>
        /// Signals the end of the collection.
        /// </summary>
        ModulesEnd,
        /// <summary>
        /// Signals the start of the action.
        /// </summary>
        Begin,
        /// <summary>
        /// Signals the end of the action.
        /// </summary>
        End
    }

    public enum BootActionType
    {
        /// <summary>
        /// a boot item is initialized.
        /// </summary>
        Initialize,
        /// <summary>
        /// A boot item is warned that it is about to be shutdown.
        /// </summary>
        Shutdown
    }

	/// <summary>
	/// Manages the booting and shutdown phases for a configurable set of IBootable types.
	/// </summary>
	public class BootManager 
	{
        /// <summary>
        /// Progress event arg data.
        /// </summary>
        public class ProgressEventArgs : EventArgs
        {
            private readonly BootableType bootableType;
            private readonly BootPhaseType bootPhase;
            private readonly BootActionType bootAction;
            private readonly string bootableID;

            public ProgressEventArgs(BootableType bootableType, BootActionType bootAction, BootPhaseType bootPhase, string bootableID)
            {
                this.bootableType = bootableType;
                this.bootAction = bootAction;
                this.bootPhase = bootPhase;
                this.bootableID = bootableID;
            }

            public BootableType BootableType
            {
                get
                {
                    return bootableType;
                }
            }

            public BootActionType BootAction
            {
                get
                {
                    return bootAction;
                }
            }

            public BootPhaseType BootPhase
            {
                get
                {
                    return bootPhase;
                }
            }

            public string BootableID
            {
                get
                {
                    return bootableID;
                }
            }
        }

        /// <summary>
        /// Delegate for progress event args.
        /// </summary>
        public delegate void ProgressEventHandler(ProgressEventArgs args);

        private ProgressEventHandler ProgressEvent = null;

        /// <summary>
        /// Event occurs when a boot item is Initialized (booted)
        /// </summary>
        public event ProgressEventHandler Progress
        {
            // Synchronized accessors lock the instance, so concurrent subscribe and unsubscribe
            // calls cannot lose a handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                ProgressEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                ProgressEvent -= value;
            }
        }

        /// <summary>
		/// Operations during boot.
		/// </summary>
		protected virtual void OnProgress(ProgressEventArgs args) 
		{
            // Handlers run on the calling thread. Any of them may call CancelBooting, which is
            // checked right after each progress event.
            if (ProgressEvent != null)
				ProgressEvent( args );
		}

        #region entry

		/// <summary>
		/// Represents name and prerequisites of a registered IBootable type.
		/// </summary>
		private class Entry
		{
			public readonly Assembly Assembly;
			public readonly string Name;
			public readonly string[] Prerequisites;
			public readonly bool MainUIThreadMember;

			private int order;

			public Entry( Assembly assembly, string name, string[] dep, bool mainUIThreadMember )
			{
                Order = 0;
				Assembly = assembly; 
				Name = name; 
				Prerequisites = dep;
				MainUIThreadMember = mainUIThreadMember;
			}

			public int Order{
				get {
					return order;
				}
                set
                {
                    order = value;
                }
			}
		}

		/// <summary>
		/// Used to sort entries in boot order according to prerequisites.
		/// </summary>
		private class EntryOrderComparator : IComparer
		{
			public int Compare( object a, object b )
			{
				Entry e1 = a as Entry;
				Entry e2 = b as Entry;

				if( e1.Order == e2.Order )
					return e1.Name.CompareTo( e2.Name );
				
				// Orders lie between 0 and the entry count, so subtracting them cannot overflow.
				return e1.Order - e2.Order;					
			}
		}

		/// <summary>
		/// Used to sort entries in name order.
		/// </summary>
		private class EntryNameComparator : IComparer
		{
			public int Compare( object a, object b )
			{
				Entry e1 = a as Entry;
				Entry e2 = b as Entry;
				return e1.Name.CompareTo( e2.Name );
			}
		}

		#endregion


		/// <summary>
		/// Returns the singleton instance.
		/// </summary>
		public static BootManager Instance
		{
			get 
			{	
				// Access is locked on the type object, so concurrent first calls create and reset
				// only one instance.
				lock( typeof( BootManager ) )
				{
					if( instance == null )
					{
						instance = new BootManager();
						instance.Reset();
					}
					return instance;
				}
			}
		}

		/// <summary>
		/// UIThread instance that will be used to boot items that require to
		/// be booted in the main UI thread.
		/// </summary>
		public SyriFen.Library.UIThread UIThread
		{
			get {
				return uiThread;
			}
			set {
				uiThread = value;
			}
		}


		/// <summary>
		/// Returns true if the BootManager is currently shutting down components.
		/// </summary>
		public bool IsShuttingDown
		{
			get { 
				return shuttingDown; 
			}
		}

        private readonly BooleanSwitch performanceSwitch = new BooleanSwitch("PerformanceSwitch", "A switch to enable performance logging");

        private readonly ArrayList allBootables = new ArrayList();

		#region ctor

		/// <summary>
		/// Constructs a new instance of the BootManager type.
		/// </summary>
		private BootManager()
		{
		}
		#endregion
		
		#region api

		/// <summary>
		/// Cancels a boot in progress.
		/// </summary>
		public void CancelBooting()
		{
			cancelBooting = true;
		}

		/// <summary>
		/// Registers assembly and all IBootable types contained within it.
		/// </summary>
		/// <param name="assembly"></param>
		public void RegisterAssembly( Assembly assembly )
		{
			// All registration is refused once booted is set. Reset clears booted again after a
			// shutdown or a failed boot.
			if( booted )
				throw new ApplicationException("Invalid operation: cannot register assembly after Boot() has been called.");

			Type[] exportedTypes = assembly.GetExportedTypes();
			foreach( Type t in exportedTypes )
			{
				// The interface is matched by its full name. Exported types that do not implement
				// it are skipped, but a type that implements it without the Bootable attribute
				// makes RegisterType throw.
				if( t.GetInterface( "SyriFen.BootStrapper.IBootable" ) != null )
				{
					RegisterType( t );
				}
			}
		}

	
		/// <summary>
		/// Registers a single IBootable type.
		/// </summary>
		/// <param name="type"></param>
		public void RegisterBootable( Type type )
		{
			if( booted )
				throw new ApplicationException("Invalid operation: cannot register bootable type after Boot() has been called.");

			if( type.GetInterface( "SyriFen.BootStrapper.IBootable" ) == null )
				throw new ApplicationException("Cannot register type that does not implement IBootable.");

			RegisterType( type );
		}
		
		/// <summary>
		/// Registers all assemblies in specified directory.
		/// </summary>
		/// <param name="path"></param>
		public void RegisterAssembliesInDirectory( string path )
		{
			if( booted )
				throw new ApplicationException("Invalid operation: cannot register assemblies after Boot() has been called.");

			if( path == null )
				throw new ArgumentNullException("path","Argument cannot be null.");
			
			if( path.Length == 0 )
				throw new ArgumentException("Path cannot be empty.","path");

			DirectoryInfo dir = new DirectoryInfo( path );
			FileInfo[] files;

			try {
				files = dir.GetFiles("*.dll");
			}
			catch( Exception e ) {
				ApplicationException e2 = new ApplicationException("Cannot get files in directory " + path, e);
				throw e2;
			}

			// A file that fails to load or register is logged and skipped, so one bad library does
			// not stop the others in the directory.
			foreach( FileInfo fi in files )
			{
				try 
				{					
					Assembly a = Assembly.LoadFrom( fi.FullName );
					RegisterAssembly( a );
				}
				catch {
					SyriFen.Application.Log.LogWarning("BootManager","RegisterAsssembly: Failed to load assembly from file " + fi.FullName );
				}
			}
		}
		

		/// <summary>
		/// Registers all IBootable types contained within assembly of given path.
		/// </summary>
		public void RegisterAssembly( string path )
		{
			if( booted )
				throw new ApplicationException("Invalid operation: cannot register assembly after Boot() has been called.");

			if( path == null )
				throw new ArgumentNullException("path","Argument cannot be null.");
			
			if( path.Length == 0 )
				throw new ArgumentException("Path cannot be empty.","path");

			try 
			{
				FileInfo f = new FileInfo( path );
				Assembly a = Assembly.LoadFrom( f.FullName );
				RegisterAssembly( a );			
			}
			catch( Exception e ) 
			{
				ApplicationException e2 = new ApplicationException( "Failed to register assembly " + path , e);
				throw e2;
			}
		}

		/// <summary>
		/// Cycle throught the registered items and boot them.
		/// </summary>
		public void Boot()
		{
			if( booted )
				throw new ApplicationException("Invalid operation: Boot() cannot be called twice.");
			try {
				cancelBooting = false;

				CheckPrerequisites();			
				OrderEntriesByPrerequisites( serviceEntries );
				dockingManagerEntries.Sort( new EntryNameComparator() );
				propertySheetManagerEntries.Sort( new EntryNameComparator() );
				moduleEntries.Sort( new EntryNameComparator() );

                // The phases run services first, then docking managers, property sheet managers
                // and modules. Each Boot call returns at once when cancelBooting is set, so a
                // cancel skips every phase after it.
                Boot(serviceEntries, BootableType.Service, ref services);
                Boot(dockingManagerEntries, BootableType.DockingManager, ref dockingManagers);
                Boot(propertySheetManagerEntries, BootableType.PropertySheetManager, ref propertySheetManagers);
                Boot(moduleEntries, BootableType.Module, ref modules);
                // booted is set before the cancel check because Shutdown throws unless booted is
                // true. This lets the items that were started before the cancel be shut down.
                booted = true;
                if (cancelBooting == true)
                {
                    Shutdown();
                }
            }
            catch (Exception e)
            {
                // BootManagerException is not logged here, because it is raised for a failed
                // Initialize and carries its own report.
                if (!(e is BootManagerException))
                    SyriFen.Application.Log.LogError("BootManager", "Failed to boot: " + e);
                // A failure shuts down whatever was started so far, clears all registrations and
                // rethrows. After this, types have to be registered again before Boot can be
                // called.
                ShutdownImpl();
                Reset();
                throw;
            }
		}

		/// <summary>
		/// Shutdown the registered items.
		/// </summary>
		public void Shutdown()
		{
			if( !booted ) 
				throw new ApplicationException("Invalid operation: cannot call Shutdown() without calling Boot() first.");
			// shuttingDown is set here and never cleared in the code shown, so IsShuttingDown
			// stays true after shutdown.
			shuttingDown = true;
			ShutdownImpl();
			Reset();
		}

        /// <summary>
        /// Restarts the boot process: shuts down the booted items and boots again.
        /// </summary>
		public void Restart()
		{
			ShutdownImpl();

			// ShutdownImpl leaves the lists reversed, so they are reversed back here before they
			// are reused. Boot clears each list before filling it again.
			services.Reverse();
			dockingManagers.Reverse();
			propertySheetManagers.Reverse();
			modules.Reverse();

			booted = false;
			cancelBooting = false;

			Boot();
		}

		/// <summary>
		/// drives shutdown of components.
		/// </summary>
		private void ShutdownImpl()
		{
			// Each booted list is reversed in place so that items shut down in the reverse of the
			// order they booted in. Modules go first and services last, the opposite of Boot.
			services.Reverse();
			dockingManagers.Reverse();
			propertySheetManagers.Reverse();
			modules.Reverse();
                        
			Shutdown( modules, BootableType.Module );
			Shutdown( propertySheetManagers, BootableType.PropertySheetManager );
			Shutdown( dockingManagers, BootableType.DockingManager );
			Shutdown( services, BootableType.Service );
		}
                  
        /// <summary>
        /// Resets all collections and quque.
        /// </summary>
        private void Reset()
        {
            booted = false;
            cancelBooting = false;
            serviceEntries = new ArrayList(); 
            dockingManagerEntries = new ArrayList();
            propertySheetManagerEntries = new ArrayList();
            moduleEntries = new ArrayList();
            services = new ArrayList(); 
            dockingManagers = new ArrayList();
            propertySheetManagers = new ArrayList();
            modules = new ArrayList();
        }
		#endregion
                                                                   
		#region impl

		/// <summary>
		/// Puts type description in entity store.
		/// </summary>
		/// <param name="type"></param>
		private void RegisterType( Type type )
		{
			object[] attrs = type.GetCustomAttributes( false );

			BootableAttribute bootableAttribute = null;
			ArrayList prerequisites = new ArrayList();
			bool mainUIThreadMember = false;

			foreach( object attribute in attrs )
			{
				// Only the first BootableAttribute found is kept. Any later one falls through to
				// the checks below and is otherwise ignored.
				if(bootableAttribute ==null )
				{
					bootableAttribute = attribute as BootableAttribute;
					if( bootableAttribute != null )
						continue;
				}

				MainUIThreadMemberAttribute mainUIThreadMemberAttribute = attribute as MainUIThreadMemberAttribute;
				if( mainUIThreadMemberAttribute != null ) 
				{
					mainUIThreadMember = true;
				}
				else 
				{
					PrerequisiteAttribute prerequisiteAttribute = attribute as PrerequisiteAttribute;
					if( prerequisiteAttribute != null ) 
					{
						// A type may carry several Prerequisite attributes. Each one adds one
						// name, and duplicates are kept.
						prerequisites.Add( prerequisiteAttribute.Prerequisite );
					}
				}
			}

			if( bootableAttribute == null )
				throw new ApplicationException( "Type " + type.FullName + " implements IBootable but does not have the Bootable attribute");
			
			Entry entry = new Entry( type.Assembly, type.FullName, (string[])prerequisites.ToArray(typeof(string)), mainUIThreadMember );

			switch( bootableAttribute.Type )
			{
				case BootableType.Service:
					serviceEntries.Add( entry );
					break;
				case BootableType.DockingManager:
					dockingManagerEntries.Add( entry );
					break;
				case BootableType.PropertySheetManager:
					propertySheetManagerEntries.Add( entry );
					break;
				case BootableType.Module:
					moduleEntries.Add( entry );
					break;
				default:
					throw new ApplicationException( BootableType.Module + " not supported. (...yet)");
			}
		}

		
		/// <summary>
		/// Looks up the prerequisites of docking managers, property sheet
		/// managers and modules among the registered services and other bootables.
		/// </summary>
		private void CheckPrerequisites()
		{
			// Hashtable.Add throws on a duplicate key, so two services with the same full name
			// make Boot fail here.
			Hashtable services = new Hashtable( serviceEntries.Count );

			foreach( Entry entry in serviceEntries )
			{
				services.Add( entry.Name, entry );
			}
			// A prerequisite may also be another bootable, e.g. the docking manager
			// MainWindowController, which ShutterController and ConfigurationWindowController name.
			foreach( ArrayList entries in new ArrayList[] { dockingManagerEntries, propertySheetManagerEntries, moduleEntries } )
			{
				foreach( Entry entry in entries )
				{
					services[ entry.Name ] = entry;
				}
			}

			CheckPrerequisites( dockingManagerEntries, services );
			CheckPrerequisites( propertySheetManagerEntries, services );
			CheckPrerequisites( moduleEntries, services );
		}

		/// <summary>
		/// Looks up each prerequisite of each entry among the given registered entries.
		/// </summary>
		private static void CheckPrerequisites( ArrayList entries, Hashtable services )
		{
			foreach( Entry entry in entries )
			{
				string[] prerequisites = entry.Prerequisites;
				foreach( string prerequisite in prerequisites )
				{
					// A missing prerequisite stops the boot at this step.
					if( !services.ContainsKey( prerequisite ) )
						throw new ApplicationException( entry.Name + " depends on missing component " + prerequisite );
				}
			}
		}


		/// <summary>
		/// Sorts list of entries so that all prerequisites of each entry
		/// are sorted before the entry itself.
		/// </summary>
		private static void OrderEntriesByPrerequisites( ArrayList entries )
		{
			// Services are ordered by giving each entry an Order one higher than every
			// prerequisite it has, repeating passes until a full pass changes nothing. Example: A
			// has no prerequisites, B needs A and C needs B, so the orders settle at A=0, B=1,
			// C=2.
			Hashtable services = new Hashtable( entries.Count );

			// map entrues for faster lookup.
			foreach( Entry entry in entries )
			{
				services.Add( entry.Name, entry );
			}

			
			Entry dep;

			// cycle entries until all to deps have lower Order than their dependends.
			bool foundOutOfOrder = true;
			while( foundOutOfOrder )
			{
				foundOutOfOrder = false;
				IDictionaryEnumerator it = services.GetEnumerator();
				while( it.MoveNext() )
				{
					Entry entry = (Entry)it.Value;

					string[] dependencies = entry.Prerequisites;
					foreach( string s in dependencies )
					{
						// A prerequisite has to be another registered service, since lookup is
						// only in this list. A missing name gives null here and is reported by
						// name.
						dep = (Entry)services[s];
						if( dep == null )
							throw new ApplicationException( entry.Name + " depends on missing component " + s );

						if( entry.Order <= dep.Order )
						{
							entry.Order = dep.Order + 1;

							// In an acyclic graph no Order can exceed Count-1, because the longest
							// prerequisite chain has at most Count entries. If a value reaches
							// Count, the prerequisites must loop, as with A needs B and B needs A,
							// which would otherwise raise the orders forever.
							if( entry.Order >= entries.Count )
								throw new ApplicationException("Cycle detected in prerequisites.");

							foundOutOfOrder = true;
						}
					}
				}
			}
			
			// Entries with equal Order are sorted by name, so the boot order does not depend on
			// hashtable enumeration order.
			entries.Sort( new EntryOrderComparator() );		
		}



		/// <summary>
		/// Constructs and initializes the bootable object of each of the registrations in entries.
		/// </summary>
		/// <param name="entries"></param>
		/// <param name="bootableType"></param>
		/// <param name="bootables"></param>
		private void Boot( IList entries, BootableType bootableType, ref ArrayList bootables )
		{
			if( cancelBooting )
				return;
			
			// The list is passed by ref and filled in place, so the caller sees exactly the items
			// that finished Initialize.
			bootables.Clear();
			bootables.Capacity = entries.Count;

			BootPhaseType beginPhase = BootPhaseType.ServicesBegin;
			BootPhaseType endPhase = BootPhaseType.ServicesBegin;

			switch( bootableType )
			{
				case BootableType.Service :
					beginPhase	 = BootPhaseType.ServicesBegin;
					endPhase = BootPhaseType.ServicesEnd;
					break;
				case BootableType.DockingManager :
					beginPhase = BootPhaseType.DockingManagersBegin;
					endPhase = BootPhaseType.DockingManagersEnd;
					break;
				case BootableType.PropertySheetManager :
					beginPhase = BootPhaseType.PropertySheetManagersBegin;
					endPhase = BootPhaseType.PropertySheetManagersEnd;					
					break;
				case BootableType.Module:
					beginPhase = BootPhaseType.ModulesBegin;
					endPhase = BootPhaseType.ModulesEnd;
					break;
			}

			OnProgress( new ProgressEventArgs( bootableType, BootActionType.Initialize, beginPhase, String.Empty ) );
			if( cancelBooting )
				return;

			for( int i = 0; i < entries.Count; i++ )
			{
                // Timing works only while the performance switch is enabled. The timer is created
                // lazily on first use and shared between boot and shutdown.
                if (performanceSwitch.Enabled == true)
                {
                    if (hiPerformanceTimer == null)
                    {
                        hiPerformanceTimer = new SyriFen.Library.HiPerfTimer();
                    }
                    hiPerformanceTimer.Start();
                }

				IBootable bootable = null;
                Entry entry = entries[i] as Entry;

                // Create the bootable object
                if (entry != null)
				{

					// When the type has a public static Instance property, that object is booted
					// instead of a new one. Otherwise the type needs a public parameterless
					// constructor.
					Type type = entry.Assembly.GetType( entry.Name );

					// if bootable class has static member Instance use it to
					// obtain the object to boot...
					MemberInfo[] members = type.GetMember( "Instance", 
						MemberTypes.Property,
						BindingFlags.Static |
						BindingFlags.GetProperty |
						BindingFlags.Public );

					if( members.Length > 0 )
					{
						bootable = type.InvokeMember( "Instance", 
							BindingFlags.GetProperty | BindingFlags.Static | BindingFlags.Public,
							null, null, new object[ 0 ] ) as IBootable;
					} else {
						// ...otherwise it must be public constructible
						bootable = (IBootable)entry.Assembly.CreateInstance( entry.Name );
					}
				}

				// bootable stays null if entry is null or if Instance returns something that is
				// not an IBootable.
				string bootableID = bootable.ID;

                // Call the bootable object's initialize method
                OnProgress( new ProgressEventArgs( bootableType, BootActionType.Initialize, BootPhaseType.Begin, bootableID ));
				// A cancel seen at this point stops the loop before this item is initialized, so
				// it is not added to the list.
				if( cancelBooting )
					break;
			
				// Items marked with MainUIThreadMember are initialized through the UIThread
				// instance. Only the other path wraps failures in BootManagerException.
				if(entry.MainUIThreadMember)
                {
                    // Call the IBootable method called initialize.
					if( UIThread == null )
						throw new ApplicationException( "UIThread property must be set before Boot can be called" );

					UIThread.Execute( new MethodInvoker( bootable.Initialize ) );
                }
                else
                {
                    try
                    {
                        bootable.Initialize();
                    }
                    catch (Exception x)
                    {
                        // allBootables lists the IDs of items that booted before this one. The
                        // exception keeps the same list instance.
                        BootManagerException e = new BootManagerException(allBootables, "Booting " + bootableID + " failed", x);
                        throw e; 
                    }
                }

                // An item is recorded only after Initialize returns, so an item that failed is
                // never shut down later.
                allBootables.Add(bootable.ID);

				// add to booted bootables
				bootables.Add( bootable );
						
                OnProgress( new ProgressEventArgs( bootableType, BootActionType.Initialize, BootPhaseType.End, bootableID ));
				if( cancelBooting )
					break;

                if (performanceSwitch.Enabled == true)
                {
                    hiPerformanceTimer.Stop();
                    SyriFen.Application.Log.LogInfo("BootStrapper", "Booting " + entry.Name + " took " + hiPerformanceTimer.Duration + " seconds.");
                }
            }
			
			OnProgress( new ProgressEventArgs( bootableType, BootActionType.Initialize, endPhase, String.Empty ) );
		}


		/// <summary>
		/// Staggered shutdown of all bootables.
		/// </summary>
		/// <param name="bootables"></param>
		/// <param name="bootableType"></param>
		private void Shutdown( ArrayList bootables, BootableType bootableType )
		{
			BootPhaseType beginPhase = BootPhaseType.ServicesBegin;
			BootPhaseType endPhase = BootPhaseType.ServicesBegin;

			switch( bootableType )
			{
				case BootableType.Service :
					beginPhase	 = BootPhaseType.ServicesBegin;
					endPhase = BootPhaseType.ServicesEnd;
					break;
				case BootableType.DockingManager :
					beginPhase = BootPhaseType.DockingManagersBegin;
					endPhase = BootPhaseType.DockingManagersEnd;
					break;
				case BootableType.PropertySheetManager :
					beginPhase = BootPhaseType.PropertySheetManagersBegin;
					endPhase = BootPhaseType.PropertySheetManagersEnd;					
					break;
				case BootableType.Module:
					beginPhase = BootPhaseType.ModulesBegin;
					endPhase = BootPhaseType.ModulesEnd;
					break;
			}

			OnProgress( new ProgressEventArgs( bootableType, BootActionType.Shutdown, beginPhase, String.Empty ) );

            // Not finished booting may mean that there are fewer bootables than expected.
			foreach( object obj in bootables )
			{
				IBootable bootable = obj as IBootable;
				if( bootable != null ) 
				{						
                    if (performanceSwitch.Enabled == true)
                    {
                        hiPerformanceTimer.Start();
                    }

					try	
					{
						string bootableId = bootable.ID;
                        OnProgress( new ProgressEventArgs( bootableType, BootActionType.Shutdown, BootPhaseType.Begin, bootableId) );

						//Check if this is a main thread idle member, then
						//call the shutdown method within the main thread idle time.
						object[] attributes = bootable.GetType().GetCustomAttributes( 
							typeof( SyriFen.BootStrapper.MainUIThreadMemberAttribute ), 
							true );
						
						// The UI-thread attribute is read again from the runtime type, including
						// inherited ones, and is matched only when exactly one is present.
						if ( attributes.Length == 1 ) 
						{	
							if( UIThread == null )
								throw new ApplicationException( "UIThread property must be set before Shutdown can be called" );
				
							UIThread.Execute( new MethodInvoker( bootable.Shutdown ) );
						} 
						else 
						{
							//Normal shutdown method call without worring about main thread idle time.
							bootable.Shutdown();
						}

                        OnProgress( new ProgressEventArgs( bootableType, BootActionType.Shutdown, BootPhaseType.End, bootableId) );

                        if (performanceSwitch.Enabled == true)
                        {
                            hiPerformanceTimer.Stop();
                            SyriFen.Application.Log.LogInfo("BootStrapper", "Shutting Down " + bootable.ID + " took " + hiPerformanceTimer.Duration + " seconds.");
                        }
                    }
					catch( Exception e ) 
					{
						// A failed shutdown is logged, and the rest of the items are still shut
						// down.
						SyriFen.Application.Log.LogError( "BootManager", "Failed to shutdown " + Enum.GetName(typeof(BootableType), bootableType) + " " + bootable, e );
					}
				}
			}
			
			OnProgress( new ProgressEventArgs( bootableType, BootActionType.Shutdown, endPhase, String.Empty ) );
		}
		#endregion
		
		#region datamembers
		// registration phase storage
		private ArrayList serviceEntries = new ArrayList(); 
		private ArrayList dockingManagerEntries = new ArrayList();
		private ArrayList propertySheetManagerEntries = new ArrayList();
		private ArrayList moduleEntries = new ArrayList();

		// boot phase storage
		private ArrayList services = new ArrayList(); 
		private ArrayList dockingManagers = new ArrayList();
        private ArrayList propertySheetManagers = new ArrayList();
        private ArrayList modules = new ArrayList();

        // checks weather or not the boot phase is complete.
		private bool booted = false;
		private bool shuttingDown = false;
		private bool cancelBooting = false;

		private SyriFen.Library.UIThread uiThread = null;

		// singeleton instance.
		private static BootManager instance = null;

        // used for debugging/performance checks
        private SyriFen.Library.HiPerfTimer hiPerformanceTimer = null;
		#endregion
    }
}
