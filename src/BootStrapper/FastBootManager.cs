/*
 * Boots a set of plug-in components in stages and shuts them down in reverse. Types implementing
 * IBootable are registered before boot, from an assembly, a directory of DLLs or one at a time,
 * and sorted by their Bootable attribute into four tables keyed by full type name. Boot marshals
 * DoBoot onto the UI thread; DoBoot calls Soldering on every registered type's instance, then
 * Powerup only on those named in BootOrder, in that order, and reports each step through the
 * Progress event. Instances come from GetInstance, which prefers a type's own static Instance
 * property and otherwise creates and caches one object per type name. Shutdown powers off the
 * powered-up list in reverse and returns the manager to Uninitialized, which lets Restart boot
 * again.
 */
#region

using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SyriFen.Application;
using SyriFen.Library;

#endregion

namespace SyriFen.BootStrapper
{
	public class FastBootManager
	{
		/// <summary>
		/// Lifecycle moves Uninitialized to Progress when DoBoot starts, to Booted when it ends,
		/// and back to Uninitialized at the end of ShutDownPrivate; registration is only allowed
		/// while Uninitialized.
		/// </summary>
		public enum ManagerStatus
		{
			Uninitialized,
			Progress,
			Booted
		}

		/// <summary>
		/// Initialize marks the start of a step and Complete its end; Cancelled is sent once, with
		/// the Powerup phase, when the powerup loop stops early.
		/// </summary>
		public enum BootActionType
		{
			Initialize,
			Complete,
			Cancelled
		}

		/// <summary>
		/// Per-bootable phases carry the type name and ID in the event; phase-wide start and end
		/// events (and the per-category "all done" events) carry empty strings instead.
		/// </summary>
		public enum BootPhaseType
		{
			DependencyAnalyze,
			Soldering,

			Powerup,
			ServiceSoldering,
			ServicePowerup,
			ServiceShutdown,
			DockingManagerSoldering,
			DockingManagerPowerup,
			DockingManagerShutdown,
			PropertySheetManagerSoldering,
			PropertySheetManagerPowerup,
			PropertySheetManagerShutdown,
			ModuleSoldering,
			ModulePowerup,
			ModuleShutdown,
			ShutDown
		}


		/// <summary>
		/// Immutable payload for the Progress event; in the calls below the bootable's full type
		/// name is passed as bootableID and its ID property as bootableName.
		/// </summary>
		public class ProgressEventArgs : EventArgs
		{
			private readonly BootPhaseType bootPhase;
			private readonly BootActionType bootAction;
			private readonly string bootableID;
			private readonly string bootableName;

			public ProgressEventArgs(BootActionType bootAction, BootPhaseType bootPhase, String bootableID,
			                         String bootableName)
			{
				this.bootAction = bootAction;
				this.bootPhase = bootPhase;
				this.bootableID = bootableID;
				this.bootableName = bootableName;
			}

			public BootActionType BootAction
			{
				get { return bootAction; }
			}

			public BootPhaseType BootPhase
			{
				get { return bootPhase; }
			}

			public String BootableID
			{
				get { return bootableID; }
			}

			public String BootableName
			{
				get { return bootableName; }
			}
		}

		public delegate void ProgressEventHandler(ProgressEventArgs args);

		public delegate bool PowerupDelegate(FastBootManager mgr);

		private delegate void UIPowerDelegate(IBootable b);

		#region Data Members

