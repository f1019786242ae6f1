using System;
using System.Threading;
using System.Windows.Forms;
using SyriFen.Library;
using SyriFen.Application;
using SyriFen.BootStrapper;
using System.IO;
using Microsoft.Win32;

namespace SyriFen.Framework
{
	/// <summary>
	/// AppRunner is a reusable utility to start up your application and provide 
	/// the message pump required in Windows Forms.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The purpose of this class is to get your application up and running as quickly as
	/// possible with a minimum amount of code. The AppRunner will check the singleton,
	/// boot your application, and process messages as the last step in startup. It will
	/// also shut things down in the right order when the user exits the application.
	/// </para>
	/// <para>
	/// The most basic use is to instantiate with the name
	/// of the application and call <see cref="Start"/>. The AppRunner will then call the 
	/// following methods in this order: <see cref="OnStartBegin"/>, <see cref="OnPreBoot"/>,
	/// <see cref="RegisterBootables"/>, <see cref="OnBootBegin"/>,
	/// <see cref="OnBootEnd"/>, <see cref="OnStartEnd"/>.
	/// </para>
	/// <para>
	/// To get control at certain points, derive from AppRunner and override the methods which 
	/// you are interested in. Note the <see cref="OnPreBoot"/> method allows you
	/// control over the BootManager before the bootable objects are registered.
	/// </para>
	/// </remarks>
	public class AppRunner
	{
		protected string appName;
		protected bool runMessagePump;
		protected bool runAsSingleton;
		
		/// <summary>
		/// The beginning of the AppRunner.Start method, prior to anything happening
		/// </summary>
		protected virtual void OnStartBegin() {}

		/// <summary>
		/// The end of the Start method, after the message pump is done, as cleanup happens
		/// </summary>
		protected virtual void OnStartEnd() {}

		/// <summary>
		/// The beginning of boot process, before anything boots
		/// </summary>
		protected virtual void OnBootBegin() {}

		/// <summary>
		/// The end of the boot process, before the message pump starts
		/// </summary>
		protected virtual void OnBootEnd() {}

		/// <summary>
		/// An event received as boot progresses.
		/// </summary>
		/// <param name="args">BootManager.ProgressEventArgs with progress info</param>
		protected virtual void OnBootProgress(BootManager.ProgressEventArgs args) {}

		/// <summary>
		/// A method to provide access to the BootManager before bootables are registered and progress events attached
		/// </summary>
		/// <param name="bm">BootManager used to boot the application</param>
		protected virtual void OnPreBoot(BootManager bm) {}

		/// <summary>
		/// Called if the runAsSingleton option to the AppRunner is true and a
		/// process of this application is already running. Override to do your own thing.
		/// </summary>
		protected virtual void OnSingletonAppAlreadyStarted() {}

		/// <summary>
		/// The place to register bootables by attaching them to the bootmanager
		/// </summary>
		protected virtual void RegisterBootables(BootManager bm) {}

		/// <summary>
		/// Called when the application is stopped.
		/// </summary>
		protected virtual void OnStop() {}
		
		/// <summary>
		/// Instantiate the AppRunner with the name of your application
		/// </summary>
		/// <param name="appName">Friendly name for the application</param>
		public AppRunner(string appName)
			: this(appName, true, true)	{}

		/// <summary>
		/// Instantiate the AppRunner allowing control over the windows message pump and singleton behavior.
		/// </summary>
		/// <param name="appName">Name of the application</param>
		/// <param name="runMessagePump">True to run message pump with AppRunner, false if not</param>
		/// <param name="runAsSingleton">True to limit the application to one instance at a time with SingletonApp.</param>
		public AppRunner(string appName, bool runMessagePump, bool runAsSingleton) 
		{
			this.appName = appName;
			this.runMessagePump = runMessagePump;
			this.runAsSingleton = runAsSingleton;
		}

		/// <summary>
		/// Start the application
		/// </summary>
		public void Start(string[] commandLineArgs)
		{
			bool exceptionInStart = false;

			try
			{
				OnStartBegin();
				
				// The singleton check runs before any boot work, so a second copy returns without
				// booting or hooking session events.
				if (runAsSingleton)
				{
					SingletonApp.Name = appName;
					if (SingletonApp.IsAppStarted())
					{
						OnSingletonAppAlreadyStarted();
						return;
					}
				}
				// Failure to hook session events is swallowed; the app still runs, only without
				// stop on logoff or shutdown.
				try 
				{
					Microsoft.Win32.SystemEvents.SessionEnded += new SessionEndedEventHandler(OnSessionEnded);
				} 
				catch {}

				// A thread name can be set only once, so an existing name is left as is.
				if (System.Threading.Thread.CurrentThread.Name == null)
				{
					System.Threading.Thread.CurrentThread.Name = appName + " AppRunner Thread";
				}

				// get set to begin bootstrapping
				BootManager bm = BootManager.Instance;
				// OnPreBoot runs before the progress handler and the registered bootables are
				// attached, so it sees an empty BootManager.
				OnPreBoot(bm);
				bm.Progress += new BootManager.ProgressEventHandler(OnBootProgress);
				RegisterBootables(bm);

				// The path is relative to the current working directory, not to the executable's
				// folder.
				string extDir = "./extensions";
				// A bad extension folder is logged and skipped so that the registered bootables
				// still boot.
				try
				{
					DirectoryInfo extensionDir = new DirectoryInfo(extDir);
					
					if (extensionDir.Exists)
					{
						bm.RegisterAssembliesInDirectory(extDir);
					}
				}
				catch (Exception e)
				{
					Log.LogError("AppRunner", "Failed to register extension assemblies in directory " + extDir, e);
				}

				OnBootBegin();
				
				bm.Boot();
				OnBootEnd();

				// Application.Run blocks until Application.Exit, normally called from Stop.
				if (runMessagePump)
				{
					// run window message pump
					System.Windows.Forms.Application.Run();
				}

			}

			catch (Exception e)
			{
				// Any startup failure is logged and not rethrown; OnStartEnd still runs through
				// the finally block.
				Log.LogError("AppRunner", "Startup error", e);
				exceptionInStart = true;
			}
			finally
			{
				OnStartEnd();

			}

			// With a pump, Start reaches this line only after the app has exited; after a startup
			// error the singleton must be released too. Without a pump and without an error, Stop
			// releases it instead.
			if (runMessagePump || exceptionInStart)
			{
				// done with windows message pump, the application has exited
				if (runAsSingleton)
				{
					SingletonApp.Shutdown();
				}
			}
		}

		/// <summary>
		/// Shuts down the bootables; stops the message pump if in use.
		/// </summary>
		/// <remarks>
		/// Without a message pump the singleton is released here instead of at the end of Start.
		/// </remarks>
		public void Stop()
		{
			OnStop();
			BootManager.Instance.Shutdown();
			// Bootables are shut down before the pump stops, while windows still exist.
			if (runMessagePump)
			{
				// stop the windows message pump
				System.Windows.Forms.Application.Exit();
			}
			else
			{
				if (runAsSingleton)
				{
					SingletonApp.Shutdown();
				}
			}
		}

		/// <summary>
		/// Stop the app when the session ends (logoff, shutdown)
		/// </summary>
		protected virtual void OnSessionEnded(Object sender, SessionEndedEventArgs e)
		{
			// Raised on a system events thread, not necessarily the UI thread.
			Log.LogInfo("AppRunner", "OnSessionEnded");
			Stop();
		}
	}
}
