/*
 * Shows a localized modal message box when the "ShowMessageServiceShowModalMessage" action fires.
 * Initialize looks up the ActionListService and registers the handler, and Shutdown unregisters
 * it. A started flag makes repeated calls to either one do nothing. The handler reads resource
 * keys from args[0] to args[3] and writes the dialog's DontAsk value back into args[4], so callers
 * must pass an array of at least five elements.
 */
using System.Windows.Forms;
using System.Resources;

using SyriFen.BootStrapper;
using SyriFen.Framework;
using static SyriFen.Framework.App;
using SyriFen.Library;
using SyriFen.Controls;

namespace SyriFen.YA3.Services
{
	[Prerequisite("SyriFen.Framework.ActionListService")]
	[Bootable(BootableType.Service)]
	public class ShowMessageService : StandardService, IBootable
	{
		ActionListService actionListService;

		#region Singleton

		private static ShowMessageService instance;

		public static ShowMessageService Instance
		{
			get
			{
				// Locking on the type object means concurrent first calls create only one
				// instance.
				lock(typeof(ShowMessageService))
				{
					if(instance == null)
					{
						instance = new ShowMessageService();
					}

					return instance;
				}
			}
		}

		private ShowMessageService()
		{
		}

		#endregion

		#region IBootable Members

		public string ID
		{
			get
			{
				return "ShowMessageService";
			}
		}

		public void Initialize()
		{
			lock(this)
			{
				if(!started)
				{
					// The lookup must come before RegisterActions, which calls through
					// actionListService.
					actionListService = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);

					this.RegisterActions();

					started = true;
				}
			}
		}

		public void Shutdown()
		{
			lock(this)
			{
				if(started)
				{
					this.UnregisterActions();
					started = false;
				}
			}
		}

		#endregion

		private void RegisterActions()
		{
			// The handler is registered with the main UI thread's synchronizing object, and the
			// action list service is given that object with the handler, because the handler
			// builds and shows a form.
			actionListService.RegisterAction("ShowMessageServiceShowModalMessage", new ActionListService.ActionHandler(ShowModalMessageActionHandler), App.MainUIThread.SynchronizingObject);
		}

		private void UnregisterActions()
		{
			actionListService.UnregisterAction("ShowMessageServiceShowModalMessage");
		}

		private static void ShowModalMessageActionHandler(object initiator, params object[] args)
		{
			ResourceManager rm = ResourceHelper.GetResourceManager();

			string title = LocalizationHelper.LoadString(args[0] as string, rm);
			string titleBar = LocalizationHelper.LoadString(args[1] as string, rm);

			string mainMessage = LocalizationHelper.LoadString(args[2] as string, rm);
			string extraMessage = LocalizationHelper.LoadString(args[3] as string, rm);
			// The button caption always comes from the "ok" resource; a missing or non-string
			// argument in args[0] to args[3] reaches LoadString as null.
			string buttonString = LocalizationHelper.LoadString("ok", rm);

			MessageBoxForm dlg =
				new MessageBoxForm(title, titleBar, mainMessage, string.Empty, extraMessage, string.Empty, 1);
			dlg.ShowInTaskbar = true;
			dlg.SetRightButton(buttonString, DialogResult.OK);

			dlg.AcceptButton = dlg.RightButton;

			// Pop the dialog
			DialogActivator.ForceActivateModal(dlg);

			// The handler returns void, so writing into the caller's args array is the only way
			// the check box state leaves it.
			args[4] = dlg.DontAsk;	
		}
	}
}