		/// <summary>
		/// Fixed powerup sequence for DoBoot, matched against full type names. A registered type
		/// missing from this list is still soldered but is not powered up by DoBoot; it can only be
		/// started later through PowerupLazyBootable if it is marked lazy.
		/// </summary>
		private readonly string[] BootOrder = new[]
			{
				"SyriFen.Framework.RemotingSetupService",
				"SyriFen.Power.PowerService", //running Power service
				"SyriFen.Framework.IdleService", //running IdleService
				"SyriFen.Framework.ActionListService", //running actionlist
				"SyriFen.Framework.StoreService", //running StroreService
				"SyriFen.Framework.HelpService.HelpService",
				"SyriFen.YA3.CallLogWindow.CallLogWindowController",
				"SyriFen.YA3.ChatLogWindow.ChatLogWindowController",
				"SyriFen.YA3.QuickConference.QCConfigurationWindowController",
				"SyriFen.YA3.Services.ShowMessageService",
				"SyriFen.YA3.DiagnosticsUpdateService",
				"SyriFen.Controls.Services.AppearanceService",
				"SyriFen.Framework.DatabaseStoreService",
				"SyriFen.Framework.LanguageService",
				"SyriFen.Framework.OfflineService",
				"SyriFen.Framework.RingtoneService",
				"SyriFen.MSN.MSNMessengerService", //messenger 			
				"SyriFen.YA3.AdvisoryMessageService",
				"SyriFen.YA3.AppSettingsService",
				"SyriFen.Contacts.ContactsService",
				"SyriFen.DesktopAssistant.PIM.PIMServices",
				"SyriFen.Presence.WiredRedService.WiredRedClientService",
				"SyriFen.Collaboration.CollaborationServiceProxy",
				"SyriFen.YA3.QuickConference.QCSettingsService",
				"SyriFen.YA3.ContactResolver.ContactResolverService",
				"SyriFen.YA3.Services.ContactDisplaySettingsService",
				"SyriFen.YA3.SslTunnelService",
				"SyriFen.Telephony.TelephonyControllerService",
				"SyriFen.KMCore.KMService",
				"SyriFen.YA3.CallForwardProfilesService",
				"SyriFen.YA3.Services.TelephonyService.PhoneWatcherSetupService",
				"SyriFen.KMUserInterface.KMWindow.KMWindowController",
				"SyriFen.YA3.KMContactDisplayModule.KMContactDisplayModule",
				"SyriFen.PIMFramework.Services.PIMSynchronizerService",
				"SyriFen.YA3.ChatWindow.ChatWindowController",
				"SyriFen.YA3.Services.ContactImporterService",
				"SyriFen.YA3.Services.CorporateContactsSynchronizer.CorporateContactsSynchService",
				"SyriFen.YA3.Services.DashboardService.DashboardService",
				"SyriFen.Telephony.NHTSPService",
				"SyriFen.YA3.RecordingService",
				"SyriFen.YA3.SetForwardingErrorModule.SetForwardingErrorModule",
				"SyriFen.YA3.TelephonyAvailabilityMonitor",
				"SyriFen.YA3.Services.PresenceService",
				"SyriFen.YA3.MainWindowController",
				"SyriFen.YA3.Services.YAActionsRepositoryService",
				"SyriFen.YA3.CallForwardPolicyUpdateService",
				"SyriFen.YA3.ConfigurationWindow.ConfigurationWindowController",
				"SyriFen.YA3.Shutters.ShutterController",
				"SyriFen.YA3.Services.FeatureEnablerService",
				"SyriFen.YA3.MailslotClient.MailslotClientService"
			};

		#endregion

		#region Constructors

		/// <summary>
		/// Private so the only instance is the one created by the Instance property; GetInstance
		/// locks on that instance, which is therefore set before any instance method can run.
		/// </summary>
		private FastBootManager()
		{
			serviceEntries = new Hashtable();
			dockingManagerEntries = new Hashtable();
			propertySheetManagerEntries = new Hashtable();
			moduleEntries = new Hashtable();
		}

		#endregion

		/// <summary>
		/// True only for types registered with a Lazy Bootable attribute; the lookup is by full
		/// type name.
		/// </summary>
		public bool IsLazyBootable(String bootable_name)
		{
			return delay_bootable[bootable_name] != null;
		}

		/// <summary>
		/// Starts one lazy bootable after boot, on the UI thread, through the same powerup path
		/// DoBoot uses, so it fires the same progress events and joins the shutdown list.
		/// </summary>
		public void PowerupLazyBootable(Type t)
		{
			if (!IsLazyBootable(t.FullName))
				throw new ApplicationException(t.FullName + " is not a delay bootable");

			IBootable b = GetInstance(t);

			PowerupWithUIThread(b);
		}

		/// <summary>
		/// Only sets a flag; DoBoot checks it after each bootable is powered up, so the bootable
		/// currently powering up still finishes first.
		/// </summary>
		public void CancelBooting()
		{
			bootCancel = true;
		}

