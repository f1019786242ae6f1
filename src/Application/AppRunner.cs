namespace SyriFen.Application
{
	using System;
	using System.Windows.Forms;
	using Microsoft.Win32;
	using SyriFen.Application.BootStrapper;
	using SyriFen.Utilities;

	/// <summary>
	/// Summary description for AppRunner.
	/// </summary>
	abstract public class AppRunner
	{
		private readonly string appName;
		private readonly bool	runMessagePump;
		private readonly bool   runAsSingleton;
		private readonly SyriFen.Library.UIThread uiThread;
		private BootManager theBootManager;
		private SingletonChecker singletonChecker;

		protected AppRunner(string appName, SyriFen.Library.UIThread uiThread)
			:
		this(appName, true, true, uiThread)
		{
		}

		protected AppRunner(string appName)
			:
			this(appName, true, true, null)
		{
		}

		protected AppRunner(string appName, bool runMessagePump, bool runAsSingleton, SyriFen.Library.UIThread uiThread)
		{
			ExceptionHelper.ThrowIfStringNullOrEmpty(appName, "appName");
			this.appName = appName;
			this.runMessagePump = runMessagePump;
			this.runAsSingleton = runAsSingleton;
			this.uiThread = uiThread;
		}

		public string AppName
		{
			get
			{
				return appName;
			}
		}

		public bool RunMessagePump
		{
			get
			{
				return runMessagePump;
			}
		}

		public bool RunAsSingleton
		{
			get
			{
				return runAsSingleton;
			}
		}

		public SyriFen.Library.UIThread UIThread
		{
			get
			{
				return uiThread;
			}
		}

		/// <summary>
		/// Starts this instance.
		/// </summary>
		public virtual void Start()
		{
			bool startupErrorOccured = false;

			// the try/finally here is for the ExecuteWhenStartEnds which must always run
			try
			{
				if (runAsSingleton)
				{
					// Only the first instance goes on to boot; a later one runs the
					// already-started hook and returns, though ExecuteWhenStartEnds still runs in
					// the finally block.
					singletonChecker = new SingletonChecker(appName);
					if (!singletonChecker.IsFirstInstance())
					{
						ExecuteIfSingletonAppAlreadyStarted();
						return;
					}
				}

				// register an event to handle shutdowns from the OS higher than this
				// process object
				// Exception thrown from this code will get caught by the next catch block below
				try
				{
					// Ending the Windows session calls Stop, so shutdown also runs when the
					// process is ended from outside the message loop. A failure to subscribe is
					// ignored and startup continues.
					SystemEvents.SessionEnded += new SessionEndedEventHandler(OnSessionEnded);
				}
				catch
				{
				}

				// A thread name can be set only once, so a name that is already set is left as it
				// is.
				if (System.Threading.Thread.CurrentThread.Name == null)
				{
					System.Threading.Thread.CurrentThread.Name = this.AppName + " AppRunner Thread";
				}

				// This hook runs before the BootManager exists, so it cannot register bootables.
				ExecuteBeforeBootManagerCreation();

				// Without a UIThread, any bootable marked with UIThreadMemberAttribute makes Boot
				// throw.
				if (uiThread == null)
				{
					theBootManager = new BootManager();
				}
				else
				{
					theBootManager = new BootManager(uiThread);
				}

				// attach the progress event handler
				theBootManager.Progress += new BootingProgressEventHandler(this.OnBootProgressImpl);

				// Register bootable types
				RegisterBootables(theBootManager);

				// Register internal bootables 
				string extensionDirPath = "./extensions";
				// Extension assemblies are optional: a missing directory is skipped, and a load
				// failure is logged rather than ending startup.
				try
				{
					System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(extensionDirPath);
					if (di.Exists)
					{
						theBootManager.RegisterBootablesInDirectory(extensionDirPath);
					}
				}
				catch (Exception e)
				{
					// this is almost always a bug when it happens at runtime
					Log.LogError("AppRunner", "Failed to register extension assemblies in directory " + extensionDirPath, e);
				}

				// Registration is still open at this point; once Boot succeeds, every Register
				// call throws.
				ExecuteBeforeBootStarts();

				// Now boot
				theBootManager.Boot();

				ExecuteAfterBootCompletes();

				// This runs once, after boot and before the message pump starts.
				GCTools.EmptyProcessWorkingSetSize();

				// don't forget to start the message pump if we are to run one
				if (runMessagePump)
				{
					// This blocks until Application.Exit is called, which Stop does when a message
					// pump is running.
					System.Windows.Forms.Application.Run();
				}
			}
			catch (Exception e)
			{
				// A boot failure is logged and swallowed here, so Start returns normally and
				// callers see no exception.
				Log.LogError("AppRunner", "Startup error", e);
				startupErrorOccured = true;
			}
			finally
			{
				ExecuteWhenStartEnds();
			}

			// dispose the singleton handle if need to
			// for normal GUI processes, this is done when the AppRunner goes down
			if (!runMessagePump && !startupErrorOccured)
			{
				// A successful run without a message pump keeps holding the singleton handle, and
				// Stop disposes it later.
				return;
			}

			if (runAsSingleton)
			{
				singletonChecker.Dispose();
			}
		}

		/// <summary>
		/// Stops this instance.
		/// </summary>
		public virtual void Stop()
		{
			// This throws InvalidOperationException if Boot never completed.
			theBootManager.Shutdown();
			
			if (runMessagePump)
			{
				System.Windows.Forms.Application.Exit();
			}
			else
			{
				// dispose the singleton handle if need to
				// for normal GUI processes, this is done when the AppRunner goes down
				if (runAsSingleton)
				{
					singletonChecker.Dispose();
				}
			}
		}

		/// <summary>
		/// Called by the bootmanager after the boot completes
		/// WARNING: Executed after only on success, however, this is executed
		/// before the message pump, if there is one.
		/// </summary>
		protected virtual void ExecuteAfterBootCompletes()
		{
		}
		
		/// <summary>
		/// Called before booting bootmanager to proceed.
		/// </summary>
		protected virtual void ExecuteBeforeBootStarts()
		{
		}

		/// <summary>
		/// Called before the boot manager is created.
		/// </summary>
		protected virtual void ExecuteBeforeBootManagerCreation()
		{}

		/// <summary>
		/// Called when the instance is still running.
		/// Exits the startup and shutdown method doesn't get called
		/// </summary>
		protected virtual void ExecuteIfSingletonAppAlreadyStarted()
		{
		}

		/// <summary>
		/// Called irregardless of success or failure 
		/// WARNING: this is executed even if the boot fails, so there is no
		/// implication that all bootables started up before this is called. This is
		/// called before the message pump is activated.
		/// </summary>
		protected virtual void ExecuteWhenStartEnds()
		{
		}

		/// <summary>
		/// Template method for registering bootable types
		/// </summary>
		/// <param name="bm"></param>
		abstract protected void RegisterBootables(BootManager bm);

		/// <summary>
		/// Called while bootstrapper is doing its work
		/// </summary>
		/// <param name="bootManager"></param>
		/// <param name="args"></param>
		protected virtual void OnBootProgress(BootManager bootManager, BootingProgressEventArgs args)
		{
		}

		/// <summary>
		/// Called when the session is ended
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSessionEnded(object sender, SessionEndedEventArgs e)
		{
			// This may arrive on a SystemEvents thread rather than the UI thread.
			this.Stop();
		}

		private void OnBootProgressImpl(object sender, BootingProgressEventArgs args)
		{
			// The sender is always this runner's BootManager, so the cast cannot return null.
			this.OnBootProgress(sender as BootManager, args);
		}
	}

}
