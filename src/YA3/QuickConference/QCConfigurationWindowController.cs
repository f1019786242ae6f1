/*
 * Keeps one Quick Conference configuration window, shown through the action "ShowQCConfigWindow"
 * on the action list service. Initialize finds that service in the service registry and registers
 * the action. Shutdown closes any open window and unregisters the action. When the action fires,
 * the handler starts the controller if it is not started yet, then runs DoShow on the main UI
 * thread, which either creates the window or brings the existing one forward.
 */
namespace SyriFen.YA3.QuickConference
{
	using System;
	using SyriFen.Framework;
	using SyriFen.BootStrapper;

	[Bootable (BootableType.DockingManager, true), 
		MainUIThreadMember,
		Prerequisite("SyriFen.Framework.ActionListService")]
	public class QCConfigurationWindowController: 
		StandardWindowController, IBootable
	{
		/// <summary>
		/// Throws if already started; otherwise initializes under the lock and returns the started
		/// flag that Initialize set.
		/// </summary>
		public override bool Powerup(FastBootManager mgr)
		{
			lock(this)
			{
				if(started)
				{
					throw new ApplicationException("Service "+this.ID+"  is already started");
				}
				this.Initialize();
			}
			return this.started;
		}

		/// <summary>
		/// Private, so code gets the controller only through Instance.
		/// </summary>
		private QCConfigurationWindowController()
		{
			started = false;
		}

		public static QCConfigurationWindowController Instance
		{
			get
			{
				if (instance == null)
					instance = new QCConfigurationWindowController();
				return instance;
			}
		}

		public string ID
		{
			get
			{
				return "QC Configuration Window Controller";
			}
		}


		public void Initialize()
		{
			lock(this)
			{
				if(this.started)
				{
					return;
				}
				// Expects the action list service to be registered already, as the Prerequisite
				// attribute declares.
				this.actionListService = (ActionListService)
					App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);

				this.actionListService.RegisterAction("ShowQCConfigWindow", 
					new ActionListService.ActionHandler(this.ShowQCConfWindowActionHandler));
				started = true;
			}
		}

		public void Shutdown()
		{
			lock(this)
			{
				if(!this.started)
				{
					return;
				}
				if(this.qcWindow != null)
				{
					this.qcWindow.Close();
				}
				this.actionListService.UnregisterAction("ShowQCConfigWindow");
				started = false;
			}
		}
		// It is possible that the following will be called after we're gone ... 
		// that's okay.


		private void ShowQCConfWindowActionHandler(object initiator, params object[] args)
		{
			if(!this.started)
			{
				FastBootManager.Instance.PowerupLazyBootable(this.GetType());
			}
			// Only a call with no arguments shows the window; any argument throws.
			if(args.Length==0)
			{
				App.MainUIThread.Execute(new MyDelegate(this.DoShow));
			} 
			else
			{
				throw new ArgumentException ("ShowQCConfWindowAction: wrong number of arguments.");
			}
		}
		private void DoShow()
		{
			lock(this)
			{
				// The reference is null until the first show and again after OnQCWindowClosed, so
				// only one window is kept at a time.
				if(this.qcWindow == null)
				{
					qcWindow = new QCConfigurationWindow();
					qcWindow.Closed += new EventHandler(this.OnQCWindowClosed);
					qcWindow.Show();
				}
				else
				{
					// Restores a minimized window before Activate so it comes back into view.
					if(this.qcWindow.WindowState == System.Windows.Forms.FormWindowState.Minimized)
					{
						this.qcWindow.WindowState = System.Windows.Forms.FormWindowState.Normal;
					}
					this.qcWindow.Activate();
				}
			}
		}
		
		private void OnQCWindowClosed(object sender, EventArgs e)
		{
			lock(this)
			{
				qcWindow = null;
			}
		}

		public override void HandleFastBootManagerProgress(FastBootManager.ProgressEventArgs args)
		{
			// Registers the action again once the boot manager reports that the action list
			// service has finished powering up.
			if((args.BootAction == FastBootManager.BootActionType.Complete)
				&&(args.BootPhase == FastBootManager.BootPhaseType.ServicePowerup)
				&&(args.BootableID==typeof(ActionListService).FullName))
			{
				this.actionListService = (ActionListService)
					App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);

				this.actionListService.RegisterAction("ShowQCConfigWindow", 
					new ActionListService.ActionHandler(this.ShowQCConfWindowActionHandler));
			}
		}

		private static QCConfigurationWindowController instance = null;
		private ActionListService actionListService = null;
		private QCConfigurationWindow qcWindow = null;
		private delegate void MyDelegate();
	}
}