		/// <summary>
		/// Searches the four tables in a fixed order (services, docking managers, property sheet
		/// managers, modules) and returns the shared instance, creating it if it does not exist
		/// yet.
		/// </summary>
		public IBootable Lookup(String name)
		{
			Object o = serviceEntries[name];
			if (o == null)
				o = dockingManagerEntries[name];
			if (o == null)
				o = propertySheetManagerEntries[name];
			if (o == null)
				o = moduleEntries[name];
			if (o == null)
				throw new ApplicationException("could not find un-initialized bootable type " + name);

			return GetInstance((Type) o);
		}

		/// <summary>
		/// Opens a 600 by 400 performance viewer bound to the current UI thread wrapper.
		/// </summary>
		private void CreateViewer()
		{
			var p = new PerformanceViewer(uiThread);
			p.Height = 400;
			p.Width = 600;
			p.Show();
			p.StartPosition = FormStartPosition.CenterScreen;
		}

		/// <summary>
		/// Runs the boot sequence through the UIThread wrapper; UIThread must be set before this is
		/// called.
		/// </summary>
		public void Boot()
		{
			UIThread.Execute(new MethodInvoker(DoBoot));
		}

		/// <summary>
		/// Rejects a second boot while Booted or Progress; a new boot is only possible after
		/// shutdown resets the status to Uninitialized.
		/// </summary>
		public void DoBoot()
		{
			if (Status == ManagerStatus.Booted)
			{
				throw new ApplicationException("Invalid operation: Boot() cannot be called twice.");
			}
			if (Status == ManagerStatus.Progress)
			{
				throw new ApplicationException("Invalid operation: Booting is currently in progress");
			}
			status = ManagerStatus.Progress;

			// Flattens the four registration tables into one array, sized to their combined count;
			// each CopyTo writes at the running offset so the blocks do not overlap. With 3
			// services and 2 modules, services fill slots 0 to 2 and modules slots 3 to 4.
			var types = new Type[serviceEntries.Count + dockingManagerEntries.Count + propertySheetManagerEntries.Count +
			                     moduleEntries.Count];
			int index = 0;
			serviceEntries.Values.CopyTo(types, index);
			index += serviceEntries.Count;
			dockingManagerEntries.Values.CopyTo(types, index);
			index += dockingManagerEntries.Count;
			propertySheetManagerEntries.Values.CopyTo(types, index);
			index += propertySheetManagerEntries.Count;
			moduleEntries.Values.CopyTo(types, index);

			// dependency analysis
			OnProgress(new ProgressEventArgs(BootActionType.Initialize, BootPhaseType.DependencyAnalyze, "", ""));

			// No analysis happens between these two events; the pair is only reported so listeners
			// see the phase start and end.
			OnProgress(new ProgressEventArgs(BootActionType.Complete, BootPhaseType.DependencyAnalyze, "", ""));

			// soldering phase
			Soldering();

			// powerup phase
			poweredUpBootables = new ArrayList(types.Length);
			// Maps every registered full type name to its instance, so the BootOrder loop can look
			// each entry up by name.
			bootables = new Hashtable(types.Length);
			foreach (Type t in types)
			{
				bootables[t.FullName] = GetInstance(t);
			}

			for (int i = 0; i < BootOrder.Length; i++)
			{
				// The 'as' cast returns null when the name is not in the table, so any listed
				// name that was not registered is skipped.
				IBootable b = bootables[BootOrder[i]] as IBootable;
				if (b != null)
					PowerupWithCurrentThread(b);
				// Pumps the message queue between bootables so the UI stays responsive and a
				// cancel request from the UI can be seen before the next one starts.
				System.Windows.Forms.Application.DoEvents();
				if (bootCancel || IsShuttingDown)
					break;
			}

			if (bootCancel || IsShuttingDown)
			{
				//indicate boot cancelled to progress dialog
				OnProgress(new ProgressEventArgs(BootActionType.Cancelled, BootPhaseType.Powerup, "", ""));
			}
			else
			{
				//indicate boot is completed to progress dialog
				OnProgress(new ProgressEventArgs(BootActionType.Complete, BootPhaseType.Powerup, "", ""));
			}
			// Booted is set even after a cancel, so BootCompleted still fires and a later Boot
			// call is rejected until shutdown resets the status.
			status = ManagerStatus.Booted;

			//notify boot completed event.
			if (BootCompleted != null)
				BootCompleted();

			//cancel booting process if user want to quit ya program.
			if (bootCancel)
			{
				// Only a user cancel triggers shutdown here; if the loop stopped because a
				// shutdown is already running, that shutdown does the work.
				Shutdown();
			}
		}

		/// <summary>
		/// Marshals ShutDownPrivate onto the UI thread, the same thread that powered the bootables
		/// up.
		/// </summary>
		public void Shutdown()
		{
			UIThread.Execute(new MethodInvoker(ShutDownPrivate));
		}

		/// <summary>
		/// Resets the cancel and shutdown flags, restores the lazy table copy and clears the cached
		/// instances and powered-up list, so the next boot creates fresh objects for types that
		/// have no static Instance property.
		/// </summary>
		public void Restart()
		{
			Shutdown();

			status = ManagerStatus.Uninitialized;

			bootCancel = false;
			isShuttingDown = false;

			delayBootableCpy = (Hashtable) delay_bootable.Clone();
			instanceTable.Clear();
			poweredUpBootables.Clear();
			bootables.Clear();

			Boot();
		}

		/// <summary>
		/// Registers every exported type implementing IBootable; failures are logged with the
		/// assembly name and passed on to the caller.
		/// </summary>
		public void RegisterAssembly(Assembly assembly)
		{
			if (Status != ManagerStatus.Uninitialized)
			{
				throw new ApplicationException("Invalid operation: cannot register assembly after Boot() has been called.");
			}

			try
			{
				foreach (Type t in assembly.GetExportedTypes())
				{
					// The interface is matched by its full name as a string.
					if (t.GetInterface("SyriFen.BootStrapper.IBootable") != null)
					{
						RegisterType(t);
					}
				}
			}
			catch (Exception e)
			{
				Log.LogError("FastBootManager", "RegisterAssembly " + assembly.FullName + "failed.");
				throw e;
			}
		}

		/// <summary>
		/// Adds a single type, but only while Uninitialized and only if it implements IBootable; it
		/// still needs the Bootable attribute, which RegisterType checks.
		/// </summary>
		public void RegisterBootable(Type type)
		{
			if (Status != ManagerStatus.Uninitialized)
			{
				throw new ApplicationException("Invalid operation: cannot register bootable type after Boot() has been called.");
			}

			if (type.GetInterface("SyriFen.BootStrapper.IBootable") == null)
			{
				throw new ApplicationException("Cannot register type that does not implement IBootable.");
			}

			RegisterType(type);
		}

		/// <summary>
		/// Loads every "*.dll" in the given folder, not its subfolders. A file that fails to load
		/// or register is logged as a warning and skipped, so one bad assembly does not stop the
		/// rest.
		/// </summary>
		public void RegisterAssembliesInDirectory(String path)
		{
			if (Status != ManagerStatus.Uninitialized)
			{
				throw new ApplicationException("Invalid operation: cannot register assemblies after Boot() has been called.");
			}

			if (path == null)
			{
				throw new ArgumentNullException("path", "Argument cannot be null.");
			}

			if (path.Length == 0)
			{
				throw new ArgumentException("Path cannot be empty.", "path");
			}

			var folder = new System.IO.DirectoryInfo(path);
			System.IO.FileInfo[] files;

			try
			{
				files = folder.GetFiles("*.dll");
			}
			catch (Exception e)
			{
				// A folder that cannot be listed is fatal and is reported with the path, keeping
				// the original error as the inner exception.
				var ex = new ApplicationException("Cannot get files in directory " + path, e);
				throw ex;
			}

			foreach (System.IO.FileInfo file in files)
			{
				try
				{
					var asm = Assembly.LoadFrom(file.FullName);
					RegisterAssembly(asm);
				}

					//assembly load error is not critical, do NOT report to user.
				catch
				{
					Log.LogWarning("BootManager", "RegisterAsssembly: Failed to load assembly from file " + file.FullName);
				}
			}
		}

		/// <summary>
		/// Registers one assembly file; unlike the directory variant, any failure, including a load
		/// error, is wrapped in an ApplicationException carrying the path.
		/// </summary>
		public void RegisterAssembly(String path)
		{
			if (Status != ManagerStatus.Uninitialized)
			{
				throw new ApplicationException("Invalid operation: cannot register assembly after Boot() has been called.");
			}

			if (path == null)
			{
				throw new ArgumentNullException("path", "Argument cannot be null.");
			}

			if (path.Length == 0)
			{
				throw new ArgumentException("Path cannot be empty.", "path");
			}

			try
			{
				var f = new System.IO.FileInfo(path);

				Assembly asm = Assembly.LoadFrom(f.FullName);
				RegisterAssembly(asm);
			}
			catch (Exception e)
			{
				var ex = new ApplicationException("Failed to register assembly " + path, e);
				throw ex;
			}
		}

		/// <summary>
		/// Switches timing on and off; when on, ShutDownPrivate logs how long each Poweroff call
		/// takes.
		/// </summary>
		public bool PerformanceLog
		{
			get { return performanceSwitch.Enabled; }
			set { performanceSwitch.Enabled = value; }
		}

		public UIThread UIThread
		{
			get { return uiThread; }
			set { uiThread = value; }
		}

		/// <summary>
		/// Global Singleton across all Application. Boot & Shutdown individual Application Not possible.
		/// </summary>
		public static FastBootManager Instance
		{
			// Locks on the type object so two threads asking at once still get one shared manager.
			get
			{
				lock (typeof (FastBootManager)){
					if (_instance == null)
					{
						_instance = new FastBootManager();
					}
					return _instance;
				}
			}
		}

		/// <summary>
		/// True only while ShutDownPrivate is running; DoBoot and PowerupWithCurrentThread check it
		/// to stop or signal early.
		/// </summary>
		public bool IsShuttingDown
		{
			get { return isShuttingDown; }
		}

		public ManagerStatus Status
		{
			get { return status; }
		}

		private void RegisterType(Type type)
		{
			// The attribute is required; with more than one, only the first returned is used.
			var attrs = type.GetCustomAttributes(typeof (BootableAttribute), false);
			var attribute = attrs.Length > 0 ? attrs[0] as BootableAttribute : null;
			if (attribute == null)
			{
				throw new ApplicationException("Type " + type.FullName + " implements IBootable but does not have the " +
				                               "Bootable attribute");
			}

			// Registering the same full name twice replaces the earlier entry, so one type is
			// never booted twice.
			switch (attribute.Type)
			{
				case BootableType.Service:
					serviceEntries[type.FullName] = type;
					break;
				case BootableType.DockingManager:
					dockingManagerEntries[type.FullName] = type;
					break;
				case BootableType.PropertySheetManager:
					propertySheetManagerEntries[type.FullName] = type;
					break;
				case BootableType.Module:
					moduleEntries[type.FullName] = type;
					break;
				default:
					throw new ApplicationException(BootableType.Module + " not supported. (...yet)");
			}

			// A lazy type is recorded once in both the live lazy table and its copy; Restart later
			// restores the copy into the working state.
			if (attribute.Lazy && delay_bootable[type.FullName] == null)
			{
				delay_bootable[type.FullName] = delayBootableCpy[type.FullName] = type;
			}
		}


		private void Soldering()
		{
			// Records how many bootables each category has; FirePoweredupEvent counts these down
			// to send one "category complete" event when the last one powers up.
			serviceCount = serviceEntries.Count;
			dockingManagerCount = dockingManagerEntries.Count;
			propertySheetCount = propertySheetManagerEntries.Count;
			moduleCount = moduleEntries.Count;
			OnProgress(new ProgressEventArgs(BootActionType.Initialize, BootPhaseType.Soldering, "", ""));

			// Solders every registered bootable, category by category, before any powerup, so each
			// one can wire itself to the manager or to others first.
			IBootable b;
			foreach (Type t in serviceEntries.Values)
			{
				b = GetInstance(t);
				OnProgress(new ProgressEventArgs(BootActionType.Initialize, BootPhaseType.ServiceSoldering, t.FullName, b.ID));
				b.Soldering(this);
				OnProgress(new ProgressEventArgs(BootActionType.Complete, BootPhaseType.ServiceSoldering, t.FullName, b.ID));
			}

			foreach (Type t in dockingManagerEntries.Values)
			{
				b = GetInstance(t);
				OnProgress(new ProgressEventArgs(BootActionType.Initialize, BootPhaseType.DockingManagerSoldering, t.FullName,
				                                 b.ID));
				b.Soldering(this);
				OnProgress(new ProgressEventArgs(BootActionType.Complete, BootPhaseType.DockingManagerSoldering, t.FullName,
				                                 b.ID));
			}

			foreach (Type t in propertySheetManagerEntries.Values)
			{
				b = GetInstance(t);
				OnProgress(new ProgressEventArgs(BootActionType.Initialize, BootPhaseType.PropertySheetManagerSoldering,
				                                 t.FullName, b.ID));
				b.Soldering(this);
				OnProgress(new ProgressEventArgs(BootActionType.Complete, BootPhaseType.PropertySheetManagerSoldering,
				                                 t.FullName, b.ID));
			}
			foreach (Type t in moduleEntries.Values)
			{
				b = GetInstance(t);
				OnProgress(new ProgressEventArgs(BootActionType.Initialize, BootPhaseType.ModuleSoldering, t.FullName, b.ID));
				b.Soldering(this);
				OnProgress(new ProgressEventArgs(BootActionType.Complete, BootPhaseType.ModuleSoldering, t.FullName, b.ID));
			}
			OnProgress(new ProgressEventArgs(BootActionType.Complete, BootPhaseType.Soldering, "", ""));
		}

		/// <summary>
		/// Locks on the singleton so two threads cannot create two instances of the same type.
		/// </summary>
		private IBootable GetInstance(Type t)
		{
			lock (_instance)
			{
				// if IBootable implements a singleton, use that
				MemberInfo[] properties = t.GetMember("Instance", MemberTypes.Property, BindingFlags.Static | BindingFlags.Public |
				                                                                       BindingFlags.GetProperty);
				// A public static Instance property means the type manages its own single object,
				// and that object is returned without being cached here.
				if (properties.Length > 0)
				{
					return t.InvokeMember("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.GetProperty, null,
					                      null, new object[0]) as IBootable;
				}

				// create instance of type and store it in instanceTable
				IBootable instance = instanceTable[t.FullName] as IBootable;
				// Otherwise one object per full type name is created with the type's parameterless
				// constructor and reused for soldering, powerup and shutdown.
				if (instance == null)
				{
					instance = t.Assembly.CreateInstance(t.FullName) as IBootable;
					instanceTable[t.FullName] = instance;
				}
				return instance;
			}
		}

		/// <summary>
		/// Same table order as Lookup; throws for a name that is in none of the four tables.
		/// </summary>
		private BootableType GetBootableType(String name)
		{
			if (serviceEntries[name] != null)
				return BootableType.Service;
			if (dockingManagerEntries[name] != null)
				return BootableType.DockingManager;
			if (propertySheetManagerEntries[name] != null)
				return BootableType.PropertySheetManager;
			if (moduleEntries[name] != null)
				return BootableType.Module;
			throw new ApplicationException("unknown bootable type " + name);
		}

		/// <summary>
		/// Requires UIThread to be set; the powerup runs through the UIThread wrapper rather than
		/// on the calling thread.
		/// </summary>
		private void PowerupWithUIThread(IBootable b)
		{
			if (UIThread == null)
			{
				throw new ApplicationException("UIThread property must be set before Boot can be called");
			}
			UIThread.Execute(new UIPowerDelegate(PowerupWithCurrentThread), b);
		}

		/// <summary>
		/// Powers up one bootable and, if Powerup returns true, adds it to poweredUpBootables,
		/// which ShutDownPrivate walks in reverse. A false return leaves it out of the list, so it
		/// is not powered off later.
		/// </summary>
		private void PowerupWithCurrentThread(IBootable b)
		{
			FirePoweringUpEvent(b.GetType());
			bool success = true;
			try
			{
				success = b.Powerup(this);
			}
			catch (Exception e)
			{
				Log.LogError("FastBootManager", "Module " + b.ID + " failed to power up", e);
				throw;
			}
			finally
			{
				if (success)
				{
					FirePoweredupEvent(b.GetType());
					// register bootable for shutdown
					poweredUpBootables.Add(b);
				}
				// Signals exitLock after each powerup that finishes while a shutdown or cancel is
				// pending.
				if (IsShuttingDown || bootCancel)
					exitLock.Set();
			}
		}

		/// <summary>
		/// Sends the per-bootable Initialize event for the powerup phase that matches its category.
		/// </summary>
		private void FirePoweringUpEvent(Type t)
		{
			IBootable b = GetInstance(t);

			switch (GetBootableType(t.FullName))
			{
				case BootableType.Service:
					OnProgress(new ProgressEventArgs(BootActionType.Initialize, BootPhaseType.ServicePowerup, t.FullName, b.ID));
					break;
				case BootableType.DockingManager:
					OnProgress(new ProgressEventArgs(BootActionType.Initialize, BootPhaseType.DockingManagerPowerup, t.FullName,
					                                 b.ID));
					break;
				case BootableType.PropertySheetManager:
					OnProgress(new ProgressEventArgs(BootActionType.Initialize, BootPhaseType.PropertySheetManagerPowerup,
					                                 t.FullName, b.ID));
					break;
				case BootableType.Module:
					OnProgress(new ProgressEventArgs(BootActionType.Initialize, BootPhaseType.ModulePowerup, t.FullName, b.ID));
					break;
			}
		}

		/// <summary>
		/// Sends the per-bootable Complete event, then decrements that category's counter. For
		/// example, with serviceCount 2 the first service leaves 1, and the second leaves 0 and
		/// also sends a Complete ServicePowerup event with empty strings.
		/// </summary>
		private void FirePoweredupEvent(Type t)
		{
			IBootable b = GetInstance(t);

			switch (GetBootableType(t.FullName))
			{
				case BootableType.Service:
					OnProgress(new ProgressEventArgs(BootActionType.Complete, BootPhaseType.ServicePowerup, t.FullName, b.ID));
					if (--serviceCount == 0)
						OnProgress(new ProgressEventArgs(BootActionType.Complete, BootPhaseType.ServicePowerup, "", ""));
					break;
				case BootableType.DockingManager:
					OnProgress(new ProgressEventArgs(BootActionType.Complete, BootPhaseType.DockingManagerPowerup, t.FullName,
					                                 b.ID));
					if (--dockingManagerCount == 0)
						OnProgress(new ProgressEventArgs(BootActionType.Complete, BootPhaseType.DockingManagerPowerup, "", ""));
					break;
				case BootableType.PropertySheetManager:
					OnProgress(new ProgressEventArgs(BootActionType.Complete, BootPhaseType.PropertySheetManagerPowerup,
					                                 t.FullName, b.ID));
					if (--propertySheetCount == 0)
						OnProgress(new ProgressEventArgs(BootActionType.Complete, BootPhaseType.PropertySheetManagerPowerup, "", ""));
					break;
				case BootableType.Module:
					OnProgress(new ProgressEventArgs(BootActionType.Complete, BootPhaseType.ModulePowerup, t.FullName, b.ID));
					if (--moduleCount == 0)
						OnProgress(new ProgressEventArgs(BootActionType.Complete, BootPhaseType.ModulePowerup, "", ""));
					break;
			}
		}

		/// <summary>
		/// Maps a category to its shutdown phase; any other value falls back to the overall
		/// ShutDown phase.
		/// </summary>
		private static BootPhaseType GetShutdownPhaseType(BootableType type)
		{
			switch (type)
			{
				case BootableType.Service:
					return BootPhaseType.ServiceShutdown;
				case BootableType.Module:
					return BootPhaseType.ModuleShutdown;
				case BootableType.DockingManager:
					return BootPhaseType.DockingManagerShutdown;
				case BootableType.PropertySheetManager:
					return BootPhaseType.PropertySheetManagerShutdown;
			}
			return BootPhaseType.ShutDown;
		}

		/// <summary>
		/// Runs under a monitor lock on exitLock so two shutdowns cannot run at once.
		/// </summary>
		private void ShutDownPrivate()
		{
			lock (exitLock)
			{
				isShuttingDown = true;
				Log.LogInfo("FastBootManager", "+++++++++++++++++++++++SHUTTING DOWN YA+++++++++++++++++++++");
				OnProgress(new ProgressEventArgs(BootActionType.Initialize, BootPhaseType.ShutDown, "", ""));

				HiPerfTimer timer = null;
				if (performanceSwitch.Enabled)
				{
					timer = new HiPerfTimer();
				}

				int i;
				IBootable b;
				BootableType bType;

				// Walks the list from the end, so the last bootable powered up is the first
				// powered off and each one goes down before anything it was started after.
				for (i = poweredUpBootables.Count - 1; i >= 0; i--)
				{
					// Entries are skipped when they are not IBootable.
					b = poweredUpBootables[i] as IBootable;
					if (b != null)
					{
						bType = GetBootableType(b.GetType().FullName);
						if (performanceSwitch.Enabled)
						{
							timer.Start();
						}

						OnProgress(new ProgressEventArgs(BootActionType.Initialize, GetShutdownPhaseType(bType), b.GetType().FullName,
						                                 b.ID));
						b.Poweroff(this);
						OnProgress(new ProgressEventArgs(BootActionType.Complete, GetShutdownPhaseType(bType), b.GetType().FullName,
						                                 b.ID));
						if (performanceSwitch.Enabled)
						{
							timer.Stop();
							Log.LogInfo("BootStrapper", "Shutting Down " + b.ID + " took " + timer.Duration + " seconds.");
						}
					}
				}

				// Sets the flag back and the status to Uninitialized, so the manager can boot
				// again through Restart.
				OnProgress(new ProgressEventArgs(BootActionType.Complete, BootPhaseType.ShutDown, "", ""));
				isShuttingDown = false;
				status = ManagerStatus.Uninitialized;
			}
		}

		#region Events

		#region ProgressEvent

		/// <summary>
		/// Progress handlers receive every start and end event raised during boot and shutdown.
		/// </summary>
		public event ProgressEventHandler Progress;

		/// <summary>
		/// Does nothing when no handler is attached.
		/// </summary>
		protected virtual void OnProgress(ProgressEventArgs args)
		{
			if (Progress != null)
			{
				Progress(args);
			}
		}

		#endregion

		#region BootCompleteEvent

		/// <summary>
		/// Plain delegate field rather than an event; DoBoot invokes it once at the end of each
		/// boot, cancelled or not.
		/// </summary>
		public MethodInvoker BootCompleted;

		#endregion

		#endregion

		#region Private Member

		/// <summary>
		/// Cache of created bootables keyed by full type name; cleared by Restart.
		/// </summary>
		private readonly Hashtable instanceTable = new Hashtable();
		/// <summary>
		/// Name-to-instance map built by DoBoot for the BootOrder lookup.
		/// </summary>
		private Hashtable bootables;
		/// <summary>
		/// Types marked Lazy; the synchronized wrapper allows reads from other threads.
		/// </summary>
		private readonly Hashtable delay_bootable = Hashtable.Synchronized(new Hashtable());
		/// <summary>
		/// Bootables in the order they powered up; shutdown uses this order in reverse.
		/// </summary>
		private ArrayList poweredUpBootables;
		private ManagerStatus status;
		private Hashtable delayBootableCpy = Hashtable.Synchronized(new Hashtable());
		/// <summary>
		/// Set by CancelBooting and cleared by Restart.
		/// </summary>
		private bool bootCancel;
		private static FastBootManager _instance;
		private UIThread uiThread;

		//for performance log
		private readonly BooleanSwitch performanceSwitch = new BooleanSwitch("PerformanceSwitch",
		                                                                     "A switch to enable performance logging");

		/// <summary>
		/// Starts unsignaled; PowerupWithCurrentThread sets it during shutdown or cancel, and
		/// ShutDownPrivate uses the same object as its lock.
		/// </summary>
		private readonly AutoResetEvent exitLock = new AutoResetEvent(false);
		private readonly Hashtable serviceEntries;
		private int serviceCount;
		private readonly Hashtable dockingManagerEntries;
		private int dockingManagerCount;
		private readonly Hashtable propertySheetManagerEntries;
		private int propertySheetCount;
		private readonly Hashtable moduleEntries;
		private int moduleCount;
		private bool isShuttingDown;

		#endregion
	}
}
